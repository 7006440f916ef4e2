/*
 * Builds generator script text and the abstract form layout for a web panel designer root node.
 * The two event generators share one helper that walks every ControlInfo element under the node,
 * keeps the visible ones of control type 401, and lets each linked variable or SDT variable add
 * its own branch to a Do Case block. When no such combo control exists, both generators return
 * null instead of text. GetAbstractXML fetches the abstract layout from the responsive layout
 * generator and checks that it is an XmlDocument containing the global grid table. It then
 * processes that table and records the highest numeric Form id in m_maxFormId as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class-level attributes declare, by name, the variables, events and controls that the
	// node's generation members refer to. Methods in the partial class are linked to one of the
	// declared method definitions through BaseDesignerNodeMethodImplementer with a matching name.
	// Three variable names contain the literal token {InternalName}, and several VariableDef
	// entries give only a name.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Method, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Method, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ModalWindowOrigin", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Method, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Method, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Method, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Method, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Method, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Method, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ModalEventReturnValues", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ModalEventProgramName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "GridConfiguration", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Session")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("OutFile")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Guid")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.KBObject, "SavedGridView", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.KBObject, "K2BT_ModalWindow.OnClose", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.KBObject, "GlobalEvents.K2BT_ModalCancelled", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.KBObject, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.KBObject, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.KBObject, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method_LastSentence, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.KBObject, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.KBObject, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method_LastSentence, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method_LastSentence, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Method_LastSentence, "'U_RefreshPage'", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "K2BT_ModalWindow", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "K2BT_ModalWindowComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "K2BT_ConfirmDialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Form, "PopOver_Section", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
			// Bound to the "ModalCancelledGlobalEvent" definition above, which names the event
			// GlobalEvents.K2BT_ModalCancelled. The returned text is therefore the body for that
			// global event, even though the C# method name says "TransactionCancelled".
			[BaseDesignerNodeMethodImplementer("ModalCancelledGlobalEvent")]
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GenerateTransactionCancelledGlobalEvent()
			{
				// Nothing is generated unless a dynamic combo control with add-item exists.
				// Returning null here is distinct from returning an empty "Do Case"/"EndCase"
				// pair, which is what the loops below would produce if they found no nodes.
				if (!ContainsSELDAZODynamiccomboControlWithAddItem())
					return null;

				StringBuilder textBuilderGlobalCancelledEvent = new StringBuilder();
				// The Do Case line must come before any branch, because each node appends its own
				// case text directly into this builder.
				textBuilderGlobalCancelledEvent.AppendLine("Do Case");
				// Plain variables are visited first, so their case branches come before those of
				// SDT variables in the generated script. Each call gets the same builder and
				// appends to it in place.
				foreach (VariableNode variable in SelectVisibleComboLinkedNodes<VariableNode>())
					variable.AppendModalCancelledCase(textBuilderGlobalCancelledEvent);
				// A second call to the helper runs a fresh query over the ControlInfo elements. A
				// control whose linked object is a VariableNode is skipped here unless that object
				// is also an SDTVariableNode.
				foreach (SDTVariableNode sdtVariable in SelectVisibleComboLinkedNodes<SDTVariableNode>())
					sdtVariable.AppendModalCancelledCase(textBuilderGlobalCancelledEvent);
				// EndCase is appended even when both loops added no branch, so the block is always
				// closed once the early-return check has passed.
				textBuilderGlobalCancelledEvent.AppendLine("EndCase");
				return textBuilderGlobalCancelledEvent.ToString();
			}

			// Bound to the "TransactionConfirmedGlobalEvent" definition, which names the event
			// GlobalEvents.K2BT_ModalConfirmed. It mirrors the cancelled generator step for step,
			// but each node appends its confirmed-case text instead.
			[BaseDesignerNodeMethodImplementer("TransactionConfirmedGlobalEvent")]
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GenerateTransactionConfirmedGlobalEvent()
			{
				// Uses the same guard as the cancelled event, so both global events are generated
				// together or neither is.
				if (!ContainsSELDAZODynamiccomboControlWithAddItem())
					return null;

				StringBuilder textBuilderGlobalConfirmedEvent = new StringBuilder();
				// The block is opened before the loops for the same reason as in the cancelled
				// event: every branch is written straight into this builder.
				textBuilderGlobalConfirmedEvent.AppendLine("Do Case");
				// Variables come first, then SDT variables. The branch order matches the cancelled
				// event because both use the same helper in the same sequence.
				foreach (VariableNode variable in SelectVisibleComboLinkedNodes<VariableNode>())
					variable.AppendModalConfirmedCase(textBuilderGlobalConfirmedEvent);
				foreach (SDTVariableNode sdtVariable in SelectVisibleComboLinkedNodes<SDTVariableNode>())
					sdtVariable.AppendModalConfirmedCase(textBuilderGlobalConfirmedEvent);
				// Closes the block that was opened before the loops.
				textBuilderGlobalConfirmedEvent.AppendLine("EndCase");
				return textBuilderGlobalConfirmedEvent.ToString();
			}

			// "//ControlInfo" selects ControlInfo elements at any depth, not only direct children.
			// A control is kept when its type number is 401, it is visible in the form, and its
			// linked object is of type T. A null linked object fails the "is T" test and is
			// dropped. GetLinkedObject is called twice per match: once to filter and once to
			// project. The result is lazy, so the query runs again each time it is enumerated. For
			// example, a visible type-401 control linked to a VariableNode is yielded when T is
			// VariableNode and skipped when T is SDTVariableNode, unless the object also derives
			// from that type.
			private IEnumerable<T> SelectVisibleComboLinkedNodes<T>() where T : class
			{
				return base.SelectElements<ControlInfoNode>("//ControlInfo")
					.Where(c => c.ControlTypeNumber == 401 && c.IsVisibleInForm() && c.GetLinkedObject() is T)
					.Select(c => c.GetLinkedObject() as T);
			}

			// Obtains the abstract layout as an XmlDocument and validates it in three steps, each
			// with its own exception message. It then processes the global grid table and scans
			// Form ids. Any failed check throws WebPanelDesignerException before processing
			// starts, and m_maxFormId is left unchanged in that case.
			[MethodImpl(MethodImplOptions.NoInlining)]
			public XmlDocument GetAbstractXML(KBModel model)
			{
				// Without a responsive layout object there is no generator to call, so the method
				// stops here.
				if (ResponsiveLayoutObject == null)
					throw new WebPanelDesignerException("The responsive layout could not be obtained.");

				// GenerateAbstractLayout returns an object, so a null result and a result of the
				// wrong type are reported separately.
				object responsiveResult = ResponsiveLayoutObject.LayoutGenerator.GenerateAbstractLayout(KBObject.Name);
				if (responsiveResult == null)
					throw new WebPanelDesignerException("The responsive layout could not be obtained.");
				if (!(responsiveResult is XmlDocument))
					throw new WebPanelDesignerException("The responsive layout is not an XML document.");

				XmlDocument ResponsiveLayoutDocument = (XmlDocument)responsiveResult;
				// The check below passes only the expression's text to SelectSingleNode. The
				// compiled expression itself is handed to ProcessGlobalGridTable. The document
				// must contain a table whose controlName attribute is exactly "GlobalGridTable";
				// otherwise processing is never reached.
				XPathExpression expression = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
				if (ResponsiveLayoutDocument.SelectSingleNode(expression.Expression) == null)
					throw new WebPanelDesignerException("The global grid table was not found in the responsive layout.");

				// Processing runs before the id scan, so the scan below sees the document as this
				// call leaves it.
				ProcessGlobalGridTable(expression, ResponsiveLayoutDocument);
				// Resetting to zero makes the maximum reflect only this document rather than an
				// earlier call. If no Form carries an id, the value stays at 0.
				m_maxFormId = 0;

				// "//Form" matches Form elements at every depth in the document, not only
				// top-level ones.
				foreach (XmlNode form in ResponsiveLayoutDocument.SelectNodes("//Form"))
				{
					// A Form without an id attribute is skipped rather than treated as id 0.
					if (form.Attributes["id"] == null)
						continue;

					// Int32.Parse throws FormatException for non-numeric text and
					// OverflowException for values outside the int range. Either exception leaves
					// m_maxFormId holding the maximum of the ids read so far. Negative ids never
					// raise the value above its starting 0. For example, ids "3", "7" and "5" give
					// 7 after three passes: 0 becomes 3, 3 becomes 7, and 7 stays 7.
					int intIdAux = Int32.Parse(form.Attributes["id"].Value);
					if (m_maxFormId < intIdAux)
						m_maxFormId = intIdAux;
				}

				// The returned document is the same instance that was passed to
				// ProcessGlobalGridTable and scanned for Form ids.
				return ResponsiveLayoutDocument;
			}
		
	}
}
