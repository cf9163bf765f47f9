/*
 * Base of the weather builders. The constructor registers each instance under its concrete type,
 * and a later instance of the same type replaces the earlier one. Get runs the type's static
 * constructor before the lookup, so a builder that creates its instance there is registered in
 * time. The asset loader and loadPhaseTime are static and shared by all builders.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace quadario.Weather.Common
{
    /// <summary>
    /// 天气构建器基类：每个构建器在构造时登记，游戏按类型取出
    /// </summary>
    public abstract class WeatherBuilder
    {
        private static readonly Dictionary<Type, WeatherBuilder> builders = new Dictionary<Type, WeatherBuilder>();

        public static IAssetManager assetManager { get; set; }

        public static float loadPhaseTime;

        protected WeatherBuilder()
        {
            builders[GetType()] = this;
        }

        public static T Get<T>() where T : WeatherBuilder
        {
            RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
            return (T)builders[typeof(T)];
        }

        public abstract void Open(string resId, Action<AsyncResult<IWeatherControl>> loadFinishCallback, Action<float> progressCallback = null);

        public abstract void Close();

        protected virtual void OnOpen()
        {
            Collocation.Instance.SaveData();
        }

        protected virtual void OnClose()
        {
            // No Open records a negative time, so every load still in flight is cancelled.
            loadPhaseTime = -1;
        }
    }
}
