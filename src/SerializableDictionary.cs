/*
 * Lets Unity serialize a dictionary by copying its pairs into parallel key and value lists before
 * saving, and rebuilding the dictionary from them after loading.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver {
	[SerializeField, HideInInspector]
	List<TKey> _keys;

	[SerializeField, HideInInspector]
	List<TValue> _values;

	// save the dictionary to lists
	public void OnBeforeSerialize() {
		_keys = new List<TKey>(Count);
		_values = new List<TValue>(Count);

		foreach (KeyValuePair<TKey, TValue> kvp in this) {
			_keys.Add(kvp.Key);
			_values.Add(kvp.Value);
		}
	}

	// load dictionary from lists
	public void OnAfterDeserialize() {
		Clear();

		// Pairs entries only up to the shorter list, and a duplicate key makes Add throw.
		for (int i = 0; i != Mathf.Min(_keys.Count, _values.Count); i++) {
			Add(_keys[i], _values[i]);
		}
	}
}
