using System.Collections;

namespace VELNELIA.VALDEZO
{
    // 协同回调
    public delegate IEnumerator CoroutineCallback();

    // 字符串回调
    public delegate void StringCallback(string v);

    // 布尔回调
    public delegate void BoolCallback(bool v);

    // 字节回调
    public delegate void BytesCallback(byte[] v);

    // 显示模式回调
    public delegate void DisplayModeCallback(DisplayMode mode);

    // 关闭全息会话回调
    public delegate IEnumerator CloseRemoteCallback(CloseRemoteState state);
}
