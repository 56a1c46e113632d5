/*
 * Scene-wide tooltip singleton that owns one large and one small tooltip view, created under the
 * tagged UI canvas, and fills one of them for whatever is targeted: info text, skill, item, combat
 * unit, obstacle or terrain modifier. Each show call first hides everything, stores the chosen
 * view in the shared tooltip field and fills it through an Init helper. It then returns early
 * while a drag, context menu or stacked dialogue is open, and otherwise positions and shows the
 * view. Hiding is driven by the sibling UIController's dialogue-hidden event, scene transition
 * events and, every frame, by open overlays, transitions and a set of keys and buttons.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;
using LorroRa.Story.UI;
using LorroRa.Story;

namespace LorroRa {
  public class TooltipController : MonoBehaviour {

    /// <summary>
    /// The first instance is kept; any later one destroys its own GameObject.
    /// </summary>
    public static TooltipController Instance;

    public TooltipView tooltipViewPrefab;
    public TooltipSmall tooltipSmallViewPrefab;
    /// <summary>
    /// The view chosen by the latest show call, either tooltipNormal or tooltipSmall; Hide and
    /// OnPointerExit act on it.
    /// </summary>
    private TooltipView tooltip;
    private TooltipView tooltipNormal;
    private TooltipSmall tooltipSmall;

    [SerializeField]
    private StatusEffectList statusDB;

    private Canvas canvas;

    /// <summary>
    /// Reused buffer for the item header, cleared before each use.
    /// </summary>
    private StringBuilder sb;

    /// <summary>
    /// Taken from this same GameObject in Awake; OnEnable and OnDisable subscribe through it, so
    /// this component must sit beside a UIController.
    /// </summary>
    private UIController UIController;

    private void Awake() {
      if (Instance == null)
        Instance = this;
      else if (Instance != this)
        Destroy(gameObject);

      UIController = GetComponent<UIController>();
      // Needs an object tagged UICanvas that carries a Canvas; both tooltip views are parented to
      // it so they draw in the UI.
      canvas = GameObject.FindGameObjectWithTag("UICanvas").GetComponent<Canvas>();
      sb = new StringBuilder();

      if (tooltipNormal == null)
        tooltipNormal = Instantiate(tooltipViewPrefab, canvas.transform);
      if (tooltipSmall == null)
        tooltipSmall = Instantiate(tooltipSmallViewPrefab, canvas.transform);
    }

    /// <summary>
    /// Only the story and combat subclasses expose scene transition events, so with any other
    /// controller only the dialogue-hidden event is hooked.
    /// </summary>
    private void OnEnable() {
      UIController.OnDialogueHidden += OnDialogueHide;
      if (UIController is StoryController) {
        (UIController as StoryController).OnSceneTransition += Hide;
      }

      if (UIController is CombatController) {
        (UIController as CombatController).OnStorySceneTransition += Hide;
      }
    }

    private void OnDisable() {
      UIController.OnDialogueHidden -= OnDialogueHide;
      if (UIController is StoryController) {
        (UIController as StoryController).OnSceneTransition -= Hide;
      }

      if (UIController is CombatController) {
        (UIController as CombatController).OnStorySceneTransition -= Hide;
      }
    }

    public void OnDialogueHide(DialogueView item) {
      Hide();
    }

    /// <summary>
    /// Picks the content source from the target's TooltipHelper in a fixed priority: text first,
    /// then skill, then item. An empty skill or item slot leaves tooltip null, so nothing shows.
    /// The target must carry a TooltipHelper.
    /// </summary>
    public void RefreshUI(GameObject target) {
      Hide();
      tooltip = null;
      if (target == null) return;
      

      if (target.GetComponent<TooltipHelper>().textUI != null) {
        tooltip = tooltipSmall;
        InitTextTooltip(target.GetComponent<TooltipHelper>().textUI);
      } else if (target.GetComponent<TooltipHelper>().skillUI != null) {
        if (!target.GetComponent<TooltipHelper>().skillUI.SlotIsEmpty()) {
          tooltip = tooltipNormal;
          // Passive skills use their displayData rows instead of the fixed AP, cooldown and range
          // rows of an active skill.
          if (target.GetComponent<TooltipHelper>().skillUI.Skill is PassiveSkill)
            InitPassiveSkillTooltip(target.GetComponent<TooltipHelper>().skillUI.Skill as PassiveSkill);
          else
            InitSkillTooltip(target.GetComponent<TooltipHelper>().skillUI.Skill);
        }
      }
      else if (target.GetComponent<TooltipHelper>().itemUI != null) {
        if (!target.GetComponent<TooltipHelper>().itemUI.SlotIsEmpty()) {
          tooltip = tooltipNormal;
          InitItemTooltip(target.GetComponent<TooltipHelper>().itemUI);
        }
      }

      if (tooltip == null) return;

      // The content is already filled, but showing is suppressed while an item is being dragged,
      // the context menu is open or a stacked dialogue is up.
      if (InventoryController.Instance != null) {
        if (InventoryController.Instance.draggedItem.IsDragged) return;
        if (InventoryController.Instance.contextMenu.IsVisible()) return;
        if (InventoryController.Instance.UIController.IsStackedDialogueVisible()) return;
      }
      
      // Forces the canvas layout to update so the tooltip's size is current before it is placed
      // next to the target.
      Canvas.ForceUpdateCanvases();
      tooltip.SetTooltipPosition(target.GetComponent<RectTransform>());
      tooltip.Show();
    }

    /// <summary>
    /// Always uses the large view; unlike RefreshUI, it also stays hidden while a modal is visible,
    /// but it does not check stacked dialogues.
    /// </summary>
    public void ShowCombatUnitTooltip(CombatUnit data, RectTransform rectTransform) {
      Hide();
      tooltip = null;
      tooltip = tooltipNormal;
      InitUnitTooltip(data);
      if (tooltip == null) return;

      if (InventoryController.Instance != null) {
        if (InventoryController.Instance.draggedItem.IsDragged) return;
        if (InventoryController.Instance.contextMenu.IsVisible()) return;
      }

      if (ModalController.Instance.IsVisible()) return;

      Canvas.ForceUpdateCanvases();
      tooltip.SetTooltipPosition(rectTransform);
      tooltip.Show();
    }

    /// <summary>
    /// Obstacle and terrain modifier tooltips use the small view and are placed against a plain
    /// Transform rather than a RectTransform.
    /// </summary>
    public void ShowObstacleTooltip(Obstacle data, Transform transform) {
      Hide();
      tooltip = null;
      tooltip = tooltipSmall;
      InitObstacleTooltip(data);

      if (InventoryController.Instance != null) {
        if (InventoryController.Instance.draggedItem.IsDragged) return;
        if (InventoryController.Instance.contextMenu.IsVisible()) return;
        if (InventoryController.Instance.UIController.IsStackedDialogueVisible()) return;
      }

      Canvas.ForceUpdateCanvases();
      tooltip.SetTooltipPosition(transform);
      tooltip.Show();
    }

    public void ShowTerrainModifierTooltip(TerrainModifier data, Transform transform) {
      Hide();
      tooltip = null;
      tooltip = tooltipSmall;
      InitTerrainModifierTooltip(data);

      if (InventoryController.Instance != null) {
        if (InventoryController.Instance.draggedItem.IsDragged) return;
        if (InventoryController.Instance.contextMenu.IsVisible()) return;
        if (InventoryController.Instance.UIController.IsStackedDialogueVisible()) return;
      }

      Canvas.ForceUpdateCanvases();
      tooltip.SetTooltipPosition(transform);
      tooltip.Show();
    }

    /// <summary>
    /// Rows come from displayData, and any item that is not an ItemSkill gets one extra last row
    /// for rarity. For example, three display entries give four rows, the fourth being the rarity
    /// label and value, while an ItemSkill keeps exactly three.
    /// </summary>
    private void InitItemTooltip(ItemSlotView itemSlot) {
      Item data = itemSlot.Item;

      int dataSize = data.displayData.Length;
      string moneylabel = "";
      string moneyvalue = "";
      string[] labels = new string[dataSize + 1];
      string[] values = new string[dataSize + 1];

      if (data is ItemSkill) {
        labels = new string[dataSize];
        values = new string[dataSize];
      } else {
        labels[dataSize] = "Rareté :";
        values[dataSize] = data.rarity.ToString();
      }

      for (int i = 0; i < dataSize; i++) {
        labels[i] = data.displayData[i].GetLabel();
        values[i] = data.displayData[i].GetValue();
      }

      // prix
      if (itemSlot as ShopSlotView != null) {
        // In a shop the buy price wins; the sell value is shown only when there is no buy price.
        if (data.buyValue > 0) {
          moneylabel = "Coût :";
          moneyvalue = TextHelper.EchoMoney(data.buyValue);
        }
        else if (data.sellValue > 0) {
          moneylabel = "Prêt à payer :";
          moneyvalue = TextHelper.EchoMoney(data.sellValue);
        }
      } else if (itemSlot as InventorySlotView != null || itemSlot as ShipCargoSlotView != null) { 
        // Inventory and cargo slots show the whole stack's worth; for example, a sell value of 5
        // with 4 in the slot shows 20.
        if (data.sellValue > 0) {
          moneylabel = "Vendu pour :";
          moneyvalue = TextHelper.EchoMoney(data.sellValue * itemSlot.GetAmount());
        }
      }

      // The header is the item name on the first line and its type label below it, in smaller grey
      // rich text.
      sb.Clear();
      sb.Append(data.name);
      sb.Append("\n");
      sb.Append("<size=15><color=#CAC5C4>");
      sb.Append(data.GetLabelByType());
      sb.Append("</color></size>");

      tooltip.Init(
        data.icon,
        data.rarity,
        sb.ToString(),
        data.desc,
        labels,
        values,
        new string[] { data.requirements, },
        moneylabel,
        moneyvalue,
        data.currency
      );
    }

    /// <summary>
    /// Builds five stat rows, a type label and the list of active status titles for a combat unit.
    /// </summary>
    private void InitUnitTooltip(CombatUnit data) {
      List<string> labels = new List<string>();
      List<string> values = new List<string>();
      List<string> buffs = new List<string>();

      labels.Add("Total des points d'action :");
      values.Add(data.GetTotalActionPoints.ToString());

      labels.Add("Distance :");
      values.Add(data.AttackRange <= 1 ? "Mêlée" : data.AttackRange.ToString());

      // Attack is shown as the attack factor plus the range 2 to 12, narrowed to 1 to 6 for a hero
      // with either effect. A factor of 3 shows 5-15, or 4-9 when narrowed.
      int minD = 2;
      int maxD = 12;
      if (data is HeroUnit) {
        if (MonoSingleton<GamebookManager>.Instance.HasTyrnaiBane() || MonoSingleton<GamebookManager>.Instance.HasDizziness()) {
          minD = 1;
          maxD = 6;
        }
      }

      labels.Add("Attaque :");
      values.Add((data.GetAttackFactor() + minD).ToString() + "-" + (data.GetAttackFactor() + maxD).ToString());

      labels.Add("Défense :");
      values.Add(data.DefenceFactor.ToString());

      labels.Add("Dégâts :");
      // A unit whose min and max damage match shows one number, for example 4 rather than 4-4.
      values.Add(data.GetMinDamageFactor() == data.GetMaxDamageFactor() ? data.GetMinDamageFactor().ToString() : data.GetMinDamageFactor().ToString() + "-" + data.GetMaxDamageFactor().ToString());

      // Units that are neither ally nor enemy are labelled as the hero.
      string label = "Héro";
      if (data is AllyUnit)
        label = "Allié";
      else if (data is EnemyUnit)
        label = "Ennemi";

      foreach (var buff in data.Buffs) {

        // Statuses are matched using the buff's runtime class name as the id; buffs with no entry
        // in statusDB are left out, and an empty result becomes a single placeholder line.
        StatusEffect s = statusDB.FindStatusEffectByID(buff.GetType().Name);
        if (s != null) {
          buffs.Add(s.title);
        }
      }

      if (buffs.Count == 0)
        buffs = new List<string> {
          "Aucun statut."
        };
      

      tooltip.Init(
        data.Avatar,
        FrameType.Legendary,
        data.Label + "\n" + label,
        data.Description,
        labels.ToArray(),
        values.ToArray(),
        buffs.ToArray(),
        true
      );
    }

    private void InitSkillTooltip(Skill data) {
      List<string> labels = new List<string>();
      List<string> values = new List<string>();

      labels.Add("Points d'action");
      values.Add(data.AP.ToString());

      labels.Add("Temps de recharge");
      // Zero cooldown, self targeting, zero range and -1 charges each get a word or symbol instead
      // of the number; the duration row appears only for positive durations.
      values.Add(data.cooldown == 0 ? "Pas de recharge" : data.cooldown.ToString() + " Tour(s)");

      labels.Add("Distance");
      if (data.target == Target.Self) {
        values.Add("Self");
      } else {
        values.Add(data.maxRange == 0 ? "Mêlée" : data.maxRange.ToString());
      }

      labels.Add("Nombre d'utilisations");
      values.Add(data.charges == -1 ? "∞" : data.charges.ToString());

      if (data.duration > 0) {
        labels.Add("Durée");
        values.Add(data.duration.ToString() + " Tour(s)");
      }

      tooltip.Init(
        data.image,
        data.GetTypeBySchool(),
        data.name + "\n" + data.school,
        data.desc,
        labels.ToArray(),
        values.ToArray(),
        new string[] {
          data.requirements,
        },
        false
      );
    }

    private void InitPassiveSkillTooltip(PassiveSkill data) {
      List<string> labels = new List<string>();
      List<string> values = new List<string>();

      for (int i = 0; i < data.displayData.Length; i++) {
        labels.Add(data.displayData[i].GetLabel());
        values.Add(data.displayData[i].GetValue());
      }


      tooltip.Init(
        data.image,
        data.GetTypeBySchool(),
        data.name + "\n" + data.school,
        data.desc,
        labels.ToArray(),
        values.ToArray(),
        new string[] {
          data.requirements,
        },
        false
      );
    }

    /// <summary>
    /// The text, terrain and obstacle helpers fill tooltipSmall directly, which matches the view
    /// their callers select.
    /// </summary>
    private void InitTextTooltip(InfoTextView data) {
      tooltipSmall.Init(
        data.Title,
        data.Desc,
        data.additional_info
      );
    }

    private void InitTerrainModifierTooltip(TerrainModifier data) {
      tooltipSmall.Init(
        data.title,
        data.desc,
        ""
      );
    }

    private void InitObstacleTooltip(Obstacle data) {
      tooltipSmall.Init(
        data.title,
        data.desc,
        ""
      );
    }

    /// <summary>
    /// Force-hides both views, then also runs the normal Hide on the current one.
    /// </summary>
    public void OnPointerExit() {
      if (tooltipNormal != null)
        tooltipNormal.ForceHide();
      if (tooltipSmall != null)
        tooltipSmall.ForceHide();

      if (tooltip != null)
        tooltip.Hide();
    }

    /// <summary>
    /// Force-hides both views and the current one; Update calls this on every frame in which one of
    /// its conditions holds.
    /// </summary>
    void Hide() {
      if (tooltipNormal != null)
        tooltipNormal.ForceHide();
      if (tooltipSmall != null)
        tooltipSmall.ForceHide();
      if (tooltip != null)
        tooltip.ForceHide();
    }

    /// <summary>
    /// Polled each frame: open overlays, a running scene transition, Escape, the listed controller
    /// buttons, the release of JoystickRB and the listed keyboard keys each close any tooltip.
    /// </summary>
    void Update() {
      if (InventoryController.Instance != null) {
        if (InventoryController.Instance.UIController.IsStackedDialogueVisible()) Hide();
        if (InventoryController.Instance.contextMenu.IsVisible()) Hide();
      }

      if (GetComponent<SceneTransitionController>() != null && GetComponent<SceneTransitionController>().IsAnimating == true) Hide();

      // Keyboard
      if (Input.GetKeyDown(KeyCode.Escape)) Hide();

      // Joystick
      if (InputManager.GetButtonDown("Cancel") || 
        InputManager.GetButtonDown("JoystickRB") ||
        InputManager.GetButtonDown("JoystickLB") ||
        InputManager.GetButtonDown("JoystickA") ||
        InputManager.GetButtonDown("JoystickY") ||
        InputManager.GetButtonDown("JoystickX") ||
        InputManager.GetButtonDown("Dialogue") ||
        InputManager.GetButtonDown("Pause") ||
        InputManager.GetButtonDown("JoystickY")
        ) {
        Hide();
      }

      if (InputManager.GetButtonUp("JoystickRB")) Hide();

      if (Input.GetKeyDown(KeyCode.Escape) ||
        Input.GetKeyDown(KeyCode.S) ||
        Input.GetKeyDown(KeyCode.Q) ||
        Input.GetKeyDown(KeyCode.J) ||
        Input.GetKeyDown(KeyCode.P) ||
        Input.GetKeyDown(KeyCode.H) ||
        Input.GetKeyDown(KeyCode.I) ||
        Input.GetKeyDown(KeyCode.C) ||
        Input.GetKeyDown(KeyCode.N)
        ) {

        Hide();
      }
    }
    
  }

}
