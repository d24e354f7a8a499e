/*
 * Lets Unity serialize dictionaries. SerializableDictionaryBase is a Dictionary that uses Unity's
 * serialization callbacks: before serializing it copies its entries into parallel key and value
 * arrays, and after deserializing it rebuilds itself from them. The two-parameter subclass stores
 * values directly. The three-parameter one wraps each value in a Storage object, so values such as
 * Color[] are written as an array of objects instead of an array of arrays. The concrete
 * non-generic classes close these generics over specific types so they can be declared as
 * serialized fields.
 */
using System.Collections.Generic;
using UI.ColorPicker;
using UnityEngine;

/******************* SerializableDictionary *******************/

// Illustrates how to use SerializableDictionary<> in the inspector

[System.Serializable]
public class StringStringDictionary : SerializableDictionary<string, string> { }

/******************* II : SerializableDictionary simple example *******************/

#region SERIALIZABLE CLASS (PLAYER INFO)
[System.Serializable]
public class ObjectColorDictionary : SerializableDictionary<Object, Color> { }
#endregion

/******************* III : Inheritance from SerializableDictionary Class sample *******************/

#region SERIALIZABLE CLASS (COLORS)

[System.Serializable]
public class ColorArrayStorage : SerializableDictionary.Storage<Color[]> { }

[System.Serializable]
public class StringColorArrayDictionary : SerializableDictionary<string, Color[], ColorArrayStorage> { }
#endregion

/******************* IV : Inheritance from SerializableDictionaryBase Class sample *******************/

#region SERIALIZABLE CLASS (COLORS)

[System.Serializable]
public class MyClass
{
	public int i;
	public string str;
}

[System.Serializable]
public class QuaternionMyClassDictionary : SerializableDictionary<Quaternion, MyClass> { }


#endregion

/******************************************************************************************/
/******************************************************************************************/
/******************************************************************************************/

public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{

	/// <summary>
	/// Filled only for serialization and set back to null after a successful load.
	/// </summary>
	[SerializeField]
	private TKey[] m_keys;

	[SerializeField]
	private TValueStorage[] m_values;

	/// <summary>
	/// Subclasses decide whether a value sits in its slot directly or wrapped.
	/// </summary>
	protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);
	protected abstract TValue GetValue(TValueStorage[] storage, int i);

	public SerializableDictionaryBase() { }

	public SerializableDictionaryBase(IDictionary<TKey, TValue> dict) : base(dict)
	{
	}

	protected SerializableDictionaryBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		: base(info, context) { }

	public void CopyFrom(IDictionary<TKey, TValue> dict)
	{
		// Clearing first drops entries that are missing from dict.
		this.Clear();
		foreach (var kvp in dict)
			this[kvp.Key] = kvp.Value;
	}

	public void OnAfterDeserialize()
	{
		// If either array is missing or their lengths differ, the current entries stay untouched.
		// A key repeated in m_keys keeps its later value, so the two pairs collapse into one.
		if (m_keys != null && m_values != null && m_keys.Length == m_values.Length)
		{
			Clear();
			int n = m_keys.Length;
			for (int i = 0; i < n; ++i)
				this[m_keys[i]] = GetValue(m_values, i);

			// OnBeforeSerialize rebuilds both arrays from the dictionary each time, so they are
			// not kept after loading.
			m_keys = null;
			m_values = null;
		}
	}

	public void OnBeforeSerialize()
	{
		// Entries are written in the dictionary's enumeration order, and index i matches across
		// both arrays.
		int n = this.Count;
		m_keys = new TKey[n];
		m_values = new TValueStorage[n];

		int i = 0;
		foreach (var kvp in this)
		{
			m_keys[i] = kvp.Key;
			SetValue(m_values, i, kvp.Value);
			++i;
		}
	}
}

public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue>
{
	public SerializableDictionary() { }

	public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict)
	{
	}

	protected SerializableDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		: base(info, context) { }

	protected override TValue GetValue(TValue[] storage, int i)
	{
		return storage[i];
	}

	protected override void SetValue(TValue[] storage, int i, TValue value)
	{
		storage[i] = value;
	}
}

public class SerializableDictionary<TKey, TValue, TValueStorage> : SerializableDictionaryBase<TKey, TValue, TValueStorage>
	where TValueStorage : SerializableDictionary.Storage<TValue>, new()
{
	public SerializableDictionary() { }

	public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict)
	{
	}

	protected SerializableDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		: base(info, context) { }

	protected override TValue GetValue(TValueStorage[] storage, int i)
	{
		return storage[i].data;
	}

	protected override void SetValue(TValueStorage[] storage, int i, TValue value)
	{
		// Each slot needs a new wrapper, because a freshly allocated array of a class type holds
		// only nulls.
		storage[i] = new TValueStorage();
		storage[i].data = value;
	}
}

/// <summary>
/// Holds Storage, the wrapper in which the three-parameter SerializableDictionary keeps each value.
/// </summary>
public class SerializableDictionary
{
	/// <summary>
	/// Marked serializable so Unity writes its data field; subclass it for a concrete T, as
	/// ColorArrayStorage does.
	/// </summary>
	[System.Serializable]
	public class Storage<T>
	{
		public T data;
	}
}
