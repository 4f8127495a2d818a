/*
 * Describes one configurable action on a Unity object: set a public field or property, or call a
 * public method, on m_Target by name, passing a stored value picked by valueType. Execute builds a
 * reflection callback on first use, caches it in m_CachedCallback, and runs it through UCoroutine
 * so it can first wait some end-of-frame ticks or seconds. Setters for target, member name, member
 * type and wait settings drop the cache so the next Execute rebuilds it. Callbacks added with Add
 * run right after the coroutine is started, without waiting for its delay.
 */
namespace VELNELIA.VALDEZO
{

	using System;
	using System.Reflection;
	using System.Collections.Generic;

	[Serializable]
	public sealed class UEventEntry
	{
		#region

		public enum MemberType
		{
			Field,		/*	字段	*/
			Property,	/*	属性	*/
			Method		/*	函数	*/
		}

		public enum WaitMode
		{
			None,				/*	无	*/
			WaitForEndOfFrame,	/*	WaitForEndOfFrame	*/
			WaitForSeconds		/*	WaitForSeconds	*/
		}

		#endregion

		#region 变量

		// 回调
		Callback m_CachedCallback;
		// 声明
		Callback m_Call;

		/// <summary>
		/// Each value field holds the argument for one supported type; GetValue returns only the
		/// one matching valueType and ignores the rest.
		/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		UnityEngine.Object m_Obj;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		UnityEngine.Vector2 m_V2 = UnityEngine.Vector2.zero;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		UnityEngine.Vector3 m_V3 = UnityEngine.Vector3.zero;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		UnityEngine.Vector4 m_V4 = UnityEngine.Vector4.zero;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		UnityEngine.Rect m_Rect = new UnityEngine.Rect(0f, 0f, 0f, 0f);
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		String m_Str = String.Empty;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		bool m_Bool;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		int m_Int;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		float m_Float;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		UnityEngine.Bounds m_Bounds = new UnityEngine.Bounds(UnityEngine.Vector3.zero, UnityEngine.Vector3.one);
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		UnityEngine.Color m_Color = UnityEngine.Color.white;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		UnityEngine.AnimationCurve m_Curve = UnityEngine.AnimationCurve.EaseInOut(0, 0, 1, 1);

		[UnityEngine.HideInInspector]
		[UnityEngine.SerializeField]
		UnityEngine.Object m_Target;					/*	目标	*/
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		string m_MemberName = String.Empty;				/*	成员名称	*/
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		MemberType m_MemberType = MemberType.Method;	/*	成员类型	*/
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		WaitMode m_WaitMode;							/*	是否延时	*/
		/// <summary>
		/// Count of WaitForEndOfFrame yields in MethodInvoke; zero or less means no frame wait.
		/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		int m_WaitFrameNumber = 1;						/*	暂停帧 延时成功方式	*/
		/// <summary>
		/// Used only when m_WaitMode is WaitForSeconds.
		/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		float m_WaitTime;								/*	暂停时间 延时成功方式	*/
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		bool m_Enabled = true;							/*	激活	*/
		/// <summary>
		/// The argument type is kept as these two serialized strings; m_ValueType is not serialized
		/// and is resolved again from them on demand.
		/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		string m_ValueTypeName;
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		string m_ValueAssemblyName;
		Type m_ValueType;

		#endregion

		#region 构造

		public UEventEntry()
		{
		}

		#endregion

		#region 公开属性
		//
		// Object
		//
		public UnityEngine.Object objectValue
		{
			get
			{
				return this.m_Obj;
			}
			set
			{
				this.m_Obj = value;
			}
		}
		//
		// Vector2
		//
		public UnityEngine.Vector2 vector2Value
		{
			get
			{
				return this.m_V2;
			}
			set
			{
				this.m_V2 = value;
			}
		}
		//
		// Vector3
		//
		public UnityEngine.Vector3 vector3Value
		{
			get
			{
				return this.m_V3;
			}
			set
			{
				this.m_V3 = value;
			}
		}
		//
		// Vector4
		//
		public UnityEngine.Vector4 vector4Value
		{
			get
			{
				return this.m_V4;
			}
			set
			{
				this.m_V4 = value;
			}
		}
		//
		// Rect
		//
		public UnityEngine.Rect rectValue
		{
			get
			{
				return this.m_Rect;
			}
			set
			{
				this.m_Rect = value;
			}
		}
		//
		// String
		//
		public String stringValue
		{
			get
			{
				return this.m_Str;
			}
			set
			{
				this.m_Str = value;
			}
		}
		//
		// Bool
		//
		public bool boolValue
		{
			get
			{
				return this.m_Bool;
			}
			set
			{
				this.m_Bool = value;
			}
		}
		//
		// Int
		//
		public int intValue
		{
			get
			{
				return this.m_Int;
			}
			set
			{
				this.m_Int = value;
			}
		}
		//
		// Float
		//
		public float floatValue
		{
			get
			{
				return this.m_Float;
			}
			set
			{
				this.m_Float = value;
			}
		}
		//
		// Bounds
		//
		public UnityEngine.Bounds boundsValue
		{
			get
			{
				return this.m_Bounds;
			}
			set
			{
				this.m_Bounds = value;
			}
		}
		//
		// Color
		//
		public UnityEngine.Color colorValue
		{
			get
			{
				return this.m_Color;
			}
			set
			{
				this.m_Color = value;
			}
		}
		//
		// AnimationCurve
		//
		public UnityEngine.AnimationCurve animationCurveValue
		{
			get
			{
				return this.m_Curve;
			}
			set
			{
				this.m_Curve = value;
			}
		}

