/*
 * Keeps a list of UEventEntry items that Execute runs in list order, and runs them once from Awake
 * when m_ExcuteOnAwake is set.
 */
namespace VELNELIA.VALDEZO
{
	using System.Collections.Generic;

	[UnityEngine.AddComponentMenu("My Flying/Event Group")]
	public class UEventGroup : UnityEngine.MonoBehaviour
	{
		#region 变量

		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		bool m_ExcuteOnAwake;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		List<UEventEntry> m_Delegates = new List<UEventEntry>();

		#endregion

		#region 属性

		public bool excuteOnAwake
		{
			get
			{
				return this.m_ExcuteOnAwake;
			}
			set
			{
				this.m_ExcuteOnAwake = value;
			}
		}

		public List<UEventEntry> delegates
		{
			get
			{
				return this.m_Delegates;
			}
			set
			{
				// Assigning null makes a later Execute throw.
				this.m_Delegates = value;
			}
		}

		#endregion

		#region 函数

		void Awake()
		{
			if (this.m_ExcuteOnAwake)
			{
				this.Execute();
			}
		}

		public void Execute()
		{
			// Each entry's enabled flag and wait settings still apply, and return values are
			// ignored.
			this.delegates.ForEach(d => d.Execute());
		}

        #endregion
    }
}
