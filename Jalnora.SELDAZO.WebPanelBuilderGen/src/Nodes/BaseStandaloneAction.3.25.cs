/*
 * Writes generated procedural code into a caller-supplied StringBuilder that fills a grid node's
 * selected-items collection, based on a row selection scope string. The grid node supplies the
 * variable and grid names and writes the key-match condition between the loops.
 */
using System;
using System.Text;
using System.Diagnostics;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Language.Symbols;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Parser.Tokens;
using Jalnora.Genexus.Common.Core;
using Jalnora.Architecture.UI.Framework.Designer.Validator;
using Jalnora.Architecture.Common.Errors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Language.BeautificationService;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Language.Properties;
using Jalnora.Architecture.Common.Validation;
using Jalnora.Genexus.Common.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Genexus.Symbols.WebPanel;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.BeautifierService;
using Jalnora.Architecture.Language.Visitor;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generation_Only, "{InternalName}_Action", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ActionControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Placement, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generation_Only, "{InternalName}", true)]
    [MethodDefAttribute("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.NoGeneration, "'U_{InternalName}'", false)]
    [MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Generation_Only, "&{InternalName}_Action.Click", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Activity")]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.NoGeneration, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Generation_Only, "'E_{InternalName}'", true)]
    [MethodDefAttribute("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Generation_Only, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
    {
        /// <summary>
        /// Nothing is returned; lines are only appended to sb, so the caller owns the buffer's
        /// order and content. For example, if SelectedItems is "Sel" and AllSelectedItems is
        /// "AllSel", the "AllSelectedRows" scope yields the single line "&amp;Sel = &amp;AllSel".
        /// </summary>
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            #region Marker Start AppendMainMethodMultipleSelectionScopeCode
            // Ordinary string equality is case-sensitive, so any other value, including null or a
            // differently cased one, takes the filtering branch below.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
            }
            else
            {
                // The collection is reset first so items from an earlier run do not stay in it.
                sb.AppendLine("&" + baseGridNode.SelectedItems + " = new()");
                sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
                // For each item in the full selection, every line of the grid is scanned for a row
                // whose keys match that item.
                sb.AppendLine("For Each Line in " + baseGridNode.Grid);
                // The helper writes the If that opens the match test; the EndIf appended below
                // closes it, so the two must stay paired.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
                sb.AppendLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
                // Leaving the inner loop on the first matching row keeps each selected item from
                // being added more than once.
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                // The first EndFor closes the grid-line loop and the second closes the loop over
                // selected items, matching the order they were opened.
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
            #endregion

        }
    }
}
