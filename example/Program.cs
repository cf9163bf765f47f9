// The host's part, as the Unity game does it: a scene with a main camera, an asset loader over
// the skybox/ folder, then open a skybox, run a frame, show it, save it and close it.
using System;
using System.IO;
using quadario.Weather.Common;
using quadario.Weather.StaticSkybox;
using UnityEngine;

class FolderAssetManager : IAssetManager
{
    private readonly string folder;

    public FolderAssetManager(string folder)
    {
        this.folder = folder;
    }

    public void Load(ResType resType, string id, Action<AsyncResult<object>> callback, Action<float> progress)
    {
        string path = resType switch
        {
            ResType.SKYBOX_DATA => Path.Combine(folder, id + ".json"),
            ResType.Picture_CubeMap => id,
            _ => Path.Combine(folder, id ?? "")
        };
        if (!File.Exists(path))
        {
            callback(AsyncResult<object>.GetFailed("file not found: " + path));
            return;
        }
        object asset = resType switch
        {
            ResType.SKYBOX_DATA => File.ReadAllText(path),
            ResType.FLARE => new Flare { name = id },
            ResType.SKY_EFFECT => new GameObject(id),
            _ => new Cubemap { name = id }
        };
        callback(AsyncResult<object>.GetSuccess(asset));
    }
}

static class Program
{
    static int Main(string[] args)
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        WeatherBuilder.assetManager = new FolderAssetManager(Path.Combine(AppContext.BaseDirectory, "skybox"));
        var builder = WeatherBuilder.Get<StaticSkyboxBuilder>();

        string id = args.Length > 0 ? args[0] : "demo";
        AsyncResult<IWeatherControl> opened = null;
        builder.Open(id, result => opened = result);
        if (!opened.IsSuccess)
        {
            Console.WriteLine("Open " + id + " failed: " + opened.ErrorMsg);
            return 1;
        }
        EngineLoop.RunFrame();

        Console.WriteLine("== the scene with skybox " + id + " ==");
        var material = RenderSettings.skybox;
        Console.WriteLine($"skybox: {material.name} _Tex={material.GetTexture("_Tex")?.name} _Exposure={material.GetFloat("_Exposure")} _Rotation={material.GetFloat("_Rotation")} _Tint={material.GetColor("_Tint")}");
        PrintSettings();
        foreach (var light in UnityEngine.Object.FindObjectsOfType<Light>())
            Console.WriteLine($"light: {light.name} {light.type} color={light.color} intensity={light.intensity} position={light.transform.position} flare={light.flare?.name}");
        foreach (var effect in UnityEngine.Object.FindObjectsOfType<StaticSkyEffect>())
            Console.WriteLine($"effect: {effect.guid} under={effect.transform.parent?.name} localPosition={effect.transform.localPosition}");
        foreach (var probe in UnityEngine.Object.FindObjectsOfType<ReflectionProbe>())
            Console.WriteLine($"reflection probe: mode={probe.mode} enabled={probe.enabled} cubemap={probe.customBakedTexture?.name} size={probe.size}");

        Console.WriteLine("== saved data ==");
        Console.WriteLine(JsonUtility.ToJson(opened.Object.GetData()));

        builder.Close();
        Console.WriteLine("== closed; the scene's settings are back to ==");
        Console.WriteLine("skybox: " + (RenderSettings.skybox ? RenderSettings.skybox.name : "none"));
        PrintSettings();
        Console.WriteLine("lights: " + UnityEngine.Object.FindObjectsOfType<Light>().Length + ", effects: " + UnityEngine.Object.FindObjectsOfType<StaticSkyEffect>().Length + ", probes: " + UnityEngine.Object.FindObjectsOfType<ReflectionProbe>().Length);
        return 0;
    }

    static void PrintSettings()
    {
        Console.WriteLine($"ambient: {RenderSettings.ambientMode} intensity={RenderSettings.ambientIntensity} sky={RenderSettings.ambientLight} equator={RenderSettings.ambientEquatorColor} ground={RenderSettings.ambientGroundColor}");
        Console.WriteLine($"fog: {RenderSettings.fog} {RenderSettings.fogMode} color={RenderSettings.fogColor} start={RenderSettings.fogStartDistance} end={RenderSettings.fogEndDistance} density={RenderSettings.fogDensity}");
        Console.WriteLine($"reflection: {RenderSettings.defaultReflectionMode} custom={RenderSettings.customReflection?.name} resolution={RenderSettings.defaultReflectionResolution} intensity={RenderSettings.reflectionIntensity} bounces={RenderSettings.reflectionBounces}");
    }
}