		public Type valueType
		{
			get
			{
				// A lookup that yields null leaves the cache empty, so every later read tries the
				// lookup again.
				if (this.m_ValueType == null &&
					!String.IsNullOrEmpty(this.m_ValueTypeName) &&
					!String.IsNullOrEmpty(this.m_ValueAssemblyName))
				{
					this.m_ValueType = UTools.FindType(this.m_ValueTypeName, this.m_ValueAssemblyName);
				}
				return this.m_ValueType;
			}
			set
			{
				if (value == null)
				{
					this.m_ValueTypeName = String.Empty;
					this.m_ValueAssemblyName = String.Empty;
				}
				else
				{
					// Keeps the type's short Name and the assembly's simple name; the getter
					// passes exactly these to UTools.FindType.
					this.m_ValueTypeName = value.Name;
					this.m_ValueAssemblyName = value.Assembly.GetName().Name;
				}
				// The cached callbacks read valueType each time they run, so m_CachedCallback
				// needs no reset here.
				this.m_ValueType = null;
			}
		}

		// 激活状态
		public bool enabled
		{
			get
			{
				return this.m_Enabled;
			}
			set
			{
				this.m_Enabled = value;
			}
		}

		// 目标
		public UnityEngine.Object target
		{
			get
			{
				return this.m_Target;
			}
			set
			{
				this.m_Target = value;
				// Dropping the cache makes the next Execute rebuild it; the member-type switch is
				// fixed into the callback when it is built.
				this.m_CachedCallback = null;
			}
		}

		// 成员名称
		public string memberName
		{
			get
			{
				return this.m_MemberName;
			}
			set
			{
				this.m_MemberName = value;
				this.m_CachedCallback = null;
			}
		}

		// 成员类型
		public MemberType memberType
		{
			get
			{
				return this.m_MemberType;
			}
			set
			{
				this.m_MemberType = value;
				this.m_CachedCallback = null;
			}
		}

		// 延迟方式
		public WaitMode waitModel
		{
			get
			{
				return this.m_WaitMode;
			}
			set
			{
				this.m_WaitMode = value;
				this.m_CachedCallback = null;
			}
		}

		// 延迟帧数
		public int waitFrameNumber
		{
			get
			{
				return this.m_WaitFrameNumber;
			}
			set
			{
				this.m_WaitFrameNumber = value;
				this.m_CachedCallback = null;
			}
		}

		// 延迟时间
		public float waitTime
		{
			get
			{
				return this.m_WaitTime;
			}
			set
			{
				this.m_WaitTime = value;
				this.m_CachedCallback = null;
			}
		}

		#endregion

		#region

		/// <summary>
		/// m_Call runs after the target action on every Execute that returns true, and runs alone
		/// when no target or member name is set.
		/// </summary>
		public void Add(Callback call)
		{
			this.m_Call += call;
		}

		/// <summary>
		/// Resets every value to the same defaults as the field initializers, including a new
		/// ease-in-out curve.
		/// </summary>
		public void ClearValue()
		{
			this.m_Obj = null;
			this.m_V2 = UnityEngine.Vector2.zero;
			this.m_V3 = UnityEngine.Vector3.zero;
			this.m_V4 = UnityEngine.Vector4.zero;
			this.m_Rect = new UnityEngine.Rect(0f, 0f, 0f, 0f);
			this.m_Str = String.Empty;
			this.m_Bool = false;
			this.m_Int = 0;
			this.m_Float = 0;
			this.m_Bounds = new UnityEngine.Bounds(UnityEngine.Vector3.zero, UnityEngine.Vector3.one);
			this.m_Color = UnityEngine.Color.white;
			this.m_Curve = UnityEngine.AnimationCurve.EaseInOut(0, 0, 1, 1);
		}

		// 清空参数
		public void Clear()
		{
			// Target, member type, wait settings and valueType are kept; only the values and the
			// member name are cleared.
			this.ClearValue();

			this.m_MemberName = String.Empty;
			this.m_CachedCallback = null;
		}

		// 执行列表
		public static void Execute(List<UEventEntry> delegates)
		{
			// Return values are ignored, so disabled or empty entries are skipped silently.
			delegates.ForEach(d => d.Execute());
		}

