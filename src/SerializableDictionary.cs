using System;
using System.Collections.Generic;

/// <summary>
/// A dictionary that may be a serialised field of a component or asset; the lookups of the level
/// data and the campaign's prefab table derive from it with fixed key and value types.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
