/*
 * Contract for consumables: an animation ID, a sound, and Consume on a GamebookManager.
 */
using UnityEngine;

namespace LorroRa
{
    public interface IConsumable
    {
        string GetAnimationID();
        AudioClip GetSound();
        void Consume(GamebookManager gm);
    }
}
