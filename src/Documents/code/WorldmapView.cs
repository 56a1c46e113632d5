/*
 * Dialogue that shows the world map in a ScrollRect and zooms it through five fixed scale levels.
 * Start picks one of two render textures and sizes from DLC checks, hooks the mouse wheel and
 * opens at the lowest zoom; Show resets the zoom and, when the Akatsurai check passes, scrolls to
 * the placeholder that matches the player's location. Buttons, the wheel and the triggers change
 * CurrentZoomIndex, raise ZoomClicked and start a tween whose steps rescale the content through
 * ChangeZoom. Update drives that tween, sets which buttons can be pressed and reads the gamepad
 * axes for zooming and panning.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class WorldmapView : DialogueView
    {
        /// <summary>
        /// Scale factors indexed by CurrentZoomIndex: index 0 is 0.5 and index 4 is 1.5, and these
        /// two ends bound both zoom directions.
        /// </summary>
        float[] zoomLvl = { .5f, .75f, 1f, 1.25f, 1.5f };
        /// <summary>
        /// Pixel sizes for the RawImage, paired by index with renderTextureWorld: index 0 by
        /// default, index 1 when either DLC check in Start passes.
        /// </summary>
        Vector2[] renderTextureSize = { new Vector2(2048, 1480), new Vector2(3481, 2258) };
        /// <summary>
        /// Update calls Loop on every frame, and each step reaches ChangeZoom through the OnChange
        /// handler added in Awake.
        /// </summary>
        Vector2Tween zoomTween = new Vector2Tween();
        public ScrollRect mapContainer;
        public Button zoomInBtn;
        public Button zoomOutBtn;

        /// <summary>
        /// Raised with the new index only after a zoom step is accepted, before its tween starts;
        /// the instant resets in Start and Show do not raise it.
        /// </summary>
        public Action<int> ZoomClicked;

        public int CurrentZoomIndex { get; private set; }
        public RenderTexture[] renderTextureWorld;
        public WorldmapLocationPlaceholder[] placeholderLocations;

        [SerializeField] RawImage rawImage;

        protected override void Awake()
        {
            base.Awake();
            zoomTween.OnChange += ChangeZoom;
        }

        public override void AutomaticHide()
        {
            base.AutomaticHide();
            // Listeners learn of the hide only after the base dialogue has finished its own
            // hiding.
            OnDialogueHidden?.Invoke(this);
        }

        private void Start()
        {
            var dlcIndex = 0;

            // Either DLC check selects the second, larger texture and size pair; otherwise index 0
            // is used.
            if (MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC() || MonoSingleton<GamebookManager>.Instance.IsFeatheredLandsDLC())
            {
                dlcIndex = 1;
            }

            rawImage.texture = renderTextureWorld[dlcIndex];
            rawImage.rectTransform.sizeDelta = renderTextureSize[dlcIndex];

            // Without the Akatsurai check, the view is placed at x 0.5 and y 0.45; otherwise the
            // position is left unchanged here.
            if (!MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC())
            {
                mapContainer.normalizedPosition = new Vector2(0.5f, 0.45f);
            }

            // Wheel events take the same guarded zoom path as the buttons, including the tween and
            // range checks.
            mapContainer.GetComponent<WorldmapScrollRectView>().ScrolledUp += OnScrollWheelUp;
            mapContainer.GetComponent<WorldmapScrollRectView>().ScrolledDown += OnScrollWheelDown;

            // MapZoom applies the scale instantly without tweening, so the map opens at a scale of
            // 0.5.
            CurrentZoomIndex = 0;
            MapZoom();
        }

        public override void Show()
        {
            base.Show();

            // Each opening resets to the lowest zoom, whatever the level was when the map was last
            // closed.
            CurrentZoomIndex = 0;
            MapZoom();

            if (!MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC())
            {
                return;
            }

            if (CurrentZoomIndex > 1)
            {
                return;
            }

            foreach (var t in placeholderLocations)
            {
                // Compares each placeholder's enum name in lowercase (AKATSURAI becomes akatsurai)
                // with the player's location string; every match scrolls the view to that
                // placeholder.
                if (MonoSingleton<GamebookManager>.Instance.GetPlayerMapLocation().Equals(t.type.ToString().ToLower()))
                {
                    ScrollViewFocusHelper.FocusOnItem(mapContainer, t.GetComponent<RectTransform>());
                }
            }
        }

        public void OnZoomInBtnClick()
        {
            // Ignoring clicks during a tween stops the index from running ahead of the scale that
            // is actually shown.
            if (zoomTween.tweening)
            {
                return;
            }

            if (CurrentZoomIndex >= zoomLvl.Length - 1)
            {
                return;
            }

            // For example, index 2 (scale 1.0) becomes index 3 (scale 1.25).
            CurrentZoomIndex++;

            ZoomClicked?.Invoke(CurrentZoomIndex);

            Zoom();
        }

        public void OnZoomOutBtnClick()
        {
            if (zoomTween.tweening)
            {
                return;
            }

            if (CurrentZoomIndex <= 0)
            {
                return;
            }

            CurrentZoomIndex--;

            ZoomClicked?.Invoke(CurrentZoomIndex);

            Zoom();
        }

        public void OnScrollWheelUp(Vector2 value)
        {
            OnZoomInBtnClick();
        }

        public void OnScrollWheelDown(Vector2 value)
        {
            OnZoomOutBtnClick();
        }

        /// <summary>
        /// Runs on every tween step. Restoring the cached normalizedPosition after rescaling keeps
        /// the same relative point of the map in view.
        /// </summary>
        void ChangeZoom(Vector2 currentValue)
        {
            var cachedPos = mapContainer.normalizedPosition;

            mapContainer.content.transform.localScale = new Vector3(currentValue.x, currentValue.y, 1);
            mapContainer.normalizedPosition = cachedPos;
        }

        void Zoom()
        {
            if (zoomTween.tweening)
            {
                return;
            }

            // Animates from the current scale to the target level over 0.2 seconds along an
            // ease-in-out curve.
            zoomTween.Tween(mapContainer.content.transform.localScale, new Vector3(zoomLvl[CurrentZoomIndex], zoomLvl[CurrentZoomIndex], 1), .2f, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }

        protected override void Update()
        {
            base.Update();

            // Loop runs before the button checks, so the interactable state reflects whether the
            // tween is still running after this frame's step.
            zoomTween.Loop();

            if (zoomTween.tweening)
            {
                zoomInBtn.interactable = false;
                zoomOutBtn.interactable = false;
            }
            else
            {
                zoomInBtn.interactable = true;
                zoomOutBtn.interactable = true;
            }

            // The range checks come after the tween check, so they can still disable a button at
            // the ends even when no tween is running.
            if (CurrentZoomIndex >= zoomLvl.Length - 1)
                zoomInBtn.interactable = false;

            if (CurrentZoomIndex <= 0)
                zoomOutBtn.interactable = false;

            // Buttons update even while hidden, but gamepad input is read only when the map is
            // visible and no stacked dialogue covers it.
            if (!isVisible)
                return;

            if (UIController.IsStackedDialogueVisible())
                return;

            // The left trigger zooms in and the right trigger zooms out. Holding a trigger retries
            // every frame, but the tween guard allows only one step per 0.2-second tween, and the
            // return skips panning for that frame.
            if (InputManager.GetAxis("JoystickLT") > 0)
            {
                OnZoomInBtnClick();
                return;
            }
            else if (InputManager.GetAxis("JoystickRT") > 0)
            {
                OnZoomOutBtnClick();
                return;
            }

            // VerticalRight above 0 raises the normalized y by 0.02 and below 0 lowers it;
            // HorizontalRight below 0 raises x and above 0 lowers it.
            if (InputManager.GetAxis("VerticalRight") > 0)
            {
                OnScrollBotBtnClick();
            }

            if (InputManager.GetAxis("VerticalRight") < 0)
            {
                OnScrollTopBtnClick();
            }

            if (InputManager.GetAxis("HorizontalRight") < 0)
            {
                OnScrollRightBtnClick();
            }

            if (InputManager.GetAxis("HorizontalRight") > 0)
            {
                OnScrollLeftBtnClick();
            }
        }

        /// <summary>
        /// All four pan helpers move by a fixed 0.02 of the normalized range per call, so panning
        /// speed follows the frame rate.
        /// </summary>
        void OnScrollLeftBtnClick()
        {
            Vector2 val = new Vector2(mapContainer.normalizedPosition.x - 0.02f, mapContainer.normalizedPosition.y);
            mapContainer.normalizedPosition = val;
        }

        void OnScrollRightBtnClick()
        {
            Vector2 val = new Vector2(mapContainer.normalizedPosition.x + 0.02f, mapContainer.normalizedPosition.y);
            mapContainer.normalizedPosition = val;
        }

        void OnScrollTopBtnClick()
        {
            Vector2 val = new Vector2(mapContainer.normalizedPosition.x, mapContainer.normalizedPosition.y - 0.02f);
            mapContainer.normalizedPosition = val;
        }

        void OnScrollBotBtnClick()
        {
            Vector2 val = new Vector2(mapContainer.normalizedPosition.x, mapContainer.normalizedPosition.y + 0.02f);
            mapContainer.normalizedPosition = val;
        }

        /// <summary>
        /// Instant version of the tween path: it sets the level directly without stopping any
        /// running tween, and keeps the normalized position the same way ChangeZoom does.
        /// </summary>
        void MapZoom()
        {
            var cachedPos = mapContainer.normalizedPosition;

            mapContainer.content.transform.localScale = new Vector3(zoomLvl[CurrentZoomIndex], zoomLvl[CurrentZoomIndex], 1);
            mapContainer.normalizedPosition = cachedPos;
        }
    }
}
