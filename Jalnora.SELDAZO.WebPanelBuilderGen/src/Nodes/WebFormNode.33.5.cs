/*
 * Adapts a designer node for a web panel form so that callers can work through parameters typed
 * only as object. The attributes above the class declare the variables, methods and controls the
 * node works with, and the NodeDefinition attribute registers it under the name "WebForm". Each
 * static helper casts its arguments to concrete types and forwards the call. The targets are a
 * StringBuilder, XmlDocument and XmlNode calls, form and layout helper classes, designer settings,
 * resource messages and the output service. No helper holds state of its own, so any sequencing,
 * such as import-then-append or begin-then-end, comes from the order in which callers invoke them.
 */
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Variables

    // Every attribute from here to the class declaration applies to WebFormNode, whatever #region
    // it sits in, including the NodeDefinition placed partway through the list; regions only group
    // lines for the editor. Most VariableDef entries pass a name, a visibility, a second name
    // string and a flag; ActivityLogProperty and ActivityLogProperties use the one-argument form.
    // A few names, such as K2BFilterValuesSDT and MultipleFilterItem, carry an {InternalName}
    // token in their second string instead of a fixed name.
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]

    #endregion
    #region Methods

    [MethodDef("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "Start", false)]

    #endregion
    #region Variables

    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]

    #endregion
    #region Methods

    [MethodDef("RefreshPage", MethodType_Enum.UserProtected, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserProtected, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserProtected, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]

    #endregion
    #region Variables

    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]

    #endregion
    #region Methods

    [MethodDef("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]

    #endregion
    #region Variables

    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]

    #endregion
    #region Methods

    [MethodDef("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]

    #endregion
    #region Controls

    [ControlDef("ModalWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]

    #endregion

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    #region Methods

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]

    #endregion
    #region Controls

    [ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]

    #endregion
    #region Methods

    [MethodDef("UserWizardConfirm", MethodType_Enum.UserProtected, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]

    #endregion
    #region Controls

    [ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("ModalWindow", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]

    #endregion
    public partial class WebFormNode :
        BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
		Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
        Jalnora.SELDAZO.Common.IForm
    {
        // Accepts a StringBuilder and nine strings, all typed as object, and casts each one before
        // forwarding. A null argument passes through the cast as null. A non-null argument of
        // another type, for example an int in p5, throws InvalidCastException before the shared
        // helper runs.
        internal static void AppendConfirmActionWebForm(object builder, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9)
        {
            // Arguments keep their positions p1 to p9 when forwarded, so callers must supply them
            // in the order the shared Actions helper expects.
            Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.AppendConfirmActionWebForm((StringBuilder)builder, (string)p1, (string)p2, (string)p3, (string)p4, (string)p5, (string)p6, (string)p7, (string)p8, (string)p9);
        }
        // Returns the resource message used when a layout lacks the conditional confirm section;
        // callers get it as object and must cast it back.
        internal static object GetLayoutNotContainConditionalConfirmMessage()
        {
            return LanviRa.Resources.Messages.PELRETECLayoutNotContainConditionalConfirm;
        }
        // XmlDocument.LoadXml replaces any content the document already held. Malformed input
        // throws XmlException, and a non-string xml argument fails the cast first.
        internal static void LoadXml(object document, object xml)
        {
            ((XmlDocument)document).LoadXml((string)xml);
        }
        // DocumentElement is null when the document has no root element, for example before
        // LoadXml has been called.
        internal static object GetDocumentElement(object document)
        {
            return ((XmlDocument)document).DocumentElement;
        }
        // ImportNode returns a copy owned by the target document but not yet attached to its tree.
        // With deep true, the copy includes all descendants; with false, only the node itself. The
        // copy still has to be passed to AppendChild to become part of the document.
        internal static object ImportNode(object document, object node, bool deep)
        {
            return ((XmlDocument)document).ImportNode((XmlNode)node, deep);
        }
        // Returns the resource message for a layout that lacks the hidden items area.
        internal static object GetLayoutNotContainHiddenItemsMessage()
        {
            return LanviRa.Resources.Messages.PELRETECLayoutNotContainHiddenItems;
        }
        // Opens a layout section built from a name and a CSS class. EndLayoutSection takes no
        // arguments, so each opening must be matched by a closing in the caller's own order of
        // appends.
        internal static object BeginLayoutSection(object name, object cssClass)
        {
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection((string)name, (string)cssClass);
        }
        // Opens a single item inside a layout section; it pairs with EndLayoutSectionItem in the
        // same way that sections pair with EndLayoutSection.
        internal static object BeginLayoutSectionItem()
        {
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem();
        }
        // Works for any BaseDesignerNode, not only WebFormNode, and returns that node's Model
        // property unchanged.
        internal static object GetModel(object node)
        {
            return ((BaseDesignerNode)node).Model;
        }
        // Casts the builder to StringBuilder and the model to KBModel before forwarding. The model
        // is usually the value returned by GetModel, which comes back as object.
        internal static void AppendModalWindowWebForm(object builder, object model, object p2, object p3)
        {
            Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.AppendModalWindowWebForm((StringBuilder)builder, (KBModel)model, (string)p2, (string)p3);
        }
        internal static object EndLayoutSectionItem()
        {
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem();
        }
        internal static object EndLayoutSection()
        {
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection();
        }
        // XmlNode.AppendChild throws ArgumentException when the child was created by a different
        // document. Nodes from another XmlDocument therefore go through ImportNode first. The
        // returned value is the appended node.
        internal static object AppendChild(object parent, object child)
        {
            return ((XmlNode)parent).AppendChild((XmlNode)child);
        }
        // OuterXml includes the node's own start and end tags plus all of its children. Reading it
        // from a document element gives the whole serialized tree.
        internal static object GetOuterXml(object node)
        {
            return ((XmlNode)node).OuterXml;
        }
        // Returns the resource message for a layout object that contains an abstract form.
        internal static object GetLayoutContainsAbstractFormMessage()
        {
            return LanviRa.Resources.Messages.PELRETECLayoutObjectContainsAbstractForm;
        }
        // Builds a text block from three strings and returns it as object without further
        // processing.
        internal static object CreateTextBlock(object p0, object p1, object p2)
        {
            return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)p0, (string)p1, (string)p2);
        }
        // Delegates to AddNode in this partial class with the same three arguments, passing
        // removeIdAttribute through unchanged; no cast happens here.
        internal static void AppendNode(object p0, object p1, object p2, bool removeIdAttribute)
        {
            AddNode(p0, p1, p2, removeIdAttribute);
        }
        // Builds an error viewer element from two strings.
        internal static object CreateErrorViewer(object p0, object p1)
        {
            return Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer((string)p0, (string)p1);
        }
        // Opens a form table. The matching close is EndFormTable, which takes no arguments.
        internal static object BeginFormTable(object p0, object p1)
        {
            return Jalnora.Genexus.Common.Helpers.WebForm.BeginTable((string)p0, (string)p1);
        }
        // Two-argument overload of the form section opener. The parameterless overload below
        // forwards to the helper's own parameterless BeginSection, and both are closed by
        // EndFormSection.
        internal static object BeginFormSection(object p0, object p1)
        {
            return Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)p0, (string)p1);
        }
        // Reads the CSS class for the confirmation OK button from WebPanelDesignerSettings.
        // Passing any other settings type throws InvalidCastException.
        internal static object GetConfirmOKClass(object settings)
        {
            return ((WebPanelDesignerSettings)settings).ConfirmOKClass;
        }
        // Reads the caption for the confirmation OK button from the same settings object.
        internal static object GetConfirmOK(object settings)
        {
            return ((WebPanelDesignerSettings)settings).ConfirmOK;
        }
        // Builds a button from four strings. The confirm getters in this class supply captions and
        // classes as object, so they must already hold strings to survive the casts here.
        internal static object CreateButton(object p0, object p1, object p2, object p3)
        {
            return Jalnora.Genexus.Common.Helpers.WebForm.Button((string)p0, (string)p1, (string)p2, (string)p3);
        }
        // Reads the CSS class for the confirmation cancel button.
        internal static object GetConfirmCancelClass(object settings)
        {
            return ((WebPanelDesignerSettings)settings).ConfirmCancelClass;
        }
        // Reads the caption for the confirmation cancel button.
        internal static object GetConfirmCancel(object settings)
        {
            return ((WebPanelDesignerSettings)settings).ConfirmCancel;
        }
        // Closes the most recently opened form section. Because it takes no arguments, it cannot
        // check which section it closes.
        internal static object EndFormSection()
        {
            return Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection();
        }
        // Closes a table opened with BeginFormTable.
        internal static object EndFormTable()
        {
            return Jalnora.Genexus.Common.Helpers.WebForm.EndTable();
        }
        // Returns the resource message for a layout that lacks the grid container section.
        internal static object GetLayoutNotContainAllGridContainerMessage()
        {
            return LanviRa.Resources.Messages.PELRETECLayoutNotContainK2BSection_AllGridContainer;
        }
        internal static object BeginFormSection()
        {
            return Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection();
        }
        // Asks any IWebFormGenerator, including this node type, to produce the web form for the
        // given WebFormPart. The cast on generator fails for objects that do not implement that
        // interface.
        internal static object GetGeneratorWebForm(object generator, object part)
        {
            return ((IWebFormGenerator)generator).GetWebForm((WebFormPart)part);
        }
        internal static object CreateContextualHelpUserControl(object p0, object p1)
        {
            return Jalnora.SELDAZO.Common.Helpers.WebFormHelper.ContextualHelpUserControl((string)p0, (string)p1);
        }
        // string.Contains compares ordinally and is case-sensitive, so "Grid" is not found in
        // "grid". An empty value always yields true. A null value throws ArgumentNullException,
        // and a null text throws NullReferenceException.
        internal static bool ContainsText(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }
        // Returns the shared output service from CommonServices as object; SelectOutput expects
        // that object back as an IOutputService.
        internal static object GetOutputService()
        {
            return CommonServices.Output;
        }
        // Selects the output pane with the given name on an IOutputService instance.
        internal static void SelectOutput(object output, object name)
        {
            ((IOutputService)output).SelectOutput((string)name);
        }
        // Shows an IOutputTarget, so the object passed here must implement that interface rather
        // than only IOutputService.
        internal static void ShowOutput(object target)
        {
            ((IOutputTarget)target).Show();
        }
        // Returns the resource warning shown when the runtime columns manager is not found in the
        // layout.
        internal static object GetRuntimeColumnsManagerNotFoundMessage()
        {
            return LanviRa.Resources.Messages.LayoutWarningRuntimeColumnsManagerNotFound;
        }
    }
}
