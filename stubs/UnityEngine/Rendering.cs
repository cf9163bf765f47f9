// Stands in for the Unity engine: materials, textures, render settings, lights and reflection probes.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        // Only the built-in skybox shader is known; any other name gives null.
        public static Shader Find(string name) => name == "Skybox/Cubemap" ? new Shader() : null;
    }

    public class Texture : Object { }

    public class Cubemap : Texture { }

    public class Flare : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { }

        public void SetTexture(string property, Texture value) => properties[property] = value;
        public void SetFloat(string property, float value) => properties[property] = value;
        public void SetColor(string property, Color value) => properties[property] = value;

        public Texture GetTexture(string property) => properties.TryGetValue(property, out var v) ? (Texture)v : null;
        public float GetFloat(string property) => properties.TryGetValue(property, out var v) ? (float)v : 0;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static AmbientMode ambientMode;
        public static float ambientIntensity;
        public static Color ambientLight;
        public static Color ambientEquatorColor;
        public static Color ambientGroundColor;
        public static bool fog;
        public static Color fogColor;
        public static FogMode fogMode;
        public static float fogStartDistance;
        public static float fogEndDistance;
        public static float fogDensity;
        public static DefaultReflectionMode defaultReflectionMode;
        public static Texture customReflection;
        public static int defaultReflectionResolution;
        public static float reflectionIntensity;
        public static int reflectionBounces;
    }

    /// <summary>
    /// These enums hold only some of Unity's members, and their numbers can differ: Unity's FogMode
    /// starts at Linear = 1, its LightType puts Spot = 0 before Directional, and its LightShadows
    /// has Hard between None and Soft.
    /// </summary>
    public enum FogMode { Linear, Exponential, ExponentialSquared }
    public enum LightType { Directional, Point }
    public enum LightShadows { None, Soft }
    public enum LightRenderMode { Auto }

    public class Light : Behaviour
    {
        public LightType type;
        public float range;
        public float spotAngle;
        public Color color;
        public float intensity;
        public float bounceIntensity;
        public LightShadows shadows;
        public float shadowStrength;
        public LightShadowResolution shadowResolution;
        public float shadowBias;
        public float shadowNormalBias;
        public float shadowNearPlane;
        public float cookieSize;
        public Flare flare;
        public LightRenderMode renderMode;
        public int cullingMask;
    }

    public class ReflectionProbe : Behaviour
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
        public Texture customBakedTexture;
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// AmbientMode lacks Custom and gives Flat 2, where Unity has Flat = 3 and Custom = 4.
    /// </summary>
    public enum AmbientMode { Skybox, Trilight, Flat }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum ReflectionProbeMode { Realtime, Custom }
    public enum ReflectionProbeClearFlags { Skybox }
    public enum ReflectionProbeRefreshMode { OnAwake }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce }
    public enum LightShadowResolution { FromQualitySettings }
}
