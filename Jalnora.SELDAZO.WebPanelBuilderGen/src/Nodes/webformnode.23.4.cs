/*
 * Static accessors for the web form node, each taking untyped `object` arguments, casting them to
 * one concrete type and returning a single property, a message resource or the result of one
 * helper call. The attributes on the class register by name the controls, variables and methods
 * the node contributes, with the node definition naming "Title" as its caption property. The
 * accessors share no state and need no call order. Each depends only on the runtime type of its
 * arguments: a mismatched type fails the cast with InvalidCastException, and a null fails with
 * NullReferenceException wherever a member is read from it. Message accessors hand back raw
 * resource values, which the two Format helpers can fill with arguments.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // Some variable names carry an "{InternalName}" token, as in
   // "SELDAZOFilterValuesSDT_{InternalName}", so they differ per node, while most names are fixed.
   // Method names wrapped in single quotes are declared as subroutines, and dotted ones such as
   // "K2BT_ModalWindow.OnClose" as events; the final boolean differs between entries and is passed
   // as declared.
   [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
   [ControlDef("ContextHelpUserControl", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "ContextHelpUserControl", true)]
   [ControlDef("LineSeparatorUserControl", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "LineSeparatorUserControl", true)]
   [ControlDef("ConditionalConfirmDialog", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog", true)]
   [ControlDef("PopOverWebComponent", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "PopOver_WC", true)]
   [ControlDef("ModalWindow", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "K2BT_ModalWindow", true)]
   [ControlDef("ModalWebComponent", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "K2BT_ModalWindowComponent", true)]
   [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "Table_LineSeparator_ContextHelp_Container", true)]
   [ControlDef("PopOverSection", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "PopOver_Section", true)]
   [ControlDef("PopOverUserControlName", ControlType_Enum.System, ControlVisibilityType_Enum.NotVisible, "PopOver_UC", true)]
   [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotVisible, "ServerDateVariable", true)]
   [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotVisible, "ServerNowVariable", true)]
   [VariableDef("WizardData", VariableVisibilityType_Enum.NotVisible, "WizardData", true)]
   [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotVisible, "GridStateFilterValue", true)]
   [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotVisible, "TrnContextAtt", false)]
   [VariableDef("GridStateKey", VariableVisibilityType_Enum.NotVisible, "GridStateKey", true)]
   [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
   [VariableDef("SavedGridView", VariableVisibilityType_Enum.NotVisible, "SavedGridView", true)]
   [VariableDef("ActivityLogProperties")]
   [VariableDef("ActivityLogProperty")]
   [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotVisible, "WizardItemIndex", true)]
   [VariableDef("StepCompleted", VariableVisibilityType_Enum.NotVisible, "WizardStepCompleted", true)]
   [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotVisible, "WizardMainSDT", true)]
   [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotVisible, "WizardItemInCollection", true)]
   [VariableDef("TrnContext", VariableVisibilityType_Enum.NotVisible, "TrnContext", false)]
   [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
   [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
   [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotVisible, "ControlsListItem", true)]
   [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
   [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
   [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
   [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
   [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
   [VariableDef("Window", VariableVisibilityType_Enum.NotVisible, "Window", false)]
   [VariableDef("Message", VariableVisibilityType_Enum.NotVisible, "Message", false)]
   [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
   [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
   [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotVisible, "LineSeparatorControlsListItem", true)]
   [VariableDef("HttpRequest", VariableVisibilityType_Enum.NotVisible, "HttpRequest", false)]
   [VariableDef("Guid")]
   [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
   [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotVisible, "MultipleFilterItem_{InternalName}", true)]
   [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
   [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotVisible, "GridColumnSelectedByDefault", true)]
   [VariableDef("GridColumn", VariableVisibilityType_Enum.NotVisible, "GridColumn", true)]
   [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NotVisible, "ModalWindowOrigin", true)]
   [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NotVisible, "ModalEventReturnValues", true)]
   [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NotVisible, "ModalEventProgramName", true)]
   [VariableDef("GridConfiguration", VariableVisibilityType_Enum.NotVisible, "GridConfiguration", true)]
   [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotVisible, "CurrentColumn", true)]
   [VariableDef("GridColumns", VariableVisibilityType_Enum.NotVisible, "GridColumns", true)]
   [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotVisible, "PopOverSelectedUrl", true)]
   [VariableDef("FoundColumn", VariableVisibilityType_Enum.NotVisible, "FoundColumn", true)]
   [VariableDef("AttributeName", VariableVisibilityType_Enum.NotVisible, "AttributeName", true)]
   [VariableDef("Session")]
   [VariableDef("OutFile")]
   [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotVisible, "ColumnTitle", true)]
   [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotVisible, "PopOverControls", true)]
   [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotVisible, "PopOverControlsItem", true)]
   // Methods
   [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "Refresh", false)]
   [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
   [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "Start", false)]
   [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "PopOver_UC.ActivateComponent", true)]
   [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
   [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2BT_ModalConfirmed", true)]
   [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "K2BT_ModalWindow.OnClose", true)]
   [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2BT_ModalCancelled", true)]
   [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
   [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
   [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "PopOver_UC.ClearComponent", true)]
   [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'ConfirmNo'", true)]
   [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'ConfirmYes'", true)]
   [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
   [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog.OnOKClicked", true)]
   [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
   public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
   {
      // MethodImplOptions.NoInlining keeps this and every accessor below a separate call rather
      // than letting the JIT fold its body into the caller.
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static bool IsResponsive(object a) {
         // The argument is cast to IPropertyBag and handed to WebFormDefaultsProperty unchanged,
         // so any property bag, not only this node, can be tested.
         return WebFormDefaultsProperty.IsResponsive((IPropertyBag)a);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetLayoutObject(object a) {
         // The cast to WebPanelDesignerSettings throws InvalidCastException for any other type; a
         // null reaches the property read and throws NullReferenceException.
         return ((WebPanelDesignerSettings)a).LayoutObject;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static bool GetSetMasterPage(object a) {
         // Reads the same settings type as GetLayoutObject and returns the flag as a plain bool,
         // so no unboxing is needed by the caller.
         return ((WebPanelDesignerSettings)a).SetMasterPage;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetResponsiveLayoutObject(object a) {
         // Returns the responsive layout object of the settings as `object`; the caller must cast
         // it back to use it.
         return ((WebPanelDesignerSettings)a).ResponsiveLayoutObject;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetRules(object a) {
         // Returns the Rules part of a WebPanel typed as `object`, so callers must cast it before
         // reading anything from it.
         return ((WebPanel)a).Rules;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static int GetSignatureCount(object a) {
         // Counts through the ICollection<Signature> interface, so any list or set of Signature
         // works; an empty collection returns 0.
         return ((ICollection<Signature>)a).Count;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetActivityLogPropertyInstance() {
         // Returns the shared ActivityLogProperty.Instance rather than creating a value, so every
         // caller gets the same object.
         return ActivityLogProperty.Instance;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetNoDefaultResolverMessage() {
         // Returns the resource value untouched; it can be used as the format argument of
         // FormatWithOneArgument or FormatWithTwoArguments.
         return Messages.PELRETECNoDefaultResolverImplemented;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetNodePath(object a) {
         // Path is read through the BaseDesignerNode base type, so this works for any designer
         // node and not only WebFormNode.
         return ((BaseDesignerNode)a).Path;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object FormatWithTwoArguments(object a, object b, object c) {
         // The format must be a string or null; a null format throws ArgumentNullException. For
         // example, a = "{0} in {1}", b = "X", c = "Y" gives "X in Y", while a placeholder such as
         // {2} throws FormatException.
         return string.Format((string)a, b, c);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetRootElement(object a) {
         // Returns the root element of the form designer part as `object`.
         return ((FormDesignerPart)a).RootElement;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static WebFormGenerators_Enum GetWebFormGenerator(object a) {
         // Reads WebFormGenerator from the node given as an argument, since a static method has no
         // instance of its own.
         return ((WebFormNode)a).WebFormGenerator;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static bool AreDifferentReferences(object a, object b) {
         // With both operands cast to KBObjectReference, the compiler binds != to that type's
         // operator if it declares one, and otherwise to reference inequality, so two separate but
         // equal instances compare according to that choice.
         return (KBObjectReference)a != (KBObjectReference)b;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetModel(object a) {
         // Passes the property bag to ResolverHelper and returns its model untyped.
         return ResolverHelper.GetModel((IPropertyBag)a);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static bool IsActivityLogSettingsVisible(object a) {
         // The argument must be a KBModel; the result decides whether activity log settings show,
         // per ActivityLog.
         return ActivityLog.GetActivityLogSettingsVisible((KBModel)a);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static bool IsActivityLogDefaultItemsVisible(ActivityLogValue a) {
         // Unlike the neighbours, this takes an ActivityLogValue directly, so no cast can fail
         // here.
         return ActivityLog.GetActivityLogDefaultItemsVisible(a);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetNoVisibleResolverMessage() {
         // Returns the resource value as `object`, like GetNoDefaultResolverMessage.
         return Messages.PELRETECNoVisibleResolverImplemented;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetReferencedObject(object a, object b) {
         // Argument order matters: the first is cast to KBObjectReference and the second to
         // KBModel, and the reference is resolved against that model.
         return ((KBObjectReference)a).GetKBObject((KBModel)b);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static bool AreDifferentObjects(object a, object b) {
         // Same binding rule as AreDifferentReferences, but for KBObject operands, which
         // GetReferencedObject returns when the reference resolves.
         return (KBObject)a != (KBObject)b;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetNotBasicLayoutMessage() {
         // Returns the ObjectIsNotBasicLayout resource value as `object`.
         return Messages.ObjectIsNotBasicLayout;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetEntityName(object a) {
         // Returns the Entity's Name as `object`, usable as an argument to the Format helpers.
         return ((Entity)a).Name;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object FormatWithOneArgument(object a, object b) {
         // One-argument form of FormatWithTwoArguments: "{0} found" with b = "Grid" gives "Grid
         // found", and a {1} placeholder throws FormatException.
         return string.Format((string)a, b);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetMoreInformationMessage() {
         // Returns the MoreInformation resource value as `object`.
         return Messages.MoreInformation;
      }
      // The message is cast to BaseMessage, so any subclass is accepted and added to the
      // OutputMessages list; nothing is returned.
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static void AddOutputMessage(object a, object b) {
         ((OutputMessages)a).Add((BaseMessage)b);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetLayoutIsNotForDesignerMessage() {
         // Returns the ObjectLayoutIsNotForPELRETEC resource value as `object`.
         return Messages.ObjectLayoutIsNotForPELRETEC;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetDeprecatedMultirowMessage() {
         // Returns the PELRETECPanelUsesDeprecatedMultirow resource value as `object`.
         return Messages.PELRETECPanelUsesDeprecatedMultirow;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetWizardOnlyOneNodeMessage() {
         // Returns the WizardOnlyOneNodeSupported resource value as `object`.
         return Messages.WizardOnlyOneNodeSupported;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static bool NodeHasSmoothUX(object a) {
         // Calls the instance method HasSmoothUX on the node passed in, so the result belongs to
         // that node.
         return ((WebFormNode)a).HasSmoothUX();
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetWizardStepOnlySmoothMessage() {
         // Returns the WebPanelWizardStepOnlySmooth resource value as `object`.
         return Messages.WebPanelWizardStepOnlySmooth;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetSource(object a) {
         // Returns the Source of a SourcePart untyped; callers needing text must cast it.
         return ((SourcePart)a).Source;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetGeneratorManager(object a) {
         // Returns the GeneratorManager held by the form designer part, whose slot name
         // GetGeneratorRulesSlotName reads.
         return ((FormDesignerPart)a).GeneratorManager;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetGeneratorRulesSlotName(object a) {
         // The argument must implement IGeneratorManager, such as the value GetGeneratorManager
         // returns.
         return ((IGeneratorManager)a).GeneratorRulesSlotName;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object RemoveSlot(object a, object b) {
         // Both arguments are cast to string before FixedSlotHelper.RemoveSlot is called, and the
         // helper's result is returned as `object`.
         return FixedSlotHelper.RemoveSlot((string)a, (string)b);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static bool HasParmRule(object a) {
         // The argument is cast to string, so only text or null is accepted; ParametersHelper
         // decides whether it holds a parm rule.
         return ParametersHelper.HasParmRule((string)a);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetWizardStepHasParmRuleMessage() {
         // Returns the WizardStep_HasParmRule resource value as `object`.
         return Messages.WizardStep_HasParmRule;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetQualifiedName(object a) {
         // Returns the QualifiedName of any KBObject as `object`.
         return ((KBObject)a).QualifiedName;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetParts(object a) {
         // The Parts collection of the KBObject is returned as `object` and must be cast back
         // before lookups.
         return ((KBObject)a).Parts;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetWizardStepMainHasNotDesignerMessage() {
         // Returns the WizardStep_MainHasNotDesigner resource value as `object`.
         return Messages.WizardStep_MainHasNotDesigner;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static object GetWizardStepMainReferenceSuggestionMessage() {
         // Returns the WizardStep_MainReferenceSuggestion resource value as `object`, like the
         // other message accessors.
         return Messages.WizardStep_MainReferenceSuggestion;
      }
   }
}
