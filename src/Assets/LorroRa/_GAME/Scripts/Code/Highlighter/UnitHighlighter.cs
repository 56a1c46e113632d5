/*
 * Drives a unit sprite's look and motion through its material and transform. Awake caches the
 * SpriteRenderer and its Renderer.material, resets highlight and tint, and starts idle breathing
 * with random parameters for this object. After a second it aligns the breathing center with the
 * unit's head. The highlight, tint and breathing methods only set shader properties on that cached
 * material. The coroutines (Jerk, Tremor, Translate, Glow, FadeOut, FadeIn, Pulse) animate
 * position, scale or color frame by frame, and callers start them. The class also keeps a
 * reference to one opportunity-attack effect obtained from VFXManager.
 */
using UnityEngine;
using System.Collections;

namespace LorroRa
{
    public class UnitHighlighter : MonoBehaviour
    {
        /// <summary>
        /// Holds the last opportunity-attack effect. A destroyAfterTime of 0.001 marks it as
        /// released, which lets AddOpportunityVFX play a new one.
        /// </summary>
        private VFXParticlesView vfxOpporunityAttack;
        
        private SpriteRenderer spriteRenderer;
        private Material material;
        
        protected virtual void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            // Requires a SpriteRenderer on the same object. Every setter called below writes to
            // this material, so it must be cached first.
            material = spriteRenderer.material;
 
            Dehighlight();
            SetNormalColor();
            
            SetIdleAnimation(isActive: true);
            
            // Runs as a coroutine because it waits one second before reading the parent unit and
            // the sprite.
            StartCoroutine(UpdateBreathCenter());
        }

        // Change the whole sprite sheet of the current figure
        // with the one that's being sent in
        public void SetSprite(Sprite sprite) 
        {
            if (spriteRenderer == null) 
                return;

            spriteRenderer.sprite = sprite;
        }

        public virtual void Highlight()
        {
            // Contrast 1.16 and brightness 0.1; Dehighlight restores 1 and 0.
            material.SetFloat("_Contrast", 1.16f);
            material.SetFloat("_Brightness", 0.1f);
        }

        public virtual void Dehighlight()
        {
            material.SetFloat("_Contrast", 1f);
            material.SetFloat("_Brightness", 0f);
        }

        public virtual void SetIllusoryColor()
        {
            var newColor = new Color(1f, 0.7490196f, 0.98039216f); // #FFBFFA
            
            // The illusory, darken and raging tints all use a full greyscale blend with a slight
            // negative luminosity and differ only in tint color; SetNormalColor turns the blend
            // off again.
            material.SetFloat("_GreyscaleLuminosity", -0.01f);
            material.SetColor("_GreyscaleTintColor", newColor);
            material.SetFloat("_GreyscaleBlend", 1f);
        }
        
        public virtual void SetNormalColor()
        {
            material.SetFloat("_GreyscaleLuminosity", 0f);
            material.SetColor("_GreyscaleTintColor", Color.white);
            material.SetFloat("_GreyscaleBlend", 0f);
        }

        public virtual void SetDarkenColor()
        {
            var newColor = new Color(0.38039216f, 0.38039216f, 0.38039216f);
            
            material.SetFloat("_GreyscaleLuminosity", -0.01f);
            material.SetColor("_GreyscaleTintColor", newColor);
            material.SetFloat("_GreyscaleBlend", 1f);
        }

        public virtual void SetRagingColor()
        {
            material.SetFloat("_GreyscaleLuminosity", -0.01f);
            material.SetColor("_GreyscaleTintColor", Color.red);
            material.SetFloat("_GreyscaleBlend", 1f);
        }
        
        /// <summary>
        /// Maps the unit's head height into the sprite's UV range so the breathing effect is
        /// centered on the head. Hero units, and objects without a CombatUnit parent, keep the
        /// shader values set earlier.
        /// </summary>
        public virtual IEnumerator UpdateBreathCenter()
        {
            yield return new WaitForSeconds(1.0f);
            
            var model = GetComponentInParent<CombatUnit>();
            if (model == null || model is HeroUnit)
                yield break;
            
            Vector3 worldFinalSize = model.HeadPosition;
            
            Sprite s = spriteRenderer.sprite;
            Bounds b = s.bounds; // size baked when pivot/PPU/crop set
            
            Vector2[] uv = s.uv; // 4 UV corners, order may be BL, TR, TL, BR
            float vMin = float.MaxValue, 
                  vMax = float.MinValue;
            // Only the vertical UV extent is needed, and scanning every corner makes the result
            // independent of corner order.
            foreach (var t in uv)
            {
                if (t.y < vMin) vMin = t.y;
                if (t.y > vMax) vMax = t.y;
            }
            
            // vSpan is the crop window's height in texture space. Example: bounds from y -1 to 3
            // with the head at y 2 give yNorm 0.75; UVs from 0.5 to 0.9 then give center 0.5 +
            // 0.75 * 0.4 = 0.8 and a range scale of 0.4.
            float vSpan = vMax - vMin;
   
            // map Y from world -> [0..1] across the visible part
            float heightWorld = b.size.y;                 // visible sprite height (after crop/PPU)
            float bottomY     = b.min.y;                  // world Y at sprite's bottom (after PPU/pivot/crop)
            float yNorm       = (worldFinalSize.y - bottomY) / heightWorld;  // 0 bottom .. 1 top
   
            // map to current crop window (UVs may not span 0..1)
            float breathCenterY = vMin + yNorm * vSpan;
            float breathRangeScale = vSpan;
            
            material.SetFloat("_BreathCenterY", breathCenterY); 
            material.SetFloat("_BreathRangeScale", breathRangeScale); 
        }

