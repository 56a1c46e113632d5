/*
 * A Timeline track that adds or removes a ProCamera2D camera target when playback passes a clip's
 * start. When the track builds its mixer, it stores each TimelineClip on its clip asset. Each clip
 * asset copies that reference and the resolved target transform into a per-clip behaviour. At
 * graph start, the behaviour relabels its clip. Each frame, the mixer fires the clip's action once
 * the timeline time moves past that clip's start.
 */
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class PC2DAddOrRemoveCameraTargetBehaviour : PlayableBehaviour
{
    public TimelineClip ClipReference { get; set; }

    public float ClipStartTime
    {
        get { return (float) ClipReference.start; }
    }

    public Transform cameraTarget;
    public PC2DAddOrRemoveCameraTarget action;

    public override void OnGraphStart(Playable playable)
    {
        // This needs ClipReference, which CreatePlayable copies from the asset after the track has
        // set it.
        ClipReference.displayName = action == PC2DAddOrRemoveCameraTarget.Add ? "Add Camera Target" : "Remove Camera Target";
        base.OnGraphStart(playable);
    }
}

[Serializable]
public class PC2DAddOrRemoveCameraTargetClip : PlayableAsset, ITimelineClipAsset
{
    public PC2DAddOrRemoveCameraTargetBehaviour template = new PC2DAddOrRemoveCameraTargetBehaviour();

    public ExposedReference<Transform> cameraTarget;

    public TimelineClip ClipReference { get; set; }

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>.Create(graph, template);
        var clone = playable.GetBehaviour();
        clone.ClipReference = ClipReference;
        // The exposed reference is resolved against the graph's resolver, because an asset cannot
        // store a scene object directly.
        clone.cameraTarget = cameraTarget.Resolve(graph.GetResolver());
        return playable;
    }
}

public class PC2DAddOrRemoveCameraTargetMixerBehaviour : PlayableBehaviour
{
    float _currentTime;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        var inputCount = playable.GetInputCount();
        var timelineTime = (float) playable.GetGraph().GetRootPlayable(0).GetTime();
        for (int i = 0; i < inputCount; i++)
        {
            var inputPlayable = (ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>) playable.GetInput(i);
            var input = inputPlayable.GetBehaviour();

            // The action fires only in play mode, on the frame when the time goes from at or
            // before the start to after it. For example, with a previous time of 0.9, a current
            // time of 1.1 and a start of 1.0, it fires once. Moving backwards never fires.
            if (Application.isPlaying && _currentTime <= input.ClipStartTime && timelineTime > input.ClipStartTime)
            {
                if (input.action == PC2DAddOrRemoveCameraTarget.Add)
                {
                    ProCamera2D.Instance.AddCameraTarget(input.cameraTarget);
                }
                else
                {
                    ProCamera2D.Instance.RemoveCameraTarget(input.cameraTarget);
                }
            }
        }

        // This frame's time is kept for the next crossing test. It starts at 0, so a clip starting
        // at 0 fires on the first frame whose time is above 0.
        _currentTime = timelineTime;
    }
}

[TrackColor(1f, 0f, 0.3403339f)]
[TrackClipType(typeof(PC2DAddOrRemoveCameraTargetClip))]
public class PC2DAddOrRemoveCameraTargetTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        // Clip references must be assigned here, before the clips build their playables, or
        // ClipStartTime and the relabel would have no clip to read.
        var clips = GetClips();
        foreach (var timelineClip in clips)
        {
            var clip = timelineClip.asset as PC2DAddOrRemoveCameraTargetClip;
            if (clip != null)
                clip.ClipReference = timelineClip;
        }

        return ScriptPlayable<PC2DAddOrRemoveCameraTargetMixerBehaviour>.Create(graph, inputCount);
    }
}
