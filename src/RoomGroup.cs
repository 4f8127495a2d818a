using UnityEngine;

namespace VELNELIA.VALDEZO
{
    /// <summary>
    /// A RoomGroup always starts with an F1 key whose room is null. The group's own type view and
    /// type boxes live here.
    /// </summary>
    [System.Serializable]
    public class RoomGroup : UDictionary<RoomFloor, Room>
    {
        [SerializeField] UControlsSet m_TypeView = null;
        [SerializeField] private UDictionaryGameObject m_TypeBox = new UDictionaryGameObject();
        public RoomGroup()
        {
            this.Add(RoomFloor.F1, null);
        }
        public RoomGroup(RoomGroup roomGroup) : base(roomGroup)
        {
            // A copy keeps the F1 room it was given; F1 is added only where the source has none.
            if (!this.ContainsKey(RoomFloor.F1))
                this.Add(RoomFloor.F1, null);
        }

        public UDictionary<string, GameObject> typeBox { get { return m_TypeBox; } }
        public UControlsSet typeView { get { return m_TypeView; } }
    }

}
