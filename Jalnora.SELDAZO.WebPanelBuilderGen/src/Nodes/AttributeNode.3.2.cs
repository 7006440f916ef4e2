/*
 * Works out which designer properties an attribute node shows, and builds the name/value property
 * sets used to render the attribute either in a form section or as a grid column. Visibility
 * depends on the node's parent: a GridColumnsNode parent enables the grid-only properties and
 * hides label texts. It also depends on the attribute's database type, with binary enabling
 * Display and bitmap enabling alternate text. Both property builders read the same node values and
 * the optional "ControlInfo" child, differing mainly in key names and order. Parent-grid and
 * related-transaction lookups walk the node tree upward.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control and variable name pattern below contains {InternalName}, so the names differ
	// between attribute nodes only through that internal name.
	[IconDef("InvisibleAtt")]
	[NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TEXT_BLOCK, ControlVisibilityType_Enum.SCREEN_ONLY, "{InternalName}_att_ContextHelpImage", true)]
	[IconDef("NoSkipAtt")]
	[VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.NEVER, "Aggregations_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.NEVER, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.NEVER, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NEVER, "IsVisible_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NEVER, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NEVER, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Transaction GetRelatedTransaction()
		{
			if (GetParent<BaseGridNode>() is BaseGridNode grid)
			{
				// A transaction is resolved only when this node is listed in the grid's
				// GridAttributes and the grid has a MainStructure; otherwise the method falls
				// through to null.
				if (grid.GridAttributes.Contains(this) && grid.MainStructure != null)
				{
					// The "as" cast yields null when the structure's object is not a Transaction.
					return grid.MainStructure.GetKBObject(Instance.Model) as Transaction;
				}
			}

			return null;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDescriptionThemeDefaultValue()
		{
			// Returns the node's current ClassType unchanged.
			return ClassType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseGridNode GetParentBaseGridNode()
		{
			// The search starts at the parent, so this node itself is never returned.
			BaseDesignerNode currentNode = Parent;

			while (currentNode != null)
			{
				if (currentNode is BaseGridNode gridParent)
				{
					return gridParent;
				}
				currentNode = currentNode.Parent;
			}

			// The loop leaves only once currentNode is null, so this line always returns null when
			// no BaseGridNode ancestor exists.
			return (BaseGridNode)currentNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Any name not listed throws, so each new property that asks for visibility needs a
			// case here.
			switch (propertyName)
			{
				case "LeftText":
				case "RightText":
					// An exact type comparison, so only a parent whose runtime type is
					// GridColumnsNode hides these texts; a derived type would not.
					return Visible && Parent.GetType() != typeof(GridColumnsNode);
				case "Display":
					KBObjectReference attKBObject = Attribute;
					// Display is offered only when the referenced attribute resolves and is
					// BINARY; a missing reference gives false.
					return attKBObject != null
						&& attKBObject.GetKBObject(Model) is Jalnora.Genexus.Common.Objects.Attribute att
						&& att.Type == eDBType.BINARY;
				case "DescriptionTheme":
					// Reads Description from the property bag, so the theme shows as soon as a
					// description is typed, before the node's own value is consulted.
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() != typeof(GridColumnsNode);
				case "ContextualHelpValue":
					return Visible;
				case "Tooltip":
					// Uses the bag's "Visible" rather than the node's Visible, unlike the
					// ContextualHelpValue case above.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "AlternateText":
					// The bag key here is the lowercase "attribute".
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), (Jalnora.Architecture.Common.Objects.KBModel)Instance.Model);
				case "UseInExport":
					// Export use is shown only for grid columns whose grid has its Excel report
					// enabled.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).Reports.GetReport(ReportTypes.Excel).Enabled;
				case "AllowRuntimeColumnSelection":
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					// Requires both the grid-level and this node's AllowRuntimeColumnSelection
					// flags to be true.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && Parent.GetType() != typeof(GridColumnsNode);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// Responsive column flags apply only to grid columns when the web form is
					// generated as WEB_DESCRIPTION.
					return Parent is GridColumnsNode && (Instance.WebForm as WebFormNode).GenerateHTMLDescription == WebFormGenerators_Enum.WEB_DESCRIPTION;
				default:
					throw new WebPanelDesignerException(string.Format(StringTable.NotRecognizedProperty, propertyName, Description));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, Jalnora.Architecture.Common.Objects.KBModel model)
		{
			// A null reference or an object that is not an Attribute gives false; only BITMAP
			// counts as an image.
			if (kbObjectReference != null && kbObjectReference.GetKBObject(model) is Jalnora.Genexus.Common.Objects.Attribute katt)
				return katt.Type == eDBType.BITMAP;
			return false;
		}
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.Format("TextBlock_att_{0}", InternalName) + ((this.DescriptionTheme != null) ? this.DescriptionTheme.ToString() : string.Empty) + Description; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			// GxFormat is Format's position in Enum.GetValues order, which follows underlying
			// value, or -1 if Format is not a defined member.
			var order = new Dictionary<string, object>
			{
				{ "GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format) }
			};
			if (SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
			{
				// The ControlInfo helper writes into the same dictionary, and Dictionary.Add
				// throws on duplicate keys, so it must not produce any key added after this point.
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, order, Theme.ToString());
			}
			order.Add("AutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
				order.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				order.Add("alt", AlternateText);
			// Explicit size is emitted only without auto-resize, and empty Width or Height values
			// are skipped.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					order.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					order.Add("GxHeight", Height);
			}
			// A missing reference or non-Attribute object leaves attribute null, and the
			// null-conditional comparison below is then false.
			Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute?.Type == eDBType.BINARY)
			{
				order.Add("PROP_BLOB_DISPLAY", Display);
			}
			return order;
		}

		// Same data as the section builder but with grid column key names (ColAutoResize,
		// ColWidth), and GxFormat is added last rather than first.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			var order = new Dictionary<string, object>
			{
				{ "ReturnOnClick", ReturnOnClick }
			};
			// Return-on-click columns are additionally marked read-only.
			if (ReturnOnClick)
			{
				order.Add("ColReadOnly", true);
			}

			if (SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, order, Theme.ToString());
			}
			order.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
				order.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!string.IsNullOrEmpty(AlternateText))
				order.Add("alt", AlternateText);
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					order.Add("ColWidth", Width);
				// Height keeps its plain key here, unlike ColWidth.
				if (!string.IsNullOrEmpty(Height))
					order.Add("Height", Height);
			}
			order.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute?.Type == eDBType.BINARY)
			{
				order.Add("PROP_BLOB_DISPLAY", Display);
			}
			return order;
		}
	}
}
