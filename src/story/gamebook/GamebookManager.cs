/*
 * Connects an Ink story to the rest of the game. Two Story objects are built from the same JSON:
 * `story` holds the live playthrough, and `database` is a scratch copy for reading text, choices,
 * tags and labels without moving the live story. Init binds C# query functions into both stories
 * and registers observers that copy Ink variables into the PlayerCharacter and raise the public
 * events, then reads every value once. Writes go back through SetValue, SetCharStatsToInk or Ink
 * functions run by name. Controllers are reached through their static Instance, and most queries
 * fall back to false, zero or placeholder strings when one is absent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ink.Runtime;

namespace LorroRa{
    /// <summary>
    /// Game state lives in Ink variables. The PlayerCharacter fields are a mirror, kept current by
    /// the observers registered in SetVarObservers.
    /// </summary>
    public class GamebookManager : MonoSingleton<GamebookManager>{

        /// <summary>
        /// Compiled Ink JSON that Init parses twice, once for each Story instance.
        /// </summary>
        [SerializeField]
        private TextAsset inkJSON;
        
        /// <summary>
        /// Live story whose variables and visit counts are the saved game state;
        /// GetCurrentGamebookState serializes it and UpdateStoryState reloads it.
        /// </summary>
        public Ink.Runtime.Story story {get; private set;}
        /// <summary>
        /// Second Story built from the same JSON, used for lookups. GetTextAtKnotPath and
        /// GetChoicesAtKnotPath jump it to arbitrary paths, which would lose the player's position
        /// if done on `story`.
        /// </summary>
        public Ink.Runtime.Story database {get; private set;}
        
        /// <summary>
        /// The events below are raised from Ink variable observers or helper methods once the
        /// mirrored character fields have been updated, so handlers can read the new values from
        /// `character`.
        /// </summary>
        public System.Action OnStaminaChange;
        public System.Action OnRankChange;
        public System.Action OnMoneyChange;
        public System.Action<string> OnQuestUpdated;
        public System.Action OnStatusEffectsUpdated;
        public System.Action OnGodUpdated;
        public System.Action OnSailingChange;
        public System.Action OnDocking;
        public System.Action OnDisembarking;
        public System.Action OnSinking;
        public System.Action OnPlayerSkillsUpdated;
        public System.Action<Skill> OnLearnNewSkill;
        public System.Action OnBlessingsUpdated;
        public System.Action OnResurrectionDealsUpdated;
        public System.Action OnProfessionChanged;
        public System.Action OnGoldenHairSold;

        [HideInInspector]
        public bool IsVadeMecumTeleportSuccessful = false;

        /// <summary>
        /// Taken from the same GameObject in Init before any observer or GetValuesFromInk runs,
        /// because both write into it.
        /// </summary>
        [HideInInspector]
        public PlayerCharacter character;

        /// <summary>
        /// When one of these Inspector flags is set, the matching IsXxxDLC check returns true
        /// without asking GalaxyManager.
        /// </summary>
        [Header("DLC Settings")]
        [SerializeField]
        private bool isVioletOcean;
        [SerializeField]
        private bool isAkatsurai;
        [SerializeField]
        private bool isFeatheredLands;
        [SerializeField]
        private bool isCastleOfLostSouls;

        [Header("Debug Settings")]
        [SerializeField]
        private bool _isDebug;
        /// <summary>
        /// Reads the id of the serialized test encounter, so it needs _testEncounter to be
        /// assigned.
        /// </summary>
        public string TestEncounterID{ get{ return _testEncounter.id; } }
        [Header("Testing")]
        [SerializeField]
        private CombatEncounter _testEncounter;
        public bool IsDebug{ get{ return _isDebug; } }

        /// <summary>
        /// Lookup tables that turn Ink list item names into game data, such as disease, buff and
        /// curse objects in the observers and skills in the skill-limit checks.
        /// </summary>
        [Header("Databases")]
        [SerializeField]
        private ItemList _questItems;
        [SerializeField]
        private ItemList _specialItems;
        [SerializeField]
        private DiseaseList _diseases;
        [SerializeField]
        private BuffList _buffs;
        [SerializeField]
        private CurseList _curses;
        [SerializeField]
        private SkillList _skills;
        [SerializeField]
        private QuestList _quests;
        [SerializeField]
        private CurrencyList _currencyList;
        [SerializeField]
        private AchievementList _achievements;
        [SerializeField]
        private CharacterList _characterList;

        [HideInInspector]
        public string TeleportItemDestinationKnotID = "";
        [HideInInspector]
        public string EncounterID;

        /// <summary>
        /// The base Awake runs first so the singleton is set up before Init builds the stories and
        /// reads the character.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Init();
        }
        /// <summary>
        /// Order matters. `database` is bound on its own because it never gets observers.
        /// `is_debug` is set before the live story's bindings. The observers and GetValuesFromInk
        /// both need `character`, which is fetched first. ResetGamebook calls this again, which
        /// replaces both stories; event subscribers on the Action fields are kept because the
        /// fields are not cleared.
        /// </summary>
        public void Init(){
            story = new Ink.Runtime.Story(inkJSON.text);
            database = new Ink.Runtime.Story(inkJSON.text);
            BindExternalFunctions(database);
            character = GetComponent<PlayerCharacter>();
            story.variablesState["is_debug"] = true;
            BindExternalFunctions(story);
            SetVarObservers();
            GetValuesFromInk();

            SetDLC();
        }
        /// <summary>
        /// An item counts if it is in the backpack or equipped. Flask and travellers bag contents
        /// count only while the backpack also holds the container item itself (flask_of_oblivion or
        /// travellers_bag), so an item left in a container the player no longer carries is ignored.
        /// </summary>
        public bool HasItem(string itemID){
            bool hasItem = false;
            
            if(InventoryController.Instance != null){
                hasItem = InventoryController.Instance.backpack.HasItem(itemID) || InventoryController.Instance.inventory.HasItem(itemID);
            }
            // manual flask check
            if(StoryController.Instance != null && StoryController.Instance.flaskView != null){
                bool hasFlaskItem = StoryController.Instance.flaskView.flaskInventory.HasItem(itemID) && InventoryController.Instance.backpack.HasItem("flask_of_oblivion");
                // Uses OR-assignment so a hit in an earlier location is never cleared by a miss in
                // a container.
                hasItem |= hasFlaskItem;
            }
            // manual travellers bag check
            if(StoryController.Instance != null && StoryController.Instance.travellersBagView != null){
                bool hasBagItem = StoryController.Instance.travellersBagView.travellersBagInventory.HasItem(itemID) && InventoryController.Instance.backpack.HasItem("travellers_bag");
                hasItem |= hasBagItem;
            }
            return hasItem;
        }
        /// <summary>
        /// Checks only the equipped inventory, not the backpack.
        /// </summary>
        public bool HasItemEquipped(string itemID){
            if(InventoryController.Instance == null) return false;
            return InventoryController.Instance.inventory.HasItem(itemID);
        }
        /// <summary>
        /// Counts only backpack stacks; equipped items and containers are not included.
        /// </summary>
        public int GetItemQty(string itemID){
            if(InventoryController.Instance == null) return 0;
            return InventoryController.Instance.backpack.GetItemQty(itemID);
        }
        /// <summary>
        /// True as soon as any stash tab holds the item; false when StoryController is absent.
        /// </summary>
        public bool StashHasItem(string itemID){
            if(StoryController.Instance == null) return false;
            var stashAll = StoryController.Instance.stashView.GetStashAll();
            foreach(var stash in stashAll){
                if(stash.HasItem(itemID)) return true;
            }
            return false;
        }
        /// <summary>
        /// The Ink variable name is built from the index, e.g. index 2 reads "has_stash_2"; a value
        /// of 1 means the tab is owned. If reading or casting the variable throws, the catch
        /// returns false.
        /// </summary>
        public bool HasAdditionalStash(int index){
            try{
                return ((int)GetValue("has_stash_"+index) == 1);
            }
            catch{
                return false;
            }
        }
        /// <summary>
        /// Marks the tab as owned by writing 1 to the same "has_stash_N" variable that
        /// HasAdditionalStash reads; an exception is only logged.
        /// </summary>
        public void SetAdditionalStash(int index){
            try{
                SetValue("has_stash_"+index, 1);
            }
            catch{
                Debug.LogError("Couldn't set additional stash tab for some reason.");
            }
        }
        public bool HasWeapon(){
            if(InventoryController.Instance == null) return false;
            if(InventoryController.Instance.inventory.GetEquippedWeapon() == null){
                return false;
            }
            return true;
        }
        /// <summary>
        /// True only when a weapon is equipped and its id matches exactly; the comparison is
        /// case-sensitive.
        /// </summary>
        public bool HasWeaponEquippedAndActive(string weaponID){
            if(InventoryController.Instance == null) return false;
            if(InventoryController.Instance.inventory.GetEquippedWeapon() == null){
                return false;
            }
            var currentWeapon = InventoryController.Instance.inventory.GetEquippedWeapon();
            if(currentWeapon == null) return false;
            if(currentWeapon.id.Equals(weaponID)){
                return true;
            }
            return false;
        }
        /// <summary>
        /// Case-insensitive substring match against the equipped weapon's type text, e.g. a type
        /// "Long Sword" matches typeID "sword". HasWeapon runs first, so the method returns false
        /// when nothing is equipped.
        /// </summary>
        public bool HasWeaponOfType(string typeID){
            if(!HasWeapon()) return false;
            return InventoryController.Instance.inventory.GetEquippedWeapon().GetWeaponType().ToLower().Contains(typeID.ToLower());
        }
        public bool HasArmor(){
            if(InventoryController.Instance == null) return false;
            if(InventoryController.Instance.inventory.GetEquippedArmor() == null){
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the equipped armour's maximum attribute bonus, or 0 with no controller or no
        /// armour.
        /// </summary>
        public int GetArmor(){
            if(InventoryController.Instance == null) return 0;
            if(InventoryController.Instance.inventory.GetEquippedArmor() == null){
                return 0;
            }
            return InventoryController.Instance.inventory.GetEquippedArmor().GetMaxAttributeBonus();
        }
        /// <summary>
        /// Same value as GetArmor, but only for armour flagged heat resistant; any other armour
        /// gives 0.
        /// </summary>
        public int GetArmorWithoutHeatPenalty(){
            if(InventoryController.Instance == null) return 0;
            if(InventoryController.Instance.inventory.GetEquippedArmor() == null){
                return 0;
            }
            if(!InventoryController.Instance.inventory.GetEquippedArmor().isHeatResistant) return 0;
            return InventoryController.Instance.inventory.GetEquippedArmor().GetMaxAttributeBonus();
        }
        public bool HasMetalArmourEquipped(){
            if(InventoryController.Instance == null) return false;
             return InventoryController.Instance.HasMetalArmourEquipped();
        }
        public int GetHeatPenalty(){
            if(InventoryController.Instance == null) return 0;
            return InventoryController.Instance.inventory.GetHeatPenalties();
        }
        /// <summary>
        /// Stashes are searched before carried items. Both controllers must exist, or the result is
        /// false without searching anything.
        /// </summary>
        public bool HasItemOfType(string itemTypeID){
            if(InventoryController.Instance == null) return false;
            if(StoryController.Instance == null) return false;
            var stashAll = StoryController.Instance.stashView.GetStashAll();
            foreach(var stash in stashAll){
                if(stash.HasItemType(itemTypeID)) return true;
            }
            return InventoryController.Instance.HasItemType(itemTypeID);
        }
        /// <summary>
        /// Removes one random item, preferring the backpack and touching equipped items only when
        /// the backpack is empty. After a removal, quests that depended on the lost item are
        /// re-checked. With both empty nothing happens and no quest check runs.
        /// </summary>
        public void LoseItem(){
            if(InventoryController.Instance == null) return;
            if(InventoryController.Instance.backpack.GetTotalItemsCarried() > 0){
                InventoryController.Instance.backpack.RemoveItemAtRandom();
                CheckForFailedQuests();
                return;
            }
            if(InventoryController.Instance.inventory.GetTotalItemsCarried() > 0){
                InventoryController.Instance.inventory.RemoveItemAtRandom();
                CheckForFailedQuests();
                return;
            }
        }
        /// <summary>
        /// Notifies the controller first, then removes the equipped weapon from the inventory.
        /// </summary>
        public void LoseWeapon(){
            if(InventoryController.Instance == null) return;
            InventoryController.Instance.OnLoseWeapon();
            InventoryController.Instance.inventory.LoseWeapon();
        }
        public void LoseArmor(){
            if(InventoryController.Instance == null) return;
            InventoryController.Instance.inventory.LoseArmor();
        }
        public bool HasGoldenWeapon(){
            if(InventoryController.Instance == null) return false;
            // True if any of the three listed item ids is in either the backpack or the equipped
            // inventory.
            return (InventoryController.Instance.backpack.HasItem("enchanted_sword") || InventoryController.Instance.backpack.HasItem("golden_katana") || InventoryController.Instance.backpack.HasItem("gold_dagger") || InventoryController.Instance.inventory.HasItem("enchanted_sword") || InventoryController.Instance.inventory.HasItem("golden_katana") || InventoryController.Instance.inventory.HasItem("gold_dagger"));
        }
        /// <summary>
        /// Sum of backpack and equipped item counts. Unlike the neighbouring queries, it does not
        /// check InventoryController for null.
        /// </summary>
        public int GetTotalItemsCarried(){
            int backpackItems = InventoryController.Instance.backpack.GetTotalItemsCarried();
            int equippedItems = InventoryController.Instance.inventory.GetTotalItemsCarried();
            return backpackItems + equippedItems;
        }
        /// <summary>
        /// Each non-empty name in the parameters is an Ink variable name that receives a value.
        /// Equipment and backpack names get the result of moving those items out via StashAllItems.
        /// The money name gets the character's current money, which is copied, not cleared.
        /// </summary>
        public void StashInventory(StashParameters parameters){
            if(!String.IsNullOrEmpty(parameters.Equipment)) SetValue(parameters.Equipment, InventoryController.Instance.inventory.StashAllItems(parameters));
            if(!String.IsNullOrEmpty(parameters.Backpack)) SetValue(parameters.Backpack, InventoryController.Instance.backpack.StashAllItems(parameters));
            if(!String.IsNullOrEmpty(parameters.Money)) SetValue(parameters.Money, character.money); 
        }
        public void EmptyInventory(){
            if(InventoryController.Instance == null) return;
            InventoryController.Instance.EmptyInventory();
        }
        public void EmptyBackpack(){
            if(InventoryController.Instance == null) return;
            InventoryController.Instance.EmptyBackpack();
        }
        /// <summary>
        /// Does the same UI refresh as UpdateCharacterUIView and also raises OnProfessionChanged.
        /// </summary>
        public void ChangeProfession(){
            if(CharacterController.Instance == null) return;
            CharacterController.Instance.RefreshUIView();
            OnProfessionChanged?.Invoke();
        }
        public void UpdateCharacterUIView(){
            if(CharacterController.Instance == null) return;
            CharacterController.Instance.RefreshUIView();
        }
        /// <summary>
        /// Exposes C# queries to Ink under fixed names; the Ink script calls them by these names,
        /// so renaming one here breaks the matching call in the story. Each lambda reads live game
        /// state at the moment Ink evaluates it, not when it is bound. Init calls this for both
        /// `story` and `database`.
        /// </summary>
        public void BindExternalFunctions(Ink.Runtime.Story story){
            //get stats
            story.BindExternalFunction("HasWeapon", ()=>{
                return HasWeapon();
            });
            story.BindExternalFunction("HasArmor", ()=>{
                return HasArmor();
            });
            story.BindExternalFunction("GetArmor", ()=>{
                return GetArmor();
            });
            story.BindExternalFunction("GetArmorWithoutHeatPenalty", ()=>{
                return GetArmorWithoutHeatPenalty();
            });
            story.BindExternalFunction("HasMetalArmourEquipped", ()=>{
                return HasMetalArmourEquipped();
            });
            story.BindExternalFunction("HasItem", (string itemID)=>{
                return HasItem(itemID);
            });
            story.BindExternalFunction("HasItemEquipped", (string itemID)=>{
                return HasItemEquipped(itemID);
            });
            story.BindExternalFunction("StashHasItem", (string itemID)=>{
                return StashHasItem(itemID);
            });
            story.BindExternalFunction("HasItemOfType", (string itemTypeID)=>{
                return HasItemOfType(itemTypeID);
            });
            story.BindExternalFunction("HasWeaponOfType", (string typeID)=>{
                return HasWeaponOfType(typeID);
            });
            // Stat getters hand Ink the current Value cast to int. GetNahual instead passes
            // baseValue.
            story.BindExternalFunction("GetCombat", ()=>{
                return (int)character.combat.Value;
            });
            story.BindExternalFunction("GetMagic", ()=>{
                return (int)character.magic.Value;
            });
            story.BindExternalFunction("GetSanctity", ()=>{
                return (int)character.sanctity.Value;
            });
            story.BindExternalFunction("GetDefence", ()=>{
                return character.CalculateDefence();
            });
            story.BindExternalFunction("GetMaxStamina", ()=>{
                return (int)character.max_stamina.Value;
            });
            story.BindExternalFunction("GetTotalItemsCarried", ()=>{
                return GetTotalItemsCarried();
            });
            story.BindExternalFunction("GetNahual", ()=>{
                return character.nahual.baseValue;
            });
            // Ink's HasItemQty returns a backpack quantity, not a bool; 0 means none.
            story.BindExternalFunction("HasItemQty", (string itemID)=>{
                return GetItemQty(itemID);
            });
            story.BindExternalFunction("IsInventoryEmpty", ()=>{
                if(InventoryController.Instance != null && InventoryController.Instance.backpack.IsEmpty() && InventoryController.Instance.inventory.IsEmpty()) return true;
                return false;
            });
            story.BindExternalFunction("EmptyInventory", ()=>{
                if(InventoryController.Instance != null) InventoryController.Instance.EmptyInventory();
            });
            story.BindExternalFunction("EmptyBackpack", ()=>{
                if(InventoryController.Instance != null) InventoryController.Instance.EmptyBackpack();
            });
            // Ship getters return lowercase enum names, or fixed text when ShipsController is
            // absent.
            story.BindExternalFunction("GetShip", ()=>{
                if(ShipsController.Instance != null) return ShipsController.Instance.GetSailingShipType().ToString().ToLower();
                return "No ship info";
            });
            story.BindExternalFunction("GetShipDockedAt", (string dockedAt)=>{
                if(ShipsController.Instance == null) return false;
                return ShipsController.Instance.GetShipDockedAt(dockedAt);
            });
            story.BindExternalFunction("GetCrew", ()=>{
                if(ShipsController.Instance != null) return ShipsController.Instance.GetSailingShipCrewQuality().ToString().ToLower();
                return "No crew data";
            });
            // Capacity and cargo getters fall back to the string "-1" when ShipsController is
            // absent.
            story.BindExternalFunction("GetCapacity", ()=>{
                if(ShipsController.Instance != null) return ShipsController.Instance.GetSailingShipCapacity();
                return "-1";
            });
            story.BindExternalFunction("GetCargoSpace", ()=>{
                if(ShipsController.Instance != null) return ShipsController.Instance.GetSailingShipCargoSpace();
                return "-1";
            });
            story.BindExternalFunction("GetCargoCount", ()=>{
                if(ShipsController.Instance != null) return ShipsController.Instance.GetSailingShipCargoCount();
                return "-1";
            });
            story.BindExternalFunction("GetDockedShipCargoSpace", (string dockedAt)=>{
                if(ShipsController.Instance != null) return ShipsController.Instance.GetDockedShipCargoSpace(dockedAt);
                return "-1";
            });
            story.BindExternalFunction("HasCargo", (string cargoID)=>{
                if(ShipsController.Instance != null) return ShipsController.Instance.HasCargoOnSailingShip(cargoID);
                return "-1";
            });
            // True when the map view has a choice whose path equals the given one; false when the
            // story or map view is missing.
            story.BindExternalFunction("IsRandomEncounter", (string path)=>{
                if(StoryController.Instance == null || StoryController.Instance.GetMapView() == null) return false;
                return StoryController.Instance.GetMapView().GetChoiceByPath(path) != null;
            });
            story.BindExternalFunction("IsAkatsurai", ()=>{
                return IsAkatsuraiDLC();
            });
            story.BindExternalFunction("IsVioletOcean", ()=>{
                return IsVioletOceanDLC();
            });
            story.BindExternalFunction("IsCastleOfLostSouls", ()=>{
                return IsCastleOfLostSoulsDLC();
            });
            story.BindExternalFunction("IsDemo", ()=>{
                return IsDemo();
            });
        }
        /// <summary>
        /// Each observer runs when Ink changes the named variable, copies the new value into
        /// `character` and raises the matching event. Observers wrapped in try/catch are for
        /// variables that may be missing from the story: when registration throws, the catch writes
        /// a default value for that variable instead. Several variables act as one-shot commands
        /// (cargo, lose_cargo_units, is_sinking and others): the observer performs the action and
        /// then writes an empty or zero value back, ready for the next request.
        /// </summary>
        public void SetVarObservers(){
            /*
            Profession
            */
            story.ObserveVariable("profession", (string varName, object newValue) => {
                character.profession = (InkList)newValue;
            });

            story.ObserveVariable("name", (string varName, object newValue) => {
                character.name = (string)newValue;
            });
            story.ObserveVariable("gender", (string varName, object newValue) => {
                character.gender = (InkList)newValue;
            });
            /*
            Abilities
            */
            story.ObserveVariable("charisma", (string varName, object newValue) => {
                character.charisma.baseValue = (int)newValue;
                if(character.IsPowerUnleashed()) AddAch("ACH_POWER_UNLEASHED");
            });
            story.ObserveVariable("combat", (string varName, object newValue) => {
                character.combat.baseValue = (int)newValue;
                if(character.IsPowerUnleashed()) AddAch("ACH_POWER_UNLEASHED");
            });
            story.ObserveVariable("magic", (string varName, object newValue) => {
                character.magic.baseValue = (int)newValue;
                if(character.IsPowerUnleashed()) AddAch("ACH_POWER_UNLEASHED");
            });
            story.ObserveVariable("sanctity", (string varName, object newValue) => {
                character.sanctity.baseValue = (int)newValue;
                if(character.IsPowerUnleashed()) AddAch("ACH_POWER_UNLEASHED");
            });
            story.ObserveVariable("scouting", (string varName, object newValue) => {
                character.scouting.baseValue = (int)newValue;
                if(character.IsPowerUnleashed()) AddAch("ACH_POWER_UNLEASHED");
            });
            story.ObserveVariable("thievery", (string varName, object newValue) => {
                character.thievery.baseValue = (int)newValue;
                if(character.IsPowerUnleashed()) AddAch("ACH_POWER_UNLEASHED");
            });
            /*
            Stats
            */
            story.ObserveVariable("stamina", (string varName, object newValue) => {
                character.stamina.baseValue = (int)newValue;
                OnStaminaChange?.Invoke();
            });
            story.ObserveVariable("max_stamina", (string varName, object newValue) => {
                character.max_stamina.baseValue = (int)newValue;
                OnStaminaChange?.Invoke();
            });
            story.ObserveVariable("defence", (string varName, object newValue) => {
                character.defence.baseValue = (int)newValue;
            });
            // The fortune achievement is checked on every money change once the value reaches 5000
            // or more; AddAch is called each time, not only on the first crossing.
            story.ObserveVariable("money", (string varName, object newValue) => {
                character.money = (int)newValue;
                if(character.money >= 5000) AddAch("ACH_FORTUNE_FAVORS");
                OnMoneyChange?.Invoke();
            });
            story.ObserveVariable("stash_money", (string varName, object newValue) => {
                character.stash_money = (int)newValue;
            });
            // OnRankChange fires in every mode. The rank achievements are skipped in legacy mode.
            // At rank 10 or more the base achievement unlocks, plus the ironman one in ironman
            // mode and the power one if IsPowerUnleashed holds.
            story.ObserveVariable("rank", (string varName, object newValue) => {
                character.rank.baseValue = (int)newValue;
                OnRankChange?.Invoke();
                if(IsLegacyMode()) return;
                if(character.rank.baseValue >= 10){
                    AddAch("ACH_POWER_OVERWHELMING");

                    if(IsIronman()){
                        AddAch("ACH_IRON_ADVENTURER");
                    }
                    if(character.IsPowerUnleashed()){
                        AddAch("ACH_POWER_UNLEASHED");
                    }
                }
            });

            try{
                story.ObserveVariable("mithrals", (string varName, object newValue) => {
                   character.mithrals = (int)newValue;
                });
            }catch{
                story.variablesState["mithrals"] = 0;
            }
            
            
            //Sailing
            story.ObserveVariable("is_sailing", (string varName, object newValue) => {
                OnSailingChange?.Invoke();
            });
            // Handles docking in both directions. A 1 while not sailing raises OnDocking and
            // writes false back. A 0 while sailing raises OnDisembarking and writes true back. Any
            // other combination does nothing.
            story.ObserveVariable("is_docking", (string varName, object newValue) => {
                if((int)newValue == 1 && !IsSailing()){
                    OnDocking?.Invoke();
                    SetValue("is_docking", false);
                }else if((int)newValue == 0 && IsSailing()){
                    OnDisembarking?.Invoke();
                    SetValue("is_docking", true);
                }
            });
            // One-shot trigger: a 1 raises OnSinking and the variable is reset to false; other
            // values are ignored.
            story.ObserveVariable("is_sinking", (string varName, object newValue) => {
                if((int)newValue == 1){
                    OnSinking?.Invoke();
                    SetValue("is_sinking", false);
                }
            });
            // player_skills is the full set of learned skills, while memorized_skills below is the
            // subset in use; both raise the same skills event.
            story.ObserveVariable("player_skills", (string varName, object newValue) => {
                character.learnedSkills = (InkList)newValue;
                OnPlayerSkillsUpdated?.Invoke();
            });
            try{
                story.ObserveVariable("memorized_skills", (string varName, object newValue) => {
                    character.skills = (InkList)newValue;
                    OnPlayerSkillsUpdated?.Invoke();
                });
            }catch{
                story.variablesState["memorized_skills"] = new InkList();
            }
            
            story.ObserveVariable("blessings", (string varName, object newValue) => {
                character.blessings = (InkList)newValue;
                OnBlessingsUpdated?.Invoke();
            });
            // Any non-empty resurrection list unlocks the flesh-wound achievement before listeners
            // are told.
            story.ObserveVariable("resurrections", (string varName, object newValue) => {
                character.resurrections = (InkList)newValue;
                if(character.resurrections.Count > 0) AddAch("ACH_DEATH_FLESH_WOUND");
                OnResurrectionDealsUpdated?.Invoke();
            });
            // The status-effect observers rebuild from scratch: clear the character's current
            // effects, re-add each Ink list item found in the database, then raise
            // OnStatusEffectsUpdated. Item names with no database entry are skipped. Buffs and
            // curses below follow the same pattern.
            story.ObserveVariable("diseases", (string varName, object newValue) => {
                character.RemoveAllDiseases();
                foreach(var dislease in (InkList)newValue){
                    var diseaseFound = _diseases.FindItemByID(dislease.Key.itemName);
                    if(diseaseFound != null){
                        character.SetDisease(diseaseFound);
                    }
                }
                OnStatusEffectsUpdated?.Invoke();
            });
            story.ObserveVariable("buffs", (string varName, object newValue) => {
                character.RemoveAllBuffs();
                foreach(var buff in (InkList)newValue){
                    var buffFound = _buffs.FindItemByID(buff.Key.itemName);
                    if(buffFound != null){
                        character.SetBuff(buffFound);
                    }
                }
                OnStatusEffectsUpdated?.Invoke();
            });
            story.ObserveVariable("curses", (string varName, object newValue) => {
                character.RemoveAllCurses();
                foreach(var curse in (InkList)newValue){
                    var curseFound = _curses.FindItemByID(curse.Key.itemName);
                    if(curseFound != null){
                        character.SetCurse(curseFound);
                    }
                }
                OnStatusEffectsUpdated?.Invoke();
            });
            // Any change to the god list, including clearing it, unlocks the higher-calling
            // achievement.
            story.ObserveVariable("god", (string varName, object newValue) => {
                character.god = (InkList)newValue;
                OnGodUpdated?.Invoke();
                AddAch("ACH_HIGHER_CALLING");
            });
            story.ObserveVariable("titles", (string varName, object newValue) => {
                character.titles = (InkList)newValue;
            });
            // One-shot command list: each item becomes cargo on the sailing ship, then the list is
            // emptied. The Count guard means an empty list, such as the reset itself, does
            // nothing.
            story.ObserveVariable("cargo", (string varName, object newValue) => {
                InkList list = (InkList)newValue;
                if(list.Count > 0){
                    foreach(var item in list){
                        ShipsController.Instance.AddCargoByItemID(item.Key.itemName);
                    }
                    SetValue("cargo", new InkList());
                }
            });
            // Like "cargo", but each item goes to the ship docked in the city named by the first
            // tag of the last active knot.
            story.ObserveVariable("cargo_to_docked_ship", (string varName, object newValue) => {
                InkList list = (InkList)newValue;
                if(list.Count > 0){
                    foreach(var item in list){
                        ShipsController.Instance.AddCargoByItemIDAndCityDocked(item.Key.itemName, GetCityNameByKnotID(GetLastActiveKnotID()));
                    }
                    SetValue("cargo_to_docked_ship", new InkList());
                }
            });
            // Non-zero amount is passed to LoseCargo once, then the variable is reset to 0; zero
            // is ignored.
            story.ObserveVariable("lose_cargo_units", (string varName, object newValue) => {
                int amount = (int)newValue;
                if(amount != 0){
                    ShipsController.Instance.LoseCargo(amount);
                    SetValue("lose_cargo_units", 0);
                }
            });
            story.ObserveVariable("remove_cargo", (string varName, object newValue) => {
                InkList list = (InkList)newValue;
                if(list.Count > 0){
                    foreach(var item in list){
                        ShipsController.Instance.RemoveCargoByItemID(item.Key.itemName);
                    }
                    SetValue("remove_cargo", new InkList());
                }
            });
            // Any non-zero value lowers crew quality by one step through ReduceCrewQuality; the
            // amount itself is not used, unlike increase_crew_quality.
            story.ObserveVariable("reduce_crew_quality", (string varName, object newValue) => {
                if((int)newValue != 0){
                    ShipsController.Instance.ReduceCrewQuality();
                    SetValue("reduce_crew_quality", false);
                }
            });
            // The non-zero amount is passed on, and the variable is then reset to false.
            story.ObserveVariable("increase_crew_quality", (string varName, object newValue) => {
                int amount = (int)newValue;
                if(amount != 0){
                    ShipsController.Instance.IncreaseCrewQuality(amount);
                    SetValue("increase_crew_quality", false);
                }
            });
            try{
                // Compares case-insensitively with the sailing ship's current crew quality and
                // calls AlterCrewQuality only when they differ, so writing the current value
                // changes nothing.
                story.ObserveVariable("ship_crew", (string varName, object newValue) => {
                    string crew = newValue.ToString();
                    if(ShipsController.Instance == null) return;
                    if(!crew.ToLower().Equals(ShipsController.Instance.GetSailingShipCrewQuality().ToString().ToLower())){
                        ShipsController.Instance.AlterCrewQuality(crew);
                    }
                });
            }catch{
                story.variablesState["ship_crew"] = new InkList();
            }
            // Adding this ship also writes docked_at, so the new ship is at "Tiger Bay".
            story.ObserveVariable("add_mermaids_desire", (string varName, object newValue) => {
                if((int)newValue != 0){
                    ShipsController.Instance.AddMermaidsDesireShip();
                    SetValue("docked_at", "Tiger Bay");
                }
            });
            story.ObserveVariable("add_scavenger", (string varName, object newValue) => {
                if((int)newValue != 0){
                    ShipsController.Instance.AddScavengerShip();
                }
            });
            // The ship flags below add their ship on any non-zero value. Unlike the cargo
            // commands, they do not reset the variable.
            story.ObserveVariable("add_sea_centaur_ship", (string varName, object newValue) => {
                if((int)newValue != 0){
                    ShipsController.Instance.AddSeaCentaurShip();
                }
            });
            try{
                story.ObserveVariable("add_sea_centaur_ship_to_dock", (string varName, object newValue) => {
                    if((int)newValue != 0){
                        ShipsController.Instance.AddSeaCentaurShipToDock();
                    }
                });
            }catch{
                story.variablesState["add_sea_centaur_ship_to_dock"] = 0;
            }
            try{
                story.ObserveVariable("add_thaumaturge", (string varName, object newValue) => {
                    if((int)newValue != 0){
                        ShipsController.Instance.AddThaumaturge();
                    }
                });
            }catch{
                story.variablesState["add_thaumaturge"] = 0;
            }
            try{
                story.ObserveVariable("add_boon_barque", (string varName, object newValue) => {
                    if((int)newValue != 0){
                        ShipsController.Instance.AddRavayneBoonShip();
                    }
                });
            }catch{
                story.variablesState["add_boon_barque"] = 0;
            }
            try{
                story.ObserveVariable("add_atropos", (string varName, object newValue) => {
                    if((int)newValue != 0){
                        ShipsController.Instance.AddAtropos();
                    }
                });
            }catch{
                story.variablesState["add_atropos"] = 0;
            }
            try{
                story.ObserveVariable("add_wrath_of_god", (string varName, object newValue) => {
                    if((int)newValue != 0){
                        ShipsController.Instance.AddWrathOfGod();
                    }
                });
            }catch{
                story.variablesState["add_wrath_of_god"] = 0;
            }
            // Any change to these variables, whatever the value, removes the weapon or armour.
            story.ObserveVariable("lose_weapon", (string varName, object newValue) => {
                LoseWeapon();
            });
            story.ObserveVariable("lose_armor", (string varName, object newValue) => {
                LoseArmor();
            });
            try{
                // The callback is empty. Only the catch path, which writes a default when the
                // variable can't be observed, has any effect.
                story.ObserveVariable("monastery_stashed_money", (string varName, object newValue) => {
                });
            }catch{
                story.variablesState["monastery_stashed_money"] = 0;
            }
            // Counts completed quests on every update; at 10 or more the ACH_HAVE_WEAPON
            // achievement unlocks. The new text, such as "Failed Quest: X" from FailQuestDelayed,
            // is passed to listeners.
            story.ObserveVariable("quest_update", (string varName, object newValue) => {
                if(GetCompleteQuestsAmount() >= 10) AddAch("ACH_HAVE_WEAPON");
                OnQuestUpdated?.Invoke((string)newValue);
            });
            try{
                story.ObserveVariable("bokh_mastery", (string varName, object newValue) => {
                    character.bokh_mastery = (int)newValue;
                });
            }catch{
                story.variablesState["bokh_mastery"] = 0;
            }
            try{
                story.ObserveVariable("nahual", (string varName, object newValue) => {
                    character.nahual.baseValue = (int)newValue;
                });
            }catch{
                story.variablesState["nahual"] = 0;
            }
            try{
                story.ObserveVariable("entropy_stats", (string varName, object newValue) => {
                    character.entropy.baseValue = (int)newValue;
                });
            }catch{
                story.variablesState["entropy_stats"] = 0;
            }
        }
        public List<string> GetAchievementIDList(){
            return _achievements.GetAllAchievementIDs();
        }
        /// <summary>
        /// Full pull of Ink state into `character`, used at Init and after a save is loaded.
        /// Abilities and stats get new Ability or Stat objects built from the Ink base values. The
        /// combat-only stats from minDamage on are not stored in Ink; they are reset to fixed
        /// defaults (damage 1-1, 6 action points, attack cost 0, crit 3, block 0, range 1, nahual
        /// defence 0). The variables read here must exist in the story, since none of these reads
        /// is wrapped in try.
        /// </summary>
        public void GetValuesFromInk(){
            /*
            Abilities
            */
            character.charisma               = new Ability((int)story.variablesState["charisma"]);
            character.combat                 = new Ability((int)story.variablesState["combat"]);
            character.magic                  = new Ability((int)story.variablesState["magic"]);
            character.sanctity               = new Ability((int)story.variablesState["sanctity"]);
            character.scouting               = new Ability((int)story.variablesState["scouting"]);
            character.thievery               = new Ability((int)story.variablesState["thievery"]);
            /*
            Stats
            */
            character.stamina                = new Stat((int)story.variablesState["stamina"]);
            character.max_stamina            = new MaxStamina((int)story.variablesState["max_stamina"]);
            character.defence                = new Stat((int)story.variablesState["defence"]);
            character.money                  = (int)story.variablesState["money"];
            character.stash_money            = (int)story.variablesState["stash_money"];
            character.rank                   = new Stat((int)story.variablesState["rank"]);
            character.mithrals               = (int)story.variablesState["mithrals"];

            character.profession             = (InkList)story.variablesState["profession"];
            character.gender                 = (InkList)story.variablesState["gender"];
            character.name                   = (string)story.variablesState["name"];

            character.learnedSkills          = (InkList)story.variablesState["player_skills"];
            character.skills                 = (InkList)story.variablesState["memorized_skills"];

            character.blessings              = (InkList)story.variablesState["blessings"];
            character.resurrections          = (InkList)story.variablesState["resurrections"];
            character.god                    = (InkList)story.variablesState["god"];
            character.titles                 = (InkList)story.variablesState["titles"];
            character.bokh_mastery           = (int)story.variablesState["bokh_mastery"];
            character.nahual                 = new Stat((int)story.variablesState["nahual"]);
            character.entropy                = new Stat((int)story.variablesState["entropy_stats"]);
            character.minDamage = new Ability((int)1);
            character.maxDamage = new Ability((int)1);
            character.actionPoints = new Stat((int)6);
            character.attackAPCost = new Stat((int)0);
            character.critHitChance = new Stat((int)3);
            character.chanceToBlock = new Stat((int)0);
            character.range = new Stat((int)1);
            character.nahualDefence = new Stat((int)0);

            // Diseases, buffs and curses use the same clear-then-rebuild steps as their observers,
            // skipping names with no database entry.
            character.RemoveAllDiseases();
            InkList diseases = (InkList)story.variablesState["diseases"];
            foreach(var disease in diseases){
                var diseaseFound = _diseases.FindItemByID(disease.Key.itemName);
                if(diseaseFound != null){
                    character.SetDisease(diseaseFound);
                }
            }

            character.RemoveAllBuffs();
            InkList buffs = (InkList)story.variablesState["buffs"];
            foreach(var buff in buffs){
                var buffFound = _buffs.FindItemByID(buff.Key.itemName);
                if(buffFound != null){
                    character.SetBuff(buffFound);
                }
            }

            character.RemoveAllCurses();
            InkList curses = (InkList)story.variablesState["curses"];
            foreach(var curse in curses){
                var curseFound = _curses.FindItemByID(curse.Key.itemName);
                if(curseFound != null){
                    character.SetCurse(curseFound);
                }
            }
        }
        /// <summary>
        /// Only sailing state is re-announced after a load; other events are not re-raised here.
        /// </summary>
        public void InvokeStoryEvents(){
            OnSailingChange?.Invoke();
        }
        /// <summary>
        /// Pushes the character mirror back into Ink, the reverse of GetValuesFromInk. Only base
        /// values are written, so modifiers applied on top are not stored. Status effects,
        /// blessings, god and titles are not written.
        /// </summary>
        public void SetCharStatsToInk(){
            story.variablesState["profession"]  = character.profession;
            story.variablesState["name"]        = character.name;
            story.variablesState["gender"]      = character.gender;
            story.variablesState["charisma"]    = character.charisma.baseValue;
            story.variablesState["combat"]      = character.combat.baseValue;
            story.variablesState["magic"]       = character.magic.baseValue;
            story.variablesState["sanctity"]    = character.sanctity.baseValue;
            story.variablesState["scouting"]    = character.scouting.baseValue;
            story.variablesState["thievery"]    = character.thievery.baseValue;
            story.variablesState["stamina"]     = character.stamina.baseValue;
            story.variablesState["max_stamina"] = character.max_stamina.baseValue;
            story.variablesState["defence"]     = character.defence.baseValue;
            story.variablesState["money"]       = character.money;
            story.variablesState["mithrals"]     = character.mithrals;
            story.variablesState["rank"]        = character.rank.baseValue;
            story.variablesState["player_skills"] = character.learnedSkills;
            story.variablesState["memorized_skills"] = character.skills;
            story.variablesState["bokh_mastery"] = character.bokh_mastery;
            story.variablesState["nahual"] = character.nahual.baseValue;
            story.variablesState["entropy_stats"] = character.entropy.baseValue;
        }
        /// <summary>
        /// Clamps Ink stamina to the character's current max, e.g. stamina 15 with max 12 writes
        /// 12; a value at or below max is left unchanged.
        /// </summary>
        public void AdjustStaminaToMax(){
            if((int)GetValue("stamina") > character.max_stamina.Value){
                SetValue("stamina", (int)character.max_stamina.Value);
            }
        }
        /// <summary>
        /// In demo builds both stories get the same fixed version, so IsGameSaveInkVersionValid
        /// compares saves against that value.
        /// </summary>
        public void SetDLC(){
            if(IsDemo()){
                story.variablesState["version"] = 21092022;
                database.variablesState["version"] = 21092022;
            }
        }
        public InkList ArrayToInkList(string[] arr, string listID){ //InkList.FromString does not evaluate item IDs unfortunately, gotta do it manually
            try{
                // Items are added to the list object read from the story variable, and that object
                // is returned. Any failure, such as an unknown list or item name, logs an error
                // and returns null.
                InkList inkList = (InkList)story.variablesState[listID];
                foreach(string item in arr) inkList.AddItem(item);
                return inkList;
            }catch(Exception e){
                Debug.LogError("Ink list "+listID+" does not exist or does not contain such item(s): "+e.Message);
                return null;
            }
        }
        /// <summary>
        /// Converts an InkList's text form into names. "a, b" splits on commas into "a" and " b",
        /// and all spaces are then removed, giving {"a","b"}. Empty entries are dropped, so an
        /// empty list gives an empty array.
        /// </summary>
        public static string[] InkListToArray(InkList list){
            string[] split = list.ToString().Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
            for(int i = 0; i<split.Length; i++) split[i] = split[i].Replace(" ", "");
            return split;
        }
        /// <summary>
        /// Same split as InkListToArray, then the first character of each name is dropped, e.g.
        /// "xsword" becomes "sword".
        /// </summary>
        public string[] GetItemsFromInkList(string inkLocationName){
            string[] result = InkListToArray((InkList)GetValue(inkLocationName));
            for(int i = 0; i<result.Length; i++){
                result[i] = result[i].Substring(1);
            }
            return result;
        }
        public string[] GetAllCodewords(){
            // Builds an empty list with "codewords" as its origin and takes `.all`, so the result
            // is every codeword defined in the story, not just those the player holds.
            string[] result = InkListToArray(new InkList("codewords", story).all);
            return result;
        }
        /// <summary>
        /// The named codeword checks below all rely on this one test against the player's current
        /// "codewords" list.
        /// </summary>
        public bool HasCodeword(string codeword){
            return ((InkList)GetValue("codewords")).ContainsItemNamed(codeword);
        }
        public bool HasGoldenHair(){
            return HasCodeword("elk");
        }
        public bool HasAccessToArtificer(){
            return HasCodeword("graft");
        }
        public bool HasThreeFortunesCurse(){
            return HasFlag("three_fortunes_curse");
        }
        public bool HasCrazedVimCurse(){
            return CharacterHasCurse("crazed_vim_curse");
        }
        public bool HasTyrnaiBane(){
            return CharacterHasCurse("curse_tyrnai_bane");
        }
        public bool HasBloodThinning(){
            return CharacterHasCurse("curse_blood_thinning");
        }
        public bool HasEternalVigor(){
            // The buff only counts while the player's map location is "feathered_lands"; elsewhere
            // the result is false even with the buff.
            return CharacterHasBuff("eternal_vigor")? GetPlayerMapLocation().Equals("feathered_lands"):false;
        }
        /// <summary>
        /// Puts the buff back through Ink when the "has_eternal_vigor" flag is set. Adding it again
        /// while it is already present goes through Ink's add_buff.
        /// </summary>
        public void ManageEternalVigor(){
            if(HasFlag("has_eternal_vigor")){
                AddBuff("eternal_vigor");
            }
        }
        public bool HasCurseFoulHabbit(){
            return CharacterHasCurse("curse_foul_habbit");
        }
        /// <summary>
        /// Does nothing without the "elk" codeword. Otherwise it adds 20 Shards and raises
        /// OnGoldenHairSold. The codeword is not removed here.
        /// </summary>
        public void HandleGoldenHair(){
            if(!HasGoldenHair()) return;
            AlterMoney(20, CurrencyType.Shards);
            OnGoldenHairSold?.Invoke();
        }
        public bool HasStinkingClothes(){
            return HasFlag("stink_clothes");
        }
        public bool HasNoFace(){
            return HasCodeword("face");
        }
        public bool HasMoonClanFriendship(){
            return HasCodeword("frame");
        }
        public bool HasPermanentSaferyFromStormBlessing(){
            return HasFlag("impervious_to_storms");
        }
        public bool HasObfuscationBlessing(){
            return character.blessings.ContainsItemNamed("obfuscation_blessing");
        }
        public bool HasHangmanCurse(){
            return HasCodeword("ectoplasm");
        }
        /// <summary>
        /// Runs the Ink function whose name is the location name, so each location needs a matching
        /// function in the story.
        /// </summary>
        public void UnSetItemsInLocation(string inkLocationName){
            story.EvaluateFunction(inkLocationName);
        }
        /// <summary>
        /// Active and passive lists come from the memorized skills only, not from every learned
        /// skill.
        /// </summary>
        public List<Skill> GetActiveSkills(){
            return _skills.FindSkillListByIDAndType(InkListToArray(character.skills), true);
        }
        public List<Skill> GetPassiveSkills(){
            return _skills.FindSkillListByIDAndType(InkListToArray(character.skills), false);
        }
        public Item[] GetStartingEquipmentItems(){
            return _characterList.GetStartingEquipmentByCharacter(character);
        }
        public Item[] GetStartingBackpackItems(){
            return _characterList.GetStartingBackpackByCharacter(character);
        }
        /// <summary>
        /// Up to 3 passive skills may be memorized; with exactly 3 this already returns true, so
        /// the check blocks a fourth.
        /// </summary>
        public bool IsPassiveSkillLimitReached(){
            int maxWild = 3;
            bool result = false;
            if(_skills.FindSkillListByIDAndType(InkListToArray(character.skills), false).Count >= maxWild ){
                result = true;
            }

            return result;
        }
        /// <summary>
        /// Same check for active skills with a cap of 4: a fourth memorized active already reports
        /// the limit as reached.
        /// </summary>
        public bool IsActiveSkillLimitReached(){
            int maxActive = 4;
            bool result = false;
            if(_skills.FindSkillListByIDAndType(InkListToArray(character.skills), true).Count >= maxActive ){
                result = true;
            }

            return result;
        }
        /// <summary>
        /// False for unknown ids; otherwise the skill decides against the current character.
        /// </summary>
        public bool AreRequirementsMet(string skillID){
            Skill skill = _skills.FindSkillByID(skillID);
            if(skill == null) return false;
            if(skill.AreRequirementsMet(character)) return true;

            return false;
        }
        public Skill GetSkillByID(string skillID){
            return _skills.FindSkillByID(skillID);
        }
        /// <summary>
        /// Learns each id in turn; ids not in the skill database are logged and skipped by
        /// AddNewSkill.
        /// </summary>
        public void AddNewSkills(string[] skillIDs){
            foreach(string id in skillIDs){
                bool successfullyAdded = false;
                AddNewSkill(id, out successfullyAdded);
            }
        }
        /// <summary>
        /// successfullyAdded is true only when the id exists in the database. OnLearnNewSkill is
        /// raised before the Ink add_skill call, so listeners run before Ink's player_skills list
        /// is updated.
        /// </summary>
        public void AddNewSkill(string id, out bool successfullyAdded){
            successfullyAdded = false;
            Skill skill = _skills.FindSkillByID(id);
            if(skill == null){
                Debug.LogError("Attempting to learn a skill from item which doesn't exist in the skill database!");
                return;
            }
            successfullyAdded = true;
            OnLearnNewSkill?.Invoke(skill);
            AddLearnedSkill(id);
        }
        /// <summary>
        /// Fills an empty memorized set with every learned skill, but only if the learned set fits
        /// the limits used elsewhere: at most 4 active and 3 passive. With 5 learned actives, for
        /// example, it returns and memorized_skills stays empty. Writing the Ink variable triggers
        /// the memorized_skills observer, which updates `character`.
        /// </summary>
        public void ResetSkillBook(){
            if(character.skills.Count != 0) return; //if War Tactics Manual gives redundant skills

            if(character.learnedSkills.Count == 0) return;
            int maxActive = 4;
            int maxWild = 3;
            var arr = InkListToArray(character.learnedSkills);
            var actives = _skills.FindSkillListByIDAndType(arr, true);
            var wilds = _skills.FindSkillListByIDAndType(arr, false);
            if(actives.Count > maxActive || wilds.Count > maxWild){
                return;
            }
            story.variablesState["memorized_skills"] = story.variablesState["player_skills"];
        }
        /// <summary>
        /// Linear search of the quest-item table by exact id.
        /// </summary>
        public bool IsQuestItem(string id){
            bool result = false;
            foreach(var questItem in _questItems.items){
                if(id.Equals(questItem.id)){
                    result = true;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Counts quests whose status, resolved against this manager, is Completed.
        /// </summary>
        public int GetCompleteQuestsAmount(){
            int completes = 0;
            foreach(var quest in _quests.quests){
                if(quest.GetQuestStatus(this) == QuestStatus.Completed){
                    completes++;
                }
            }
            return completes;
        }
        /// <summary>
        /// Each failed quest is handled in its own coroutine, so the Ink writes happen after a
        /// short delay rather than during the inventory change that triggered the check.
        /// </summary>
        public void CheckForFailedQuests(){
            if(_quests.CheckIfQuestFailed(this, out List<Quest> failedQuests)){
                if(failedQuests.Count == 0) return;
                foreach(var failedQuest in failedQuests){
                    StartCoroutine(FailQuestDelayed(failedQuest));
                }
            }
        }
        /// <summary>
        /// Posts the failure message only while the quest's "is_&lt;knot&gt;_failed" flag is still
        /// 0, then sets it to 1, so a second failure of the same quest stays silent. A missing flag
        /// variable in the story lands in the catch and only logs a warning.
        /// </summary>
        IEnumerator FailQuestDelayed(Quest quest){
            yield return new WaitForSeconds(0.2f);
            try{
                if((int)GetValue("is_"+quest.ink_knot+"_failed") == 0){
                    SetValue("quest_update", "Failed Quest: "+quest.title);
                }
                SetValue("is_"+quest.ink_knot+"_failed", 1);
            }
            catch{
                Debug.LogWarning("Quest failed flag was not found in Story json.");
            }
        }
        /// <summary>
        /// Returns early below 100 defeated enemies; at 100 or more the achievement is requested
        /// every time this runs.
        /// </summary>
        public void CheckForExtremePredjudiceAch(){
            if(BestiaryController.Instance.GetDefeatedEnemiesCounter(false) < 100) return;
            AddAch("ACH_EXTREME_PREDJUDICE");
        }
        /// <summary>
        /// True if the stash_access section of any of the three cities has been visited at least
        /// once.
        /// </summary>
        public bool HasBoughtAHouse(){
            int hasCounter = 0;
            if(IsTextAtKnotPathVisitted("yellowport.stash_access")){
                hasCounter++;
            }
            if(IsTextAtKnotPathVisitted("caran_baru.stash_access")){
                hasCounter++;
            }
            if(IsTextAtKnotPathVisitted("marlockcity.stash_access")){
                hasCounter++;
            }
            if(hasCounter > 0) return true;
            return false;
        }
        /// <summary>
        /// Location getters return the Ink value's text form; they need the variable to hold a
        /// value, or the ToString call fails.
        /// </summary>
        public string GetCityDockedAt(){
            return GetValue("docked_at").ToString();
        }
        public string GetPlayerMapLocation(){
            return GetValue("player_location").ToString();
        }
        public void SetPlayerMapLocation(string val){
            SetValue("player_location", val);
        }
        public bool IsPlayerInFeatheredLands(){
            return GetPlayerMapLocation().Equals("feathered_lands");
        }
        public int GetItemLootCounter(){
            return (int)GetValue("item_loot_counter");
        }
        public int GetItemDroppedPassiveBonus(){
            return (int)GetValue("item_dropped_passive_bonus");
        }
        public void SetItemDroppedIsMetal(bool isMetal){
            int flag = isMetal? 1 : 0;
            SetValue("item_dropped_is_metal", flag);
        }
        public void SetItemDroppedPassiveBonus(int val){
            SetValue("item_dropped_passive_bonus", val);
        }
        public void SetItemLootCounter(int val){
            SetValue("item_loot_counter", val);
        }
        /// <summary>
        /// The currency's database entry gives the Ink variable name to write. The new total is
        /// current plus value. Mithrals are capped at Constants.MAX_MITHRALS: with a cap of 100 and
        /// 95 held, adding 10 writes 100. Other currencies have no cap, and a negative value can
        /// take the total below zero.
        /// </summary>
        public void AlterMoney(int value, CurrencyType type = CurrencyType.Shards){
            CurrencyData data = _currencyList.FindCurrencyByType(type);
            int currentMoney = character.GetMoney(type);
            currentMoney += value;
            if(type == CurrencyType.Mithrals){
                if(currentMoney > Constants.MAX_MITHRALS) currentMoney = Constants.MAX_MITHRALS;
            }
            SetValue(data.id, currentMoney);
        }
        public WeaponStatus GetWeaponStatus(){
            try{
                // Ink returns an int that is cast to the enum; if the function is missing or the
                // call throws, the catch returns Melee.
                return (WeaponStatus)(int)story.EvaluateFunction("get_weapon_state");
            }
            catch{
                return WeaponStatus.Melee;
            }
            
        }
        /// <summary>
        /// Any value other than Ranged or Melee is treated as unarmed.
        /// </summary>
        public void SetWeaponStatus(WeaponStatus weaponStatus){
            if(weaponStatus == WeaponStatus.Ranged){
                SetRangedWeapon();
            }else if(weaponStatus == WeaponStatus.Melee){
                SetMeleeWeapon();
            }else{
                SetUnarmed();
            }
        }
        public void SetUnarmed(){
            story.EvaluateFunction("set_unarmed");
        }
        public void SetMeleeWeapon(){
            story.EvaluateFunction("set_melee");
        }
        public void SetRangedWeapon(){
            story.EvaluateFunction("set_ranged");
        }
        /// <summary>
        /// Takes one unit of the item from the first place that holds it: backpack, then equipped
        /// items, then the flask (only while the backpack holds flask_of_oblivion), then the
        /// travellers bag (only while the backpack holds travellers_bag). Nothing happens if no
        /// place has it.
        /// </summary>
        public void RemoveItem(string itemID){
            if(InventoryController.Instance == null) return;
            if(InventoryController.Instance.backpack.HasItem(itemID)){
                InventoryController.Instance.backpack.ReduceItemQty(itemID);
                return;
            }
            if(InventoryController.Instance.inventory.HasItem(itemID)){
                InventoryController.Instance.inventory.ReduceItemQty(itemID);
                return;
            }
            //manual flask check
            if(StoryController.Instance.flaskView != null && StoryController.Instance.flaskView.flaskInventory.HasItem(itemID) && InventoryController.Instance.backpack.HasItem("flask_of_oblivion")){
                StoryController.Instance.flaskView.flaskInventory.ReduceItemQty(itemID);
                return;
            }
            //manual bag check
            if(StoryController.Instance.travellersBagView != null && StoryController.Instance.travellersBagView.travellersBagInventory.HasItem(itemID) && InventoryController.Instance.backpack.HasItem("travellers_bag")){
                StoryController.Instance.travellersBagView.travellersBagInventory.ReduceItemQty(itemID);
                return;
            }
        }
        public void RemoveGod(string god){
            story.EvaluateFunction("remove_god", god);
        }
        public void AddFlag(string flag){
            story.EvaluateFunction("add_flag", flag);
        }
        public void RemoveFlag(string flag){
            story.EvaluateFunction("remove_flag", flag);
        }
        public void RemoveBlessing(string flag){
            story.EvaluateFunction("remove_blessing", flag);
        }
        /// <summary>
        /// Does nothing when no achievements controller exists, so the calls in observers are
        /// skipped in scenes without one.
        /// </summary>
        public void AddAch(string id){
            if(AchievementsController.Instance == null) return;
            AchievementsController.Instance.UnlockAchievement(id);
        }
        public void RemovePoisonedStatus(){
            RemoveDisease("scorpion_venom_disease");
        }
        /// <summary>
        /// Diseases and curses share the same Ink removal function.
        /// </summary>
        public void RemoveDisease(string disease){
            story.EvaluateFunction("remove_disease_or_curse", disease);
        }
        public void RemoveCurse(string curse){
            story.EvaluateFunction("remove_disease_or_curse", curse);
        }
        public void RemoveAllDiseases(){
            story.EvaluateFunction("remove_all_diseases");
        }
        /// <summary>
        /// Also accepts the other tier of the same buff. "greater_x" is checked again as "x", and
        /// "x" as "greater_x". The test looks for "greater" anywhere in the id but always strips
        /// the 8-character "greater_" prefix.
        /// </summary>
        public bool CharacterHasBuff(string buffID){
            InkList buffs = (InkList)GetValue("buffs");
            if(buffs.ContainsItemNamed(buffID)) return true;
            //gotta check greater versions
            if(buffID.Contains("greater")){
                buffID = buffID.Substring("greater_".Length);
            }else buffID = "greater_"+buffID;
            if(buffs.ContainsItemNamed(buffID)) return true;
            return false;
        }
        public void AddBuff(string buffID){
            story.EvaluateFunction("add_buff", buffID);
        }
        public void AddCurse(string curseID){
            story.EvaluateFunction("add_curse", curseID);
        }
        public bool CharacterHasCurse(string curseID){
            
            return ((InkList)GetValue("curses")).ContainsItemNamed(curseID);
        }
        public void DrinkBlueLiquid(){
            story.EvaluateFunction("drink_blue_liquid");
        }
        /// <summary>
        /// Adds the curse only once; a second opening just logs a warning.
        /// </summary>
        public void OpenLacquerBox(){
            if(CharacterHasCurse("lacquer_curse")){
                Debug.LogWarning("Already has curse effect");
                return;
            }
            AddCurse("lacquer_curse");
        }
        /// <summary>
        /// Runs Ink's remove_all_positive_buffs, which is separate from the character's own
        /// RemoveAllBuffs.
        /// </summary>
        public void RemoveAllBuffs(){
            story.EvaluateFunction("remove_all_positive_buffs");
        }
        /// <summary>
        /// AddLearnedSkill changes the learned list (player_skills), while AddSkill and RemoveSkill
        /// change the memorized set; the observers then update `character`.
        /// </summary>
        public void AddLearnedSkill(string skillID){
            story.EvaluateFunction("add_skill", skillID);
        }
        public void AddSkill(string skillID){
            story.EvaluateFunction("add_memorized_skill", skillID);
        }
        public void RemoveSkill(string skillID){
            story.EvaluateFunction("remove_memorized_skill", skillID);
        }
        /// <summary>
        /// A bath is needed only with the "stink_clothes" flag and while the knot has a city tag or
        /// its id contains "river".
        /// </summary>
        public bool MustTakeBath(string currentKnot){
            if(!HasStinkingClothes()) return false;
            if(GetCityNameByKnotID(currentKnot) == "" && !currentKnot.Contains("river")) return false;
            return true;
        }
        /// <summary>
        /// Always clears the flag. Charisma rises by one only while the result stays at 12 or
        /// below: 7 becomes 8, while 12 would become 13 and is left unchanged. The write goes to
        /// Ink, and the charisma observer updates `character`.
        /// </summary>
        public void TakeBath(){
            story.EvaluateFunction("remove_flag", "stink_clothes");
            int charisma = character.charisma.baseValue;
            charisma++;
            if(charisma > 12){
                return;
            }
            story.variablesState["charisma"] = charisma;
        }
        /// <summary>
        /// Unlike IsTextAtKnotPathVisitted, this has no try/catch, so an exception from Ink about
        /// the path is not caught here.
        /// </summary>
        public bool IsKnotRead(string knot){
            if(story.state.VisitCountAtPathString(knot) > 0) return true;
            return false;
        }
        public void SetLastActiveKnotID(string knot){
            if(knot == null) return;
            SetValue("lastActiveKnotID", knot);
        }
        /// <summary>
        /// Prefers the knot saved in Ink and falls back to LocalStorage when that is null or empty;
        /// it can still return null or empty when both are unset.
        /// </summary>
        public string GetLastActiveKnotID(){
            string savedKnot = (string)GetValue("lastActiveKnotID");
            if(String.IsNullOrEmpty(savedKnot)){
                if(!String.IsNullOrEmpty(LocalStorage.LastActiveKnotID)){
                    savedKnot = LocalStorage.LastActiveKnotID;
                }
            }
            return savedKnot;
        }
        public GamebookState GetCurrentGamebookState(){
            // Snapshot of the whole live story state (variables, visit counts, position) as JSON.
            GamebookState storyState = new GamebookState(story.state.ToJson());
            return storyState;
        }
        private void SetStoryState(string json){
            story.state.LoadJson(json);
        }
        /// <summary>
        /// If loading the JSON throws, the error is logged and the refresh still runs on whatever
        /// state the story holds. GetValuesFromInk must run before ResetSkillBook so the skill
        /// check sees the loaded lists.
        /// </summary>
        public void UpdateStoryState(GamebookState storyState){
            try{
                SetStoryState(storyState.storyStateJSON);
            }catch(Exception e){
                Debug.LogError("Critical error with story save! "+e.Message);
            }
            GetValuesFromInk();
            InvokeStoryEvents();
            ResetSkillBook();
        }
        public int GetBonus(){
            return (int)story.variablesState["bonus"];
        }
        /// <summary>
        /// Resets both the bonus value and its display label together.
        /// </summary>
        public void ClearBonus(){
            story.variablesState["bonus"] = 0;
            story.variablesState["bonus_label"] = "";
        }
        /// <summary>
        /// Sums die1 through dieN, where N is Ink's dice_to_roll; e.g. N=2 with die1=3 and die2=5
        /// gives 8. N=0 gives 0.
        /// </summary>
        public int GetDice(){
            int total = 0;
            int numOfDice = GetAmountOfDiceToRoll();
            for(int i = 0; i<numOfDice; i++){
                total += GetDie(i+1);
            }
            return total;
        }
        /// <summary>
        /// Raw read and write of a live-story variable by name. Callers cast the result, and writes
        /// are seen by any observer on that variable.
        /// </summary>
        public object GetValue(string key){
            return story.variablesState[key];
        }
        public void SetValue(string key, object value){
            story.variablesState[key] = value;
        }
        /// <summary>
        /// Dice are stored as separate numbered variables ("die1", "die2", ...), starting at 1 as
        /// GetDice reads them.
        /// </summary>
        public void SetDie(int index, int value){
            story.variablesState["die"+index] = value;
        }
        public int GetDie(int index){
            return (int)story.variablesState["die"+index];
        }
        /// <summary>
        /// Sailing and docking are stored as ints, and only exactly 1 counts as true.
        /// </summary>
        public bool IsSailing(){
            if((int)story.variablesState["is_sailing"] != 1) return false;
            return true;
        }
        public bool IsDocking(){
            if((int)story.variablesState["is_docking"] != 1) return false;
            return true;
        }
        public void SetStoryAbilityCheckValue(bool value){
            story.variablesState["check"] = value;
        }
        public void SetStoryLuckCheckValue(int score){
            story.variablesState["score"] = score;
        }
        public int GetAmountOfDiceToRoll(){
            return (int)story.variablesState["dice_to_roll"];
        }
        public bool IsTextAtKnotPathVisitted(string knotPath){
            try{
                if(story.state.VisitCountAtPathString(knotPath) > 0) return true;
                return false;
            }
            catch{
                return false;
            }
        }
        /// <summary>
        /// A save passes if its version equals the version in `database`, or if it is -1, the value
        /// GetLoadedGameStateInkVersion returns when the version variable is null. With current 5:
        /// saved 5 passes, 4 fails, -1 passes. A null current version fails every save.
        /// </summary>
        public bool IsGameSaveInkVersionValid(int savedVersion){
            if(database.variablesState["version"] == null) return false;
            int currentVersion = (int)database.variablesState["version"];
            if(savedVersion != currentVersion && savedVersion != -1) return false;
            return true;
        }
        public int GetLoadedGameStateInkVersion(){
            if(story.variablesState["version"] == null) return -1;
            return (int)story.variablesState["version"];
        }
        public void SetLegacyMode(bool value){
            story.variablesState["is_legacy_mode"] = value;
        }
        public void SetIronman(bool value){
            story.variablesState["is_ironman"] = value;
        }
        public void SetExplorer(bool value){
            story.variablesState["is_explorer"] = value;
        }
        public void SetAdventurer(bool value){
            story.variablesState["is_adventurer"] = value;
        }
        /// <summary>
        /// Null reads as false, and any value other than 1 is false; IsLegacyMode uses the same
        /// rule.
        /// </summary>
        public bool IsIronman(){
            if(story.variablesState["is_ironman"] == null) return false;
            if((int)story.variablesState["is_ironman"] != 1) return false;
            return true;
        }
        public bool IsLegacyMode(){
            if(story.variablesState["is_legacy_mode"] == null) return false;
            if((int)story.variablesState["is_legacy_mode"] != 1) return false;
            return true;
        }
        /// <summary>
        /// Stores the looted state as 1 or 0 in "slotN"; IsSlotLooted returns that raw int.
        /// </summary>
        public void SetSlotIsLooted(int index, bool isLooted){
            int value = 0;
            if(isLooted) value = 1;
            string path = "slot"+index;
            SetValue(path, value);
        }
        public int IsSlotLooted(int index){
            string path = "slot"+index;
            return (int)GetValue(path);
        }
        /// <summary>
        /// Resets slot0 through slot15, so those 16 slot variables must exist in the story.
        /// </summary>
        public void ClearLootedSlots(){
            for(int i = 0; i<16; i++){
                SetSlotIsLooted(i, false);
            }
        }
        public void ClearIsWounded(){
            RemoveFlag("is_wounded");
        }
        /// <summary>
        /// Any error while reading or casting "is_dead" is caught and reported as not dead.
        /// </summary>
        public bool IsDead(){
            try{
                if(story.variablesState["is_dead"] == null) return false;
                if((int)story.variablesState["is_dead"] != 1) return false;
                return true;
            }
            catch{
                return false;
            }
        }
        /// <summary>
        /// Location reveal checks below are based on whether the player has visited a given knot or
        /// path, or holds a given codeword.
        /// </summary>
        public bool IsVervayensRevealed(){
            return IsKnotRead("gorgon_isle");
        }
        public bool IsIslandOfRebirthRevealed(){
            return (IsKnotRead("island_of_rebirth") || IsKnotRead("fiddlers_green"));
        }
        public bool IsValmirsWombRevealed(){
            return IsKnotRead("valmirs_womb");
        }
        public bool HasIslandOfFireVulcanoErrupted(){
            return IsKnotRead("island_of_fire.evacuation");
        }
        public bool IsKingdomOfReaversRevealed(){
            return HasCodeword("chance");
        }
        public bool IsIsleOfMysteryRevealed(){
            return IsKnotRead("city_of_mystery");
        }
        public bool IsHighKingRestored(){
            return IsKnotRead("high_kings_seat_outskirts.reclaim");
        }
        public bool IsHighKingAwaken(){
            return HasCodeword("diamond");
        }
        /// <summary>
        /// Rebuilt means the "edifice" codeword is held and "extinguish" is not.
        /// </summary>
        public bool IsShadarCastleRebuilt(){
            return HasCodeword("edifice") && !HasCodeword("extinguish");
        }
        public bool IsLibraryFound(){
            return HasCodeword("mirrorr");
        }
        /// <summary>
        /// True when slank_parts is below 5 and slank_path is 5 or more; both variables are cast
        /// straight to int.
        /// </summary>
        public bool IsUnderworldLocationReavealed(){
            return (((int)GetValue("slank_parts") < 5) && !((int)GetValue("slank_path") < 5));
        }
        /// <summary>
        /// Membership of the last active knot in the constant knot lists decides the area.
        /// </summary>
        public bool IsInUnderworldLocation(){
            string curKnot = GetLastActiveKnotID();
            return Constants.UNDERWORLD_KNOTS.Contains(curKnot);
        }
        public bool IsLostSoulsLocation(){
            string curKnot = GetLastActiveKnotID();
            return (Constants.LYNTON_AREA_KNOTS.Contains(curKnot) || IsInUnderworldLocation());
        }
        public bool IsBeladaiCampAbandoned(){
            return (HasCodeword("defend") || HasCodeword("deliver"));
        }
        public bool IsWeakenedByChampion(){
            return HasFlag("weakened_by_champion");
        }
        public bool IsWeakenedByBlackBear(){
            return HasFlag("weakened_by_black_bear");
        }
        public bool IsWeakenedBySalakarJoust(){
            return HasFlag("weakened_by_salakar");
        }
        public bool IsWeakenedByGhouls(){
            return HasFlag("weakened_by_ghouls");
        }
        public bool IsTyrnaiBaneTemporary(){
            return HasFlag("is_tyrnai_bane_temporary");
        }
        public bool HasChamseaTitle(){
            return character.titles.ContainsItemNamed("chamessa");
        }
        public bool HasDizziness(){
            return HasFlag("has_dizziness_status");
        }
        public void LoseYrindiSpear(){
            AddCodeword("gone");
        }
        /// <summary>
        /// A story without the add_codeword function only logs a warning, so the codeword is not
        /// recorded.
        /// </summary>
        public void AddCodeword(string codewordID){
            try{
                story.EvaluateFunction("add_codeword", codewordID);
            }
            catch{
                Debug.LogWarning("Missing add_codeword function in older ink story");
            }
        }
        /// <summary>
        /// False when the "flags" list is null or cannot be read, so a flag check never throws.
        /// </summary>
        public bool HasFlag(string flagID){
            try{
                if(story.variablesState["flags"] == null) return false;
                return ((InkList)story.variablesState["flags"]).ContainsItemNamed(flagID);
            }
            catch{
                return false;
            }
            
        }
        /// <summary>
        /// A missing or unreadable toggle variable counts as on, so quests default to visible.
        /// </summary>
        public bool IsQuestToggleOn(string id){
            try{
                return (int)GetValue("quest_toggle_"+id) == 1 ? true : false;
            }
            catch{
                return true;
            }
        }
        public void SetQuestToggleOnOff(string id, bool isOn){
            try{
                int val = isOn ? 1 : 0;
                SetValue("quest_toggle_"+id, val);
            }
            catch{
                Debug.LogWarning("Setting Quest Toggle group var which doesn't exist in Story yet.");
            }
        }
        /// <summary>
        /// Stored inverted: tracked writes 0 and untracked writes 1. IsQuestTracked reads 0 as
        /// tracked, and a missing variable also counts as tracked.
        /// </summary>
        public void SetQuestTracked(string id, bool isTracked){
            try{
                int val = isTracked ? 0 : 1;
                SetValue("is_tracked_"+id, val);
            }
            catch{
                Debug.LogWarning("Setting Quest tracking var which doesn't exist in Story yet.");
            }
        }
        public bool IsQuestTracked(string id){
            try{
                return (int)GetValue("is_tracked_"+id) == 0 ? true : false;
            }
            catch{
                return true;
            }
        }
        /// <summary>
        /// The Inspector flag wins; otherwise GalaxyManager is asked about the fixed DLC id.
        /// </summary>
        public bool IsVioletOceanDLC(){
            if(isVioletOcean) return true;
            return GalaxyManager.Instance.IsDlcInstalled(2016556326ul);
        }
        public bool IsAkatsuraiDLC(){
            if(isAkatsurai) return true;
            return GalaxyManager.Instance.IsDlcInstalled(1380826782ul);
        }
        /// <summary>
        /// Feathered Lands availability follows the Violet Ocean check exactly.
        /// </summary>
        public bool IsFeatheredLandsDLC(){
            return IsVioletOceanDLC();
        }
        /// <summary>
        /// Asks GalaxyManager directly; there is no Inspector check here.
        /// </summary>
        public bool IsCastleOfLostSoulsDLC(){
            return GalaxyManager.Instance.IsDlcInstalled(1877618235ul);
        }
        public bool IsDemo(){
            return false;
        }
        public bool IsGOGDemo(){
            return false;
        }
        /// <summary>
        /// The player's codewords and flags are copied into `database` first, so conditional text
        /// at the path matches the live game. The loop runs at most once because of the break:
        /// ContinueMaximally returns the text up to the next choice or end, trimmed. A path that
        /// yields no content gives "".
        /// </summary>
        public string GetTextAtKnotPath(string knotPath){
            string text = "";
            database.variablesState["codewords"] = story.variablesState["codewords"];
            database.variablesState["flags"] = story.variablesState["flags"];
            database.ChoosePathString(knotPath);
            while (database.canContinue){
                text = database.ContinueMaximally();
                text = text.Trim();
                break;
            }
            return text;
        }
        /// <summary>
        /// Same jump as GetTextAtKnotPath, with is_debug set from the argument, so debug-only
        /// options can be shown or hidden. The text is read only to advance the story to its choice
        /// point, and is discarded. The returned list belongs to `database` and changes on its next
        /// jump.
        /// </summary>
        public List<Ink.Runtime.Choice> GetChoicesAtKnotPath(string knotPath, bool isDebug = true){
            database.variablesState["is_debug"] = isDebug;
            database.variablesState["codewords"] = story.variablesState["codewords"];
            database.variablesState["flags"] = story.variablesState["flags"];
            database.ChoosePathString(knotPath);
            while(database.canContinue){
                database.ContinueMaximally().Trim();
                break;
            }

            return database.currentChoices;
        }
        public List<string> GetTagsAtKnot(string knotPath){
            return database.TagsForContentAtPath(knotPath);
        }
        /// <summary>
        /// Reads the first tag at the knot as the city name; with no tags the result is "". Other
        /// code, such as MustTakeBath, treats "" as "not a city".
        /// </summary>
        public string GetCityNameByKnotID(string knotPath){
            if(GetTagsAtKnot(knotPath) != null && GetTagsAtKnot(knotPath).Count > 0) return GetTagsAtKnot(knotPath)[0];
            return "";
        }
        /// <summary>
        /// Takes the knot from the first current choice's source path, up to the first dot, e.g.
        /// "yellowport.market.3" gives "yellowport". Returns null when there are no choices.
        /// </summary>
        public string GetCurrentKnot(){
            if(story.currentChoices.Count > 0){
                Choice firstChoice = story.currentChoices[0];
                return firstChoice.sourcePath.Substring(0, firstChoice.sourcePath.IndexOf("."));
            }
            return null;
        }
        /// <summary>
        /// Same cut applied to a given path; the path must contain a dot, since IndexOf returns -1
        /// otherwise and Substring then throws.
        /// </summary>
        public string GetCurrentKnot(string fullPath){
            return fullPath.Substring(0, fullPath.IndexOf("."));
        }
        /// <summary>
        /// Label lookups run Ink functions on `database`, so they leave the live story unchanged.
        /// </summary>
        public string GetBlessingLabel(string blessingID){
            return (string)database.EvaluateFunction("echo_blessing", blessingID);
        }
        public string GetResurrectionLabel(string resurrectionID){
            return (string)database.EvaluateFunction("echo_resurrection", resurrectionID);
        }
        public string GetCurseDiseasesCursesLabel(string curseOrDiseaseID){
            return (string)database.EvaluateFunction("echo_diseases_and_curses", curseOrDiseaseID);
        }
        public string GetLocationLabel(string locationID){
            return (string)database.EvaluateFunction("echo_location_label", locationID);
        }
        public string GetTitleLabel(string titleID){
            return (string)database.EvaluateFunction("echo_title", titleID);
        }
        /// <summary>
        /// Rebuilds both stories and the character mirror from the compiled JSON, dropping the
        /// current story state.
        /// </summary>
        public void ResetGamebook(){
            Init();
        }
    }
}
