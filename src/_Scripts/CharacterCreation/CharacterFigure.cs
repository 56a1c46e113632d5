/*
 * Draws a character from several child sprite renderers and applies shader effects to all of them
 * at once. Awake gathers the plate and the renderers, then resets highlight, tint, visuals and
 * breathing. Every effect method loops over that cached renderer array, so the array must be
 * filled before any of them runs. Prop slots switch by index through CharacterVisual, and fades
 * and glows run one coroutine per renderer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LorroRa.Story;

namespace LorroRa {
    public class CharacterFigure : UnitHighlighter {

        /// <summary>
        /// These are the tint colors used by SetIllusoryColor and SetDarkenColor.
        /// </summary>
        Color purple = new Color(255f/255f, 191/255f, 250/255f);
        Color grey = new Color(61/255f, 61/255f, 61/255f);

        /*
         * Class properties
         */
        [Header("Portraits")]
        public Sprite[] portraitsList;

        [Header("Props")]
        public CharacterVisual head;
        public CharacterVisual item;
        public CharacterVisual clothing;
        public CharacterVisual prop;

        CharacterFigurePlateView plate;
        SpriteRenderer[] renderers;

        /*
         * Class methods
         */
        protected override void Awake() {
            // Needs a child carrying CharacterFigurePlateView; otherwise SetFigure has no plate to
            // toggle.
            plate = GetComponentInChildren<CharacterFigurePlateView>();
            renderers = GetComponentsInChildren<SpriteRenderer>();
            Dehighlight();
            SetNormalColor();
            SetDefaultVisuals();
            SetIdleAnimation(false);
        }
        
        /// <summary>
        /// Reads the prop1 value saved at character creation and uses it as an index into
        /// portraitsList, which must cover every prop1 option.
        /// </summary>
        public virtual Sprite GetPortrait() {
            int prop1 = (int)MonoSingleton<GamebookManager>.Instance.GetValue("prop1");
            return portraitsList[prop1];
        }

        /// <summary>
        /// Index 0 matches the first selector option at creation, which is None when that visual
        /// has hasNone set.
        /// </summary>
        public void SetDefaultVisuals() {
            int defaultIndex = 0;
            SetHeadActive(defaultIndex);
            SetItemActive(defaultIndex);
            SetClothingActive(defaultIndex);
            SetPropActive(defaultIndex);
        }

        /*
         * Determine the active visual for each visual
         */
        public void SetHeadActive(int index) {
            head.SetCharacterVisualActive(index);
        }

        public void SetItemActive(int index) {
            item.SetCharacterVisualActive(index);
        }

        public virtual void SetClothingActive(int index) {
            clothing.SetCharacterVisualActive(index);
        }

        public void SetPropActive(int index) {
            prop.SetCharacterVisualActive(index);
        }

        public void SetScale(Vector3 scale) {
            gameObject.transform.localScale = scale;
        }

        /// <summary>
        /// Passing true turns on breathing and shows the plate; passing false turns both off.
        /// </summary>
        public void SetFigure(bool IsFigure) {
            SetIdleAnimation(IsFigure);
            plate.gameObject.SetActive(IsFigure);
        }

        public override void SetColor(Color color) {
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].color = color;
            }
        }

        /// <summary>
        /// Only the first renderer's material alpha is read, and with no renderers the result is 0.
        /// </summary>
        public override float GetAlpha() {
            float alpha = 0f;
            if (renderers.Length > 0) {
                alpha += renderers[0].material.color.a;
            }

            return alpha;
        }

        /// <summary>
        /// Returns the first visible renderer's order plus offset, or the last renderer's order
        /// when none is visible. With orders 10, 11, 12, only the second visible and an offset of
        /// 2, the result is 13. An empty renderer array throws.
        /// </summary>
        public override int GetSortingOrder(int offset = 0) {
            for (int i = 0; i < renderers.Length; i++) {
                if (renderers[i].isVisible == true) {
                    return renderers[i].sortingOrder + offset;
                }
            }

            return renderers[renderers.Length - 1].sortingOrder + offset;
        }

        /*
         * Set character visual effects
         */
        public override void Highlight() {
            // Highlight sets contrast 1.16 and brightness 0.1 on each material; Dehighlight
            // restores 1 and 0.
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].material.SetFloat("_Contrast", 1.16f);
                renderers[i].material.SetFloat("_Brightness", 0.1f);
            }
        }

        public override void Dehighlight() {
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].material.SetFloat("_Contrast", 1f);
                renderers[i].material.SetFloat("_Brightness", 0f);
            }
        }
        
        /// <summary>
        /// All three breathing values are zeroed first, so passing false leaves every renderer
        /// without breathing.
        /// </summary>
        public override void SetIdleAnimation(bool isActive) {
            float speed = 0.6f;
            float strength = 0.4f;
            float offset = 0.4f;
            
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].material.SetFloat("_BreathingSpeed", 0f);
                renderers[i].material.SetFloat("_BreathingStrength", 0f);
                renderers[i].material.SetFloat("_BreathingTimeOffset", 0f);
                
                if (isActive) {
                    renderers[i].material.SetFloat("_BreathingSpeed", speed);
                    renderers[i].material.SetFloat("_BreathingStrength", strength);
                    renderers[i].material.SetFloat("_BreathingTimeOffset", offset);
                }
            }
        }
        
        /// <summary>
        /// The illusory, darken and raging tints share luminosity -0.01 and blend 1, and differ
        /// only in tint color. SetNormalColor sets blend 0 with a white tint.
        /// </summary>
        public override void SetIllusoryColor() {
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].material.SetFloat("_GreyscaleLuminosity", -0.01f);
                renderers[i].material.SetColor("_GreyscaleTintColor", purple);
                renderers[i].material.SetFloat("_GreyscaleBlend", 1f);
            }
        }
        
        public override void SetNormalColor() {
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].material.SetFloat("_GreyscaleLuminosity", 0f);
                renderers[i].material.SetColor("_GreyscaleTintColor", Color.white);
                renderers[i].material.SetFloat("_GreyscaleBlend", 0f);
            }
        }
        
        public override void SetDarkenColor() {
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].material.SetFloat("_GreyscaleLuminosity", -0.01f);
                renderers[i].material.SetColor("_GreyscaleTintColor", grey);
                renderers[i].material.SetFloat("_GreyscaleBlend", 1f);
            }
        }
        
        public override void SetRagingColor() {
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].material.SetFloat("_GreyscaleLuminosity", -0.01f);
                renderers[i].material.SetColor("_GreyscaleTintColor", Color.red);
                renderers[i].material.SetFloat("_GreyscaleBlend", 1f);
            }
        }

        /// <summary>
        /// Starts one fade per renderer and finishes after a single frame, without waiting for
        /// those fades to end.
        /// </summary>
        public override IEnumerator FadeOut(float cooloutTime) {
            for (int i = 0; i < renderers.Length; i++) {
                StartCoroutine(FadeOutRenderer(renderers[i], cooloutTime));
            }

            yield return null;
        }
        
        /// <summary>
        /// Alpha drops by cooloutTime every frame, not every second: from 1 with a step of 0.25 it
        /// takes four frames. The loop ends once the material alpha is no longer above 0, so
        /// cooloutTime must be positive.
        /// </summary>
        public IEnumerator FadeOutRenderer(SpriteRenderer renderer, float cooloutTime) {
            SpriteRenderer _renderer = renderer;
            float alpha = _renderer.material.color.a;
            while (_renderer.material.color.a > 0) {
                alpha -= cooloutTime;
                _renderer.material.color = new Color(_renderer.material.color.r,
                    _renderer.material.color.g, _renderer.material.color.b, alpha);
                yield return 0;
            }
        }

        public override IEnumerator FadeIn(float cooloutTime) {
            for (int i = 0; i < renderers.Length; i++) {
                StartCoroutine(FadeInRenderer(renderers[i], cooloutTime));
            }

            yield return null;
        }
        
        /// <summary>
        /// Alpha rises by cooloutTime every frame until the material alpha reaches 1, so
        /// cooloutTime must be positive.
        /// </summary>
        public IEnumerator FadeInRenderer(SpriteRenderer renderer, float cooloutTime) {
            SpriteRenderer _renderer = renderer;
            float alpha = _renderer.material.color.a;
            while (_renderer.material.color.a < 1) {
                alpha += cooloutTime;
                _renderer.material.color = new Color(_renderer.material.color.r,
                    _renderer.material.color.g, _renderer.material.color.b, alpha);
                yield return 0;
            }
        }

        /// <summary>
        /// Returns after one frame, while each renderer glows on its own coroutine.
        /// </summary>
        public override IEnumerator Glow(Color color, float cooloutTime) {
            for (int i = 0; i < renderers.Length; i++) {
                StartCoroutine(GlowRenderer(renderers[i], cooloutTime, color));
            }

            yield return null;
        }
        
        /// <summary>
        /// Blends from the glow color back to white, using the remaining time as the blend factor,
        /// which Color.Lerp clamps to 0..1. With cooloutTime 2, the full color holds for the first
        /// second and fades to white over the last.
        /// </summary>
        public IEnumerator GlowRenderer(SpriteRenderer renderer, float cooloutTime, Color color) {
            SpriteRenderer _renderer = renderer;
            float startTime = Time.time;
            while (startTime + cooloutTime >= Time.time) {
                _renderer.color = Color.Lerp(Color.white, color, (startTime+cooloutTime) - Time.time);
                yield return 0;
            }

            // Ends on plain white, since the last frame inside the loop can leave a slight tint.
            _renderer.color = Color.white;
        }
    }
}
