/*
 * Drives the minimap overlay: it shows icons for tracked quests and keeps a player marker parented
 * to the sprite of the player's current map, placed at the player's position. Quest icons are
 * rebuilt from scratch on Start, whenever GamebookManager reports a quest update, and whenever the
 * quest log changes a quest's tracking status. Each LateUpdate reads PlayerController.Instance,
 * reparents the marker if the player's map location changed, then converts the player's world
 * position to texture UV through that map's CoordinateMap and from there into the marker's local
 * position. Init must supply the MapView before LateUpdate runs with a player present, because
 * that step dereferences it.
 */
using UnityEngine;

namespace LorroRa
{
    public class MinimapWorldView : MonoBehaviour
    {
        // MINIMAP
        public Camera minimapCamera;
        public Transform playerMarker;
        public Transform questIconsContainer; // Must reference a container.

        public MinimapSpriteView[] minimapSprites;
        public QuestIconView[] questIcons;
        public WorldmapIcon[] mapIcons; // Must reference a container holding all MINIMAP icons instances.

        // Referneces QuestsDB GO.
        public QuestList questDB;

        /// <summary>
        /// Cached in Awake; OnEnable uses it right away, and Awake runs before OnEnable on the same
        /// object, so it is set in time.
        /// </summary>
        GamebookManager gm;
        PlayerController player;
        MapView map;

        /// <summary>
        /// The starting value is overwritten in LateUpdate before it is ever applied to the marker.
        /// </summary>
        Vector2 playerMarkerPosition = new Vector2(0, 1);

        void Awake()
        {
            gm = GamebookManager.Instance;
        }

        void OnEnable()
        {
            // OnDisable removes these same two handlers, so the two methods must change together
            // or a handler is left attached.
            gm.OnQuestUpdated += OnQuestUpdated;
            StoryController.Instance.questsLogView.OnQuestTrackStatusUpdated += RefreshQuestIconsView;
        }

        void OnDisable()
        {
            gm.OnQuestUpdated -= OnQuestUpdated;
            StoryController.Instance.questsLogView.OnQuestTrackStatusUpdated -= RefreshQuestIconsView;
        }

        void Start()
        {
            RefreshQuestIconsView();
        }

        /// <summary>
        /// The quest id text is ignored; any quest update triggers a full rebuild.
        /// </summary>
        void OnQuestUpdated(string text)
        {
            RefreshQuestIconsView();
        }

        public void Init(MapView map)
        {
            this.map = map;
        }

