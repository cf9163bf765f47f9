/*
 * Opens a static skybox by id. It loads the skybox's JSON description, checks the format version,
 * asks StaticSkyboxResourceBuilder to load the assets it names, and returns a StaticSkyboxControl
 * bound to the resulting module. Each asynchronous step compares the shared loadPhaseTime stamp
 * with the one taken at Open, so a newer Open or a Close turns stale results into failures. Close
 * unloads resources only after a load has completed.
 */
using quadario.Weather.Common;
using System;
using UnityEngine;

namespace quadario.Weather.StaticSkybox
{
    public class StaticSkyboxBuilder : WeatherBuilder
    {
        private StaticSkyboxControl _currentControl;
        public StaticSkyboxControl currentControl { get => _currentControl; }

        private StaticSkyboxResourceBuilder _resourceBuilder;

        public StaticSkyboxData currentResourceData { get; private set; }

        /// <summary>
        /// Created on first use with assetManager as it is at that moment; the cached builder does
        /// not see later changes to assetManager.
        /// </summary>
        private StaticSkyboxResourceBuilder resourceBuilder
        {
            get
            {
                if(_resourceBuilder==null)
                    _resourceBuilder = new StaticSkyboxResourceBuilder(assetManager);
                return _resourceBuilder;
            }
        }
        static StaticSkyboxBuilder()
        {
            // The instance is discarded here, so any effect of creating it comes from the
            // constructors.
            new StaticSkyboxBuilder();
        }

        /// <summary>
        /// Set only after a full successful load; it gates the unload work in OnClose.
        /// </summary>
        private bool _load;
        public override void Open(string resId, Action<AsyncResult<IWeatherControl>> loadFinishCallback, Action<float> progressCallback = null)
        {
            OnOpen();
            // Time.time serves as the load stamp. For example, an Open at 3.2s followed by another
            // at 5.0s leaves loadPhaseTime at 5.0, so the first load's callbacks see 3.2 != 5.0
            // and report cancellation.
            float tmpPhaseTime = loadPhaseTime = Time.time;
            assetManager.Load(ResType.SKYBOX_DATA
                , resId,
                result =>
                {
                    if (loadPhaseTime != tmpPhaseTime)
                    {
                        loadFinishCallback?.Invoke(AsyncResult<IWeatherControl>.GetFailed("加载过程被另一个加载取消/中途被关闭"));
                        return;
                    }
                    if (result.IsSuccess)
                    {
                        currentResourceData = StaticSkyboxData.LoadByJson(result.Object as string);
                        // An incompatible version is reported through loadFinishCallback.
                        if (!quadario.Weather.Common.Format.IsCompatible(currentResourceData.version))
                        {
                            loadFinishCallback?.Invoke(AsyncResult<IWeatherControl>.GetFailed("版本不兼容：请使用" + currentResourceData.version + "以上版本打开！"));
                            return;
                        }
                        resourceBuilder.LoadResource(currentResourceData, moduleResult =>
                        {
                            if (loadPhaseTime != tmpPhaseTime)
                            {
                                loadFinishCallback?.Invoke(AsyncResult<IWeatherControl>.GetFailed("加载过程被另一个加载取消/中途被关闭"));
                                return;
                            }
                            if (moduleResult.IsSuccess)
                            {
                                // The control wraps the loaded module, then UpdateData copies the
                                // parsed values onto it.
                                _currentControl = new StaticSkyboxControl(moduleResult.Object);
                                _currentControl.UpdateData(currentResourceData);
                                _load = true;
                                Debug.Log("SUCC" + moduleResult.Object);
                                loadFinishCallback?.Invoke(AsyncResult<IWeatherControl>.GetSuccess(_currentControl));
                            }
                            else
                            {
                                Debug.LogWarning("加载发生错误1" + moduleResult.ErrorMsg);
                                loadFinishCallback?.Invoke(AsyncResult<IWeatherControl>.GetFailed(moduleResult.ErrorMsg));
                            }
                        });
                    }
                    else
                    {
                        Debug.LogWarning("加载发生错误" + result.ErrorMsg);
                        loadFinishCallback?.Invoke(AsyncResult<IWeatherControl>.GetFailed(result.ErrorMsg));
                    }
                }, progressCallback);
        }

        public void LoadEffect(string guid)
        {
            assetManager.Load(ResType.SKY_EFFECT,
                guid, result =>
                {
                    if (!result.IsSuccess)
                    {
                        Debug.LogWarning("加载静态天空特效失败");
                        return;
                    }
                    // This instance keeps the prefab's transform, unlike effects placed through
                    // EffectCtrl.SetData. The marker makes it visible to EffectCtrl.GetData.
                    var skyEffect = GameObject.Instantiate(result.Object as GameObject);
                    skyEffect.AddComponent<StaticSkyEffect>().guid = guid;
                }, null);
        }

        protected override void OnClose()
        {
            base.OnClose();
            _currentControl = null;
            // If nothing finished loading, the method stops here and loadPhaseTime keeps its
            // value.
            if (!_load) { return; }
            resourceBuilder?.UnloadAsset();
            _load = false;
            Collocation.Instance.ReSetData();
            // Zeroing the shared stamp makes any load still in flight with a nonzero stamp fail
            // its check and report cancellation.
            WeatherBuilder.loadPhaseTime = 0;
        }

        public override void Close()
        {
            OnClose();
        }

    }
}
