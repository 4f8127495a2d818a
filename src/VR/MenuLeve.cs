namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// VR菜单层级
    /// </summary>
    public enum MenuLeve
    {
        None,
        Welcome,
        MainTotal,
        MainRoomType,
        RoomOverLook,
        RoomWalk,
        RoomOutPosition,
    }
}
