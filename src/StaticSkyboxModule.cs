/*
 * Holds the settings of a static sky setup (skybox cubemap, ambient light, fog, reflections, scene
 * lights and effects) and pushes them into Unity's global RenderSettings and a shared skybox
 * material. Most setters store a backing field and write it to RenderSettings or the material at
 * once. LateUpdate then runs many of these setters again from their fields every frame, so the
 * stored values keep being applied. The skybox cubemap is loaded through the host-supplied
 * _loadMethod delegate when SkyboxLocalPath is set. Flares must be registered with AddFlare before
 * Lights is assigned, and UnloadAsset tears down the material, the created lights, the probe and
 * the effect objects.
 */
using System;
using quadario.Weather.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace quadario.Weather.StaticSkybox
{
    /// <summary>
    /// 静态天空盒模块
    /// </summary>
    public class StaticSkyboxModule : MonoBehaviour
    {
        /// <summary>
        /// 基础资源检索方法委托
        /// </summary>
        internal System.Action<ResType, string, System.Action<AsyncResult<object>>> _loadMethod;

        #region picture
        /// <summary>
        /// 天空盒子的材质
        /// </summary>
        private static Material skyboxMaterial;

        /// <summary>
        /// 静态天空盒组件
        /// </summary>
        public Cubemap Skybox
        {
            // The material is static, so every instance of this module shares it. It is created on
            // the first cubemap assignment, and the setters for exposure, rotation and tint write
            // into it.
            set
            {
                if (skyboxMaterial == null)
                {
                    // If the shader cannot be found, an exception is thrown and no skybox material
                    // is created, so a later assignment will try again.
                    var shader = Shader.Find("Skybox/Cubemap");
                    if (shader)
                    {
                        skyboxMaterial = new Material(shader);
                    }
                    else
                    {
                        throw new Exception("“Skybox/Cubemap”加载失败");
                    }
                }
                // "_Tex" is the cubemap slot of the Skybox/Cubemap shader. A null value, such as a
                // failed cast in the load callback, leaves the material with no cubemap.
                skyboxMaterial.SetTexture("_Tex", value);
                Debug.Log("天空设置为" + skyboxMaterial + "|" + value);
                // Assigning the same material again on later loads is harmless and keeps it as the
                // scene's active skybox.
                RenderSettings.skybox = skyboxMaterial;
            }
        }
        #endregion

        #region reflection probe
        /// <summary>
        /// Created on first access by RefectionProbeCtrl. Every member that touches the probe goes
        /// through that getter.
        /// </summary>
        private ReflectionProbeController _refProbeCtrl;
        /// <summary>
        /// 每帧更新的反射探针球
        /// </summary>
        public ReflectionProbeController RefectionProbeCtrl
        {
            get {
                if (_refProbeCtrl == null)
                {
                    _refProbeCtrl = new ReflectionProbeController();
                }
                return _refProbeCtrl;
            }
        }

        /// <summary>
        /// 反射数据
        /// </summary>
        public ReflectionProbeData ReflectionProbeData
        {
            get
            {
                // Reading this also creates the controller if it does not exist yet.
                return RefectionProbeCtrl.Data;
            }
        }
        #endregion

        #region path
        /// <summary>
        /// Shared by OnlySkyboxPath, SkyboxPath and SkyboxLocalPath. Only the SkyboxLocalPath
        /// setter also starts a load.
        /// </summary>
        private string skyboxPath;

        /// <summary>
        /// 仅设置天空盒路径
        /// </summary>
        public string OnlySkyboxPath
        {
            // Stores the path without loading anything, so the current sky stays as it is.
            set
            {
                skyboxPath = value;
            }
        }

        /// <summary>
        /// 天空盒资源在资源服务器中的路径
        /// </summary>
        public string SkyboxPath
        {
            get
            {
                return skyboxPath;
            }
            // Like OnlySkyboxPath, this only stores the path and does not reload the sky.
            set
            {
                skyboxPath = value;
            }
        }

        /// <summary>
        /// 资源在本地的路径
        /// </summary>
        public string SkyboxLocalPath
        {
            get
            {
                return skyboxPath;
            }
            set
            {
                skyboxPath = value;
                // An empty or null path is stored, but the sky already shown stays in place.
                if (string.IsNullOrEmpty(skyboxPath)) return;
                // Loading is asynchronous through the delegate supplied by the host. If no loader
                // has been assigned, the path is stored but no sky is applied. The error message
                // names the path that failed, even if the path has changed since.
                _loadMethod?.Invoke(ResType.Picture_CubeMap, skyboxPath, (data) =>
                {
                    if (!data.IsSuccess)
                    {
                        // On failure the current skybox is left unchanged.
                        Debug.LogError(value + "加载失败！");
                        return;
                    }
                    // If the loaded object is not a Cubemap, the cast yields null and the material
                    // is left without a cubemap.
                    Skybox = data.Object as Cubemap;
                }
                );
            }
        }
        #endregion

        #region skybox
        private float exposure;
        /// <summary>
        /// 曝光度
        /// </summary>
        public float Exposure
        {
            get
            {
                return exposure;
            }

            set
            {
                exposure = value;
                // Before the material exists, the value is only stored. LateUpdate writes it into
                // the material once a cubemap has been assigned and the material has been created.
                if (skyboxMaterial == null) return;
                // "_Exposure", "_Rotation" and "_Tint" are properties of the Skybox/Cubemap
                // shader.
                skyboxMaterial.SetFloat("_Exposure", value);
            }
        }

        private float rotation;
        /// <summary>
        /// 旋转角度
        /// </summary>
        public float Rotation
        {
            get
            {
                return rotation;
            }

            set
            {
                rotation = value;
                if (skyboxMaterial == null) return;
                skyboxMaterial.SetFloat("_Rotation", value);
            }
        }

        private Color tintColor;
        /// <summary>
        /// 染色颜色
        /// </summary>
        public Color TintColor
        {
            get
            {
                return tintColor;
            }

            set
            {
                tintColor = value;
                if (skyboxMaterial == null) return;
                skyboxMaterial.SetColor("_Tint", value);
            }
        }
        #endregion

        #region Light
        private int ambientSource;
        /// <summary>
        /// 环境光照来源
        /// </summary>
        public int AmbientSource
        {
            get
            {
                return ambientSource;
            }

            set
            {
                ambientSource = value;
                // Mapping: 0 is Skybox, 1 is Trilight, 2 is Flat, and any other number falls back
                // to Skybox. The raw number is kept unchanged, so setting 7 stores 7 but uses
                // Skybox.
                switch (value)
                {
                    case 0:
                        RenderSettings.ambientMode = AmbientMode.Skybox;
                        break;
                    case 1:
                        RenderSettings.ambientMode = AmbientMode.Trilight;
                        break;
                    case 2:
                        RenderSettings.ambientMode = AmbientMode.Flat;
                        break;
                    default:
                        RenderSettings.ambientMode = AmbientMode.Skybox;
                        break;
                }
            }
        }

        private float ambientIntensity;
        /// <summary>
        /// 环境天光强度
        /// </summary>
        public float AmbientIntensity
        {
            get
            {
                return ambientIntensity;
            }

            set
            {
                ambientIntensity = value;
                // The backing field is written first and then copied out. The getter returns the
                // stored value, not what RenderSettings currently holds.
                RenderSettings.ambientIntensity = ambientIntensity;
            }
        }

        private Color skyColor;
        /// <summary>
        /// 天空颜色
        /// </summary>
        public Color SkyColor
        {
            get
            {
                return skyColor;
            }

            set
            {
                skyColor = value;
                // RenderSettings.ambientLight is the same setting as the ambient sky color. It is
                // the single color in Flat mode and the top color in Trilight mode.
                RenderSettings.ambientLight = SkyColor;
            }
        }

        private Color equatorColor;
        /// <summary>
        /// 环境赤道颜色
        /// </summary>
        public Color EquatorColor
        {
            get
            {
                return equatorColor;
            }

            set
            {
                equatorColor = value;
                // Used only when the ambient mode is Trilight (AmbientSource 1).
                RenderSettings.ambientEquatorColor = equatorColor;
            }
        }

        private Color groundColor;
        /// <summary>
        /// 对面颜色
        /// </summary>
        public Color GroundColor
        {
            get
            {
                return groundColor;
            }

            set
            {
                groundColor = value;
                // Like EquatorColor, this only affects Trilight ambient lighting.
                RenderSettings.ambientGroundColor = groundColor;
            }
        }

        /// <summary>
        /// 反射分辨率
        /// </summary>
        public int RefResolution
        {
            get
            {
                // Has no backing field. It reads and writes RenderSettings directly and is not
                // reapplied by LateUpdate.
                return RenderSettings.defaultReflectionResolution;
            }

            set
            {
                RenderSettings.defaultReflectionResolution = value;
            }
        }

        /// <summary>
        /// 反射强度
        /// </summary>
        public float RefIntensity
        {
            get
            {
                // Like RefResolution, this passes straight through to RenderSettings and is not
                // part of the per-frame reapply.
                return RenderSettings.reflectionIntensity;
            }

            set
            {
                RenderSettings.reflectionIntensity = value;
            }
        }

        /// <summary>
        /// 反射等级
        /// </summary>
        public int RefBounces
        {
            get
            {
                return RenderSettings.reflectionBounces;
            }

            set
            {
                RenderSettings.reflectionBounces = value;
            }
        }
        #endregion

        #region Fog
        private bool enableFog;
        /// <summary>
        /// 使用雾场景
        /// </summary>
        public bool EnableFog
        {
            get
            {
                return enableFog;
            }

            set
            {
                enableFog = value;
                // LateUpdate reapplies this flag every frame. A fog change made elsewhere in
                // RenderSettings is overwritten at the end of the frame.
                RenderSettings.fog = enableFog;
            }
        }

        private Color fogColor;
        /// <summary>
        /// 雾的颜色
        /// </summary>
        public Color FogColor
        {
            get
            {
                return fogColor;
            }

            set
            {
                fogColor = value;
                RenderSettings.fogColor = fogColor;
            }
        }

        private int fogMode;
        /// <summary>
        /// 雾的模式
        /// </summary>
        public int FogMode
        {
            get
            {
                return fogMode;
            }

            set
            {
                fogMode = value;
                // Mapping: 0 is Linear, 1 is Exponential, 2 is ExponentialSquared, and any other
                // number falls back to Linear while the raw number is still stored.
                switch (value)
                {
                    case 0:
                        RenderSettings.fogMode = UnityEngine.FogMode.Linear;
                        break;
                    case 1:
                        RenderSettings.fogMode = UnityEngine.FogMode.Exponential;
                        break;
                    case 2:
                        RenderSettings.fogMode = UnityEngine.FogMode.ExponentialSquared;
                        break;
                    default:
                        RenderSettings.fogMode = UnityEngine.FogMode.Linear;
                        break;
                }
            }
        }

        private float linearFogStart;
        /// <summary>
        /// 线性雾开启位置
        /// </summary>
        public float LinearFogStart
        {
            get
            {
                return linearFogStart;
            }

            set
            {
                linearFogStart = value;
                // Start and end distances matter only in Linear mode (FogMode 0).
                RenderSettings.fogStartDistance = linearFogStart;
            }
        }

        private float linearFogEnd;
        /// <summary>
        /// 线性雾结束位置
        /// </summary>
        public float LinearFogEnd
        {
            get
            {
                return linearFogEnd;
            }

            set
            {
                linearFogEnd = value;
                RenderSettings.fogEndDistance = linearFogEnd;
            }
        }

        private float fogDensity;
        /// <summary>
        /// 雾的密度
        /// </summary>
        public float FogDensity
        {
            get
            {
                return fogDensity;
            }

            set
            {
                fogDensity = value;
                // Density matters only in the two exponential modes (FogMode 1 or 2).
                RenderSettings.fogDensity = fogDensity;
            }
        }
        #endregion

        #region reflection

        private bool enableReflect;
        /// <summary>
        /// 使用反射探针
        /// </summary>
        public bool EnableReflect
        {
            get
            {
                return enableReflect;
            }

            set
            {
                enableReflect = value;
                // Goes through RefectionProbeCtrl, so the controller is created on first use. This
                // flag is not reapplied in LateUpdate.
                RefectionProbeCtrl.Probe.enabled = value;
            }
        }

        private string golobalRefGuid;
        /// <summary>
        /// 场景预设的反射
        /// </summary>
        public string GolobalRefGuid
        {
            get
            {
                return golobalRefGuid;
            }

            set
            {
                // Only stored here. Nothing in this class applies it to the scene.
                golobalRefGuid = value;
            }
        }

        private DefaultReflectionMode golobalMode;
        /// <summary>
        /// 场景反射模式
        /// </summary>
        public DefaultReflectionMode GolobalMode
        {
            get
            {
                return golobalMode;
            }

            set
            {
                golobalMode = value;
                // When this is Custom, RenderSettings uses the cubemap set through
                // CustomReflection.
                RenderSettings.defaultReflectionMode = golobalMode;
            }
        }

        private Cubemap customReflection;
        /// <summary>
        /// 自制反射图
        /// </summary>
        public Cubemap CustomReflection
        {
            get
            {
                return customReflection;
            }

            set
            {
                customReflection = value;
                RenderSettings.customReflection = value;
            }
        }

        private int reflectMode;
        /// <summary>
        /// 场景反射模式
        /// </summary>
        public int ReflectMode
        {
            get
            {
                return reflectMode;
            }

            set
            {
                reflectMode = value;
                // Only 0 selects a Custom probe; any other value, for example 2, makes the probe
                // Realtime.
                if (value == 0)
                {
                    RefectionProbeCtrl.Probe.mode = ReflectionProbeMode.Custom;
                }
                else
                {
                    RefectionProbeCtrl.Probe.mode = ReflectionProbeMode.Realtime;
                }
            }
        }
        #endregion

        /// <summary>
        /// Lights created by the Lights setter and owned by this module. They are destroyed on the
        /// next assignment of Lights or in UnloadAsset.
        /// </summary>
        private List<Light> usedLights = new List<Light>();
        /// <summary>
        /// 场景光照
        /// </summary>
        public List<StaicSkyboxLightData> Lights
        {
            get
            {
                List<StaicSkyboxLightData> lsRes = new List<StaicSkyboxLightData>();
                // Each read searches the whole scene, so lights created earlier by this module are
                // captured as well.
                Light[] ls = FindObjectsOfType<Light>();
                for(int i = 0, count = ls.Length; i < count; i++)
                {
                    // Lights whose own GameObject is switched off are skipped. A light that is
                    // present but has its component disabled is still captured, with isEnable
                    // false.
                    if (!ls[i].gameObject.activeSelf) continue;
                    StaicSkyboxLightData l = new StaicSkyboxLightData();
                    l.isEnable = ls[i].enabled;
                    l.name = ls[i].name;
                    // Position and rotation are captured in world space, while scale is local.
                    // When restored, the light objects are created without a parent, so the
                    // local scale then acts as a world value.
                    l.position = ls[i].transform.position;
                    l.rotation = ls[i].transform.eulerAngles;
                    l.scale = ls[i].transform.localScale;
                    l.lightType = ls[i].type;
                    l.range = ls[i].range;
                    l.spotAngle = ls[i].spotAngle;
                    l.color = ls[i].color;
                    l.intensity = ls[i].intensity;
                    l.bounceIntensity = ls[i].bounceIntensity;
                    l.shadowType = ls[i].shadows;
                    l.shadowStrength = ls[i].shadowStrength;
                    l.shadowResolution = ls[i].shadowResolution;
                    l.shadowBias = ls[i].shadowBias;
                    l.shadowNormalBias = ls[i].shadowNormalBias;
                    l.shadowNearPlane = ls[i].shadowNearPlane;
                    l.cookieSize = ls[i].cookieSize;
                    // The flare is recorded by its asset name, or as an empty string when there is
                    // none. On restore, this string is looked up among the keys given to AddFlare.
                    l.flareGuid = ls[i].flare==null?"": ls[i].flare.name;
                    l.renderMode = ls[i].renderMode;
                    l.cullingMask = ls[i].cullingMask;
                    lsRes.Add(l);
                }
                return lsRes;
            }
            set
            {
                //清除启用的部分
                for(int i = 0; i < usedLights.Count; i++)
                {
                    // Only lights this module created are removed. Other lights in the scene stay
                    // and are not deduplicated against the new list.
                    if (usedLights[i]) Destroy(usedLights[i].gameObject);
                }
                usedLights.Clear();


                // Each record becomes a new root GameObject holding a single Light.
                for(int i = 0, count = value.Count; i < count; i++)
                {
                    GameObject go = new GameObject(value[i].name);
                    Light l = go.AddComponent<Light>();
                    l.enabled = value[i].isEnable;
                    l.transform.position= value[i].position;
                    // The object has no parent, so local rotation and scale are the same as world
                    // values here.
                    l.transform.localEulerAngles = value[i].rotation;
                    l.transform.localScale = value[i].scale;
                    l.type = value[i].lightType;
                    l.range = value[i].range;
                    l.spotAngle = value[i].spotAngle;
                    l.color = value[i].color;
                    l.intensity = value[i].intensity;
                    l.bounceIntensity = value[i].bounceIntensity;
                    l.shadows = value[i].shadowType;
                    l.shadowStrength = value[i].shadowStrength;
                    l.shadowResolution = value[i].shadowResolution;
                    l.shadowBias = value[i].shadowBias;
                    l.shadowNormalBias = value[i].shadowNormalBias;
                    l.shadowNearPlane = value[i].shadowNearPlane;
                    l.cookieSize = value[i].cookieSize;
                    // A flare is attached only if its key was registered through AddFlare. An
                    // empty key matches only if something was registered under "".
                    if(value[i].flareGuid!=null && _flares.ContainsKey(value[i].flareGuid)) l.flare = _flares[value[i].flareGuid];
                    l.renderMode = value[i].renderMode;
                    l.cullingMask = value[i].cullingMask;
                    // The light is tracked so that the next assignment or UnloadAsset can destroy
                    // it.
                    usedLights.Add(l);
                }
            }
        }

        /// <summary>
        /// 静态天空效果控制组件
        /// </summary>
        private EffectCtrl _effectsCtrl;
        /// <summary>
        /// Created on first access, in the same way as the reflection probe controller.
        /// </summary>
        public EffectCtrl EffectsCtrl
        {
            get {
                if (_effectsCtrl == null)
                {
                    _effectsCtrl = new EffectCtrl();
                }
                return _effectsCtrl;
            }
        }

        /// <summary>
        /// 静态天空效果数据
        /// </summary>
        public List<StaticSkyEffectData> EffectsData
        {
            get
            {
                // Builds a new list from the controller on every read.
                return EffectsCtrl.GetData();
            }
        }

        //版本号
        public string Version
        {
            get
            {
                // Comes from Format.VersionStr, not from any stored field.
                return Format.VersionStr;
            }
        }

        /// <summary>
        /// 每帧更新数据
        /// </summary>
        private void LateUpdate()
        {
            // Each backing field is fed back through its own setter, so material and
            // RenderSettings values changed elsewhere are restored to the stored ones every frame.
            // Values set before the skybox material existed are also applied once it is created.
            // Reflection, probe and light settings are not part of this loop.
            Exposure = exposure;
            Rotation = rotation;
            TintColor = tintColor;

            SkyColor = skyColor;
            AmbientSource = ambientSource;
            AmbientIntensity = ambientIntensity;
            EquatorColor = equatorColor;
            GroundColor = groundColor;

            EnableFog = enableFog;
            FogColor = fogColor;
            FogMode = fogMode;
            LinearFogStart = linearFogStart;
            LinearFogEnd = linearFogEnd;
            FogDensity = fogDensity;
        }

        /// <summary>
        /// 存储每个Flare的Guid
        /// </summary>
        private Dictionary<string, Flare> _flares = new Dictionary<string, Flare>();
        /// <summary>
        /// 存储Flare
        /// </summary>
        /// <param name="flare"></param>
        public void AddFlare(string guid, Flare flare)
        {
            // The first flare registered under a key is kept, and later calls with the same key
            // are ignored.
            if (!_flares.ContainsKey(guid))
            {
                _flares.Add(guid, flare);
            }
        }

        /// <summary>
        /// 销毁组件资源
        /// </summary>
        public void UnloadAsset()
        {
            //清除材质
            if (skyboxMaterial)
            {
                // Once Unity destroys the material, the static field compares equal to null, so
                // the next Skybox assignment creates a new material.
                Destroy(skyboxMaterial);
            }
            //清除使用的光照
            for (int i = 0, count = usedLights.Count; i < count; i++)
            {
                if (usedLights[i]) Destroy(usedLights[i].gameObject);
            }
            //反射探针
            if (RefectionProbeCtrl.Probe)
            {
                // Reading RefectionProbeCtrl here creates the controller if it was never used.
                Destroy(RefectionProbeCtrl.Probe.gameObject);
            }

            // Also removes StaticSkyEffect objects this module did not create.
            ClearEffect();

            // The list is cleared after the destroy loop, so a later Lights assignment does not
            // try to destroy these lights again.
            usedLights.Clear();

            // After unloading, AddFlare must be called again before Lights is assigned, or the
            // restored lights get no flares.
            _flares.Clear();
        }

        /// <summary>
        /// 清楚静态效果
        /// </summary>
        public void ClearEffect()
        {
            // Searches the whole scene for StaticSkyEffect components and destroys each one's
            // GameObject, along with any other components on that object.
            var ls = FindObjectsOfType<StaticSkyEffect>();
            //清掉以前加入的效果
            foreach (var item in ls)
            {
                if (item) Destroy(item.gameObject);
            }
        }
    }
}
