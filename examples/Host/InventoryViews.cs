// The inventory, merchant, stash, forge and harbour prefabs of the story scene, as their files hold them.
using UnityEngine;

namespace LorroRa.Host
{
    public static class InventoryViews
    {
        public static void Register()
        {
        }
    }
}
