using System;
using System.Collections.Generic;

/// <summary>
/// The registry of every character trait (the campaign's inspector list). Random picks prefer
/// traits the campaign hasn't handed out yet, so clones don't keep repeating the same ones; the
/// traits handed out are saved with the campaign.
/// </summary>
[Serializable]
public class CharacterTraits
{
	public CharacterTrait[] traits = new CharacterTrait[0];

	[NonSerialized] Dictionary<CharacterTrait.Tag, CharacterTrait> byTag;
	[NonSerialized] HashSet<CharacterTrait.Tag> m_handedOut;

	HashSet<CharacterTrait.Tag> handedOut
	{
		get { return m_handedOut ?? (m_handedOut = new HashSet<CharacterTrait.Tag>(new CharacterTrait.TagComparer())); }
	}

	public void Init()
	{
		byTag = new Dictionary<CharacterTrait.Tag, CharacterTrait>(new CharacterTrait.TagComparer());
		foreach (CharacterTrait trait in traits)
			if (trait != null && !byTag.ContainsKey(trait.tag))
				byTag.Add(trait.tag, trait);
		handedOut.Clear();
	}

	public CharacterTrait getFromTag(CharacterTrait.Tag tag)
	{
		if (byTag == null)
			Init();
		CharacterTrait trait;
		return byTag.TryGetValue(tag, out trait) ? trait : null;
	}

	/// <summary>Matches the localized name or the tag's name, ignoring case.</summary>
	public CharacterTrait getFromName(string name)
	{
		foreach (CharacterTrait trait in traits)
		{
			if (trait == null)
				continue;
			if (string.Equals(trait.getName(), name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(trait.tag.ToString(), name, StringComparison.OrdinalIgnoreCase))
				return trait;
		}
		return null;
	}

	/// <summary>
	/// A random trait of either alignment (NONE allows none) that isn't among, nor shares a tag
	/// group with, usedTraits, and isn't in excludeTraits; null when none qualifies.
	/// preferNotHandedOut picks among the traits not handed out yet while there are any;
	/// handOut records the pick as handed out.
	/// </summary>
	public CharacterTrait getRandom(CharacterTrait.Alignment alignment, CharacterTrait.Alignment otherAlignment, List<CharacterTrait> usedTraits, List<CharacterTrait> excludeTraits = null, bool preferNotHandedOut = true, bool handOut = true)
	{
		List<CharacterTrait> candidates = new List<CharacterTrait>();
		foreach (CharacterTrait trait in traits)
		{
			if (trait == null || trait.tag == CharacterTrait.Tag.NONE)
				continue;
			if (trait.alignment == CharacterTrait.Alignment.NONE || (trait.alignment != alignment && trait.alignment != otherAlignment))
				continue;
			if (excludeTraits != null && excludeTraits.Exists(t => t != null && t.tag == trait.tag))
				continue;
			if (usedTraits != null && usedTraits.Exists(t => t != null && (t.tag == trait.tag || (trait.tagGroup != CharacterTrait.TagGroup.NONE && t.tagGroup == trait.tagGroup))))
				continue;
			candidates.Add(trait);
		}
		if (preferNotHandedOut)
		{
			List<CharacterTrait> fresh = candidates.FindAll(t => !handedOut.Contains(t.tag));
			if (fresh.Count > 0)
				candidates = fresh;
		}
		if (candidates.Count == 0)
			return null;
		CharacterTrait pick = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		if (handOut)
			handedOut.Add(pick.tag);
		return pick;
	}

	public void AddKeys(SaveData saveData)
	{
		int n = 0;
		foreach (CharacterTrait.Tag tag in handedOut)
			saveData["characterTraits.handedOut." + n++] = (int)tag;
		saveData["characterTraits.handedOut"] = n;
	}

	public void ReadKeys(SaveData saveData)
	{
		handedOut.Clear();
		int n = saveData.GetValue<int>("characterTraits.handedOut", 0);
		for (int i = 0; i < n; i++)
			handedOut.Add((CharacterTrait.Tag)saveData.GetValue<int>("characterTraits.handedOut." + i, (int)CharacterTrait.Tag.NONE));
	}
}
