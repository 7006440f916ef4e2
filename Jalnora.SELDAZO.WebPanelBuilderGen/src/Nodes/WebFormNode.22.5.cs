/*
 * Defines the root designer node for a web panel's form. Its class attributes declare the
 * controls, variables and methods the generator works with: pop-over, modal window, confirm
 * dialog, wizard, grid state and the public OpenPage, RefreshPage and StartPage subroutines. The
 * node properties read some of those declared names back by key. Its methods supply the node's
 * command list, a fixed help page id, a parm rule when the form sits inside a wizard, and a
 * preview window. The KB model is exposed only through the explicit IForm member.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Layout.CssValues;

using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Resolvers;
using Artech.Interop;
using Artech.Common.Controls;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects.Properties.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Validator;
using LanviRa.Utils.UI;
using LanviRa.Utils.Exceptions;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under the name WebForm, with its icon taken from the Icons resource type,
    // the internal name hidden and the caption read from the Title property. In each ControlDef,
    // VariableDef and MethodDef below, NameVariable is the key that code in this class passes to
    // GetPropertyValue or GetVariableValue, and Name is the name used in the generated object.
    // Names such as MultipleFilterItem_{InternalName} carry a placeholder.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [ControlDef(NameVariable = "ContextHelpUserControl", Name = "ContextHelpUserControl")]
    [ControlDef(NameVariable = "Table_LineSeparator_ContextHelp_Container", Name = "Table_LineSeparator_ContextHelp_Container")]
    [VariableDef(NameVariable = "LineSeparatorControlsList", Name = "LineSeparatorControlsList")]
    [VariableDef(NameVariable = "LineSeparatorControlsListItem", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "ContextualHelpControlsList", Name = "ControlsList")]
    [VariableDef(NameVariable = "ContextualHelpControlsListItem", Name = "ControlsListItem", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "MultiRowCurrentIndex", Name = "MultiRowCurrentIndex")]

    [ControlDef(NameVariable = "PopOverUserControlName", Name = "PopOver_UC")]
    [ControlDef(NameVariable = "PopOverWebComponent", Name = "PopOver_WC")]
    [ControlDef(NameVariable = "PopOverSection", Name = "PopOver_Section")]

    [MethodDef(NameMethod = "PopOverActivateComponent", MethodVisibilityType = MethodVisibilityType_Enum.Internal, Name = "PopOver_UC.ActivateComponent", ResourceCode = true)]
    [MethodDef(NameMethod = "PopOverClearComponent", MethodVisibilityType = MethodVisibilityType_Enum.Internal, Name = "PopOver_UC.ClearComponent", ResourceCode = true)]
    [VariableDef(NameVariable = "PopOverControlsSDT", Name = "PopOverControls", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "PopOverControlsSDTItem", Name = "PopOverControlsItem", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "PopOverSelectedUrl", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [MethodDef(NameMethod = "OpenPage", MethodVisibilityType = MethodVisibilityType_Enum.Public, MethodType = MethodType_Enum.Subroutine, Code = "'U_OpenPage'")]
    [MethodDef(NameMethod = "RefreshPage", MethodVisibilityType = MethodVisibilityType_Enum.Public, MethodType = MethodType_Enum.Subroutine, Code = "'U_RefreshPage'")]
    [MethodDef(NameMethod = "StartPage", MethodVisibilityType = MethodVisibilityType_Enum.Public, MethodType = MethodType_Enum.Subroutine, Code = "'U_StartPage'")]

    [ControlDef(NameVariable = "ModalWindow", Name = "K2BT_ModalWindow")]
    [ControlDef(NameVariable = "ModalWebComponent", Name = "K2BT_ModalWindowComponent")]
    [VariableDef(NameVariable = "ModalEventProgramName", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "ModalEventReturnValues", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [MethodDef(NameMethod = "GlobalWizardConfirm", MethodVisibilityType = MethodVisibilityType_Enum.Event, Name = "GlobalEvents.K2B_WizardConfirm", ResourceCode = true)]
    [ControlDef(NameVariable = "ConditionalConfirmDialog", Name = "K2BT_ConfirmDialog")]
    [MethodDef(NameMethod = "ConfirmYes", MethodVisibilityType = MethodVisibilityType_Enum.Event, Name = "'ConfirmYes'", ResourceCode = true)]
    [MethodDef(NameMethod = "ConfirmNo", MethodVisibilityType = MethodVisibilityType_Enum.Event, Name = "'ConfirmNo'", ResourceCode = true)]
    [MethodDef(NameMethod = "UserWizardConfirm", MethodType = MethodType_Enum.Subroutine, MethodVisibilityType = MethodVisibilityType_Enum.Public, Code = "'U_WizardConfirm'", ResourceCode = true)]
    [VariableDef(NameVariable = "ConfirmMessage", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "ConfirmationRequired", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "ActivityLogProperties")]
    [VariableDef(NameVariable = "ActivityLogProperty")]
    [ControlDef(NameVariable = "LineSeparatorUserControl", Name = "LineSeparatorUserControl")]

    [MethodDef(NameMethod = "ConfirmDialogOK", MethodVisibilityType = MethodVisibilityType_Enum.Event, Name = "K2BT_ConfirmDialog.OnOKClicked", ResourceCode = true)]
    [MethodDef(NameMethod = "ConfirmDialogCancel", MethodVisibilityType = MethodVisibilityType_Enum.Event, Name = "K2BT_ConfirmDialog.OnCancelClicked", ResourceCode = true)]

    [MethodDef(NameMethod = "ModalWindowCloseEvent", MethodVisibilityType = MethodVisibilityType_Enum.Internal, Name = "K2BT_ModalWindow.OnClose", ResourceCode = true)]
    [MethodDef(NameMethod = "ModalCancelledGlobalEvent", MethodVisibilityType = MethodVisibilityType_Enum.Internal, Name = "GlobalEvents.K2BT_ModalCancelled", ResourceCode = true)]
    [MethodDef(NameMethod = "TransactionConfirmedGlobalEvent", MethodVisibilityType = MethodVisibilityType_Enum.Internal, Name = "GlobalEvents.K2BT_ModalConfirmed", ResourceCode = true)]

    [MethodDef(Name = "Refresh", ResourceCode = false, MethodVisibilityType = MethodVisibilityType_Enum.Internal, NameMethod = "Refresh")]

    [MethodDef(Name = "Start", ResourceCode = false, MethodVisibilityType = MethodVisibilityType_Enum.Internal, NameMethod = "Start")]
    [VariableDef(NameVariable = "WizardData", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "ServerDateVariable", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "ServerNowVariable", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [VariableDef(NameVariable = "GridState")]
    [VariableDef(NameVariable = "GridStateFilterValue", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "StepCompleted", Name = "WizardStepCompleted", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "SavedGridView", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "WizardItemIndex", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "WizardMainSDT", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "WizardItemInCollection", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "GridStateKey", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "HttpRequest", GenerateFromGenerator = false, VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [VariableDef(NameVariable = "TrnContextAtt", GenerateFromGenerator = false, VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "TrnContext", GenerateFromGenerator = false, VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "Message", GenerateFromGenerator = false, VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "Window", GenerateFromGenerator = false, VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [VariableDef(NameVariable = "ActivityListItem")]
    [VariableDef(NameVariable = "InCollection", Name = "InCollection")]

    [VariableDef(NameVariable = "ConfirmationSubId")]
    [VariableDef(NameVariable = "ActivityList", Name = "ActivityList")]
    [VariableDef(NameVariable = "SelectedByDefault", Name = "GridColumnSelectedByDefault", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "GridColumn", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [VariableDef(NameVariable = "OutFile")]
    [VariableDef(NameVariable = "Session")]
    [VariableDef(NameVariable = "Guid")]

    [VariableDef(NameVariable = "ModalWindowOrigin", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [VariableDef(NameVariable = "MultipleFilterItem", Name = "MultipleFilterItem_{InternalName}", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "K2BFilterValuesSDT", Name = "K2BFilterValuesSDT_{InternalName}", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "K2BFilterValuesSDTItem", Name = "K2BFilterValuesSDTItem_{InternalName}", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [VariableDef(NameVariable = "ColumnTitle", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]

    [VariableDef(NameVariable = "CurrentColumn", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "AttributeName", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "GridConfiguration", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "FoundColumn", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    [VariableDef(NameVariable = "GridColumns", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
        IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
        INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        #region Private Constants
        // The XPath selects every descendant element of the context node that is not a row, cell
        // or table element, so it reaches controls at any nesting depth while skipping the layout
        // structure around them.
        private static readonly string NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
        private static List<String> _ndt = new List<string> ();
        #endregion
        #region Node Properties

        // Reads the name stored under the PopOverUserControlName control definition, which the
        // attributes name PopOver_UC. The as cast yields null when the value is missing or is not
        // a string, so callers must handle null.
        public string PopOverUCName
        {
            get { return GetPropertyValue("PopOverUserControlName") as string; }
        }

        // Same lookup as PopOverUCName, for the key of the control named PopOver_WC; null when
        // absent or not a string.
        public string PopOverWebComponentName
        {
            get { return GetPropertyValue("PopOverWebComponent") as string; }
        }

        // Same lookup for the key of the control named PopOver_Section.
        public string PopOverSectionName
        {
            get { return GetPropertyValue("PopOverSection") as string; }
        }

        // Unlike the control names above, the pop-over SDT names come from GetVariableValue,
        // because they are declared with VariableDef rather than ControlDef. They are internal-use
        // variables.
        public string PopOverControlsSDT
        {
            get { return GetVariableValue("PopOverControlsSDT") as string; }
        }

        // Returns the item variable that goes with PopOverControlsSDT, also declared as internal
        // use; null when unset or not a string.
        public string PopOverControlsSDTITem
        {
            get { return GetVariableValue("PopOverControlsSDTItem") as string; }
        }

        // Reads the internal-use variable declared under the PopOverSelectedUrl key; it has no
        // explicit Name in its attribute.
        public string PopOverSelectedUrl
        {
            get { return GetVariableValue("PopOverSelectedUrl") as string; }
        }

        // This property is hard-coded to false for every instance, whatever the node's state, so
        // nothing that consults it will find a parent above this node.
        public bool HasParent
        {
            get { return false; }
        }
        
        #endregion

        #region Methods
        // An iterator, so nothing is created until the result is enumerated. Each enumeration
        // builds seven new command instances, always in the order written. Changing that order
        // changes the sequence every consumer receives.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {

            yield return new WebFormPreviewCommand();
            yield return new ExportAsTemplateCommand();
            yield return new WebFormPropertiesCommand();
            yield return new PELRETECClipboardPasteCommand();
            yield return new ModifyWebFormLayoutCommand();
            yield return new DefineSplittedPanelsCommand();
            yield return new ConvertToVariableWidthCommand();
            yield break;
        }

        // Returns the same constant help page id for every instance of this node.
        public override int GetHelpPageId()
        {
            return 19947;
        }  

        // Emits a rule only when IsInsideWizard is true. Otherwise it returns null rather than an
        // empty string, so callers must treat null as "no rules".
        public string GetRules()
        {

            if (IsInsideWizard())
            {
                // Builds a parm rule that receives the wizard data variable as an input parameter.
                // For example, if GetVariableValue returns "StepData", the result is
                // parm(In:&StepData);. A null value would concatenate as empty and give
                // parm(In:&);.
                return @"parm(In:&" + GetVariableValue("WizardData") + @");";
            }
            return null;
        }
        // Each call creates a new WebPanelDesignerPreviewProvider bound to this node and hands it
        // to DoOpenPreviewWindow, so no provider is kept between previews.
        public void OpenPreviewWindow()
        {
            DoOpenPreviewWindow(new WebPanelDesignerPreviewProvider(this));
        }

        #endregion

        #region Explicit members
        // This member is reachable only through an IForm reference. It resolves the model on every
        // access from the KB object of FormDesignerPart through UDMHelper.GetKBModel, and the
        // result is not cached here.
        Jalnora.Architecture.Common.Objects.KBModel IForm.Model
        {
            get { return UDMHelper.GetKBModel(FormDesignerPart.KBObject); }
        }
        #endregion

    }
}
