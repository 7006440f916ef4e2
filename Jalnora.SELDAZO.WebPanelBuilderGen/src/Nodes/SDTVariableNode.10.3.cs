/*
 * Declares, through its class attributes, the controls, variables, subroutines and icons that an
 * SDT variable node adds to a generated web form, and supplies the form variables the generator
 * requests. Each declared name is a template carrying the {InternalName} placeholder, so names
 * differ from one node to another. GetVariables yields a FormVariable only for each feature the
 * node's current settings turn on. Each FormVariable is tagged with a key that matches one of the
 * VariableDef entries declared above. Because GetVariables is an iterator, the node's flags and
 * its parent grid are read while the sequence is enumerated, not when the method is called.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridSettings.AttributesProvider;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridSettings.AttributesProvider.Factories;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridSettings.AttributesProvider.Factories.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using GxClasses.Framework.Data.MetaDataSource;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Protection;
using Artech.Common.Helpers.Javascript;
using Jalnora.SELDAZO.Common.Plugins.PluginHelpers;
using Jalnora.SELDAZO.Common.Plugins.Javascript.PluginHelpers.JavascriptHandlerForPluginProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Javascript.PluginsHandler;
using Jalnora.SELDAZO.WebPanelBuilderGen.ModelDeclaration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.ModelDeclaration.ObjectScanner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Javascript.PluginsHandler.DynamicPluginProperties;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.ModelDeclaration.ObjectScanner.MultiLayer.ScannerLayer1;
using GxClasses.Framework;
using System.Drawing.Design;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Discarded;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities.GenericLinkedListClasses;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The NodeDefinition names the node kind and its icon. CaptionProperties and ImageProperties
    // are colon-separated lists of property names. The keys in the ControlDef, VariableDef and
    // MethodDef entries are the ones other code uses to refer to these elements, such as
    // "GridKeySDT" in GetVariables below.
    [
NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
                        InternalNameVisible = false, InternalNameDescription = "Name",
                        CaptionProperties = "SDT:Field",
                        ImageProperties = "ElementRelativePosition:Visible:Required"
                        ),

ControlDef("Label", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "TextBlock_var_{InternalName}", true),
ControlDef("Variable", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "SDTVar_{InternalName}", true),
ControlDef("RequiredTextBlock", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "TextBlock_var_Required_{InternalName}", true),
ControlDef("LeftText", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "{InternalName}_var_LeftText", true),
ControlDef("RightText", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "{InternalName}_var_RightText", true),
ControlDef("TableContainer", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "Table_Container_{InternalName}", true),
ControlDef("GridSettingsContainer", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "{InternalName}_GridSettingsContainer", true),
ControlDef("ContextHelpImage", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "{InternalName}_var_ContextHelpImage", true),
ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "RunTimeSelector_TextBlock_{InternalName}", true),
ControlDef("ColumnsFilterSection", ControlType_Enum.VisualControl, ControlVisibilityType_Enum.IPersistent, "{InternalName}_ColumnsFilterSection", true),
VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.IPersistent,"SelectionSummary_{InternalName}",true),
VariableDef("MatchCount", VariableVisibilityType_Enum.IPersistent, "{InternalName}_MatchCount", true),
VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.IPersistent, "{InternalName}_DynamicComboValue", true),
VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.IPersistent, "{InternalName}_DynamicComboValues", true),
VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.IPersistent, "{InternalName}_DynamicComboCategoryValue", true),
VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.IPersistent, "{InternalName}_SourceDPItem", true),
VariableDef("Iterator", VariableVisibilityType_Enum.IPersistent, "{InternalName}_Iterator", true),
IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons)),
MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Source, MethodVisibilityType_Enum.IPersistent, "&{InternalName}.CreateItem", true),
IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons)),
IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons)),
IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons)),
MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IPersistent, "'{InternalName}_SetValues'", true),
VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.IPersistent, "IsVisibleSDTVar_{InternalName}", true),
VariableDef("GridKeySDT", VariableVisibilityType_Enum.IPersistent, "GridKey_{InternalName}", true),
VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.IPersistent, "S_{InternalName}", true),
IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))
    ]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IStandardGridColumn, IVariablesDefinitionGenerator, IStandardGridDataColumn
    {
        // Explicit implementation, so it is reachable only through IVariablesGenerator. It yields
        // from zero to four variables, always in this order: visibility flag, grid key, row
        // selection, selection summary. Example: a visible node that needs the flag, has no
        // selected key and no row selection, and sits in a grid that summarizes it yields
        // IsVisibleSDTVariable, then SelectionSummaryVariable.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Part varPart, ILanguage language)
        {
            // A hidden node never gets the visibility flag, even when NeedsIsVisibleVariable would
            // return true.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable IsVisibleVar = new Variable(varPart);
                // Only this variable has a fixed type. The other three take their type from the
                // SDT item through DefineVariableBasedOnSDTITem.
                IsVisibleVar.Type = eDBType.Boolean;

                FormVariable var = new FormVariable(IsVisibleVar, "IsVisibleSDTVariable");
                yield return var;
            }

            // Both conditions must hold: SelectedKey alone does not create the key variable unless
            // NeedShowGridKey is also true.
            if (SelectedKey && this.NeedShowGridKey)
            {
                Variable GridKey = new Variable(varPart);
                // Typing the key variable like the SDT item lets it hold that item's value.
                DefineVariableBasedOnSDTITem(GridKey);

                FormVariable var = new FormVariable(GridKey, "GridKeySDT");
                
                yield return var;
            }

            // The row-selection variable is independent of the visibility and key checks above, so
            // it can appear alone.
            if (GenerateRowSelectionVariable)
            {
                Variable RowSelection = new Variable(varPart);
                DefineVariableBasedOnSDTITem(RowSelection);

                FormVariable var = new FormVariable(RowSelection, "RowSelectionVariable");
                yield return var;
            }

            // The nearest BaseGridNode ancestor decides whether a summary variable is needed. A
            // node with no such ancestor gets a null result here.
            BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

            // The yield break ends only the remaining summary step. Variables already yielded
            // above stay in the sequence, so a node outside any grid can still return up to three
            // variables.
            if (parentGrid == null || !parentGrid.ContainsGridItemInSummary(this))
            {
                yield break;
            }

            // The summary variable is typed like the SDT item, the same way as the grid key and
            // row-selection variables.
            Variable SelectionSummary = new Variable(varPart);
            DefineVariableBasedOnSDTITem(SelectionSummary);
            {
                var var = new FormVariable(SelectionSummary, "SelectionSummaryVariable");
                yield return var;
            }
        }
    }
}
