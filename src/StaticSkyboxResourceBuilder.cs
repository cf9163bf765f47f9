/*
 * Loads everything a StaticSkyboxData names into one reusable StaticSkyboxModule. LoadResource
 * queues one asynchronous task per asset onto an AsyncSpawn and then starts them with Do. The
 * tasks cover the reflection probe when enabled, the skybox cubemap, a custom global reflection
 * cubemap, a flare per light and an instance per sky effect. The handler given to AsyncSpawn maps
 * its result to success with the module or to failure with the message. UnloadAsset releases the
 * module's assets and destroys its GameObject.
 */
using quadario.Weather.Common;
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace quadario.Weather.StaticSkybox
{
    class StaticSkyboxResourceBuilder
    {
        #region Member
        /// <summary>
        /// Created by the first LoadResource and reused by later ones until UnloadAsset destroys
        /// it.
        /// </summary>
        StaticSkyboxModule module;
        IAssetManager _assetManager;
        #endregion

        public StaticSkyboxResourceBuilder(IAssetManager assetManager)
        {
            _assetManager = assetManager;
        }

        #region Public

        public void LoadAsset(ResType resType, string resId, Action<AsyncResult<object>> loadFinish)
        {
            _assetManager.Load(resType, resId, loadFinish, null);
        }

        public void LoadResource(StaticSkyboxData resData, Action<AsyncResult<StaticSkyboxModule>> loadFinish)
        {
            if (module == null)
            {
                module = new GameObject("StaticSkyboxModule").AddComponent<StaticSkyboxModule>();
                // The module receives this builder's LoadAsset as its load delegate, which goes
                // through the same asset manager.
                module._loadMethod = LoadAsset;
            }

            AsyncSpawn asyncSpawn = new AsyncSpawn(result =>
            {
                if (result.IsSuccess)
                {
                    loadFinish?.Invoke(AsyncResult<StaticSkyboxModule>.GetSuccess(module));
                }
                else
                {
                    loadFinish?.Invoke(AsyncResult<StaticSkyboxModule>.GetFailed(result.ErrorMsg));
                }
            });

            //反射探针
            if (resData.enableRef)
            {
                // Queued only when reflection is on, so reflectionProbeData is not read otherwise.
                asyncSpawn.Add(cb =>
                {
                    module.RefectionProbeCtrl.SetData(resData.reflectionProbeData, _assetManager, result =>
                    {
                        if (result.IsSuccess)
                        {
                            cb?.Invoke(AsyncResult.Success);
                        }
                        else
                        {
                            cb?.Invoke(AsyncResult.GetFailed(result.ErrorMsg));
                        }
                    });
                });
            }

            asyncSpawn.Add(cb =>
            {
                _assetManager.Load(ResType.CUBEMAP, resData.hdr, result =>
                {
                    if (!result.IsSuccess)
                    {
                        cb?.Invoke(AsyncResult.GetFailed(resData.hdr + "加载失败！"));
                        return;
                    }
                    // Any exception from assigning the cubemap becomes a task failure, and
                    // OnlySkyboxPath is then left unchanged.
                    try
                    {
                        module.Skybox = result.Object as Cubemap;
                    }
                    catch (Exception e)
                    {
                        cb?.Invoke(AsyncResult.GetFailed(e.Message));
                        return;
                    }
                    module.OnlySkyboxPath = resData.hdr;
                    cb?.Invoke(AsyncResult.Success);
                }, null);
            });

            // Both conditions are needed: Custom mode with an empty guid queues nothing and keeps
            // the current global reflection.
            if (resData.golobalMode == DefaultReflectionMode.Custom && !string.IsNullOrEmpty(resData.golobalRefGuid))
            {
                asyncSpawn.Add(cb =>
                {
                    _assetManager.Load(ResType.CUBEMAP, resData.golobalRefGuid, result =>
                    {
                        if (!result.IsSuccess)
                        {
                            cb?.Invoke(AsyncResult.GetFailed(resData.golobalRefGuid + "加载失败！"));
                            return;
                        }
                        try
                        {
                            module.CustomReflection = result.Object as Cubemap;
                            // This sets the global reflection directly as well. If the probe task
                            // also succeeds, whichever callback runs last leaves its cubemap in
                            // RenderSettings.
                            RenderSettings.customReflection = result.Object as Cubemap;
                        }
                        catch (Exception e)
                        {
                            cb?.Invoke(AsyncResult.GetFailed(e.Message));
                            return;
                        }
                        module.GolobalRefGuid = resData.golobalRefGuid;
                        cb?.Invoke(AsyncResult.Success);
                    }, null);
                });
            }

            StaicSkyboxLightData light;
            for (int i = 0; i < resData.lights.Count; i++)
            {
                light = resData.lights[i];
                if (!string.IsNullOrEmpty(light.flareGuid))
                {
                    // The guid is copied on each iteration because light is declared outside the
                    // loop; a lambda capturing light would see only the last element by the time
                    // it runs.
                    string guid = light.flareGuid;
                    asyncSpawn.Add(cb =>
                    {
                        LoadAsset(ResType.FLARE, guid, obj =>
                        {
                            if (!obj.IsSuccess)
                            {
                                cb?.Invoke(AsyncResult.GetFailed("静态天空flare加载失败！" + guid));
                                return;
                            }
                            var flare = obj.Object as Flare;
                            flare.name = guid;
                            module.AddFlare(guid, flare);
                            cb?.Invoke(AsyncResult.Success);
                        });
                    });
                }
            }

            // Existing tagged effects are destroyed before the new ones are queued, so a reload
            // does not stack instances. Destroy takes effect at the end of the frame.
            foreach (var item in GameObject.FindObjectsOfType<StaticSkyEffect>())
            {
                GameObject.Destroy(item.gameObject);
            }

            //特效加载
            var effects = resData.effects;
            foreach (var item in effects)
            {
                // Each task captures its own item, since a foreach variable is fresh on each
                // iteration.
                asyncSpawn.Add(cb =>
                {
                    LoadAsset(ResType.SKY_EFFECT, item.guid, obj =>
                    {
                        if (!obj.IsSuccess)
                        {
                            cb?.Invoke(AsyncResult.GetFailed("静态天空特效加载失败！"));
                            return;
                        }
                        var effect = GameObject.Instantiate(obj.Object as GameObject);

                        // SetData positions the instance and attaches the marker that
                        // EffectCtrl.GetData searches for.
                        module.EffectsCtrl.SetData(effect, item);
                        cb?.Invoke(AsyncResult.Success);
                        Debug.Log(effects.Count);
                    });
                });
            }

            asyncSpawn.Do();
        }

        public void UnloadAsset()
        {
            if (module == null) { return; }
            module.UnloadAsset();
            // The field is not cleared, but Unity's overloaded comparison treats the destroyed
            // module as null, so the next LoadResource creates a new one.
            if (module)
                GameObject.DestroyImmediate(module.gameObject);
        }
        #endregion
    }
}
