/*
 * Singleton that spawns visual effects by id. Each play finds a prefab in VFXLibrary and puts a
 * copy inside a new animation container at the given position. It then adjusts the copy's sorting
 * order and direction and keeps it in vfx, exposed as VFX. Shoot builds on the same call to aim a
 * projectile effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa {
  public class VFXManager : MonoBehaviour
  {
    public static VFXManager Instance;

    [HideInInspector]
    public Vector3 bodyOffset = new Vector3(0, 2, 0);

    public List<VFXView> VFXLibrary;

    [SerializeField]
    private GameObject AnimationContainerPrefab;

    [SerializeField]
    private Transform vfxContainer;

    private VFXView vfx;
    public VFXView VFX { get { return vfx; } }

    private void Awake() {
      //Singleton accessor
      if (Instance == null) {
        Instance = this;
      } else if (Instance != this) {
        Destroy(gameObject);
      }
    }

    /// <summary>
    /// Depends on Play having just set vfx. The prefab must carry a ProjectileView, and the
    /// config's target position is shifted by the effect's offset before the config is handed over.
    /// </summary>
    public void Shoot(string ID, Vector3 startPos, ProjectileParams config, int duration = 0, float direction = 0) {
      Play(ID, startPos, null, duration, direction);
      if (vfx.GetComponent<ProjectileView>() == null) Debug.LogError("䘀堀\u2000搀漀攀猀渀✀琀\u2000栀愀瘀攀\u2000愀琀琀愀挀栀攀搀\u2000倀爀漀樀攀挀琀椀氀攀嘀椀攀眀\u2000猀挀爀");
      config.targetPos += vfx.GetOffset();
      vfx.GetComponent<ProjectileView>().SetProjectileConfig(config);
    }

    public void Play(string ID, CombatUnit unit, int duration = 0, float direction = 0) {
      Play(ID, unit.transform.position, unit, duration, direction);

    }

    /// <summary>
    /// Plays a VFX with given ID at the given position.
    /// </summary>
    /// <param name="ID">VFX ID</param>
    /// <param name="unit">CombatUnit</param>
    public void Play(string ID, Vector3 position, CombatUnit unit = null, int duration = 0, float direction = 0) { 

      // An unknown id is logged and nothing is spawned.
      VFXView target = FindVFXByID(ID);
      if (target == null) {
        Debug.LogError("䘀堀\u2000攀昀昀攀挀琀\u2000眀椀琀栀\u2000䤀䐀㨀\u2000\0‗\0not found!\u0B00DeathऀNone" + ID + "\0not found!\u0B00Deat");
        return;
      }


        // Update data
        target.UpdateData(unit, vfxContainer, duration, direction);

        // Show VFX
        GameObject container = Instantiate(AnimationContainerPrefab, 
          position, 
          Quaternion.identity, target.GetParent());
        vfx = null;
        // The clone sits under the new container, offset from the position by the prefab's own
        // offset and using the prefab's rotation.
        vfx = Instantiate(target, position + target.GetOffset(), target.GetRotation(),container.transform);
        // Sorting order is raised by the alignment's numeric value, minus two for the Death
        // effect. With alignment 3 and base order 10 the result is 13, or 11 for Death.
        int alignementModifier = (int)target.alignment;
        if (vfx.id == "Death")
          alignementModifier -= 2;
        vfx.SetSortingOrder(vfx.GetSortingOrder() + alignementModifier);
        vfx.SetDirection(direction);

        // Animation triggers are set only when the effect has a VFXAnimationView.
        if (vfx.GetComponent<VFXAnimationView>() != null) {
          vfx.SetAnimationTrigger(ID, direction);
        }

    }


    /// <summary>
    /// Searches for the VFX by the given ID in the library.
    /// </summary>
    /// <param name="ID">VFX ID</param>
    /// <returns>VFX gameObject</returns>
    public VFXView FindVFXByID(string ID) {
      // Returns the library prefab itself, not a copy; the first id match wins, and null is
      // returned when none matches.
      VFXView v = null;
      foreach (var item in VFXLibrary) {
        if (item.id.Equals(ID))
        {
          v = item;
          break;
        }
      }
      return v;
    }

    public Transform GetVFXContainer() {
      return vfxContainer.transform;
    }

  }
}
