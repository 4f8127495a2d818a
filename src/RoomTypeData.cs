/*
 * Holds one room type. Its name and the buildings that contain it come from the asset; format,
 * area, browse count and per-floor details arrive through SetJsonData. Each JSON record describes
 * one floor, so one type can receive several records. Details are keyed by RoomFloor, and the ID,
 * plan-file and 3D-flag getters look up a single floor, returning an empty string or false when
 * that floor is absent. Data.SetRoomJD uses ContainsID to map a room's modeId to its type.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace VELNELIA.VALDEZO {
    // 户型数据（单体数据）
    [System.Serializable]
    public sealed class RoomTypeData  {
        // 试图记数
        private int m_BrowseNumber;

        // 户型名称
        [SerializeField]
        private string m_Name = "A";

        // 规格（几房几厅）
        private string m_Format = string.Empty;

        // 面积
        private string m_Area = string.Empty;

        // 详情字典，存放各楼层对应的户型数据
        private Dictionary<RoomFloor, Detail> m_Detail = new Dictionary<RoomFloor, Detail>();

        // 拥有该户型的单元楼栋
        [SerializeField]
        private List<BuildData> m_BuildList = new List<BuildData>();


        // 构造函数
        public RoomTypeData() {}
        public RoomTypeData(string name, List<BuildData> buildList)
        {
            m_Name = name;
            m_BuildList = buildList;
        }

        // 设置网络数据
        public void SetJsonData(JsonData jsonData)
        {
            // Each record overwrites format and area, so the last record wins, while browse counts
            // are added up across records.
            m_Format = jsonData["modeFormat"].ToString();

            try {
                m_Area = jsonData["area"].ToString();
            } catch {
                // Any exception while reading area, such as a missing key, sets this placeholder
                // instead.
                m_Area = "待定";
            }

            m_BrowseNumber += int.Parse(jsonData["scanCount"].ToString());

            string id = jsonData["modeId"].ToString();
            string fileName = jsonData["fileName"].ToString();
            bool haveWeb3D = jsonData["mode3dFlag"].ToString() == "1";

            // 楼层
            try {
                // modeFloor is parsed as an integer and cast to RoomFloor. A floor seen before
                // keeps its first ID and only takes the new plan file and 3D flag.
                RoomFloor floor = (RoomFloor)int.Parse(jsonData["modeFloor"].ToString());

                if (m_Detail.ContainsKey(floor)) {
                    m_Detail[floor].planFileName = fileName;
                    m_Detail[floor].haveWeb3D = haveWeb3D;
                } else {
                    m_Detail.Add(floor, new Detail(id, haveWeb3D, fileName));
                }
            } catch {
                // If the floor cannot be read, the detail is stored under the key of the first
                // entry that Manager.main.roomGroup holds for this type's name.
                m_Detail.Add(Manager.main.roomGroup[m_Name][0].key, new Detail(id, haveWeb3D, fileName));
            }
        }


        #region 数据接入值

        // 户型名
        public string name
        {
            get
            {
                return m_Name;
            }
        }

        // 规格
        public string format
        {
            get
            {
                return m_Format;
            }
        }

        // 面积
        public string area
        {
            get
            {
                return m_Area;
            }
        }

        // 访问量
        public int browseNumber
        {
            internal set
            {
                m_BrowseNumber = value;
            }
            get
            {
                return m_BrowseNumber;
            }
        }

        // 楼栋对象（户型对象里存储的楼栋列表，不是单元栋对象的列表）
        public List<BuildData> buildList
        {
            internal set
            {
                m_BuildList = value;
            }
            get
            {
                return m_BuildList;
            }
        }

        #endregion


        // 获取户型的相关信息
        public string GetInfoString()
        {
            // Example: name A, format 3室2厅 and area 89 give A户型 / 3室2厅 / 约89㎡. An empty format
            // shows 规格待定, and an empty area shows 面积待定.
            return string.Format("{0}户型 / {1} / {2}", name, string.IsNullOrEmpty(format) ? "规格待定" : format, string.IsNullOrEmpty(area) ? "面积待定" : "约" + area + "㎡");
        }

        // 判断是否包含某户型的某个ID
        public bool ContainsID(string id)
        {
            // Checks every floor's detail, so a type matches any of its floor IDs.
            return m_Detail.Values.Any(v => v.id == id);
        }

        // 获取某楼层对应的ID
        public string GetID(RoomFloor floor)
        {
            try {
                // The dictionary indexer throws for an absent floor. The catch turns that into an
                // empty string, as the two methods below do with an empty string and false.
                return this.m_Detail[floor].id;
            } catch {
                return string.Empty;
            }
        }

        // 获取某楼层对应的平面图文件名  
        public string GetPlanFileName(RoomFloor floor)
        {
            try {
                return this.m_Detail[floor].planFileName;
            } catch {
                return string.Empty;
            }
        }

        // 获取某楼层是否含有全屋漫游
        public bool HaveWeb3D(RoomFloor floor)
        {
            try {
                return this.m_Detail[floor].haveWeb3D;
            } catch {
                return false;
            }
        }


        // 户型详情数据
        private class Detail
        {
            // 户型ID（用于查询模式和标准图片的网络请求）
            public string id = string.Empty;

            // 平面图文件名（做为覆盖文件名）
            public string planFileName = string.Empty;

            // 是否有全屋漫游
            public bool haveWeb3D = false;


            // 构造函数
            public Detail(string id, bool haveWeb3D, string planFileName)
            {
                this.id = id;
                this.haveWeb3D = haveWeb3D;
                this.planFileName = planFileName;
            }
        }
    }
}