		// 代理
		public bool Execute()
		{
			// A disabled entry runs neither the target action nor m_Call.
			if (!this.m_Enabled)
			{
				return false;
			}

			if (this.m_CachedCallback == null)
			{
				// Nothing is cached when target or name is missing, so every such call rechecks
				// and may build the callback once both are set.
				if (this.m_Target != null && !String.IsNullOrEmpty(this.m_MemberName))
				{
					Callback cb = null;

					switch (this.m_MemberType)
					{
						case MemberType.Field:
							cb = () =>
							{
								// Only public instance fields are found; otherwise a warning is
								// logged when the delayed callback runs.
								FieldInfo fi = this.m_Target.GetType().GetField(this.m_MemberName, BindingFlags.Instance | BindingFlags.Public);
								if (fi != null)
								{
									fi.SetValue(this.m_Target, this.GetValue());
								}
								else
								{
									UDebug.LogWarning(string.Format("{0}中没找到字段{1}！", this.m_Target.GetType().Name, this.m_MemberName));
								}
							};
							break;
						case MemberType.Property:
							cb = () =>
							{
								PropertyInfo pi = this.m_Target.GetType().GetProperty(this.m_MemberName, BindingFlags.Instance | BindingFlags.Public);
								if (pi != null)
								{
									pi.SetValue(this.m_Target, this.GetValue(), null);
								}
								else
								{
									UDebug.LogWarning(string.Format("{0}中没找到属性{1}！", this.m_Target.GetType().Name, this.m_MemberName));
								}
							};
							break;
						case MemberType.Method:
							cb = () =>
							{
								MethodInfo mi;
								if (this.valueType == null)
								{
									// With no valueType the method is found by name alone and
									// invoked with no arguments; GetMethod throws
									// AmbiguousMatchException if several public overloads share
									// that name.
									mi = this.m_Target.GetType().GetMethod(this.m_MemberName, BindingFlags.Instance | BindingFlags.Public);
								}
								else
								{
									// Matches a public method with exactly one parameter of
									// valueType, then passes GetValue as that argument.
									mi = this.m_Target.GetType().GetMethod(this.m_MemberName, new Type[] { this.valueType });
								}
								if (mi != null)
								{
									object[] args = null;
									if (this.valueType != null)
									{
										args = new object[] { this.GetValue() };
									}
									mi.Invoke(this.m_Target, args);
								}
								else
								{
									UDebug.LogWarning(string.Format("{0}中没找到方法{1}！", this.m_Target.GetType().Name, this.m_MemberName));
								}
							};
							break;
					}

					// += on a null delegate simply assigns, so the cache holds one lambda that
					// starts a new coroutine on every run, reusing the captured cb.
					this.m_CachedCallback += () => UCoroutine.Start(MethodInvoke(cb));

					this.m_CachedCallback();

					if (this.m_Call != null)
					{
						this.m_Call();
					}

					return true;
				}
				else
				{
					if (this.m_Call != null)
					{
						this.m_Call();

						return true;
					}

					return false;
				}
			}

			// Each call starts another coroutine, so quick repeated calls can overlap their
			// delayed actions.
			this.m_CachedCallback();

			if (this.m_Call != null)
			{
				this.m_Call();
			}

			return true;
		}

		// 方法中断方式
		System.Collections.IEnumerator MethodInvoke(Callback call)
		{
			// cb stays null when m_MemberType is none of the three cases, and the coroutine then
			// ends without acting.
			if (call != null)
			{
				// Wait settings are read when the coroutine runs; e.g. m_WaitFrameNumber 3 yields
				// three times and acts after the third end of frame.
				if (this.m_WaitMode == WaitMode.WaitForEndOfFrame)
				{
					for (int i = 0; i < this.m_WaitFrameNumber; i++)
					{
						yield return new UnityEngine.WaitForEndOfFrame();
					}
				}
				else if (this.m_WaitMode == WaitMode.WaitForSeconds)
				{
					yield return new UnityEngine.WaitForSeconds(this.m_WaitTime);
				}

				call();
			}
		}

		// 返回值
		public object GetValue()
		{
			// Tests valueType against each supported type in turn; any UnityEngine.Object subtype
			// such as GameObject gets m_Obj, and a null or unsupported type gives null. Value
			// types come back boxed.
			Type type = this.valueType;

			if (type == typeof(UnityEngine.Rect))
			{
				return this.m_Rect;
			}
			else if (type == typeof(UnityEngine.Vector2))
			{
				return this.m_V2;
			}
			else if (type == typeof(UnityEngine.AnimationCurve))
			{
				return this.m_Curve;
			}
			else if (type == typeof(UnityEngine.Vector3))
			{
				return this.m_V3;
			}
			else if (type == typeof(UnityEngine.Vector4))
			{
				return this.m_V4;
			}
			else if (type == typeof(String))
			{
				return this.m_Str;
			}
			else if (type == typeof(bool))
			{
				return this.m_Bool;
			}
			else if (type == typeof(int))
			{
				return this.m_Int;
			}
			else if (type == typeof(float))
			{
				return this.m_Float;
			}
			else if (type == typeof(UnityEngine.Bounds))
			{
				return this.m_Bounds;
			}
			else if (type == typeof(UnityEngine.Color))
			{
				return this.m_Color;
			}
			else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				return this.m_Obj;
			}
			else
			{
				return null;
			}
		}

        #endregion
    }
}
