/*
 * Exposes a loaded StaticSkyboxModule through the IWeatherControl interface as a set of
 * properties, plus conversion to and from StaticSkyboxData. Most properties pass straight through
 * to the module, but a few setters first clamp their input into a fixed range. GetData assembles a
 * data object from the module's current values, and UpdateData writes a data object back; the
 * untyped interface methods forward to these two. The module comes from the constructor and is
 * never replaced, so every member acts on the same instance.
 */
using quadario.Weather.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace quadario.Weather.StaticSkybox
{
    public class StaticSkyboxControl : IWeatherControl<StaticSkyboxData>
    {
        StaticSkyboxModule _module;
        public List<StaticSkyEffectData> effects;
        /// <summary>
        /// Names the data type that GetData returns and UpdateData accepts.
        /// </summary>
        public Type dataType { get { return typeof(StaticSkyboxData); } }
        /// <summary>
        /// Every property dereferences the module, and only UpdateData checks it for null.
        /// </summary>
        public StaticSkyboxControl(StaticSkyboxModule module)
        {
            _module = module;
        }

        public StaticSkyboxModule staticSkyboxModule => _module;

        /// <summary>
        /// Write-only: the cubemap goes to the module, while its id is tracked separately through
        /// SkyboxId or SkyboxPath.
        /// </summary>
        public Cubemap Skybox
        {
            set
            {
                _module.Skybox = value;
            }
        }

        /// <summary>
        /// SkyboxId and SkyboxPath are two names for the same module value.
        /// </summary>
        public string SkyboxId
        {
            set { _module.SkyboxPath = value; }
            get { return _module.SkyboxPath; }
        }

        public string SkyboxPath
        {
            get { return _module.SkyboxPath; }
            set { _module.SkyboxPath = value; }
        }

        public float Exposure
        {
            get { return _module.Exposure; }
            set
            {
                // Clamped to 0..8, so 10 becomes 8 and -1 becomes 0. NaN fails both comparisons
                // and passes through unchanged.
                if (value > 8)
                    value = 8;
                else if (value < 0)
                    value = 0;

                _module.Exposure = value;
            }
        }
        public float Rotation
        {
            get { return _module.Rotation; }
            set
            {
                // Clamped to 0..359 degrees, so 360 is stored as 359 rather than wrapping to 0.
                if (value > 359)
                    value = 359;
                else if (value < 0)
                    value = 0;

                _module.Rotation = value;
            }
        }

        public Color TintColor
        {
            get { return _module.TintColor; }
            set { _module.TintColor = value; }
        }

        public List<StaicSkyboxLightData> Lights
        {
            get { return _module.Lights; }
            set { _module.Lights = value; }
        }

        public int AmbientSource
        {
            get { return _module.AmbientSource; }
            set
            {
                // Clamped to the range 0..2, so 5 becomes 2.
                if (value > 2)
                    value = 2;
                else if (value < 0)
                    value = 0;
                _module.AmbientSource = value;
            }
        }

        public float AmbientIntensity
        {
            get { return _module.AmbientIntensity; }
            set
            {
                // Uses the same 0..8 clamp as Exposure.
                if (value > 8)
                    value = 8;
                else if (value < 0)
                    value = 0;
                _module.AmbientIntensity = value;
            }
        }

        public Color SkyColor
        {
            get { return _module.SkyColor; }
            set { _module.SkyColor = value; }
        }

        public Color EquatorColor
        {
            get { return _module.EquatorColor; }
            set { _module.EquatorColor = value; }
        }

        public Color GroundColor
        {
            get { return _module.GroundColor; }
            set { _module.GroundColor = value; }
        }

        public bool EnableFog
        {
            get { return _module.EnableFog; }
            set { _module.EnableFog = value; }
        }

        public Color FogColor
        {
            get { return _module.FogColor; }
            set { _module.FogColor = value; }
        }

        public int FogMode
        {
            get { return _module.FogMode; }
            set
            {
                // Clamped to 0..2, like AmbientSource.
                if (value > 2)
                    value = 2;

                else if (value < 0)
                    value = 0;

                _module.FogMode = value;
            }
        }

        public float LinearFogStart
        {
            get { return _module.LinearFogStart; }
            set { _module.LinearFogStart = value; }
        }

        public float LinearFogEnd
        {
            get { return _module.LinearFogEnd; }
            set { _module.LinearFogEnd = value; }
        }
        public float FogDensity
        {
            get { return _module.FogDensity; }
            set { _module.FogDensity = value; }
        }

        public ReflectionProbeController RefectionProbeCtrl
        {
            get { return _module.RefectionProbeCtrl; }
        }

        public ReflectionProbeData ReflectionProbeData
        {
            get { return _module.ReflectionProbeData; }
        }

        public bool EnableReflect
        {
            get { return _module.EnableReflect; }
            set { _module.EnableReflect = value; }
        }

        public int ReflectMode
        {
            get { return _module.ReflectMode; }
            set { _module.ReflectMode = value; }
        }
        public int RefResolution
        {
            get { return _module.RefResolution; }
            set { _module.RefResolution = value; }
        }

        /// <summary>
        /// These members are read-only here. Effect records change only through the module, and the
        /// global reflection values change through UpdateData.
        /// </summary>
        public List<StaticSkyEffectData> Effects { get { return _module.EffectsData; } }
        public EffectCtrl effectCtrl { get { return _module.EffectsCtrl; } }
        public DefaultReflectionMode golobalMode { get { return _module.GolobalMode; } }
        public string golobalRefGuid { get { return _module.GolobalRefGuid; } }

        public StaticSkyboxData GetData()
        {
            // Both hdr and skybox take the module's SkyboxPath, so the two fields match in the
            // output.
            StaticSkyboxData data = new StaticSkyboxData
            {
                name = _module.name,
                hdr = _module.SkyboxPath,
                tintColor = _module.TintColor,
                exposure = _module.Exposure,
                rotation = _module.Rotation,
                lights = _module.Lights,
                ambientSource = _module.AmbientSource,
                skybox = _module.SkyboxPath,
                ambientIntensity = _module.AmbientIntensity,

                skyColor = _module.SkyColor,
                equatorColor = _module.EquatorColor,
                groundColor = _module.GroundColor,

                enableFog = _module.EnableFog,
                fogColor = _module.FogColor,
                fogMode = _module.FogMode,
                fogDensity = _module.FogDensity,
                linearFogStart = _module.LinearFogStart,
                linearFogEnd = _module.LinearFogEnd,

                golobalRefGuid = _module.GolobalRefGuid,
                enableRef = _module.EnableReflect,
                reflectMode = _module.ReflectMode,
                golobalMode = _module.GolobalMode,
                effects = _module.EffectsData,
                refResolution = _module.RefResolution,
                refIntensity = _module.RefIntensity,
                refBounces = _module.RefBounces,

                version = _module.Version
            };

            // Probe settings are included only when reflection is on; otherwise
            // reflectionProbeData keeps StaticSkyboxData's default.
            if (data.enableRef)
            {
                data.reflectionProbeData = _module.ReflectionProbeData;
            }

            return data;
        }

        public void UpdateData(StaticSkyboxData staticSkyboxData)
        {
            // A missing module or missing data leaves the module untouched.
            if (_module == null || staticSkyboxData == null)
                return;

            // Values go straight to the module, bypassing this class's clamps; an exposure of 12
            // in the data reaches the module as 12. Only hdr is read for the path, and the data's
            // skybox field, effects, reflectionProbeData and version are not applied here.
            _module.name = staticSkyboxData.name;
            _module.SkyboxPath = staticSkyboxData.hdr;
            _module.TintColor = staticSkyboxData.tintColor;
            _module.Exposure = staticSkyboxData.exposure;
            _module.Rotation = staticSkyboxData.rotation;
            _module.Lights = staticSkyboxData.lights;
            _module.AmbientSource = staticSkyboxData.ambientSource;
            _module.AmbientIntensity = staticSkyboxData.ambientIntensity;
            _module.EquatorColor = staticSkyboxData.equatorColor;
            _module.GroundColor = staticSkyboxData.groundColor;
            _module.SkyColor = staticSkyboxData.skyColor;

            _module.EnableFog = staticSkyboxData.enableFog;
            _module.FogColor = staticSkyboxData.fogColor;
            _module.FogMode = staticSkyboxData.fogMode;
            _module.FogDensity = staticSkyboxData.fogDensity;
            _module.LinearFogStart = staticSkyboxData.linearFogStart;
            _module.LinearFogEnd = staticSkyboxData.linearFogEnd;

            // Only the reflection flags and numbers are copied here; the probe's own settings and
            // the cubemaps are applied by StaticSkyboxResourceBuilder during loading.
            _module.EnableReflect = staticSkyboxData.enableRef;
            _module.ReflectMode = staticSkyboxData.reflectMode;
            _module.RefResolution = staticSkyboxData.refResolution;
            _module.RefIntensity = staticSkyboxData.refIntensity;
            _module.RefBounces = staticSkyboxData.refBounces;

            _module.GolobalRefGuid = staticSkyboxData.golobalRefGuid;
            _module.GolobalMode = staticSkyboxData.golobalMode;
        }

        object IWeatherControl.GetData()
        {
            // Returns a new data object on every call.
            return this.GetData();
        }

        void IWeatherControl.UpdateData(System.Object data)
        {
            // Data of another type becomes null through the as cast, and the null check then
            // ignores it.
            UpdateData(data as StaticSkyboxData);
        }
    }

}
