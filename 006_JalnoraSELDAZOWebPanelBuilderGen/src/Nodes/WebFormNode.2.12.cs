namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region [Directivas using]
    using System;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Text;
    using Jalnora.Architecture.Common.Collections;
    using Jalnora.Architecture.Common.Diagnostics;
    using Jalnora.Architecture.Common.Entities;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.Common.Objects.Services;
    using Jalnora.Architecture.Common.Services;
    using Jalnora.Architecture.UI.Framework.Designer;
    using Jalnora.Architecture.UI.Framework.Services;
    using Jalnora.Common.Collections;
    using Jalnora.Common.Diagnostics;
    using Jalnora.Common.Exceptions;
    using Jalnora.Common.Framework.Property;
    using Jalnora.Common.Helpers;
    using Jalnora.Common.Helpers.IO;
    using Jalnora.Common.Helpers.Reflection;
    using Jalnora.Common.Helpers.Structure;
    using Jalnora.Common.Location;
    using Jalnora.Common.Services;
    using Jalnora.Common.Structure.RepositoryNode;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Expressions;
    using Jalnora.Genexus.Common.Layout;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Objects.Properties;
    using Jalnora.Udm.Framework;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.CodeParseHelper.Parts;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.FormDesigner;
    using Jalnora.SELDAZO.Common.Helpers.FormGeneration;
    using Jalnora.SELDAZO.Common.Helpers.PanelGen;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.Common.Helpers.TrnGen;
    using Jalnora.SELDAZO.Common.Parts;
    using Jalnora.SELDAZO.Common.Properties.BaseProperties;
    using Jalnora.SELDAZO.Graphical.Tools;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Help;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.VariableReferences;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.LanviRa;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
    using LanviRa.Resources;
    #endregion

    #region [MethodDefAttribute]
    // These attributes declare the generated events this node can handle. MethodName is the name
    // written into the generated source, and generate = true asks for that code to be produced.
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicMethod, MethodName = "GlobalEvents.K2BT_ModalCancelled", generate = true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicMethod, MethodName = "PopOver_UC.ClearComponent", generate = true)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicMethod, MethodName = "GlobalEvents.K2BT_ModalConfirmed", generate = true)]
    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicMethod, MethodName = "K2BT_ModalWindow.OnClose", generate = true)]
    #endregion

    #region [ControlDef]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "ContextHelpUserControl", GenerateCode = true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "LineSeparatorUserControl", GenerateCode = true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "K2BT_ConfirmDialog", GenerateCode = true)]
    #endregion

    #region [MethodDefAttribute]

    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicMethod, MethodName = "PopOver_UC.ActivateComponent", generate = true)]
    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Normal, MethodVisibilityType_Enum.Visible, MethodName = "K2BT_ConfirmDialog.OnCancelClicked", generate = true)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultVisibility, MethodName = "'U_RefreshPage'")]
    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Normal, MethodVisibilityType_Enum.Visible, MethodName = "K2BT_ConfirmDialog.OnOKClicked", generate = true)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Visible, MethodName = "'ConfirmNo'", generate = true)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultVisibility, MethodName = "'U_WizardConfirm'", generate = true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Visible, MethodName = "GlobalEvents.SELDAZO_WizardConfirm", generate = true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Visible, MethodName = "'ConfirmYes'", generate = true)]
    #endregion

    #region [NodeDefinitionAttribute]
    [NodeDefinitionAttribute("WebForm", visible: false, icon: "LanviRa.Resources.Icons, WebPanel", iconType: typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    #endregion

    #region [ControlDef]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "PopOver_WC", GenerateCode = true)]
    [ControlDef("ModalWindow", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "K2BT_ModalWindow", GenerateCode = true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "K2BT_ModalWindowComponent", GenerateCode = true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "Table_LineSeparator_ContextHelp_Container", GenerateCode = true)]
    [ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "PopOver_Section", GenerateCode = true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, ControlName = "PopOver_UC", GenerateCode = true)]
    #endregion

    #region [MethodDefAttribute]
    [MethodDefAttribute("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultVisibility, MethodName = "'U_StartPage'")]
    #endregion

    #region [VariableDef]


    [VariableDef("ServerDateVariable",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "ServerDateVariable",
        GenerateCode = true)]


    [VariableDef("ServerNowVariable",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "ServerNowVariable",
        GenerateCode = true)]

    [VariableDef("WizardData",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "WizardData",
        GenerateCode = true)]




    [VariableDef("GridStateFilterValue",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "GridStateFilterValue",
        GenerateCode = true)]


    [VariableDef("TrnContextAtt",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "TrnContextAtt",
        GenerateCode = false)]

    [VariableDef("GridStateKey",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "GridStateKey",
        GenerateCode = true)]

    [VariableDef("GridState",
        VariableVisibilityType_Enum.NoVisibility,
        VariableName = "GridState",
        GenerateCode = true)]


    [VariableDef("SavedGridView",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "SavedGridView",
        GenerateCode = true)]


    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NoneVisibility, VariableName = "WizardItemIndex", GenerateCode = true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NoneVisibility, VariableName = "WizardStepCompleted", GenerateCode = true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NoneVisibility, VariableName = "WizardMainSDT", GenerateCode = true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NoneVisibility, VariableName = "WizardItemInCollection", GenerateCode = true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NoneVisibility, VariableName = "TrnContext", GenerateCode = false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NoneVisibility, VariableName = "ConfirmMessage", GenerateCode = true)]




    [VariableDef("ContextualHelpControlsList",
        VariableVisibilityType_Enum.NoVisibility,
        VariableName = "ControlsList",
        GenerateCode = true)]
    [VariableDef("ContextualHelpControlsListItem",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "ControlsListItem",
        GenerateCode = true)]

    [VariableDef("ConfirmationSubId",
        VariableVisibilityType_Enum.NoVisibility,
        VariableName = "ConfirmationSubId",
        GenerateCode = true)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.NoVisibility, VariableName = "ActivityList", GenerateCode = true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.NoVisibility, VariableName = "ActivityListItem", GenerateCode = true)]

    [VariableDef("ConfirmationRequired",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "ConfirmationRequired",
        GenerateCode = true)]

    [VariableDef("InCollection",
        VariableVisibilityType_Enum.NoVisibility,
        VariableName = "InCollection",
        GenerateCode = true)]

    [VariableDef("Window", VariableVisibilityType_Enum.NoneVisibility, VariableName = "Window", GenerateCode = false)]
    [VariableDef("Message", VariableVisibilityType_Enum.NoneVisibility, VariableName = "Message", GenerateCode = false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NoVisibility,
        VariableName = "MultiRowCurrentIndex",
        GenerateCode = true)]

    [VariableDef("LineSeparatorControlsList",
        VariableVisibilityType_Enum.NoVisibility,
        VariableName = "LineSeparatorControlsList",
        GenerateCode = true)]

    [VariableDef("LineSeparatorControlsListItem",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "LineSeparatorControlsListItem",
        GenerateCode = true)]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NoneVisibility, VariableName = "HttpRequest", GenerateCode = false)]
    [VariableDef("Guid")]

    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NoneVisibility, VariableName = "SELDAZOFilterValuesSDTItem_{InternalName}", GenerateCode = true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NoneVisibility, VariableName = "MultipleFilterItem_{InternalName}", GenerateCode = true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NoneVisibility, VariableName = "SELDAZOFilterValuesSDT_{InternalName}", GenerateCode = true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NoneVisibility, VariableName = "GridColumnSelectedByDefault", GenerateCode = true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NoneVisibility, VariableName = "GridColumn", GenerateCode = true)]

    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NoneVisibility, VariableName = "ModalWindowOrigin", GenerateCode = true)]

    #endregion

    #region [MethodDefAttribute]

    [MethodDefAttribute("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicMethod, MethodName = "Refresh")]
    [MethodDefAttribute("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultVisibility, MethodName = "'U_OpenPage'")]
    [MethodDefAttribute("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicMethod, MethodName = "Start")]
    #endregion

    #region [VariableDef]
    [VariableDef("ModalEventReturnValues",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "ModalEventReturnValues",
        GenerateCode = true)]

    [VariableDef("ModalEventProgramName",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "ModalEventProgramName",
        GenerateCode = true)]

    [VariableDef("GridConfiguration",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "GridConfiguration",
        GenerateCode = true)]

    [VariableDef("CurrentColumn",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "CurrentColumn",
        GenerateCode = true)]

    [VariableDef("GridColumns",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "GridColumns",
        GenerateCode = true)]

    [VariableDef("PopOverSelectedUrl",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "PopOverSelectedUrl",
        GenerateCode = true)]

    [VariableDef("FoundColumn",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "FoundColumn",
        GenerateCode = true)]

    [VariableDef("AttributeName",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "AttributeName",
        GenerateCode = true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle",
        VariableVisibilityType_Enum.NoneVisibility,
        VariableName = "ColumnTitle",
        GenerateCode = true)]

    #endregion

    #region [VariableDefAttribute para las varibales reales de PopOver]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NoneVisibility, VariableName = "PopOverControls", GenerateCode = true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NoneVisibility, VariableName = "PopOverControlsItem", GenerateCode = true)]
    #endregion
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region [Validations]
        // Validates the WizardMainPanel reference of a wizard step panel. Every failing path adds
        // errors to output before returning false, so callers can rely on output to explain a
        // false result.
        private bool ValidateWizardReferences(OutputMessages output)
        {
            // The reference is resolved against this node's model. A reference to an object that
            // is not a WebPanel also yields null and is reported as not existing.
            WebPanel wizardMainPanel = WizardMainPanel.ResolveReference(this.Model, this) as WebPanel;

            if (wizardMainPanel == null) //No existe la referencia
            {
                // This error has no designer position. It is the only message this method reports
                // for a missing reference.
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelPropertyNotExists, WizardMainPanel.ToString(), this.ToString()), MessageLevel.Error));
                return false;
            }

            // The referenced panel must have been built with the graphical designer. If there is
            // no FormDesignerPart, or it has no model, the wizard structure cannot be inspected.
            FormDesignerPart part = wizardMainPanel.Parts.Get<FormDesignerPart>();

            if (part == null || part.Model == null)
            {
                // Two messages are added for the same failure: one tied to the WizardMainPanel
                // property position, and one general message naming the property.
                output.Add(new OutputError(string.Format(Messages.WizardMainPanel_ObjectHasNotFormView, this.ResolveReference(this.Model, this).ToString(), wizardMainPanel.ToString()), MessageLevel.Error, this.GetPosition(WebFormNodeDesignerInfo.WizardMainPanelProperty)));
                output.Add(new OutputError(string.Format(Messages.WizardMainPanel_ObjectUnknown, wizardMainPanel.ToString(), "WizardMainPanel", this.ResolveReference(this.Model, this).ToString()), MessageLevel.Error));
                return false;
            }

            // If the referenced panel's designer root is not a WebFormNode, nothing more can be
            // checked here. The reference is accepted as valid, with no message.
            if (!(part.Root is WebFormNode))
            {
                return true;
            }

            // The check on the previous line guarantees that this cast is not null.
            WebFormNode root = part.Root as WebFormNode;

            // The referenced panel is a designer panel but declares no wizard node, so it cannot
            // act as a wizard container.
            if (root.WizardNode == null)
            {
                output.Add(new OutputError(string.Format(Messages.WizardMainPanel_IsNotWizardContainer, this.ResolveReference(this.Model, this).ToString(), wizardMainPanel.ToString()), MessageLevel.Error, this.GetPosition(WebFormNodeDesignerInfo.WizardMainPanelProperty)));
                output.Add(new OutputError(string.Format(Messages.WizardMainPanel_ObjectUnknown, wizardMainPanel.ToString(), "WizardMainPanel", this.ResolveReference(this.Model, this).ToString()), MessageLevel.Error));
                return false;
            }

            // A panel that names this wizard container but is not listed among its related panels
            // gets only warnings and still passes, because the method falls through to return
            // true. Only a missing reference, a missing form view, or a container root without a
            // wizard node fails validation.
            if (((WizardMainNode)root.WizardNode).GetWizardRelatedPanels().Contains(this.ResolveReference(this.Model, this) as WebPanel) == false)
            {
                // This pair of messages matches the non-container error above, only at Warning
                // level.
                output.Add(new OutputError(string.Format(Messages.WizardMainPanel_IsNotWizardContainer, this.ResolveReference(this.Model, this).ToString(), wizardMainPanel.ToString()), MessageLevel.Warning, this.GetPosition(WebFormNodeDesignerInfo.WizardMainPanelProperty)));
                output.Add(new OutputError(string.Format(Messages.WizardMainPanel_ObjectUnknown, wizardMainPanel.ToString(), "WizardMainPanel", this.ResolveReference(this.Model, this).ToString()), MessageLevel.Warning));
            }

            return true;
        }

        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            // The deprecated multirow logic is used when it is requested explicitly, or whenever
            // the panel lacks smooth UX, even if the flag is false.
            return this.UseDeprecatedMultirowLogic || !this.HasSmoothUX();
        }

        protected bool HasSecurity()
        {
            // Security code is generated only when the activity, transaction and entity names are
            // all non-empty. If any one is null or empty, both the start and the end helpers emit
            // nothing.
            return !String.IsNullOrEmpty(this.ActivityName) && (!String.IsNullOrEmpty(this.TransactionName)) && (!String.IsNullOrEmpty(this.EntityName));
        }

        protected void AppendStartObjectSecurityCode(StringBuilder sb)
        {
            string BeforeStartCode = null;
            // Return before touching the builder, so a panel without security settings gets its
            // start code unchanged.
            if (!this.HasSecurity())
            {
                return;
            }

            if (this.UseSecurityStatement)
            {
                // Each name is written as a quoted literal prefixed with "!". An empty name never
                // reaches here, because HasSecurity has already returned false for it.
                sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + this.EntityName + "\", !\"" + this.TransactionName + "\", SELDAZOStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\", &PgmName)");
            }
            else
            {
                // The emitted If compares the authorization result with False. The text after this
                // method's "Else" therefore runs only when the activity is authorized.
                sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + this.EntityName + "\",!\"" + this.TransactionName + "\", SELDAZOStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\" , &PgmName) = False)");
                BeforeStartCode = "SELDAZOForbiddenAccessMessage.Call" + "( !\"" + this.EntityName + "\", !\"" + this.TransactionName + "\", SELDAZOStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\", &PgmName)";
            }

            // The activity log code is emitted right after the authorization header and before the
            // "Else" line. BeforeStartCode is passed along so the log helper can place the
            // forbidden-access call where it needs it. In the security-statement branch
            // BeforeStartCode stays null.
            ObjectActivityLog.GenerateObjectActivityLog(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this, BeforeStartCode, sb);
            // Every code line appended after this one by the caller belongs to the authorized
            // path. AppendEndObjectSecurityCode must be called after that code to emit the
            // matching "EndIf".
            sb.AppendLine("Else");

        }

        protected void AppendEndObjectSecurityCode(StringBuilder sb)
        {
            // This runs the same HasSecurity test as the start helper, so the "EndIf" appears only
            // when the start helper also wrote its header. If the two tests drift apart, the
            // generated block is unbalanced.
            if (!this.HasSecurity())
            {
                return;
            }
            // This closes the If written by AppendStartObjectSecurityCode.
            sb.AppendLine("EndIf");

        }
        #endregion
    }
}
