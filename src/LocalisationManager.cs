using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, read from Resources/Localisation/&lt;language&gt; (English when there is no table for the
/// device's language): one "key=text" a line, with "\n" for a line break. A missing key comes back as itself.
/// </summary>
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
	private readonly Dictionary<string, string> m_Texts = new Dictionary<string, string>();

	public override void Awake()
	{
		base.Awake();

		TextAsset lTable = Resources.Load<TextAsset>("Localisation/" + Application.systemLanguage)
			?? Resources.Load<TextAsset>("Localisation/English");
		foreach (string lLine in lTable.text.Split('\n'))
		{
			int lSplit = lLine.IndexOf('=');
			if (lSplit > 0)
			{
				m_Texts[lLine.Substring(0, lSplit).Trim()] = lLine.Substring(lSplit + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
	}

	public bool HasLocalisation(string pKey)
	{
		return m_Texts.ContainsKey(pKey);
	}

	public string GetLocalisation(string pKey)
	{
		string lText;
		return m_Texts.TryGetValue(pKey, out lText) ? lText : pKey;
	}

	/// <summary>
	/// The key's "_Plural" text for any count but one, where the table has it.
	/// </summary>
	public string GetLocalisationPlural(string pKey, int pCount)
	{
		return pCount != 1 && HasLocalisation(pKey + "_Plural") ? GetLocalisation(pKey + "_Plural") : GetLocalisation(pKey);
	}
}
