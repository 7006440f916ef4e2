/*
 * Registers a generator of the DynamicLayoutGenerator type whose generated and layout objects are
 * both of the SD panel object class. It names "SDDL" as its rules slot. Through
 * SDPanelDesignerDynamicLayoutMetadataInfo, it supplies LayoutDefinitionRootNode as the root node
 * type and no settings node type. Apart from the values it reports, it overrides no behaviour: its
 * after-generation hook and its panel-update hook have empty bodies.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen
{
	public class SDPanelDesignerDynamicLayoutEntryPoint : BaseGeneratorEntryPoint
	{
		/// <summary>
		/// The identifier is a fixed GUID that is returned unchanged through Id. It is distinct
		/// from the one that SDPanelDesignerEntryPoint takes from Constants.
		/// </summary>
		public static readonly Guid _Id = new Guid("62F70C1B-C766-4259-AD51-D4AE0E86F809");

		#region IObjectDesignerGenerator Members

		public override IMetadataTypesInfo GetMetadataTypes()
		{
			return new SDPanelDesignerDynamicLayoutMetadataInfo();
		}

		public override string Icon
		{
			get { return "SDPanel"; }
		}

		public override Guid Id
		{
			get { return _Id; }
		}

		/// <summary>
		/// GetGeneratedObjectGuid and LayoutObjectsClass both return ObjClass.SDPanel.
		/// </summary>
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
			get { return ObjectDesignerGeneratorType.DynamicLayoutGenerator; }
		}

		public override string GeneratorLogo
		{
            // This generator reports a null logo, while SDPanelDesignerEntryPoint returns
            // "SDPanelDesignerLogo".
            get { return null; }
		}

		public override string GeneratorRulesSlotName
		{
            get { return "SDDL"; }
		}

		public override string GeneratorDescription
		{
            get { return "SD Panel Designer Dynamic Layout"; }
		}

		public override string GeneratorName
		{
            get { return "SDPanelDesignerDynamicLayout"; }
		}

		public override void AfterGenerateObject(FormDesignerPart formDesignerPart)
		{
		}

		#endregion

		public override void UpdatePanelRelatedToLayout(Artech.Architecture.Common.Objects.KBObject o)
		{

		}

        public override Version GetInstanceVersion()
        {
            return new Version(14, 1, 0, 0);
        }
    }

	/// <summary>
	/// Supplies the root node type for this generator's metadata and returns null for the settings
	/// node type, unlike SDPanelDesignerMetadataInfo.
	/// </summary>
	public class SDPanelDesignerDynamicLayoutMetadataInfo : IMetadataTypesInfo
	{
		#region IMetadataTypesInfo Members

		public Type GetRootNode()
		{
            return typeof(LayoutDefinitionRootNode);
		}

		public Type GetSettingsNode()
		{
			return null;
		}
		#endregion
	}
}