        public virtual void SetIdleAnimation(bool isActive)
        {
            // Zeroing first means passing false leaves breathing fully off.
            material.SetFloat("_BreathingSpeed", 0f);
            material.SetFloat("_BreathingStrength", 0f);
            material.SetFloat("_BreathingTimeOffset", 0f);
            
            if (isActive)
            {
                // Seeding from the instance ID gives the same speed, strength and offset each time
                // this object is set up, while other units get different values. The generator is
                // then reseeded from the tick count so later random calls elsewhere do not follow
                // this seed.
                Random.InitState(this.gameObject.GetInstanceID());
                
                var speed = Random.Range(0.55f, 0.65f);
                var strength = Random.Range(0.35f, 0.45f);
                var timeOffset = Random.Range(0f, 2f);
                
                Random.InitState(System.Environment.TickCount);
                
                material.SetFloat("_BreathingSpeed", speed);
                material.SetFloat("_BreathingStrength", strength);
                material.SetFloat("_BreathingTimeOffset", timeOffset);
            }
        }

        /// <summary>
        /// Reads the renderer on every call, so it reflects sorting-order changes made elsewhere;
        /// for example, order 5 with offset 2 gives 7.
        /// </summary>
        public virtual int GetSortingOrder(int offset = 0)
        {
            return GetComponent<SpriteRenderer>().sortingOrder + offset;
        }
        
        public virtual float GetAlpha()
        {
            return GetComponent<SpriteRenderer>().color.a;
        }

        /// <summary>
        /// Lunges toward the other unit's highlighter and back. Each frame lerps toward a point 0.4
        /// units further along the direction, using a factor equal to the remaining time (0.25 down
        /// to 0 by default), so the motion eases out in each half.
        /// </summary>
        public IEnumerator Jerk(Unit other, float movementTime = 0.25f)
        {
            var originPos = transform.position;
            var translation = other.GetComponentInChildren<UnitHighlighter>().transform.position - originPos;
            var direction = translation / translation.magnitude;
            
            var startTime = Time.time;
            while (startTime + movementTime >= Time.time)
            {
                var fracJourney = startTime + movementTime - Time.time;
                transform.position = Vector3.Lerp(transform.position, transform.position + direction / 2.5f, fracJourney);
                yield return 0;
            }
            
            startTime = Time.time;
            while (startTime + movementTime >= Time.time)
            {
                var fracJourney = startTime + movementTime - Time.time;
                transform.position = Vector3.Lerp(transform.position, transform.position - direction / 2.5f, fracJourney);
                yield return 0;
            }
            
            // The two loops do not cancel exactly, so the saved start position is restored at the
            // end.
            transform.position = originPos;
        }
        
