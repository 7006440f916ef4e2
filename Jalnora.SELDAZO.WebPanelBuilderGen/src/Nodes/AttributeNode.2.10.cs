/*
 * Decides which designer properties an attribute node shows and produces its web form markup, and
 * the answer depends on whether the node sits under a GridColumnsNode. Inside a grid the attribute
 * is emitted as a grid column, with properties built by GetPropertiesForGridAttribute. Elsewhere
 * it is emitted as a standalone attribute between optional left and right text blocks, with
 * properties built by GetPropertiesForAttributesSectionAttribute. Both IsVisibleProperty and the
 * property builders resolve the referenced Attribute against the model to branch on its database
 * type.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.GxObjects;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Factories;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Validation;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.Architecture.Common.Helpers;
using System.Collections.Generic;
using Jalnora.Genexus.Common.Descriptors;
using Jalnora.Genexus.Common.Objects;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System.Linq;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef attributes declare controls and variables through name
	// templates in which {InternalName} marks where the node's internal name goes.
	[NodeDefinition("Attribute", false,
			"LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[ControlDef("TableContainer", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "Table_Container_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Rule, "GridKey_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Rule, "SelectionSummary_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Rule, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Rule, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "TextBlock_var_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Rule, "Aggregation_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.BoundControl, ControlVisibilityType_Enum.Rule, "{InternalName}_var_LeftText", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Answers whether the property grid should show the named property. The switch covers
			// only the names listed, and any other name falls through to the exception below.
			switch (propertyName)
			{
				case "LeftText":
				case "RightText":
					// Uses an exact type comparison, so a subclass of GridColumnsNode counts as
					// outside a grid here, unlike the is checks further down.
					return Visible && ParentNode.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					// The theme matters only when there is text to style. The text is read from
					// the property bag passed in, not from the node's own LeftText property.
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && ParentNode.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && ParentNode.GetType() != typeof(GridColumnsNode);
				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && ParentNode.GetType() != typeof(GridColumnsNode);
				case "AlternateText":
					// AlternateText appears only when the referenced attribute is an image
					// (BLOB_BITMAP). A missing reference hides it.
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Part.Model);
				case "ContextualHelpValue":
					return Visible;
				case "Display":
					{
						// The null-conditional makes a node with no attribute reference return
						// false instead of throwing.
						Attribute attribute = Attribute?.GetKBObject(Model) as Attribute;
						return attribute != null && attribute.Type == eDBType.BLOB;
					}
				case "Width":
				case "Height":
					// This mirrors both property builders, which leave out width and height
					// entirely when AutoResize is on.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					// The responsive breakpoint switches apply only to grid columns, and only when
					// the root form's generator is Responsive.
					if (!(ParentNode is GridColumnsNode))
					{
						return false;
					}
					return (Part.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Responsive;
				case "UseInExport":
					// Export inclusion is offered only when the owning grid exports to some report
					// type other than None.
					if (ParentNode is GridColumnsNode)
					{
						return (ParentNode.Parent as GridNode).ExportType != ReportTypes.None;
					}
					return false;
				case "AllowRuntimeColumnSelection":
					if (!(ParentNode is GridColumnsNode))
					{
						return false;
					}
					return (ParentNode.Parent as GridNode).AllowRuntimeColumnSelection;
				// Needs runtime column selection switched on for both the grid and this column.
				// Turning it off on either one hides the default.
				case "SelectedByDefault":
					if (!(ParentNode is GridColumnsNode))
					{
						return false;
					}
					if (!(ParentNode.Parent as GridNode).AllowRuntimeColumnSelection)
					{
						return false;
					}
					return AllowRuntimeColumnSelection;
				// Aggregation is offered only for NUMERIC attributes inside grid columns.
				case "IncludeAggregation":
					if (ParentNode is GridColumnsNode)
					{
						Attribute attribute = Attribute?.GetKBObject(Model) as Attribute;
						return attribute != null && attribute.Type == eDBType.NUMERIC;
					}
					return false;
				case "Tooltip":
					// Unlike the other cases, this reads Visible from the property bag rather than
					// from the node.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "ConditionalCellClasses":
					return ParentNode is GridColumnsNode;
			}
			// Any new property routed to this method needs its own case here, or opening it in the
			// designer raises this exception.
			throw new WebPanelDesignerException(string.Format(Messages.PropertyNotHandled, propertyName, Name));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Attribute attribute = null;
			if (kbObjectReference != null)
			{
				attribute = (kbObjectReference.GetKBObject(model) as Attribute);
			}
			if (attribute != null)
			{
				return attribute.Type == eDBType.BLOB_BITMAP;
			}
			return false;
		}

		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Produces a text block with the id TextBlock_att_ followed by the node name, so a
				// node named Price gives TextBlock_att_Price. The theme becomes an empty string
				// when DescriptionTheme is null.
				return WebForm.TextBlock(string.Format("TextBlock_att_{0}", Name), (DescriptionTheme != null) ? DescriptionTheme.ToString() : string.Empty, Description);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			// Property set for an attribute outside a grid, using Gx-prefixed size keys.
			// GetPropertiesForGridAttribute holds the grid-column counterpart.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Stores the position of Format within the array from Enum.GetValues, not its
			// underlying numeric value. For enum values 0, 5 and 9, a Format of 9 is stored as 2.
			dictionary.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			if (base.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
			{
				// A ControlInfo child, when present, contributes its own entries to the same
				// dictionary.
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, dictionary, Theme.ToString());
			}
			dictionary.Add("AutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
			{
				// The tooltip passes through ParseQuotesInText before it becomes the title entry.
				dictionary.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				dictionary.Add("alt", AlternateText);
			}
			// Explicit sizes are written only when AutoResize is off, and empty width or height
			// strings are skipped.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					dictionary.Add("GxWidth", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					dictionary.Add("GxHeight", Height);
				}
			}
			Attribute attribute = Attribute?.GetKBObject(base.Model) as Attribute;
			// The display mode is meaningful only for BLOB attributes, matching the Display case
			// in IsVisibleProperty.
			if (attribute != null && attribute.Type == eDBType.BLOB)
			{
				dictionary.Add("PROP_BLOB_DISPLAY", Display);
			}
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			// Grid-column counterpart of the section builder. It writes ColAutoResize and ColWidth
			// in place of AutoResize and GxWidth, but uses a plain Height key.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("ReturnOnClick", ReturnOnClick);
			// A column that returns on click is also marked read-only.
			if (ReturnOnClick)
			{
				dictionary.Add("ColReadOnly", true);
			}
			if (base.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, dictionary, Theme.ToString());
			}
			dictionary.Add("ColAutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
			{
				dictionary.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				dictionary.Add("alt", AlternateText);
			}
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					dictionary.Add("ColWidth", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					dictionary.Add("Height", Height);
				}
			}
			dictionary.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			Attribute attribute = Attribute?.GetKBObject(base.Model) as Attribute;
			if (attribute != null && attribute.Type == eDBType.BLOB)
			{
				dictionary.Add("PROP_BLOB_DISPLAY", Display);
			}
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Accumulates up to three fragments outside a grid (left text, attribute, right text)
			// and a single fragment inside one.
			StringBuilder stringBuilder = new StringBuilder();
			if (!(ParentNode is GridColumnsNode))
			{
				// The attribute's name is resolved against the part's model and becomes the
				// control name in the markup.
				string attributeName = Attribute.GetName(Part.Model);
				Dictionary<string, object> propertiesForAttribute = GetPropertiesForAttributesSectionAttribute();
				if (!string.IsNullOrEmpty(LeftText))
				{
					// The left text block id is the node name followed by _att_LeftText, for
					// example Price_att_LeftText.
					stringBuilder.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", Name), LeftTextTheme?.ToString() ?? string.Empty, LeftText));
				}
				// A null Theme falls back to an empty string instead of throwing.
				stringBuilder.Append(WebForm.Attribute(attributeName, Theme?.ToString() ?? string.Empty, null, propertiesForAttribute));
				if (!string.IsNullOrEmpty(RightText))
				{
					stringBuilder.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", Name), RightTextTheme?.ToString() ?? string.Empty, RightText));
				}
			}
			else
			{
				Dictionary<string, object> propertiesForGridAttribute = GetPropertiesForGridAttribute();
				// The indexer sets ColumnClass even if a builder step already added it. Ordering
				// classes are requested only when the node orders on its column title and the
				// designer settings enable GenerateNewWebPanel. The returned classes are joined
				// with spaces, so a and b become "a b".
				propertiesForGridAttribute["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GenerateNewWebPanel));
				// Passes Description and Visible along with the column properties.
				stringBuilder.Append(WebForm.GridAttribute(Attribute.GetName(Part.Model), Theme?.ToString() ?? string.Empty, Description, Visible, null, propertiesForGridAttribute));
			}
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			// Label position and width are used only for attributes outside a grid. The grid path
			// ignores them.
			if (!(ParentNode is GridColumnsNode))
			{
				return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
			}
			return GetResponsiveWebFormGrid();
		}
	}
}
