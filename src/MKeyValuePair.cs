/*
 * Holds one mutable key and value; UDictionary hands out fresh pairs built from its lists, so
 * changing a returned pair leaves the dictionary unchanged.
 */
namespace VELNELIA.VALDEZO
{

	public sealed class MKeyValuePair<TKey, TValue>
	{
		#region 变量

		TKey m_Key;
		TValue m_Value;

		#endregion

		#region 构造

		public MKeyValuePair(TKey key, TValue value)
		{
			this.m_Key = key;
			this.m_Value = value;
		}

		#endregion

		#region 属性

		// 键
		public TKey key
		{
			get
			{
				return this.m_Key;
			}
			set
			{
				this.m_Key = value;
			}
		}

		// 值
		public TValue value
		{
			get
			{
				return this.m_Value;
			}
			set
			{
				this.m_Value = value;
			}
		}

		#endregion
	}
}
