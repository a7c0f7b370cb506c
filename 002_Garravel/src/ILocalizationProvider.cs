/*
 * Looks up localized strings by key, reports the current language, and adds or removes
 * language-change callbacks.
 */
using System;

namespace Garravel
{
	public interface ILocalizationProvider
	{
		void RegisterLanguageChangeCallback(Action onLanguageChange);
		void UnregisterLanguageChangeCallback(Action onLanguageChange);
		string Language{get;}
		string GetLocalized(string key);
	}
}
