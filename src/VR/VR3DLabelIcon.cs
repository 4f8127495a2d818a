/*
 * A floating icon label. Init sets the sprite, the text and the background width. Each activation
 * resets the rotation and enlarges the label when it sits far from the centre of its category.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
	public class VR3DLabelIcon : MonoBehaviour
	{
		public Sprite[] arrayImageIcons;
		public Image imageIcon;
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
			AdapeterSizeByCamera();
		}

		public void Init(string textName, Label.Icon iconType)
		{
			// The enum value indexes the sprite array, so arrayImageIcons must follow the order of
			// Label.Icon.
			imageIcon.sprite = arrayImageIcons[(int)iconType];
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
			// The centre is chosen by the parent's name, so the category containers must keep
			// exactly these names; any other parent uses the world origin.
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
			if (distance > 500f)
			{
				// Beyond 500 units the scale grows linearly from 0.55, so 1000 units gives 1.1. X
				// is negated to mirror the label, and nearer labels keep their prefab scale.
				sizeTarget = sizeStandard * distance / 500f;
				rectTrans.localScale = new Vector3(-sizeTarget, sizeTarget, 1f);
			}
		}
	}
}
