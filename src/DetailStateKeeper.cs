/*
 * Records the explored room ids in a list and raises OnMapObjectExplored only the first time an id
 * is added. PrepareForNextUse empties the list without raising anything, so the keeper can be
 * reused.
 */
using System;
using System.Collections.Generic;

namespace AlvoRo
{
    public class DetailStateKeeper
    {
        public event Action<int> OnMapObjectExplored = delegate { };

        private List<int> ExploredRooms;

        public DetailStateKeeper()
        {
            ExploredRooms = new List<int>();
        }

        public bool IsRoomExplored(int id)
        {
            return ExploredRooms.Contains(id);
        }

        public void ExploreRoom(int id)
        {
            if (!ExploredRooms.Contains(id))
            {
                ExploredRooms.Add(id);
                OnMapObjectExplored(id);
            }
        }

        public void PrepareForNextUse()
        {
            ExploredRooms.Clear();
        }
    }
}
