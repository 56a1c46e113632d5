// Stand-in for Unity's UnityEngine.Playables and UnityEngine.Timeline: the types that src's ProCamera2D timeline clip
// and track (src/Documents/code/PC2DAddOrRemoveCameraTargetBehaviour.cs) derive from and call, as plain objects. No
// timeline is ever played: a graph only holds the playables created in it, with their behaviours, inputs and a time.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public struct PropertyName
    {
        internal readonly string name;

        public PropertyName(string name)
        {
            this.name = name;
        }
    }

    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        [SerializeField] public PropertyName exposedName;
        [SerializeField] public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                Object value = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid)
                {
                    return value as T;
                }
            }
            return defaultValue as T;
        }
    }
}

namespace UnityEngine.Playables
{
    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);

        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
    }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    internal sealed class PlayableData
    {
        internal PlayableGraph graph;
        internal IPlayableBehaviour behaviour;
        internal readonly List<Playable> inputs = new List<Playable>();
        internal double time;
    }

    public struct PlayableHandle
    {
        internal PlayableData data;
    }

    public struct Playable : IPlayable
    {
        private readonly PlayableHandle m_Handle;

        internal Playable(PlayableHandle handle)
        {
            m_Handle = handle;
        }

        public static Playable Null
        {
            get { return new Playable(); }
        }

        public PlayableHandle GetHandle()
        {
            return m_Handle;
        }
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        private readonly PlayableHandle m_Handle;

        private ScriptPlayable(PlayableHandle handle)
        {
            m_Handle = handle;
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Create(graph, new T(), inputCount);
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            // Here the template object itself becomes the playable's behaviour, so playables made
            // from one template share it; Unity's Create gives each playable its own copy of the
            // template.
            PlayableData data = new PlayableData { graph = graph, behaviour = template ?? new T() };
            for (int i = 0; i < inputCount; i++)
            {
                data.inputs.Add(Playable.Null);
            }
            PlayableHandle handle = new PlayableHandle { data = data };
            graph.Add(handle);
            return new ScriptPlayable<T>(handle);
        }

        public PlayableHandle GetHandle()
        {
            return m_Handle;
        }

        public T GetBehaviour()
        {
            return m_Handle.data?.behaviour as T;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable.m_Handle);
        }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            PlayableData data = playable.GetHandle().data;
            if (data != null && !(data.behaviour is T))
            {
                throw new InvalidCastException("Incompatible handle: " + data.behaviour?.GetType() + " is not " + typeof(T));
            }
            return new ScriptPlayable<T>(playable.GetHandle());
        }
    }

    public static class PlayableExtensions
    {
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable
        {
            return playable.GetHandle().data?.inputs.Count ?? 0;
        }

        public static Playable GetInput<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            return playable.GetHandle().data.inputs[inputIndex];
        }

        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable
        {
            PlayableData data = playable.GetHandle().data;
            return data != null ? data.graph : new PlayableGraph();
        }

        public static double GetTime<U>(this U playable) where U : struct, IPlayable
        {
            // Nothing in this stub advances a playable's time, unlike Unity, where it moves on as
            // the graph is evaluated.
            return playable.GetHandle().data?.time ?? 0.0;
        }
    }

    public struct PlayableGraph
    {
        private List<PlayableHandle> m_Playables;

        public static PlayableGraph Create()
        {
            return new PlayableGraph { m_Playables = new List<PlayableHandle>() };
        }

        internal void Add(PlayableHandle handle)
        {
            m_Playables?.Add(handle);
        }

        public Playable GetRootPlayable(int index)
        {
            // Every playable created in the graph is listed here, in creation order; in Unity the
            // root playables are only those with no outputs.
            return m_Playables != null && index < m_Playables.Count ? new Playable(m_Playables[index]) : Playable.Null;
        }

        // No exposed-reference table here: references resolve to their default values.
        public IExposedPropertyTable GetResolver()
        {
            return null;
        }
    }
}

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0,
        Looping = 1,
        Extrapolation = 2,
        ClipIn = 4,
        SpeedMultiplier = 8,
        Blending = 16,
        All = Looping | Extrapolation | ClipIn | SpeedMultiplier | Blending
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [Serializable]
    public class TimelineClip
    {
        [SerializeField] private double m_Start;
        [SerializeField] private string m_DisplayName;
        [SerializeField] private Object m_Asset;

        public double start
        {
            get { return m_Start; }
            set { m_Start = value; }
        }

        public string displayName
        {
            get { return m_DisplayName; }
            set { m_DisplayName = value; }
        }

        public Object asset
        {
            get { return m_Asset; }
            set { m_Asset = value; }
        }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] private List<TimelineClip> m_Clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips()
        {
            return m_Clips;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            // The default mixer here is Playable.Null, with no inputs, whereas Unity's default
            // creates a playable with inputCount inputs.
            return Playable.Null;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return Playable.Null;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        private readonly Color m_Color;

        public TrackColorAttribute(float r, float g, float b)
        {
            m_Color = new Color(r, g, b);
        }

        public Color color
        {
            get { return m_Color; }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;

        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }
    }
}
