/*
 * Copies user-written event code from the layout object's Events part into a generated event.
 * AppendEventCodeFromLayout parses that source and finds the fragment tagged with the requested
 * method id. It passes that fragment to the unconditional appender, then adds grid-related layout
 * code for the same id.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef declares a control the generated form uses at run time, paired with its
    // runtime name; PopOver_UC is the name that the PopOverActivateComponent and
    // PopOverClearComponent method declarations of this class target.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "I_ButtonConfirmNo", true)]

    // User's line separators
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "LineSeparatorUserControl", true)]

    // User's line Contextual Help
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "ContextHelpUserControl", true)]

    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "PopOver_Section", true)]

    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "TableConditionalConfirm", true)]

    /*  Design Popup User Control declarations,
        using "_UC" suffix to identify child
        user control easily for Grids */
    [ControlDef("PopOverUserControlName", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Used, ControlVisibilityType_Enum.RunTime, "PopOver_WC", true)]
    public partial class WebFormNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // GetLayoutObject is called again on the next line, so both calls must return the same
            // object for the null check to hold.
            if (GetLayoutObject() != null)
            {
                string layoutEventsSource = GetLayoutObject().Parts.Get<EventsPart>().Source;

                // Whitespace-only source counts as empty, so parsing is skipped and only the
                // grid-related step below runs.
                if (!string.IsNullOrEmpty(layoutEventsSource.Trim()))
                {
                    // Takes the first parsed fragment whose normalized tag equals methodId, such
                    // as "Start"; no match gives null, and so does a match that is not a
                    // MethodCode, through the as cast.
                    MethodCode methodEvents = CodeFragment.GetParsedEventLines(layoutEventsSource)
                                                .FirstOrDefault(fragment => fragment.NormalizedTag == methodId) as MethodCode;

                    // Only a matching MethodCode fragment is appended unconditionally; every other
                    // case falls through to the grid step.
                    if (methodEvents != null)
                    {
                        AppendUnconditionalEventCodeFromLayout(sb, methodEvents);
                    }
                }
            }

            // Runs even when there is no layout object, an empty source or no matching event, so
            // grid-related layout code is considered in every case.
            AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }
    }
}
