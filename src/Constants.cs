/*
 * Static store of shared values: combat grid and scene numbers, currency caps, item and region
 * ids, player-facing messages, storage keys, hex highlight states, sound and effect names, hint
 * ids, story markup tokens, and lists of debuff, stash and story knot ids. Everything is const or
 * static, so code reads Constants members directly with no instance or setup. The readonly lists
 * only stop the field from being reassigned; their contents can still be changed at runtime, and
 * the icon and meta tag lists are not readonly at all.
 */
using LorroRa;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LorroRa
{
    public static class Constants

    {

        public const ulong NINTENDO_APP_ID = 0;

        public const string NINTENDO_APP_ID_STR = "0x0000000000000000";

        public const string NINTENDO_DEMO_APP_ID_STR = "0x0000000000000000";

        /// <summary>
        /// Combat grid size; the bottom-row constant below is a row index on this grid.
        /// </summary>
        public const int GRID_LENGTH = 6;
        public const int GRID_ROW_BOTTOM_Y = 3; // Where the player start the battle in the grid. Used to calculate obstacles and encounter props where the enemy shouldn't be able to walk through

        /// <summary>
        /// Integer scene identifiers with one distinct value per scene, running 0 to 4; a new scene
        /// needs its own unused number.
        /// </summary>
        public const int INPUT_SCENE = 0;
        public const int MENU_SCENE = 1;
        public const int LOADER_SCENE = 2;
        public const int STORY_SCENE = 3;
        public const int COMBAT_SCENE = 4;
        /// <summary>
        /// Equals int.MaxValue, the largest value an int can hold, so a shard total at this cap
        /// cannot grow further in an int without overflowing.
        /// </summary>
        public const int MAX_SHARDS = 2147483647;
        /// <summary>
        /// Mithral cap, far lower than the shard cap.
        /// </summary>
        public const int MAX_MITHRALS = 999999;
        /// <summary>
        /// Upper limit for the number of stored saves.
        /// </summary>
        public const int MAX_SAVES_CAPACITY = 42;

        /// <summary>
        /// Item ids in the same lowercase, underscore-joined form as the region ids below.
        /// </summary>
        public const string ITEM_FLASK = "flask_of_oblivion";
        public const string ITEM_TRAVELLERS_BAG = "travellers_bag";

        /// <summary>
        /// French text shown to the player as is: a warning before leaving a rare artefact behind,
        /// a notice that trading here needs a merchant's cloak under the Serpent King's laws, and a
        /// notice that the artificer is not yet available.
        /// </summary>
        public const string MSG_WARNING_LEAVE_ARTEFACT = "Vous êtes sur le point de laisser derrière vous un artefact rare. Êtes-vous sûr de vouloir continuer ?";
        public const string MSG_WARNING_TRADING_NOT_ALLOWED = "Pour acheter ou vendre quoi que ce soit ici, vous devez posséder une cape de marchand. Si vous ne possédez pas cet objet, aucun marchand ne contreviendra aux lois du Roi Serpent.";
        public const string MSG_WARNING_ARTIFICER_NOT_ALLOWED = "Vous ne pouvez pas encore accéder à l'artificier.";

        /// <summary>
        /// Region ids, lowercase and joined by underscores; C# string comparison is case-sensitive
        /// by default, so the exact spelling matters.
        /// </summary>
        public const string ISLE_OF_DRUIDS = "isle_of_druids";
        public const string SOKARA = "sokara";
        public const string GOLNIR = "golnir";
        public const string GREAT_STEPPES = "great_steppes";
        public const string UTTAKU = "uttaku";
        public const string AKATSURAI = "akatsurai";
        public const string VIOLET_OCEAN = "violet_ocean";
        public const string FEATHERED_LANDS = "feathered_lands";
        public const string CASTLE_LOST_SOULS = "castle_lost_souls";

        /// <summary>
        /// Two index values, 0 and 1, labelled name and difficulty.
        /// </summary>
        public const int STATS_NAME = 0;
        public const int STATS_DIFFICULTY = 1;

        public const string NOTES = "Notes";
        public const string BESTIARY = "Bestiary";

        /// <summary>
        /// Key strings for stored game data; each value is distinct, so no two containers share a
        /// key, and the numbered stash keys extend the base stash name.
        /// </summary>
        public const string GAMEBOOK_STATE = "GamebookState";
        public const string INVENTORY = "Inventory";
        public const string STASH_INVENTORY = "Stash";
        public const string STASH_INVENTORY_1 = "Stash1"; // additional stash tabs
        public const string STASH_INVENTORY_2 = "Stash2";
        public const string EQUIPPED_INVENTORY = "Equipped";
        public const string SHIPS = "Ships";
        public const string GAME_SAVES = "Saves";
        public const string PRINTED_LINES = "PrintedLines"; //Rendered content. Used for CLIPBOARD

        public const string ACHIEVEMENTS = "Achievements";

        /// <summary>
        /// Unlike the other keys this value begins with an underscore.
        /// </summary>
        public const string STARTING_STASH_LIST = "_starting_stash_items";

        /// <summary>
        /// The function names end at the container name, while the item-list names below add
        /// "_items"; stash has a function name but no matching item-list constant.
        /// </summary>
        public const string UNSET_STARTING_BACKPACK_FUNC = "unset_backpack";
        public const string UNSET_STARTING_STASH_FUNC = "unset_stash";
        public const string UNSET_STARTING_EQUIPPED_FUNC = "unset_equipped";

        public const string UNSET_STARTING_BACKPACK = "unset_backpack_items";
        public const string UNSET_STARTING_EQUIPPED = "unset_equipped_items";

        /// <summary>
        /// Nine consecutive hex highlight states from 0 to 8 with no gaps; a new state needs the
        /// next free number to stay distinct.
        /// </summary>
        public const int HEX_ATTACK_HOVER = 0;
        public const int HEX_ATTACK_RANGE = 1;
        public const int HEX_DEFAULT = 2;
        public const int HEX_MOVEMENT_RANGE = 3;
        public const int HEX_MOVEMENT_SELECT = 4;
        public const int HEX_SPELL_HOVER = 5;
        public const int HEX_SPELL_RANGE = 6;
        public const int HEX_SELECTED = 7;
        public const int HEX_HOVER = 8;

        // The choice to NOT store these in a DB is deliberate. Having to introduce a dependency to manage a connection and data-transactions seems overkill if all that will be used in the game is getting stuff by id and not have the need to do more advanced queries.
        // SFX
        public const string SFX_COINS = "Coins";
        /// <summary>
        /// Sound names are written in display style with spaces, capitals and gender suffixes,
        /// unlike the lowercase ids elsewhere in this class.
        /// </summary>
        public const string SFX_POCKET_SWOOSH = "Pocket Open";
        public const string SFX_HIT_SWORD = "HitSword";
        public const string SFX_HIT_HAMMER = "HitHammer";
        public const string SFX_HIT_ARROW = "HitArrow";
        public const string SFX_MISS = "Miss";
        public const string SFX_PUNCH = "Punch - soft";
        public const string SFX_VICTORY = "Victory";
        public const string SFX_DEFEAT = "Defeat";
        public const string SFX_FIGHT = "Fight";
        public const string SFX_DICE = "Dice";
        public const string SFX_MAGICAL = "Magical UI 01";
        public const string SFX_ERROR = "Error Sound 12";
        /// <summary>
        /// Male and female variants are separate constants, leaving the choice between them to the
        /// caller.
        /// </summary>
        public const string SFX_OUT_OF_AMMO_MALE = "I am out of ammo! - Male";
        public const string SFX_OUT_OF_AMMO_FEMALE = "I am out of ammo! - Female";
        public const string SFX_WHOOSH = "Whoosh 05";
        public const string SFX_POTION = "Potion";
        public const string SFX_PAPER = "Page 01";

        // VFX
        public const string VFX_HEAL = "Heal";

        // Animal companion
        public const string SFX_ANIMAL_COMPANION = "Bear";

        /// <summary>
        /// Skill sounds, several again split into male and female constants.
        /// </summary>
        public const string SFX_SHOUT_MALE = "Stunning Blow - Male";
        public const string SFX_SHOUT_FEMALE = "Stunning Blow - Female";
        public const string SFX_MARK_AS_PREY = "Mark as Prey";
        public const string SFX_DEFENCE = "Defence";
        public const string SFX_BACKSTAB_VANISH = "Backstab - Draw";
        public const string SFX_BACKSTAB = "Backstab";
        public const string SFX_POISON = "Poison";
        public const string SFX_POISON_MISSILE = "Poison Missile";
        public const string SFX_DISCIPLINED_BARRAGE = "Buff Attack";

        public const string SFX_ICE_CAST = "Ice Cast";
        public const string SFX_ICE_BLAST = "Ice Blast";
        public const string SFX_LIGHTNING = "Lightning";
        public const string SFX_CURSE = "Curse"; // has a long tail
        public const string SFX_CLEANSING_FLAME = "Cleansing Flame";

        public const string SFX_HARP = "Harp";
        public const string SFX_HARP_DEFENCE = "Harp Buff Defense";

        public const string SFX_ILLUSION = "Illusion";
        public const string SFX_SKELETON = "Zombie Death_04";
        public const string SFX_NOVA = "Arcane Spell 09";
        public const string SFX_FIREBALL = "Fire Spell 02";
        public const string SFX_FIREBALL_EXPLOSION = "Fire Spell 18";
        public const string SFX_METAL = "Metal Hit Metal";
        public const string SFX_LIQUID_EXPLOSION = "Explosion Liquid";
        public const string SFX_SHADOW_EXPLOSION = "Shadow Attack 4";
        public const string SFX_WATER_EXPLOSION = "Explosion Water";
        public const string SFX_GROWL_MALE = "Growl - Male";
        public const string SFX_GROWL_FEMALE = "Growl - Female";
        public const string SFX_HEART_POUND = "Heart beating 3";
        public const string SFX_HARP_CHAOTIC = "Chaotic Harp Play";
        public const string SFX_WATER_PUNCH = "Water Punch 4";
        public const string SFX_POPPING_BLODO = "Popping bloody Sac 1";

        // Hints
        public const string HINT_CAMERA_MOVEMENT = "hint_camera_movement";
        /// <summary>
        /// Each hint id is the lowercase form of its constant name, e.g. HINT_WELCOME holds
        /// "hint_welcome".
        /// </summary>
        public const string HINT_CHARACTER_CREATION = "hint_character_creation";
        public const string HINT_DIFFICULTY_SELECTION = "hint_difficulty_selection";
        public const string HINT_END_TURN = "hint_end_turn";
        public const string HINT_COMBAT_START = "hint_combat_start";
        public const string HINT_MOVE_ATTACK = "hint_move_attack";
        public const string HINT_COMBAT_ORDER = "hint_combat_order";
        public const string HINT_INVENTORY_EQUIPMENT = "hint_inventory_equipment";
        public const string HINT_INVENTORY_RIGHT_CLICK = "hint_inventory_right_click";
        public const string HINT_INVENTORY_ACCESS = "hint_inventory_access";
        public const string HINT_HELP_ACCESS = "hint_help_access";
        public const string HINT_MAP_MOVEMENT = "hint_map_movement";
        public const string HINT_SKILLS = "hint_skills";
        public const string HINT_STASH = "hint_stash";
        public const string HINT_STASH_INTRO = "hint_stash_intro";
        public const string HINT_STORY_MODE = "hint_story_mode";
        public const string HINT_TOWNS = "hint_towns";
        public const string HINT_WELCOME = "hint_welcome";
        public const string HINT_ACTION_BAR = "hint_action_bar";
        public const string HINT_QUEST_LOG = "hint_quest_log";
        public const string HINT_QUEST_MAP = "hint_quest_map";

        public const string HINT_ABILITY_CHECKS = "hint_ability_checks";
        public const string HINT_STATUSES = "hint_statuses";
        public const string HINT_BLESSINGS = "hint_blessings";

        /// <summary>
        /// Read-only wrapper over all 24 hint ids, so callers cannot add or remove entries through
        /// it; its order differs from the declarations, with help access placed near the end, and a
        /// new hint constant is left out until it is added here too.
        /// </summary>
        public static readonly IList<string> Hints = new ReadOnlyCollection<string>(new List<string>() {
            HINT_CAMERA_MOVEMENT,
            HINT_CHARACTER_CREATION,
            HINT_DIFFICULTY_SELECTION,
            HINT_END_TURN,
            HINT_COMBAT_START,
            HINT_MOVE_ATTACK,
            HINT_COMBAT_ORDER,
            HINT_INVENTORY_EQUIPMENT,
            HINT_INVENTORY_RIGHT_CLICK,
            HINT_INVENTORY_ACCESS,
            HINT_MAP_MOVEMENT,
            HINT_SKILLS,
            HINT_STASH,
            HINT_STASH_INTRO,
            HINT_STORY_MODE,
            HINT_TOWNS,
            HINT_WELCOME,
            HINT_ACTION_BAR,
            HINT_QUEST_LOG,
            HINT_QUEST_MAP,
            HINT_ABILITY_CHECKS,
            HINT_HELP_ACCESS,
            HINT_STATUSES,
            HINT_BLESSINGS
        });

        /// <summary>
        /// Icon markers are wrapped in "&gt;&gt;" on both sides.
        /// </summary>
        public static List<string> STORY_ICON_LABELS = new List<string>()
        {
            ">>ICON_STAMINA>>", ">>ICON_RANK>>", ">>ICON_SHARDS>>", ">>ICON_STATS>>", ">>ICON_DEFENCE>>", ">>ICON_CREW>>",
        };

        /// <summary>
        /// Meta tags start with "&gt;&gt;&gt;" and an uppercase keyword and have no closing marker,
        /// unlike the icon labels.
        /// </summary>
        public static List<string> STORY_META_TAGS = new List<string>
        {
            ">>>ITEM" , ">>>COMBAT", ">>>SHOW_MAP", ">>>HIDE", ">>>TELEPORT_LOCATION", ">>>CITY", ">>>LUCK_CHECK", ">>>SKILL_CHECK", ">>>REMOVE_ITEM", ">>>ACHIEVEMENT"
        };

        /// <summary>
        /// Three debuff ids, each ending in "_debuff".
        /// </summary>
        public static readonly List<string> SPECIAL_DEBUFFS = new List<string>() {
            "kereps_touch_debuff",
            "hangman_curse_debuff",
            "three_fortunes_curse_debuff"
        };

        /// <summary>
        /// Location-specific tags ending in "_stashed_equipment" or "_stashed_backpack"; some
        /// places, such as vampire, chimera and sailor, have only the equipment variant.
        /// </summary>
        public static readonly List<string> STASH_EQUIPMENT_TAGS = new List<string>() {
            "pyramid_stashed_backpack",
            "pyramid_stashed_equipment",
            "vampire_stashed_equipment",
            "monastery_stashed_equipment",
            "monastery_stashed_backpack",
            "chimera_stashed_equipment",
            "sailor_stashed_equipment",
            "sea_theft_stashed_equipment",
            "sea_theft_stashed_backpack",
            "kerep_stashed_equipment",
            "kerep_stashed_backpack",
            "inkatek_stashed_equipment",
            "inkatek_stashed_backpack",
            "elaz_carnaquen_stashed_equipment",
            "elaz_carnaquen_stashed_backpack",
        };

        /// <summary>
        /// Five knot names grouped as one area; List&lt;string&gt;.Contains on such a list is a
        /// linear, case-sensitive check.
        /// </summary>
        public static readonly List<string> UNDERWORLD_KNOTS = new List<string>()
        {
            "haunted_hills_clearing",
            "sodden_blight",
            "underworld_entrance",
            "plain_of_ash",
            "castle_lost_souls_gates"
        };

        /// <summary>
        /// Six knot names for the area around lynton, in the same form as the underworld list.
        /// </summary>
        public static readonly List<string> LYNTON_AREA_KNOTS = new List<string>()
        {
            "lynton",
            "rainbow_tributary",
            "abbey_lacuna_pathway",
            "grey_arch_bridge",
            "demon_road_ambush",
            "winding_ridges"
        };
    }
}
