/*
 * Drives the VR heads from the gyroscope each frame. The UI head copies the raw rotation. The
 * stereo head and the 3D label head are rotated and then pulled back along the view by a clamped
 * distance, so they orbit the rig's origin. Optional pitch limits stop the orbit position from
 * dipping past the minimum angle.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
	public class VRControls : MonoBehaviour
	{
		[SerializeField]
		private float m_MinDistance = 20f;
		[SerializeField]
		private float m_MaxDistance = 300f;
		[SerializeField]
		private float m_Distance;
		[SerializeField]
		private CharacterController m_Character;
		[SerializeField]
		private VRHead m_Head;

		private Transform m_HeadTrans;
		public VRHead head3DLabel;
		public VRHeadUI headUI;
		public bool ifClampValue;
		private float savedStandingPos_Y;
		public float clampMaxValue_X = 90f;
		public float clampMinValue_X = 5f;
		private Vector3 tempV3 = default(Vector3);
		private bool isStandingGround;
		public float speedZoom = 1f;

		public CharacterController character
		{
			get
			{
				return m_Character;
			}
		}

		public float distance
		{
			get
			{
				return m_Distance;
			}
			set
			{
				m_Distance = value;
				// Every assignment, including the zoom steps and bounds set later, is held between
				// the minimum and maximum distance.
				m_Distance = Mathf.Clamp(m_Distance, m_MinDistance, m_MaxDistance);
			}
		}

		public VRHead head
		{
			get
			{
				return m_Head;
			}
		}

		private void Start()
		{
			m_HeadTrans = head.transform;
			// -1 stops the device screen from sleeping.
			Screen.sleepTimeout = -1;
			Application.targetFrameRate = 60;
		}

		private void Update()
		{
			// Does nothing for the first 0.1 s after a level loads.
			if (Time.timeSinceLevelLoad > 0.1f)
			{
				Quaternion rotation = Gyro.rotation;
				Vector3 eulerAngles = rotation.eulerAngles;
				headUI.transform.localRotation = rotation;
				if (ifClampValue)
				{
					// Euler X runs from 0 to 360, so looking above the horizon gives values near
					// 360 and also counts as out of range: 45 is inside, while 3 and 350 are
					// outside.
					if (eulerAngles.x < clampMinValue_X || eulerAngles.x > clampMaxValue_X)
					{
						m_HeadTrans.localRotation = rotation;
						head3DLabel.transform.localRotation = rotation;
						// Out of range, the heads still turn freely. The orbit position uses pitch
						// fixed at the minimum and the yaw saved on the first out-of-range frame,
						// so the position holds still until pitch returns.
						tempV3 = eulerAngles;
						tempV3.x = clampMinValue_X;
						if (isStandingGround)
						{
							tempV3.y = savedStandingPos_Y;
						}
						else
						{
							savedStandingPos_Y = tempV3.y;
						}
						rotation = Quaternion.Euler(tempV3);
						isStandingGround = true;
					}
					else
					{
						isStandingGround = false;
						tempV3 = eulerAngles;
						rotation = Quaternion.Euler(tempV3);
						m_HeadTrans.localRotation = rotation;
						head3DLabel.transform.localRotation = rotation;
					}
				}
				else
				{
					m_HeadTrans.localRotation = rotation;
					head3DLabel.transform.localRotation = rotation;
				}
				// Places the head distance units behind the pivot along its view, so distance 100
				// with no rotation puts it at z = -100.
				m_HeadTrans.localPosition = rotation * Vector3.forward * distance * -1f;
				head3DLabel.transform.localPosition = rotation * Vector3.forward * distance * -1f;
			}
		}

		private void OnEnable()
		{
			Gyro.Reset();
		}

		private void OnDisable()
		{
			Gyro.Reset();
			head.transform.localPosition = Vector3.zero;
			head.transform.localRotation = Quaternion.identity;
			head3DLabel.transform.localPosition = Vector3.zero;
			head3DLabel.transform.localRotation = Quaternion.identity;
			head3DLabel.gameObject.SetActive(false);
			headUI.transform.localRotation = Quaternion.identity;
		}

		public void SetMaxMinClampDistance(float minDisance, float maxDistance)
		{
			m_MinDistance = minDisance;
			m_MaxDistance = maxDistance;
			distance = m_Distance;
		}

		public void ZoomInOrOut(bool isZoomIn)
		{
			if (isZoomIn)
			{
				// Each call moves 0.05 × speedZoom, which is 0.05 at the default speed, before
				// clamping.
				distance -= speedZoom * 0.05f;
			}
			else
			{
				distance += speedZoom * 0.05f;
			}
		}
	}
}
