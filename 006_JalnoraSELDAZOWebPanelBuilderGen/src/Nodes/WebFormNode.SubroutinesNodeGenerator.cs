namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.ComponentModel.Design.Serialization;
    using System.Text;

    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Diagnostics;
    using Artech.Architecture.Common.Entities;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.Language.Services;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Helpers.Structure;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Rules.Insert;
    using Jalnora.SELDAZO.Common.Services;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Builder.Base;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Properties;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Tools;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;

    partial class WebFormNode
    {
        #region Subroutines
        /// <summary>
        /// Emits only a placeholder comment as the body of the user refresh hook; the user's own
        /// code goes there.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page PostBack";
        }
        [BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            return "// This Method Will Be Invoked every Page Load";
        }
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page Load only once";
        }

        /// <summary>
        /// Builds the Refresh event, with one sequence for standard web forms and a shorter,
        /// grid-driven sequence for all others.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            bool generateStandardCode = WebPanelBuilderHelper.IsStandardWebForm(this.Instance.RootNode as WebFormNode);
            StringBuilder sb = new StringBuilder();
            // Layout-supplied refresh code is emitted before any generated code in both branches.
            AppendEventCodeFromLayout(sb, "Refresh");

            if (generateStandardCode)
            {
                // Security code comes before the StartPage hook and all initialization, so the
                // rest of the event is emitted after it.
                this.AppendMainObjectSecurityCode(sb);
                // Wizard data is loaded only when the form has a wizard main node, and before
                // StartPage so the user hook can see it.
                if (this.GetWizardMainNode() != null)
                {
                    this.AppendWizardSDTLoad(sb);
                }
                sb.AppendFormat("\r\nDo {0}", this.GetValue("StartPage"));
                // Confirmation state is initialized right after StartPage and before grids,
                // variables and actions are set up.
                this.InitializeConditionalConfirm(sb);
                this.CodeGridsInitialization(sb);
                this.AppendMultipleSelectionInitializationCode(sb);
                this.CodeAttributesInitialization(sb);
                this.CodeVariablesInitialization(sb);
                this.CodeInitializeStandAloneActionsRefresh(sb);
                // Per-grid updates run after every attribute and variable initialization, so they
                // see initialized values.
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    this.CodeUpdateMultipleSelectionVariables(sb, grid);
                    this.CodeUpdateRunTimeSelection(sb, grid);
                    this.CodeUpdateSDTRoutines(sb, grid);
                    sb.AppendLine();
                    // Layout refresh code is wrapped in an HTTP GET check so it runs only on a GET
                    // request, not on other methods such as a postback.
                    if (grid.HasLayoutRefreshCode())
                    {
                        StringBuilder gridSb = new StringBuilder();
                        grid.AppendLayoutRefreshCode(gridSb);
                        // If the grid produces no text, the If/EndIf wrapper is skipped so no
                        // empty block is emitted.
                        if (!string.IsNullOrEmpty(gridSb.ToString()))
                        {
                            sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sb.Append(gridSb);
                            sb.AppendLine("EndIf");
                        }
                    }
                }
                this.CodeInitializeComboActions(sb);
                this.CodeCheckAllSecurity(sb);
                this.CodeUpdateAttributesSDTRoutines(sb);
                // The user RefreshPage hook is called last in the branch, after security and SDT
                // updates.
                sb.AppendFormat("\r\nDo {0}", this.GetValue("RefreshPage"));
            }
            else
            {
                // Non-standard forms emit each grid's own refresh code and paging updates, which
                // the standard branch does not call here.
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    grid.AppendRefreshCode(sb);
                    this.CodeUpdatePagingControls(sb, grid);
                    this.CodeUpdateMultipleSelectionVariables(sb, grid);
                    this.CodeUpdateRunTimeSelection(sb, grid);
                    this.CodeUpdateSDTRoutines(sb, grid);
                }
                this.CodeUpdateConditionalConfirmVariables(sb);
                this.CodeInitializeComboActions(sb);
                this.CodeUpdateAttributesSDTRoutines(sb);
                // In this branch security is checked after the attribute SDT updates, the reverse
                // of the standard branch.
                this.CodeCheckAllSecurity(sb);
                sb.AppendFormat("\r\nDo {0}", this.GetValue("RefreshPage"));
            }
            // Dynamic layout code is appended after the RefreshPage call in both branches.
            AppendDynamicLayoutStandardCode(sb, "Refresh");
            return sb.ToString();
        }
        #endregion Subroutines
    }
}
