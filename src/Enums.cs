/*
 * Declares the enums shared across the module. DLTextureType and DLMediaType are sent as their
 * integer values in the download form, so reordering them changes what the server receives.
 * UITrigger is a bit mask whose values combine.
 */
namespace VELNELIA.VALDEZO
{
    // 楼层（值即楼层数，None为沙盘）
    public enum RoomFloor
    {
        None = 0,
        F1 = 1,
        F2 = 2,
        F3 = 3
    }

    // 显示模式
    public enum DisplayMode
    {
        Normal,
        VR
    }

    // 对话框状态
    public enum DialogState
    {
        None,
        Wait,
        OK,
        Cancel
    }

    // 用户身份
    public enum UserType
    {
        PropertyConsultant, // 置业顾问
        Visitor,            // 观众
        GeneralUser         // 其他共享会话的人员
    }

    // 启动模式
    public enum StartMode
    {
        Normal,
        Remote
    }

    // 关闭全息会话的原因
    public enum CloseRemoteState
    {
        Normal,
        ExceptionHangUp,
        ExceptionRemoteHangUp
    }

    // 控制模式
    public enum UControlMode
    {
        OverLook,
        Walk
    }

    // 标签样式
    public enum LabelStyle
    {
        Normal,
        BuildNumber
    }

    // 标签所处模块
    public enum LabelMode
    {
        Main,
        Room
    }

    // 标签方向
    public enum LabelDirection
    {
        Up,
        Down,
        Left,
        Right,
        AutoH,
        AutoV
    }

    // 标签种类
    public enum LabelType
    {
        TwoD,
        ThreeD
    }

    // UI事件（位掩码）
    [System.Flags]
    public enum UITrigger
    {
        /// <summary>
        /// None is zero, so a mask with no events tests as empty.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each event takes its own bit, so masks combine: PointerDown | PointerUp is 4 | 8 = 12.
        /// </summary>
        PointerEnter = 1 << 0,
        PointerExit = 1 << 1,
        PointerDown = 1 << 2,
        PointerUp = 1 << 3,
        PointerClick = 1 << 4,
        Select = 1 << 5,
        Deselect = 1 << 6,
        Submit = 1 << 7,
        Cancel = 1 << 8,
        ToggleTrue = 1 << 9,
        ToggleFalse = 1 << 10
    }

    // 全息会话发送的数据类型
    public enum OLNetworkSendType
    {
        Struct,
        String,
        Bytes
    }

    // Socket错误类型
    public enum SocketStateErrorType
    {
        None
    }

    // 下载图片的类型（即download.action的downloadType）
    public enum DLTextureType
    {
        /// <summary>
        /// Sent as 0, 1 and 2 by DLTexture.AddFields.
        /// </summary>
        LocationMap,
        Plan,
        Avatar
    }

    // 下载文件的媒体类型（即download.action的mediaType）
    public enum DLMediaType
    {
        /// <summary>
        /// Sent as 0 and 1; DLAssetBundle always sends AssetBundle (1) and DLTexture always sends
        /// Image (0).
        /// </summary>
        Image,
        AssetBundle
    }
}