        /// <summary>
        /// After waitTime, pushes the sprite away from endPos (the direction runs from endPos to
        /// the parent unit) and back, moving in steps of 1/appliedForce, which is 0.25 with the
        /// default force of 4.
        /// </summary>
        public IEnumerator Tremor(Vector3 endPos, float movementTime = 0.15f, float appliedForce = 4f, float waitTime = 0.1f)
        {
            yield return new WaitForSeconds(waitTime);
            
            var translation = this.GetComponentInParent<CombatUnit>().transform.position - endPos;
            var direction = translation / translation.magnitude;

            var startTime = Time.time;
            while (startTime + movementTime >= Time.time)
            {
                var fracJourney = startTime + movementTime - Time.time;
                transform.position = Vector3.Lerp(transform.position, transform.position + direction / appliedForce, fracJourney);
                yield return 0;
            }

            startTime = Time.time;
            while (startTime + movementTime >= Time.time)
            {
                var fracJourney = startTime + movementTime - Time.time;
                transform.position = Vector3.Lerp(transform.position, transform.position - direction / appliedForce, fracJourney);
                yield return 0;
            }

            // Resets to the parent's origin rather than to a saved position, so the sprite is
            // expected to sit at local zero.
            transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        
        /// <summary>
        /// movementTime acts as a speed: progress is elapsed * movementTime / distance, so with
        /// distance 2 and movementTime 4 the loop ends after 0.5 seconds. The last line snaps to
        /// the other unit's own transform, not to its highlighter.
        /// </summary>
        public IEnumerator Translate(Unit other, float movementTime)
        {
            var originPos = transform.position;
            var endPos = other.GetComponentInChildren<UnitHighlighter>().transform.position;

            var startTime = Time.time;
            var journeyLength = Vector3.Distance(originPos, endPos);

            while (true)
            {
                float timeSinceStarted = Time.time - startTime;
                float percentageComplete = timeSinceStarted * movementTime / journeyLength;

                if (percentageComplete >= 1f - Mathf.Epsilon)
                    break;

                transform.position = Vector3.Lerp(transform.position, endPos, percentageComplete);

                yield return 0;
            }
            
            transform.position = other.transform.position;
        }

        /// <summary>
        /// The lerp factor is the remaining seconds, so the color starts at full strength only when
        /// cooloutTime is at least 1; with 0.5 it starts halfway between white and the color, then
        /// eases to white.
        /// </summary>
        public virtual IEnumerator Glow(Color color, float cooloutTime)
        {
            var _renderer = GetComponent<SpriteRenderer>();
            var startTime = Time.time;

            while (startTime + cooloutTime >= Time.time)
            {
                var fracJourney = startTime + cooloutTime - Time.time;
                _renderer.color = Color.Lerp(Color.white, color, fracJourney);
                yield return 0;
            }
            
            _renderer.color = Color.white;
        }
        
        /// <summary>
        /// cooloutTime is an alpha step per frame, not a duration: from alpha 1 with a step of 0.1
        /// the fade takes about ten frames, and the last step can leave alpha at or below zero.
        /// </summary>
        public virtual IEnumerator FadeOut(float cooloutTime)
        {
            var _renderer = GetComponent<SpriteRenderer>();
            
            var alpha = _renderer.color.a;
            
            while (_renderer.color.a > 0f)
            {
                alpha -= cooloutTime;
                _renderer.color = new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, alpha);
                yield return 0;
            }
        }
        
        /// <summary>
        /// Mirrors FadeOut, adding cooloutTime per frame until alpha reaches 1 or more.
        /// </summary>
        public virtual IEnumerator FadeIn(float cooloutTime)
        {
            var _renderer = GetComponent<SpriteRenderer>();
            
            var alpha = _renderer.color.a;
            
            while (_renderer.color.a < 1)
            {
                alpha += cooloutTime;
                _renderer.color = new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, alpha);
                yield return 0;
            }
        }
        
        /// <summary>
        /// It makes a pulsate effect when a unit is attacked.
        /// </summary>
        /// <param name="breakTime">The time of the loop of the pulse. Ex: 0.45f.</param>
        /// <param name="delay">The time of the pulse amplification before it shrinks back. Ex: 0.15f.</param>
        /// <param name="scaleFactor">The scale factor amplification of the pulse. Ex: 1.08f.</param>
        /// <returns></returns>
        public IEnumerator Pulse(float breakTime, float delay, float scaleFactor)
        {
            // The outer loop never exits, so the caller has to stop the coroutine. Because the
            // lerp factor is the remaining time, a delay of 0.15 makes the first phase jump to
            // within 15% of the enlarged scale and settle there, and the second phase jump near
            // the base scale and settle back on it.
            var baseScale = transform.localScale;
            
            while (true)
            {
                var time1 = Time.time;
                while (time1 + delay > Time.time)
                {
                    transform.localScale = Vector3.Lerp(baseScale * scaleFactor, baseScale, time1 + delay - Time.time);
                    yield return 0;
                }
           
                var time2 = Time.time;
                while (time2 + delay > Time.time)
                {
                    transform.localScale = Vector3.Lerp(baseScale, baseScale * scaleFactor, time2 + delay - Time.time);
                    yield return 0;
                }
                
                yield return new WaitForSeconds(breakTime);
            }
        }

        public virtual void SetColor(Color color)
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
                spriteRenderer.color = color;
        }
        
        /// <summary>
        /// Instead of destroying the effect, shortens its lifetime to 0.001, which
        /// AddOpportunityVFX treats as released.
        /// </summary>
        public void RemoveOpportunityVFX()
        {
            if (vfxOpporunityAttack != null)
                vfxOpporunityAttack.destroyAfterTime = 0.001f;
        }

        public void AddOpportunityVFX(CombatUnit unit)
        {
            // Plays a new effect only when none is held or the held one is released, so repeated
            // calls do not start more than one here.
            if (this.vfxOpporunityAttack == null || vfxOpporunityAttack.destroyAfterTime == 0.001f)
            {
                VFXManager.Instance.Play("OpportunityAttack", unit);
                // Relies on VFXManager.VFX holding the effect just started by Play; if that is not
                // a VFXParticlesView, the field becomes null.
                vfxOpporunityAttack = VFXManager.Instance.VFX as VFXParticlesView;
            }
        }
        
        public void AddFleeVFX(CombatUnit unit)
        {
            VFXManager.Instance.Play("Flee", unit);
        }
    }
}
