// The host's part, as the Unity game does it: open a skybox from the skybox/ folder, save, close.
using System;
using System.IO;
using quadario.Weather.Common;
using quadario.Weather.StaticSkybox;
using UnityEngine;

class FolderAssetManager : IAssetManager
{
    /// <summary>
    /// The id names a file in skybox/ beside the executable; only skybox data adds .json.
    /// </summary>
    public void Load(ResType resType, string id, Action<AsyncResult<object>> callback, Action<float> progress)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "skybox", id + (resType == ResType.SKYBOX_DATA ? ".json" : ""));
        // Only skybox data is read from the file. For the other kinds the file just has to exist,
        // and a new empty engine object of that kind is returned.
        object asset = !File.Exists(path) ? null : resType == ResType.SKYBOX_DATA ? File.ReadAllText(path)
            : resType == ResType.FLARE ? new Flare() : resType == ResType.SKY_EFFECT ? new GameObject(id) : new Cubemap();
        callback(asset == null ? AsyncResult<object>.GetFailed("file not found: " + path) : AsyncResult<object>.GetSuccess(asset));
    }
}

static class Program
{
    static int Main(string[] args)
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        WeatherBuilder.assetManager = new FolderAssetManager();
        var builder = WeatherBuilder.Get<StaticSkyboxBuilder>();

        string id = args.Length > 0 ? args[0] : "demo";
        AsyncResult<IWeatherControl> opened = null;
        // opened is checked right after Open returns, which relies on the callback having already
        // run; this loader answers synchronously.
        builder.Open(id, result => opened = result);
        if (!opened.IsSuccess)
        {
            Console.WriteLine("Open " + id + " failed: " + opened.ErrorMsg);
            return 1;
        }
        // One engine frame runs the enabled behaviours' LateUpdate before the data is read back.
        EngineLoop.RunFrame();
        Console.WriteLine("skybox " + id + " open, saved as: " + JsonUtility.ToJson(opened.Object.GetData()));

        builder.Close();
        Console.WriteLine("closed; lights left: " + UnityEngine.Object.FindObjectsOfType<Light>().Length + ", sky: " + (RenderSettings.skybox ? "set" : "none"));
        return 0;
    }
}
