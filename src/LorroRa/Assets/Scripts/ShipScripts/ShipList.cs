/*
 * Serializable list of ships with lookups by docking city and by sailing state. Every lookup scans
 * in list order and skips destroyed ships.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [System.Serializable]
    public class ShipList
    {
        public List<Ship> ships;

        //we could use a directory here, but simple work arounds look ok
        public Ship GetShipByCityDocked(string city)
        {
            Ship ship = null;
            for (int i = 0; i < ships.Count; i++)
            {
                // A ship counts as in port only when its city matches exactly and it is neither
                // sailing nor destroyed. cityDocked must be non-null, because Equals is called on
                // it. The first such ship in list order is returned, or null if there is none.
                if (ships[i].cityDocked.Equals(city) && !ships[i].isSailing && !ships[i].isDestroyed)
                {
                    ship = ships[i];
                    break;
                }
            }
            return ship;
        }


        //we could use a directory here, but simple work arounds look ok
        public List<Ship> GetShipsByCityDocked(string city)
        {
            var shipList = new List<Ship>();
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].cityDocked.Equals(city) && !ships[i].isSailing && !ships[i].isDestroyed)
                {
                    shipList.Add(ships[i]);
                }
            }
            return shipList;
        }


        public Ship GetSailingShip()
        {
            Ship ship = null;
            for (int i = 0; i < ships.Count; i++)
            {
                // A sailing ship is found whatever its cityDocked value is, and the first one that
                // isn't destroyed wins.
                if (ships[i].isSailing && !ships[i].isDestroyed)
                {
                    ship = ships[i];
                    break;
                }
            }
            return ship;
        }

        public List<Ship> GetSailingShips()
        {
            var sailingShips = new List<Ship>();
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].isSailing && !ships[i].isDestroyed)
                {
                    sailingShips.Add(ships[i]);
                }
            }
            return sailingShips;
        }
    }
}
