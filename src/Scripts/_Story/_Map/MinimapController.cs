/*
 * Builds the world-side minimap view and the on-screen minimap panel, then keeps the panel's
 * visibility in step with dialogues and the world map. Awake picks a world prefab and creates it,
 * then finds or creates the panel and hands it that view's camera, so this order matters. Enable
 * and disable attach handlers to the story controller's events, chosen by the large UI setting.
 * Update toggles the world map from a key or button.
 */
using UnityEngine;

namespace LorroRa
{
    public class MinimapController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later instances destroy their GameObject.
        /// </summary>
        public static MinimapController Instance;

        /// <summary>
        /// Entry 0 is used by default and entry 1 when either DLC check is true, so the array needs
        /// at least two entries for those cases.
        /// </summary>
        public MinimapWorldView[] minimapWorldViewPrefab;
        [HideInInspector] public MinimapWorldView minimapWorldView;

        public MapView map;

        public MinimapView Minimap { get; private set; }

        [SerializeField] private MinimapView minimapPrefab;

        private UIController UIController;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            int index = 0;
            UIController = GameObject.FindGameObjectWithTag("UIControllers").GetComponent<UIController>();
            if (GamebookManager.Instance.IsAkatsuraiDLC() || GamebookManager.Instance.IsVioletOceanDLC())
            {
                index = 1;
            }

            InstantiateWorldMinimap(index);
            InstantiateMinimap();
        }

        private void InstantiateWorldMinimap(int worldMinimapIndex)
        {
            // An already assigned world view is kept, so repeat calls never make a second copy.
            if (minimapWorldView != null)
            {
                return;
            }

            minimapWorldView = Instantiate(minimapWorldViewPrefab[worldMinimapIndex]);
            minimapWorldView.Init(map);
        }

        private void InstantiateMinimap()
        {
            // A panel already tagged in the scene is reused; the prefab is placed under the scene
            // canvas only when none is found or it lacks a MinimapView.
            var minimapGO = GameObject.FindGameObjectWithTag("Mini Map");
            if (minimapGO != null)
            {
                Minimap = minimapGO.GetComponent<MinimapView>();
            }

            if (Minimap == null)
            {
                Minimap = Instantiate(minimapPrefab, UIController.GetSceneCanvas().transform);
            }

            // Relies on minimapWorldView being built first in Awake; the panel renders through
            // that view's camera.
            Minimap.MinimapCamera = minimapWorldView.minimapCamera;
            Minimap.ShowWorldmapClicked += OnShowWorldMap;

            if (SettingsManager.Instance.IsLargeUI())
            {
                Minimap.ForceHide();
            }
        }

        private void Start()
        {
            // Repeats the large UI hide once every object has finished Awake.
            if (SettingsManager.Instance.IsLargeUI())
            {
                Minimap.ForceHide();
            }
        }

        private void OnEnable()
        {
            // Handlers are chosen by IsLargeUI at enable time, and OnDisable removes them by the
            // same check, so the setting must stay unchanged in between.
            StoryController.Instance.worldmapView.ZoomClicked += OnZoomClicked;

            if (SettingsManager.Instance.IsLargeUI())
            {
                StoryController.Instance.OnDialogueShown  += OnDialogueShow;
                StoryController.Instance.OnDialogueHidden += OnDialogueHide;
            }
            else
            {
                StoryController.Instance.worldmapView.OnDialogueHidden += OnMapDialogueHide;
            }
        }

        private void OnDisable()
        {
            StoryController.Instance.worldmapView.ZoomClicked -= OnZoomClicked;

            if (SettingsManager.Instance.IsLargeUI())
            {
                StoryController.Instance.OnDialogueShown  -= OnDialogueShow;
                StoryController.Instance.OnDialogueHidden -= OnDialogueHide;
            }
            else
            {
                StoryController.Instance.worldmapView.OnDialogueHidden -= OnMapDialogueHide;
            }
        }

        private void OnDestroy()
        {
            if (Minimap != null)
            {
                Minimap.ShowWorldmapClicked -= OnShowWorldMap;
            }
        }

        private void Update()
        {
            // While shortcuts are active and the panel is not animating, M or the Dialogue button
            // closes an open world map or else opens it through the panel.
            if (StoryController.Instance.KeyboardShortcutsActive)
            {
                if (Minimap.IsAnimating())
                {
                    return;
                }

                if (Input.GetKeyDown(KeyCode.M) || InputManager.GetButtonDown("Dialogue"))
                {
                    if (StoryController.Instance.worldmapView.isVisible)
                    {
                        StoryController.Instance.worldmapView.OnCloseButtonClick();
                    }
                    else
                    {
                        Minimap.OnShowWorldmapBtnClick();
                    }
                }
            }
        }

        public void RefreshMinimapTitle()
        {
            Minimap.RefreshLocationLabel();
        }

        private void OnDialogueShow(DialogueView dialogue)
        {
            // Modal pop-ups leave the minimap in place; any other dialogue hides it.
            if (dialogue is ModalView)
            {
                return;
            }

            Minimap.Hide();
        }

        private void OnDialogueHide(DialogueView dialogue)
        {
            // The panel reappears only once no stacked, town or other dialogue is still visible.
            if (StoryController.Instance.IsStackedDialogueVisible())
            {
                return;
            }

            if (StoryController.Instance.visibleTownDialoguesStack.Count > 0)
            {
                return;
            }

            if (StoryController.Instance.IsDialogueVisible())
            {
                return;
            }

            Minimap.Show();
        }

        private void OnShowWorldMap()
        {
            StoryController.Instance.OnShowWorldmapButtonClick();
            // Runs after the world map opens so icons match the zoom level it reports.
            minimapWorldView.ZoomIconsWorldmap(StoryController.Instance.worldmapView.CurrentZoomIndex);
        }

        private void OnMapDialogueHide(DialogueView view)
        {
            // Without large UI, closing the world map resets icon zoom and shows the panel.
            minimapWorldView.ZoomIconsWorldmapDefault();
            Minimap.Show();
        }

        private void OnZoomClicked(int index)
        {
            minimapWorldView.ZoomIconsWorldmap(index);
        }
    }
}
