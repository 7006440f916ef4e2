/*
 * Decides which of a designer variable node's properties the designer shows, and whether a grid
 * key applies to it. Each answer draws on up to three sources. The first is the values in the
 * property bag being edited. The second is the node's own members, such as Visible, Required and
 * Readonly. The third is its surroundings: the parent node type, the enclosing grid's settings and
 * the grid style of the root web form node. The grid-key property feeds one of these answers, the
 * SelectedKey case. A property name that has no case makes the lookup throw rather than return a
 * default.
 */
using System;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

using Artech.Core.FilterExpressions;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomControlsMetadata.ControlTypes;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.DataView;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Objects.UI;
using Artech.Genexus.Common.Objects.UI.Themes;
using Artech.Genexus.Common.Parts.BusinessComponent;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.ContentResolver;
using Jalnora.SELDAZO.CommonObjects;
using Jalnora.SELDAZO.CoreFunctionality;
using Jalnora.SELDAZO.CoreFunctionality.Factories;
using Jalnora.SELDAZO.CoreFunctionality.General;
using Jalnora.SELDAZO.CoreFunctionality.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.General;
using Jalnora.SELDAZO.WebPanelBuilderGen.General.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.General.Templates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Template;
using Jalnora.SELDAZO.GXplorerTools.Properties;
using Jalnora.SELDAZO.GXplorerTools.BaseNode;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.AttributesSupport;
using Jalnora.SELDAZO.ObjectDesigner.Generator.LayoutSupport;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UtilitySupport;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.KBObject;
using Jalnora.SELDAZO.ObjectDesigner.PolymorphicBehavior;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.GenerationInfoHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.ImageMetaData;
using Jalnora.SELDAZO.Common.KBDataAccess;
using Artech.Udm.Framework;
using Artech.WebWall.Common;

