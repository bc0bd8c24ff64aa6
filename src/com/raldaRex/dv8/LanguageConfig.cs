/*
 * Serializable language setup: a list pairing each supported SystemLanguage with a file name, plus
 * the engine and schema folders and the default file name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.raldaRex.dv8
{
	[System.Serializable]
	public class LanguageConfig : BaseConfig
	{
		[Header("Supported")]
		public List<SupportedLanguage> languages;
		
		[Header("Settings")]
		public string engineLangPath = "Engine/Language/";
		public string schemaLangPath = "Language/";
		public string defaultFile = "english";
	}

	[System.Serializable]
	public class SupportedLanguage
	{
		public SystemLanguage language;
		public string fileName;
	}
}
