/*
 * Decides, one property name at a time, whether a property of an SDT variable node is shown in the
 * designer. The answer depends on three things: whether the node sits directly under grid columns,
 * values already set in the property bag or on the node itself, and the user interface kind of the
 * enclosing web form. The class attributes declare the node's controls, variables and methods, and
 * each InternalName pattern embeds the {InternalName} placeholder. NeedShowGridKey ties the
 * SelectedKey property to whether the node's enclosing grid is the main grid parent.
 */
#region Imports

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Wizards;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Methods;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dependencies;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Plan;

using Artech.Common.Properties;
using Artech.Common.Framework.Diagnostics;
using Artech.Common.UIDesigner.Forms.Grids;
using Artech.Core;
using Artech.Core.Query;
using Artech.Core.Navigation;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Authorization;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Properties;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.SDT;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WinForm;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Related;
using Artech.Genexus.Common.Constants;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Controls owned by the node; each one's generated name is built from the InternalName
	// pattern, so renaming a pattern changes the names of the controls it produces.
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "{InternalName}_var_RightText")]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "{InternalName}_var_LeftText")]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "TextBlock_var_{InternalName}")]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "SDTVar_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "{InternalName}_ColumnsFilterSection")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "Table_Container_{InternalName}")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "{InternalName}_GridSettingsContainer")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "{InternalName}_var_ContextHelpImage")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, InternalName = "TextBlock_var_Required_{InternalName}")]

	[NodeDefinition("SDTVariable",
	false,
	"LanviRa.Resources.Icons, SDT",
	typeof(LanviRa.Resources.Icons),
	InternalNameVisible = false,
	InternalNameDescription = "Name",
	CaptionProperties = "SDT:Field")]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.PrivateScope, InternalName = "{InternalName}_SourceDPItem")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PrivateScope, InternalName = "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.PrivateScope, InternalName = "GridKey_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PrivateScope, InternalName = "S_{InternalName}")]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.PrivateScope, InternalName = "{InternalName}_DynamicComboValue")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PrivateScope, InternalName = "SelectionSummary_{InternalName}")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Call, MethodVisibilityType_Enum.PrivateScope, InternalName = "&{InternalName}.CreateItem")]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.PrivateScope, InternalName = "{InternalName}_DynamicComboValues")]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.PrivateScope, InternalName = "{InternalName}_DynamicComboCategoryValue")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.CallableSubroutine, MethodVisibilityType_Enum.PrivateScope, InternalName = "'{InternalName}_SetValues'")]

	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region Public Methods
		// Some cases read the property bag being edited, while others read the node's own
		// properties (Required, Readonly, Visible, DatePicker, AllowRuntimeColumnSelection), so a
		// case can depend on both the pending and the current state.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// This is an exact type comparison, so only a parent whose runtime type is
					// GridColumnsNode hides NoSkip, whereas later cases use "is" and also match
					// derived types.
					return Parent.GetType() != typeof(GridColumnsNode);

				case "DescriptionTheme":
					// A null or empty Description hides its theme; otherwise the rule matches
					// NoSkip.
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return Parent.GetType() != typeof(GridColumnsNode);

				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "MaxNumbersOfLines":
					// Hidden in every situation.
					return false;

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// If there is no WebFormNode ancestor, the null-conditional yields null, which
					// is not RESPONSIVE, so the symbol properties still show whenever the node is
					// required and editable.
					return Required && !Readonly && GetParent<WebFormNode>()?.GetWebFormUserInterface() != WebFormGenerators_Enum.RESPONSIVE;

				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					// The breakpoint visibility flags apply only to grid columns in a RESPONSIVE
					// form; with no WebFormNode ancestor the comparison is false and they are
					// hidden.
					if (!(Parent is GridColumnsNode))
						return false;
					return GetParent<WebFormNode>()?.GetWebFormUserInterface() == WebFormGenerators_Enum.RESPONSIVE;

				case "Width":
				case "Height":
					// Size is editable only when AutoResize is off in the bag.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "Required":
					// Uses the node's own Visible flag but the bag's Readonly value.
					if (!Visible)
						return false;
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "ContextualHelpValue":
					if (!propertyBag.GetPropertyValue<bool>("Visible"))
						return false;
					// Contextual help needs the bag to say the node is visible and not read-only.
					return !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "DisplayFlat":
					if (!DatePicker)
						return false;
					// Delegates to the DatePicker case, so DisplayFlat also needs the node to be
					// editable and the SDT field to be date-typed.
					return IsVisibleProperty("DatePicker", propertyBag);

				case "LeftTextTheme":
					if (!Visible)
						return false;
					// The theme appears only once the matching text is non-empty; the same pattern
					// holds for RightTextTheme.
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));

				case "RightTextTheme":
					if (!Visible)
						return false;
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));

				case "LeftText":
				case "RightText":
					if (!Visible)
						return false;
					return Parent.GetType() != typeof(GridColumnsNode);

				case "AlternateText":
					// The SDT item is resolved from the bag; if it is null, or its field is not an
					// image, the property is hidden.
					SDTItem sdtItem2 = PropertyToSDTITem(propertyBag);
					return sdtItem2 != null && IsImageVariable(sdtItem2.FieldRef, KBModel);

				case "AllowRuntimeColumnSelection":
					if (!(Parent is GridColumnsNode))
						return false;
					// Mirrors the grid's own setting, taken from the node two levels up (grid
					// columns, then grid).
					return (Parent.Parent as GridNode).AllowRuntimeColumnSelection;

				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;

				case "SelectedByDefault":
					if (!(Parent is GridColumnsNode))
						return false;
					// Needs both switches: for example, if the grid allows runtime column
					// selection but this column does not, the result is false.
					if (!(Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						return false;
					return AllowRuntimeColumnSelection;

				case "DatePicker":
					SDTItem sdtItem1 = PropertyToSDTITem(propertyBag);
					// The item is resolved before the Readonly check, so a read-only node hides
					// DatePicker even when its field is a date.
					if (Readonly)
						return false;
					return sdtItem1 != null && IsDateVariable(sdtItem1.FieldRef, KBModel);

				case "SelectedKey":
					// Follows NeedShowGridKey, so it is shown only for nodes inside the main grid.
					return NeedShowGridKey;

				case "ReturnOnClick":
					return Readonly;

				default:
					// Any property name without a case throws, naming both the property and this
					// node, so every property the designer queries needs a branch here.
					throw new WebPanelDesignerException(string.Format(WebPanelDesignerMessages.CannotResolveProperty, propertyName, Jalnora.Architecture.Common.Helpers.Helper.GetName(this)));
			}
		}

		#endregion

		#region Internal Properties
		// False when the node is not inside any grid; otherwise it returns the IsMainGridParent
		// result for the enclosing grid.
		internal bool NeedShowGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode node = this.GetBaseGridNodeIfInsideGrid();

				if (node != null)
					return IsMainGridParent(node);

				return false;
			}
		}
		#endregion
	}
}
