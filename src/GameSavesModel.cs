/*
 * Keeps the list of saves and looks them up by GUID or by flag, each lookup returning the first
 * match in list order. The resume save is kept apart from the others. It is left out of the
 * date-sorted listing, the ironman and quick-save lookups, and the count. Updates replace the
 * stored entry whole and refresh its date, so the updated save sorts as newest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRa
{
    [Serializable]
    public class GameSavesModel
    {
        public List<GameSave> gameSaves = new List<GameSave>();

        public List<GameSave> FindAllSavesByDateTime()
        {
            try
            {
                // The list is sorted newest first. A single datetime that DateTime.Parse cannot
                // read throws and drops the whole call into the fallback below.
                return gameSaves
                    .Where(g => !g.isResume) // exclude resume save
                    .OrderByDescending(o => DateTime.Parse(o.datetime)).ToList();
            } catch
            {
                // Fallback to reversing the array (For a safe UI sorting since we process front to backend)
                return gameSaves.Reverse<GameSave>().ToList();
            }
        }

        public bool DeleteGameSaveByID(string id)
        {
            bool gameSaveFound = false;
            // The scan runs from the end and stops at the first match, so if GUIDs are duplicated
            // only the last entry is deleted.
            for(int i=gameSaves.Count-1; i>=0; i--)
            {
                if(gameSaves[i].guid == id)
                {
                    gameSaves.RemoveAt(i);
                    gameSaveFound = true;
                    break;
                }
            }

            return gameSaveFound;
        }

        public bool UpdateExistingSave(GameSave gameSave)
        {
            bool isUpdated = false;
            for(int i = 0; i < gameSaves.Count; i++)
            {
                // The passed object replaces the stored one instead of being merged into it. An
                // unknown GUID returns false and adds nothing, so new saves must be added to
                // gameSaves directly.
                if (gameSaves[i].guid.Equals(gameSave.guid))
                {
                    gameSaves[i] = gameSave;
                    // The date is restamped on the stored instance, which is now the caller's
                    // object, so the caller also sees the new time.
                    gameSaves[i].ResetDate();
                    isUpdated = true;
                    break;
                }
            }

            return isUpdated;
        }

        public GameSave FindGameSaveByID(string id)
        {
            for (int i = 0; i < gameSaves.Count; i++)
            {
                if (gameSaves[i].guid == id)
                {
                    return gameSaves[i];
                }                    
            }

            return null;
        }

        public GameSave FindIronmanGameSave()
        {
            for (int i = 0; i < gameSaves.Count; i++)
            {
                if (gameSaves[i].isIronman && !gameSaves[i].isResume)
                {
                    return gameSaves[i];
                }
            }

            return null;
        }

        public GameSave FindQuickSave()
        {
            for (int i = 0; i < gameSaves.Count; i++)
            {
                if (gameSaves[i].isQuickSave && !gameSaves[i].isResume)
                {
                    return gameSaves[i];
                }
            }

            return null;
        }

        public GameSave FindResumeSave()
        {
            for (int i = 0; i < gameSaves.Count; i++)
            {
                if (gameSaves[i].isResume)
                {
                    return gameSaves[i];
                }
            }

            return null;
        }

        public bool IsResumeAvailable()
        {
            return FindResumeSave() != null;
        }
        
        public int GetCount() 
        {
            // if resume is available and loaded, we need to decrement the count by 1
            int size = gameSaves.Count;

            // Only one is subtracted. With five saves, one of them a resume save, the count is
            // four, and it is exact only when the list holds at most one resume save.
            if(FindResumeSave() != null)
            {
                size--;
            }

            return size;
        }
    }
}
