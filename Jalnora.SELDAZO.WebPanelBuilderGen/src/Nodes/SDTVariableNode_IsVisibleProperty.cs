/*
 * Decides, one property name at a time, whether the designer shows that property for an SDT
 * variable node. Each case combines the node's own state (Visible, Readonly, Required, its parent
 * and the root form's generator) with values read from the property bag being edited. The
 * DisplayFlat case reuses the DatePicker rule by calling the method again. NeedShowGridKey backs
 * the SelectedKey case and is false when the node is not inside a grid.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Runtime.CompilerServices;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Parts.SDT;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns true when the named property should be shown. A property name with no case
		// reaches the default and throws instead of counting as visible, so a new property needs
		// its own case here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LeftText":
				case "RightText":
					// The parent check compares exact runtime types, so a subclass of
					// GridColumnsNode would not match here, unlike the `is` checks used further
					// down.
					return this.Visible && this.Parent.GetType() == typeof(GridColumnsNode);

				case "LeftTextTheme":
					// A theme is offered only once its text exists: with Visible true and LeftText
					// null or "", this returns false.
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));

				case "RightTextTheme":
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));

				case "ContextualHelpValue":
					// Visible and ReadOnly are read from the bag rather than from the node's own
					// properties, so the answer depends on the bag's values.
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "DatePicker":
				{
					SDTItem sdtItem = PropertyToSDTITem(propertyBag);
					// Like the AlternateText case, this checks for a null item first.
					return !this.Readonly && sdtItem != null && IsDateVariable(sdtItem.BasedOn, this.KBModel);
				}

				case "DisplayFlat":
					// DisplayFlat needs DatePicker set and also visible. The recursive call
					// re-runs the DatePicker rule with the same bag, so a read-only node or a
					// non-date SDT item hides DisplayFlat even when DatePicker is true.
					return this.DatePicker && IsVisibleProperty("DatePicker", propertyBag);

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// Hidden whenever the root form uses the AbstractLayout generator, even for a
					// required, editable node.
					return this.Required && !this.Readonly
						&& (this.Document.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout;

				case "Required":
					return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

				case "Width":
				case "Height":
					// Size is editable only when AutoResize is off: AutoResize true hides both
					// Width and Height.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "MaxNumbersOfLines":
					// Never shown, whatever the node's state.
					return false;

				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description"))
						&& this.Parent.GetType() == typeof(GridColumnsNode);

				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					// These flags apply only to grid columns in AbstractLayout forms, which is the
					// opposite generator condition from the RequiredSymbol case.
					return this.Parent is GridColumnsNode
						&& (this.Document.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "ReturnOnClick":
					return this.Readonly;

				case "SelectedKey":
					return this.NeedShowGridKey;

				case "AlternateText":
				{
					SDTItem sdtItem = PropertyToSDTITem(propertyBag);
					// The image check is resolved against the document's model, while the
					// DatePicker case uses this.KBModel.
					return sdtItem != null && IsImageVariable(sdtItem.BasedOn, this.Document.Model);
				}

				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;

				case "AllowRuntimeColumnSelection":
					// Reads the grandparent as the GridNode that owns the column collection. The
					// column-level option shows only when that grid allows runtime column
					// selection.
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;

				case "SelectedByDefault":
					// All three conditions must hold: the node is a column, its grid allows
					// runtime selection, and the column's own AllowRuntimeColumnSelection is true.
					// The && short-circuits, so the grid is read only for grid columns.
					return this.Parent is GridColumnsNode
						&& (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection
						&& this.AllowRuntimeColumnSelection;

				default:
					// The message carries both the property name and the node Id, which identifies
					// the node that had no rule for that name.
					throw new WebPanelDesignerException(string.Format(PropertiesUIMessages.UndefinedIsVisible, propertyName, this.Id));
			}
		}

		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
				// Short-circuiting means the evaluator runs only when a grid was found, so it is
				// never handed a null node.
				return gridNode != null && WhenTrueShowGridKeyEvaluator.Evaluate(gridNode);
			}
		}
	}
}