using LanviRa.Resources;
using LanviRa.UI;
using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Generator.LayoutSupport.ProviderNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.LayoutSupport.DynamicComboManagement;
using GxRosetta.Interfaces;
using static Jalnora.SELDAZO.Common.CodeParseHelper.RosettaFilterExpressionGenerator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents a variable in the designer.
	/// </summary>
	[ControlDef("Variable", ControlType_Enum.SdpControl, ControlVisibilityType_Enum.AlwaysVisible, "SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.SdpControl, ControlVisibilityType_Enum.AlwaysVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.SdpControl, ControlVisibilityType_Enum.AlwaysVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.SdpControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.SdpControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.SdpControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_var_RightText", true)]
	[ControlDef(name: "TableContainer", controlType: ControlType_Enum.SdpControl, controlVisibilityType: ControlVisibilityType_Enum.AlwaysVisible, defaultControlName: "Table_Container_{InternalName}", preserveOldCodeDuringRegeneration: true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.SdpControl, ControlVisibilityType_Enum.AlwaysVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef(name: "ColumnsFilterSection", controlType: ControlType_Enum.SdpControl, controlVisibilityType: ControlVisibilityType_Enum.AlwaysVisible, defaultControlName: "{InternalName}_ColumnsFilterSection", preserveOldCodeDuringRegeneration: true)]
	[ControlDef(name: "GridSettingsContainer", controlType: ControlType_Enum.SdpControl, controlVisibilityType: ControlVisibilityType_Enum.AlwaysVisible, defaultControlName: "{InternalName}_GridSettingsContainer", preserveOldCodeDuringRegeneration: true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.AlwaysVisible, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AlwaysVisible, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysVisible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysVisible, "S_{InternalName}", true)]
	[NodeDefinition(name: "SDTVariable", abstractNode: false, imageInformation: "LanviRa.Resources.Icons, SDT", sourceType: typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.CustomTypeMethod, MethodVisibilityType_Enum.AlwaysVisible, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.AttributeMethod, MethodVisibilityType_Enum.AlwaysVisible, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns whether the named property should be shown for this node, given the bag holding
		// the values currently being edited. Some cases read the bag, for example "Visible", and
		// others read this node's own members, for example Visible; the two sources are used as
		// written and not reconciled. AlternateText and DatePicker first turn the bag into an SDT
		// item, and they are false when that result is not an SDTItem. The NoInlining option keeps
		// the JIT from inlining the method into callers.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Matching is on the exact, case-sensitive name. Cases that compare Parent.GetType()
			// with GridColumnsNode match only that exact type, while the "is GridColumnsNode"
			// cases also accept derived types. Height and Width show only while AutoResize is off,
			// and MaxNumbersOfLines never shows. DisplayFlat recurses into the DatePicker case:
			// with DatePicker true but Readonly true, that case is false, so DisplayFlat stays
			// hidden. SelectedByDefault needs both the grid's and this column's
			// AllowRuntimeColumnSelection. Any other name throws WebPanelDesignerException naming
			// the property and QualifiedName.
			return propertyName switch
			{
				"LeftText" => Visible && this.Parent.GetType() != typeof(GridColumnsNode),
				"Tooltip" => propertyBag.GetPropertyValue<bool>("Visible"),
				"RequiredSymbol" => Required && !Readonly && (this.Instance.RootNode as WebFormNode).ToGridStyleEnum() != WebFormGenerators_Enum.BootstrapGrid,
				"LeftTextTheme" => Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")),
				"SelectedKey" => NeedShowGridKey,
				"AlternateText" => PropertyToSDTITem(propertyBag) is SDTItem alternateTextItem && IsImageVariable((BasedOnReference)alternateTextItem.BasedOn, this.Instance.Model),
				"DatePicker" => PropertyToSDTITem(propertyBag) is SDTItem datePickerItem && !Readonly && IsDateVariable((BasedOnReference)datePickerItem.BasedOn, base.KBModel),
				"ReturnOnClick" => Readonly,
				"RightText" => Visible && this.Parent.GetType() != typeof(GridColumnsNode),
				"RightTextTheme" => Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")),
				"Height" or "Width" => !propertyBag.GetPropertyValue<bool>("AutoResize"),
				"MaxNumbersOfLines" => false,
				"DisplayFlat" => DatePicker && IsVisibleProperty(nameof(DatePicker), propertyBag),
				"Required" => Visible && !propertyBag.GetPropertyValue<bool>("Readonly"),
				"ContextualHelpValue" => propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly"),
				"DescriptionTheme" => !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode),
				"RequiredSymbolTheme" => Required && !Readonly && (this.Instance.RootNode as WebFormNode).ToGridStyleEnum() != WebFormGenerators_Enum.BootstrapGrid,
				"InviteMessage" => !propertyBag.GetPropertyValue<bool>(nameof(Readonly)),
				"SelectedByDefault" => this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection,
				"AllowRuntimeColumnSelection" => this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection,
				"ConditionalCellClasses" => this.Parent is GridColumnsNode,
				"ShowInLarge" or "ShowInMedium" or "ShowInSmall" or "ShowInExtraSmall" => this.Parent is GridColumnsNode && (this.Instance.RootNode as WebFormNode).ToGridStyleEnum() == WebFormGenerators_Enum.BootstrapGrid,
				_ => throw new WebPanelDesignerException(String.Format(Messages.TheProperty_0_IsNotImplementedInX1Node_1, propertyName, this.QualifiedName))
			};
		}
		// True only when this node sits inside a grid whose AllowSelection is set, and it drives
		// the SelectedKey visibility case above. For example, a variable placed directly on the
		// form, outside any grid, gets no grid node, so it yields false and SelectedKey stays
		// hidden.
		internal bool NeedShowGridKey
		{
			// Marked like IsVisibleProperty so the JIT does not inline this getter into its
			// callers.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null result here means the node is not placed inside any grid.
				BaseGridNode baseGridNodeIfInsideGrid = GetBaseGridNodeIfInsideGrid();
				// The null check comes first, so AllowSelection is read only on a real grid node.
				// A grid with selection turned off also yields false.
				return baseGridNodeIfInsideGrid != null && baseGridNodeIfInsideGrid.AllowSelection;
			}
		}
	}
}
