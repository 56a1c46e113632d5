/*
 * Contract for usable items: permanence and combat flags, an animation ID, a sound, and Use on a
 * GamebookManager.
 */
using UnityEngine;

namespace LorroRa
{
    public interface IUsable
    {
        bool IsPermanent();
        bool IsCombatUsable();
        string GetAnimationID();
        AudioClip GetSound();
        void Use(GamebookManager gm);
    }
}
