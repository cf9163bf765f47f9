/*
 * Saved placement of one sky effect: its asset id, its transform, and whether it hangs under the
 * main camera.
 */
using System;
using UnityEngine;

namespace quadario.Weather.StaticSkybox
{
    /// <summary>
    /// 静态天空特效数据
    /// </summary>
    [Serializable]
    public class StaticSkyEffectData
    {
        public string guid;
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale;
        public bool isBindCamera;
    }
}
