/*
 * Tracks the player's fleet held in a ShipList. It reads and changes the one sailing ship, finds
 * ships docked at a named city, moves cargo and crew quality, and adds fixed ships for story
 * events. Most methods first check shipDatabase for null and then ask it for the sailing ship or
 * the ships in a city. When either is missing they return a sentinel (Invalid, 0, -1 or false) or
 * do nothing. Load sets shipDatabase from a clone of the save. OnEnable hooks SinkShip and
 * SetDockedShipSailing to GamebookManager events, and OnDisable unhooks them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    public class ShipsController : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake to the first controller that wakes; any later controller destroys its own
        /// game object.
        /// </summary>
        public static ShipsController Instance;

        /// <summary>
        /// Hidden from the Inspector and replaced as a whole by Load. While it is null, every
        /// method that checks it acts as if there were no ships.
        /// </summary>
        [HideInInspector]
        public ShipList shipDatabase;

        public ShipType GetSailingShipType()
        {
            if (shipDatabase == null)
                return ShipType.Invalid;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return ShipType.Invalid;
            else
                return sailingShip.type;
        }

        public CrewQuality GetSailingShipCrewQuality()
        {
            if (shipDatabase == null)
                return CrewQuality.Invalid;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return CrewQuality.Invalid;
            else
                return sailingShip.crew;
        }

        public int GetSailingShipCapacity()
        {
            if (shipDatabase == null)
                return 0;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return 0;
            else
                return sailingShip.capacity;
        }

        /// <summary>
        /// Free slots on the sailing ship, found as capacity minus cargo count: capacity 3 with 1
        /// item gives 2. It returns -1 rather than 0 when there is no database or sailing ship, so
        /// callers can tell "no ship" from "full".
        /// </summary>
        public int GetSailingShipCargoSpace()
        {
            if (shipDatabase == null)
                return -1;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return -1;
            else
                return sailingShip.capacity - sailingShip.cargo.Count;
        }

        /// <summary>
        /// Returns the free space of the first ship in the city that has room, because the loop
        /// breaks there. If no ship has room, the result is the last ship's value (0 or less). An
        /// empty list leaves it at 0. For example, ships with free space 0 and then 2 give 2.
        /// </summary>
        public int GetDockedShipCargoSpace(string cityDocked)
        {
            if (shipDatabase == null)
                return -1;

            List<Ship> ships = shipDatabase.GetShipsByCityDocked(cityDocked);

            if (ships == null)
                return -1;
            else
            {
                int space = 0;

                foreach (var ship in ships)
                {
                    space = ship.capacity - ship.cargo.Count;

                    if (space > 0)
                        break;
                }

                return space;
            }
        }

        public bool GetShipDockedAt(string cityDocked)
        {
            if (shipDatabase == null)
                return false;

            Ship ship = shipDatabase.GetShipByCityDocked(cityDocked);

            if (ship == null)
                return false;
            else
                return true;
        }

        public int GetSailingShipCargoCount()
        {
            if (shipDatabase == null)
                return -1;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return -1;
            else
                return sailingShip.cargo.Count;
        }

        /// <summary>
        /// Uses string Equals, so an ID matches only with the same case and characters.
        /// </summary>
        public bool HasCargoOnSailingShip(string cargoID)
        {
            if (shipDatabase == null)
                return false;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return false;
            else
            {
                foreach (var item in sailingShip.cargo)
                {
                    if (item.itemID.Equals(cargoID))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Counts only the single ship GetShipByCityDocked returns, while GetDockedShipCargoSpace
        /// and AddCargoByItemIDAndCityDocked look at the whole list for the city.
        /// </summary>
        public int GetDockedShipCargoCount(string cityDocked)
        {
            if (shipDatabase == null)
                return -1;

            Ship ship = shipDatabase.GetShipByCityDocked(cityDocked);

            if (ship == null)
                return -1;
            else
                return ship.cargo.Count;
        }

        public void LoseCargo(int amount)
        {
            if (shipDatabase == null)
                return;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return;

            // Clamps amount to the cargo count so RemoveAt stays in range.
            if (amount > sailingShip.cargo.Count)
                amount = sailingShip.cargo.Count;

            // Removes indices amount-1 down to 0, which drops the first amount items: amount 2 on
            // [a, b, c] leaves [c]. A zero or negative amount removes nothing.
            for (int i = amount - 1; i > -1; i--)
            {
                sailingShip.cargo.RemoveAt(i);
            }
        }

        public void AddCargoByItemID(string cargoID)
        {
            if (shipDatabase == null)
                return;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return;

            // A full ship keeps its cargo unchanged, and the item is silently dropped.
            if (sailingShip.cargo.Count >= sailingShip.capacity)
                return;

            sailingShip.cargo.Add(new CargoData(cargoID));
        }

        public void RemoveCargoByItemID(string cargoID)
        {
            if (shipDatabase == null)
                return;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return;           

            // Walks backwards so each RemoveAt shifts only items already checked. Every item with
            // a matching ID is removed, not just the first.
            for (int i = sailingShip.cargo.Count - 1; i > -1; i--)
            {
                if (sailingShip.cargo[i].itemID.Equals(cargoID))
                {
                    sailingShip.cargo.RemoveAt(i);
                }
            }   
        }

        public void AddCargoByItemIDAndCityDocked(string cargoID, string cityDocked)
        {
            if (shipDatabase == null)
                return;

            List<Ship> ships = shipDatabase.GetShipsByCityDocked(cityDocked);

            if (ships == null)
                return;

            if (ships.Count == 0)
                return;

            // Loads the item onto the first ship in list order that has room and then stops. If
            // all ships are full, nothing is added.
            foreach (Ship ship in ships)
            {
                if (ship.cargo.Count >= ship.capacity)
                    continue;
                else
                {
                    ship.cargo.Add(new CargoData(cargoID));
                    break;                    
                }
            }
        }

        public void AlterCrewQuality(string value)
        {
            if (shipDatabase == null)
                return;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return;

            sailingShip.crew = Ship.ConvertToCrewQualityEnum(value);
        }

        public void ReduceCrewQuality()
        {
            if (shipDatabase == null)
                return;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return;

            // Compares against the enum value zero, so quality steps down one value at a time and
            // stops there.
            if (sailingShip.crew == 0)
                return;

            sailingShip.crew--;
        }

        /// <summary>
        /// Moves crew quality by value steps, up for a positive value and down otherwise. Each step
        /// is checked and undone if it lands on an undefined value or Invalid, and then the loop
        /// ends. For example, -2 takes two steps down unless one of them hits Invalid or leaves the
        /// defined range.
        /// </summary>
        public void IncreaseCrewQuality(int value)
        {
            if (shipDatabase == null)
                return;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return;

            // An upward change on an Excellent crew is refused before any step is tried.
            if (sailingShip.crew == CrewQuality.Excellent && value > 0)
                return;

            bool isNegative = value > 0 ? false : true;
            // Magnitude of value. A value of 0 gives a limit of 0, so the loop never runs and the
            // crew is unchanged.
            int valueLimit = value > 0 ? value : -value;

            for(int i = 1; i <= valueLimit; i++)
            {
                // Kept so a step that lands outside the allowed values can be undone.
                CrewQuality backupCrew = sailingShip.crew;
            
                if (isNegative)
                    sailingShip.crew--;
                else
                    sailingShip.crew++;

                // Revert changes if change is invalid!
                if (!Enum.IsDefined(typeof(CrewQuality), sailingShip.crew) || sailingShip.crew == CrewQuality.Invalid)
                {
                    sailingShip.crew = backupCrew;
                    break;
                }
            }            
        }

        public void DockSailingShipAtCity(string city,out Ship dockingShip)
        {
            // Set to null first, so callers see null on every early return. Otherwise it ends as
            // the ship now docked at city.
            dockingShip = null;

            if (shipDatabase == null)
                return;

            dockingShip = shipDatabase.GetSailingShip();

            if (dockingShip == null)
            {
                Debug.LogWarning("Ship is null but we are docking?");
                return;
            }

            dockingShip.isSailing = false;
            dockingShip.cityDocked = city;

            // Runs after the docked ship has stopped sailing, so only the other sailing ships are
            // counted.
            DestroyOrphanedShips();
        }

        public void SetDockedShipSailing()
        {
            // The city is read from GamebookManager before the null check on the database. The
            // ship docked there becomes the sailing ship, with its city set to "At Sea". This
            // handler runs on OnDisembarking.
            string cityDocked = MonoSingleton<GamebookManager>.Instance.GetCityDockedAt();

            if (shipDatabase == null)
                return;

            Ship shipDocked = shipDatabase.GetShipByCityDocked(cityDocked);

            if (shipDocked == null)
                return;

            shipDocked.isSailing = true;
            shipDocked.cityDocked = "At Sea";
        }

        public void DestroyOrphanedShips()
        {
            if (shipDatabase == null)
                return;

            List<Ship> sailingShips = shipDatabase.GetSailingShips();

            if (sailingShips == null)
                return;

            // Exactly one sailing ship is left alone. With two or more, every one is marked
            // destroyed and no longer sailing. With none, the loop does nothing.
            if (sailingShips.Count == 1)
                return;

            for (int i = 0; i < sailingShips.Count; i++)
            {
                sailingShips[i].isDestroyed = true;
                sailingShips[i].isSailing = false;
            }            
        }

        public void AddMermaidsDesireShip()
        {
            // Unlike the other story ships, isSailing is left at whatever the Ship constructor
            // sets.
            Ship newShip = new Ship(ShipType.Barque, CrewQuality.Poor, 1, new List<CargoData>(), "Tiger Bay");
            shipDatabase.ships.Add(newShip);
        }

        public void AddRavayneBoonShip()
        {
            Ship newShip = new Ship(ShipType.Barque, CrewQuality.Poor, 1, new List<CargoData>(), "Ringhorn");
            newShip.isSailing = false;
            shipDatabase.ships.Add(newShip);
        }

        public void AddWrathOfGod()
        {
            Ship newShip = new Ship(ShipType.Brigantine, CrewQuality.Poor, 2, new List<CargoData>(), "Kunrir");
            newShip.isSailing = false;
            shipDatabase.ships.Add(newShip);
        }

        public void AddScavengerShip()
        {
            Ship newShip = new Ship(ShipType.Barque, CrewQuality.Excellent, 1, new List<CargoData>(), "At Sea");
            newShip.isSailing = true;
            shipDatabase.ships.Add(newShip);
        }

        /// <summary>
        /// Puts a new Galleon at sea carrying spices, with the player's current crew quality. It
        /// then docks the old sailing ship at Yarimura and clears its destroyed flag. The crew
        /// value must be copied into the new ship before the old ship's crew is reset to Poor
        /// below.
        /// </summary>
        public void AddSeaCentaurShip()
        {
            Ship playerShip = shipDatabase.GetSailingShip();

            if (playerShip == null)
                return;

            Ship newShip = new Ship(ShipType.Galleon, playerShip.crew, 3, new List<CargoData>(), "At Sea");
            newShip.isSailing = true;
            newShip.cargo.Add(new CargoData("spices"));
            shipDatabase.ships.Add(newShip);

            playerShip.cityDocked = "Yarimura";
            playerShip.isDestroyed = false;
            playerShip.isSailing = false;
            playerShip.crew = CrewQuality.Poor;
        }

        public void AddSeaCentaurShipToDock()
        {
            Ship newShip = new Ship(ShipType.Galleon, CrewQuality.Poor, 3, new List<CargoData>(), "Yarimura");
            newShip.isSailing = false;
            newShip.cargo.Add(new CargoData("spices"));
            shipDatabase.ships.Add(newShip);
        }

        public void AddThaumaturge()
        {
            Ship newShip = new Ship(ShipType.Barque, CrewQuality.Average, 1, new List<CargoData>(), "Dweomer");
            newShip.isSailing = false;
            shipDatabase.ships.Add(newShip);
        }

        public void AddAtropos()
        {
            Ship newShip = new Ship(ShipType.Brigantine, CrewQuality.Average, 2, new List<CargoData>(), "Vervayens");
            newShip.isSailing = false;
            shipDatabase.ships.Add(newShip);
        }

        /// <summary>
        /// Handler for OnSinking. It marks the sailing ship destroyed and no longer sailing, so
        /// GetSailingShip callers may stop finding it.
        /// </summary>
        void SinkShip()
        {
            if (shipDatabase == null)
                return;

            Ship sailingShip = shipDatabase.GetSailingShip();

            if (sailingShip == null)
                return;

            sailingShip.isDestroyed = true;
            sailingShip.isSailing = false;
        }

        void Awake()
        {
            if (Instance == null)
                Instance = this;
            else if (Instance != this)
                Destroy(gameObject);
        }

        /// <summary>
        /// Paired with the removals in OnDisable, so a disabled controller gets no events and
        /// re-enabling does not add the handlers twice.
        /// </summary>
        void OnEnable()
        {
            MonoSingleton<GamebookManager>.Instance.OnSinking += SinkShip;
            MonoSingleton<GamebookManager>.Instance.OnDisembarking += SetDockedShipSailing;
        }

        void OnDisable()
        {
            MonoSingleton<GamebookManager>.Instance.OnSinking -= SinkShip;
            MonoSingleton<GamebookManager>.Instance.OnDisembarking -= SetDockedShipSailing;
        }

        public void Load(GameSave gameSave)
        {
            // Replaces any ships already held with a clone of the saved list.
            this.shipDatabase = ObjectCopier.Clone<ShipList>(gameSave.ships);

            // A null clone becomes an empty ShipList, so later calls find a database with no ships
            // instead of returning early.
            if (this.shipDatabase == null)
                this.shipDatabase = new ShipList() { ships = new List<Ship>() };
        }
    }
}
