/*
 * Achievement asset, created from the editor asset menu, holding display texts, icons, category,
 * world map area and flags. Its helpers decide which DLC it needs from its area or from the
 * explicit flag, and map an area to a French display name.
 */
using UnityEngine;

namespace LorroRa {
    [CreateAssetMenu(fileName = "Achievement", menuName = "LorroRa/Achievements/New Achievement")]
    public class Achievement : ScriptableObject
    {
        public string id;
        public Sprite icon;
        public Sprite icon_locked;
        public string title;
        [TextArea]
        public string desc;
        public AchievementType type;
        public WorldmapArea location;
        public bool isIronman;
        public bool requiresDLC;

        /// <summary>
        /// Setting requiresDLC makes each of the three DLC checks return true whatever the
        /// location, so such an achievement counts as requiring all three.
        /// </summary>
        public bool RequiresAkatsuraiDLC() =>
            location == WorldmapArea.Akatsurai
            || requiresDLC;

        /// <summary>
        /// Two areas, AnkonKonu and VioletOcean, both count as the Violet Ocean DLC.
        /// </summary>
        public bool RequiresVioletOceanDLC() =>
            location == WorldmapArea.AnkonKonu
            || location == WorldmapArea.VioletOcean 
            || requiresDLC;

        public bool RequiresCastleOfLostSoulsDLC() =>
            location == WorldmapArea.CastleOfLostSouls
            || requiresDLC;
        
        /// <summary>
        /// WorldmapArea.None and any area without a case keep the default "None" string.
        /// </summary>
        public static string GetLocationNameByAchievementArea(WorldmapArea area) {
            string location = "None";
            switch (area)
            {
                case WorldmapArea.IsleOfDruids:
                    location = "L'île des druides";
                    break;
                case WorldmapArea.Sokara:
                    location = "Sokara";
                    break;
                case WorldmapArea.Golnir:
                    location = "Golnir";
                    break;
                case WorldmapArea.TheGreatSteppes:
                    location = "Les Grandes Steppes";
                    break;
                case WorldmapArea.Uttaku:
                    location = "Uttaku";
                    break;
                case WorldmapArea.Akatsurai:
                    location = "Akatsurai";
                    break;
                case WorldmapArea.VioletOcean:
                    location = "L'océan violet";
                    break;
                case WorldmapArea.AnkonKonu:
                    location = "Ankon-Konu";
                    break;
                case WorldmapArea.CastleOfLostSouls:
                    location = "Le château des Âmes perdues";
                    break;
                case WorldmapArea.None:
                    break;
                default:
                    break;
            }
            return location;
        }

    }
}
