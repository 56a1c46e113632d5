// Stand-in for Unity's Animator: no state machine and no curves, but it remembers its parameters (triggers, bools,
// floats) and its current state, which the game reads back. The current state is the one last passed
// to Play, else the last trigger set (at first a state named ""); GetCurrentAnimatorClipInfo reports it as one clip
// of that name.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        private readonly AnimationClip m_Clip;

        internal AnimatorClipInfo(AnimationClip clip)
        {
            m_Clip = clip;
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }

    public class Animator : Behaviour
    {
        [System.NonSerialized] private Dictionary<string, object> parameters = new Dictionary<string, object>();
        [System.NonSerialized] private AnimationClip currentClip = new AnimationClip();

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            Play(name);
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        // Reads a bool or a trigger that was set.

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }


        public void Play(string stateName)
        {
            currentClip = new AnimationClip();
            currentClip.name = stateName;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo(currentClip) };
        }
    }
}
