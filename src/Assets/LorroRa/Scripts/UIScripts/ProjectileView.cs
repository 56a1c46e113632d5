using UnityEngine;

namespace LorroRa
{
    public class ProjectileView : MonoBehaviour
    {
        /// <summary>
        /// This is speed along the driving axis (x, or y for vertical shots), not along the arc.
        /// </summary>
        [Tooltip("Horizontal speed, in units/sec")]
        public float speed = 10;
        [Tooltip("How high the arc should be, in units")]
        public float arcHeight = 1;

        Vector3 startPos;
        Vector3 nextPos;
        ProjectileParams config;
        bool hasArrived;

        public void SetProjectileConfig(ProjectileParams projectileParams)
        {
            config = projectileParams;
        }

        void Start()
        {
            // The arc is measured from where the projectile is at Start, not where it was created.
            startPos = transform.position;
            nextPos = startPos;
        }

        /// <summary>
        /// config must be set through SetProjectileConfig before the first Update, because it is
        /// read every frame.
        /// </summary>
        void Update()
        {
            // Compute how far between start and target we are
            float startX = startPos.x;
            float endX = config.targetPos.x;
            float dist = endX - startX;

            float startY = startPos.y;
            
            float endY = config.targetPos.y;
            float distY = endY - startY;

            // Progress is driven along x; the other branch handles a target straight above or
            // below, where x can't vary. The arc height is zero at both ends and equals arcHeight
            // at the midpoint. With dist = 4 at the midpoint, (2)(-2) / (-0.25 * 16) = 1.
            if (dist != 0)
            {
                // Compute where our X should be. It's just a linear movement.
                float nextX = Mathf.MoveTowards(transform.position.x, endX, speed * Time.deltaTime);

                // Compute where our Y should be.
                // Super similar to before, but we pass in our X coordinate instead.
                // Note that it's a lerp, because our parabola/sine/whatever is a height offset!
                // lerp's t value should go from 0 to 1, but I realize that (nextX - startX) / dist
                // always just equals distCovered / totalDist... so that's useless. We can just use
                // X coordinate in place of distCovered here.
                float nextY = Mathf.Lerp(startY, config.targetPos.y, (nextX - startX) / dist);

                // Compute the arc height at our current spot
                // Get a percentage albeit
                float h = arcHeight * (nextX - startX) * (nextX - endX) / (-0.25f * dist * dist);

                // Add it on
                nextPos = new Vector3(nextX, nextY + h, transform.position.z);


                // The direction is taken from the old position to the new one, so it has to be
                // computed before moving.
                transform.rotation = LookAt2D(nextPos - transform.position);
                transform.position = nextPos;
            }
            else
            {
                // Compute where our X should be. It's just a linear movement.
                float nextY = Mathf.MoveTowards(transform.position.y, endY, speed * Time.deltaTime);

                // This branch is reached only when the target x equals the start x, so the arc
                // offset is added sideways on x instead of y.
                float nextX = Mathf.Lerp(startX, config.targetPos.x, (nextY - startY) / distY);

                // Compute the arc height at our current spot
                // Get a percentage albeit
                float h = arcHeight * (nextY - startY) * (nextY - endY) / (-0.25f * distY * distY);

                // Add it on
                nextPos = new Vector3(nextX + h, nextY, transform.position.z);

                transform.rotation = LookAt2D(nextPos - transform.position);
                transform.position = nextPos;
            }
            // If we've reached our target, handle the hit
            if (V3Equal(nextPos, config.targetPos) && !hasArrived)
            {
                Arrived();
            }
        }

        bool V3Equal(Vector3 a, Vector3 b)
        {
            // Squared threshold 0.0001 means within 0.01 units. The z values count too, and
            // nextPos keeps the transform's z, so z must already match targetPos.z.
            return Vector3.SqrMagnitude(a - b) < 0.0001;
        }

        private void Arrived()
        {
            // A null skill is a plain arrow.
            if (config.skill != null)
            {
                switch (config.skill.id)
                {
                    case "poisonous_vial":
                        if (config.GetTarget() != null)
                            config.GetTarget().GetComponent<CombatUnit>().OnPoisonousVialHit(config.skill);
                        break;
                    case "oil_spill":
                        config.originUnit.GetComponent<HeroUnit>().OnOilSpillGroundHit(config.skill, config.targetCell);
                        break;
                    case "ice_bolt":
                        VFXManager.Instance.Play("FrostExplosion", config.targetPos);
                        // The shake comes from the caster for the unit whose offset position is
                        // the aim point, and from the blast point for every other unit.
                        foreach (TargetUnit targetUnit in config.targets)
                        {
                            targetUnit.unit.GetComponent<CombatUnit>().OnIceBoltTargetHit(config.skill);
                            // Check if the target was the enemy it wanted to attack and shake it  
                            if (new Vector3(targetUnit.unit.transform.position.x, targetUnit.unit.transform.position.y) + GetComponent<VFXParticlesView>().GetOffset() == config.targetPos)
                                targetUnit.unit.GetComponent<CombatUnit>().Shake(config.originUnit.transform.position);   
                            else
                                targetUnit.unit.GetComponent<CombatUnit>().Shake(config.targetPos);
                        }
                        break;
                    case "fireball":
                        VFXManager.Instance.Play("FireballExplosion", config.targetPos);
                        foreach (TargetUnit targetUnit in config.targets)
                        {
                            if (targetUnit.unit != null)
                            {
                                targetUnit.unit.GetComponent<CombatUnit>().Shake(config.originUnit.transform.position);
                                targetUnit.unit.GetComponent<CombatUnit>().OnFireballTargetHit(config.skill);
                            }
                        }
                        break;
                    case "FireBullet":
                        foreach (TargetUnit targetUnit in config.targets)
                        {
                            if (targetUnit.unit != null)
                            {
                                targetUnit.unit.GetComponent<CombatUnit>().Shake(config.originUnit.transform.position);
                                targetUnit.unit.GetComponent<CombatUnit>().OnFireBulletTargetHit();
                                config.GetTarget().GetComponent<CombatUnit>().OnArrowHit(config.originUnit);
                            }

                        }
                        break;
                    default:
                        Debug.Log("projectile skill hit!");
                        if (config.GetTarget() != null && config.GetTarget().GetComponent<CombatUnit>() != null)
                            config.GetTarget().GetComponent<CombatUnit>().OnArrowHit(config.originUnit);
                        break;
                }
            }
            else
            {
                if (config.GetTarget() != null && config.GetTarget().GetComponent<CombatUnit>() != null)
                {
                    VFXManager.Instance.Play("ArrowImpact", config.GetTarget().GetComponent<CombatUnit>());
                    config.GetTarget().GetComponent<CombatUnit>().OnArrowHit(config.originUnit);
                }
            }

            // Destroy is delayed, so Update keeps running for a few frames. This flag keeps
            // Arrived from firing more than once.
            hasArrived = true;

            Destroy(gameObject, 0.01f);
        }

        static Quaternion LookAt2D(Vector2 forward)
        {
            var angle = Mathf.Atan2(forward.y, forward.x);
            // A NaN direction falls back to no rotation.
            if (double.IsNaN(angle))
            {
                angle = 0f;
            }

            return Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
        }
    }
}
