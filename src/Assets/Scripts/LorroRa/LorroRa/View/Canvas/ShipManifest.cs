/*
 * Builds the ship manifest list on every Show. It clears the container, then adds one row per ship
 * in ShipsController's database that is not destroyed, or a single empty-state row when none
 * remain. Each row shows type, crew quality coloured by rarity frame, capacity, cargo IDs and dock
 * location, with alternating row backgrounds. While visible and no stacked dialogue is open, the
 * right stick scrolls the custom scrollbar in fixed steps.
 */
using System.Collections.Generic;
using UnityEngine;
using LorroRa.Helpers;

namespace LorroRa
{
    public class ShipManifest : DialogueView
    {
        public ShipEntryView shipEntryPrefab;
        public ShipEntryView shipEntryEmptyPrefab;
        public Transform container;
        public ShipList shipDatabase;
        public List<Ship> shipList;
        public CustomScrollbar scrollbar;

        protected override void Update()
        {
            base.Update();

            //Do not scroll the Ship if there is a modal dialogue being shown.
            if (UIController.IsStackedDialogueVisible())
            {
                // Checked before visibility, so a stacked dialogue blocks scrolling even while the
                // manifest is open.
                return;
            }

            if (!isVisible)
            {
                return;
            }

            // Pushing the stick up calls the top-scroll handler and pushing it down calls the
            // bottom one. Both step the scrollbar by 0.05 on every frame the stick is held.
            if (InputManager.GetAxis("VerticalRight") > 0)
            {
                OnScrollTopBtnClick();
                return;
            }
            else if (InputManager.GetAxis("VerticalRight") < 0)
            {
                OnScrollBotBtnClick();
                return;
            }
        }

        private void OnScrollTopBtnClick()
        {
            scrollbar.OnScrollTopBtnClick(0.05f);
        }

        private void OnScrollBotBtnClick()
        {
            scrollbar.OnScrollBotBtnClick(0.05f);
        }

        public override void Show()
        {
            base.Show();
            // Rebuilding on each Show means the rows reflect the ship data at the moment the
            // manifest opens.
            Init();
        }

        public void Init()
        {
            // Old rows are removed first, so repeated Show calls do not duplicate entries.
            TransformHelper.RemoveChildren(container);

            // Counts only the rows actually created. It drives both the alternating backgrounds
            // and the empty-state check.
            int shipIndex = 0;
            foreach (Ship ship in ShipsController.Instance.shipDatabase.ships)
            {
                if (ship.isDestroyed)
                {
                    continue;
                }

                ShipEntryView entry = Instantiate(shipEntryPrefab, container);
                entry.type.text = ship.type.ToString();
                entry.crewQuality.text = ship.crew.ToString();

                // Apply rpg frame colors
                switch (ship.crew)
                {
                    case CrewQuality.Average:
                        entry.crewQuality.color = FrameHelper.Instance.Colors[FrameType.Atypique];
                        break;
                    case CrewQuality.Good:
                        entry.crewQuality.color = FrameHelper.Instance.Colors[FrameType.Rare];
                        break;
                    case CrewQuality.Excellent:
                        entry.crewQuality.color = FrameHelper.Instance.Colors[FrameType.Epic];
                        break;
                    default:
                        entry.crewQuality.color = FrameHelper.Instance.Colors[FrameType.Commun];
                        break;
                }

                entry.capacity.text = ship.capacity.ToString();

                // initialize cargo string
                string cargoStr = "";
                if (ship.cargo != null)
                {
                    // Joins the item IDs with commas and no trailing separator. Cargo A, B and C,
                    // for example, gives "A, B, C". A null or empty cargo list leaves the string
                    // empty.
                    for (int i = 0; i < ship.cargo.Count; i++)
                    {
                        cargoStr += ship.cargo[i].itemID;
                        if (i + 1 < ship.cargo.Count)
                        {
                            cargoStr += ", ";
                        }
                    }
                }

                entry.cargo.text = cargoStr;
                entry.dockedAt.text = ship.cityDocked;
                // A sailing ship replaces the dock name with red "At Sea" text.
                if (ship.isSailing)
                {
                    entry.dockedAt.text = "At Sea";
                    entry.dockedAt.color = entry.redColor;
                }

                // This check runs after the sailing one, so it can replace the "At Sea" text with
                // the abbreviation while the red colour stays.
                if (ship.cityDocked.Equals("Inn Of Perfect Contentment"))
                {
                    entry.dockedAt.text = "Inn of P.C.";
                }

                // Incremented before the parity test, so the first, third, fifth and later odd
                // rows get the highlighted sprite. On even rows the background is turned off.
                shipIndex++;

                // displays either a highlighted or normal background.
                if (shipIndex % 2 != 0)
                {
                    entry.background.overrideSprite = entry.highlightedRow;
                }
                else
                {
                    entry.background.enabled = false;
                }
            }

            // Zero here means every ship was destroyed or the database is empty.
            if (shipIndex == 0)
            {
                Instantiate(shipEntryEmptyPrefab, container);
            }
        }
    }
}
