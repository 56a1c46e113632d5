/*
 * Keeps a row of unit portraits sorted by PlayerNumber, plus an arrow above the portrait of the
 * player whose turn it is. OnEnable subscribes to the unit generator's and grid's events. Each new
 * unit gets a portrait, the list is re-sorted and the hierarchy order matched to it, then a
 * coroutine slides the other portraits half a slot outward and places the new one. When a unit is
 * destroyed, its portrait hides, the rest slide half a slot inward, and it leaves the list. On
 * level load and turn end, TransitionTurn moves the arrow to the current player's portrait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class TurnOrderView : MonoBehaviour
    {
        public Button EndTurn;
        public TurnOrderEntryView portraitPrefab;
        public Transform container;
        public List<TurnOrderEntryView> unitPortraits;

        private CellGrid CellGrid;
        [SerializeField]
        private ActiveTurnIconView activeArrow;

        /// <summary>
        /// Every shift on add or remove is half a slot, (width + margin) / 2; with width 100 that
        /// is 57.5.
        /// </summary>
        private float margin = 15f; // Space between
        /// <summary>
        /// Added to a portrait's anchored position to place the arrow 55 units above it.
        /// </summary>
        private Vector2 arrowOffset = new Vector2(0, 55);
        private FLUnitGenerator UnitGenerator;
        /// <summary>
        /// Cached from CellGrid in TransitionTurn and compared with portraits' PlayerNumber to
        /// decide whether the arrow follows a sliding portrait.
        /// </summary>
        private int currentPlayer;
        /// <summary>
        /// Set when the active unit's portrait is removed, so the next TransitionTurn leaves the
        /// arrow where RefreshViewOnRemove put it and clears the flag.
        /// </summary>
        private bool isUnitDestroyedOnItsActiveTurn;

        void Awake()
        {
            EndTurn.onClick.AddListener(() =>
            {
                CombatController.Instance.OnEndTurnButtonClick();
            });
        }

        void OnEnable()
        {
            // Needs CombatController.Instance and its CellGrid to exist when this component is
            // enabled; OnDisable unsubscribes using the fields cached here.
            CellGrid = CombatController.Instance.CellGrid;
           
            UnitGenerator = CellGrid.gameObject.GetComponent<FLUnitGenerator>();
            UnitGenerator.UnitCreated += OnUnitCreated;

            CellGrid.LevelLoadingDone += OnLevelLoadingDone;
            CellGrid.TurnEnded += OnTurnEnded;
            CellGrid.GameEnded += OnGameEnded;
        }

        private void OnDisable()
        {
            UnitGenerator.UnitCreated -= OnUnitCreated;
            CellGrid.TurnEnded -= OnTurnEnded;
            CellGrid.LevelLoadingDone -= OnLevelLoadingDone;
            CellGrid.GameEnded -= OnGameEnded;
        }

        void Start()
        {
            RemoveChildren(container);
        }

        private void OnLevelLoadingDone(object sender, EventArgs arg)
        {
            // The player's unit gets its portrait here once loading is done, before the arrow is
            // first placed.
            var playerUnit = CombatController.Instance.GetPlayerUnit().GetComponent<CombatUnit>();
            OnPlayerUnitCreated(playerUnit);

            TransitionTurn();
        }

        //Called when the player's Unit is created
        private void OnPlayerUnitCreated(CombatUnit playerUnit)
        {
            var entry = CreateEntry(playerUnit);
            unitPortraits.Add(entry);
            SortByTurnOrder();
            // Passes a copy so the coroutine walks a fixed snapshot while later additions re-sort
            // and reassign unitPortraits; the index lookup by PlayerNumber picks the first
            // portrait with that number.
            StartCoroutine(RefreshViewOnAdd(new List<TurnOrderEntryView>(unitPortraits), GetIndexByPlayerNumber(entry.PlayerNumber)));
        }

        //Called when a Unit is created
        private void OnUnitCreated(object sender, CombatUnitCreatedEventArgs arg)
        {
            var entry = CreateEntry(arg.CombatUnit);
            unitPortraits.Add(entry);
            SortByTurnOrder();
            StartCoroutine(RefreshViewOnAdd(new List<TurnOrderEntryView>(unitPortraits), GetIndexByPlayerNumber(entry.PlayerNumber)));
        }

        private void OnTurnEnded(object sender, EventArgs arg)
        {
            TransitionTurn();
        }

        private void OnGameEnded(object sender, EventArgs arg)
        {
            activeArrow.FadeOut();
        }

        private TurnOrderEntryView CreateEntry(CombatUnit unit)
        {
            var entry= Instantiate(portraitPrefab, container);
            entry.Init(unit);
            unit.UnitDestroyed += OnCombatUnitDestroyed;
            return entry;
        }

        private void OnCombatUnitDestroyed(object sender, EventArgs arg)
        {
            // The portrait is found by PlayerNumber, so with duplicate numbers the first matching
            // portrait is the one removed.
            var unit = sender as Unit;
            var entry = GetPortraitByPlayerNumber(unit.GetComponent<CombatUnit>().PlayerNumber);
            if (entry == null) return;

            entry.HidePortrait();
            // Runs before Remove so the removed portrait still has its index and the next-player
            // lookup still sees the full list.
            RefreshViewOnRemove(entry);
            unitPortraits.Remove(entry);
        }

        private void RefreshViewOnRemove(TurnOrderEntryView portrait)
        {
            List<Vector2> toPointList = new List<Vector2>();

            int index = GetIndexByPlayerNumber(portrait.PlayerNumber);
            // Portraits left of the removed one move right by half a slot and those to its right
            // move left, closing the gap from both sides.
            for (int i = 0; i < unitPortraits.Count; i++)
            {
                float width = unitPortraits[i].GetComponent<RectTransform>().rect.width;
                Vector2 tempPos = unitPortraits[i].GetComponent<RectTransform>().anchoredPosition;

                if (i < index)
                {
                    tempPos.x += (width + margin) / 2;
                }
                else if (i > index)
                {
                    tempPos.x -= (width + margin) / 2;
                }

                if (i != index)
                {
                    // The arrow rides along with the current player's portrait, unless the removed
                    // portrait is the current player's, which is handled below.
                    if (currentPlayer == unitPortraits[i].PlayerNumber &&
                        portrait.PlayerNumber != currentPlayer)
                    {
                        activeArrow.Slide(tempPos + arrowOffset);
                    }

                    unitPortraits[i].Slide(tempPos);
                    // Holds targets only for the surviving portraits, so each index past the
                    // removed one is one lower than in unitPortraits.
                    toPointList.Add(tempPos);
                }
            }

            if (portrait.PlayerNumber == currentPlayer)
            {
                isUnitDestroyedOnItsActiveTurn = true;
                int nextTurnPlayerIndex = GetNextPlayerInTurnIndex();
                // Converts an index in unitPortraits into one in toPointList; e.g. numbers 0,1,2
                // with 1 removed: next is index 2, minus one gives 1, player 2's new spot.
                if (nextTurnPlayerIndex > 0) nextTurnPlayerIndex--;
                activeArrow.Slide(toPointList[nextTurnPlayerIndex] + arrowOffset);
            }
        }

        /// <summary>
        /// Slides each existing portrait half a slot away from the added one at index, counting how
        /// many sit on each side, then sets the added portrait's final position and shows it.
        /// </summary>
        private IEnumerator RefreshViewOnAdd(List<TurnOrderEntryView> unitPortraits, int index)
        {
            Vector2 tempPos = new Vector2(0, 0);
            //calculate width of portrait, same for all elements
            float width = unitPortraits[index].GetComponent<RectTransform>().rect.width;
            int offsetLeft = 0, offsetRight = 0;

            for (int i = 0; i < unitPortraits.Count; i++) //calculate end position for each portrait
            {
                if (i != index) //skip added one
                {
                    //Show already existant ones in the list
                    unitPortraits[i].GetComponent<CanvasGroup>().alpha = 1;

                    // Reading the position only after a running tween ends makes the shift start
                    // from its real end point rather than jumping mid-move.
                    while (unitPortraits[i].tween.tweening) { yield return null; } //wait until portrait movement finishes
                    tempPos = unitPortraits[i].GetComponent<RectTransform>().anchoredPosition;
                    //calculate offset depending on relative position compared to index, that way we already know the target
                    if (i < index)
                    {
                        tempPos.x -= (width / 2 + margin / 2);
                        offsetLeft++;
                    }
                    else if (i > index)
                    {
                        tempPos.x += (width / 2 + margin / 2);
                        offsetRight++;
                    }
                    //wait till tween is finished, then refresh the transform to avoid a jump in movement
                    while (unitPortraits[i].tween.tweening) { yield return null; }
                    //while changing position, move active arrow too
                    if (currentPlayer == unitPortraits[i].PlayerNumber)
                    {
                        //Move the turn's arrow properly too
                        activeArrow.Slide(tempPos + arrowOffset);
                    }
                    unitPortraits[i].Slide(tempPos);
                }
            }
            //available offset refers to the safe space in that direction, so they match,
            //to find whether it is left or right we calculate the difference at the end
            int offSet = 0;
            while (unitPortraits[index].tween.tweening) { yield return null; }
            tempPos = unitPortraits[index].GetComponent<RectTransform>().anchoredPosition;
            // The added portrait moves by the side imbalance: with 3 portraits left and 1 right,
            // offSet is 2 and x grows by 2 × 57.5 = 115.
            if (offsetLeft > offsetRight)
            {
                offSet = offsetLeft - offsetRight;
                tempPos.x += (width / 2 + margin / 2) * offSet;
            }
            else if (offsetRight > offsetLeft)
            {
                offSet = offsetRight - offsetLeft;
                tempPos.x -= (width / 2 + margin / 2) * offSet;
            }

            // Pone el activeArrow al ultimo, dependiendo de quien sea el CombatUnit
            if (currentPlayer == unitPortraits[index].PlayerNumber)
            {
                // Alinear el activeArrow con el que está en su turno
                activeArrow.Slide(tempPos + arrowOffset);
            }

            // Set directly rather than slid, since PlacePortrait reveals it at its final spot.
            unitPortraits[index].GetComponent<RectTransform>().anchoredPosition = tempPos;
            unitPortraits[index].PlacePortrait();
        }

        private int GetIndexByPortrait(TurnOrderEntryView portrait)
        {
            for (int i = 0; i < unitPortraits.Count; i++)
            {
                if (portrait == unitPortraits[i])
                {
                    return i;
                }
            }
            // Returns 0 when not found, the same as for the first entry.
            return 0;
        }

        private int GetIndexByPlayerNumber(int playerNumber)
        {
            for (int i = 0; i < unitPortraits.Count; i++)
            {
                if (playerNumber == unitPortraits[i].PlayerNumber)
                {
                    return i;
                }
            }
            // Also returns 0 when no portrait has that number, so callers cannot tell a miss from
            // the first index.
            return 0;
        }

        private TurnOrderEntryView GetPortraitByPlayerNumber(int playerNumber)
        {
            TurnOrderEntryView item = null;
            foreach (TurnOrderEntryView p in unitPortraits)
                if (p.PlayerNumber == playerNumber)
                {
                    item = p;
                    break;
                }
            return item;
        }

        private void SortByTurnOrder()
        {
            // OrderBy is stable, so equal player numbers keep their insertion order; the field is
            // replaced by a new list.
            unitPortraits = unitPortraits.OrderBy(o => o.PlayerNumber).ToList(); //sort array by player number

            for (int i = 0; i < unitPortraits.Count; i++) //get index and set as sibling
            {
                // Matching the sibling index to list order keeps the hierarchy order in turn
                // order.
                unitPortraits[i].transform.SetSiblingIndex(i);
            }
        }

        private void TransitionTurn()
        {
            currentPlayer = CellGrid.CurrentPlayerNumber;

            // Requires a portrait for the current player number to exist.
            Vector2 finalPosition = GetPortraitByPlayerNumber(currentPlayer).GetComponent<RectTransform>().anchoredPosition;
            if (!isUnitDestroyedOnItsActiveTurn)
            {
                activeArrow.Slide(finalPosition + arrowOffset);
            }
            else
            {
                isUnitDestroyedOnItsActiveTurn = false;
            }
        }

        /// <summary>
        /// Looks for a portrait numbered exactly currentPlayer + 1; if several match, the last
        /// wins; with none (last player or a gap), returns 0, wrapping to the first portrait.
        /// </summary>
        private int GetNextPlayerInTurnIndex()
        {
            int indexLastUnit = unitPortraits.Count - 1;
            int indexFoundUnit = 0;

            bool wasFound = false;
            for (int i = 0; i <= indexLastUnit; i++)
            {
                if (currentPlayer + 1 == unitPortraits[i].PlayerNumber)
                {
                    indexFoundUnit = i;
                    wasFound = true;
                }
            }

            if (wasFound) return indexFoundUnit;

            return 0;
        }

        private void RemoveChildren(Transform parentContainer)
        {
            //Destroys all children
            for (int i = parentContainer.childCount - 1; i >= 0; i--) 
            {
                // Evita destruir al hijo ActiveTurnIcon
                if (parentContainer.GetChild(i)
                .gameObject.GetComponent<ActiveTurnIconView>() == null)
                {
                    Destroy(parentContainer.GetChild(i).gameObject);
                }
            }
        }
    }
}
