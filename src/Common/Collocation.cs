/*
 * Keeps one snapshot of the scene's RenderSettings (skybox material, ambient, fog and reflection
 * values) so a weather can overwrite them and the scene can get them back. SaveData copies each
 * setting into a private field and sets _saved, and ReSetData writes the same fields back and
 * clears it. WeatherBuilder.OnOpen calls SaveData, so the save happens as a skybox opens.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace quadario.Weather.Common
{
    /// <summary>
    /// 场景自身的渲染设置：打开天气前保存，关闭后还原
    /// </summary>
    public class Collocation
    {
        /// <summary>
        /// One instance for the process, so every builder saves into and restores from the same
        /// snapshot.
        /// </summary>
        public static Collocation Instance { get; } = new Collocation();

        /// <summary>
        /// True while the fields hold a snapshot not yet written back; it turns a second save into
        /// a no-op, and a restore without a save into one too.
        /// </summary>
        private bool _saved;
        private Material skybox;
        private AmbientMode ambientMode;
        private float ambientIntensity;
        private Color ambientLight, ambientEquatorColor, ambientGroundColor;
        private bool fog;
        private Color fogColor;
        private FogMode fogMode;
        private float fogStartDistance, fogEndDistance, fogDensity;
        private DefaultReflectionMode defaultReflectionMode;
        private Texture customReflection;
        private int defaultReflectionResolution, reflectionBounces;
        private float reflectionIntensity;

        // A later Open keeps the first saved copy until ReSetData.
        internal void SaveData()
        {
            if (_saved) return;
            _saved = true;
            skybox = RenderSettings.skybox;
            ambientMode = RenderSettings.ambientMode;
            ambientIntensity = RenderSettings.ambientIntensity;
            ambientLight = RenderSettings.ambientLight;
            ambientEquatorColor = RenderSettings.ambientEquatorColor;
            ambientGroundColor = RenderSettings.ambientGroundColor;
            fog = RenderSettings.fog;
            fogColor = RenderSettings.fogColor;
            fogMode = RenderSettings.fogMode;
            fogStartDistance = RenderSettings.fogStartDistance;
            fogEndDistance = RenderSettings.fogEndDistance;
            fogDensity = RenderSettings.fogDensity;
            defaultReflectionMode = RenderSettings.defaultReflectionMode;
            customReflection = RenderSettings.customReflection;
            defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
            reflectionIntensity = RenderSettings.reflectionIntensity;
            reflectionBounces = RenderSettings.reflectionBounces;
        }

        public void ReSetData()
        {
            // Without a prior save the fields hold defaults (a null skybox, zeros), and this guard
            // keeps them from being written over the scene. Clearing _saved lets the next Open
            // take a fresh snapshot.
            if (!_saved) return;
            _saved = false;
            // These are the same seventeen settings SaveData reads, so a setting added to one
            // method must be added to the other.
            RenderSettings.skybox = skybox;
            RenderSettings.ambientMode = ambientMode;
            RenderSettings.ambientIntensity = ambientIntensity;
            RenderSettings.ambientLight = ambientLight;
            RenderSettings.ambientEquatorColor = ambientEquatorColor;
            RenderSettings.ambientGroundColor = ambientGroundColor;
            RenderSettings.fog = fog;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.defaultReflectionMode = defaultReflectionMode;
            RenderSettings.customReflection = customReflection;
            RenderSettings.defaultReflectionResolution = defaultReflectionResolution;
            RenderSettings.reflectionIntensity = reflectionIntensity;
            RenderSettings.reflectionBounces = reflectionBounces;
        }
    }
}
