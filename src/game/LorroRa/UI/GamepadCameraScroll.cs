using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorroRa
{
    // This script is attached to the main camera and allows the player to free scroll the screen for a duration.
    // This is done by making the camera a child object of an empty gameObject with a Spritesheet Renderer
    // Once a Right Joystick Axis is pressed, the controlled gameobject is moved instead. SpriteRenderer is used as reference for camera bounds.
    public class GamepadCameraScroll: MonoBehaviour
    {
        [SerializeField] private CameraController cameraController;
        [SerializeField] private PlayerController playerController;
        private StoryController storyController;

        private bool isFollowing = true;
        private float directionX;
        private float directionY;
        private float pace = 2.0f;
        private float width;
        private float height;

        private CameraController.Boundaries boundaries;

        private void Awake()
        {
            storyController = StoryController.Instance;
        }

        private void Start()
        {
            width = GetComponent<SpriteRenderer>().sprite.bounds.size.x / 2f;
            height = GetComponent<SpriteRenderer>().sprite.bounds.size.y / 2f;
        }

        private void Update()
        {
            // While following, stick input is cleared and the object snaps to the player each
            // frame, so free scrolling later starts from the player's position.
            if (isFollowing)
            {
                directionX = 0f;
                directionY = 0f;

                // Follow Player
                transform.position = PlayerController.Instance.transform.position;
                return;
            }

            // Scrolling pauses while dialogue is shown, leaving the position where it was.
            if (storyController.IsDialogueVisible())
            {
                return;
            }
            directionX = InputManager.GetAxis("HorizontalRight");
            directionY = InputManager.GetAxis("VerticalRight");
            // Bounds are read every frame so a map change applies at once; clamping keeps the view
            // inside the current map.
            boundaries = cameraController.GetCurrentMapCameraBoundaries();
            float x = Mathf.Clamp(transform.position.x - directionX, boundaries.Left, boundaries.Right);
            float y = Mathf.Clamp(transform.position.y + directionY, boundaries.Bot, boundaries.Top);
            transform.position = new Vector2(x, y);

        }

        /// <summary>
        /// False hands control to the right stick; true returns to following the player.
        /// </summary>
        public void SetFollow(bool value)
        {
            isFollowing = value;
        }
    }
}
