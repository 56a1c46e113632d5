/*
 * Keeps one mini frame per enemy unit that the combat grid's unit generator creates. Frames are
 * added as UnitCreated events arrive, and Start clears any children present at start. Large UI
 * settings shrink the container and shift each frame's pivot.
 */
using UnityEngine;
using LorroRa.Helpers;

namespace LorroRa
{
    public class EnemyFramesView : MonoBehaviour
    {
        public MiniFrameView enemyFramePrefab;
        public CellGrid CellGrid;

        FLUnitGenerator UnitGenerator;

        void Awake()
        {
            // Scales the container to 65 percent on the x and y axes for large UI.
            if (SettingsManager.Instance.IsLargeUI())
            {
                transform.localScale = new Vector3(0.65f, 0.65f, 1f);
            }
        }

        void OnEnable()
        {
            // Needs an FLUnitGenerator on the CellGrid's object; otherwise the subscription
            // throws.
            UnitGenerator = CellGrid.gameObject.GetComponent<FLUnitGenerator>();
            UnitGenerator.UnitCreated += OnEnemyUnitCreated;
        }

        void OnDisable()
        {
            UnitGenerator.UnitCreated -= OnEnemyUnitCreated;
        }

        private void Start()
        {
            // Clears any frames already under the container before the first frame.
            ClearEnemyFramesContainer();
        }

        public void OnEnemyUnitCreated(System.Object sender, CombatUnitCreatedEventArgs args)
        {
            // Creating other unit types adds no frame.
            if (args.CombatUnit is EnemyUnit)
            {
                CreateEnemyFrame(args.CombatUnit.GetComponent<EnemyUnit>());
            }
        }

        public void ClearEnemyFramesContainer()
        {
            TransformHelper.RemoveChildren(transform);
        }

        public void CreateEnemyFrame(EnemyUnit enemy)
        {
            MiniFrameView enemyFrameInstance = Instantiate(enemyFramePrefab, transform);
            enemyFrameInstance.Init(enemy);

            if (SettingsManager.Instance.IsLargeUI())
            {
                // The large-UI pivot is set on each new frame, alongside the container's smaller
                // scale.
                enemyFrameInstance.GetComponent<RectTransform>().SetPivot(new Vector2(1.8f, 0.5f));
            }
        }
    }
}
