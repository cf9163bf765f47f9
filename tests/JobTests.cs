/*
 * xUnit tests that drive the registered StaticSkyboxBuilder with MemoryAssets as the game's
 * loader. Skybox data is served as JSON under an id, then opened, changed, saved and closed, and
 * the scene and RenderSettings are checked after each step. One builder, camera and asset table
 * serve all tests. The constructor drops held answers and Dispose closes the builder, so each test
 * starts with no skybox open. Only the cancellation test holds answers with Defer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using quadario.Weather.Common;
using quadario.Weather.StaticSkybox;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using Object = UnityEngine.Object;

// The scene, the builder and the asset loader are the engine's and the game's: one for all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StaticSkybox.Tests
{
    // The game's asset loader; with Defer set it calls back only in RunDeferred.
    public class MemoryAssets : IAssetManager
    {
        /// <summary>
        /// Assets by id. Skybox data is kept as its JSON string (see Serve), and textures, flares
        /// and prefabs as the objects handed back.
        /// </summary>
        public readonly Dictionary<string, object> Items = new Dictionary<string, object>();
        public readonly List<Action> Deferred = new List<Action>();
        public bool Defer;

        public void Load(ResType resType, string id, Action<AsyncResult<object>> callback, Action<float> progress)
        {
            // The null check comes first because a Dictionary throws on a null key. A missing id
            // fails with a message instead of giving a null asset.
            void Answer() => callback(id != null && Items.TryGetValue(id, out var item)
                ? AsyncResult<object>.GetSuccess(item) : AsyncResult<object>.GetFailed("no asset " + id));
            if (Defer) Deferred.Add(Answer); else Answer();
        }

        /// <summary>
        /// Defer is cleared first, so a load requested from inside an answer is served at once
        /// instead of joining the list being run.
        /// </summary>
        public void RunDeferred()
        {
            Defer = false;
            foreach (var answer in Deferred.ToArray()) answer();
            Deferred.Clear();
        }
    }

    public class JobTests : IDisposable
    {
        const string Cancelled = "加载过程被另一个加载取消/中途被关闭";
        static readonly MemoryAssets Assets = new MemoryAssets();
        static readonly StaticSkyboxBuilder Builder;

        /// <summary>
        /// Runs once for all tests. It puts a camera in the scene for Camera.main and fills the
        /// asset table with four cubemaps, a flare and two prefab objects. The loader is installed
        /// before the builder is fetched.
        /// </summary>
        static JobTests()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            foreach (var id in new[] { "day.exr", "night.exr", "probe.exr", "global.exr" }) Assets.Items[id] = new Cubemap();
            Assets.Items["sun.flare"] = new Flare();
            Assets.Items["clouds.prefab"] = new GameObject("clouds.prefab");
            Assets.Items["rain.prefab"] = new GameObject("rain.prefab");
            WeatherBuilder.assetManager = Assets;
            Builder = WeatherBuilder.Get<StaticSkyboxBuilder>();
        }

        public JobTests() => Assets.Deferred.Clear();

        public void Dispose() => Builder.Close();

        /// <summary>
        /// A full skybox: ambientSource 1 (Trilight), fog on, a custom global reflection, and a
        /// probe with its own cubemap. It has two lights, of which only Sun has a flare, and one
        /// camera-bound effect 10 units up.
        /// </summary>
        static StaticSkyboxData Data() => new StaticSkyboxData
        {
            version = Format.VersionStr, hdr = "day.exr", exposure = 1.5f, rotation = 90,
            ambientSource = 1, enableFog = true, fogColor = new Color(1, 1, 1, 1),
            enableRef = true, golobalMode = DefaultReflectionMode.Custom, golobalRefGuid = "global.exr",
            reflectionProbeData = new ReflectionProbeData { customCubmapGuid = "probe.exr", intensity = 0.5f },
            lights =
            {
                new StaicSkyboxLightData { name = "Sun", isEnable = true, intensity = 1.2f, flareGuid = "sun.flare" },
                new StaicSkyboxLightData { name = "Fill", isEnable = true, intensity = 0.3f }
            },
            effects = { new StaticSkyEffectData { guid = "clouds.prefab", position = new Vector3(0, 10, 0), isBindCamera = true } }
        };

        static string Serve(string id, StaticSkyboxData data)
        {
            Assets.Items[id] = JsonUtility.ToJson(data);
            return id;
        }

        /// <summary>
        /// result is set inside Builder.Open only because the loader answers at once while Defer is
        /// off.
        /// </summary>
        static StaticSkyboxControl Open(string id)
        {
            AsyncResult<IWeatherControl> result = null;
            Builder.Open(id, r => result = r);
            Assert.True(result.IsSuccess, result.ErrorMsg);
            return (StaticSkyboxControl)result.Object;
        }

        [Fact]
        public void Open_shows_the_saved_skybox()
        {
            var control = Open(Serve("sky", Data()));

            var material = RenderSettings.skybox;
            // hdr day.exr becomes the material's _Tex, and exposure 1.5 becomes its _Exposure.
            Assert.Same(Assets.Items["day.exr"], material.GetTexture("_Tex"));
            Assert.Equal(1.5f, material.GetFloat("_Exposure"));
            Assert.Equal(AmbientMode.Trilight, RenderSettings.ambientMode);
            Assert.Same(Assets.Items["global.exr"], RenderSettings.customReflection);
            var lights = Object.FindObjectsOfType<Light>();
            Assert.Equal(new[] { "Sun", "Fill" }, lights.Select(l => l.name));
            Assert.Same(Assets.Items["sun.flare"], lights[0].flare);
            var effect = Assert.Single(Object.FindObjectsOfType<StaticSkyEffect>());
            // isBindCamera parents the effect to the main camera, so its saved position (0, 10, 0)
            // is its local position there.
            Assert.Same(Camera.main.transform, effect.transform.parent);
            Assert.Equal(new Vector3(0, 10, 0), effect.transform.localPosition);
            Assert.Same(Assets.Items["probe.exr"], control.RefectionProbeCtrl.Probe.customBakedTexture);
        }

        [Fact]
        public void Open_reports_an_unknown_id_a_failed_asset_or_newer_data_once()
        {
            // Each entry breaks one thing in good data: a missing sky texture, global reflection
            // cubemap, flare or effect asset, or a version above 1.0.0. An id with no data is
            // added last.
            var breaks = new Action<StaticSkyboxData>[]
            {
                d => d.hdr = "missing.exr",
                d => d.golobalRefGuid = "missing.exr",
                d => d.lights[0].flareGuid = "missing.flare",
                d => d.effects[0].guid = "missing.prefab",
                d => d.version = "99.0.0",
            };
            foreach (var id in breaks.Select((b, i) => { var d = Data(); b(d); return Serve("broken" + i, d); }).Append("unknown"))
            {
                var results = new List<AsyncResult<IWeatherControl>>();
                // results.Add records every callback, so Assert.Single fails whether the failure
                // comes twice or never.
                Builder.Open(id, results.Add);
                Assert.False(Assert.Single(results).IsSuccess);
            }
        }

        [Fact]
        public void Setters_clamp_and_a_frame_puts_the_values_back_into_RenderSettings()
        {
            var control = Open(Serve("sky", Data()));
            // Out of range: exposure 9.5 is held at 8, rotation -10 at 0, ambient source 5 at Flat
            // and fog mode -3 at Linear.
            control.Exposure = 9.5f;
            control.Rotation = -10;
            control.AmbientSource = 5;
            control.FogMode = -3;
            Assert.Equal(8f, RenderSettings.skybox.GetFloat("_Exposure"));
            Assert.Equal(0f, RenderSettings.skybox.GetFloat("_Rotation"));
            Assert.Equal(AmbientMode.Flat, RenderSettings.ambientMode);
            Assert.Equal(FogMode.Linear, RenderSettings.fogMode);

            // RenderSettings is changed outside the control, and the next frame's LateUpdate
            // writes the data's white fog colour back.
            RenderSettings.fogColor = new Color(1, 0, 0, 1);
            EngineLoop.RunFrame();
            Assert.Equal(new Color(1, 1, 1, 1), RenderSettings.fogColor);
        }

        [Fact]
        public void A_save_opens_again_to_the_same_scene_also_with_no_effects()
        {
            var noEffects = Data();
            noEffects.effects.Clear();
            foreach (var data in new[] { Data(), noEffects })
            {
                var control = Open(Serve("sky", data));
                control.Exposure = 3;
                string saved = JsonUtility.ToJson(control.GetData());
                Builder.Close();
                // The save is served under a new id and reopened. That skybox's own save must
                // match the first string and keep exposure 3.
                Assert.Equal(saved, JsonUtility.ToJson(Open(Serve("saved", JsonUtility.FromJson<StaticSkyboxData>(saved))).GetData()));
                Assert.Equal(3f, RenderSettings.skybox.GetFloat("_Exposure"));
                Assert.Equal(data.effects.Count, Object.FindObjectsOfType<StaticSkyEffect>().Length);
                Builder.Close();
            }

            // A module added by hand, not by Open, already has probe data and can unload and be
            // destroyed.
            var module = new GameObject("Module").AddComponent<StaticSkyboxModule>();
            Assert.NotNull(module.ReflectionProbeData);
            module.UnloadAsset();
            Object.DestroyImmediate(module.gameObject);
        }

        [Fact]
        public void UpdateData_through_IWeatherControl_applies_skybox_data_and_ignores_other_types()
        {
            IWeatherControl control = Open(Serve("sky", Data()));
            // A light the scene adds under a parent turned 90 degrees is saved with its world
            // rotation. In the stub, that rotation is the parent's angles plus the light's own.
            var turned = new GameObject("Turned");
            turned.transform.localEulerAngles = new Vector3(0, 90, 0);
            var lamp = new GameObject("Lamp").AddComponent<Light>();
            lamp.transform.parent = turned.transform;
            var data = (StaticSkyboxData)control.GetData();
            Object.DestroyImmediate(turned);
            Object.DestroyImmediate(lamp.gameObject);
            Assert.Equal(new Vector3(0, 90, 0), data.lights.Single(l => l.name == "Lamp").rotation);

            data.exposure = 2.5f;
            data.lights.RemoveRange(1, 2);
            // Data of another type changes nothing, so exposure stays 1.5. Skybox data is then
            // applied and the lights are rebuilt from its list.
            control.UpdateData("not skybox data");
            Assert.Equal(1.5f, RenderSettings.skybox.GetFloat("_Exposure"));
            control.UpdateData(data);
            Assert.Equal(2.5f, RenderSettings.skybox.GetFloat("_Exposure"));
            Assert.Equal("Sun", Assert.Single(Object.FindObjectsOfType<Light>()).name);
        }

        [Fact]
        public void LoadEffect_adds_a_tagged_effect_that_a_save_lists()
        {
            var control = Open(Serve("sky", Data()));
            Builder.LoadEffect("rain.prefab");
            Builder.LoadEffect("unknown.prefab");
            Assert.Equal(new[] { "clouds.prefab", "rain.prefab" }, control.GetData().effects.Select(e => e.guid));
        }

        [Fact]
        public void SkyboxLocalPath_puts_a_loaded_picture_on_the_sky_and_a_failed_one_keeps_it()
        {
            var module = Open(Serve("sky", Data())).staticSkyboxModule;
            module.SkyboxLocalPath = "night.exr";
            Assert.Same(Assets.Items["night.exr"], RenderSettings.skybox.GetTexture("_Tex"));
            module.SkyboxLocalPath = "missing.exr";
            Assert.Same(Assets.Items["night.exr"], RenderSettings.skybox.GetTexture("_Tex"));
        }

        [Fact]
        public void Close_removes_the_skybox_and_gives_the_scene_its_settings_back()
        {
            // Before Open the scene has its own skybox, no fog and no custom reflection, each
            // different from the weather's. This lets the asserts after Close tell a restore from
            // a leftover.
            var sceneSky = new Material(Shader.Find("Skybox/Cubemap"));
            RenderSettings.skybox = sceneSky;
            RenderSettings.fog = false;
            RenderSettings.customReflection = null;

            Open(Serve("sky", Data()));
            var material = RenderSettings.skybox;
            Builder.LoadEffect("rain.prefab");
            Builder.Close();

            Assert.False(material);
            Assert.Empty(Object.FindObjectsOfType<Light>());
            Assert.Empty(Object.FindObjectsOfType<ReflectionProbe>());
            Assert.Empty(Object.FindObjectsOfType<StaticSkyEffect>());
            Assert.Same(sceneSky, RenderSettings.skybox);
            Assert.False(RenderSettings.fog);
            Assert.Null(RenderSettings.customReflection);
        }

        [Fact]
        public void A_load_in_flight_is_cancelled_by_Close_and_by_a_newer_Open()
        {
            AsyncResult<IWeatherControl> closed = null, older = null, newer = null;
            Assets.Defer = true;
            // With answers held, Close comes before the data arrives, and the late answer reports
            // the cancel instead of opening.
            Builder.Open(Serve("sky", Data()), r => closed = r);
            Builder.Close();
            Assets.RunDeferred();
            Assert.Equal(Cancelled, closed.ErrorMsg);

            Assets.Defer = true;
            Builder.Open("sky", r => older = r);
            // RunFrame moves Time.time on by a frame, so the two Opens start at different times.
            EngineLoop.RunFrame();
            Builder.Open("sky", r => newer = r);
            // Both held loads are answered now in the order asked: the older one reports the
            // cancel and the newer one opens.
            Assets.RunDeferred();
            Assert.Equal(Cancelled, older.ErrorMsg);
            Assert.True(newer.IsSuccess);
        }

        [Fact]
        public void DataManager_reads_a_file_or_a_string_and_a_missing_file_gives_null()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, JsonUtility.ToJson(Data()));
            Assert.Equal("day.exr", StaticSkyboxDataManager.AnalysisJson(path).hdr);
            Assert.Equal(2, StaticSkyboxDataManager.AnalysisString(File.ReadAllText(path)).lights.Count);
            Assert.Null(StaticSkyboxDataManager.AnalysisJson(path + ".missing"));
            File.Delete(path);
        }
    }
}
