/*
 * Declares, through attributes on the partial WebFormNode class, the variables, controls and
 * methods this designer root node defines, each with a visibility and a name string, and adds a
 * set of internal static helpers. Each helper is a single statement that does one of four things:
 * reads a property from an argument, returns a string from the Messages resource class, passes its
 * arguments to a helper such as ActivityLog, ResolverHelper, FixedSlotHelper or ParametersHelper,
 * or formats text with string.Format. The helpers keep no state and need no call order, since
 * everything they use comes from arguments or static members. Several return object rather than a
 * typed value, so callers must cast what they get back.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Most VariableDef, ControlDef and MethodDef entries pair a key with a visibility, a name
	// string and a trailing bool whose meaning the attribute type defines, while a few VariableDef
	// entries give only a key. The NodeDefinition attribute sets InternalNameVisible to false and
	// names Title as the caption property. Three variable name strings embed an {InternalName}
	// placeholder instead of a plain name. Rule-type MethodDef names are quoted, as in
	// 'U_OpenPage', whereas Standalone ones use dotted event names such as
	// K2BT_ModalWindow.OnClose or bare names such as Start.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("OpenPage", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("Session")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
	[MethodDef("Start", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("Refresh", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// The layout is returned as object, so callers must cast it; a null settings argument
		// throws NullReferenceException because the property is read directly.
		internal static object GetLayoutObject(WebPanelDesignerSettings settings)
		{
			return settings.LayoutObject;
		}

		// This reads the flag straight from the settings instance and does not combine it with any
		// node state.
		internal static bool GetSetMasterPage(WebPanelDesignerSettings settings)
		{
			return settings.SetMasterPage;
		}

		// This reads from the same settings type as GetLayoutObject, but the responsive layout is
		// a separate property, so the two may hold different objects.
		internal static object GetResponsiveLayoutObject(WebPanelDesignerSettings settings)
		{
			return settings.ResponsiveLayoutObject;
		}

		// The rules of the web panel come back untyped as object; a null webPanel throws
		// NullReferenceException.
		internal static object GetRules(Jalnora.Genexus.Common.Objects.WebPanel webPanel)
		{
			return webPanel.Rules;
		}

		// ICollection<Signature>.Count is read directly, so an empty collection gives 0 and a null
		// one throws NullReferenceException.
		internal static int GetSignatureCount(ICollection<Signature> signatures)
		{
			return signatures.Count;
		}

		// This needs no argument because it reads the static Instance member, so every call sees
		// whatever that member holds at the time.
		internal static object GetActivityLogPropertyInstance()
		{
			return ActivityLogProperty.Instance;
		}

		// The message text comes from the Messages resource class; the text can be used as a
		// format string with the FormatWith helpers below.
		internal static string GetNoDefaultResolverMessage()
		{
			return Messages.PELRETECNoDefaultResolverImplemented;
		}

		// The node path is returned as object and is not converted to a string here.
		internal static object GetNodePath(BaseDesignerNode node)
		{
			return node.Path;
		}

		// This wraps string.Format, so a format of "{0} in {1}" with "x" and "y" gives "x in y". A
		// null argument renders as empty text, a null format throws ArgumentNullException, and a
		// placeholder such as {2} throws FormatException.
		internal static string FormatWithTwoArguments(string format, object first, object second)
		{
			return string.Format(format, first, second);
		}

		// The root element of the designer part is returned untyped, so callers must cast it to
		// the element type they expect.
		internal static object GetRootElement(FormDesignerPart designerPart)
		{
			return designerPart.RootElement;
		}

		// This reads the node's WebFormGenerator enum value; being static, it can serve callers
		// that hold a WebFormNode but sit outside an instance context.
		internal static WebFormGenerators_Enum GetWebFormGenerator(WebFormNode node)
		{
			return node.WebFormGenerator;
		}

		// The comparison uses the != operator, so the result follows whatever equality
		// KBObjectReference defines for that operator rather than a call to Equals.
		internal static bool AreDifferentReferences(KBObjectReference first, KBObjectReference second)
		{
			return first != second;
		}

		// The property bag is passed unchanged to ResolverHelper.GetModel, and the model comes
		// back typed as object.
		internal static object GetModel(IPropertyBag propertyBag)
		{
			return ResolverHelper.GetModel(propertyBag);
		}

		// The model is passed to ActivityLog.GetActivityLogSettingsVisible and that result is
		// returned as is, with no check added here.
		internal static bool IsActivityLogSettingsVisible(KBModel model)
		{
			return ActivityLog.GetActivityLogSettingsVisible(model);
		}

		// This is the per-value counterpart of IsActivityLogSettingsVisible: it takes an
		// ActivityLogValue rather than a KBModel.
		internal static bool AreActivityLogDefaultItemsVisible(ActivityLogValue value)
		{
			return ActivityLog.GetActivityLogDefaultItemsVisible(value);
		}

		// This pairs with GetNoDefaultResolverMessage and comes from the same Messages class, but
		// names the visible resolver case.
		internal static string GetNoVisibleResolverMessage()
		{
			return Messages.PELRETECNoVisibleResolverImplemented;
		}

		// The reference is resolved against the given model, so the same reference can give
		// different objects for different models.
		internal static KBObject GetReferencedObject(KBObjectReference reference, KBModel model)
		{
			return reference.GetKBObject(model);
		}

		// Like AreDifferentReferences, this relies on the != operator defined for KBObject, here
		// applied to resolved objects rather than to references.
		internal static bool AreDifferentObjects(KBObject first, KBObject second)
		{
			return first != second;
		}

		internal static string GetObjectIsNotBasicLayoutMessage()
		{
			return Messages.ObjectIsNotBasicLayout;
		}

		// The entity name is read directly, so a null entity throws NullReferenceException.
		internal static string GetEntityName(Entity entity)
		{
			return entity.Name;
		}

		// This is the one-argument form of string.Format. For example, "{0} is invalid" with
		// "Grid" gives "Grid is invalid", and a format that uses {1} throws FormatException.
		internal static string FormatWithOneArgument(string format, object argument)
		{
			return string.Format(format, argument);
		}

		internal static string GetMoreInformationMessage()
		{
			return Messages.MoreInformation;
		}

		// The message is added to the collection passed in; nothing is returned, so a caller sees
		// its effect only through that same OutputMessages instance.
		internal static void AddMessage(OutputMessages messages, BaseMessage message)
		{
			messages.Add(message);
		}

		internal static string GetObjectLayoutIsNotForPELRETECMessage()
		{
			return Messages.ObjectLayoutIsNotForPELRETEC;
		}

		internal static string GetDeprecatedMultirowMessage()
		{
			return Messages.PELRETECPanelUsesDeprecatedMultirow;
		}

		internal static string GetWizardOnlyOneNodeSupportedMessage()
		{
			return Messages.WizardOnlyOneNodeSupported;
		}

		// HasSmoothUX is called on the given node, so callers can test any WebFormNode and not
		// only the current instance.
		internal static bool NodeHasSmoothUX(WebFormNode node)
		{
			return node.HasSmoothUX();
		}

		internal static string GetWizardStepOnlySmoothMessage()
		{
			return Messages.WebPanelWizardStepOnlySmooth;
		}

		// GetSource, GetGeneratorManager, GetGeneratorRulesSlotName, RemoveSlot and HasParmRule
		// fit together by type: source text from a SourcePart and a slot name from a
		// FormDesignerPart's manager are the inputs RemoveSlot takes, and its string result is
		// what HasParmRule takes.
		internal static string GetSource(SourcePart part)
		{
			return part.Source;
		}

		internal static IGeneratorManager GetGeneratorManager(FormDesignerPart designerPart)
		{
			return designerPart.GeneratorManager;
		}

		internal static string GetGeneratorRulesSlotName(IGeneratorManager generatorManager)
		{
			return generatorManager.GeneratorRulesSlotName;
		}

		// The source and slot name are passed unchanged to FixedSlotHelper.RemoveSlot, and its
		// string result is returned.
		internal static string RemoveSlot(string source, string slotName)
		{
			return FixedSlotHelper.RemoveSlot(source, slotName);
		}

		// The source text goes to ParametersHelper.HasParmRule with no trimming or slot handling
		// here; callers that need a slot removed first must call RemoveSlot themselves.
		internal static bool HasParmRule(string source)
		{
			return ParametersHelper.HasParmRule(source);
		}

		internal static string GetWizardStepHasParmRuleMessage()
		{
			return Messages.WizardStep_HasParmRule;
		}

		// The qualified name is returned untyped as object rather than as a string.
		internal static object GetQualifiedName(KBObject kbObject)
		{
			return kbObject.QualifiedName;
		}

		// The parts collection of the object is returned untyped as object, so callers must cast
		// it before they can enumerate it.
		internal static object GetParts(KBObject kbObject)
		{
			return kbObject.Parts;
		}

		internal static string GetMainHasNotDesignerMessage()
		{
			return Messages.WizardStep_MainHasNotDesigner;
		}

		internal static string GetMainReferenceSuggestionMessage()
		{
			return Messages.WizardStep_MainReferenceSuggestion;
		}

		// With "{0}.{1}.{2}" and "a", "b", "c" this gives "a.b.c". A format that uses {3} throws
		// FormatException, as with the one- and two-argument forms.
		internal static string FormatWithThreeArguments(string format, object first, object second, object third)
		{
			return string.Format(format, first, second, third);
		}
	}
}
