/*
 * Shows one CombatUnit's portrait in a turn-order strip. Init sets the sprite and player number,
 * starts the entry at alpha 0, and tints the entry's own copy of the portrait material according
 * to the unit's label. It also subscribes to the unit's highlight events, which OnDisable removes.
 * Three tweens drive the position, the overall alpha and the highlight alpha. Update advances them
 * each frame, and their OnChange handlers write to the RectTransform and the two CanvasGroups.
 * PlacePortrait and HidePortrait combine a slide with a fade.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
    [RequireComponent(typeof(CanvasGroup))]
    public class TurnOrderEntryView : MonoBehaviour
    {
        [SerializeField]
        private Image portrait;
        [SerializeField]
        private CanvasGroup cg;
        [SerializeField]
        private CanvasGroup highlightCanvasGroup;
        public RectTransform rect;
        /// <summary>
        /// (500, 500) means "origin not yet recorded". The first SlideLeft replaces it with the
        /// current position. If ResetPosition runs before any SlideLeft, the entry jumps to (500,
        /// 500).
        /// </summary>
        public Vector2 originPos = new Vector2(500, 500); //offscreen initial position
        public int PlayerNumber { get; set; }
        public CombatUnit CombatUnit { get; private set; }

        private SpriteRenderer spriteRenderer;
        private Material material;

        /// <summary>
        /// None of these tweens moves unless Update calls its Loop.
        /// </summary>
        public Vector2Tween tween = new Vector2Tween();
        public FloatTween alphaTween = new FloatTween();
        public FloatTween alphaHighlightTween = new FloatTween();

        private void Awake()
        {
            alphaTween.OnChange += OnAlphaChange;
            alphaHighlightTween.OnChange += OnAlphaHighlightChange;
            tween.OnChange += OnPositionChange;

            //Crear un nuevo material
            portrait.material = new Material(portrait.material);
            // Each entry gets its own material, so the tint setters below change only this
            // portrait and not other Images sharing the original.
            material = portrait.material;
        }

        private void Start()
        {
            highlightCanvasGroup.alpha = 0; //Hide initial highlight state
        }

        private void OnDisable()
        {
            // CombatUnit stays null until Init has run.
            if (CombatUnit != null)
            {
                CombatUnit.UnitHighlighted -= OnUnitHighlighted;
                CombatUnit.UnitDehighlighted -= OnUnitDehighlighted;
            }
        }

        private void OnUnitHighlighted(object sender, EventArgs e)
        {
            // Only a sender equal to this entry's unit changes the highlight.
            var unit = sender as CombatUnit;
            if (unit.Equals(CombatUnit))
            {
                // The fade starts from the current alpha, so it continues smoothly if it reverses
                // mid-fade. Fading in takes 0.4s and fading out takes 0.1s.
                alphaHighlightTween.Tween(highlightCanvasGroup.alpha, 1f, 0.4f, AnimationCurve.EaseInOut(0, 0, 1, 1));
            }
        }

        private void OnUnitDehighlighted(object sender, EventArgs e)
        {
            var unit = sender as CombatUnit;
            if (unit.Equals(CombatUnit))
            {
                alphaHighlightTween.Tween(highlightCanvasGroup.alpha, 0f, 0.1f, AnimationCurve.EaseInOut(0, 0, 1, 1));
            }
        }

        private void OnAlphaHighlightChange(float currentValue)
        {
            highlightCanvasGroup.alpha = currentValue;
        }

        private void OnAlphaChange(float currentValue)
        {
            cg.alpha = currentValue;
        }

        private void OnPositionChange(Vector2 currentValue)
        {
            transform.GetComponent<RectTransform>().anchoredPosition = currentValue;
        }

        public void FadeOut(float time = 0.2f)
        {
            alphaTween.Tween(cg.alpha, 0f, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
        public void FadeIn(float time = 0.5f)
        {
            alphaTween.Tween(cg.alpha, 1f, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
        public void SlideTop(float time = 0.2f)
        {
            // This moves the entry 35 units up from where it is now; for example, (0, 0) goes to
            // (0, 35).
            tween.Tween(rect.anchoredPosition, new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + 35), time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
        public void SlideLeft(float time = 0.2f)
        {
            if (originPos.Equals(new Vector2(500, 500)))
            {
                originPos = rect.anchoredPosition;
            }
            // The entry moves 70 units left; for example, (0, 0) goes to (-70, 0).
            tween.Tween(rect.anchoredPosition, new Vector2(rect.anchoredPosition.x - 70, rect.anchoredPosition.y), time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
        public void SlideBot(float time = 0.2f)
        {
            Vector2 offset = new Vector2(0, -35);
            Vector2 fromPoint = rect.anchoredPosition;
            Vector2 toPoint = rect.anchoredPosition + offset;

            // The start and end arguments are from current-35 to current, so the entry rises into
            // place from below. At (0, 0), the tween runs from (0, -35) to (0, 0).
            tween.Tween(toPoint, fromPoint, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }
        public void Slide(Vector2 target, float time = 0.1f)
        {
            tween.Tween(rect.anchoredPosition, target, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
        }

        public void Init(CombatUnit unit)
        {
            SetImage(unit.Avatar);
            PlayerNumber = unit.PlayerNumber;
            // Alpha is set directly, not through the tween, so the entry stays invisible until
            // something like PlacePortrait fades it in.
            cg.alpha = 0; //Hide
            // The normal tint is reset first, so a reused entry loses any earlier tint before the
            // label checks apply a new one.
            SetNormalColor();
            // Labels are lowercased. "illusion" can appear anywhere in the label, but "the enemy"
            // and "the living rage" must match exactly. Those two also flip the entry
            // horizontally.
            if (unit.Label.ToLower().Contains("illusion"))
            {
                SetIllusoryColor();
            }
            if (unit.Label.ToLower().Equals("the enemy"))
            {
                SetDarkenColor();
                TransformHelper.FlipHorizontal(transform);
            }
            if (unit.Label.ToLower().Equals("the living rage"))
            {
                SetRagingColor();
                TransformHelper.FlipHorizontal(transform);
            }
            CombatUnit = unit;
            CombatUnit.UnitHighlighted += OnUnitHighlighted;
            CombatUnit.UnitDehighlighted += OnUnitDehighlighted;
        }

        public void SetImage(Sprite sprite)
        {
            portrait.sprite = sprite;
            // Setting overrideSprite as well makes the Image show this sprite even if another
            // override was set before.
            portrait.overrideSprite = sprite;
        }

        public void ResetPosition()
        {
            rect.anchoredPosition = originPos;
        }

        public void HidePortrait()
        {
            // The portrait drops 20 units over 0.1s while fading out over 0.2s.
            Slide(new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y - 20), 0.1f);
            FadeOut(0.2f);
        }

        public void PlacePortrait()
        {
            // The portrait rises from 35 units below its current position over 0.2s, and fades in
            // over the longer 0.5s.
            SlideBot(0.2f);
            FadeIn(0.5f);
        }

        public virtual void SetIllusoryColor()
        {
            //Establecer color purple-pink
            var illusoryColor = new Color(1, 0.7490196f, 0.98039216f);
            // Each tint mode sets GreyscaleBlend to 1 and luminosity to -0.01 with its own tint
            // colour. SetNormalColor sets the blend to 0 and the tint to white.
            material.SetFloat("_GreyscaleLuminosity", -0.01f);
            material.SetColor("_GreyscaleTintColor", illusoryColor);
            material.SetFloat("_GreyscaleBlend", 1);
        }

        public virtual void SetNormalColor()
        {
            material.SetFloat("_GreyscaleLuminosity", 0);
            material.SetColor("_GreyscaleTintColor", Color.white);
            material.SetFloat("_GreyscaleBlend", 0);
        }

        public virtual void SetDarkenColor()
        {
            //Establecer color EvilEnemy
            var illusoryColor = new Color(0.38039216f, 0.38039216f, 0.38039216f);
            material.SetFloat("_GreyscaleLuminosity", -0.01f);
            material.SetColor("_GreyscaleTintColor", illusoryColor);
            material.SetFloat("_GreyscaleBlend", 1);
        }

        public virtual void SetRagingColor()
        {
            material.SetFloat("_GreyscaleLuminosity", -0.01f);
            material.SetColor("_GreyscaleTintColor", Color.red);
            material.SetFloat("_GreyscaleBlend", 1);
        }

        private void Update()
        {
            // Each tween advances only while it reports tweening.
            if (tween.tweening) tween.Loop();
            if (alphaTween.tweening) alphaTween.Loop();
            if (alphaHighlightTween.tweening) alphaHighlightTween.Loop();
        }
    }
}
