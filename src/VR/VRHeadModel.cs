/*
 * A zoom-only camera rig. It pulls cameraMain back along its own view direction by distance, which
 * never goes below zero, once the first 0.1 s of a level has passed.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
	public class VRHeadModel : MonoBehaviour
	{
		private Transform trans_cam_main;
		public Camera cameraMain;
		[SerializeField]
		private float m_Distance;
		public float speedZoom = 0.01f;

		private void Awake()
		{
			trans_cam_main = cameraMain.transform;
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
				m_Distance = Mathf.Max(m_Distance, 0f);
			}
		}

		public void ZoomInOrOut(bool isZoomIn)
		{
			if (isZoomIn)
			{
				distance -= speedZoom;
			}
			else
			{
				distance += speedZoom;
			}
		}

		private void Update()
		{
			// Applies the floor of 0 again, because inspector edits to m_Distance skip the setter.
			m_Distance = Mathf.Max(m_Distance, 0f);
			if (Time.timeSinceLevelLoad > 0.1f)
			{
				trans_cam_main.localPosition = trans_cam_main.localRotation * Vector3.forward * distance * -1f;
			}
		}
	}
}
