/*
 * Owns one ReflectionProbe and converts its settings to and from ReflectionProbeData. The
 * constructor creates the probe's GameObject, and Data builds a fresh snapshot of the probe plus
 * the id of the last applied cubemap. SetData copies every field onto the probe at once, then
 * loads the custom cubemap asynchronously. The cubemap id enters the snapshot only after that load
 * succeeds, so Data reports what is actually applied.
 */
using quadario.Weather.Common;
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace quadario.Weather.StaticSkybox
{
    /// <summary>
    /// ReflectionProbe数据处理
    /// </summary>
    public class ReflectionProbeController
    {
        private ReflectionProbe _probe;
        /// <summary>
        /// Assigned here only on SetData's success path, so it stays null until a cubemap has
        /// loaded unless it is set from outside.
        /// </summary>
        public string _cubemapId;
        public ReflectionProbeController()
        {
            // Each new controller creates its own separate probe GameObject.
            _probe = new GameObject("ReflectionProbe").AddComponent<ReflectionProbe>();
        }

        /// <summary>
        /// 反射探针
        /// </summary>
        public ReflectionProbe Probe
        {
            get { return _probe; }
        }

        /// <summary>
        /// 全部数据
        /// </summary>
        public ReflectionProbeData Data
        {
            get
            {
                // Each read returns a new object, so edits to it do not reach the probe until they
                // are passed back through SetData.
                return new ReflectionProbeData
                {
                    backgroundColor = this._probe.backgroundColor,
                    blendDistance = this._probe.blendDistance,
                    boxProjection = this._probe.boxProjection,
                    center = this._probe.center,
                    clearFlags = this._probe.clearFlags,
                    cullingMask = this._probe.cullingMask,
                    farClipPlane = this._probe.farClipPlane,
                    hdr = this._probe.hdr,
                    importance = this._probe.importance,
                    intensity = this._probe.intensity,
                    mode = this._probe.mode,
                    nearClipPlane = this._probe.nearClipPlane,
                    refreshMode = this._probe.refreshMode,
                    resolution = this._probe.resolution,
                    shadowDistance = this._probe.shadowDistance,
                    size = this._probe.size,
                    timeSlicingMode = this._probe.timeSlicingMode,
                    customCubmapGuid = _cubemapId
                };
            }
        }

        /// <summary>
        /// 设置ReflectionProbe数据
        /// </summary>
        /// <param name="data">数据</param>
        public void SetData(ReflectionProbeData data, IAssetManager loader, Action<AsyncResult> callback, Action<float> progressCb = null)
        {
            _probe.backgroundColor = data.backgroundColor;
            _probe.blendDistance = data.blendDistance;
            _probe.boxProjection = data.boxProjection;
            _probe.center = data.center;
            _probe.clearFlags = data.clearFlags;
            _probe.cullingMask = data.cullingMask;
            _probe.farClipPlane = data.farClipPlane;
            _probe.hdr = data.hdr;
            _probe.importance = data.importance;
            _probe.intensity = data.intensity;
            _probe.mode = data.mode;
            _probe.nearClipPlane = data.nearClipPlane;
            _probe.refreshMode = data.refreshMode;
            _probe.resolution = data.resolution;
            _probe.shadowDistance = data.shadowDistance;
            _probe.size = data.size;
            _probe.timeSlicingMode = data.timeSlicingMode;
            // The probe fields are already applied by this point, so they stay set even if the
            // cubemap load fails.
            loader.Load(ResType.CUBEMAP, data.customCubmapGuid, result =>
            {
                var cub = result.Object as Cubemap;
                // Unity's bool conversion is false for a null reference, which also covers a
                // loaded object that the as cast rejected as not a Cubemap.
                if (cub)
                {
                    _cubemapId = data.customCubmapGuid;
                    _probe.customBakedTexture = cub;

                    // This also replaces the scene-wide custom reflection. Whichever writer to
                    // RenderSettings.customReflection runs last decides the global value.
                    RenderSettings.customReflection = cub;
                    callback?.Invoke(AsyncResult.Success);
                    return;
                }
                callback?.Invoke(AsyncResult.GetFailed("Load Cubemap Failed!"));
            }, progressCb);
        }
    }
}
