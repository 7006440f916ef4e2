/*
 * Decides which properties of a designer node bound to an SDT variable appear in the property
 * grid. The decision uses the node's own settings, its parent node and the web form generator in
 * use. IsVisibleProperty maps each property name to a condition, reading values from the supplied
 * property bag or from the node's members, and throws for any name it does not list.
 * NeedShowGridKey gives the condition for the grid key property by checking whether the node sits
 * inside a free-style grid. The class attributes declare the controls, variables and methods the
 * node contributes, each named by a pattern containing the {InternalName} placeholder.
 */
using System;
using System.Linq.Expressions;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;

using Artech.Common.Properties;

using Jalnora.SELDAZO.Common.Attributes.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Logic;
using Jalnora.SELDAZO.WebPanelBuilderGen.TemplateProcessing;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Elements;
using Jalnora.SELDAZO.WebPanelBuilderGen.ThemeClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.Library;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Support;
using Jalnora.SELDAZO.ObjectDesigner.Library;
using Jalnora.SELDAZO.ObjectDesigner.Generator;


using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern embeds {InternalName}, so every generated control, variable and method is
	// tied to this node's internal name. Two SDT variable nodes therefore need distinct internal
	// names for their generated names to differ.
	[ControlDefAttribute("Variable", ControlType_Enum.Attribute,  ControlVisibilityType_Enum.PublicVisible, "SDTVar_{InternalName}", true)]
	[VariableDefAttribute("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.PublicVisible, "{InternalName}_SourceDPItem", true)]
	[VariableDefAttribute("K2BDynamicComboCategoryValue",VariableVisibilityType_Enum.PublicVisible,"{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Attribute,  ControlVisibilityType_Enum.PublicVisible, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.PublicVisible, "SelectionSummary_{InternalName}", true)]	
	[ControlDefAttribute("Label", ControlType_Enum.Attribute, ControlVisibilityType_Enum.PublicVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Attribute,  ControlVisibilityType_Enum.PublicVisible, "{InternalName}_var_LeftText", true)]
	[VariableDefAttribute("K2BDynamicComboValues",VariableVisibilityType_Enum.PublicVisible,"{InternalName}_DynamicComboValues", true)]	
	[MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVisible, "&{InternalName}.CreateItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridKeySDT", VariableVisibilityType_Enum.PublicVisible, "GridKey_{InternalName}", true)]
	[MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Dependant, MethodVisibilityType_Enum.PublicVisible, "'{InternalName}_SetValues'", true)]
	[VariableDefAttribute("K2BDynamicComboValue",VariableVisibilityType_Enum.PublicVisible,"{InternalName}_DynamicComboValue", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.PublicVisible, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.PublicVisible, "S_{InternalName}", true)]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.Attribute, ControlVisibilityType_Enum.PublicVisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.PublicVisible, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDefAttribute("RightText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.PublicVisible, "{InternalName}_var_RightText", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.PublicVisible, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.PublicVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Attribute, ControlVisibilityType_Enum.PublicVisible, "{InternalName}_ColumnsFilterSection", true)]	
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Some conditions read the property bag, such as "Visible" and "AutoResize". Others read
		// the node's own members, such as Visible, Readonly, Required and DatePicker. A case can
		// therefore depend on both the pending values and the node's current state.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Several case labels share one body, so grouped properties always have the same
			// visibility.
			switch(propertyName)
			{
				case "Tooltip":
				return propertyBag.GetPropertyValue<bool>("Visible");

				case "Height":
				case "Width":
				// Size fields are shown only when auto-resize is off. For example, AutoResize true
				// hides both Height and Width.
				return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "RightText":
				case "LeftText":
				// This compares the parent's exact type with GridColumnsNode, so a parent of a
				// derived type does not count. The ConditionalCellClasses case uses "is" and does
				// accept derived types.
				return Visible && this.Parent.GetType() == typeof(GridColumnsNode);

				case "ContextualHelpValue":
				return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "ReturnOnClick":
				return Readonly;

				case "MaxNumbersOfLines":
				// MaxNumbersOfLines is never shown, whatever the node's state.
				return false;

				case "ConditionalCellClasses":
				return this.Parent is GridColumnsNode;

				case "AllowRuntimeColumnSelection":
				// Inside a grid column, the grid two levels up must also allow runtime column
				// selection.
				return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;

				case "Required":
				return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
				
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
				// The required marker needs a required, editable variable, and any generator other
				// than the default HTML provider.
				return Required && !Readonly && (Instance.WebForm as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.DefaultHtmlProvider;

				case "RightTextTheme":
				return Visible && !propertyBag.GetPropertyValue<string>("RightText").IsNullOrEmptyWithTrim();
				
				case "LeftTextTheme":
				return Visible && !propertyBag.GetPropertyValue<string>("LeftText").IsNullOrEmptyWithTrim();

				case "DescriptionTheme":
				return !propertyBag.GetPropertyValue<string>("Description").IsNullOrEmptyWithTrim() && this.Parent.GetType() == typeof(GridColumnsNode);

				case "DatePicker":
				// The SDT item is resolved from the property bag. With no item the date picker is
				// hidden, and otherwise its effective type must be a date.
				var column = PropertyToSDTITem(propertyBag);
				return column != null && !Readonly && this.IsDateVariable((BasedOnReference)column.GetEffectiveType(), Model);

				case "DisplayFlat":
				// DisplayFlat reuses the DatePicker decision. If DatePicker is true but the node
				// is read-only, the DatePicker case returns false, so DisplayFlat is hidden too.
				return DatePicker && IsVisibleProperty("DatePicker", propertyBag);

				case "InviteMessage":
				return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "SelectedKey":
				return this.NeedShowGridKey;

				case "SelectedByDefault":
				// All three must hold: the node is in a grid column, the grid allows runtime
				// column selection, and this column allows it as well.
				return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;

				case "AlternateText":
				var item = PropertyToSDTITem(propertyBag);
				return item != null && IsImageVariable((BasedOnReference)item.GetEffectiveType(), Instance.Model);

				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				// The responsive ShowIn flags apply only to grid columns under the default HTML
				// provider, the opposite generator condition from the required symbol.
				return this.Parent is GridColumnsNode && (Instance.WebForm as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DefaultHtmlProvider;
			}

			// Any property name without a case reaches this throw, so each new property that is
			// routed here needs its own case.
			throw new WebPanelDesignerException(string.Format(Messages.UnhandledVisibleProperty, propertyName, Name));
		}

		// This is false outside any grid and true only when the enclosing grid is free-style.
		internal bool NeedShowGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();
				return (baseGridNode != null && baseGridNode.IsFreeStyle());
			}
		}
	}
}
