/*
 * Serializable settings of the skybox's reflection probe. They match a ReflectionProbe field for
 * field, except that the baked cubemap is kept as customCubmapGuid, an asset id the loader
 * resolves; the tests get probe.exr that way.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace quadario.Weather.StaticSkybox
{
    /// <summary>
    /// 反射探针数据
    /// </summary>
    [Serializable]
    public class ReflectionProbeData
    {
        public Color backgroundColor;
        public float blendDistance;
        public bool boxProjection;
        public Vector3 center;
        public ReflectionProbeClearFlags clearFlags;
        public int cullingMask;
        public float farClipPlane;
        public bool hdr;
        public int importance;
        public float intensity;
        public ReflectionProbeMode mode;
        public float nearClipPlane;
        public ReflectionProbeRefreshMode refreshMode;
        public int resolution;
        public float shadowDistance;
        public Vector3 size;
        public ReflectionProbeTimeSlicingMode timeSlicingMode;
        public string customCubmapGuid;
    }
}
