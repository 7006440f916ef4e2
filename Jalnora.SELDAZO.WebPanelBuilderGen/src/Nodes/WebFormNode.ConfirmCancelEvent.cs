/*
 * Builds the code text for the handler that runs when a conditional confirmation is cancelled. For
 * each matching action, it emits a case branch on &ConfirmationSubId that calls that action's
 * ConfirmNo routine. It then clears the id and hides the dialog control.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;


using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConfirmCancelEventContents()
        {
            StringBuilder sb = new StringBuilder();
            // Matches descendant Action elements whose Confirm is Conditional and whose
            // GenerateConfirmNoSubroutine is True.
            IEnumerable<BaseDesignerNode> conditionalConfirmActions = SelectElements(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");

            if(this.HasConditionalConfirm())
            {
                // With no matching actions, no empty Do Case block is written, but the reset and
                // hide lines still are.
                if(conditionalConfirmActions.Any())
                {
                    sb.AppendLine("Do Case");
                    foreach (ActionNode conditionalAction in conditionalConfirmActions)
                    {
                        // For example, UserSub "Delete" yields Case &ConfirmationSubId =
                        // !"Delete".
                        sb.AppendLine(string.Format("Case &ConfirmationSubId = !\"{0}\"", conditionalAction.UserSub));
                        sb.AppendLine(string.Format("Do {0}", conditionalAction.ConfirmNo));
                    }
                    sb.AppendLine("EndCase");
                }
                // The id is cleared only after the case block has read it.
                sb.AppendLine("&ConfirmationSubId = \"\"");
                sb.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ConditionalConfirmDialog")));
    
                return sb.ToString();
            }
            // Null, not an empty string, means the form has no conditional confirm.
            return null;
        }
    }
}
