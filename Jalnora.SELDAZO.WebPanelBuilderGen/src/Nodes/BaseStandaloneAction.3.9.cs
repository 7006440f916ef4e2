/*
 * Emits generated source for a standalone action node inside a grid panel. The class attributes
 * declare the node's hidden action variable, its control, its click and row-positioning events and
 * its user subroutines, each from a name template built around the node's internal name. The
 * static helper writes the code that fills a grid's selected-items collection before the main
 * action method runs, according to the row selection scope. It only appends lines to the caller's
 * StringBuilder, so the caller controls where this block lands in the method.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;



using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.ExtensionTypesDef.NodeDef;


using KBNode = Artech.Architecture.Common.Objects.KBObject;
using SDTElement = Jalnora.SELDAZO.Common.SDTInterop.SDTElement;
using VarHelper = Artech.Genexus.Common.Helpers.VariablesHelper;
using Jalnora.SELDAZO.Common.UIEditors.VariableRow;
using Jalnora.SELDAZO.ObjectDesigner.NodeFacade.GeneratorNodes;
using Jalnora.SELDAZO.ObjectDesigner.UI.Forms.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UI.Forms;
using Jalnora.SELDAZO.Common.CodeParseHelper.ExpressionParser;
using ExStrUtils = Jalnora.SELDAZO.Common.Utils.ExtendedStringUtils;
using Jalnora.SELDAZO.DevLibraryBridgeGen.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Entities;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.IO;
using Artech.Genexus.Common;
using Artech.Common.Framework;
using VarHlpr = Artech.Genexus.Common.Helpers.VariablesHelper;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.UI.Editors.ODPropertyDescriptors;
using Jalnora.SELDAZO.Common.Utils.ProgressIndicator;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Entities.ExtentedProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Every name template here embeds {InternalName}, so each derived action gets its own
    /// variable, control, event and subroutine names instead of sharing one set.
    /// </summary>
    [VariableDef("Action", VariableVisibilityType_Enum.HiddenAndInternal, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Standalone, ControlVisibilityType_Enum.HiddenControlValue, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.ReadOnly, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.HiddenButCodeGenerated, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.HiddenButCodeGenerated, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("Activity")]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// append main method multiple selection scope code
        /// </summary>
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            //In the case of having multiple select, the rows (or selected row) may have defined a scope to be applied and can
            //either be all the selected rows or just the selected ones that are loaded in the grid
            if (rowSelectionScope == "AllSelectedRows")
            {
                // With the AllSelectedRows scope the generated code copies the whole collection,
                // so selected rows not currently loaded in the grid are kept.
                sb.AppendLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
            }
            else
            {
                // Any other scope value, null or empty included, takes this path: the collection
                // is reset and then refilled only with selected items whose keys match a line
                // loaded in the grid.
                sb.AppendLine("&" + baseGridNode.SelectedItems + " = new()");
                // The outer loop walks every selected item; the inner loop searches the grid's
                // loaded lines for the one whose keys match it.
                sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
                // If &AttributeSD=='CUSTCODE'
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), "&" + baseGridNode.SelectedItem);
                // &ALLSELECTEDItems.Add(&AttributeSD)
                sb.AppendLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
                // Leaving the line loop after the first match adds each selected item at most
                // once.
                sb.AppendLine("Exit");
                // The closers run in reverse order of the openers: the If from the key-match
                // helper, then the line loop, then the item loop; reordering them would produce
                // unbalanced generated code.
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
    }
}
