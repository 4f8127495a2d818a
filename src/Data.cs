/*
 * Keeps the project's room types, buildings and rooms in one ScriptableObject asset, and exposes
 * them through static members that all read the single instance handed to Init. Network JSON is
 * merged in later. The public SetNet methods wait in coroutines until an instance exists, then
 * walk the JSON arrays and update the matching RoomTypeData and RoomData entries in place. Records
 * with no matching entry are logged and skipped, never added. Room types must be merged before
 * rooms, because a room's type name is found from the mode IDs that the room-type records store.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VELNELIA.VALDEZO {
    public sealed class Data : ScriptableObject {
        [SerializeField]
        private List<RoomTypeData> m_RoomTypeList = new List<RoomTypeData>();              //原户型数据

        [SerializeField]
        private List<BuildData> m_BuildList = new List<BuildData>();                        //单元栋数据

        [SerializeField]
        private List<RoomData> m_RoomList = new List<RoomData>();                           //房间数据



        #region 静态数据

        private static Data instance = null;

        /// <summary>
        /// Every static accessor and lookup dereferences instance, so each needs Init to have run
        /// and Clear not to have run since.
        /// </summary>
        public static List<RoomData> roomDatas
        {
            get
            {
                return instance.m_RoomList;
            }
        }
        public static List<BuildData> buildDatas
        {
            get
            {
                return instance.m_BuildList;
            }
        }
        public static List<RoomTypeData> roomTypeDatas
        {
            get
            {
                return instance.m_RoomTypeList;
            }
        }


        // Awake的时候，给_data赋值
        public static IEnumerator Init(Data data)
        {
            // The asset is stored before the first yield, so instance is set as soon as the
            // coroutine starts; the end-of-frame wait only delays the coroutine's completion.
            instance = data;
            yield return new WaitForEndOfFrame();
        }

        #endregion





        #region 数据查找方法

        // 根据名字获取房型数据名字
        public static RoomTypeData GetRoomTypeData(string name)
        {
            // First throws InvalidOperationException when no entry has the name. All three lookups
            // share this behaviour and pick the first match when names repeat.
            return instance.m_RoomTypeList.First(rd => rd.name == name);
        }

        // 根据名字获取单元栋数据
        public static BuildData GetBuildData(string name)
        {
            return instance.m_BuildList.First(b => b.name == name);
        }

        // 根据唯一的ID获取房间数据
        public static RoomData GetRoomData(string unityID)
        {
            return instance.m_RoomList.First(r => r.unityID == unityID);
        }

        // 清除Data中的数据
        public static void Clear()
        {
            // 如果没有实例化对象，直接找到
            if (instance == null) {
                return;
            }

            instance.m_RoomTypeList.Clear();
            instance.m_BuildList.Clear();
            instance.m_RoomList.Clear();

            instance = null;
        }

        // 引入Key来生成随机字符，作为网络请求的Keys参数    insertNumber插入的数量
        private string GetKey(int insertNumber, int bytesLength)
        {
            // Caps the count so the loop never asks for more distinct entries than there are
            // values from 0 to bytesLength - 1.
            if (insertNumber > bytesLength) {
                insertNumber = bytesLength;
            }

            List<string> keys = new List<string>();

            // The first entry is drawn from 0 to 3, since Unity's integer Random.Range excludes
            // its upper bound. Each later entry is redrawn until it differs from all earlier ones,
            // and the list is returned as a JSON array of strings.
            keys.Add(Random.Range(0, 0x04).ToString());

            for (int i = 1; i < insertNumber; i++) {
                string key = Random.Range(0, bytesLength).ToString();

                while (keys.Contains(key))
                    key = Random.Range(0, bytesLength).ToString();

                keys.Add(key);
            }

            return JsonMapper.ToJson(keys);
        }

        #endregion





        #region 设置网络数据的方法

        // 设置网络数据（提供给NetAPIs）
        public static void SetNetData(JsonData jsonRoomTypeData, JsonData jsonRoomData)
        {
            UCoroutine.Start(Internal_SetNetData(jsonRoomTypeData, jsonRoomData));
        }
        private static IEnumerator Internal_SetNetData(JsonData jsonRoomTypeData, JsonData jsonRoomData)
        {
            // Polling once per frame lets SetNetData be called before Init without losing the
            // JSON.
            while (instance == null) {
                yield return new WaitForEndOfFrame();
            }

            UCoroutine.Start(instance.Instance_SetNetData(jsonRoomTypeData, jsonRoomData));
        }
        private IEnumerator Instance_SetNetData(JsonData jsonRoomTypeData, JsonData jsonRoomData)
        {
            int i = 0;
            int imax = 0;

            // Room types are applied first, so the mode IDs they record are already present when
            // SetRoomJD below looks up each room's type.
            if (jsonRoomTypeData != null) {
                i = 0;
                imax = jsonRoomTypeData.Count;

                while (i < imax) {
                    SetRoomTypeJD(jsonRoomTypeData[i]);
                    i++;
                }
            }

            if (jsonRoomData != null) {
                i = 0;
                imax = jsonRoomData.Count;

                while (i < imax) {
                    SetRoomJD(jsonRoomData[i]);
                    i++;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // 设置网络数据（仅房型信息） （提供给NetAPIs）
        public static IEnumerator SetNetRoomTypeData(JsonData jsonRoomTypeData)
        {
            // Unlike SetNetData, this returns the coroutine instead of starting it, so the caller
            // must run it; the merge itself runs in a second coroutine.
            while (instance == null) {
                yield return new WaitForEndOfFrame();
            }

            UCoroutine.Start(instance.Instance_SetNetRoomTypeData(jsonRoomTypeData));
        }
        private IEnumerator Instance_SetNetRoomTypeData(JsonData jsonRoomTypeData)
        {
            int i = 0;
            int imax = 0;

            if (jsonRoomTypeData != null) {
                i = 0;
                imax = jsonRoomTypeData.Count;

                while (i < imax) {
                    SetRoomTypeJD(jsonRoomTypeData[i]);
                    i++;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // 设置网络数据（仅房间信息） （提供给NetAPIs）
        public static IEnumerator SetNetRoomData(JsonData jsonRoomData)
        {
            while (instance == null) {
                yield return new WaitForEndOfFrame();
            }

            UCoroutine.Start(instance.Instance_SetNetRoomData(jsonRoomData));
        }
        private IEnumerator Instance_SetNetRoomData(JsonData jsonRoomData)
        {
            int i = 0;
            int imax = 0;

            if (jsonRoomData != null) {
                i = 0;
                imax = jsonRoomData.Count;

                while (i < imax) {
                    SetRoomJD(jsonRoomData[i]);
                    i++;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        private void SetRoomTypeJD(JsonData jd)
        {
            // A room-type record is matched to an asset entry by modeName. Several records with
            // the same name each update that one entry, one per floor.
            string name = jd["modeName"].ToString();

            try {
                RoomTypeData td = this.m_RoomTypeList.First(rt => rt.name == name);

                td.SetJsonData(jd);
            } catch {
                UDebug.LogWarningFormat("SetRoomTypeJD出错，户型名为{0}", name);
            }
        }
        private void SetRoomJD(JsonData jd)
        {
            string build = jd["mansionNo"].ToString();
            string unit = jd["unitNo"].ToString();
            string number = jd["roomNo"].ToString();

            // 获取房型名
            string type = string.Empty;
            try {
                // Finds the type whose details hold this record's modeId. If no type does, a
                // warning is logged and type stays empty, giving an ID that ends in a dash.
                type = this.m_RoomTypeList.First(rt => rt.ContainsID(jd["modeId"].ToString())).name;
            } catch {
                UDebug.LogWarningFormat("roomTypeList中没有对应{3}（{0}-{1}-{2}的户型ID）的户型", build, unit, number, jd["modeId"].ToString());
            }

            // Example: mansionNo 1#, unitNo 1, roomNo 101 and type A give 1#-1-101-A, the same
            // form that RoomData's constructor builds.
            string unityID = string.Format("{0}-{1}-{2}-{3}", build, unit, number, type);

            try {
                // 获取房间信息
                RoomData roomData = this.m_RoomList.Find(r => r.unityID == unityID);

                // 获取网络信息
                roomData.SetJsonData(jd);
            } catch {
                // Find returns null when nothing matches, and calling SetJsonData on null throws,
                // which leads here; an exception inside SetJsonData does too. The retry joins the
                // same parts with no separator, giving 1#1101A in the example above.
                unityID = string.Format("{0}{1}{2}{3}", build, unit, number, type);

                try {
                    // 获取房间信息
                    RoomData roomData = this.m_RoomList.Find(r => r.unityID == unityID);

                    // 获取网络信息
                    roomData.SetJsonData(jd);
                } catch {
                    UDebug.LogWarningFormat("SetRoomJD出错，房间为{0}-{1}-{2}-{3}", build, unit, number, type);
                }
            }
        }

        #endregion
    }
}
