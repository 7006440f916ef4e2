/*
 * Keeps a per-language import version for a tool in hidden KBModel properties. It re-imports a
 * language's export file when the tool assembly's informational version is newer than the stored
 * one. Subclasses supply the assembly type, the export folder, a property-name format taking the
 * language name, and the tool name. DefineVersionProperties registers the properties that the get
 * and set methods use. CheckLanguageVersion compares versions under a model lock, imports, stores
 * the new version and saves, then marks the language as checked in a per-model cache so later
 * calls skip it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Common.Properties;
using Artech.Common.Properties.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.Language
{
	public abstract class Versioning
	{
		/// <summary>
		/// The type whose assembly supplies the current version in GetCurrentVersion.
		/// </summary>
		private readonly Type m_type;
		readonly LanguageChecked languageChecked = new LanguageChecked();

		public const string EnglishLanguageName = "English";
		public const string SpanishLanguageName = "Spanish";
		public const string PortugueseLanguageName = "Portuguese";

		/// <summary>
		/// Only these names get version properties, can be deleted, or are checked by
		/// CheckActiveLanguagesVersions.
		/// </summary>
		static public readonly string[] SupportedLanguages = new string[] { EnglishLanguageName, SpanishLanguageName, PortugueseLanguageName };

		/// <summary>
		/// Static, so it is shared by every Versioning instance. While any import runs, calls to
		/// CheckLanguageVersion from any instance return at once without marking the language as
		/// checked.
		/// </summary>
		static private bool m_checkingLanguageVersion = false;

		protected readonly string m_exportsPath;

		/// <summary>
		/// A format string with {0} for the language name. For example, the template "Tool{0}Ver"
		/// with "Spanish" gives "ToolSpanishVer".
		/// </summary>
		private readonly string m_propertyNameTemplate;
		private readonly string m_toolName;

		public Versioning(Type type, string exportsPath, string propertyNameTemplate, string toolName)
		{
			m_type = type;
			m_exportsPath = exportsPath;

			m_propertyNameTemplate = propertyNameTemplate;
			m_toolName = toolName;
		}

		string GetLanguagePropertyName(string languageName)
		{
			return string.Format(m_propertyNameTemplate, languageName);
		}

		protected virtual string GetLanguageExportFilename(string languageName)
		{
			// Gives, for example, exportsPath\Spanish.xml. Subclasses may override the file name.
			return m_exportsPath + "\\" + languageName + ".xml";
		}

		/// <summary>
		/// Define the properties for the given package where the current version is to be saved
		/// </summary>
		/// <param name="package"></param>
		public void DefineVersionProperties(Artech.Common.Properties.PropertiesDefinition package)
		{
			foreach (string languageName in SupportedLanguages.Select(s => GetLanguagePropertyName(s)))
			{
				// Each property starts at "0.0" and is hidden by InvisibleResolver. The category
				// path groups the properties under the tool name.
				PropDefinition propDefinition = new PropDefinition(languageName, typeof(string), "Version\\" + m_toolName + "\\Language", "", "0.0");
				propDefinition.Resolvers.Add(new InvisibleResolver());
				package.Add(propDefinition);
			}
		}

		public void DefineVersionProperties(AbstractPackage package)
		{
			// Registers the definitions under the key computed for KBModel.
			string objectKey = Artech.Common.Properties.DefinitionsHelper.GetPropertiesDefinitionKey<Artech.Architecture.Common.Objects.KBModel>();
			Artech.Common.Properties.PropertiesDefinition objPropDefs = new Artech.Common.Properties.PropertiesDefinition(objectKey);
			DefineVersionProperties(objPropDefs);
			package.AddPropertiesDefinition(objectKey, objPropDefs);
		}

		void SetLanguageVersion(KBModel model, string languageName, Version languageVersion)
		{
			model.SetPropertyValue(GetLanguagePropertyName(languageName), languageVersion.ToString());
		}

		/// <summary>
		/// Get the version of the given language. This is normally saved as a property in the KBModel
		/// </summary>
		/// <param name="model"></param>
		/// <param name="languageName"></param>
		/// <returns></returns>
		public Version GetLanguageVersion(KBModel model, string languageName)
		{
			// A null value means nothing was stored and reads as 0.0. A non-null string must parse
			// as a Version, or the constructor throws.
			string version = model.GetPropertyValue<string>(GetLanguagePropertyName(languageName));
			if (version != null)
				return new Version(version);
			else
				return new Version(0, 0);
		}

		Version GetCurrentVersion()
		{
			// The informational version must be a dotted numeric string that Version can parse.
			// With no attribute the tool reports 0.1, which still beats the 0.0 default and so
			// triggers an import.
			object[] attributes = m_type.Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false);
			if (attributes == null || !attributes.Any())
				return new Version(0, 1);
			return new Version((attributes[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
		}

		public void DeleteLanguage(KBModel model, string languageName)
		{
			if (SupportedLanguages.Contains(languageName))
			{
				// Only a language already marked as checked for this model is reset. Unmarking it
				// and setting its version to 0.0 makes the next CheckLanguageVersion import it
				// again.
				var myChecked = languageChecked.GetValue(model);
				if (myChecked.Contains(languageName))
				{
					myChecked.Remove(languageName);
					languageChecked.SetValue(model, myChecked);
					SetLanguageVersion(model, languageName, new Version(0, 0));
					model.Save();
				}
			}
		}
		/// <summary>
		/// Subclasses can return false for a model, and then CheckLanguageVersion does nothing.
		/// </summary>
		public virtual bool LanguageVersionCheckEnabled(KBModel model) => true;

		/// <summary>
		/// Checks the version of the Language and import it if required
		/// </summary>
		/// <param name="model"></param>
		/// <param name="languageName"></param>
		public void CheckLanguageVersion(KBModel model, string languageName)
		{
			if (!LanguageVersionCheckEnabled(model)) return;
			
			HashSet<string> myChecked = languageChecked.GetValue(model);
			
			// Skips a language already handled for this model, and any call made while an import
			// is running.
			if (m_checkingLanguageVersion || myChecked.Contains(languageName))
				return;
			// The lock from WriteLock.GetWriterLock is held across the comparison, the import and
			// the save.
			using (WriteLock.GetWriterLock(model, true))
			{
				Version currentVersion = GetCurrentVersion();
				Version templateVersion = GetLanguageVersion(model, languageName);
				// With a stored 1.2 and a current 1.3 the import runs; equal versions skip it.
				if (currentVersion > templateVersion)
				{
					m_checkingLanguageVersion = true;
					try
					{
						// The version is stored and the model saved only when the import returns
						// true. The language is still marked as checked below either way.
						if (ImportExport.ImportLanguageUpdate(model, GetLanguageExportFilename(languageName)))
						{
							SetLanguageVersion(model, languageName, currentVersion);
							model.Save();
						}
					}
					catch (System.IO.IOException ex)
					{
						// An IOException becomes a warning. Other exceptions propagate, and the
						// language is then not marked as checked.
						SELDAZOOutput.Warning($"Language {languageName} is not supported by {m_toolName}. Error text: '{ex.Message}'.");
					}
					finally
					{
						m_checkingLanguageVersion = false;
					}
				}
			}
			//Just checked once foreach process..
			myChecked.Add(languageName);
			languageChecked.SetValue(model, myChecked);
		}

		public virtual void CheckActiveLanguagesVersions(KBModel model)
		{
			// Only KB languages whose names appear in SupportedLanguages are checked.
			foreach (var name in Artech.Genexus.Common.Objects.Language.GetAll(model).Select(l => l.Name).Where(name => SupportedLanguages.Contains(name)))
			{
				CheckLanguageVersion(model, name);
			}
		}

		/// <summary>
		/// A per-model set of language names already checked, stored through the
		/// CacheInModelProperty base under CacheKey. Create builds the empty set for a model that
		/// has none yet.
		/// </summary>
		private class LanguageChecked : CacheInModelProperty<HashSet<string>>
		{
			public override string CacheKey => "K2BT_LanguageChecked";

			public override bool RestoreAfterReloadModels => true;

			public override HashSet<string> Create(KBModel model)
			{
				return new HashSet<string>();
			}
		}
	}

}
