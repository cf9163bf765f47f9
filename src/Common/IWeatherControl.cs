/*
 * Handle to an open weather: read its state as data and push changed data back; the generic form
 * types both.
 */
using System;

namespace quadario.Weather.Common
{
    /// <summary>
    /// 天气控制接口
    /// </summary>
    public interface IWeatherControl
    {
        Type dataType { get; }
        object GetData();
        void UpdateData(object data);
    }

    public interface IWeatherControl<T> : IWeatherControl
    {
        new T GetData();
        void UpdateData(T data);
    }
}
