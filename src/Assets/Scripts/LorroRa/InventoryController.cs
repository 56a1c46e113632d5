/*
 * Coordinates the player's equipped inventory and backpack for the game logic. Awake registers the
 * static instance, gets the UIController and its canvas, and creates the dragged-item,
 * context-menu and character-sheet views on that canvas. The InventoryView and BackpackView are
 * taken from the character sheet, and every query below reads them. Item-loss methods first try to
 * spend a protective item, then report the yrindi_spear to GamebookManager, then clear items and
 * check for failed quests. Context-menu events drive skill learning, and Update toggles the
 * character sheet from the keyboard.
 */
using UnityEngine;
using LorroRa;

namespace LorroRa
{
    public class InventoryController : MonoBehaviour
    {
        public static InventoryController Instance;
        public Canvas canvas { get; private set; }
        public ItemDraggedView draggedItem { get; private set; }
        public CharacterSheetView characterSheet { get; private set; }
        public ContextMenuView contextMenu { get; private set; }

        public ItemList itemList;
        [HideInInspector] public BackpackView backpack;
        [SerializeField] private ItemDraggedView _draggedItemPrefab;
        [SerializeField] private CharacterSheetView[] characterSheetPrefab;
        [SerializeField] private ContextMenuView _contextMenuViewPrefab;
        [HideInInspector] public InventoryView inventory;
        [HideInInspector] public UIController UIController;

        private GamebookManager gm;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            UIController = GetComponent<UIController>();

            canvas = UIController.GetSceneCanvas();

            // Setup item being dragged
            if (draggedItem == null)
            {
                draggedItem = Instantiate(_draggedItemPrefab, canvas.transform);
                // Last sibling draws on top of the canvas's existing children.
                draggedItem.transform.SetAsLastSibling();
            }

            // Setup context menu
            if (contextMenu == null)
            {
                contextMenu = Instantiate(_contextMenuViewPrefab, canvas.transform);
                contextMenu.transform.SetAsLastSibling();
            }

            // Setup character sheet
            if (characterSheet == null)
            {
                // The device type index picks one prefab, so the array needs an entry at every
                // index GetDeviceTypeIndex can return.
                characterSheet = Instantiate(characterSheetPrefab[MonoSingleton<SettingsManager>.Instance.GetDeviceTypeIndex()], canvas.transform);
                // Added to UIController.dialogues so it is handled as a dialogue window, and
                // ShowUIWindowManually later opens it by type.
                UIController.dialogues.Add(characterSheet);
                inventory = characterSheet.GetComponent<InventoryView>();
                backpack = characterSheet.GetComponent<BackpackView>();
            }
            // Cached for the weapon-status and skill-learning code; the other methods read
            // GamebookManager.Instance directly.
            gm = GamebookManager.Instance;
        }

        private void OnEnable()
        {
            // Relies on contextMenu from Awake, which Unity calls before OnEnable; OnDisable
            // removes both handlers so re-enabling does not subscribe them twice.
            contextMenu.OnLearnItem += OnLeanSkillItem;
            contextMenu.OnHidden += OnContextMenuHide;
        }

        private void OnDisable()
        {
            contextMenu.OnLearnItem -= OnLeanSkillItem;
            contextMenu.OnHidden -= OnContextMenuHide;
        }

        public bool CheckForBladesOfDarkness()
        {
            // Each blade counts once whether it is equipped, in the backpack or both, so count
            // ranges 0 to 3. With two of the three held, count is 2, the method returns false and
            // no achievement is added.
            int count = 0;

            if (inventory.HasItem("sword_binding") || backpack.HasItem("sword_binding"))
            {
                count++;
            }

            if (inventory.HasItem("dread_sword") || backpack.HasItem("dread_sword"))
            {
                count++;
            }

            if (inventory.HasItem("salakars_darkling_blade") || backpack.HasItem("salakars_darkling_blade"))
            {
                count++;
            }

            if (count == 3)
            {
                GamebookManager.Instance.AddAch("ACH_BLADES_OF_DARKNESS");
                return true;
            }

            return false;
        }

        public bool HasIgnoreItemLossEffect()
        {
            // charm_safety is checked first, so seeking_string is spent only when no charm is in
            // the backpack; one unit is used per call and true tells the caller to skip the loss.
            if (backpack.HasItem("charm_safety"))
            {
                backpack.ReduceItemQty("charm_safety");
                return true;
            }

            if (backpack.HasItem("seeking_string"))
            {
                backpack.ReduceItemQty("seeking_string");
                return true;
            }

            return false;
        }

        public void OnLoseAllItems()
        {
            // Check for the Yrindi Premonition quest
            if (inventory.HasItem("yrindi_spear") || backpack.HasItem("yrindi_spear"))
            {
                GamebookManager.Instance.LoseYrindiSpear();
            }
        }

        public void OnLoseWeapon()
        {
            // Check for the Yrindi Premonition quest
            if (inventory.HasItem("yrindi_spear"))
            {
                GamebookManager.Instance.LoseYrindiSpear();
            }
        }

        public void EmptyInventory()
        {
            // The spear check must run before the containers are cleared, because HasItem would
            // then be false. The failed-quest check runs only after the items are gone.
            if (HasIgnoreItemLossEffect())
            {
                return;
            }

            OnLoseAllItems();

            backpack.RemoveAllItems();
            inventory.RemoveAllItems();

            GamebookManager.Instance.CheckForFailedQuests();
        }

