/*
 * A plain text label that sizes its background to its text. On each activation it resets its
 * rotation and scales up with distance from its category's centre, in the same way as the icon
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
	public class VR3DLabelNormal : MonoBehaviour
	{
		public Text text;
		public Image textImageBG;

		private RectTransform rectTrans;
		private float sizeStandard = 0.55f;
		private float sizeTarget = 1f;

		private void Awake()
		{
			rectTrans = GetComponent<RectTransform>();
		}

		private void OnEnable()
		{
			transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			// The root parents and places each instance before calling SetActive(true), so an
			// activation from there sees the final parent name and position.
			AdapeterSizeByCamera();
		}

		public void Init(string textName)
		{
			text.text = textName;
			UpdateImageWidth();
		}

		private void UpdateImageWidth()
		{
			textImageBG.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text.preferredWidth + 30f);
		}

		private void AdapeterSizeByCamera()
		{
			Vector3 vectorCenter = new Vector3();
			if (transform.parent.name == "Suppprts")
			{
				vectorCenter = Manager.main.supports.view.data.tgtPos;
			}
			else if (transform.parent.name == "Roads")
			{
				vectorCenter = Manager.main.roads.view.data.tgtPos;
			}
			else if (transform.parent.name == "BuildingNumbers")
			{
				vectorCenter = Manager.main.roomType.view.data.tgtPos;
			}
			else if (transform.parent.name == "Introductions")
			{
				vectorCenter = Manager.main.intro.view.data.tgtPos;
			}
			else
			{
				vectorCenter = Vector3.zero;
			}
			float distance = Vector3.Distance(vectorCenter, transform.position);
			Debug.Log(base.name + " distance = " + distance);
			if (distance > 500f)
			{
				// For example, 750 units gives 0.55 × 750 / 500 = 0.825; the negative X mirrors
				// the label horizontally.
				sizeTarget = sizeStandard * distance / 500f;
				rectTrans.localScale = new Vector3(-sizeTarget, sizeTarget, 1f);
			}
		}
	}
}
