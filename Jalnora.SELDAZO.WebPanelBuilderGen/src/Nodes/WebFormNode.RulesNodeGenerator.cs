/*
 * Builds the ConfirmYes event body, which hides the conditional confirmation table and then runs
 * the subroutine of the conditional-confirm action matching the stored confirmation sub id.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.ComponentModel.Design.Serialization;
    using System.Text;

    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Helpers.Structure;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

    partial class WebFormNode
    {
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            StringBuilder sb = new StringBuilder();
            bool hasConditionalConfirm = false;

            sb.AppendFormat("{0}.Visible = False", this.GetControlNameFromId("TableConditionalConfirm"));
            sb.Append("\r\nDo Case");
            // Each action with Confirm set to Conditional adds one Case branch keyed by its
            // UserSub value, so two such actions give two branches.
            foreach (ActionNode action in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
            {
                sb.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", this.GetVariableNameFromId("ConfirmationSubId"), action.GetValue("UserSub"));
                // Grid actions run their SetRowPosition value instead, while the Case still
                // matches on UserSub.
                if (action.IsInGrid)
                    sb.AppendFormat("\r\n\t\tDo {0}", action.GetValue("SetRowPosition"));
                else
                    sb.AppendFormat("\r\n\t\tDo {0}", action.GetValue("UserSub"));
                hasConditionalConfirm = true;
            }
            sb.Append("\r\nEndCase");
            // With no matching action the built text is discarded and null is returned instead of
            // an empty Do Case block.
            if (!hasConditionalConfirm)
                return null;
            return sb.ToString();
        }
    }
}