        public void EmptyBackpack()
        {
            if (HasIgnoreItemLossEffect())
            {
                return;
            }

            // Check for the Yrindi Premonition quest
            if (backpack.HasItem("yrindi_spear"))
            {
                GamebookManager.Instance.LoseYrindiSpear();
            }

            backpack.RemoveAllItems();

            GamebookManager.Instance.CheckForFailedQuests();
        }

        public void StoreActiveWeaponStatus()
        {
            gm.SetWeaponStatus(inventory.GetActiveWeapon());
        }

        public bool HasItemType(string itemTypeID)
        {
            // Only "weapon" and "armor" are mapped; any other id, including null, stays
            // ItemType.All. The inventory is searched first, then the backpack.
            ItemType itemType = ItemType.All;

            if (itemTypeID == "weapon")
            {
                itemType = ItemType.Weapon;
            }

            if (itemTypeID == "armor")
            {
                itemType = ItemType.Armor;
            }

            if (inventory.HasItemOfType(itemType))
            {
                return true;
            }

            if (backpack.HasItemOfType(itemType))
            {
                return true;
            }


            return false;
        }

        public bool HasMetalArmourEquipped()
        {
            // The null check guards the isMetal read; no equipped armor means false.
            if (inventory.GetEquippedArmor() != null && inventory.GetEquippedArmor().isMetal)
            {
                return true;
            }

            return false;
        }

        public bool IsRangedWeaponEquipped()
        {
            bool result = false;

            Weapon weapon = inventory.GetEquippedWeapon();
            // No equipped weapon counts as not ranged.
            if (weapon == null)
            {
                return result;
            }

            if (weapon.rangeType == RangeType.Ranged)
            {
                result = true;
            }

            return result;
        }

        public bool IsUnarmed()
        {
            bool result = false;

            if (inventory.GetEquippedWeapon() == null)
            {
                return true;
            }

            return result;
        }

        public string GetRangedWeaponAmmunitionID()
        {
            // The ammunition id is the weapon's animationID in lower case, for example "ABC" gives
            // "abc". With no equipped weapon the result is null.
            Weapon weapon = inventory.GetEquippedWeapon();
            if (weapon == null)
            {
                return null;
            }

            return weapon.animationID.ToLower();
        }

        public bool IsOutOfAmmunition(string ammunitionID)
        {
            bool result = false;

            // True only when neither container holds the id.
            if (!inventory.HasItem(ammunitionID) && !backpack.HasItem(ammunitionID))
            {
                result = true;
            }

            return result;
        }

        public void ReduceAmmo(string ammunitionID)
        {
            // The inventory is drawn from first, so backpack ammunition is used only once the
            // inventory has none. One unit is used per call, and nothing happens if neither
            // container holds the id.
            if (inventory.HasItem(ammunitionID))
            {
                inventory.ReduceItemQty(ammunitionID);
                return;
            }

            if (backpack.HasItem(ammunitionID))
            {
                backpack.ReduceItemQty(ammunitionID);
                return;
            }
        }

        public void OnShowCharacterSheetButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            UIController.ShowUIWindowManually<CharacterSheetView>();
        }

        private void OnContextMenuHide(ItemSlotView item)
        {
            // Selection goes back to the UISelectable under the slot, but only while the character
            // sheet is shown.
            if (!characterSheet.isVisible) return;

            var foundItem = item.GetComponentInChildren<UISelectable>().gameObject;
            UIController.SetSelectedUI(foundItem);
        }

        private void OnLeanSkillItem(ItemSlotView itemSlot)
        {
            var id = itemSlot.Item.id;

            // Check for already learned skill first!
            if (gm.character.HasLearnedSkill(id))
            {
                ModalController.Instance.Choice("Vous connaissez déjà cette compétence !", null);
                return;
            }

            // Check for req's to learn
            if (!gm.AreRequirementsMet(id))
            {
                ModalController.Instance.Choice("Vous ne pouvez pas encore apprendre cette compétence ! Vous ne remplissez pas les conditions requises !", null);
                return;
            }

            // Check for active skill limit
            if (((ItemSkill)itemSlot.Item).isActive)
            {
                if (!gm.IsActiveSkillLimitReached())
                {
                    gm.AddSkill(id);
                }
            }
            else
            {
                if (!gm.IsPassiveSkillLimitReached())
                {
                    gm.AddSkill(id);
                }
            }

            // Try to add it to everyone's skill list!
            gm.AddNewSkill(id, out bool hasAdded);

            // If at least one person learned it, show on the story
            // and remove it from the inventory!
            if (hasAdded)
            {
                StoryController.Instance.OnSkillLearned(itemSlot.Item.name + " est ajouté à vos compétences et sorts.");
                backpack.RemoveItem(itemSlot);
            }
        }

        private void Update()
        {
            // Open character sheet
            if (Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.C))
            {
                if (!UIController.KeyboardShortcutsActive)
                {
                    return;
                }

                if (MinimapController.Instance != null && MinimapController.Instance.Minimap != null && MinimapController.Instance.Minimap.IsAnimating())
                {
                    return;
                }

                if (characterSheet.isVisible)
                {
                    characterSheet.OnCloseButtonClick();
                    return;
                }

                OnShowCharacterSheetButtonClick();
                return;
            }
        }
    }
}
