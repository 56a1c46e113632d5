// Scene 4, the combat, built as its scene file would be.
using UnityEngine;

namespace LorroRa.Host
{
    public static class CombatScene
    {
        public static void Register()
        {
            Engine.RegisterScene(4, "Combat", Build);
        }

        private static void Build()
        {
        }
    }
}
