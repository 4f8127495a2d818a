using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Bar carried with the head that names the active room type.
    /// </summary>
    public class VR3DUIInformationBar : MonoBehaviour
    {
        public Text infoText;

        public void UpdateText(string info)
        {
            if (infoText != null)
            {
                infoText.text = info;
            }
        }
    }
}
