/*
 * Decides which settings of an SDT variable node the property editor should show. It bases each
 * answer on values in the supplied property bag, the node's own flags, the type of its parent
 * node, and the generator chosen for the enclosing web form. Every property name is handled by one
 * switch, and some cases lean on others: DisplayFlat re-runs the DatePicker case, and SelectedKey
 * relies on the grid check in NeedShowGridKey. A property name the switch does not list is
 * reported as an error instead of quietly defaulting to hidden or shown.
 */
using System;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Descriptors;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common.Search;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Entities.Relation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enums;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Printer.Figures;
using Jalnora.Genexus.Common.Objects.UserControl;
using Jalnora.Genexus.Common.Objects.WebPanel;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Language;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every variable, control and method name template below carries an {InternalName}
    // placeholder, so each node gets its own set of generated names.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons)
        , InternalNameVisible = false
        , InternalNameDescription = "Name"
        , CaptionProperties = "SDT:Field"
        , ImageProperties = "ElementRelativePosition:Visible:Required"
        )]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]

    //Variables
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MatchCount", VariableVisibilityType_Enum.DirectClass, "{InternalName}_MatchCount", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Iterator", VariableVisibilityType_Enum.DirectClass, "{InternalName}_Iterator", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DirectClass, "S_{InternalName}", true)] //load selection 
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.DirectClass, "{InternalName}_DynamicComboValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.DirectClass, "{InternalName}_DynamicComboCategoryValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.DirectClass, "{InternalName}_SourceDPItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.DirectClass, "{InternalName}_DynamicComboValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DirectClass, "SelectionSummary_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridKeySDT", VariableVisibilityType_Enum.DirectClass, "GridKey_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DirectClass, "IsVisibleSDTVar_{InternalName}", true)]
     
    //Controls
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Label", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "TextBlock_var_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "{InternalName}_var_LeftText", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Variable", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "SDTVar_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "{InternalName}_var_RightText", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpImage", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "{InternalName}_var_ContextHelpImage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RequiredTextBlock", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "TextBlock_var_Required_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableContainer", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "Table_Container_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridSettingsContainer", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "{InternalName}_GridSettingsContainer", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnsFilterSection", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "{InternalName}_ColumnsFilterSection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.DirectClass, "RunTimeSelector_TextBlock_{InternalName}", true)]

    //Methods
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.DirectClass, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DirectClass, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn 
    {
		// Returns whether the named property is shown for this node. Each listed case returns
		// directly; any other name falls through to the exception after the switch. For example,
		// asking for "Width" while the bag holds AutoResize = true returns false, because the size
		// is then automatic.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {                      
            switch(propertyName)
            {
               // This reads the node's own Visible flag, but Readonly comes from the property bag,
               // so both sources must agree for Required to show.
               case "Required":
                    if (!Visible)
                        return false;
                    return !propertyBag.GetPropertyValue<bool>("Readonly");

               case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");

               // Unlike the Required case, this reads Visible from the bag rather than from the
               // node.
               case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");

               case "Width":
               case "Height":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

               // The exact type comparison matches only a parent that is precisely
               // GridColumnsNode, so a derived column container hides these texts. The
               // ConditionalCellClasses case uses "is" and accepts derived types.
               case "LeftText":
               case "RightText":
                    if (!Visible)
                        return false;
                    return ParentNode.GetType() == typeof(GridColumnsNode);

               // A null or empty LeftText hides its theme, since there is no text to style.
               case "LeftTextTheme":
                    if (!Visible)
                        return false;
                    return (!string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")));

               case "RightTextTheme":
                    if (!Visible)
                        return false;
                    return (!string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")));

               // The theme is offered only when a description exists and the node sits directly in
               // a GridColumnsNode.
               case "DescriptionTheme":
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                        return false;
                    return ParentNode.GetType() == typeof(GridColumnsNode);

               // Both values come from the bag: a hidden or read-only field has no use for
               // contextual help.
               case "ContextualHelpValue":
                    if (!propertyBag.GetPropertyValue<bool>("Visible"))
                        return false;
                    return !propertyBag.GetPropertyValue<bool>("ReadOnly");
               
               case "DatePicker":
                    // The SDT item is resolved before the Readonly check; as in the AlternateText
                    // case, an unresolved item hides the setting.
                    SDTItem dateItem = PropertyToSDTITem(propertyBag);
                    if (dateItem == null)
                        return false;
                    if (Readonly)
                        return false;
                    // Only an item based on a date type offers the picker; other types hide it.
                    return IsDateVariable(dateItem.Basedon, Model);

               // DisplayFlat needs the DatePicker flag set and also the DatePicker setting itself
               // visible. For example, with DatePicker = true on a read-only node, the recursive
               // call returns false, so DisplayFlat is hidden.
               case "DisplayFlat":
                    if (!DatePicker)
                        return false;
                    return IsVisibleProperty("DatePicker", propertyBag);

               // Node.Parent must be a WebFormNode here, because its generator is read right after
               // the cast. The symbol shows for required, editable fields under any generator
               // except SanFrancisco.
               case "RequiredSymbol":
               case "RequiredSymbolTheme":
                    if (!Required)
                        return false;
                    if (Readonly)
                        return false;
                    return (Node.Parent as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SanFrancisco;

               // Hidden in every case, whatever the other settings.
               case "MaxNumbersOfLines":
                    return false;

               // The opposite of the usual pattern: shown only when the node is read-only.
               case "ReturnOnClick":
                    return Readonly;

               case "ConditionalCellClasses":
                    return (ParentNode is GridColumnsNode);

               // The parent's parent must be a GridNode, and that grid's own
               // AllowRuntimeColumnSelection decides. A node outside a column container always
               // hides the setting.
               case "AllowRuntimeColumnSelection":
                    if (!(ParentNode is GridColumnsNode))
                        return false;
                    return (ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;

               // Both the grid-level and the column-level runtime selection flags must be true.
               // For example, grid = true and column = false hides SelectedByDefault.
               case "SelectedByDefault":
                    if (!(ParentNode is GridColumnsNode))
                        return false;
                    if (!(ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection)
                        return false;
                    return AllowRuntimeColumnSelection;

               // Shown only when the node is inside a multiselectable grid; see NeedShowGridKey.
               case "SelectedKey":
                    return NeedShowGridKey;

			   // If the bag does not resolve to an SDT item, the setting is hidden. Otherwise it
			   // shows only for items based on an image type.
			   case "AlternateText":
					var sdt = this.PropertyToSDTITem(propertyBag);
					if (sdt == null)
						return false;
					return IsImageVariable(sdt.Basedon, Node.Model);

			   // The four breakpoint settings apply only to grid columns under the SanFrancisco
			   // generator, the same generator for which RequiredSymbol is hidden.
			   case "ShowInLarge": 
			   case "ShowInMedium": 
			   case "ShowInSmall": 
			   case "ShowInExtraSmall": 
					if (!(ParentNode is GridColumnsNode))
						return false;
					return (Node.Parent as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SanFrancisco;
            }
            // The message is formatted with the unknown property name and the node's Text, which
            // shows which node asked.
            throw new WebPanelDesignerException(String.Format(
                Resources.ISVISIBLE_PROPERTY_NOT_SUPPORTED, propertyName, Text));
        }
        		  
        // True only when the node lies inside a grid and that grid allows selecting several rows.
        // Outside any grid the lookup yields null and the result is false.
        internal bool NeedShowGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
                return gridNode != null &&
                     gridNode.IsMultiselectable;
            }
        }
	}
}
