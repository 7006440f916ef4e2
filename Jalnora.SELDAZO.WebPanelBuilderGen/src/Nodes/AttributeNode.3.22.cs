/*
 * Decides which designer properties of an attribute node are shown, and builds the parameter
 * dictionaries used to render the attribute either in an attributes section or as a grid column.
 * Visibility depends on whether the parent is a GridColumnsNode, the root form's generator, the
 * owning grid's settings and report actions, and the database type of the referenced attribute.
 * The two dictionary builders share the control-info, tooltip, alt-text, size and BLOB logic but
 * emit different keys, such as GxWidth versus ColWidth and AutoResize versus ColAutoResize. The
 * class attributes declare controls and variables whose name patterns include {InternalName}.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Core.UI.Winforms;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.UI;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Conditional;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Conditional.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Node;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DesignerNode;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Attr;
using Jalnora.GXplorer.Common.Providers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.Core.UI;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.ContextMenu;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Config.UI.ControlInfo;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Both, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Both, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Both, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Both, "Table_Container_{InternalName}",true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Both, "{InternalName}_GridSettingsContainer",true)]
	[NodeDefinitionAttribute("Attribute", false, @"LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[IconDef("NoSkipAttribute", @"LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Both, "{InternalName}_att_ContextHelpImage",true)]
	[IconDef("InvisibleAttribute", @"LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Both, "{InternalName}_var_RightText",true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Both, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Both, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Both, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Both, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Both, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Both, "TextBlock_var_{InternalName}",true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Both, "{InternalName}_var_LeftText",true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// Values being edited are read from propertyBag, while other checks read this node's own
		// fields. Any property name without a case throws, so every new property needs a case
		// here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// The responsive-size flags apply only to grid columns, and only when the root
					// node, cast to WebFormNode, uses the AbstractLayout generator.
					if (!(ParentNode is GridColumnsNode))
						return false;
					return (Document.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.AbstractLayout;
				case "UseInExport":
					if (!(ParentNode is GridColumnsNode))
						return false;
					// ParentNode.ParentNode is the GridNode that owns this column list, and
					// UseInExport shows only if that grid has at least one Excel report action.
					return (ParentNode.ParentNode as GridNode).Actions.GetReportActions(ReportTypes.Excel).Any();
				case "IncludeAggregation":
					if (!(ParentNode is GridColumnsNode))
						return false;
					// A null reference, or one that does not resolve to an Attribute, hides the
					// aggregation option; only NUMERIC attributes show it.
					var aggregationRef = this.Attribute;
					var aggregationAttr = aggregationRef != null ? aggregationRef.GetKBObject(Model) as Attribute : null;
					return aggregationAttr != null && aggregationAttr.Type == eDBType.NUMERIC;
				case "AllowRuntimeColumnSelection":
					if (!(ParentNode is GridColumnsNode))
						return false;
					return (ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;
				// SelectedByDefault needs both the grid-level runtime column selection and this
				// column's own AllowRuntimeColumnSelection flag.
				case "SelectedByDefault":
					if (!(ParentNode is GridColumnsNode))
						return false;
					if (!(ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection)
						return false;
					return AllowRuntimeColumnSelection;
				// The GetType equality accepts only an exact GridColumnsNode, unlike the "is"
				// checks above, which also accept subclasses.
				case "LeftTextTheme":
					if (!Visible)
						return false;
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return false;
					return ParentNode.GetType() == typeof(GridColumnsNode);
				case "RightTextTheme":
					if (!Visible)
						return false;
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return false;
					return ParentNode.GetType() == typeof(GridColumnsNode);
				case "DescriptionTheme":
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return ParentNode.GetType() == typeof(GridColumnsNode);
				// Width and Height are hidden while AutoResize is on, matching the builders below,
				// which emit sizes only when AutoResize is false.
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "AlternateText":
					// The reference is read from the bag under the lowercase key "attribute".
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Model);
				case "ContextualHelpValue":
					return this.Visible;
				case "NoSkip":
					return ParentNode.GetType() == typeof(GridColumnsNode);
				// Tooltip follows the Visible value in the bag, while ContextualHelpValue above
				// follows the node's own Visible field.
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				// Display is offered only for BLOB attributes, the same test that adds
				// PROP_BLOB_DISPLAY in both builders.
				case "Display":
					var ref1 = this.Attribute;
					if (ref1 != null)
					{
						var attr = ref1.GetKBObject(Model) as Attribute;
						return attr != null && attr.Type == eDBType.BLOB;
					}
					return false;
				case "ConditionalCellClasses":
					// The "as" cast makes any GridColumnsNode or subclass parent qualify.
					return (this.ParentNode as GridColumnsNode)!=null;
				case "LeftText":
				case "RightText":
					if (!Visible)
						return false;
					return ParentNode.GetType() == typeof(GridColumnsNode);
				default:
					throw new WebPanelDesignerException(string.Format(MessageCenter.AttributeProperyIsNotDeclared, propertyName,Name));
			}
		}

		// Returns false when the reference is null or does not resolve to an Attribute, so only a
		// resolved IMAGE attribute yields true.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference != null)
			{
				var attr = kbObjectReference.GetKBObject(model) as Attribute;
				if (attr != null)
					return attr.Type == eDBType.IMAGE;
			}
			return false;
		}

		public string GenerateWebDescription
		{
			get
			{
				// For InternalName "Price" the control name is "TextBlock_att_Price"; a null
				// DescriptionTheme becomes an empty theme string.
				return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : String.Empty, Description);
			}
		}

		// Builds the parameters for an attribute shown outside a grid, with Gx-prefixed size keys.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();

			//Format
			parameters.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			//ControlInfo
			ControlInfoNode controlInfoNode;
			// Control info writes into the same dictionary, and Dictionary.Add throws
			// ArgumentException on a duplicate key, so control info must not add a key that this
			// method adds later.
			if ((controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
				controlInfoNode.GetControlInfoProperties(parameters);

			parameters.Add("AutoResize", AutoResize);

			if (!String.IsNullOrEmpty(Tooltip))
			{
				// The tooltip passes through ParseQuotesInText before it is stored as the title.
				parameters.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!String.IsNullOrEmpty(AlternateText))
			{
				parameters.Add("alt", AlternateText);
			}

			// A size is emitted only when AutoResize is off and the value is non-empty; an empty
			// Width or Height leaves its key out.
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					parameters.Add("GxWidth", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					parameters.Add("GxHeight", Height);
				}
			}

			// The null-conditional yields null when no attribute is referenced, so the BLOB key is
			// then skipped.
			var ref1 = Attribute?.GetKBObject(Model);
			if (ref1 is Attribute attr && attr.Type == eDBType.BLOB)
			{
				parameters.Add("PROP_BLOB_DISPLAY", this.Display);
			}

			return parameters;
		}

		// Builds the parameters for the attribute as a grid column, using Col-prefixed keys for
		// read-only state, auto-resize and width.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();

			parameters.Add("ReturnOnClick", ReturnOnClick);

			// ColReadOnly is only ever added as true; when ReturnOnClick is false the key is
			// absent rather than false.
			if (ReturnOnClick)
			{
				parameters.Add("ColReadOnly", true);
			}

			//ControlInfo
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
				controlInfoNode.GetControlInfoProperties(parameters);

			parameters.Add("ColAutoResize", AutoResize);

			if (!String.IsNullOrEmpty(Tooltip))
			{
				parameters.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!String.IsNullOrEmpty(AlternateText))
			{
				parameters.Add("alt", AlternateText);
			}

			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					parameters.Add("ColWidth", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					// Height keeps the plain key "Height" here, while width uses ColWidth.
					parameters.Add("Height", Height);
				}
			}

			// GxFormat is added after control info here, so a GxFormat key from control info would
			// throw on this line rather than earlier.
			parameters.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			var ref1 = Attribute?.GetKBObject(Model);
			if (ref1 is Attribute attr && attr.Type == eDBType.BLOB)
			{
				parameters.Add("PROP_BLOB_DISPLAY", this.Display);
			}
			return parameters;
		}
	}
}
