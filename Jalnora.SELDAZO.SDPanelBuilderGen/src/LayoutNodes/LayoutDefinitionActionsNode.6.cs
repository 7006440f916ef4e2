/*
 * Defines an "Actions" layout-definition node that keeps its settings in the node's property bag
 * and owns one table control identified by "AttributesTable". The XPath property locates that
 * table in layout XML by its resolved control name. AppendUnusedControlsAbtractLayoutContent uses
 * that XPath so it emits an empty placeholder table only when the container does not already hold
 * one.
 */
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Patterns;
using Jalnora.Architecture.UI.Framework.DesignSurface;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Forms;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[ControlDef(
		controlId: "AttributesTable",
		controlType: ControlType_Enum.Undefined,
		controlVisibility: ControlVisibilityType_Enum.Always,
		namingPattern: "ActionsTable_{InternalName}",
		generateController: true)]
	[NodeDefinition(
		nodeName: "Actions",
		isFolder: false,
		imageName: "LanviRa.Resources.Icons, Actions",
		resourcesType: typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName"
	)]
	class LayoutDefinitionActionsNode : BaseDesignerNode,  IDynamicLayoutDefinitionNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
	{
		/// <summary>
		/// The node's caption is just InternalName, with no fallback when that name is empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}


		/// <summary>
		/// Stored under the property-bag key "DefaultType"; the attribute declares Button as the
		/// default.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ActionTypeEnum.Button)]
        public ActionTypeEnum DefaultType
		{
			get
			{
				return base.GetPropertyValue<ActionTypeEnum>("DefaultType");
			}
			set
			{
				SetPropertyValue("DefaultType", value);
			}
		}

        [NodePropertyDefinition]
        [Category("Appearance")]
		public ActionNode.ButtonTypeEnum DefaultButtonType
		{
			get
			{
				return base.GetPropertyValue<ActionNode.ButtonTypeEnum>("DefaultButtonType");
			}
			set
			{
				SetPropertyValue("DefaultButtonType", value);
			}
		}

		[NodePropertyDefinition]
        [Category("Appearance")]
        public ActionNode.ButtonVariantEnum DefaultVariant
		{
			get
			{
				return base.GetPropertyValue<ActionNode.ButtonVariantEnum>("DefaultVariant");
			}
			set
			{
				SetPropertyValue("DefaultVariant", value);
			}
		}

		/// <summary>
		/// Returns true for every property name, so this check hides none of the node's properties.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		 /// <summary>
		 /// Matches any descendant table element whose controlName attribute equals the name
		 /// resolved for the "AttributesTable" control id.
		 /// </summary>
		 public string AttributesTableXpathSearchExpression { get { return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("AttributesTable")); } }
         	
		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
	 		 // A null container counts as having no table, so the placeholder is written; when a
	 		 // matching table already exists nothing is appended, which keeps it from being
	 		 // emitted twice.
	 		 if ( contentContainer == null || contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) == null )
             {
                 // Appends a cell that wraps a table named for "AttributesTable" holding one empty
                 // row; the begin and end calls must stay paired and nested in this order.
                 sb.Append(SDLayoutHelper.BeginTableCell());
                 sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("AttributesTable")));
                 sb.Append(SDLayoutHelper.BeginTableRow());
                 sb.Append(SDLayoutHelper.EndTableRow());
                 sb.Append(SDLayoutHelper.EndTable());
                 sb.Append(SDLayoutHelper.EndTableCell());
             }
		}

        public override int GetHelpPageId() { return 20793; }
	}
}
