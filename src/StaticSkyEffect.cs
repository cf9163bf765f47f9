using UnityEngine;

namespace quadario.Weather.StaticSkybox
{
    /// <summary>
    /// 静态天空盒效果数据
    /// </summary>
    public class StaticSkyEffect:MonoBehaviour
    {
        /// <summary>
        /// guid
        /// </summary>
        public string guid;
    }
}
