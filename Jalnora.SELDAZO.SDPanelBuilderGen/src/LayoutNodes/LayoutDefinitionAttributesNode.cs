/*
 * Describes the attributes area of a dynamic layout definition as a designer node. It keeps
 * attribute defaults (description layout, class, readonly and enabled values, import inference)
 * and a grid navigation flag in its property bag. That flag is hidden unless the root layout is a
 * grid. During abstract layout building it writes an empty one-row table cell for its control when
 * the XML container lacks a table with that control name.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Packages.Patterns.WorkWithDevices.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Artech.Common.Properties;
using System.Text;
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[ControlDef("AttributesTable", ControlType_Enum.Designer, ControlVisibilityType_Enum.Private, "AttributesTable_{InternalName}", true)]

	[NodeDefinition("LayoutDefinitionAttributes", false, "Attributes", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Attributes")]
	public class LayoutDefinitionAttributesNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{

		public LayoutDefinitionAttributesNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		// Skips 'Attributes' in the tree.
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}

		/// <summary>
		/// Defaults to true; whether the property is shown is decided in IsVisibleProperty from the
		/// root layout type.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]  
		[Category("Grid")]
		[NodePropertyDefinition()]
		public bool UseInGridNavigation
		{
			get { return GetPropertyValue<bool>("UseInGridNavigation"); }
			set { SetPropertyValue("UseInGridNavigation", value); }
		}
		
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public DescriptionLayoutEnum DefaultDescriptionsLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DefaultDescriptionsLayout"); }
			set { SetPropertyValue("DefaultDescriptionsLayout", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition()]
		public ClassType DefaultAttributeClass
		{
			get { return GetPropertyValue<ClassType>("DefaultAttributeClass"); }
			set { SetPropertyValue("DefaultAttributeClass", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition()]
		public bool DefaultAttributeReadonlyValue
		{
			get { return GetPropertyValue<bool>("DefaultAttributeReadonlyValue"); }
			set { SetPropertyValue("DefaultAttributeReadonlyValue", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition()]
		public bool DefaultAttributeEnabledValue
		{
			get { return GetPropertyValue<bool>("DefaultAttributeEnabledValue"); }
			set { SetPropertyValue("DefaultAttributeEnabledValue", value); }
		}

		/// <summary>
		/// Defaults to Unused; the four Appearance settings above declare no DefaultValue.
		/// </summary>
		[Category("Data Inference")]
		[NodePropertyDefinition()]
		[DefaultValue(AttributeImportInferenceEnum.Unused)]
		public AttributeImportInferenceEnum AttributeImportInference
		{
			get { return GetPropertyValue<AttributeImportInferenceEnum>("AttributeImportInference"); }
			set { SetPropertyValue("AttributeImportInference", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only UseInGridNavigation is ever hidden. For example, with the root LayoutType set
			// to anything other than Grid this returns false for that name, while every other name
			// returns true. The root element is cast to LayoutDefinitionRootNode only when that
			// property is asked about, and a root of another type makes the cast throw.
			if (propertyName == "UseInGridNavigation" &&
					(((LayoutDefinitionRootNode)FormDesignerPart.RootElement).LayoutType != DynamicLayoutTypeEnum.Grid))
				return false;

			return true;
		}

		public string AttributesTableXpathSearchExpression
		{
			get
			{
				return string.Format(".//table[@controlName=\"{0}\"]",
					GetControlNameFromId(ControlsId.AttributesTable));
			}
		}
		
		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			// A null container is treated like one lacking the table, so content is written. An
			// existing table with this control name suppresses it.
			if ((contentContainer == null) ||
				(contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) == null))
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(ControlsId.AttributesTable), null, null));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.EndTableRow());
				sb.Append(SDLayoutHelper.EndTable());
				sb.Append(SDLayoutHelper.EndTableCell());
			}
		}

		public override int GetHelpPageId()
		{
			return 20794;
		}

		public static class ControlsId
		{
			/// <summary>
			/// Same id as the first argument of the ControlDef attribute on this class.
			/// </summary>
			public const string AttributesTable = "AttributesTable";
		}

	}
}
