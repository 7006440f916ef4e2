/*
 * Registers the SD panel object generator, whose generated and layout objects are both of the SD
 * panel object class, with "SDD" as its rules slot. It adds one model property per native mobile
 * theme property. It checks the active language versions and the theme definition before generator
 * resources are imported. It supplies SDPanelDesignerVersionAdapter to upgrade stored data. When a
 * dynamic layout changes, UpdatePanelRelatedToLayout makes every layout content node of a panel
 * refresh and then saves the panel. Its metadata pairs SDForm as the root node type with
 * SDPanelDesignerSettings as the settings node type.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using Jalnora.SELDAZO.Common.LanguageHandling;
using LanviRa.Utils.Language;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Linq;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen
{
	public class SDPanelDesignerEntryPoint : BaseGeneratorEntryPoint
	{
        /// <summary>
        /// The identifier comes from Constants.SDDesignerGeneratorGUID rather than from a GUID
        /// literal, as in the dynamic layout entry point.
        /// </summary>
        public static readonly Guid _Id = Constants.SDDesignerGeneratorGUID;

		#region IObjectDesignerGenerator Members

		public override IMetadataTypesInfo GetMetadataTypes()
		{
			return new SDPanelDesignerMetadataInfo();
		}

        public override string Icon
		{
            get { return "SDPanel"; }
		}

		public override Guid Id
		{
			get { return _Id; }
		}

		public override Guid GetGeneratedObjectGuid()
		{
            return ObjClass.SDPanel;
		}

        public override Guid LayoutObjectsClass
        {
            get
            {
                return ObjClass.SDPanel;
            }
        }

		public override ObjectDesignerGeneratorType GeneratorType
		{
			get { return ObjectDesignerGeneratorType.ObjectGenerator; }
		}

		public override string GeneratorLogo
		{
            get { return "SDPanelDesignerLogo"; }
		}
		public override string GeneratorRulesSlotName
		{
            get { return "SDD"; }
		}
		public override string GeneratorDescription
		{
            get { return "SD Panel Designer"; }
		}
		public override string GeneratorName
		{
            get { return "SDPanelDesigner"; }
		}

		public override void AfterGenerateObject(FormDesignerPart formDesignerPart)
		{
		}

		#endregion

		/// <summary>
		/// After the base definitions have been added, it adds one string property for each name
		/// that MobileDSCController lists. Each property is placed in the "Version\LanviRa\Themes"
		/// category, has an empty description and has "0.0" as its default value.
		/// </summary>
		public override void AddGeneratorPropertyDefinitionsToModel(PropertiesDefinition kbModelPropsDef)
		{
			base.AddGeneratorPropertyDefinitionsToModel(kbModelPropsDef);

			string categoryName = "Version\\LanviRa\\Themes";

            IEnumerable<string> themeProperties = MobileDSCController.GetAllNativeMobileThemePropertyNames();
            foreach (string themeProperty in themeProperties)
            {
                // Default value must be assigned to be able to send the default values
                // to the data provider.
                PropDefinition propDef = new PropDefinition(themeProperty, typeof(string), categoryName, "", "0.0");
                // Each theme definition gets its own InvisibleResolver instance before it is added
                // to the model definitions.
                propDef.Resolvers.Add(new Common.InvisibleResolver());
                kbModelPropsDef.Add(propDef);
            }
        }

		public override IFormDesignerVersionAdapter GetDataVersionAdapter()
		{
			return new SDPanelDesignerVersionAdapter();
		}

		/// <summary>
		/// Finds every LayoutContent element in the object's FormDesignerPart and lets each one
		/// rebuild itself from its dynamic layout. It then marks the part dirty and saves the whole
		/// object.
		/// </summary>
		public override void UpdatePanelRelatedToLayout(Artech.Architecture.Common.Objects.KBObject o)
		{
			var part = o.Parts.Get<FormDesignerPart>();
			// OfType keeps only the selected elements that really are LayoutContentNode instances
			// and skips any others.
			foreach (LayoutContentNode node in part.SelectElements("//LayoutContent").OfType<LayoutContentNode>())
			{
				node.OnDynamicLayoutChanged();
			}
			// The part is marked dirty before o.Save() so that the changes the nodes just made are
			// flagged on the part that gets saved.
			part.Dirty = true;
			o.Save();
		}

		/// <summary>
		/// Before resources are imported, it checks the active language versions and then the theme
		/// definition, both against the model of the part being imported.
		/// </summary>
		public override void BeforeImportGeneratorResources(FormDesignerPart part)
		{
			var model = part.Model;
			LanguageImportHelper.Instance.CheckActiveLanguagesVersions(model);
            MobileDSCController.CheckThemeDefinition(part.Model);
		}

        public override Version GetInstanceVersion()
        {
            return new Version(14, 1, 0, 0);
        }
    }

	/// <summary>
	/// Supplies the metadata types of the SD panel designer: SDForm as the root node type and
	/// SDPanelDesignerSettings as the settings node type.
	/// </summary>
	public class SDPanelDesignerMetadataInfo : IMetadataTypesInfo
	{
		#region IMetadataTypesInfo Members

		public Type GetRootNode()
		{
			return typeof(SDForm);
		}

		public Type GetSettingsNode()
		{
			return typeof(SDPanelDesignerSettings);
		}
		#endregion
	}
}
