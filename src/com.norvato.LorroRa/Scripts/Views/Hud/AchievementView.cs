/*
 * Shows one achievement entry. Init writes the title and a smaller, tinted description as rich
 * text, stores the id and calls SetLocked. SetLocked reconciles unlock state between the
 * storefront achievement managers and LocalStorage, then picks the locked or unlocked icon.
 * RefreshCounter adds a progress counter for one achievement outside the menu scene.
 */
namespace LorroRa
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Text;

    public class AchievementView : MonoBehaviour
    {
        public Image icon;
        public Text fullText;
        public Text counterText;

        private string achievementID;
        private StringBuilder sb = new StringBuilder();

        public string GetAchievementID()
        {
            return achievementID;
        }

        /// <summary>
        /// The text becomes "Title:", then a newline, then the description wrapped in a size 20 tag
        /// and a colour tag, which the Text component renders as rich text.
        /// </summary>
        public void Init(Achievement achievement)
        {
            sb.Clear();
            sb.Append(achievement.title);
            sb.Append(":");
            sb.Append("\n");
            sb.Append("<size=\"20\"><color=\"#A5D4F3\">");
            sb.Append(achievement.desc);
            sb.Append("</color></size>");
            fullText.text = sb.ToString();

            achievementID = achievement.id;
            this.SetLocked(achievement);
        }

        public void RefreshCounter()
        {
            counterText.gameObject.SetActive(false);
            // While any MenuController instance exists the counter stays hidden; otherwise it
            // shows only for the one id below, as defeated enemies over a fixed 100.
            if (MenuController.Instance != null) return;
            if (achievementID == "ACH_EXTREME_PREDJUDICE")
            {
                counterText.gameObject.SetActive(true);
                counterText.text = BestiaryController.Instance.GetDefeatedEnemiesCounter(false).ToString() + "/100";
            }
        }

        /// <summary>
        /// Sync runs both ways for each platform: an unlock the platform reports is copied into
        /// LocalStorage, otherwise a local unlock is pushed to the platform. Steam is consulted
        /// only once SteamManager is initialized. The icon is then chosen from LocalStorage alone.
        /// </summary>
        public void SetLocked(Achievement ach)
        {
            if (SteamManager.Initialized)
            {
                if (MonoSingleton<SteamAchievementsManager>.Instance != null)
                {
                    if (MonoSingleton<SteamAchievementsManager>.Instance.GetSteamAchievement(ach.id))
                    {
                        LocalStorage.UnlockAchievement(ach.id);
                    }
                    else if (LocalStorage.IsAchievementUnlocked(ach.id))
                    {
                        MonoSingleton<SteamAchievementsManager>.Instance.UnlockSteamAchievement(ach.id);
                    }
                }
            }
            if (MonoSingleton<GogAchievementsManager>.Instance != null)
            {
                if (MonoSingleton<GogAchievementsManager>.Instance.GetGOGAchievement(ach.id))
                {
                    LocalStorage.UnlockAchievement(ach.id);
                }
                else if (LocalStorage.IsAchievementUnlocked(ach.id))
                {
                    MonoSingleton<GogAchievementsManager>.Instance.UnlockGOGAchievement(ach.id);
                }
            }
            if (LocalStorage.IsAchievementUnlocked(ach.id))
            {
                SetIconUnlocked(ach);
            }
            else
            {
                SetIconLocked(ach);
            }
        }

        /// <summary>
        /// Both sprite and overrideSprite are set because an Image displays overrideSprite when one
        /// is set, so a leftover override would hide the new sprite.
        /// </summary>
        private void SetIconUnlocked(Achievement ach)
        {
            icon.sprite = ach.icon;
            icon.overrideSprite = ach.icon;
        }

        private void SetIconLocked(Achievement ach)
        {
            icon.sprite = ach.icon_locked;
            icon.overrideSprite = ach.icon_locked;
        }
    }
}
