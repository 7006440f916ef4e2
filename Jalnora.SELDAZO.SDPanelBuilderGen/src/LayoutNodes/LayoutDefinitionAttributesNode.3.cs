/*
 * Describes a designer node for an attributes table in a layout. Each setting is stored in the
 * base node's property bag under a key equal to its property name. IsVisibleProperty hides the
 * grid-navigation setting unless the root layout is a grid.
 * AppendUnusedControlsAbtractLayoutContent writes an empty table into a StringBuilder when the
 * given XML container has no table for this node. The XPath search and the emitted table both use
 * the control name derived from "AttributesTable", so a table written once is found on later
 * calls.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionAttributes", false, "Attributes", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Attributes")]
	[ControlDefAttribute("AttributesTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Visible, "AttributesTable_{InternalName}", true)]
	public class LayoutDefinitionAttributesNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
        /// <summary>
        /// The caption shown for the node is simply its internal name.
        /// </summary>
        public override string InternalCaption { get { return this.InternalName; } }

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Grid")]
        public bool UseInGridNavigation
        {
            // The key string must stay equal to the property name, because IsVisibleProperty
            // matches on that same string.
            get { return this.GetPropertyValue<bool>("UseInGridNavigation"); }
            set { this.SetPropertyValue("UseInGridNavigation", value); }
        }

		[NodePropertyDefinition]
		[Category("Appearance")]
		public DescriptionLayoutEnum DefaultDescriptionsLayout
		{
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DefaultDescriptionsLayout"); }
			set { base.SetPropertyValue("DefaultDescriptionsLayout", value); }
		}

        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType DefaultAttributeClass
        {
            get { return base.GetPropertyValue<ClassType>("DefaultAttributeClass"); }
            set { base.SetPropertyValue("DefaultAttributeClass", value); }
        }

		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool DefaultAttributeReadonlyValue
		{
			get { return base.GetPropertyValue<bool>("DefaultAttributeReadonlyValue"); }
			set { base.SetPropertyValue("DefaultAttributeReadonlyValue", value); }
		}

		[NodePropertyDefinition, Category("Appearance")]
		public bool DefaultAttributeEnabledValue
		{
			get { return base.GetPropertyValue<bool>("DefaultAttributeEnabledValue"); }
			set { base.SetPropertyValue("DefaultAttributeEnabledValue", value); }
		}

        [NodePropertyDefinition, Category("Data Inference"), DefaultValue(AttributeImportInferenceEnum.Unused)]
        public AttributeImportInferenceEnum AttributeImportInference
        {
            get { return base.GetPropertyValue<AttributeImportInferenceEnum>("AttributeImportInference"); }
            set { base.SetPropertyValue("AttributeImportInference", value); }
        }

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Casts the form's root element to LayoutDefinitionRootNode to read its layout type;
            // this is the only conditional property, and every other name returns true.
            if (propertyName == "UseInGridNavigation" && (this.FormDesignerPart.RootElement as LayoutDefinitionRootNode).LayoutType != DynamicLayoutTypeEnum.Grid)
                return false;

            return true;
        }

        public string AttributesTableXpathSearchExpression { get { return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("AttributesTable")); } }

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			// A null container counts as having no table, so markup is appended; if a matching
			// table already exists, nothing is written and no duplicate is added.
			if (contentContainer == null || contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) == null)
			{
				// Builds a cell holding a named table with one empty row; each End call closes its
				// Begin in reverse order so the markup stays nested.
				sb.Append( SDLayoutHelper.BeginTableCell() );
				sb.Append( SDLayoutHelper.BeginTable(this.GetControlNameFromId("AttributesTable")) );
					sb.Append( SDLayoutHelper.BeginTableRow() );
						sb.Append( SDLayoutHelper.EndTableRow() );
				sb.Append(SDLayoutHelper.EndTable());
				sb.Append(SDLayoutHelper.EndTableCell());
			}
		}

        public override int GetHelpPageId()
        {
            return 20794;
        }
	}
}
