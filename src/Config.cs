/*
 * Gathers the app's fixed settings: scene indices, folder and bundle names, server endpoint paths
 * relative to a base url, a user-agent string, drawing colors and a lazily built font. It also
 * keeps a small string-to-string option store, saved through Cache as encrypted JSON under one
 * cached name, which GetOption and SetOption reload from disk on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace VELNELIA.VALDEZO
{
    public static class Config
    {
        public const int startSceneIndex = 0;
        public const int uiSceneIndex = 1;
        public const int vrSceneIndex = 2;

        public const string assetBundleFolder = "AssetBundles";
        public const string imageFolder = "Image";

        /// <summary>
        /// Endpoint paths carry no leading slash, matching url, which already ends in one.
        /// </summary>
        public const string getTips = "common/getTips.action";
        /// <summary>
        /// Static rather than const, so it can be reassigned at run time.
        /// </summary>
        public static string url = "http://api.example/";
        public const string iosSwitchURL = "close";
        public const string downloadURL = "common/download.action";
        public const string userInfoURL = "user/personHome.action";
        public const string loadRoomDataURL = "unity3d/loadRoomInfo.action";
        public const string loadRoomTypeDataURL = "unity3d/loadModeInfo.action";
        public const string addScanCountURL = "unity3d/addScanCount.action";       
        public const string loadFileInfoURL = "unity3d/loadFileInfo.action";
        public const string getVersionURL = "unity3d/getVersion.action";
        public const string queryProjectScanCnt = "project/queryProjectScanCnt.action";

        public const string manifestName = "Android";
        public const string mainName = "Main";
        public const string outMeshName = "OutMesh";
        public const string dataName = "Data";

        public const string currentFrameworkVersion = "2.1";

        public static string unityVersion { get { return Application.unityVersion + "_" + currentFrameworkVersion; } }
        public static string platform { get { return Application.platform.ToString(); } }
        /// <summary>
        /// With Unity version V on platform P this reads "Unity_V_2.1_P".
        /// </summary>
        public static string userAgent { get { return "Unity_" + unityVersion + "_" + platform; } }

        public static Color sizeLineColor { get { return Color.cyan; } }
        public static Color sizeTextColor { get { return new Color(0.9f, 0.9f, 0.9f, 1); } }

        public readonly static bool showDebug = true;
        /// <summary>
        /// Contains no separator, so Cache stores it as a single hashed file in the project's cache
        /// root.
        /// </summary>
        const string m_OptionFileName = "Config";
        /// <summary>
        /// Refilled from disk on every GetOption or SetOption call, so it holds no state between
        /// calls.
        /// </summary>
        static Dictionary<string, string> m_Option;
        static Font m_Font;

        public static string GetOption(string key)
        {
            if (Cache.Exists(m_OptionFileName))
                m_Option = JsonMapper.ToObject<Dictionary<string, string>>(Cache.ReadText(m_OptionFileName));
            else
                m_Option = new Dictionary<string, string>();

            if (m_Option.ContainsKey(key))
                return m_Option[key];
            else
            {
                // Asking for a missing key stores it with an empty value and rewrites the file, so
                // reads can create entries and an empty result can't tell a missing key from a
                // blank one.
                m_Option.Add(key, string.Empty);
                Cache.Write(m_OptionFileName, JsonMapper.ToJson(m_Option));
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the whole dictionary, updates or adds one key and writes all of it back.
        /// </summary>
        public static void SetOption(string key, string value)
        {
            if (Cache.Exists(m_OptionFileName))
                m_Option = JsonMapper.ToObject<Dictionary<string, string>>(Cache.ReadText(m_OptionFileName));
            else
                m_Option = new Dictionary<string, string>();

            if (m_Option.ContainsKey(key))
                m_Option[key] = value;
            else
                m_Option.Add(key, value);

            Cache.Write(m_OptionFileName, JsonMapper.ToJson(m_Option));
        }

        public static Font font
        {
            get
            {
                if (m_Font == null)
                {
                    m_Font = Font.CreateDynamicFontFromOSFont("Arial", 16);
                    // HideAndDontSave keeps the font out of the hierarchy and out of saved scenes;
                    // it is built once and then reused.
                    m_Font.hideFlags = HideFlags.HideAndDontSave;
                }

                return m_Font;
            }
        }
    }
}