        /// <summary>
        /// Works in two passes: hide every icon, then show the icons each tracked quest picks by
        /// its status. Started uses the first entry of GetInkTargetAreas, Updated uses the second,
        /// and Pending uses the quest's ink_quest_area. Untracked quests and other statuses show
        /// nothing.
        /// </summary>
        public void RefreshQuestIconsView()
        {
            if (questIcons == null) return;

            // Disable all icons.
            foreach (QuestIconView icon in questIcons)
            {
                icon.gameObject.SetActive(false);
            }

            // Enable icons only on quests that the player started.
            foreach (Quest q in questDB.quests)
            {
                QuestStatus status = q.GetQuestStatus(gm);
                bool isQuestTracked = gm.IsQuestTracked(q.ink_knot);

                if (isQuestTracked)
                {
                    // Every icon whose id matches is shown, so several icons can share one area
                    // id.
                    if (status == QuestStatus.Started)
                    {
                        foreach (QuestIconView icon in questIcons)
                        {
                            if (q.GetInkTargetAreas()[0] == icon.id)
                            {
                                icon.gameObject.SetActive(true);
                            }
                        }
                    }
                    else if (status == QuestStatus.Updated)
                    {
                        foreach (QuestIconView icon in questIcons)
                        {
                            // The Count check leaves a quest with only one target area without an
                            // icon in this state.
                            if (q.GetInkTargetAreas().Count > 1 && q.GetInkTargetAreas()[1] == icon.id)
                            {
                                icon.gameObject.SetActive(true);
                            }
                        }
                    }
                    else if (status == QuestStatus.Pending)
                    {
                        // Only the first matching icon is shown, because of the break below.
                        foreach (QuestIconView icon in questIcons)
                        {
                            if (icon.id == q.ink_quest_area)
                            {
                                icon.gameObject.SetActive(true);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Icon scale for each zoom index; indices 2 to 5 all scale to 0.65.
        /// </summary>
        float[] zoomLvl = { 1.35f, 1f, 0.65f, 0.65f, 0.65f, 0.65f };

        /// <summary>
        /// Scales every map icon by the factor for the zoom index. An out-of-range index falls back
        /// to 0, so index 7 scales by 1.35, the same as index 0.
        /// </summary>
        public void ZoomIconsWorldmap(int index = 0)
        {
            if (index < 0 || index >= zoomLvl.Length)
            {
                index = 0;
            }

            foreach (WorldmapIcon icon in mapIcons)
            {
                icon.Scale(zoomLvl[index]);
            }
        }

        /// <summary>
        /// Undoes ZoomIconsWorldmap by letting each icon restore its own default through
        /// ResetDefault.
        /// </summary>
        public void ZoomIconsWorldmapDefault()
        {
            foreach (WorldmapIcon icon in mapIcons)
            {
                icon.ResetDefault();
            }
        }

        /// <summary>
        /// True when the marker already sits under the sprite for the player's current location;
        /// LateUpdate recomputes it at the start of each frame.
        /// </summary>
        bool skip = true;

        /// <summary>
        /// Linear search by id; returns the first match, or null when no sprite has that id.
        /// </summary>
        MinimapSpriteView FindMinimapSpriteByID(string id)
        {
            MinimapSpriteView value = null;
            foreach (MinimapSpriteView sv in minimapSprites)
            {
                if (sv.id == id)
                {
                    value = sv;
                    break;
                }
            }
            return value;
        }

        void LateUpdate()
        {
            // Read every frame so the marker follows whichever player instance exists now; with
            // none, nothing moves.
            player = PlayerController.Instance;
            if (player == null)
            {
                return;
            }

            // Set parent of playermarker.
            if (playerMarker.transform.parent.GetComponent<MinimapSpriteView>().id == GamebookManager.Instance.GetPlayerMapLocation())
            {
                skip = true;
            }
            else
            {
                skip = false;
            }

            // Reparenting only happens when the marker's current parent sprite id differs from the
            // player's map location, so the search runs only on a location change.
            if (!skip)
            {
                MinimapSpriteView sprite = FindMinimapSpriteByID(GamebookManager.Instance.GetPlayerMapLocation());
                // When no sprite carries the location id, the marker keeps its old parent but is
                // still positioned below.
                if (sprite != null)
                {
                    playerMarker.transform.parent = sprite.transform;
                }
            }

            // Without a CoordinateMap for this location there is no UV to use, so the marker is
            // left where it was.
            CoordinateMap bookmap = map.GetBookMapByID(GamebookManager.Instance.GetPlayerMapLocation());

            if (bookmap == null)
            {
                return;
            }

            // Set playerMarker position.
            playerMarkerPosition = bookmap.TextureSpaceUV(player.transform.position);
            // Maps UV from 0..1 onto -m..m around the parent's centre. With horizontalMultiplier
            // 50, u = 0.75 gives 2*50*0.75-50 = 25, u = 0.5 gives 0 and u = 0 gives -50. The y
            // axis works the same way with verticalMultiplier.
            playerMarkerPosition.x = 2 * bookmap.horizontalMultiplier * playerMarkerPosition.x - bookmap.horizontalMultiplier;
            playerMarkerPosition.y = 2 * bookmap.verticalMultiplier * playerMarkerPosition.y - bookmap.verticalMultiplier;

            playerMarker.transform.localPosition = playerMarkerPosition;
        }
    }
}
