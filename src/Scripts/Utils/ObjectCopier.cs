using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Deep copy of a [Serializable] data object (rendered content, ships, achievements) through JsonUtility.
    /// </summary>
    public static class ObjectCopier
    {
        public static T Clone<T>(T source)
        {
            if (source == null)
            {
                return default(T);
            }

            return JsonUtility.FromJson<T>(JsonUtility.ToJson(source));
        }
    }
}
