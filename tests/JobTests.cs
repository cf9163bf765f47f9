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

namespace StaticSkybox.Tests
{
    public class JobTests : SkyTest
    {
        [Fact]
        public void Open_shows_the_saved_skybox()
        {
            var control = Open(Serve("sky", Data()));

            var material = RenderSettings.skybox;
            Assert.Same(Assets.Items["day.exr"], material.GetTexture("_Tex"));
            Assert.Equal(1.5f, material.GetFloat("_Exposure"));
            Assert.Equal(90f, material.GetFloat("_Rotation"));
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), material.GetColor("_Tint"));
            Assert.Equal(AmbientMode.Trilight, RenderSettings.ambientMode);
            Assert.Equal(new Color(0, 0, 1, 1), RenderSettings.ambientLight);
            Assert.True(RenderSettings.fog);
            Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
            Assert.Equal(DefaultReflectionMode.Custom, RenderSettings.defaultReflectionMode);
            Assert.Same(Assets.Items["global.exr"], RenderSettings.customReflection);

            var lights = Object.FindObjectsOfType<Light>().ToDictionary(l => l.name);
            Assert.Equal(new[] { "Fill", "Sun" }, lights.Keys.OrderBy(k => k));
            Assert.Same(Assets.Items["sun.flare"], lights["Sun"].flare);
            Assert.Equal(0.3f, lights["Fill"].intensity);

            var effect = Assert.Single(Object.FindObjectsOfType<StaticSkyEffect>());
            Assert.Equal("clouds.prefab", effect.guid);
            Assert.Same(Camera.main.transform, effect.transform.parent);
            Assert.Equal(new Vector3(0, 10, 0), effect.transform.localPosition);

            Assert.Same(Assets.Items["probe.exr"], control.RefectionProbeCtrl.Probe.customBakedTexture);
            Assert.Equal(0.5f, control.RefectionProbeCtrl.Probe.intensity);
        }

        [Fact]
        public void Open_reports_an_unknown_id_or_a_failed_asset_once_also_for_newer_data()
        {
            var breaks = new Action<StaticSkyboxData>[]
            {
                d => d.hdr = "missing.exr",
                d => d.golobalRefGuid = "missing.exr",
                d => d.lights[0].flareGuid = "missing.flare",
                d => d.effects[0].guid = "missing.prefab",
            };
            foreach (var id in new[] { "unknown" }.Concat(breaks.Select((b, i) => { var d = Data(); b(d); return Serve("broken" + i, d); })))
            {
                var results = new List<AsyncResult<IWeatherControl>>();
                Builder.Open(id, results.Add);
                Assert.False(Assert.Single(results).IsSuccess);
            }

            var newer = Data();
            newer.version = "99.0.0";
            AsyncResult<IWeatherControl> refused = null;
            Builder.Open(Serve("newer", newer), r => refused = r);
            Assert.Contains("99.0.0", refused.ErrorMsg);
        }

        [Fact]
        public void Setters_clamp_and_a_frame_puts_the_values_back_into_RenderSettings()
        {
            var control = Open(Serve("sky", Data()));

            control.Exposure = 9.5f;
            control.Rotation = -10;
            control.AmbientSource = 5;
            control.AmbientIntensity = 9;
            control.FogMode = -3;
            Assert.Equal(8f, control.Exposure);
            Assert.Equal(8f, RenderSettings.skybox.GetFloat("_Exposure"));
            Assert.Equal(0f, RenderSettings.skybox.GetFloat("_Rotation"));
            Assert.Equal(AmbientMode.Flat, RenderSettings.ambientMode);
            Assert.Equal(8f, RenderSettings.ambientIntensity);
            Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
            control.Rotation = 370;
            Assert.Equal(359f, RenderSettings.skybox.GetFloat("_Rotation"));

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

                Assets.Items["saved"] = saved;
                Assert.Equal(saved, JsonUtility.ToJson(Open("saved").GetData()));
                Assert.Equal(3f, RenderSettings.skybox.GetFloat("_Exposure"));
                Assert.Equal(data.effects.Count, Object.FindObjectsOfType<StaticSkyEffect>().Length);
                Builder.Close();
            }

            var module = new GameObject("Module").AddComponent<StaticSkyboxModule>();
            Assert.NotNull(module.ReflectionProbeData);
            module.UnloadAsset();
            Object.DestroyImmediate(module.gameObject);
        }

        [Fact]
        public void UpdateData_through_IWeatherControl_applies_skybox_data_and_ignores_other_types()
        {
            IWeatherControl control = Open(Serve("sky", Data()));
            var data = (StaticSkyboxData)control.GetData();
            data.exposure = 2.5f;
            data.enableFog = false;
            data.lights.RemoveAt(1);

            control.UpdateData("not skybox data");
            Assert.Equal(1.5f, RenderSettings.skybox.GetFloat("_Exposure"));
            control.UpdateData(data);
            Assert.Equal(2.5f, RenderSettings.skybox.GetFloat("_Exposure"));
            Assert.False(RenderSettings.fog);
            Assert.Equal("Sun", Assert.Single(Object.FindObjectsOfType<Light>()).name);

            var turned = new GameObject("Turned");
            turned.transform.localEulerAngles = new Vector3(0, 90, 0);
            var lamp = new GameObject("Lamp").AddComponent<Light>();
            lamp.transform.parent = turned.transform;
            data = (StaticSkyboxData)control.GetData();
            Object.DestroyImmediate(turned);
            Object.DestroyImmediate(lamp.gameObject);
            Assert.Equal(new Vector3(0, 90, 0), data.lights.Single(l => l.name == "Lamp").rotation);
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
            // A failed Open of another test leaves its scene settings to be given back first.
            Open(Serve("sky", Data()));
            Builder.Close();
            var sceneSky = new Material(Shader.Find("Skybox/Cubemap"));
            RenderSettings.skybox = sceneSky;
            RenderSettings.fog = false;
            RenderSettings.ambientIntensity = 0.5f;
            RenderSettings.customReflection = null;

            Open("sky");
            var material = RenderSettings.skybox;
            Builder.LoadEffect("rain.prefab");
            Builder.Close();

            Assert.False(material);
            Assert.Empty(Object.FindObjectsOfType<Light>());
            Assert.Empty(Object.FindObjectsOfType<ReflectionProbe>());
            Assert.Empty(Object.FindObjectsOfType<StaticSkyEffect>());
            Assert.Same(sceneSky, RenderSettings.skybox);
            Assert.False(RenderSettings.fog);
            Assert.Equal(0.5f, RenderSettings.ambientIntensity);
            Assert.Null(RenderSettings.customReflection);
        }

        [Fact]
        public void A_load_in_flight_is_cancelled_by_Close_and_by_a_newer_Open()
        {
            const string cancelled = "加载过程被另一个加载取消/中途被关闭";
            var results = new List<AsyncResult<IWeatherControl>>();
            Assets.Defer = true;
            Builder.Open(Serve("sky", Data()), results.Add);
            Builder.Close();
            Assets.RunDeferred();
            Assert.Equal(cancelled, Assert.Single(results).ErrorMsg);

            AsyncResult<IWeatherControl> older = null, newer = null;
            Assets.Defer = true;
            Builder.Open("sky", r => older = r);
            EngineLoop.RunFrame();
            Builder.Open("sky", r => newer = r);
            Assets.RunDeferred();
            Assert.Equal(cancelled, older.ErrorMsg);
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
