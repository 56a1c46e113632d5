// Stand-in for ProCamera2D's core (ProCamera2D, CameraTarget, BasePC2D): a plain 2D camera rig with the members the
// game's CameraController, CombatController and timeline clips call. It keeps its targets and settings, follows the
// centre of its targets and zooms the orthographic camera; the library's extensions and effects are not rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    [Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
    }

    public class ProCamera2D : MonoBehaviour
    {
        public static ProCamera2D Instance;

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        // seconds to catch up with the targets; 0 follows them at once
        public float HorizontalFollowSmoothness = 0.15f;
        public float VerticalFollowSmoothness = 0.15f;

        public Camera GameCamera { get; private set; }

        private void Awake()
        {
            Instance = this;
            GameCamera = GetComponent<Camera>();
        }

        public CameraTarget AddCameraTarget(Transform targetTransform)
        {
            var target = new CameraTarget { TargetTransform = targetTransform };
            CameraTargets.Add(target);
            return target;
        }

        public void RemoveCameraTarget(Transform targetTransform)
        {
            CameraTargets.RemoveAll(t => t.TargetTransform == targetTransform);
        }

        public void RemoveAllCameraTargets()
        {
            CameraTargets.Clear();
        }

        // positive amounts zoom out (a larger orthographic size), negative amounts zoom in; applied at once
        public void Zoom(float zoomAmount, float duration)
        {
            if (GameCamera == null)
                return;

            GameCamera.orthographicSize = Mathf.Max(0.1f, GameCamera.orthographicSize + zoomAmount);
        }

        private void LateUpdate()
        {
            int count = 0;
            Vector3 centre = Vector3.zero;
            foreach (var target in CameraTargets)
            {
                if (target.TargetTransform == null)
                    continue;

                centre += target.TargetTransform.position;
                count++;
            }

            if (count == 0)
                return;

            centre /= count;
            Vector3 position = transform.position;
            position.x = Follow(position.x, centre.x, HorizontalFollowSmoothness);
            position.y = Follow(position.y, centre.y, VerticalFollowSmoothness);
            transform.position = position;
        }

        private static float Follow(float current, float target, float smoothness)
        {
            if (smoothness <= 0f)
                return target;

            return current + (target - current) * Mathf.Clamp01(Time.deltaTime / smoothness);
        }
    }

    /// <summary>Base of the camera's extensions: they reach the camera through ProCamera2D.</summary>
    public abstract class BasePC2D : MonoBehaviour
    {
        protected ProCamera2D ProCamera2D;

        protected virtual void Awake()
        {
            ProCamera2D = GetComponent<ProCamera2D>();
            if (ProCamera2D == null)
                ProCamera2D = ProCamera2D.Instance;
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
