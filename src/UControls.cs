using UnityEngine;
using UnityEngine.EventSystems;
using VELNELIA.VALDEZO.Internal;

namespace VELNELIA.VALDEZO {
	/// <summary>
	/// 模拟控制
	/// </summary>
#if UNITY_EDITOR
	[ExecuteInEditMode]
#endif
	[RequireComponent(typeof(CharacterController))]
	[AddComponentMenu("My Flying/Controls")]
	public class UControls : MonoBehaviour {
		[SerializeField]
		private UControlsData m_Data = new UControlsData();

		Coroutine m_AutoMoveCor;

		[HideInInspector]
		[SerializeField]
		bool m_CanBeCtrl = true;

		//运行时相机
		[SerializeField]
		[HideInInspector]
		Transform m_CamTrans;

		[SerializeField]
		[HideInInspector]
		CtrlDis m_CtrlDis = new CtrlDis();

		[SerializeField]
		[HideInInspector]
		CtrlFPS m_CtrlFPS = new CtrlFPS();

		[SerializeField]
		[HideInInspector]
		CtrlHA m_CtrlHA = new CtrlHA();

		[SerializeField]
		[HideInInspector]
		CtrlTgt m_CtrlTgt = new CtrlTgt();

		[SerializeField]
		[HideInInspector]
		CtrlVA m_CtrlVA = new CtrlVA();

		GameObject m_SelectUIGO;
		static bool m_CanCtrl = true;

		/// <summary>
		/// 交互是否可以响应
		/// </summary>
		public static bool canCtrl {
			get { return m_CanCtrl; }
			set { m_CanCtrl = value; }
		}

		/// <summary>
		/// 控制数据结构
		/// </summary>
		public UControlsData data {
			get {
				m_Data.tgtPos = transform.position;
				return m_Data;
			}
		}

		/// <summary>
		/// 交互是否启用
		/// </summary>
		public bool canBeCtrl {
			get { return m_CanBeCtrl; }
			set {
				Init();
				m_CanBeCtrl = value;
			}
		}

		/// <summary>
		/// 运行时相机
		/// </summary>
		public Camera dirCamera {
			get { return m_CamTrans.GetComponent<Camera>(); }
		}

		/// <summary>
		/// 是否正在处理自动移动
		/// </summary>
		public bool isAutoMoving { get; private set; }

		/// <summary>
		/// 水平角旋转速度
		/// </summary>
		public float speedHA {
			get { return m_CtrlHA.speed; }
			set { m_CtrlHA.speed = value; }
		}

		/// <summary>
		/// 垂直角旋转速度
		/// </summary>
		public float speedVA {
			get { return m_CtrlVA.speed; }
			set { m_CtrlVA.speed = value; }
		}

		/// <summary>
		/// 缩放速度
		/// </summary>
		public float speedDis {
			get { return m_CtrlDis.speed; }
			set { m_CtrlDis.speed = value; }
		}

		/// <summary>
		/// FPS移动速度
		/// </summary>
		public float speedFPS {
			get { return m_CtrlFPS.speed; }
			set { m_CtrlFPS.speed = value; }
		}

		/// <summary>
		/// 移动速度
		/// </summary>
		public float speedTgt {
			get { return m_CtrlTgt.speed; }
			set { m_CtrlTgt.speed = value; }
		}

		/// <summary>
		/// 自动移动到该状态
		/// </summary>
		public void MoveTo(UControlsData ctrlData) {
			isAutoMoving = true;
			canBeCtrl = false;
			m_Data = ctrlData.Copy();
			UCoroutine.Stop(m_AutoMoveCor);
			m_AutoMoveCor = UCoroutine.Start(AutoMove());
		}

		/// <summary>
		/// 自动移动到该状态
		/// </summary>
		public System.Collections.IEnumerator Move(UControlsData ctrlData) {
			isAutoMoving = true;
			canBeCtrl = false;
			m_Data = ctrlData.Copy();
			UCoroutine.Stop(m_AutoMoveCor);
			m_AutoMoveCor = UCoroutine.Start(AutoMove());
			yield return m_AutoMoveCor;
		}

