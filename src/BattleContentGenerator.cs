/*
 * Builds the monster list for one room: it picks a count between the current location's minimum
 * and maximum, both included, then draws each monster's type through DropManager from the raid's
 * monster pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo {
    public static class BattleContentGenerator {
        public static List<MonsterType> Generate(RaidData data) {
            var monsters = new List<MonsterType>();
            // Random.Range with int arguments excludes its upper bound, so the +1 lets the maximum
            // itself be chosen.
            var roomContent = Random.Range(data.CurrentLocation.MinMonstersInRoom, data.CurrentLocation.MaxMonstersInRoom + 1);

            for (var i = 0; i < roomContent; i++) {
                monsters.Add(DropManager<Monster>.GenerateDrop(data.Monsters).Type);
            }

            return monsters;
        }
    }
}
