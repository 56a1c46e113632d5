/*
 * Loads the second stash tab only from stashInventory1 in the save, with no starting items.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class StashInventoryView1 : StashInventoryView
    {
        public override void Load(GameSave gameSave)
        {
            UnsetInventory();
            SetInventory(gameSave.stashInventory1);
        }
    }
}
