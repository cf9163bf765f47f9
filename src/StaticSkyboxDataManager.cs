/*
 * Parses StaticSkyboxData from JSON, either read from a file path or given as a string. It logs an
 * error and returns null when the file is missing or parsing yields nothing.
 */
using quadario.Weather.Common;
using System.IO;
using UnityEngine;


namespace quadario.Weather.StaticSkybox
{
    public class StaticSkyboxDataManager
    {
        public static StaticSkyboxData AnalysisJson(string jsonPath)
        {
            // A missing file returns null before any reader is opened.
            if (!File.Exists(jsonPath))
            {
                Debug.LogError("文件不存在:" + jsonPath);
                return null;
            }
            using StreamReader streamReader = new StreamReader(jsonPath);
            if (streamReader == null)
            {
                Debug.LogError("文件错误:" + jsonPath);
                return null;
            }
            // The using declaration closes the reader even if parsing throws.
            var data = JsonUtility.FromJson<StaticSkyboxData>(streamReader.ReadToEnd());
            streamReader.Close();
            return data;
        }

        public static StaticSkyboxData AnalysisString(string weaStr)
        {
            StaticSkyboxData data = JsonUtility.FromJson<StaticSkyboxData>(weaStr);
            if (data == null)
            {
                Debug.LogError("文件错误");
                return null;
            }
            return data;
        }
    }
}
