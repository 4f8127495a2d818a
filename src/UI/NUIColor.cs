/*
 * Tints this object's Graphic with the settings' main colour, keeping its own alpha; blue is used
 * if reading the settings throws.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    [RequireComponent(typeof(Graphic))]
    public class NUIColor : MonoBehaviour
    {
        private void Awake()
        {
            Graphic graphic = GetComponent<Graphic>();
            Color color = Color.blue;
            try
            {
                color = Manager.settings.mainColor;
            }
            catch { }

            graphic.color = new Color(color.r, color.g, color.b, graphic.color.a);
        }
    }
}
