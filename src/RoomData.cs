/*
 * Describes one room. The serialized part, set in the asset or by the constructor, gives its
 * building, unit, number, type and placement in the sand table. ID, area, price, browse count and
 * the active flag are not serialized; SetJsonData fills them from network JSON. unityID ties the
 * room to Data's lookups and to the ID lists held by BuildData units.
 */
using UnityEngine;
using LitJson;

namespace VELNELIA.VALDEZO {
    /// <summary>
    /// Serializable so Unity can store instances inside Data's room list.
    /// </summary>
    [System.Serializable]
    public sealed class RoomData  {
        // 房间 唯一ID
        [SerializeField]
        private string m_UnityID = string.Empty;

        // 用于后台和网络接口的房间的ID
        private string m_ID;

        // 房屋类型
        [SerializeField]
        private string m_Type = "A";

        // 所在楼栋名称
        [SerializeField]
        private string m_BuildName = "1#";

        // 所在单元名称
        [SerializeField]
        private string m_UnitName = "1";

        // 房间编号
        [SerializeField]
        private string m_Number = "101";

        // 房屋面积
        private float m_Area;

        // 所需资金
        private float m_Price;

        // 浏览次数
        private int m_BrowseNum;

        // 在沙盘中的位置信息
        [SerializeField]
        private Vector3 m_Position = Vector3.zero;

        /// <summary>
        /// Rotation, scale and view are stored beside position and only read back through the
        /// getters below; nothing in this class interprets them.
        /// </summary>
        [SerializeField]
        private Vector3 m_EulerAngle = Vector3.zero;

        [SerializeField]
        private Vector3 m_Scale = Vector3.one;

        [SerializeField]
        private Vector3 m_View = Vector3.one;

        // 是否可选
        private bool m_Active;
        

        // 构造函数
        public RoomData() {}

        // 赋值有参构造函数
        public RoomData(string type, string buildName, string unitName, string number, Vector3 position, Vector3 eulerAngle, Vector3 scale, Vector3 view)
        {
            // Example: type A, building 1#, unit 1 and number 101 give 1#-1-101-A, the form that
            // Data.SetRoomJD tries first.
            m_UnityID = string.Format("{0}-{1}-{2}-{3}", buildName, unitName, number, type);

            this.m_Type = type;
            this.m_BuildName = buildName;
            this.m_UnitName = unitName;
            this.m_Number = number;
            this.m_Position = position;
            this.m_EulerAngle = eulerAngle;
            this.m_Scale = scale;
            this.m_View = view;
        }
        

        // 从JSON数据中获取信息
        public void SetJsonData(JsonData jd)
        {
            // A missing key or an unparsable number throws out of this method before active is
            // set, so a failed record leaves the room's active flag unchanged.
            this.m_ID = jd["roomId"].ToString();                                //房间ID
            this.m_Area = float.Parse(jd["area"].ToString());                   //房间面积
            this.m_BrowseNum = int.Parse(jd["scanCount"].ToString());           //浏览数量
            // The raw price is divided by 10000 and kept to two decimals: 1234567 becomes
            // 12345.67, rounds to 12346, then ends as 123.46.
            this.m_Price = Mathf.RoundToInt(float.Parse(jd["price"].ToString()) * 0.01f) * 0.01f;               //房价
            this.active = true;
        }


        #region 数据接入值

        public bool active
        {
            // Only SetJsonData sets the flag, and it only ever sets it to true.
            private set
            {
                m_Active = value;
            }
            get
            {
                // A room counts as active once network data has set it, and always while
                // Manager.showChoose is true.
                return m_Active || Manager.showChoose;
            }
        }

        // 房间 唯一ID
        public string unityID
        {
            get
            {
                return m_UnityID;
            }
        }

        // 用于后台和网络接口的房间的ID
        public string id
        {
            get
            {
                return m_ID;
            }
        }

        // 房屋类型
        public string type
        {
            get
            {
                return m_Type;
            }
        }

        // 所在楼栋名称
        public string buildName
        {
            get
            {
                return m_BuildName;
            }
        }

        // 所在单元名称
        public string unitName
        {
            get
            {
                return m_UnitName;
            }
        }

        // 房间编号
        public string number
        {
            get
            {
                return m_Number;
            }
        }

        // 房屋面积
        public float area
        {
            get
            {
                return m_Area;
            }
        }

        // 所需资金
        public float price
        {
            get
            {
                return m_Price;
            }
        }

        // 浏览次数
        public int browseNumber
        {
            internal set
            {
                m_BrowseNum = value;
            }
            get
            {
                return m_BrowseNum;
            }
        }

        // 在沙盘中的位置信息
        public Vector3 position
        {
            get
            {
                return m_Position;
            }
        }

        public Vector3 eulerAngle
        {
            get
            {
                return m_EulerAngle;
            }
        }

        public Vector3 scale
        {
            get
            {
                return m_Scale;
            }
        }

        public Vector3 view
        {
            get
            {
                return m_View;
            }
        }
        
        #endregion
    }
}
