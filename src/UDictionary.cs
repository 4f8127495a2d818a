/*
 * Stores key and value pairs in two parallel serialized lists, where index i of m_Keys belongs
 * with index i of m_Values. Add, Remove, RemoveAt, Insert and Clear change both lists together so
 * they stay the same length. Lookups are linear searches with IndexOf or Contains. Pairs returned
 * by the int indexer, CopyTo and enumeration are new MKeyValuePair objects, so editing them does
 * not change stored data.
 */
namespace VELNELIA.VALDEZO
{

	using System;
	using System.Collections;
	using System.Collections.Generic;

	[System.Serializable]
	public class UDictionary<TKey, TValue> : IEnumerable<MKeyValuePair<TKey, TValue>>, IEnumerable
	{
		#region 变量

		[UnityEngine.SerializeField]
		List<TKey> m_Keys = new List<TKey>();

		[UnityEngine.SerializeField]
		List<TValue> m_Values = new List<TValue>();

		#endregion

		#region 构造

		public UDictionary()
		{
		}

		public UDictionary(UDictionary<TKey, TValue> dic)
		{
			// Copies the other dictionary's lists through its array snapshots, so the two share no
			// list; the stored entries themselves are not cloned.
			this.m_Keys = new List<TKey>(dic.keys);
			this.m_Values = new List<TValue>(dic.values);
		}

		#endregion

		#region 属性

		public TKey[] keys
		{
			get
			{
				return this.m_Keys.ToArray();
			}
		}

		public TValue[] values
		{
			get
			{
				return this.m_Values.ToArray();
			}
		}

		public TValue this[TKey key]
		{
			get
			{
				// IndexOf yields -1 for a missing key, and List then throws
				// ArgumentOutOfRangeException; TryGetValue depends on that throw.
				int i = this.m_Keys.IndexOf(key);

				return this.m_Values[i];
			}
			set
			{
				int i = this.m_Keys.IndexOf(key);

				this.m_Values[i] = value;
			}
		}

		public TKey this[TValue v]
		{
			get
			{
				// Looks up in reverse by value: when values repeat, the key of the first match is
				// read or replaced.
				int i = this.m_Values.IndexOf(v);

				return this.m_Keys[i];
			}
			set
			{
				int i = this.m_Values.IndexOf(v);

				this.m_Keys[i] = value;
			}
		}

		public MKeyValuePair<TKey, TValue> this[int index]
		{
			get
			{
				// Only the upper bound is tested here; a negative index reaches List and throws
				// there.
				if (index >= this.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				return new MKeyValuePair<TKey, TValue>(
					this.m_Keys[index],
					this.m_Values[index]
					);
			}
			set
			{
				if (index >= this.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				// Unlike Add, this runs no duplicate-key check.
				this.m_Keys[index] = value.key;
				this.m_Values[index] = value.value;
			}
		}

		public int Count
		{
			get
			{
				return this.m_Keys.Count;
			}
		}

		#endregion

		#region 函数

		// 清空
		public void Clear()
		{
			this.m_Keys.Clear();
			this.m_Values.Clear();
		}

		// 包含主键
		public bool ContainsKey(TKey key)
		{
			if (this.Count == 0)
			{
				return false;
			}

			return this.m_Keys.Contains(key);
		}

		// 包含值
		public bool ContainsValue(TValue value)
		{
			if (this.Count == 0)
			{
				return false;
			}

			return this.m_Values.Contains(value);
		}

		// 拷贝到数组中
		public void CopyTo(MKeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			if (this.Count == 0)
			{
				return;
			}

			if (array == null)
			{
				throw new ArgumentNullException();
			}

			if ((arrayIndex < 0) || (array.Length <= arrayIndex))
			{
				throw new ArgumentOutOfRangeException();
			}

			// Example: array length 5, arrayIndex 3 and Count 2 passes and fills slots 3 and 4;
			// with Count 3 it throws, since 5 - 3 < 3.
			if (array.Length - arrayIndex < this.Count)
			{
				throw new ArgumentException();
			}

			for (int i = 0; i < this.Count; i++)
			{
				array[arrayIndex++] = new MKeyValuePair<TKey, TValue>(
					this.m_Keys[i],
					this.m_Values[i]
					);
			}
		}

		public void AddRange(UDictionary<TKey, TValue> dict)
		{
			for (int i = 0; i < dict.Count; i++)
			{
				// A duplicate key throws in Add, which is logged and skipped, so the remaining
				// pairs are still added.
				try
				{
					this.Add(dict[i]);
				}
				catch (Exception ex)
				{
					UDebug.LogError(ex);
				}
			}
		}

		// 添加键值对
		public void Add(MKeyValuePair<TKey, TValue> kvp)
		{
			this.Add(kvp.key, kvp.value);
		}

		// 添加键值对
		public void Add(TKey key, TValue value)
		{
			if (this.m_Keys.Contains(key))
			{
				throw new ArgumentException("key already present in dictionary", "key: " + key);
			}

			this.m_Keys.Add(key);
			this.m_Values.Add(value);
		}

		// 删除键值对
		public bool Remove(TKey key)
		{
			int index = this.m_Keys.IndexOf(key);

			if (index != -1)
			{
				this.m_Keys.RemoveAt(index);
				this.m_Values.RemoveAt(index);
			}

			return index != -1;
		}

		// 删除键值对
		public void RemoveAt(int index)
		{
			if (index >= this.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			this.m_Keys.RemoveAt(index);
			this.m_Values.RemoveAt(index);
		}

		// 是否有键
		public bool TryGetValue(TKey key, out TValue value)
		{
			// A missing key throws and ends in catch; a stored null also returns false, but value
			// then holds that null.
			try
			{
				value = this[key];

				return value != null;
			}
			catch
			{
				value = default(TValue);

				return false;
			}
		}

		// 插入键值对
		public void Insert(int index, MKeyValuePair<TKey, TValue> kvp)
		{
			// An index equal to Count throws, so Insert cannot append; Add places at the end.
			if (index >= this.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			this.m_Keys.Insert(index, kvp.key);
			this.m_Values.Insert(index, kvp.value);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<MKeyValuePair<TKey, TValue>> GetEnumerator()
		{
			// Enumerates a copied list, so changing the dictionary during a foreach does not
			// disturb the loop.
			List<MKeyValuePair<TKey, TValue>> list = new List<MKeyValuePair<TKey, TValue>>();

			for (int i = 0, imax = this.Count; i < imax; i++)
			{
				list.Add(this[i]);
			}

			return list.GetEnumerator();
		}
        #endregion
    }
}
