using System;
using System.Collections.Generic;
using quadario.Weather.Common;
using quadario.Weather.StaticSkybox;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

// The scene, the builder and the asset loader are the engine's and the game's: one for all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StaticSkybox.Tests
{
    /// <summary>
    /// The game's asset loader, in memory; with Defer set it calls back only when RunDeferred is called.
    /// </summary>
    public class MemoryAssets : IAssetManager
    {
        public readonly Dictionary<string, object> Items = new Dictionary<string, object>();
        public readonly List<Action> Deferred = new List<Action>();
        public bool Defer;

        public void Load(ResType resType, string id, Action<AsyncResult<object>> callback, Action<float> progress)
        {
            void Answer() => callback(id != null && Items.TryGetValue(id, out var item)
                ? AsyncResult<object>.GetSuccess(item)
                : AsyncResult<object>.GetFailed("no asset " + id));
            if (Defer) Deferred.Add(Answer); else Answer();
        }

        public void RunDeferred()
        {
            Defer = false;
            while (Deferred.Count > 0)
            {
                var answer = Deferred[0];
                Deferred.RemoveAt(0);
                answer();
            }
        }
    }

    public abstract class SkyTest : IDisposable
    {
        protected static readonly MemoryAssets Assets = new MemoryAssets();
        protected static readonly StaticSkyboxBuilder Builder;

        static SkyTest()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            foreach (var id in new[] { "day.exr", "night.exr", "probe.exr", "global.exr" })
                Assets.Items[id] = new Cubemap { name = id };
            Assets.Items["sun.flare"] = new Flare { name = "sun.flare" };
            Assets.Items["clouds.prefab"] = new GameObject("clouds.prefab");
            Assets.Items["rain.prefab"] = new GameObject("rain.prefab");
            WeatherBuilder.assetManager = Assets;
            Builder = WeatherBuilder.Get<StaticSkyboxBuilder>();
        }

        protected SkyTest()
        {
            Assets.Defer = false;
            Assets.Deferred.Clear();
        }

        public void Dispose() => Builder.Close();

        protected static StaticSkyboxData Data() => new StaticSkyboxData
        {
            version = Format.VersionStr, name = "day", hdr = "day.exr",
            exposure = 1.5f, rotation = 90, tintColor = new Color(0.5f, 0.5f, 0.5f, 1),
            ambientSource = 1, ambientIntensity = 2, skyColor = new Color(0, 0, 1, 1),
            enableFog = true, fogMode = 2, fogColor = new Color(1, 1, 1, 1), fogDensity = 0.05f,
            enableRef = true, reflectMode = 0, golobalMode = DefaultReflectionMode.Custom, golobalRefGuid = "global.exr",
            reflectionProbeData = new ReflectionProbeData { customCubmapGuid = "probe.exr", intensity = 0.5f },
            lights =
            {
                new StaicSkyboxLightData { name = "Sun", isEnable = true, lightType = LightType.Directional, intensity = 1.2f, flareGuid = "sun.flare" },
                new StaicSkyboxLightData { name = "Fill", isEnable = true, lightType = LightType.Point, intensity = 0.3f }
            },
            effects = { new StaticSkyEffectData { guid = "clouds.prefab", position = new Vector3(0, 10, 0), isBindCamera = true } }
        };

        /// <summary>Serves the data as saved JSON under the id.</summary>
        protected static string Serve(string id, StaticSkyboxData data)
        {
            Assets.Items[id] = JsonUtility.ToJson(data);
            return id;
        }

        protected static StaticSkyboxControl Open(string id)
        {
            AsyncResult<IWeatherControl> result = null;
            Builder.Open(id, r => result = r);
            Assert.True(result.IsSuccess, result.ErrorMsg);
            return (StaticSkyboxControl)result.Object;
        }
    }
}
