/*
 * Holds a serializable snapshot of one play session: identity and display metadata, story state,
 * rendered content, each inventory and the ships. The constructor gives every new save a fresh
 * GUID and the current local time. ResetDate restamps that time when the save overwrites an older
 * one. GetAchievementsData lazily creates an empty achievements container, so callers get an
 * object even when the loaded data had none.
 */
using System;
using System.Collections.Generic;

namespace LorroRa
{
    [Serializable]
	public class GameSave 
	{
		public string guid;
		public string datetime;
		public string label;
		public string desc;
		public string location;
        public string iconName;
        public string lastActiveKnotID;
        public int inkVersion;
        public bool isIronman;
        public bool isQuickSave;
        public bool isResume;

        public GamebookState gamebookState;

        public RenderedContent renderedContent;

        public InventoryData backpackInventory;

        public InventoryData stashInventory;
        public InventoryData stashInventory1;
        public InventoryData stashInventory2;

        public InventoryData flaskInventory;
        public InventoryData travellersBagInventory;

        public InventoryData equippedInventory;
        
        public ShipList ships;

        public AchievementsData achievementsData;

        public AchievementsData GetAchievementsData()
        {
            if (achievementsData == null)
            {
                achievementsData = new AchievementsData()
                {
                    achievements = new List<AchievementEntity>()
                };
            }
            return achievementsData;
        }

        public GameSave()
        {
            guid = Guid.NewGuid().ToString();
            // The time is stored as a culture-dependent string, which GameSavesModel parses back
            // with DateTime.Parse for sorting.
            datetime = DateTime.Now.ToString();
        }

        public void ResetDate()
		{
            datetime = DateTime.Now.ToString();
        }
	}
}
