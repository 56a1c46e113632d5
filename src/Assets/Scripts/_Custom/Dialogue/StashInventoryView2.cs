/*
 * Loads the third stash tab only from stashInventory2 in the save, with no starting items.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class StashInventoryView2 : StashInventoryView
    {
        public override void Load(GameSave gameSave)
        {
            UnsetInventory();
            SetInventory(gameSave.stashInventory2);
        }
    }
}
