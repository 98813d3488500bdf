/*
 * Shows the raid's end results on three panels. Init prepares their animations. ShowPanels, run as
 * a coroutine, gives each bar its count and maximum from RaidData, then plays the kills, rooms and
 * money panels in that order.
 */
using System.Collections;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The raid's results at its end: monsters killed, rooms explored and credits gathered.
    /// </summary>
    public class RaidStatsGroup : MonoBehaviour
    {
        [SerializeField] private RaidStatPanel _killsPanel;
        [SerializeField] private RaidStatPanel _roomsPanel;
        [SerializeField] private RaidStatPanel _moneyPanel;

        public void Init()
        {
            _killsPanel.InitAnimation();
            _roomsPanel.InitAnimation();
            _moneyPanel.InitAnimation();
        }

        public IEnumerator ShowPanels(RaidData raid)
        {
            _killsPanel.InitBar(raid.MonstersKilled, raid.MonstersCount);
            _roomsPanel.InitBar(raid.RoomsExplored, raid.RoomsCount);
            _moneyPanel.InitBar(raid.MoneyGathered, raid.MoneyMaxCanGather);
            // Each nested coroutine is waited on, so each panel finishes before the next one
            // starts.
            yield return StartCoroutine(_killsPanel.Animation());
            yield return StartCoroutine(_roomsPanel.Animation());
            yield return StartCoroutine(_moneyPanel.Animation());
        }
    }
}
