/*
 * A serializable bundle describing one camera-control state. It holds the transition time and
 * easing curve, the pitch and yaw angles, the distance, three limit ranges, the anchor position,
 * the mode, gravity and first-person height settings, and the callbacks to run on finish. Every
 * property is a plain get/set with no validation, so callers must keep the values sensible.
 * UControls.MoveTo stores a Copy and AutoMove eases its own transform and camera toward the copy's
 * values, so the source instance itself is not updated by the transition.
 */
using System;
using UnityEngine;

namespace VELNELIA.VALDEZO {
	/// <summary>
	/// Yaw，Pitch控制
	/// </summary>
	[Serializable]
	public sealed class UControlsData {
		//旋转时间
		[SerializeField]
		[HideInInspector]
		float m_Time = 1;

		/// <summary>
		/// Maps normalized transition time 0..1 to a blend factor 0..1, easing in and out; AutoMove
		/// evaluates it each frame after clamping the time to 0..1.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		AnimationCurve m_Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		/// <summary>
		/// Pitch, applied by AutoMove as the x angle of Quaternion.Euler on the camera's local
		/// rotation.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		float m_AngleVA = 45f;

		/// <summary>
		/// Yaw, applied by AutoMove as the y angle of Quaternion.Euler on the controlled object.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		float m_AngleHA = 45f;

		/// <summary>
		/// AutoMove places the camera this far back along its own local -z axis, so 45 puts it 45
		/// units from the anchor.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		float m_Distance = 45f;

		/// <summary>
		/// x and y hold the two ends of the range; the pitch defaults are 10 and 80.
		/// </summary>
		[SerializeField]
		Vector2 m_LimitVA = new Vector2(10f, 80f);

		[SerializeField]
		Vector2 m_LimitHA = new Vector2(0, 360f);

		[SerializeField]
		Vector2 m_LimitDis = new Vector2(10, 200f);

		[SerializeField]
		[HideInInspector]
		bool m_CanBeCtrl = true;

		/// <summary>
		/// UControls.data overwrites this with the controlled object's current position whenever it
		/// is read.
		/// </summary>
		[SerializeField]
		Vector3 m_TgtPos = Vector3.zero;

		/// <summary>
		/// AutoMove copies this into the first-person controller's height once the transition ends.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		float m_FpsHeight = 1.5f;

		[SerializeField]
		[HideInInspector]
		bool m_TgtCanCtrl;

		[SerializeField]
		[HideInInspector]
		float m_TgtCtrlRadius;

		[SerializeField]
		[HideInInspector]
		UControlMode m_Mode;

		[SerializeField]
		[HideInInspector]
		bool m_HasGravity;

		/// <summary>
		/// AutoMove executes this once at the end of a transition and then sets it to null on the
		/// copy it is running.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		UEventGroup m_WhenFinished;

		//结束回调
		public Callback onFinished;

		/// <summary>
		/// 时间
		/// </summary>
		public float time {
			get { return m_Time; }
			set { m_Time = value; }
		}

		/// <summary>
		/// 动画曲线
		/// </summary>
		public AnimationCurve curve {
			get { return m_Curve; }
			set { m_Curve = value; }
		}
			
		/// <summary>
		/// 垂直角
		/// </summary>
		public float angleVA {
			get { return m_AngleVA; }
			set { m_AngleVA = value; }
		}

		/// <summary>
		/// 水平角
		/// </summary>
		public float angleHA {
			get { return m_AngleHA; }
			set { m_AngleHA = value; }
		}

		/// <summary>
		/// 位置
		/// </summary>
		public float distance {
			get { return m_Distance; }
			set { m_Distance = value; }
		}

		/// <summary>
		/// 垂直角约束范围
		/// </summary>
		public Vector2 limitVA {
			get { return m_LimitVA; }
			set { m_LimitVA = value; }
		}

		/// <summary>
		/// 水平角约束范围
		/// </summary>
		public Vector2 limitHA {
			get { return m_LimitHA; }
			set { m_LimitHA = value; }
		}

		/// <summary>
		/// 缩放约束范围
		/// </summary>
		public Vector2 limitDis {
			get { return m_LimitDis; }
			set { m_LimitDis = value; }
		}

		/// <summary>
		/// 锚点
		/// </summary>
		public Vector3 tgtPos {
			get { return m_TgtPos; }
			set { m_TgtPos = value; }
		}

		/// <summary>
		/// 激活响应变化
		/// </summary>
		public bool canBeCtrl {
			get { return m_CanBeCtrl; }
			set { m_CanBeCtrl = value; }
		}

		/// <summary>
		/// 模式
		/// </summary>
		public UControlMode mode {
			get { return m_Mode; }
			set { m_Mode = value; }
		}

		/// <summary>
		/// 是否考虑重力
		/// </summary>
		public bool hasGravity {
			get { return m_HasGravity; }
			set { m_HasGravity = value; }
		}

		/// <summary>
		/// 第一人称视图高度
		/// </summary>
		public float fpsHeight {
			get { return m_FpsHeight; }
			set { m_FpsHeight = value; }
		}


		/// <summary>
		/// 目标点是否可以响应变化
		/// </summary>
		public bool tgtCanCtrl {
			get { return m_TgtCanCtrl; }
			set { m_TgtCanCtrl = value; }
		}

		/// <summary>
		/// 目标点改变范围
		/// </summary>
		public float tgtCtrlRadius {
			get { return m_TgtCtrlRadius; }
			set { m_TgtCtrlRadius = value; }
		}

		/// <summary>
		/// 结束事件
		/// </summary>
		public UEventGroup whenFinished {
			get { return m_WhenFinished; }
			set { m_WhenFinished = value; }
		}

		/// <summary>
		/// 复制出新实例
		/// </summary>
		public UControlsData Copy() {
			// The curve is rebuilt from its keys, so editing the copy's curve leaves the source
			// unchanged. m_WhenFinished and onFinished are shared references, and because
			// UControls clears them on its copy, the source still holds its callbacks afterwards.
			return new UControlsData {
				m_Time = m_Time,
				m_Curve = new AnimationCurve(m_Curve.keys),
				angleVA = angleVA,
				angleHA = angleHA,
				m_CanBeCtrl = m_CanBeCtrl,
				distance = distance,
				m_FpsHeight = m_FpsHeight,
				m_HasGravity = m_HasGravity,
				limitDis = limitDis,
				limitHA = limitHA,
				limitVA = limitVA,
				m_Mode = m_Mode,
				m_TgtCanCtrl = m_TgtCanCtrl,
				m_TgtCtrlRadius = m_TgtCtrlRadius,
				m_TgtPos = m_TgtPos,
				m_WhenFinished = m_WhenFinished,
				onFinished = onFinished
			};
		}
	}
}
