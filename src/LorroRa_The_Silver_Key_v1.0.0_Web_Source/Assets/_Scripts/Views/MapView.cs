/*
 * Collects the map choices of the world regions in use. The two DLC region types count only when
 * GamebookManager's matching DLC check returns true, and DLC regions that fail the check are
 * deactivated. Other code looks choices up by knot ID, path or visibility, and
 * UpdateMapChoiceViewData turns an Ink choice into a shown map choice. While this object is
 * enabled, PlayerController's teleport event is routed to PlaySoundByID, which plays the
 * destination's sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ink.Runtime;

namespace LorroRa
{
    public class MapView : MonoBehaviour
    {
        // ===========================
        // Inspector fields
        // ===========================

        [SerializeField] private WorldMapActiveView[] maps;
        [SerializeField] private PlayerController player;

        // ===========================
        // Private fields
        // ===========================

        private List<MapChoiceView> mapChoices;
        private CoordinateMap[] mapBooks;

        // ===========================
        // Unity message methods
        // ===========================

        private void Awake()
        {
            InitMapChoices();
            DisableInactiveWorldRegions();
            // This runs after regions are deactivated, and GetComponentsInChildren without
            // includeInactive skips inactive objects, so coordinate maps inside hidden DLC regions
            // are not collected.
            mapBooks = GetComponentsInChildren<CoordinateMap>();
        }

        private void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so a disabled map view receives no
            // teleport events and the handler is not added twice.
            player.PlayerTeleported += PlaySoundByID;
        }

        private void OnDisable()
        {
            player.PlayerTeleported -= PlaySoundByID;
        }

        // ===========================
        // Private methods
        // ===========================

        private void PlaySoundByID(string locationID)
        {
            if (string.IsNullOrEmpty(locationID))
            {
                return;
            }

            MapChoiceView choiceView = GetChoiceByPath(locationID);
            if (choiceView == null)
            {
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlayAudio(choiceView.sfx);
        }

        private void InitMapChoices()
        {
            mapChoices = new List<MapChoiceView>();

            foreach (WorldMapActiveView map in maps)
            {
                // A map is included when it is not one of the two DLC types, or when it is one of
                // them and its DLC check passes.
                if ((map.type == WorldMapType.AKATSURAI && MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC()) ||
                    (map.type == WorldMapType.FEATHERED_LANDS && MonoSingleton<GamebookManager>.Instance.IsFeatheredLandsDLC()) ||
                    map.type != WorldMapType.AKATSURAI && map.type != WorldMapType.FEATHERED_LANDS)
                {
                    mapChoices.AddRange(map.mapChoices);
                }
            }
        }


        private void DisableInactiveWorldRegions()
        {
            foreach (WorldMapActiveView map in maps)
            {
                if (map.type == WorldMapType.AKATSURAI && !MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC() || map.type == WorldMapType.FEATHERED_LANDS && !MonoSingleton<GamebookManager>.Instance.IsFeatheredLandsDLC())
                {
                    map.gameObject.SetActive(false);
                }
            }
        }

        public Transform[] GetVisibleMapChoices()
        {
            List<Transform> list = new List<Transform>();
            foreach (MapChoiceView mapChoice in mapChoices)
            {
                if (mapChoice.isVisible)
                {
                    list.Add(mapChoice.transform);
                }
            }
            return list.ToArray();
        }

        public CoordinateMap GetBookMapByID(string id)
        {
            // Returns the first child coordinate map with a matching id, or null when none
            // matches.
            CoordinateMap map = null;
            foreach (CoordinateMap bookMap in mapBooks)
            {
                if (bookMap.id.Equals(id))
                {
                    map = bookMap;
                    break;
                }
            }
            return map;
        }

        public Vector3 GetChoicePositionByPath(string path)
        {
            // Uses an exact match on knotID without stripping a dotted suffix, unlike
            // GetChoiceByPath, and falls back to a fixed position when nothing matches.
            foreach (MapChoiceView mapChoice in mapChoices)
            {
                if (mapChoice.knotID.Equals(path))
                {
                    return mapChoice.transform.position;
                }
            }

            // default
            return new Vector3(-7.99f, 0.44f, 0);
        }

        public MapChoiceView GetChoiceByPath(string fullPath)
        {
            if (fullPath == null)
            {
                return null;
            }
            // Only the part before the first dot is compared, so "harbor.arrival" is looked up as
            // "harbor".
            if (fullPath.Contains("."))
            {
                fullPath = fullPath.Split(new string[] { "." }, System.StringSplitOptions.None)[0];
            }
            foreach (MapChoiceView mapChoice in mapChoices)
            {
                if (fullPath.Equals(mapChoice.knotID))
                {
                    return mapChoice;
                }
            }
            return null;
        }

        public void UpdateMapChoiceViewData(Choice choice)
        {
            // The choice text before the first ">>" is the path, so "harbor>>Sail on" gives
            // "harbor"; a text without ">>" is used whole.
            string id = choice.text.Split(new string[] { ">>" }, System.StringSplitOptions.None)[0];
            MapChoiceView chosenMapChoice = GetChoiceByPath(id);
            if (chosenMapChoice == null)
            {
                return;
            }

            chosenMapChoice.SetVisible(true);
            chosenMapChoice.choice = choice;
            // pathToKnot keeps the unstripped id, including any dotted suffix, and this is what
            // TriggerChoice passes to the story.
            chosenMapChoice.pathToKnot = id;

            // special case
            if (chosenMapChoice.pathToKnot.Equals(MonoSingleton<GamebookManager>.Instance.GetLastActiveKnotID()))
            {
                // The choice matching the last active knot keeps its assigned choice and path but
                // is hidden again.
                chosenMapChoice.SetVisible(false);
            }
        }

        public void HideAllMapChoices()
        {
            foreach (MapChoiceView mapChoice in mapChoices)
            {
                mapChoice.SetVisible(false);
            }
        }

        public void SetDefaultUISelected()
        {
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                return;
            }

            if (GetVisibleMapChoices().Length == 0)
            {
                return;
            }
            // Takes the first visible choice in mapChoices order, which follows the order of the
            // maps array; clearing and then re-selecting makes the EventSystem process the
            // selection anew.
            Button defaultUISelected = GetVisibleMapChoices()[0].GetComponent<MapChoiceView>().button;

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(defaultUISelected.gameObject);
        }

    }
}
