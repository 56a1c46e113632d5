/*
 * Forwards achievement unlocks and queries to GalaxyManager's stats-and-achievements interface.
 * Nothing happens, and queries return false, unless Galaxy exists, is fully initialized and the
 * user is signed in.
 */
namespace LorroRa
{
	public class GogAchievementsManager : MonoSingleton<GogAchievementsManager>
	{
        public void UnlockGOGAchievement(string ID)
		{
			if (GalaxyManager.Instance == null) return;
			if (GalaxyManager.Instance.StatsAndAchievements == null) return;
			if (!GalaxyManager.Instance.GalaxyFullyInitialized) return;
			if (!GalaxyManager.Instance.IsSignedIn()) return;

			GalaxyManager.Instance.StatsAndAchievements.SetAchievement(ID);
		}

		public bool GetGOGAchievement(string ID)
		{
			if (GalaxyManager.Instance == null) return false;
			if (GalaxyManager.Instance.StatsAndAchievements == null) return false;
			if (!GalaxyManager.Instance.GalaxyFullyInitialized) return false;
			if (!GalaxyManager.Instance.IsSignedIn()) return false;

			return GalaxyManager.Instance.StatsAndAchievements.GetAchievement(ID);
		}

        /// <summary>
        /// An achievement tied to a DLC is ignored unless that DLC is active. One that requires
        /// both DLCs needs both to be active before it unlocks.
        /// </summary>
        private void OnAchievementUpdated(Achievement achievement)
        {
            if (achievement.RequiresAkatsuraiDLC())
            {
                if (!MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC()) return;
            }

            if (achievement.RequiresVioletOceanDLC())
            {
                if (!MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC()) return;
            }

            UnlockGOGAchievement(achievement.id);
        }
	}
}
