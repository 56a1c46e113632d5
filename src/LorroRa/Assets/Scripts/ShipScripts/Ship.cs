/*
 * Serializable ship records: type, crew, capacity, cargo as item ids, docking city and sailing and
 * destroyed flags. Static converters turn lower-case strings into the ship and crew enums.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [System.Serializable]
    public class CargoData
    {
        public string itemID;

        public CargoData(string id)
        {
            itemID = id;
        }
    }

    [System.Serializable]
    public class Ship
    {
        public ShipType type;
        public CrewQuality crew;
        public int capacity;
        public List<CargoData> cargo;
        public string cityDocked;
        public bool isSailing;
        public bool isDestroyed;

        /// <summary>
        /// Leaves every field at its default, so cargo and cityDocked stay null until they are set.
        /// </summary>
        public Ship()
        {

        }

        public Ship(ShipType type, CrewQuality crew, int capacity, List<CargoData> cargo, string cityDocked)
        {
            this.type = type;
            this.crew = crew;
            this.capacity = capacity;
            // Keeps the caller's list itself, not a copy, so later changes to that list appear in
            // the ship's cargo.
            this.cargo = cargo;
            this.cityDocked = cityDocked;
            // A new ship always starts docked and intact.
            this.isSailing = false;
            this.isDestroyed = false;
        }

        public static ShipType ConvertToShipTypeEnum(string type)
        {
            // Matching is exact and case-sensitive, so any unmatched string, e.g. "Galleon" or
            // "sloop", gives Barque.
            var shipType = ShipType.Barque;

            switch (type)
            {
                case "brigantine":
                    {
                        shipType = ShipType.Brigantine;
                        break;
                    }
                case "galleon":
                    {
                        shipType = ShipType.Galleon;
                        break;
                    }
                case "barque":
                    {
                        shipType = ShipType.Barque;
                        break;
                    }
            }

            return shipType;
        }

        public static CrewQuality ConvertToCrewQualityEnum(string quality)
        {
            // The plain word and its _crew form map to the same quality, e.g. good and good_crew
            // both give Good. Anything else, including poor_crew, gives Poor.
            var crew = CrewQuality.Poor;

            switch (quality)
            {
                case "poor":
                    {
                        crew = CrewQuality.Poor;
                        break;
                    }
                case "average":
                    {
                        crew = CrewQuality.Average;
                        break;
                    }
                case "good":
                    {
                        crew = CrewQuality.Good;
                        break;
                    }
                case "excellent":
                    {
                        crew = CrewQuality.Excellent;
                        break;
                    }
                case "average_crew":
                    {
                        crew = CrewQuality.Average;
                        break;
                    }
                case "good_crew":
                    {
                        crew = CrewQuality.Good;
                        break;
                    }
                case "excellent_crew":
                    {
                        crew = CrewQuality.Excellent;
                        break;
                    }
            }

            return crew;
        }
    }
}