		/// <summary>
		/// 停止自动移动
		/// </summary>
		public void StopMoveTo() {
			UCoroutine.Stop(m_AutoMoveCor);
			isAutoMoving = false;
			canBeCtrl = m_Data.canBeCtrl;
		}

		void OnEnable() {
			Init();
		}

		void Init() {
			m_CtrlDis.Init(data);
			m_CtrlFPS.Init();
			m_CtrlHA.Init(transform, data);
			m_CtrlTgt.Init(transform, data);
			m_CtrlVA.Init(m_CamTrans, data);
		}

		void OnDisable() {
			StopMoveTo();
		}

		void OnDestroy() {
			m_Data.canBeCtrl = m_CanBeCtrl;
		}

		void LateUpdate() {
			if (m_CanBeCtrl && m_CanCtrl) {//控制更新
				if (Input.GetMouseButtonDown(0)) {
					m_SelectUIGO = null;
					if (EventSystem.current != null
						&& EventSystem.current.currentSelectedGameObject != null
						&& !EventSystem.current.currentSelectedGameObject.name.Contains("IgnoreUControls")) {
						m_SelectUIGO = EventSystem.current.currentSelectedGameObject;
					}
				}
				if (Input.GetMouseButtonUp(0)) {
					m_SelectUIGO = null;
				}
				if (m_SelectUIGO == null) {
					Control();
				}
			}
			if (!isAutoMoving) Updates();					
		}

		void Control() {
			switch (m_Data.mode) {
				case UControlMode.OverLook:
					m_CtrlHA.Control(data);
					m_CtrlVA.Control(data);
					m_CtrlDis.Control(data);
					m_CtrlTgt.Control(transform, data);
					break;
				case UControlMode.Walk:
					m_CtrlVA.Control(data);
					m_CtrlHA.Control(data);
					m_CtrlFPS.Control();
					break;
			}
		}

		void Updates() {
			switch (m_Data.mode) {
				case UControlMode.OverLook:
					m_CtrlTgt.Updates(transform, m_Data);
					m_CtrlHA.Updates(transform, data);
					m_CtrlVA.Updates(m_CamTrans, data);
					m_CtrlDis.Updates(m_CamTrans, data);
					break;
				case UControlMode.Walk:
					m_CtrlVA.Updates(m_CamTrans, data);
					m_CtrlHA.Updates(transform, data);
					m_CtrlFPS.Updates(transform, data);
					break;
			}
		}

		System.Collections.IEnumerator AutoMove() {
			var trans = transform;
			float factor = 0;
			float time = m_Data.time;
			var curve = m_Data.curve;
			var tgtPos = trans.position;
			var tgtRot = trans.rotation;
			var camRot = m_CamTrans.localRotation;
			float dis = m_CamTrans.localPosition.magnitude;

			var endTgtPos = m_Data.tgtPos;
			var endTgtRot = Quaternion.Euler(new Vector3(0, m_Data.angleHA, 0));
			var endCamRot = Quaternion.Euler(new Vector3((m_Data.angleVA), 0, 0));
			float endDis = m_Data.distance;
			while (factor != 1) {
				factor += Time.deltaTime / time;
				factor = Mathf.Clamp01(factor);
				float v = curve.Evaluate(factor);
				trans.rotation = Quaternion.Lerp(tgtRot, endTgtRot, v);
				trans.position = Vector3.Lerp(tgtPos, endTgtPos, v);

				m_CamTrans.localRotation = Quaternion.Lerp(camRot, endCamRot, v);
				m_CamTrans.localPosition = m_CamTrans.localRotation * new Vector3(0, 0, -Mathf.Lerp(dis, endDis, v));

				yield return new WaitForEndOfFrame();
			}
			m_CtrlFPS.height = m_Data.fpsHeight;
			if (m_Data.whenFinished != null) {
				m_Data.whenFinished.Execute();
				m_Data.whenFinished = null;
			}
			if (m_Data.onFinished != null) {
				m_Data.onFinished();
				m_Data.onFinished = null;
			}
			isAutoMoving = false;
			canBeCtrl = m_Data.canBeCtrl;
		}
	}
}
