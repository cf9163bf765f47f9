/*
 * Moves sky effect instances between scene objects and StaticSkyEffectData records. SetData places
 * a freshly instantiated effect and tags it with a StaticSkyEffect carrying its guid. GetData
 * later finds every tagged object in the scene and reads its transform back, so the marker
 * component links the two directions.
 */
using quadario.Weather.Common;
using System.Collections.Generic;
using UnityEngine;

namespace quadario.Weather.StaticSkybox
{
    public class EffectCtrl
    {
        public void SetData(GameObject obj, StaticSkyEffectData effect)
        {
            // The object is parented to the main camera only when flagged; otherwise it keeps its
            // current parent, and the transform values below apply in that space.
            if (effect.isBindCamera)
                obj.transform.parent = Camera.main.transform;

            obj.transform.localPosition = effect.position;
            obj.transform.eulerAngles = effect.rotation;
            obj.transform.localScale = effect.scale;
            obj.AddComponent<StaticSkyEffect>().guid = effect.guid;
        }

        public List<StaticSkyEffectData> GetData()
        {
            StaticSkyEffect[] effects = GameObject.FindObjectsOfType<StaticSkyEffect>();
            List<StaticSkyEffectData> list = new List<StaticSkyEffectData>();

            if (effects != null && effects.Length > 0)
            {
                foreach (var item in effects)
                {
                    list.Add(new StaticSkyEffectData()
                    {
                        guid = item.guid,
                        position = item.gameObject.transform.localPosition,
                        rotation = item.gameObject.transform.eulerAngles,
                        scale = item.gameObject.transform.localScale,
                        isBindCamera = item.transform.parent == Camera.main.transform
                    });
                }
            }
            else
            {
                // A scene with no tagged objects yields null rather than an empty list.
                return null;
            }

            return list;
        }
    }
}
