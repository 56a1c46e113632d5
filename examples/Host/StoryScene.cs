// Scene 3, the story, built as its scene file would be.
using UnityEngine;

namespace LorroRa.Host
{
    public static class StoryScene
    {
        public static void Register()
        {
            Engine.RegisterScene(3, "Story", Build);
        }

        private static void Build()
        {
        }
    }
}
