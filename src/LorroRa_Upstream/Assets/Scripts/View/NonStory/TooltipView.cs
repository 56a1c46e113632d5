/*
 * Fills a tooltip panel from item data, colours each property row by keyword groups, places the
 * panel next to a world sprite or a UI element while pushing it back onto the screen, and fades it
 * in and out. Init writes the frame, title, description, property rows and requirement rows, and
 * the priced overload runs it before showing a price row. Awake caches the CanvasGroup and
 * RectTransform and starts the panel transparent. Start caches the canvas rectangle that both
 * SetTooltipPosition overloads test against. Update advances the alpha tween that Show, Hide,
 * FadeIn and FadeOut start.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// Handles the representation of the TooltipView.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class TooltipView : MonoBehaviour
    {
        /// <summary>
        /// Returns true as soon as any keyword is a substring of text; the match is ordinal and
        /// case-sensitive, so "Niveau requis" matches but "niveau" does not.
        /// </summary>
        public bool ContainsImportantProperty(string text)
        {
            foreach (var property in importantProperties)
            {
                if (text.Contains(property))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ContainsSubImportantProperty(string text)
        {
            foreach (var property in subImportantProperties)
            {
                if (text.Contains(property))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ContainsLegendaryProperty(string text)
        {
            foreach (var property in legendaryProperties)
            {
                if (text.Contains(property))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ContainsUniqueProperty(string text)
        {
            foreach (var property in uniqueProperties)
            {
                if (text.Contains(property))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any text holding a "*" or "†" marker matches, wherever the marker sits in the string.
        /// </summary>
        public bool ContainsEpicProperty(string text)
        {
            foreach (var property in epicProperties)
            {
                if (text.Contains(property))
                {
                    return true;
                }
            }
            return false;
        }

        public Image background;
        public Image icon;
        public Image frame;

        public Text title;
        public Text desc;
        public Text[] properties;
        public Text[] propertyValues;
        public Image propertiesSeparator;
        public Text[] requirements;
        public Image shardsSeparator;
        public Image shardsIcon;
        public Text shardsLabel;
        public Text shardsValue;

        [SerializeField] private CurrencyList currencyList;

        /// <summary>
        /// Advanced only by Loop in Update; each step writes canvasGroup.alpha through
        /// ChangeAlphaTween.
        /// </summary>
        FloatTween alphaTween = new FloatTween();
        /// <summary>
        /// Init picks one of these per property row; red is applied last and overrides the keyword
        /// colour.
        /// </summary>
        Color green = new Color32(104, 181, 99, 255);
        Color white = new Color32(202, 197, 196, 255);
        Color blue = new Color32(65, 162, 244, 255);
        Color purple = new Color32(201, 116, 232, 255);
        Color red = new Color32(236, 78, 46, 255);
        Color gold = new Color32(232, 168, 116, 255);
        Color yellow = new Color32(232, 230, 116, 255);

        /// <summary>
        /// A label can match several groups; the order of checks in Init decides which colour wins.
        /// </summary>
        string[] importantProperties = new string[] { "PA", "Points d'action", "Combat", "Niveau", "Endurance", "Tous les attributs", "Effet", "Défense" };
        string[] subImportantProperties = new string[] { "Nombre d'utilisations", "Durée", "Chance de bloquer", "Chance de coup critique" };
        string[] legendaryProperties = new string[] { "Charisme", "Piété", "Discrétion", "Magie", "Repérage", "TOUTES les capacités", "Nahual" };
        string[] uniqueProperties = new string[] { "Immunisé" };
        string[] epicProperties = new string[] { "*", "†" };

        private CanvasGroup canvasGroup;
        [HideInInspector]
        public RectTransform rectTransform;

        // Size of the screen, determines the tooltip swap
        protected Rect screenRect;
        /// <summary>
        /// In canvas units; it is divided by the canvas scale factor before use, like every size in
        /// the positioning code.
        /// </summary>
        protected float offset = 15f;

        /// <summary>
        /// Only as many rows are filled as there are Text slots; extra data entries are dropped.
        /// propertyValues is read with the same index as properties, so it needs at least as many
        /// entries.
        /// </summary>
        public void Init(Sprite sprite, FrameType frameType, string title, string desc, string[] properties, string[] propertyValues, string[] requirements, bool hideBackground = false)
        {
            if (hideBackground)
            {

                // Only the alpha changes, so the background keeps its colour and layout but
                // becomes invisible.
                background.color = new Color(background.color.r, background.color.g, background.color.b, 0f);
                frame.gameObject.SetActive(false);

            }
            else
            {
                background.color = new Color(background.color.r, background.color.g, background.color.b, 1f);
                frame.gameObject.SetActive(true);
                // The frame sprite is looked up by the enum's integer value, so the frames array
                // must follow FrameType's order.
                frame.overrideSprite = FrameHelper.Instance.frames[(int)frameType];
            }

            icon.overrideSprite = sprite;
            this.title.text = title;
            this.title.color = FrameHelper.Instance.Colors[frameType];

            this.desc.text = desc;

            //properties
            for (int i = 0; i < this.properties.Length; i++)
            {
                // Slots past the supplied data are hidden rather than cleared.
                if (i < properties.Length)
                {
                    this.properties[i].gameObject.SetActive(true);
                    this.propertyValues[i].gameObject.SetActive(true);

                    this.properties[i].text = properties[i];
                    this.propertyValues[i].text = propertyValues[i];
                    Color color = white;
                    // Legendary labels turn purple only when the lower-cased title holds one of
                    // the listed words, e.g. "Iron Crown" becomes "iron crown" and matches;
                    // otherwise the same checks as the other branch run, and a label matching only
                    // the legendary group stays white.
                    if(ContainsLegendaryProperty(properties[i]))
                    {
                        if (title.ToLower().Contains("equilibrium") || title.ToLower().Contains("knife") || title.ToLower().Contains("sword")
                            || title.ToLower().Contains("helm") || title.ToLower().Contains("ring") || title.ToLower().Contains("sceptre")
                            || title.ToLower().Contains("circlet") || title.ToLower().Contains("spear") || title.ToLower().Contains("tunic")
                            || title.ToLower().Contains("staff") || title.ToLower().Contains("jade_beads") || title.ToLower().Contains("iron crown"))
                        {
                            color = purple;
                        }
                        else if (ContainsImportantProperty(properties[i]))
                        {
                            color = green;
                        }
                        else if (ContainsSubImportantProperty(properties[i]))
                        {
                            color = blue;
                        }
                        else if (ContainsUniqueProperty(properties[i]))
                        {
                            color = gold;
                        }
                        else if (ContainsEpicProperty(properties[i]))
                        {
                            color = yellow;
                        }
                    }
                    else if (ContainsImportantProperty(properties[i]))
                    {
                        color = green;
                    }
                    else if (ContainsSubImportantProperty(properties[i]))
                    {
                        color = blue;
                    }
                    else if (ContainsUniqueProperty(properties[i]))
                    {
                        color = gold;
                    }
                    else if (ContainsEpicProperty(properties[i]))
                    {
                        color = yellow;
                    }

                    int value;
                    // On a failed parse value stays 0, so "-3" turns the row red but "-10%" does
                    // not; only the lowercase word "reduced" in the label forces red otherwise.
                    int.TryParse(propertyValues[i], out value);

                    if(value < 0 || properties[i].Contains("reduced"))
                    {
                        color = red;
                    }

                    this.properties[i].color = color;
                    this.propertyValues[i].color = color;

                }
                else
                {
                    this.properties[i].gameObject.SetActive(false);
                    this.propertyValues[i].gameObject.SetActive(false);
                }
            }

            // The separator follows the length of propertyValues, not properties.
            if (propertyValues.Length > 0)
            {
                propertiesSeparator.gameObject.SetActive(true);
            }
            else
            {
                propertiesSeparator.gameObject.SetActive(false);
            }

            //requirements
            for (int i = 0; i < this.requirements.Length; i++)
            {
                if (i < requirements.Length)
                {
                    this.requirements[i].gameObject.SetActive(true);

                    this.requirements[i].text = requirements[i];

                    // For a Vade Mecum, every visible requirement row is replaced by a city list.
                    // With both DLCs the list reads "Dunpala, Dweomer, Chambara, Aku, Ringhorn,
                    // Yarimura" plus "ou Yellowport", since each DLC prepends its cities in turn.
                    if(title.Contains("Vade Mecum") == true)
                    {
                        string value = "Doit se trouver dans l'une des villes suivantes : <b>";
                        string appendix = "Aku, Ringhorn, Yarimura</b> ou <b>Yellowport</b>";
                        if (MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC())
                        {
                            appendix = "Chambara, " + appendix;
                        }
                        if (MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC())
                        {
                            appendix = "Dunpala, Dweomer, " + appendix;
                        }
                        this.requirements[i].text = value + appendix;
                    }
                }
                else
                {
                    this.requirements[i].gameObject.SetActive(false);
                }
            }

            //prices
            shardsSeparator.gameObject.SetActive(false);
            // The price row starts hidden here; only the priced overload turns it back on.
            // shardsValue and shardsIcon are not toggled.
            shardsLabel.gameObject.SetActive(false);

        }

        public void Init(Sprite sprite, FrameType frameType, string title, string desc, string[] properties, string[] propertyValues, string[] requirements,  string priceLabel, string priceValue, CurrencyType currency)
        {
            Init(sprite, frameType, title, desc, properties, propertyValues, requirements, false);
            // An empty label leaves the price row hidden; the icon comes from the currency list
            // entry for the given type.
            if (priceLabel != "")
            {
                shardsSeparator.gameObject.SetActive(true);
                shardsLabel.gameObject.SetActive(true);

                shardsLabel.text = priceLabel;
                shardsValue.text = priceValue;

                this.shardsIcon.overrideSprite = currencyList.FindCurrencyByType(currency).icon;
            }
        }


        /// <summary>
        /// Needs a SpriteRenderer on the target, since its bounds size sets the gap. The panel
        /// first goes half a sprite height plus half its own height plus the offset below the
        /// target, shifted left by a quarter of the sprite width (tX is negative).
        /// </summary>
        public virtual void SetTooltipPosition(Transform transform)
        {
            float scaleFactor = CanvasPositionHelper.Instance.GetCanvasScaleFactor();

            //set tooltip position
            Vector3 newPosition = CanvasPositionHelper.Instance.WorldToCanvasPosition(transform.position, CombatController.Instance.worldCamera);
            rectTransform.localPosition = newPosition;
            //get renderer bounds
            Vector2 spriteSize = (Vector2)CanvasPositionHelper.Instance.WorldToCanvasPosition(transform.GetComponent<SpriteRenderer>().bounds.size, CombatController.Instance.worldCamera);
            float tY = -1 * spriteSize.y;
            float tX = -1 * spriteSize.x;
            //Height of the tooltip
            float tHeight = rectTransform.rect.height / scaleFactor;

            //Depending on its position on the screen, could be updated.
            newPosition.y -= tY / 2 + tHeight / 2 + offset / scaleFactor;
            newPosition.x += tX / 4;
            rectTransform.localPosition = newPosition;

            //Prevents the tooltip to flee the screen
            Vector3[] v = new Vector3[4];
            // Corners come back as bottom-left, top-left, top-right, bottom-right, so v[3] is the
            // bottom-right corner.
            GetComponent<RectTransform>().GetWorldCorners(v);

            for (int i = 0; i < v.Length; i++)
            {
                v[i] = CanvasPositionHelper.Instance.WorldToCanvasPosition(v[i], null);
            }

            // Each axis is tested alone by pairing it with 0, which relies on 0 lying inside
            // screenRect on the other axis. Before Start, screenRect is an empty rect, so both
            // flips always apply.
            if (screenRect.Contains(new Vector2(v[3].x, 0)) == false)
            {
                // Subtracting the negative tX adds the sprite width, then the panel width is taken
                // away, so the net shift is the panel width minus the sprite width.
                newPosition.x -= tX;
                newPosition.x -= (rectTransform.rect.width / scaleFactor);
            }
            if (screenRect.Contains(new Vector2(0, v[3].y)) == false)
            {
                newPosition.y += tY;
                newPosition.y += (rectTransform.rect.height / scaleFactor);
            }

            rectTransform.localPosition = newPosition;
        }

        /// <summary>
        /// Works in world space: the panel is placed at the target's position moved right by half
        /// its width and down by half its height, both divided by the scale factor.
        /// </summary>
        public virtual void SetTooltipPosition(RectTransform targetRectTransform)
        {
            float scaleFactor = CanvasPositionHelper.Instance.GetCanvasScaleFactor();

            //set tooltip position
            Vector3 newPosition = targetRectTransform.position;

            //get target size
            float tYear = targetRectTransform.rect.height / scaleFactor;
            float tXidth = targetRectTransform.rect.width / scaleFactor;

            newPosition.y -= tYear / 2f;
            newPosition.x += tXidth / 2f;
            rectTransform.position = newPosition;

            //Prevents the tooltip to flee the screen
            Vector3[] v = new Vector3[4];
            GetComponent<RectTransform>().GetWorldCorners(v);

            for (int i = 0; i < v.Length; i++)
            {
                v[i] = CanvasPositionHelper.Instance.WorldToCanvasPosition(v[i], null);
            }

            if (screenRect.Contains(new Vector2(v[3].x, 0)) == false)
            {
                newPosition.x -= tXidth;
                newPosition.x -= (rectTransform.rect.width / scaleFactor);
            }

            // After a vertical flip the corners are measured again; if the top-right corner is
            // then off screen, the panel moves down by half its height as a compromise.
            if (screenRect.Contains(new Vector2(0, v[3].y)) == false)
            {
                newPosition.y += tYear;
                newPosition.y += (rectTransform.rect.height / scaleFactor);

                rectTransform.position = newPosition;
                GetComponent<RectTransform>().GetWorldCorners(v);
                for (int i = 0; i < v.Length; i++)
                {
                    v[i] = CanvasPositionHelper.Instance.WorldToCanvasPosition(v[i], null);
                }

                if (screenRect.Contains(new Vector2(0, v[2].y)) == false)
                {
                    newPosition.y -= (rectTransform.rect.height / 2) / scaleFactor;
                }
            }

            rectTransform.position = newPosition;
        }


        /// <summary>
        /// The panel starts transparent and ignores raycasts; nothing in this class turns
        /// blocksRaycasts or interactable back on, so even a visible tooltip lets clicks through.
        /// </summary>
        protected virtual void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            rectTransform = GetComponent<RectTransform>();
            //tween for fading
            alphaTween.OnChange += ChangeAlphaTween;
            canvasGroup.alpha = 0f;

            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }

        protected virtual void Start()
        {
            // Taken from the UI canvas in canvas local units, matching the converted corners in
            // SetTooltipPosition.
            screenRect = CanvasPositionHelper.Instance.UICanvas.GetComponent<RectTransform>().rect;
        }

        protected virtual void Update()
        {
            // Fades advance only while this component is enabled and its object is active.
            alphaTween.Loop();
        }

        void OnEnable()
        {
            // Moving to the last sibling draws the panel above the other children of its parent.
            transform.SetAsLastSibling();
        }

        private void ChangeAlphaTween(float currentValue)
        {
            canvasGroup.alpha = currentValue;
        }

        public void Show()
        {
            // The coroutine waits one fixed update and moves the panel to the top again, so
            // siblings added in between still draw beneath it. The fade starts from the current
            // alpha, so showing during a fade-out resumes from a partly visible state.
            StartCoroutine(ShowDelayed());
            FadeIn(0.3f);
        }

        IEnumerator ShowDelayed()
        {
            yield return new WaitForFixedUpdate();
            transform.SetAsLastSibling();
        }

        public void Hide()
        {
            FadeOut(0.1f);
        }

        public void ForceHide()
        {
            // Stopping the tween first keeps the next Loop from writing over the zero alpha.
            if (alphaTween.tweening)
            {
                alphaTween.Stop();
            }
            canvasGroup.alpha = 0f;
        }

        public void FadeIn(float fadeTime = 0.4f)
        {
            // Eases from whatever alpha the panel has now to 1, so repeated calls do not restart
            // from transparent.
            alphaTween.Tween(canvasGroup.alpha, 1f, fadeTime, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        }

        public void FadeOut(float fadeTime = 0.4f)
        {
            alphaTween.Tween(canvasGroup.alpha, 0f, fadeTime, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        }

        public bool IsVisible()
        {
            // Still true during a fade-out, until the alpha actually reaches 0.
            return canvasGroup.alpha > 0f;
        }
    }
}
