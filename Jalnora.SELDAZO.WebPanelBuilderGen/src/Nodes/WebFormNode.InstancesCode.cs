/*
 * Writes fragments of generated event code for a web form into a StringBuilder the caller
 * supplies, with one protected helper per concern. Each helper reads the form's nodes (variables,
 * SDT variables, combos, grids and security data) and appends text only when that node's condition
 * holds, so a call may append nothing. Generated variables get a leading ampersand on names from
 * GetVariableNameFromId, and subroutines are invoked with Do on names from GetEventNameFromId. The
 * helpers keep no state of their own, so the caller sets the order of their output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    public partial class WebFormNode
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this method; every helper here carries the same
        /// attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // The empty AppendLine starts the initialization code on a fresh line after whatever
            // the builder already holds.
            sb.AppendLine();

            // The typed foreach casts each match, so an element found by this path that is not a
            // VariableNode throws InvalidCastException; the SDT loop below works the same way.
            foreach (VariableNode variableNode in SelectElements(".//Variable"))
                variableNode.AppendVisibilityInitializationCode(sb);

            foreach (SDTVariableNode sdtVariableNode in SelectElements(".//SDTVariable"))
                sdtVariableNode.AppendInitializationCode(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Only grids with a base table that want paging get code. A grid with no next page
            // first has its load counter reset to zero and its next-page flag cleared, and
            // UpdatePagingControls is called in both cases.
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.ShouldGeneratePaging())
            {
                if (!baseGridNode.HasNextPage)
                {
                    sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("LoadCount") + "= 0");
                    sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("HasNextPage") + "= False");
                }
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("UpdatePagingControls"));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.RunTimeSelection is MultipleSelectionNode)
            {
                // Emits a line that loads the selection's Items variable from the XML in XMLItems;
                // a null or non-multiple selection emits nothing.
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.RunTimeSelection.GetVariableNameFromId("Items"), baseGridNode.RunTimeSelection.GetVariableNameFromId("XMLItems"));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode is GridNode && ((GridNode)baseGridNode).GetAllowRuntimeColumnSelectionValue())
            {
                ((GridNode)baseGridNode).ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> availableAttributes, out IEnumerable<VariableNode> availableRegularVariable, out IEnumerable<SDTVariableNode> availableSDTVariable);
                // HideShowColumns is called when at least one attribute, regular variable or SDT
                // variable can be chosen at run time. When all three sequences are empty, nothing
                // is emitted.
                if (!availableAttributes.IsEmpty() || !availableRegularVariable.IsEmpty() || !availableSDTVariable.IsEmpty())
                {
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("HideShowColumns"));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // When ConfirmationRequired is True, the confirm table is shown and the
                // ConfirmationSubId variable hidden; otherwise only the table is hidden.
                sb.AppendFormat("\r\nIf &{0} = True", GetVariableNameFromId("ConfirmationRequired"));
                sb.AppendFormat("\r\n\t{0}.Visible = True", GetControlNameFromId("TableConditionalConfirm"));
                sb.AppendFormat("\r\n\t&{0}.Visible = False", GetVariableNameFromId("ConfirmationSubId"));
                sb.Append("\r\nElse");
                sb.AppendFormat("\r\n\t{0}.Visible = False", GetControlNameFromId("TableConditionalConfirm"));
                sb.Append("\r\nEndIf");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeComboActions(StringBuilder sb)
        {
            foreach (ComboNode comboNode in SelectElements(".//Combo"))
            {
                // Only non-dynamic combos are initialized here, through Initialize with the
                // Refresh event type; dynamic combos are skipped.
                if (!comboNode.IsDynamic)
                {
                    sb.Append(comboNode.Initialize("", Event_Type.Refresh, "", null));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string openBlock, closeBlock;

            // Nothing is emitted when no node of the form is secured. The nodes' security code
            // comes in two parts: openBlock adds their items to the activity list (from index 1,
            // the generated language's collections being 1-based) and closeBlock hides each node whose item is not
            // authorized; the next free index is not needed here.
            if (this.GetSecurityCode(1, out openBlock, out closeBlock, out _))
            {
                // The list is created before openBlock fills it, and the authorization call sits
                // between the two blocks so that closeBlock acts on its results.
                sb.AppendFormat("\r\n&{0} = new SELDAZOActivityList()", GetVariableNameFromId("ActivityList"));
                sb.AppendFormat("\r\n{0}", openBlock);
                sb.AppendFormat("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", GetVariableNameFromId("ActivityList"));
                sb.AppendFormat("\r\n{0}", closeBlock);
            }
        }
	}
}
