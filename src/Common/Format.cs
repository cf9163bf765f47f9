using System;

namespace quadario.Weather.Common
{
    /// <summary>
    /// 数据格式版本
    /// </summary>
    public static class Format
    {
        public const string VersionStr = "1.0.0";

        /// <summary>
        /// Data of the same or an older version opens; a newer or unreadable one does not.
        /// </summary>
        public static bool IsCompatible(string version)
        {
            return Version.TryParse(version, out var v) && v <= Version.Parse(VersionStr);
        }
    }
}
