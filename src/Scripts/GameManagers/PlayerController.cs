/*
 * Moves the player figure across the map toward a chosen point one frame at a time, then hands
 * control to the choice found there, and swaps between a walking figure and a ship figure. Awake
 * keeps a single static instance, and OnEnable subscribes to backpack item events and to sailing
 * and profession changes, so items play effects and sounds at the player's position and the figure
 * refreshes itself. BeginMove stores the target and switches to IsMoving, after which Update calls
 * Travel every frame until arrival. On arrival the player becomes clickable, the camera returns to
 * pan-and-zoom, the knot ID is recorded and the choice is triggered. The Teleport overloads skip
 * travel and jump straight to a position.
 */
using System;
using UnityEngine;

namespace LorroRa
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; any later instance destroys its own GameObject
        /// instead.
        /// </summary>
        public static PlayerController Instance;

        /// <summary>
        /// Only IsMoving makes Update call Travel, and OnPlayerFigureClicked accepts clicks in
        /// every state except IsMoving.
        /// </summary>
        public enum State { Idle, IsMoving, IsClickable }
        public State state;

        /// <summary>
        /// Units per second for Vector3.MoveTowards, so at 1.3 and a 60 fps frame (about 0.0167 s)
        /// the figure advances roughly 0.022 units per frame.
        /// </summary>
        public float speed = 1.3f;
        public float acceleration = 1f;
        public SpriteRendererPulser glow;
        public PlayerView playerFigure;
        public ShipPlayerView shipFigure;
        /// <summary>
        /// Set by BeginMove and read by Travel, so it must be assigned before the state becomes
        /// IsMoving.
        /// </summary>
        private Transform endPoint;
        [SerializeField] private CameraController worldCamera;
        [SerializeField] private MapView mapView;

        public Action PlayerClicked;
        public Action<string> PlayerTeleported;

        void Awake()
        {
            if (Instance == null)
                Instance = this;
            else if (Instance != this)
                Destroy(gameObject);
        }

        void OnEnable()
        {
            // These singletons must already exist when this component is enabled, and OnDisable
            // removes exactly the same handlers so re-enabling does not subscribe twice.
            InventoryController.Instance.backpack.OnItemConsumed += ItemConsumed;
            InventoryController.Instance.backpack.OnItemUsed += ItemUsed;
            MonoSingleton<GamebookManager>.Instance.OnSailingChange += SetFigureOnGroundOrSailing;
            MonoSingleton<GamebookManager>.Instance.OnProfessionChanged += RefreshFigureModel;
        }

        void OnDisable()
        {
            InventoryController.Instance.backpack.OnItemConsumed -= ItemConsumed;
            InventoryController.Instance.backpack.OnItemUsed -= ItemUsed;
            MonoSingleton<GamebookManager>.Instance.OnSailingChange -= SetFigureOnGroundOrSailing;
            MonoSingleton<GamebookManager>.Instance.OnProfessionChanged -= RefreshFigureModel;
        }

        public void SetSailing()
        {
            // Shows the ship and hides the walking figure; SetGround does the reverse and redraws
            // the figure from the current character.
            shipFigure.gameObject.SetActive(true);
            shipFigure.SetShipSkin();
            playerFigure.gameObject.SetActive(false);
        }

        public void SetGround()
        {
            shipFigure.gameObject.SetActive(false);
            playerFigure.gameObject.SetActive(true);
            playerFigure.RefreshImage(MonoSingleton<GamebookManager>.Instance.character);
        }

        void RefreshFigureModel()
        {
            playerFigure.RefreshImage(MonoSingleton<GamebookManager>.Instance.character);
        }

        /// <summary>
        /// Backpack callback: a null item or one that is not IConsumable logs a warning and
        /// returns, otherwise the item's effect plays at the player's position and its sound plays.
        /// </summary>
        public void ItemConsumed(Item item)
        {
            if (item == null)
            {
                Debug.LogWarning("Consuming an item but item is not found!");
                return;
            }

            IConsumable consumableItem = item as IConsumable;

            if(consumableItem == null)
            {
                Debug.LogWarning("item is not consumable but we are trying to consume it!");
                return;
            }

            // An empty animation ID means the item has no visual effect, so only the sound plays.
            if (!consumableItem.GetAnimationID().Equals(string.Empty))
                VFXManager.Instance.Play(consumableItem.GetAnimationID(), this.transform.position, null);

            MonoSingleton<SoundManager>.Instance.PlaySingle(consumableItem.GetSound());
        }

        /// <summary>
        /// Works the same way as ItemConsumed, but for items that implement IUsable.
        /// </summary>
        public void ItemUsed(Item item)
        {
            if (item == null)
            {
                Debug.LogWarning("Consuming an item but item is not found!");
                return;
            }

            IUsable usableItem = item as IUsable;

            if (usableItem == null)
            {
                Debug.LogWarning("item is not consumable but we are trying to consume it!");
                return;
            }

            if (!usableItem.GetAnimationID().Equals(string.Empty))
                VFXManager.Instance.Play(usableItem.GetAnimationID(), this.transform.position, null);

            MonoSingleton<SoundManager>.Instance.PlaySingle(usableItem.GetSound());
        }

        public void ChangeState(State newState)
        {
            // Does nothing when the state is unchanged, so EnableGlow runs only on entering
            // IsClickable; leaving that state does not turn the glow off.
            if (state != newState)
            {
                state = newState;

                switch (state)
                {
                    case State.Idle:
                        break;
                    case State.IsMoving:
                        break;
                    case State.IsClickable:
                        EnableGlow();
                        break;
                }
            }
        }

        /// <summary>
        /// Arrival needs exact equality, which works because MoveTowards clamps to the target
        /// instead of overshooting: 0.05 units away with a 0.022 step goes to 0.028, then 0.006,
        /// then exactly 0, and the following frame takes the arrival branch.
        /// </summary>
        public void Travel()
        {
            if (transform.position == endPoint.position)
            {
                // Leaving IsMoving first stops Update from calling Travel again; the target must
                // carry a MapChoiceView.
                ChangeState(State.IsClickable);
                worldCamera.ChangeState(CameraController.State.PanAndZoom);
                MonoSingleton<GamebookManager>.Instance.SetLastActiveKnotID(endPoint.GetComponent<MapChoiceView>().knotID);
                endPoint.GetComponent<MapChoiceView>().TriggerChoice();
            }
            else
            {
                acceleration = UnityEngine.Random.Range(0.6f, 1.2f);
                transform.position = Vector3.MoveTowards(transform.position, endPoint.position, speed * Time.deltaTime);
            }
        }

        /// <summary>
        /// Ignored once the player is dead; the facing is taken from the current position before
        /// the target is stored.
        /// </summary>
        public void BeginMove(Transform target)
        {
            if (MonoSingleton<GamebookManager>.Instance.IsDead())
                return;

            SetOrientation(target);
            endPoint = target;
            ChangeState(State.IsMoving);
            worldCamera.ChangeState(CameraController.State.FollowPlayer);
        }

        public void Teleport(string endPointKnotID)
        {
            // Looks up the knot's map position through mapView and passes it on to the Vector3
            // overload.
            Vector3 pos = mapView.GetChoicePositionByPath(endPointKnotID);
            Teleport(pos, endPointKnotID);
        }

        public void Teleport(Transform target, string endPointKnotID)
        {
            transform.position = target.position;
            MonoSingleton<GamebookManager>.Instance.SetLastActiveKnotID(endPointKnotID);
            PlayerTeleported?.Invoke(endPointKnotID);
        }

        public void Teleport(Vector3 pos, string endPointKnotID)
        {
            // A null or empty ID sets only the local position, with no knot recorded and no
            // PlayerTeleported event; any other ID moves in world space, records the knot and
            // raises the event.
            if(string.IsNullOrEmpty(endPointKnotID))
                transform.localPosition = pos;
            else
            {
                transform.position = pos;
                MonoSingleton<GamebookManager>.Instance.SetLastActiveKnotID(endPointKnotID);
                PlayerTeleported?.Invoke(endPointKnotID);
            }
        }
        
        void SetOrientation(Transform target)
        {
            // Turns the figure 180 degrees about Y when the target lies to the left; an equal x
            // keeps it facing right.
            if (transform.position.x > target.transform.position.x)
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, 180f, transform.eulerAngles.z);
            else
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, 0, transform.eulerAngles.z);
        }

        private void SetSpeedBasedOnDistance(Vector3 targetPosition)
        {
            float distance = Vector3.Distance(targetPosition, transform.position);             

            // Divides by the current speed, so the result depends on the previous value: distance
            // 10 with speed 1.3 gives about 1.92, while distance 4 gives about 0.77, which is
            // raised to the 1.6 minimum.
            speed = distance / speed *0.25f;

            if (speed < 1.6f)
                speed = 1.6f;
        }

        public void DisableGlow()
        {
            // Hides the glow graphic by zeroing its alpha, then disables the pulser; EnableGlow
            // only re-enables the component and does not restore the alpha itself.
            Color newAlpha = glow.graphic.color;
            newAlpha.a = 0;
            glow.graphic.color = newAlpha;

            glow.enabled = false;
        }

        public void EnableGlow()
        {         
            glow.enabled = true;
        }

        void SetOriginPosition()
        {
            string originKnotID = MonoSingleton<GamebookManager>.Instance.GetLastActiveKnotID();

            // With no stored knot, the figure keeps its position in the scene.
            if (!string.IsNullOrEmpty(originKnotID))
                transform.position = mapView.GetChoicePositionByPath(originKnotID);
        }

        public void OnPlayerFigureClicked()
        {
            // Clicks are ignored while moving or when the camera reports the pointer over UI;
            // subscribers are notified before the StoryView window opens.
            if (state != State.IsMoving && !worldCamera.IsPointerOverUIObject())
            {
                PlayerClicked?.Invoke();
                StoryController.Instance.ShowUIWindowManually<StoryView>();
            }
        }

        void Start()
        {
            // When the map is not functional, the figure is made clickable right away, before it
            // is placed and its figure model chosen.
            if (!StoryController.Instance.isMapFunctional)
                ChangeState(State.IsClickable);

            SetOriginPosition();
            SetFigureOnGroundOrSailing();
        }

        void SetFigureOnGroundOrSailing()
        {
            if(MonoSingleton<GamebookManager>.Instance.IsSailing())
                SetSailing();
            else
                SetGround();
        }

        void Update()
        {
            if (state == State.IsMoving)
                Travel();
        }
    }
}
