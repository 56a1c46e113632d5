/*
 * Drives the world-map ProCamera2D through four states: following the player, free pan and zoom,
 * zooming to fit a target list, and idle. Entering a new state first disables the pan-zoom and
 * zoom-to-fit plugins, and every state except ZoomToFit also clears the camera targets. Update
 * switches to PanAndZoom when the player scrolls, moves a right stick or trigger, or drags the
 * mouse past a threshold, and applies trigger zoom itself. A map change sets numeric boundaries
 * from mapsBoundaries, then FocusOnPlayer follows the player and switches to PanAndZoom after 1.5
 * seconds.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorroRa {
    public class CameraController : BasePC2D
    {
        public enum State
        {
            Idle,
            PanAndZoom,
            FollowPlayer,
            ZoomToFit,
        }
        /// <summary>
        /// World-space limits for one map. The constructor takes top, bottom, left, right, while
        /// SetNumericBoundaries takes left, right, top, bottom.
        /// </summary>
        public struct Boundaries
        {
            public float Top;
            public float Bot;
            public float Left;
            public float Right;

            public Boundaries(float top, float bot, float left, float right)
            {
                Top = top;
                Bot = bot;
                Left = left;
                Right = right;
            }
        }

        /// <summary>
        /// Initial value; ChangeState ignores a switch to the current state, so FollowPlayer's
        /// setup does not run just because of this value.
        /// </summary>
        public State state = State.FollowPlayer;
        public Transform player;
        public GamepadCameraScroll gamepadCameraScroll;
        public Vector3 dragOrigin;
        /// <summary>
        /// Read by ZoomToFit; replaced with an empty list each time targets are removed.
        /// </summary>
        [HideInInspector] public List<Transform> targets;
        /// <summary>
        /// Keys must match the ids from GetPlayerMapLocation and OnWorldMapChanged; any other id
        /// makes the indexer throw KeyNotFoundException. Example: "sokara" gives left -55.9, right
        /// -14.6, top 83.5, bottom 38.
        /// </summary>
        public Dictionary<string, Boundaries> mapsBoundaries = new Dictionary<string, Boundaries>
        {
            { "isle_of_druids", new Boundaries(16.1f, -14.7f, -49.7f, -20.6f) },
            { "sokara", new Boundaries(83.5f, 38f, -55.9f, -14.6f) },
            { "great_steppes", new Boundaries(138.8f, 101f, -125.3f, -14.96f) },
            { "golnir", new Boundaries(77.8f, 25.5f, -91f, -56.4f) },
            { "uttaku", new Boundaries(81f, 14.5f, -151.8f, -92.5f) },
            { "akatsurai", new Boundaries(119.64f, 28f, 2.7f, 94.6f) },
            { "feathered_lands", new Boundaries(-63.3f, -124.5f, -66.9f, 51.95f) },
        };

        private ProCamera2D worldCamera;
        private bool isPlayerClicked;
        /// <summary>
        /// Countdown in seconds that holds off input handling after a player click; it is reset to
        /// 1.2 when a click is consumed.
        /// </summary>
        private float timeToWait = 1.2f;
        /// <summary>
        /// Running total of trigger zoom, clamped to minZoom..maxZoom; minZoom keeps its default of
        /// 0.
        /// </summary>
        private float manualZoomAmount;
        private float manualZoomSpeed = 0.2f;
        private float minZoom;
        private float maxZoom = 5f;
        private bool isTransitioning;
        private ProCamera2DPanAndZoom proCamera2DPanAndZoom;
        private ProCamera2DNumericBoundaries proCamera2DNumericBoundaries;
        private ProCamera2DZoomToFitTargets zoomToFitTargets;

        /// <summary>
        /// Skips transforms already targeted, so overlapping lists add each target once.
        /// </summary>
        public void AddTargetsToCamera(List<Transform> targets) {
            foreach (var target in targets) {
                if (IsAlreadyOnCameraTargetList(target)) {
                     continue;
                }

                worldCamera.AddCameraTarget(target);
            }
        }

        private bool IsAlreadyOnCameraTargetList(Transform target) {
            foreach (var camTarget in worldCamera.CameraTargets) {
                if (camTarget.TargetTransform == target) {
                    return true;
                }
            }

            return false;
        }

        public void ChangeState(State newState)
        {
            // Setup runs only on an actual change, so calling with the current state does nothing.
            if (state != newState)
            {
                state = newState;
                switch (state)
                {
                    case State.PanAndZoom:
                    {
                        PanAndZoom();
                        break;
                    }
                    case State.FollowPlayer:
                    {
                        FollowPlayer();
                        break;
                    }
                    case State.ZoomToFit:
                    {
                        ZoomToFit();
                        break;
                    }
                    case State.Idle:
                    default:
                    {
                        Idle();
                        break;
                    }
                }
            }
        }

        IEnumerator BeginTransition(State nextState)
        {
            // While this is set, Update returns before reading pan, zoom or drag input.
            isTransitioning = true;
            yield return new WaitForSeconds(1.5f);
            ChangeState(nextState);
            isTransitioning = false;
        }

        protected override void Awake()
        {
            base.Awake();
            worldCamera = GetComponent<ProCamera2D>();
            proCamera2DPanAndZoom = worldCamera.GetComponent<ProCamera2DPanAndZoom>();
            proCamera2DNumericBoundaries = worldCamera.GetComponent<ProCamera2DNumericBoundaries>();
            zoomToFitTargets = worldCamera.GetComponent<ProCamera2DZoomToFitTargets>();
        }

        void Start()
        {
            manualZoomAmount = 0;
            SetCameraMapLocation(MonoSingleton<GamebookManager>.Instance.GetPlayerMapLocation());
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (player != null) {
                player.GetComponent<PlayerController>().PlayerClicked += OnPlayerClicked;
                player.GetComponent<PlayerController>().PlayerTeleported += OnPlayerTeleported;
            }
            // StoryController.Instance must exist whenever this component is enabled or disabled.
            StoryController.Instance.OnWorldMapChanged += SetCameraMapLocation;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (player != null) {
                player.GetComponent<PlayerController>().PlayerClicked -= OnPlayerClicked;
                player.GetComponent<PlayerController>().PlayerTeleported -= OnPlayerTeleported;
            }
            StoryController.Instance.OnWorldMapChanged -= SetCameraMapLocation;
        }

        void OnPlayerClicked()
        {
            isPlayerClicked = true;
        }

        void Update()
        {
            // Counts down every frame, not only after a click, so the wait left when a click
            // arrives can be shorter than 1.2 seconds or already spent.
            timeToWait -= Time.deltaTime;

            if (StoryController.Instance.IsDialogueVisible()) {
                //disable camera panning and zooming over dialogue box
                proCamera2DPanAndZoom.DisableOverUGUI = true;
            }
            else {
                proCamera2DPanAndZoom.DisableOverUGUI = false;
            }

            // No input leaves FollowPlayer; only FocusOnPlayer's coroutine or an outside
            // ChangeState call does.
            if (state == State.FollowPlayer) return;
            // After a player click, input waits until the countdown reaches zero, then the click
            // is consumed and the countdown restarts.
            if (isPlayerClicked) {
                if (timeToWait > 0) return;
                isPlayerClicked = false;
                timeToWait = 1.2f;
            }
            if (isTransitioning) return;
            if (!StoryController.Instance.IsDialogueVisible()) {
                // Any nonzero scroll, right stick or trigger axis switches to PanAndZoom, but not
                // while a dialogue is shown.
                if ((InputManager.GetAxis("Mouse ScrollWheel") != 0 || InputManager.GetAxis("VerticalRight") != 0 || InputManager.GetAxis("HorizontalRight") != 0 || InputManager.GetAxis("JoystickRT") != 0 || InputManager.GetAxis("JoystickLT") != 0)) {
                    if (state != State.PanAndZoom) ChangeState(State.PanAndZoom);
                }
            }
            if (InputManager.GetAxis("JoystickRT") != 0 || InputManager.GetAxis("JoystickLT") != 0)
            {
                if (!StoryController.Instance.IsDialogueVisible()) {
                    // Example: RT 1 and LT 0 give 1, so the total rises by 0.2 per frame and the
                    // camera zooms by 0.2 with zero duration. Once the total sits at 5, the
                    // clamped value no longer changes and no zoom is applied.
                    var increment = InputManager.GetAxis("JoystickRT") - InputManager.GetAxis("JoystickLT");

                    var futureZoom = Mathf.Clamp(manualZoomAmount + increment * manualZoomSpeed, minZoom, maxZoom);
                    if (futureZoom != manualZoomAmount)
                    {
                        manualZoomAmount = futureZoom;
                        ProCamera2D.Zoom(increment * manualZoomSpeed, 0.0f);
                    }
                }
            }
            // The press frame only records the drag origin; distance is measured on later frames
            // while the button is held.
            if (Input.GetMouseButtonDown(0)) {
                dragOrigin = Input.mousePosition;
                return;
            }
            if (!Input.GetMouseButton(0)) return;
            // The screen delta is converted to viewport units and made absolute. On a full-screen
            // camera, a 200-pixel horizontal drag on a 1920-pixel-wide screen gives about 0.104,
            // which passes the 0.1 threshold.
            Vector3 pos = worldCamera.GameCamera.ScreenToViewportPoint(Input.mousePosition - dragOrigin);
            if (pos.x < 0) pos.x = pos.x * -1;
            if (pos.y < 0) pos.y = pos.y * -1;
            if (pos.x > 0.1f || pos.y > 0.1f) {
                if (state != State.PanAndZoom) ChangeState(State.PanAndZoom);
            }
        }

        void Idle()
        {
            DisableAllPlugins();
            RemoveAllCameraTargets();
        }

        void PanAndZoom()
        {
            DisableAllPlugins();
            RemoveAllCameraTargets();
            proCamera2DPanAndZoom.enabled = true;
            proCamera2DPanAndZoom.UseMouseInput = true;
            proCamera2DPanAndZoom.UseTouchInput = false;

            // Handheld devices that support touch use touch input instead of mouse; handhelds
            // without touch keep the mouse.
            if (MonoSingleton<SettingsManager>.Instance.IsHandheldDevice()) {
                proCamera2DPanAndZoom.UseMouseInput = !Input.touchSupported;
                proCamera2DPanAndZoom.UseTouchInput = Input.touchSupported;
            }

            proCamera2DPanAndZoom.MouseZoomSpeed = 100;
            proCamera2DPanAndZoom.AllowPan = true;
            proCamera2DPanAndZoom.AllowZoom = true;

            // The coroutine runs after this method returns, so the joystick target setup happens
            // 0.05 seconds after entering the state.
            StartCoroutine(AdjustForManualPanning());
        }

        IEnumerator AdjustForManualPanning() {
            yield return new WaitForSeconds(0.05f);

            // With a joystick, gamepadCameraScroll becomes the only camera target and is told to
            // stop following.
            if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive()) {
                RemoveAllCameraTargets();
                AddTargetsToCamera(new List<Transform>() { gamepadCameraScroll.transform});
                gamepadCameraScroll.SetFollow(false);
            }
        }

        void FollowPlayer()
        {
            DisableAllPlugins();
            RemoveAllCameraTargets();
            worldCamera.HorizontalFollowSmoothness = 0.15f;
            worldCamera.VerticalFollowSmoothness = 0.15f;
            // The player transform is the only target after the reset above.
            worldCamera.AddCameraTarget(player);
            gamepadCameraScroll.SetFollow(true);
        }

        /// <summary>
        /// Unlike the other states, existing camera targets are kept, and the targets list is added
        /// on top with duplicates skipped.
        /// </summary>
        void ZoomToFit()
        {
            DisableAllPlugins();
            AddTargetsToCamera(targets);
            zoomToFitTargets.MaxZoomInAmount = 1;
            zoomToFitTargets.MaxZoomOutAmount = 2.5f;
            zoomToFitTargets.enabled = true;
        }

        void OnPlayerTeleported(string locationID)
        {
            FocusOnPlayer();
        }

        public void FocusOnPlayer()
        {
            ChangeState(State.FollowPlayer);
            // Follows first, then switches to PanAndZoom after 1.5 seconds; during the wait Update
            // returns early.
            StartCoroutine(BeginTransition(State.PanAndZoom));
        }

        void RemoveAllCameraTargets()
        {
            worldCamera.RemoveAllCameraTargets();
            targets = new List<Transform>();
        }

        void DisableAllPlugins()
        {
            if (proCamera2DPanAndZoom != null) {
                proCamera2DPanAndZoom.enabled = false;
            }
            if (zoomToFitTargets != null) {
                zoomToFitTargets.enabled = false;
            }
        }

        /// <summary>
        /// Each side's current and target boundary are set to the same value.
        /// </summary>
        void SetNumericBoundaries(float _targetLeftBoundary, float _targetRightBoundary, float _targetTopBoundary, float _targetBottomBoundary)
        {
            if (proCamera2DNumericBoundaries != null)
            {
                proCamera2DNumericBoundaries.LeftBoundary =
                    proCamera2DNumericBoundaries.TargetLeftBoundary = _targetLeftBoundary;
                proCamera2DNumericBoundaries.RightBoundary =
                    proCamera2DNumericBoundaries.TargetRightBoundary = _targetRightBoundary;
                proCamera2DNumericBoundaries.TopBoundary =
                    proCamera2DNumericBoundaries.TargetTopBoundary = _targetTopBoundary;
                proCamera2DNumericBoundaries.BottomBoundary =
                    proCamera2DNumericBoundaries.TargetBottomBoundary = _targetBottomBoundary;
            }
        }

        IEnumerator TransitionBoundaries(Boundaries boundaries)
        {
            SetNumericBoundaries(boundaries.Left, boundaries.Right, boundaries.Top, boundaries.Bot);
            // FocusOnPlayer runs at the end of the frame, after the new boundaries have been
            // assigned.
            yield return new WaitForEndOfFrame();
            FocusOnPlayer();
        }

        public Boundaries GetCurrentMapCameraBoundaries()
        {
            return mapsBoundaries[MonoSingleton<GamebookManager>.Instance.GetPlayerMapLocation()];
        }

        public void SetCameraMapLocation(string id)
        {
            // Example: "golnir" gives left -91, right -56.4, top 77.8, bottom 25.5, then focuses
            // on the player.
            StartCoroutine(TransitionBoundaries(mapsBoundaries[id]));
        }

        /// <summary>
        /// True when any EventSystem raycast at the mouse position hits an object on the layer
        /// named "UI"; hits on other layers are ignored.
        /// </summary>
        public bool IsPointerOverUIObject()
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            
            bool res = false;
            foreach (UnityEngine.EventSystems.RaycastResult raycastResult in results) {
                if (raycastResult.gameObject.layer.Equals(LayerMask.NameToLayer("UI"))) {
                    res = true;
                    break;
                }
            }

            return res;
        }
    }
}
