/*
 * Holds one building's layout as Unity serializes it: two flags, a name, and its units, where each
 * unit lists the unique IDs of its rooms. Room objects are not stored here. A unit turns its ID
 * list into RoomData on first read by looking each ID up in the global list held by Data, so
 * Data.Init must have run before rooms is read. Lookups by room number go through that resolved
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VELNELIA.VALDEZO {
    // 单元栋数据（用于初始化需求）
    [System.Serializable]
    public sealed class BuildData {
        // 是否开放选房
        [SerializeField]
        private bool m_ShowChoose = true;

        // 展示室是否生效
        [SerializeField]
        private bool m_Active = true;

        // 单元栋名称
        [SerializeField]
        private string m_Name = "1";

        // 单元列表
        [SerializeField]
        private List<Unit> m_Units = new List<Unit>();


        // 构造函数
        public BuildData() { }     
        /// <summary>
        /// Keeps the given list object itself as m_Units, so later changes the caller makes to that
        /// list show up in units.
        /// </summary>
        public BuildData(bool showChoose, bool active, string name, List<Unit> units)
        {
            m_ShowChoose = showChoose;
            m_Active = active;
            m_Name = name;
            m_Units = units;
        }

        
        #region 数据接入值

        // 开放选房
        public bool showChoose
        {
            get
            {
                return m_ShowChoose;
            }
        }

        // 展示室是否生效
        public bool active
        {
            get
            {
                return m_Active;
            }
        }

        // 单元栋名
        public string name
        {
            get
            {
                return m_Name;
            }
        }

        // 获取该楼栋下的单元列表
        public List<Unit> units
        {
            get
            {
                return m_Units;
            }
        }

        #endregion


        // 根据单元名 获取单元
        public Unit GetUnit(string name)
        {
            // LINQ First throws InvalidOperationException when no unit has the name, rather than
            // returning null. With duplicate names, the first unit in list order wins.
            return m_Units.First(u => u.name == name);
        }
        

        // 每个单元的划分情况（用于初始化需求）
        [System.Serializable]
        public sealed class Unit {
            // 单元的名称
            [SerializeField]
            private string m_Name = "1";

            // 切割后的房间的唯一ID列表
            [SerializeField]
            private List<string> m_RoomUnityIDList = new List<string>();


            // 构造函数
            public Unit() { }
            public Unit (string name, List<string> roomUnityIDList)
            {
                this.m_Name = name;
                this.m_RoomUnityIDList = roomUnityIDList;
            }


            // 用于存储当前单元所有的房间数据
            private List<RoomData> m_Rooms;

            /// <summary>
            /// m_Rooms is private and has no SerializeField, so Unity does not store it and it
            /// starts null at run time. This getter then fills it from m_RoomUnityIDList, and an
            /// empty result is rebuilt on every read. Any ID that is not in Data.roomDatas makes
            /// Data.GetRoomData throw.
            /// </summary>
            public List<RoomData> rooms
            {
                get {
                    if (m_Rooms == null || m_Rooms.Count == 0) {
                        m_Rooms = m_RoomUnityIDList.Select(uid => Data.GetRoomData(uid)).ToList();
                    }

                    return m_Rooms;
                }
                set
                {
                    m_Rooms = value;
                }
            }
            

            #region 数据接入值

            // 获取单元的名称
            public string name
            {
                get
                {
                    return m_Name;
                }
            }

            // 获取划分的房间唯一ID列表
            public List<string> roomUnityIDList
            {
                get
                {
                    return m_RoomUnityIDList;
                }
            }

            #endregion


            // 查询出属researchRoomType类型的房间的名称
            public List<string> GetrRoomUnityIDList(string typeName)
            {
                // Filters Data.roomDatas, the global list for every building rather than this
                // unit's rooms, and returns the unityID of each room whose type equals typeName.
                return Data.roomDatas.Where(rd => rd.type == typeName).Select(rd => rd.unityID).ToList();
            }

            // 根据房间编号获取房间数据
            public RoomData GetRoomData(string number)
            {
                // A missing number and any exception raised while rooms is built both land in the
                // catch, which logs and returns null, so callers must check for null.
                try {
                    return this.rooms.First(r => r.number == number);
                } catch {
                    UDebug.LogError("没找到房间：" + number);
                    return null;
                }
            }
        }
    }
}
