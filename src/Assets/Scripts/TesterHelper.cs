/*
 * Developer test hooks. At start, logs the titles of enemies whose action points cover at least
 * two attacks. During play, the Z key travels to a map location and the K key exports item data to
 * CSV. A bestiary method logs defeated enemy names from the saved Bestiary file.
 */
using System.Collections.Generic;
using UnityEngine;

using LorroRa.Story;
using LorroRa.Story.UI;

namespace LorroRa.Helpers
{
    public class TesterHelper : MonoBehaviour
    {
        public CombatEncountersList EncountersList;

        public ItemList ItemsDB;

        public QuestList QuestList;

        //TEST CASES
        public bool TestIsStoryBugged;

        private void Start()
        {
            List<UnitData> unitData = EncountersList.GetUniqueEnemies(WorldmapArea.None);
            string printMessage = "";
            foreach (var item in unitData)
            {
                // With an attack cost of 3, an enemy with 6 action points is listed and one with 5
                // is not. The logged string keeps a trailing comma.
                if (item.attackAPCost * 2 <= item.actionPoints)
                {
                    printMessage += item.title + ", ";
                }
            }

            Debug.Log(printMessage);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                // The map choice is triggered before the location changes to that same ID.
                StoryController.Instance.OnMapChoiceTriggered("yellowport");
                StoryController.Instance.ChangeMapLocation("yellowport", "sokara", false);
            }
            else if (Input.GetKeyDown(KeyCode.K))
            {
                FileManager.WriteItemsDataToCSV(ItemsDB);
            }
        }

        void TestBestiary()
        {
            BestiaryData bestiaryData = FileManager.Load<BestiaryData>("Bestiary");

            if (bestiaryData != null && bestiaryData.enemyNames.Count > 0)
            {
                Debug.Log("Global defeated enemies in the Bestiary file:");
                foreach (string enemyName in bestiaryData.enemyNames)
                {
                    Debug.Log(enemyName);
                }
            }
            else
            {
                Debug.Log("No defeated enemies found in the Bestiary file.");
            }
        }
    }
}
