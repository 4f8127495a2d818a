/*
 * Shows a building-number label whose background widens to fit its text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
	public class VR3DLabelBuild : MonoBehaviour
	{
		public Text text;
		public Image textImageBG;

		private void OnEnable()
		{
			transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		}

		public void Init(string text)
		{
            this.text.text = text;
            UpdateImageWidth();
		}

		private void UpdateImageWidth()
		{
			// Adds 30 units of padding, so text with a preferred width of 120 gets a background
			// 150 wide.
			textImageBG.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text.preferredWidth + 30f);
		}
	}
}
