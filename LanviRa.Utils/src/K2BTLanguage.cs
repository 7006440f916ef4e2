/*
 * Translates message strings through a language object that is resolved lazily on first use. When
 * ExportFile is set, the language XML is imported from that file; otherwise the language is looked
 * up in the model by key. The first translation builds a dictionary from source message to
 * translated message out of the language structure, and later calls reuse it. ExportFile must be
 * assigned before the first GetTranslation, because the language is resolved only once.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

namespace LanviRa.Utils
{
	/// <summary>
	/// Class that represents a specified language version.
	/// </summary>
	public class K2BTLanguage
	{
		private readonly KBModel m_model;
		private readonly LanguageReference m_languageReference;
		public ImportExport.Xpz? ExportFile;
		private bool m_languageLoaded = false;
		private Artech.Genexus.Common.Objects.Language? m_language;
		private Dictionary<string, string>? m_translations;

		public K2BTLanguage(LanguageReference languageReference, KBModel model)
		{
			m_languageReference = languageReference;
			m_model = model;
		}

		public K2BTLanguage(Artech.Genexus.Common.Objects.Language language)
		{
			m_language = language;
			m_languageLoaded = true;
			m_model = language.Model;
		}

		public string GetTranslation(string message)
		{
			// A null language short-circuits here, so Translations, which dereferences Language,
			// is never built and the message comes back unchanged.
			string? translatedMessage = (Language == null) ? message : SearchLanguage(message);

			if (translatedMessage == null)
				translatedMessage = message;

			return translatedMessage;
		}

		private string? SearchLanguage(string message)
		{
			if (!Translations.ContainsKey(message))
				return null;

			return Translations[message];
		}

		private Artech.Genexus.Common.Objects.Language? Language
		{
			get
			{
				if (!m_languageLoaded)
				{
					// The flag is set before resolving, so a lookup that yields null is not
					// retried; later calls return null and messages pass through untranslated.
					m_languageLoaded = true;
					// Only the reference constructor leaves the reference set; with a Language
					// passed directly the flag is already set, so this lookup never runs.
					if (ExportFile != null)
					{
						XmlNode lngXml = ExportFile.GetObjectXml(m_languageReference.ObjName, m_languageReference.ObjKey.Type);
						if (lngXml != null)
						{
							m_language = new Artech.Genexus.Common.Objects.Language(m_model);
							ImportExport.ImportInObject(lngXml.OuterXml, ImportExport.DoNotUpdateToolsImportOptions, m_language);
						}
					}
					else
					{
						m_language = KBObject.Get(m_model, m_languageReference.ObjKey) as Artech.Genexus.Common.Objects.Language;
					}
				}
				return m_language;
			}
			set
			{
				m_languageLoaded = true;
				m_language = value;
			}
		}

		private Dictionary<string, string> Translations
		{
			get
			{
				if (m_translations == null)
				{
					m_translations = new Dictionary<string, string>();
					foreach (Artech.Genexus.Common.Parts.Translation translation in Language!.LNGStructure.Translations)
					{
						// Indexer assignment is used instead of Add, so a repeated source message
						// keeps its last translation instead of throwing.
						m_translations[translation.Message] = translation.TranslatedMsg;
					}

				}
				return m_translations;
			}
		}
	}
}
