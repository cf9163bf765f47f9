/*
 * Serializable record of one scene light: its name, on/off state, position, Euler rotation and
 * scale, then the Light settings. The flare is kept as flareGuid, an asset id loaded on open, and
 * the tests show that a missing flare fails the whole Open.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace quadario.Weather.StaticSkybox
{
    /// <summary>
    /// 静态天空盒灯光数据
    /// </summary>
    [Serializable]
    public class StaicSkyboxLightData
    {
        public string name;
        public bool isEnable;
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale;
        public LightType lightType;
        public float range;
        public float spotAngle;
        public Color color;
        public float intensity;
        public float bounceIntensity;
        public LightShadows shadowType;
        public float shadowStrength;
        public LightShadowResolution shadowResolution;
        public float shadowBias;
        public float shadowNormalBias;
        public float shadowNearPlane;
        public float cookieSize;
        public string flareGuid;
        public LightRenderMode renderMode;
        public int cullingMask;
    }
}
