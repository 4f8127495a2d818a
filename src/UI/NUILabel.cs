/*
 * Base for scene labels: each has a RectTransform and shows or hides itself.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    [AddComponentMenu("")][ExecuteInEditMode]
    public abstract class NUILabel : MonoBehaviour
    {
        public RectTransform rectTransform;
        public abstract void Show(bool active);
    }
}
