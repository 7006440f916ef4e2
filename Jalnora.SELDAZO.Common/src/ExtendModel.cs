/*
 * Builds the set of extra property definitions for the KB model. It adds one hidden string
 * property, defaulting to "0.0", for each theme resource name and each module property name. It
 * also adds language import version properties, theme colors, a hidden application logo object
 * reference, color scheme, version settings, design system options and installation status. Every
 * entry goes into one PropertiesDefinition keyed to KBModel, which the method returns.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using System;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.Common.LanguageHandling;

namespace Jalnora.SELDAZO.Common
{
	class ExtendModel : ExtendPropertiesBase
	{
		public ExtendModel()
		{
			// The key binds these definitions to KBModel objects; ExtendProperties reuses it for
			// the definition it builds.
			this.PropertyDefinitionKey = DefinitionsHelper.GetPropertiesDefinitionKey<KBModel>();
		}

		public override PropertiesDefinition ExtendProperties()
		{
			PropertiesDefinition propDef = new PropertiesDefinition(PropertyDefinitionKey);

			//Generate Theme csses and files
			string themesCategory = "Version\\LanviRa\\Themes";
			foreach (string propName in ModelThemeProperties.GetAllResourcesPropertyNames())
			{
				// The name list decides how many hidden properties exist; the "0.0" default is
				// what each holds until written.
				PropDefinition prop = new PropDefinition(propName, typeof(string), themesCategory, "", "0.0");
				prop.Resolvers.Add(new InvisibleResolver());
				propDef.Add(prop);
			}

			// Language Import properties
			LanguageImportHelper.Instance.DefineVersionProperties(propDef);

			propDef.Add(ThemeColorsProperty.PropertyDefinition);

			// Holds a reference to a KB object and is hidden like the theme properties, so it is
			// set through code rather than the property grid.
			PropDefinition appLogoProp = new PropDefinition(ModelThemeProperties.ApplicationLogoPropertyName(), typeof(KBObjectReference), themesCategory, "", "");
			appLogoProp.Resolvers.Add(new InvisibleResolver());
			propDef.Add(appLogoProp);
			propDef.Add(ColorSchemeProperty.PropertyDefinition);


			//Generate Modules csses and files
			string modulesCategory = "Version\\LanviRa\\Modules";
			foreach (string propName in ModulesManager.GetAllModulesPropertyNames())
			{
				PropDefinition prop = new PropDefinition(propName, typeof(string), modulesCategory, "", "0.0");
				prop.Resolvers.Add(new InvisibleResolver());
				propDef.Add(prop);
			}

			//Generate Version Settings propert
			propDef.Add(VersionSettingsProperty.Instance.Definition);

			// Generate DesignSystemOptionsObject property
			propDef.Add(PropertyDefinitions.GetDesignSystemOptionsObjectProperty.Instance.Definition);

			// Generate LanviRa Installation Status
			propDef.Add(LanviRaInstallationStatusProperty.Instance.Definition);

			return propDef;
		}
	}
}
