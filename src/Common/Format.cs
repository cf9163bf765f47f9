/*
 * Data passes only when its version parses as a Version no higher than 1.0.0: 0.9 passes, while
 * 99.0.0 and plain text fail.
 */
using System;

namespace quadario.Weather.Common
{
    /// <summary>
    /// 数据格式版本
    /// </summary>
    public static class Format
    {
        public const string VersionStr = "1.0.0";

        public static bool IsCompatible(string version)
        {
            return Version.TryParse(version, out var v) && v <= Version.Parse(VersionStr);
        }
    }
}
