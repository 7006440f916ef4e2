/*
 * Decides which design-time properties of an SDT-variable node are shown in the designer's
 * property grid. IsVisibleProperty maps each property name to a condition. The condition can draw
 * on the node's own values (Required, Readonly, Visible, DatePicker, AllowRuntimeColumnSelection),
 * on values read from the supplied property bag, on whether the parent is a grid-columns node, and
 * on the root web form's generator. NeedShowGridKey passes the grid-key question on to the
 * enclosing grid, if there is one.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Entities;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Dependencies;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Navigation;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.WebPanel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.GXplorer.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using Attribute = Artech.Architecture.Common.Objects.Attribute;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils.UI;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef attribute pairs a logical name with a name
	// pattern containing {InternalName}. For an internal name of Amount, the Variable control
	// pattern "SDTVar_{InternalName}" reads as SDTVar_Amount.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)] //Actual Input Control
	[ControlDef("Label", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)] //Label
	[ControlDef("LeftText", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)] //Left Text (if defined)
	[ControlDef("RightText", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)] //Right Text (if defined)
	[ControlDef("ContextHelpImage", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)] //Context help image
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)] //TextBlock in RunTimeSelector (if defined)
	[ControlDef("TableContainer", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Public, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Public, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Public, "{InternalName}_MatchCount", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Add, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.NonVoid, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn , IMethodsGenerator, IStandardGridDataColumn
    {
        // True only when the node sits inside a grid and that grid reports that it needs the grid
        // key shown. Outside a grid it is false.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode parentGridNode = GetBaseGridNodeIfInsideGrid();
                // The null check comes first, so a node outside any grid never calls
                // GetNeedShowGridKey.
                return parentGridNode != null && parentGridNode.GetNeedShowGridKey();
            }
        }

        // Returns whether the named property is shown for this node, evaluated afresh on each
        // call. Names not handled by the switch throw instead of defaulting to hidden.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch(propertyName)
            {
                //Properties related to required symbol asterisk
                case "RequiredSymbolTheme":
                // Both required-symbol properties share one rule: the variable is required,
                // editable, and the form generator is not Responsive.
                case "RequiredSymbol":
                    return Required && !Readonly && (GetRootNode().WebForm as WebFormNode).Generator != WebFormGenerators_Enum.Responsive;

                //Properties to mark as ReadOnly
                case "InviteMessage":
                    // Readonly is read from the property bag here, not from the node's Readonly
                    // property, and is cast directly to bool.
                    return !((bool)propertyBag.GetPropertyValue("Readonly"));

                case "Required":
                    // Required can only be set on a variable that is visible and not read-only in
                    // the bag.
                    return Visible && !((bool)propertyBag.GetPropertyValue("Readonly"));

                case "DisplayFlat":
                    // Recurses into the DatePicker case. DisplayFlat therefore needs DatePicker
                    // switched on and DatePicker itself visible, which means an editable date
                    // variable. With DatePicker true but Readonly also true, the recursive call
                    // returns false and DisplayFlat is hidden.
                    return DatePicker && IsVisibleProperty("DatePicker", propertyBag);

                //Properties to be visible only if the variable is visible
                case "LeftTextTheme":
                    // The theme for the left text matters only when some left text is entered, so
                    // an empty or null text hides it.
                    return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));

                case "RightTextTheme":
                    return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));

                case "LeftText":
                case "RightText":
                    // Compares the exact runtime type. A parent that derives from GridColumnsNode
                    // does not match here, unlike the "is" checks further down.
                    return Visible && this.Parent.GetType() == typeof(GridColumnsNode);

                case "DescriptionTheme":
                    // Needs both a non-empty Description and a grid-columns parent, compared by
                    // exact type.
                    return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() == typeof(GridColumnsNode);

                case "ContextualHelpValue":
                    // Visibility and the read-only flag are both taken from the property bag under
                    // the keys Visible and ReadOnly.
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");

                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "ReturnOnClick":
                    // ReturnOnClick is offered only for read-only variables.
                    return Readonly;

                case "AllowRuntimeColumnSelection":
                    // Assumes the parent of a grid-columns node is a GridNode, and reads that
                    // grid's AllowRuntimeColumnSelection.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;

                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;

                //Properties to be visible only inside a grid of a responsive form
                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    // The four breakpoint flags apply only to grid columns on Responsive forms. On
                    // any other generator they are all hidden.
                    return this.Parent is GridColumnsNode && (GetRootNode().WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Responsive;

                case "Width":
                case "Height":
                    // Explicit sizes are hidden while AutoResize is on, since they would not be
                    // used.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "MaxNumbersOfLines":
                    // Always hidden for this node type.
                    return false;

                //Properties to be visible only for Date controls
                case "DatePicker":
                    // Resolves the SDT item behind the property bag so its BasedOn type can be
                    // tested for a date.
                    SDTItem dateItem = PropertyToSDTITem(propertyBag);
                    // Uses this.Model, whereas the image check below uses the root node's model.
                    return !Readonly && IsDateVariable(dateItem.BasedOn, (KBModel)this.Model);

                //Properties to be visible only for Image controls
                case "AlternateText":
                    SDTItem imageItem = PropertyToSDTITem(propertyBag);
                    // If no SDT item is resolved, AlternateText is hidden instead of checking the
                    // type.
                    return imageItem != null
						? IsImageVariable(imageItem.BasedOn, (KBModel)GetRootNode().Model)
						: false;

                case "SelectedByDefault":
                    // The first condition is the same grid test used for
                    // AllowRuntimeColumnSelection. The second is this node's own
                    // AllowRuntimeColumnSelection value.
                    bool needsShowSelectedbyDefault = this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                    bool allowUserToModifyRuntimeColumnSelection = AllowRuntimeColumnSelection;
                    // Both must hold. For example, if the grid allows runtime column selection but
                    // this column has it turned off, SelectedByDefault stays hidden.
                    return needsShowSelectedbyDefault && allowUserToModifyRuntimeColumnSelection;

                case "SelectedKey":
                    return NeedShowGridKey;
            }

            // Reached for any property name without a case. The message includes the name and this
            // node's DataItem.
            throw new WebPanelDesignerException(String.Format(IDesignerMessages.Error_ProprtyNotMapped, propertyName, this.DataItem));
        }
    }
}
