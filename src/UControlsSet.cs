/*
 * Stores a camera state and plays it on a UControls through Play, which hands the state to MoveTo.
 * CheckTrans makes two hidden helper transforms: an anchor at tgtPos turned by yaw angleHA, and a
 * child direction point pitched by angleVA and moved back by distance, or by 1 in Walk mode. With
 * isLocal set in play mode, the data getter reads angles and anchor position back from these
 * helpers, so moving this object changes the state that Play sends.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO {
	/// <summary>
	/// 模拟控制设置
	/// </summary>
	[AddComponentMenu("My Flying/Controls Set")]
	public class UControlsSet : MonoBehaviour {
		//锚点
		[HideInInspector]
		[SerializeField]
		Transform m_TgtTrans;
		[HideInInspector]
		[SerializeField]
		UControls m_Target;
		[SerializeField]
		[HideInInspector]
		Transform m_DirTrans;
		[HideInInspector]
		[SerializeField]
		bool m_IsLocal;
		[SerializeField]
		UControlsData m_Data = new UControlsData();
		
		/// <summary>
		/// 目标控制
		/// </summary>
		public UControls target {
			get { return m_Target; }
			set {
				m_Target = value;
			}
		}

		/// <summary>
		/// 控制参数数据
		/// </summary>
		public UControlsData data {
			get {
				if (m_IsLocal && Application.isPlaying) {
					// LookRotation from the direction point toward the anchor yields pitch in x
					// and yaw in y, in degrees from 0 to 360. For example, a point 10 above and 10
					// behind the anchor gives pitch 45 and yaw 0.
					var qt = Quaternion.LookRotation(m_TgtTrans.position - m_DirTrans.position);
					m_Data.angleVA = qt.eulerAngles.x;
					m_Data.angleHA = qt.eulerAngles.y;
					m_Data.tgtPos = m_TgtTrans.position;
				}
				return m_Data;
			}
		}

		/// <summary>
		/// 锚点是否相对该物体
		/// </summary>
		public bool isLocal {
			get { return m_IsLocal; }
			set {
				m_IsLocal = value;
				if (!m_IsLocal) {
					// A detached anchor stays where it is in world space, so the stored state no
					// longer follows this object.
					m_TgtTrans.parent = null;
				} else {
					m_TgtTrans.parent = transform;
				}
			}
		}

		/// <summary>
		/// 播放控制
		/// </summary>
		public void Play() {
			m_Target.MoveTo(data);
		}

		void Awake() {
			CheckTrans();
		}

		void CheckTrans() {
			if (m_TgtTrans == null) {
				// Reusing a child found by name prevents a second anchor from being created when
				// one already exists.
				m_TgtTrans = transform.Find("__UtilTgtTrans");
				if (m_TgtTrans == null) {
					m_TgtTrans = new GameObject("__UtilTgtTrans").transform;
					m_TgtTrans.parent = transform;
				}
				m_TgtTrans.eulerAngles = new Vector3(0, m_Data.angleHA, 0);
				if (!isLocal)
					m_TgtTrans.parent = null;
				// Position is set after the parent change, so the anchor ends at world tgtPos
				// whether or not it stays parented.
				m_TgtTrans.position = m_Data.tgtPos;
			}
			// The direction point is rebuilt if it is missing or is no longer a child of the
			// current anchor.
			if (m_DirTrans == null || m_DirTrans.parent != m_TgtTrans) {
				m_DirTrans = m_TgtTrans.Find("__UtilDirTrans");
				if (m_DirTrans == null) {
					m_DirTrans = new GameObject("__UtilDirTrans").transform;
					m_DirTrans.parent = m_TgtTrans;
				}
				m_DirTrans.localEulerAngles = Vector3.right * m_Data.angleVA;
				if (m_Data.mode == UControlMode.Walk) {
					m_DirTrans.localPosition = m_DirTrans.localRotation * new Vector3(0, 0, -1);
				} else {
					m_DirTrans.localPosition = m_DirTrans.localRotation * new Vector3(0, 0, -m_Data.distance);
				}
			}

			m_TgtTrans.hideFlags = HideFlags.HideInHierarchy;
		}

		void OnDestroy() {
			// 非本地模式下锚点已脱离该物体，需单独销毁（方向点是它的子物体）
			if (m_TgtTrans != null && m_TgtTrans.parent != transform)
				Destroy(m_TgtTrans.gameObject);
		}
		void OnDrawGizmosSelected() {
			Gizmos.color = Color.green;
			if (m_Data.mode != UControlMode.Walk)
				Gizmos.DrawLine(m_DirTrans.position, m_TgtTrans.position);

			switch (m_Data.mode) {
				case UControlMode.OverLook:
					Gizmos.DrawIcon(m_DirTrans.position, "Camera Gizmo", false);
					break;
			}
			Gizmos.DrawIcon(m_TgtTrans.position, "GameObject Icon", false);

			//FPS
			if (m_Data.mode == UControlMode.Walk) {
				// The cube is centred half its height below the anchor, so its top sits at the
				// anchor. With fpsHeight 1.5, the centre is 0.75 below and the box reaches 1.5
				// down.
				Gizmos.DrawWireCube(m_TgtTrans.position - Vector3.up * m_Data.fpsHeight * 0.5f, new Vector3(0.3f, m_Data.fpsHeight, 0.3f));
			}
		}
	}
}
