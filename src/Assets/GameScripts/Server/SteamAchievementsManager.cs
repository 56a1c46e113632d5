/*
 * Forwards updated achievements to UnlockSteamAchievement unless they need the Akatsurai or Violet
 * Ocean DLC and GamebookManager reports it missing. GetSteamAchievement runs TestSteamAchievement
 * and returns the unlockTest flag.
 */
namespace LorroRa
{
    public class SteamAchievementsManager : MonoSingleton<SteamAchievementsManager>
    {
        private bool unlockTest = false;

        public void UnlockSteamAchievement(string ID)
        {
           
        }

        public void DEBUG_LockSteamAchievement(string ID)
        {
                        
        }

        public bool GetSteamAchievement(string ID)
        {
            TestSteamAchievement(ID);

            return unlockTest;
        }

        void OnAchievementUpdated(Achievement achievement)
        {
            // An achievement tied to a DLC the player lacks is skipped rather than unlocked.
            if (achievement.RequiresAkatsuraiDLC() && !GamebookManager.Instance.IsAkatsuraiDLC())
                return;

            if (achievement.RequiresVioletOceanDLC() && !GamebookManager.Instance.IsVioletOceanDLC())
                return;

            UnlockSteamAchievement(achievement.id);
        }

        private void TestSteamAchievement(string ID)
        {
           
        }
    }
}
