/*
 * Fills a language dropdown with localized names from langDict and switches
 * LocalizationManager.CurrentLanguage when the user picks one, then rebuilds the options and label
 * in the new language.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SettingsChooseLanguage : MonoBehaviour
{
	public Text label;
	Dictionary<string, string> langDict = new Dictionary<string, string>();
	string[] langs = new string[] {"English", "Polish", "German", "French", "Russian", "Spanish"};
	int lastValue;

	private void Start()
	{
		langDict["English"] = "EN_LANG";
		langDict["Polish"] = "PL_LANG";
		langDict["German"] = "DE_LANG";
		langDict["French"] = "FR_LANG";
		langDict["Russian"] = "RU_LANG";
		langDict["Spanish"] = "SP_LANG";
		// The empty key lets the lookups work when CurrentLanguage is empty, but it also adds a
		// seventh, blank option to the dropdown.
		langDict[string.Empty] = string.Empty;
		refreshOptions();
		label.text = ScriptLocalization.Get(langDict[LocalizationManager.CurrentLanguage]);
		_dropdown = GetComponent<Dropdown>();
		lastValue = _dropdown.value;
	}

	private void refreshOptions()
	{
		GetComponent<Dropdown>().options.RemoveAll(obj => true);
		int currentIndex = 0;
		foreach (var lang in langDict.Keys)
		{
			Dropdown.OptionData op = new Dropdown.OptionData();
			op.text = ScriptLocalization.Get(langDict[lang]);
			GetComponent<Dropdown>().options.Add(op);
			if (LocalizationManager.CurrentLanguage == lang)
				currentIndex = GetComponent<Dropdown>().options.Count - 1;
		}

		GetComponent<Dropdown>().value = currentIndex;
	}

	private Dropdown _dropdown;

	public void onDropdownValueChanged()
	{
		var currentIndex = GetComponent<Dropdown>().value;
		// The chosen index is mapped through langs, which lists the names in the order they were
		// added to langDict. Only indexes 0 to 5 are valid, so picking the blank seventh option
		// restores the previous choice.
		if (currentIndex >= langs.Length)
		{
			_dropdown.value = lastValue;
			return;
		}

		var lang = langs[currentIndex];
		lastValue = currentIndex;
		// A name missing from the localization data leaves the language unchanged, although
		// lastValue already holds the new index.
		if (LocalizationManager.HasLanguage(lang))
			LocalizationManager.CurrentLanguage = lang;
		refreshOptions();
		label.text = ScriptLocalization.Get(langDict[LocalizationManager.CurrentLanguage]);
	}
}
