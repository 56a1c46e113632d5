// Stand-in for Unity's UnityEngine.Serialization.FormerlySerializedAsAttribute (an editor-time rename marker; the
// stand-in JsonUtility does not read it) and UnityEngine.Rendering.SplashScreen (no splash screen here: it is
// always finished).
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        private readonly string m_oldName;

        public FormerlySerializedAsAttribute(string oldName)
        {
            m_oldName = oldName;
        }

        public string oldName
        {
            get { return m_oldName; }
        }
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished
        {
            get { return true; }
        }
    }
}
