using System.Collections.Generic;

using UnityEngine;

public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	[SerializeField]
	private TKey[] m_keys;
	[SerializeField]
	private TValue[] m_values;

	public SerializableDictionary() { }
	
	public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict.Count)
	{
		foreach (KeyValuePair<TKey, TValue> kvp in dict)
		{
			this[kvp.Key] = kvp.Value;
		}
	}
	
	public void CopyFrom(IDictionary<TKey, TValue> dict)
	{
		this.Clear();
		foreach (KeyValuePair<TKey, TValue> kvp in dict)
		{
			this[kvp.Key] = kvp.Value;
		}
	}
	
	public void OnAfterDeserialize()
	{
		// after the dict has been deserialized set the dictionary values from the KeyValues arrays
		if (m_keys != null && m_values != null && m_keys.Length == m_values.Length)
		{
			this.Clear();
			int count = m_keys.Length;
			for (int i = 0; i < count; i++)
			{
				this[m_keys[i]] = m_values[i];
			}
			m_keys = null;
			m_values = null;
		}
	}
	
	public void OnBeforeSerialize()
	{
		// before the dict is being serialized create the KeyValues arrays from the dictionary
		int count = this.Count;
		m_keys = new TKey[count];
		m_values = new TValue[count];
		int index = 0;
		foreach (KeyValuePair<TKey, TValue> kvp in this)
		{
			m_keys[index] = kvp.Key;
			m_values[index] = kvp.Value;
			index++;
		}
	}
}
