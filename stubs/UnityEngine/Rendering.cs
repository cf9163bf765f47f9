// Stands in for the Unity engine: materials, textures, render settings, lights and reflection probes.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        // Only the built-in skybox shader is known; any other name gives null.
        public static Shader Find(string name) => name == "Skybox/Cubemap" ? new Shader { name = name } : null;
    }

    public class Texture : Object
    {
    }

    public class Cubemap : Texture
    {
    }

    public class Flare : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            name = shader.name;
        }

        public void SetTexture(string property, Texture value) => properties[property] = value;
        public void SetFloat(string property, float value) => properties[property] = value;
        public void SetColor(string property, Color value) => properties[property] = value;

        public Texture GetTexture(string property) => properties.TryGetValue(property, out var v) ? (Texture)v : null;
        public float GetFloat(string property) => properties.TryGetValue(property, out var v) ? (float)v : 0;
        public Color GetColor(string property) => properties.TryGetValue(property, out var v) ? (Color)v : default;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static float ambientIntensity { get; set; }
        public static Color ambientLight { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static float fogDensity { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static Texture customReflection { get; set; }
        public static int defaultReflectionResolution { get; set; }
        public static float reflectionIntensity { get; set; }
        public static int reflectionBounces { get; set; }
    }

    public enum FogMode { Linear, Exponential, ExponentialSquared }
    public enum LightType { Directional, Point }
    public enum LightShadows { None, Soft }
    public enum LightRenderMode { Auto }

    public class Light : Behaviour
    {
        public LightType type { get; set; }
        public float range { get; set; }
        public float spotAngle { get; set; }
        public Color color { get; set; }
        public float intensity { get; set; }
        public float bounceIntensity { get; set; }
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; }
        public LightShadowResolution shadowResolution { get; set; }
        public float shadowBias { get; set; }
        public float shadowNormalBias { get; set; }
        public float shadowNearPlane { get; set; }
        public float cookieSize { get; set; }
        public Flare flare { get; set; }
        public LightRenderMode renderMode { get; set; }
        public int cullingMask { get; set; }
    }

    public class ReflectionProbe : Behaviour
    {
        public Color backgroundColor { get; set; }
        public float blendDistance { get; set; }
        public bool boxProjection { get; set; }
        public Vector3 center { get; set; }
        public ReflectionProbeClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; }
        public float farClipPlane { get; set; }
        public bool hdr { get; set; }
        public int importance { get; set; }
        public float intensity { get; set; }
        public ReflectionProbeMode mode { get; set; }
        public float nearClipPlane { get; set; }
        public ReflectionProbeRefreshMode refreshMode { get; set; }
        public int resolution { get; set; }
        public float shadowDistance { get; set; }
        public Vector3 size { get; set; }
        public ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; }
        public Texture customBakedTexture { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox, Trilight, Flat }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum ReflectionProbeMode { Realtime, Custom }
    public enum ReflectionProbeClearFlags { Skybox }
    public enum ReflectionProbeRefreshMode { OnAwake }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce }
    public enum LightShadowResolution { FromQualitySettings }
}
