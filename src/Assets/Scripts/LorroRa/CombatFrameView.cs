/*
 * Shows the portrait, name and stamina of the grid's current unit in a combat frame. Start
 * subscribes to the grid's GameStarted and TurnEnded, and both handlers point the frame at the
 * current unit and redraw everything through RefreshView. Damage animates the stamina bar through
 * a FloatTween that Update steps each frame, while a full refresh stops any tween and sets the bar
 * at once. Greyscale shader parameters on the portrait's material tint illusions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Text;
using LorroRa.Helpers;

namespace LorroRa
{
	public class CombatFrameView : MonoBehaviour
	{
		/*
		 * Variables
		 */
		public Image portrait;
		public Text rank;
		public Text title;
		public Text stamina;
		public Image staminaBar;
		public StatusEffectsCotainerView statusEffects;
		private CellGrid CellGrid;
		private CombatUnit unit;
		private SpriteRenderer spriteRenderer;
		private StringBuilder sb = new StringBuilder();
		private FloatTween tween = new FloatTween();
		private RectTransform rectTransform;
		private Material material;

		/*
		 * Methods
		 */
		private void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
			// FloatTween reports each interpolated value through OnChange, which becomes the bar's
			// fill.
			tween.OnChange += OnChange;
			// Gives this frame its own material copy, so tint changes reach only this portrait;
			// this must happen before SetNormalColor, which writes to material.
			portrait.material = new Material(portrait.material);
			material = portrait.material;
			SetNormalColor();
			SetPivotForTooltip();
		}
		private void Start()
		{
			CellGrid = CombatController.Instance.CellGrid;
			CellGrid.GameStarted += OnGameStarted;
			CellGrid.TurnEnded += OnTurnEnded;
		}
		public void OnGameStarted(object sender, EventArgs e)
		{
			unit = CellGrid.CurrentUnit.GetComponent<CombatUnit>();
			unit.UnitDamaged += OnUnitDamaged;
			unit.UnitHighlighted += OnUnitHighlighted;
			unit.UnitDehighlighted += OnUnitDehighlighted;
			RefreshView();
		}
		public void OnTurnEnded(object sender, EventArgs e)
		{
			// When the new current unit belongs to a player number outside HumanPlayers, the frame
			// keeps showing the previous unit and keeps its subscriptions.
			if(CombatController.Instance.HumanPlayers.Contains(CellGrid.CurrentUnit.PlayerNumber) == false)
				return;
				
			// Unsubscribing from the previous unit first stops its damage and highlight events
			// from updating this frame after the switch.
			if (unit != null)
			{
				unit.UnitDamaged -= OnUnitDamaged;
				unit.UnitHighlighted -= OnUnitHighlighted;
				unit.UnitDehighlighted -= OnUnitDehighlighted;
			}

			unit = CellGrid.CurrentUnit.GetComponent<CombatUnit>();

			// The reset comes before the label check and clears a pink tint left by an earlier
			// illusion; lowering the case makes a label such as "Mirror Illusion" match.
			SetNormalColor();
			if (unit.Label.ToLower().Contains("illusion"))
				SetIllusoryColor();

			RefreshView();

			unit.UnitDamaged += OnUnitDamaged;
			unit.UnitHighlighted += OnUnitHighlighted;
			unit.UnitDehighlighted += OnUnitDehighlighted;
		}
		public void OnPointerEnter()
		{
			TooltipController.Instance.ShowCombatUnitTooltip(unit, GetComponent<RectTransform>());
		}
		public void OnPoiinterExit()
		{
			TooltipController.Instance.OnPointerExit();
		}

		/*
		 * Event Handlers
		 */
		private void OnChange(float currentValue) 
		{
		    staminaBar.fillAmount = currentValue;
		}
		/*
		 * Helper Methods
		 */
		private void RefreshView()
		{
			InitStatusEffectsView();
			UpdatePortrait();
			UpdateTitle();
			ForceUpdateStamina();
		}    
		void Update()
		{
			if (tween.tweening)
			{
				tween.Loop();
			}
		}
		private void InitStatusEffectsView()
		{
			statusEffects.Init(unit);
		}
		private void UpdatePortrait()
		{
			portrait.overrideSprite = unit.Avatar;
		}
		private void OnUnitDamaged(object sender, EventArgs e)
		{
			UpdateStamina();
		}
		private void OnUnitHighlighted(object sender, EventArgs e)
		{
			// A highlight opens the tooltip only when it comes from this frame's own unit and a
			// joystick is active.
			var unitHighlighted = sender as Unit;
			if (unitHighlighted.Equals(unit) && SettingsManager.Instance.IsJoystickActive())
				OnPointerEnter();
		}
		private void OnUnitDehighlighted(object sender, EventArgs e)
		{
			var unitHighlighted = sender as Unit;
			if (unitHighlighted.Equals(unit) && SettingsManager.Instance.IsJoystickActive())
				OnPoiinterExit();
		}
		private void UpdateStamina()
		{
			sb.Clear();
			sb.Append(unit.HitPoints);
			sb.Append("/");
			sb.Append(unit.TotalHitPoints);
			stamina.text = sb.ToString();
			// Tweens from the bar's current fill to the hit-point ratio over 0.6 with an
			// ease-in-out curve; at 30 of 120 hit points the target fill is 0.25.
			tween.Tween(staminaBar.fillAmount, (float)unit.HitPoints / (float)unit.TotalHitPoints, 0.6f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}
		private void ForceUpdateStamina()
		{
			sb.Clear();
			sb.Append(unit.HitPoints);
			sb.Append("/");
			sb.Append(unit.TotalHitPoints);
			stamina.text = sb.ToString();
			if (tween.tweening)
			{
				tween.Stop();
			}
			// Stopping the tween first keeps a running damage animation from overwriting this
			// immediate fill on a later frame.
			staminaBar.fillAmount = (float)unit.HitPoints / (float)unit.TotalHitPoints;
		}
		private void UpdateTitle()
		{
			sb.Clear();
			sb.Append(unit.Label);
			title.text = sb.ToString();
		}
		private void SetIllusoryColor()
		{
            Color illusionPinkColor = new Color(255f / 255f, 191f / 255f, 250f / 255f);
			material.SetFloat("_GreyscaleLuminosity", -0.01f);
			material.SetColor("_GreyscaleTintColor", illusionPinkColor);
			material.SetFloat("_GreyscaleBlend", 1f);
		}
		private void SetNormalColor()
		{
			material.SetFloat("_GreyscaleLuminosity", 0f);
			material.SetColor("_GreyscaleTintColor", Color.white);
			material.SetFloat("_GreyscaleBlend", 0f);
		}
		private void SetDarkenColor()
		{
            Color darkColor = new Color(97f / 255f, 97f / 255f, 97f / 255f);
			material.SetFloat("_GreyscaleLuminosity", -0.01f);
			material.SetColor("_GreyscaleTintColor", darkColor);
			material.SetFloat("_GreyscaleBlend", 1f);
		}
		private void SetPivotForTooltip()
		{
			if (SettingsManager.Instance.IsLargeUI() == false)
				return;
				
			// Only the large UI setting changes the pivot, to x -0.7, which lies outside the
			// rect's left edge.
			TransformHelper.SetPivot(rectTransform, new Vector2(-0.7f,0.5f));
		}
	}
}
