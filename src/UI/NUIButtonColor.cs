/*
 * Sets the pressed colour of the Selectable on this object to the settings' main colour, keeping
 * the existing pressed alpha; if reading the settings throws, blue is used.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    /// <summary>
    /// 按钮的点击颜色
    /// </summary>
    public class NUIButtonColor : MonoBehaviour
    {
        [System.NonSerialized]
        public Color color = Color.blue;

        private void Awake()
        {
            try
            {
                color = Manager.settings.mainColor;
            }
            catch { }


            Selectable selectable = GetComponent<Selectable>();
            ColorBlock colorBlock = selectable.colors;
            colorBlock.pressedColor = new Color(color.r, color.g, color.b, colorBlock.pressedColor.a);
            selectable.colors = colorBlock;
        }
    }
}
