/*
 * Keeps a column of MiniFrameView frames for the allies in a fight. Each AllyUnit the unit
 * generator creates gets a frame, and so does the hero at game start. At each human turn the frame
 * of the acting unit is hidden while the rest are shown. Large UI shrinks and moves the column and
 * shifts each frame's pivot.
 */
namespace LorroRa
{
    using UnityEngine;
    using UnityEngine.UI;
    using LorroRa.Helpers;
    using LorroRa.Story;

    public class AlliesFrameView : MonoBehaviour
    {

        public MiniFrameView allyFrameView;
        public CellGrid CellGrid;

        FLUnitGenerator UnitGenerator;
        VerticalLayoutGroup verticalLayoutGroup;

        void Awake()
        {
            verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();

            if(MonoSingleton<SettingsManager>.Instance.IsLargeUI())
            {
                transform.localScale = new Vector3(0.65f, 0.65f, 1.0f);

                // anchoredPosition is widened to a Vector3 and rebuilt as (x, -155, y); assigning
                // it back keeps only x and y, so the net change is y = -155.
                var pos = (Vector3)transform.GetComponent<RectTransform>().anchoredPosition;
                pos = new Vector3(pos.x, -155, pos.y);
                transform.GetComponent<RectTransform>().anchoredPosition = pos;
            }
        }

        /// <summary>
        /// Requires CellGrid to be assigned and to carry an FLUnitGenerator.
        /// </summary>
        void OnEnable()
        {
            UnitGenerator = CellGrid.gameObject.GetComponent<FLUnitGenerator>();

            UnitGenerator.UnitCreated += OnAllyUnitCreated;
            this.CellGrid.GameStarted += OnGameStarted;
            CellGrid.TurnEnded += OnTurnEnded;
        }

        void OnDisable()
        {
            UnitGenerator.UnitCreated -= OnAllyUnitCreated;
            this.CellGrid.GameStarted -= OnGameStarted;
            CellGrid.TurnEnded -= OnTurnEnded;
        }

        void Start()
        {
            // Empties the container of any children it holds when the view starts.
            ClearAlliesContainer();
        }

        public void OnAllyUnitCreated(object sender, CombatUnitCreatedEventArgs args)
        {
            if (args.CombatUnit is AllyUnit)
            {
                CreateAllyFrame(args.CombatUnit.GetComponent<AllyUnit>());
            }
        }

        public void ClearAlliesContainer()
        {
            transform.RemoveChildren();
        }

        public MiniFrameView CreateAllyFrame(CombatUnit ally)
        {
            MiniFrameView frame = Instantiate(allyFrameView, transform);
            frame.Init(ally);

            if(MonoSingleton<SettingsManager>.Instance.IsLargeUI())
            {
                frame.GetComponent<RectTransform>().SetPivot(new Vector2(-0.7f, 0.5f));
            }
            
            return frame;
        }

        /// <summary>
        /// On a non-human turn nothing changes, so the visibility set on the last human turn stays.
        /// </summary>
        void OnTurnEnded(object sender, System.EventArgs e)
        {
            if (!CombatController.Instance.HumanPlayers.Contains(CellGrid.CurrentUnit.PlayerNumber))
            {
                return;
            }

            MiniFrameView[] frames = GetComponentsInChildren<MiniFrameView>();
            foreach (MiniFrameView f in frames)
            {
                if (f.CombatUnit.Equals(CellGrid.CurrentUnit.GetComponent<CombatUnit>()))
                {
                    f.SetVisible(false);
                }
                else
                {
                    f.SetVisible(true);
                }
            }
        }

        void OnGameStarted(object sender, System.EventArgs e)
        {
            // The current unit at game start gets the hero frame, hidden straight away to match
            // the rule applied at each human turn.
            MiniFrameView f = CreateAllyFrame(CellGrid.CurrentUnit.GetComponent<CombatUnit>());
            f.isHero = true;
            f.SetVisible(false);
        }
    }
}
