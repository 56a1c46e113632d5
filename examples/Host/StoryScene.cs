// Scene 3, the story, built as its scene file would be.
using UnityEngine;
using UnityEngine.EventSystems;
using Com.LuisPedroFonseca.ProCamera2D;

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
            GameObject canvas = new GameObject("UICanvas");
            canvas.tag = "UICanvas";
            canvas.AddComponent<Canvas>();
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // The object tagged UIControllers: the scene's UIController and the controllers that share its object
            GameObject controllers = new GameObject("UIControllers");
            controllers.tag = "UIControllers";
            controllers.AddComponent<SceneTransitionController>();
            controllers.AddComponent<ModalController>();
            InventoryController inventory = controllers.AddComponent<InventoryController>();
            StoryController story = controllers.AddComponent<StoryController>();
            TooltipController tooltips = controllers.AddComponent<TooltipController>();
            Scenes.Set(story, "UICanvas", canvas.transform);

            // The scene's managers
            AchievementsController achievements = new GameObject("AchievementsController").AddComponent<AchievementsController>();
            ShipsController ships = new GameObject("ShipsController").AddComponent<ShipsController>();
            BestiaryController bestiary = new GameObject("BestiaryController").AddComponent<BestiaryController>();
            VFXManager vfx = new GameObject("VFXManager").AddComponent<VFXManager>();
            FrameHelper frames = new GameObject("FrameHelper").AddComponent<FrameHelper>();
            CanvasPositionHelper positions = new GameObject("CanvasPositionHelper").AddComponent<CanvasPositionHelper>();
            positions.UICanvas = canvas.GetComponent<Canvas>();
            CharacterController character = new GameObject("CharacterController").AddComponent<CharacterController>();

            // The world: the map with its pins, the player's figure, the camera, the minimap
            GameObject ground = new GameObject("Map");
            ground.tag = "Ground";
            MapView map = ground.AddComponent<MapView>();
            PlayerController player = new GameObject("Player").AddComponent<PlayerController>();
            GameObject cameraObject = new GameObject("World Camera");
            cameraObject.tag = "World Camera";
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<ProCamera2D>();
            cameraObject.AddComponent<ProCamera2DPanAndZoom>();
            cameraObject.AddComponent<ProCamera2DNumericBoundaries>();
            cameraObject.AddComponent<ProCamera2DZoomToFitTargets>();
            CameraController camera = cameraObject.AddComponent<CameraController>();
            camera.player = player.transform;
            MinimapController minimap = new GameObject("MinimapController").AddComponent<MinimapController>();

            foreach (Component c in new Component[] { controllers.GetComponent<SceneTransitionController>(), controllers.GetComponent<ModalController>(),
                inventory, story, tooltips, achievements, ships, bestiary, vfx, frames, positions, character, map, player, camera, minimap })
            {
                Wiring.Wire(c);
            }
        }
    }
}
