/*
 * A stereo camera rig. The two eye cameras sit on either side of this head and both aim at a point
 * straight ahead, and gaze gives the ray the head looks along. Setting either property places the
 * eyes again at once.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
	public class VRHead : MonoBehaviour
	{
		[SerializeField]
		private Camera m_LeftEye;
		[SerializeField]
		private Camera m_RightEye;
		[SerializeField]
		private float m_EyeDistance = 0.03f;
		[SerializeField]
		private float m_FocalDistance = 5f;

		public float eyeDistance
		{
			get
			{
				return m_EyeDistance;
			}
			set
			{
				m_EyeDistance = value;
				// Each eye sits this far from centre, so 0.03 puts the eyes 0.06 apart; the clamp
				// keeps the value between 0 and 0.1.
				m_EyeDistance = Mathf.Clamp(m_EyeDistance, 0f, 0.1f);
				UpdateEyeDistance();
				UpdateFocalDistance();
			}
		}

		public float focalDistance
		{
			get
			{
				return m_FocalDistance;
			}
			set
			{
				m_FocalDistance = value;
				// Kept at 0.15 or more; smaller values are raised to 0.15.
				m_FocalDistance = Mathf.Max(m_FocalDistance, 0.15f);
				UpdateFocalDistance();
			}
		}

		public Ray gaze
		{
			get
			{
				Transform transform = base.transform;
				return new Ray(transform.position, transform.rotation * Vector3.forward);
			}
		}

		public Camera leftEye
		{
			get
			{
				return m_LeftEye;
			}
		}

		public Camera rightEye
		{
			get
			{
				return m_RightEye;
			}
		}

		private void OnEnable()
		{
			// Inspector values bypass the setters, so the same limits are applied here before the
			// eyes are placed.
			m_EyeDistance = Mathf.Clamp(m_EyeDistance, 0f, 0.1f);
			m_FocalDistance = Mathf.Max(m_FocalDistance, 0.15f);
			UpdateEyeDistance();
			UpdateFocalDistance();
		}

		private void UpdateEyeDistance()
		{
			Transform leftTrans = leftEye.transform;
			Transform rightTrans = rightEye.transform;
			leftTrans.localPosition = Vector3.right * -eyeDistance;
			rightTrans.localPosition = Vector3.right * eyeDistance;
		}

		private void UpdateFocalDistance()
		{
			Transform headTrans = base.transform;
			Transform leftTrans = leftEye.transform;
			Transform rightTrans = rightEye.transform;
			Vector3 focalPoint = headTrans.position + headTrans.rotation * Vector3.forward * focalDistance;
			// Each eye looks at the shared focal point, and then its roll is zeroed so both eyes
			// stay level.
			leftTrans.rotation = Quaternion.LookRotation(focalPoint - leftTrans.position);
			leftTrans.localEulerAngles = new Vector3(leftTrans.localEulerAngles.x, leftTrans.localEulerAngles.y, 0f);
			rightTrans.rotation = Quaternion.LookRotation(focalPoint - rightTrans.position);
			rightTrans.localEulerAngles = new Vector3(rightTrans.localEulerAngles.x, rightTrans.localEulerAngles.y, 0f);
		}

		/// <summary>
		/// In the editor, draws a line to the focal point while the head is selected.
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			Transform headTrans = base.transform;
			Vector3 focalPoint = headTrans.position + headTrans.rotation * Vector3.forward * focalDistance;
			Gizmos.color = Color.green;
			Gizmos.DrawLine(headTrans.position, focalPoint);
			Gizmos.color = Color.white;
			Gizmos.DrawIcon(focalPoint, "Prefab Icon", false);
		}
	}
}
