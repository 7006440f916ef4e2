/*
 * Renders the grid's export action as a button or image placed outside the grid, in the left
 * region. Its position and look come from the spreadsheet's standard export action. It can also
 * produce GeneXus event code that shows or hides the export control. That code combines the
 * spreadsheet's security condition with the grid's own export condition.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class ExportAction : IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator
    {
        private ExportSpreadSheet _exportSpreadSheet;

        public Region_Enum Region
        {
            get
            {
                return Region_Enum.Left;
            }
        }

        public string Position
        {
            get
            {
                // Throws if the spreadsheet passed to the constructor was null.
                return _exportSpreadSheet.ExportStandardAction.Layout;
            }
        }

        public ExportAction(ExportSpreadSheet exportSpreadSheet, GridNode gridNode)
        {
            this._exportSpreadSheet = exportSpreadSheet;
            this._gridNode = gridNode;
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            IExportStandardAction exportStandardAction = _exportSpreadSheet.ExportStandardAction;
            // A button with ButtonClass is the default; when an image is set, the action becomes
            // an image styled with ImageClass instead.
            ActionTypeEnum actionType = ActionTypeEnum.Button;
            string buttonClass = exportStandardAction.ButtonClass;
            bool flag = (exportStandardAction.Image != null);
            if (flag)
            {
                actionType = ActionTypeEnum.Image;
                buttonClass = exportStandardAction.ImageClass;
            }
            // The control and event names come from fixed ids on the grid node, so the visibility
            // code below targets the same control.
            string result = ActionNode.GenerateActionOutsideGrid(actionType, buttonClass, exportStandardAction.Image, _gridNode.GetControlNameFromId("ExportControl"), "", exportStandardAction.Caption, _gridNode.GetEventNameFromId("ExportEvent"), exportStandardAction.Tooltip, exportStandardAction.AlternateText, exportStandardAction.ShowInExtraSmall, exportStandardAction.ShowInSmall, exportStandardAction.ShowInMedium, exportStandardAction.ShowInLarge);
            return result;
        }

        public string GetVisibilityCheckCondition()
        {
            return _gridNode.GetControlNameFromId("ExportControl") + ".Visible = True";
        }

        public bool HasConditionalVisibility()
        {
            // Checks the same two sources that ActionVisibilityCode combines.
            return _exportSpreadSheet.CallSecurityProcedure() || !string.IsNullOrEmpty(_gridNode.ExportCondition);
        }

        public string ActionVisibilityCode()
        {
            StringBuilder sb = new StringBuilder();
            string condition = string.Empty;
            // The security condition is taken only when the spreadsheet calls a security
            // procedure.
            if (_exportSpreadSheet.CallSecurityProcedure())
            {
                condition = _exportSpreadSheet.SecurityCondition();
            }
            if (!string.IsNullOrEmpty(_gridNode.ExportCondition))
            {
                // With both conditions present they are joined as security "And (export)". For
                // example, security S and export condition C give "S And (C)", and the brackets
                // keep any Or inside C grouped.
                if (!string.IsNullOrEmpty(condition))
                {
                    condition = condition + " And (" + _gridNode.ExportCondition + ")";
                }
                else
                {
                    condition = _gridNode.ExportCondition;
                }
            }
            // Both sources empty means null is returned and no visibility code is written.
            // Otherwise the control is shown when the condition holds and hidden when it does not.
            if (!string.IsNullOrEmpty(condition))
            {
                sb.AppendLine("If " + condition);
                sb.AppendLine(_gridNode.GetControlNameFromId("ExportControl") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(_gridNode.GetControlNameFromId("ExportControl") + ".Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }
    }
}
