/*
 * Turns a merchant's CSV table, whose rows carry item, buy and sell columns, into priced shop
 * items and answers whether an item can be sold. Listing looks up each row's item in the item
 * database, skips items from DLC the player does not own, writes the row's buy and sell prices
 * onto the item, and keeps it if it passes the type filter. Sale checks use the item's own sell
 * price first. Otherwise they fall back to fixed prices for some ids, or, for weapons, to the sell
 * price of a combatN row chosen by the weapon's combat bonus.
 */
using System.Collections.Generic;

namespace LorroRa
{
    public class ShopModel
    {
        public List<Dictionary<string, object>> data { get; set; }

        private ItemList itemDatabase;

        /// <summary>
        /// Leaves data and the item database null, and GetMerchantListByType needs both.
        /// </summary>
        public ShopModel() { }
        
        public ShopModel(ItemList itemDatabase, string dataPath)
        {
            this.itemDatabase = itemDatabase;
            
            data = GetDataByCSVPath(dataPath);
        }
        
        public ShopModel(ItemList itemDatabase, List<Dictionary<string, object>> data)
        {
            this.itemDatabase = itemDatabase;
            
            this.data = data;
        }

        public List<Dictionary<string, object>> GetDataByCSVPath(string path)
        {
            return CSVReader.Read(path);
        }
        
        public List<Item> GetMerchantListByType(ItemType type)
        {
            var itemList = new List<Item>();
            
            for (int i = 0; i < data.Count; i++)
            {
                var item = itemDatabase.FindItemByID(data[i]["item"].ToString());
                if (item != null)
                {
                    // To prevent showing AOC stuff if user didn't bought AOC DLC
                    if (GamebookManager.Instance.IsAkatsuraiDLC() == false && item.isAkatsurai == true)
                        continue;
                    
                    // To prevent showing Feathered Lands stuff if user didn't bought Feathered Lands DLC
                    if (GamebookManager.Instance.IsFeatheredLandsDLC() == false && (item.isFeatheredLands == true || item.isVioletOcean == true))
                        continue;
                    
                    // Prices are written before the type filter runs, so items the filter drops
                    // still get them; a non-numeric cell makes int.Parse throw.
                    item.buyValue = int.Parse(data[i]["buy"].ToString());
                    item.sellValue = int.Parse(data[i]["sell"].ToString());
                    
                    // ItemType.All keeps every item that passed the DLC checks.
                    if (IsItemTypeByFilter(item, type) == true || type == ItemType.All)
                        itemList.Add(item);
                }
            }
            
            return itemList;
        }

		public bool IsItemTypeByFilter(Item item, ItemType shopFilterType)
		{
			// Besides an exact type match, weapon shops also list ammunition, consumable shops
			// list alchemy and jewellery shops list trophies.
			if (shopFilterType == item.type) return true;

			if (shopFilterType == ItemType.Weapon)
				if (item.type == ItemType.Ammunition) return true;

			if (shopFilterType == ItemType.Consumable)
				if (item.type == ItemType.Alchemy) return true;

			if (shopFilterType == ItemType.Jewellery)
				if (item.type == ItemType.Trophy) return true;

			return false;
		}
		
		public bool IsItemForSale(Item item)
		{
			return CanItemBeSold(item);
		}

        public int GetValueByItemAndString(string itemID, string arrIndex)
        {
            var value = 0;
            
            for (int i = 0; i < data.Count; i++)
            {
                // Checks every row without stopping, so if an id appears twice the last row's
                // value wins; an id that is not found gives 0.
                if (data[i]["item"].ToString().Equals(itemID) == true)
                    value = int.Parse(data[i][arrIndex].ToString());
            }

            return value;
        }

        public bool CanItemBeSold(Item item)
        {
            if (item == null)
                return false;

            // A positive sell price in the table is enough; otherwise the fallback price decides.
            if (GetValueByItemAndString(item.id, "sell") > 0)
                return true;

            return GetCombatFallbackSellValue(item) > 0;
        }

        public int GetCombatFallbackSellValue(Item item)
        {
            if (item.id == "shuriken")
                return 20;

            if (item.id == "net")
                return 50;

            if (item.id == "iron_crown" || item.id == "iron_crown_unidentified")
                return 300;

            if (item.id == "nopaltis_baton_awakened" || item.id == "compass_of_far_sight")
                return 800;

            if (item.id == "yrindi_spear")
                return 1200;

            if (item is Weapon weapon)
            {
                // A negative bonus means no table lookup. The blade_of_loss id is always priced as
                // combat 3; for example, bonus 2 reads the sell cell of the row whose item column
                // is combat2.
                var combatValue = weapon?.GetCombatBonus() ?? -1;
                if (combatValue >= 0)
                {
                    if (item.id == "blade_of_loss")
                        combatValue = 3;

                    var columnName = $"combat{combatValue}";
                    return GetValueByItemAndString(columnName, "sell");
                }
            }

            return 0;
        }
    }
}
