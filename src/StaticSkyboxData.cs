/*
 * The JSON shape of a static skybox: format version, sky material values, ambient, fog and
 * reflection settings, then lights and effects. Choices such as ambientSource, fogMode and
 * reflectMode are plain ints. The hdr, golobalRefGuid, customCubmapGuid, flareGuid and effect guid
 * fields are asset ids for the loader. LoadByJson forwards to
 * StaticSkyboxDataManager.AnalysisString.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace quadario.Weather.StaticSkybox
{
    /// <summary>
    /// 静态天空盒数据
    /// </summary>
    [Serializable]
    public class StaticSkyboxData
    {
        public string version;
        public string name;
        public string hdr;
        public string skybox;
        public Color tintColor;
        public float exposure;
        public float rotation;

        public int ambientSource;
        public float ambientIntensity;
        public Color skyColor;
        public Color equatorColor;
        public Color groundColor;

        public bool enableFog;
        public Color fogColor;
        public int fogMode;
        public float fogDensity;
        public float linearFogStart;
        public float linearFogEnd;

        public bool enableRef;
        public int reflectMode;
        public int refResolution;
        public float refIntensity;
        public int refBounces;
        public DefaultReflectionMode golobalMode;
        public string golobalRefGuid;
        public ReflectionProbeData reflectionProbeData;

        /// <summary>
        /// Empty rather than null by default, so data without lights or effects still has lists to
        /// walk.
        /// </summary>
        public List<StaicSkyboxLightData> lights = new List<StaicSkyboxLightData>();
        public List<StaticSkyEffectData> effects = new List<StaticSkyEffectData>();

        public static StaticSkyboxData LoadByJson(string json)
        {
            return StaticSkyboxDataManager.AnalysisString(json);
        }
    }
}
