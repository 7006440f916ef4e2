/*
 * Describes a designer node for a variable whose item is chosen from a structure, placed either
 * directly on a web form or as a column of a grid. Class-level attributes declare the controls and
 * variables the node owns. Each property reads and writes a shared property store under its own
 * name, and attributes link it to other properties that drive its visibility and default.
 * IsVisibleProperty decides which properties the designer shows, based on the parent node, the
 * form's generator and the values being edited, and it throws for any name it does not handle.
 */
#region Imports

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.SDT;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control and variable name template contains {InternalName}, so each node of this type
	// gets its own set of generated names.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode: Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty , INodeGetDefaultValue , IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Shown only while the node is visible and RightText is non-empty, matching the
		// "RightTextTheme" case in IsVisibleProperty.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Right Text Class")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.btControl)]
		public ClassType RightTextTheme
		{
			// The key string must match the property name, because IsVisibleProperty and the
			// resolver attributes refer to properties by these same strings.
			get { return GetPropertyValue<ClassType>("RightTextTheme"); }
			set { SetPropertyValue("RightTextTheme", value); }
		}

		// While true, Width and Height are hidden, since the "Width" and "Height" cases return the
		// negation of this value.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// MeasureValidResolver checks the entered value, and the property is hidden whenever
		// AutoResize is set.
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Follows the same rules as Width: it is validated as a measure and hidden while
		// AutoResize is true.
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		
		// All four ShowIn flags appear only for a grid column on a form whose generator is
		// AbstractLayout.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// The default-value attribute names ShowInMedium, whose own attribute names ShowInLarge.
		// ShowInLarge is the only one of the four with a fixed default of true.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// Most cases read the values under edit from propertyBag, but some read this node's own
		// members instead (Visible, Readonly, Required, AllowRuntimeColumnSelection). An unknown
		// name raises WebPanelDesignerException rather than defaulting to hidden.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
				case "AllowRuntimeColumnSelection":
					// Inside a grid column, visibility follows the owning grid's
					// AllowRuntimeColumnSelection. Anywhere else the property is hidden.
					return Parent is GridColumnsNode ? (Parent.Parent as GridNode).AllowRuntimeColumnSelection : false;
				case "SelectedKey":
					return NeedShowGridKey;
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "DescriptionTheme":
					// A null or empty Description hides the theme. Otherwise it is hidden only
					// when the parent's exact type is GridColumnsNode, so this test does not match
					// subclasses the way the `is` checks do.
					return string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) ? false : Parent.GetType() != typeof(GridColumnsNode);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "AlternateText":
					{
						// With no resolvable item the property is hidden. Otherwise it shows only
						// when the item's BasedOn reference resolves to an image in the model.
						SDTItem item = PropertyToSDTITem(propertyBag);
						if (item == null)
							return false;
						return IsImageVariable((BasedOnReference)item.BasedOn, (KBModel)Instance.Model);
					}
				case "LeftTextTheme":
					// Needs both a visible node and non-empty LeftText. For example, Visible true
					// with LeftText "" returns false.
					return Visible ? !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) : false;
				case "RightTextTheme":
					return Visible ? !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) : false;
				case "LeftText":
				case "RightText":
					return Visible ? Parent.GetType() != typeof(GridColumnsNode) : false;
				case "NoSkip":
					return Parent.GetType() != typeof(GridColumnsNode);
				// This property is never shown, whatever the context.
				case "MaxNumbersOfLines":
					return false;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// Shows only for a required, editable variable on a form whose root generator
					// is anything other than AbstractLayout.
					return (Required && Readonly == false) ? (Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout : false;
				case "ReturnOnClick":
					return Readonly;
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					return Parent is GridColumnsNode ? (Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout : false;
				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") ? !propertyBag.GetPropertyValue<bool>("ReadOnly") : false;
				case "Required":
					return Visible ? !propertyBag.GetPropertyValue<bool>("Readonly") : false;
				case "SelectedByDefault":
					// Needs three things: a grid column parent, a grid that allows runtime column
					// selection, and this node's own AllowRuntimeColumnSelection set.
					return (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection) ? AllowRuntimeColumnSelection : false;
				default:
					// Every property declared for this node needs a case above, or opening it in
					// the designer throws here.
					throw new WebPanelDesignerException(string.Format(ResHelper.PropertyNotFoundMessage, propertyName, Name));
			}
		}

		// Outside a grid the helper returns null, so the key is not needed. Inside a grid the
		// answer comes from the grid's entire-row-click SelectedKey setting.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode node = GetBaseGridNodeIfInsideGrid();
				return node != null && EntireRowClickableProperties.SelectedKey(node);
			}
		} 
	}
}
