/*
 * Declares the contracts for labels and for objects whose content comes from a DLAssetBundle,
 * whose Load and Unload run as coroutines.
 */
using System.Collections;

namespace VELNELIA.VALDEZO
{
    // 标签（Label2D、Label3D）
    public interface ILabel
    {
        LabelStyle style { get; set; }
        LabelMode mode { get; set; }
        LabelDirection direction { get; set; }
        string text { get; set; }
        LabelType type { get; }
    }

    // 由AssetBundle加载内容的对象（Room、OutMesh）
    public interface IAssetBundle
    {
        DLAssetBundle assetBundle { get; }
        bool isDone { get; }
        IEnumerator Load();
        IEnumerator Unload();
    }
}
