/*
 * Names the kinds of asset a skybox needs and the loader the game supplies, which answers each
 * Load through its callback.
 */
using System;

namespace quadario.Weather.Common
{
    public enum ResType
    {
        SKYBOX_DATA,
        CUBEMAP,
        SKY_EFFECT,
        FLARE,
        Picture_CubeMap
    }

    /// <summary>
    /// 资源加载器，由游戏传入；加载失败时回调失败结果，而不是null
    /// </summary>
    public interface IAssetManager
    {
        void Load(ResType resType, string id, Action<AsyncResult<object>> callback, Action<float> progress);
    }
}
