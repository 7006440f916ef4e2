/*
 * Part of the WebForm designer root node. The class attributes declare the variables, controls and
 * methods the node contributes, and the members here build two generated event bodies and prepare
 * the layout XML. The two event generators walk the ControlInfo nodes found by the //ControlInfo
 * path whose parent object type is Images, and write a Save line for each attached variable inside
 * a Do Case block. They do this only when ContainsK2BControlWithAddItem holds, and otherwise
 * return null. GetAbstractXML reads the responsive layout object's design-time property from the
 * model environment, strips the GlobalGridTable tables and records the largest Form id in
 * m_maxFormId, so that field reflects the current layout only after this call.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef attribute registers one named member with a
	// visibility and a second name string. Names such as MultipleFilterItem_{InternalName} carry a
	// placeholder in braces. The MethodDef keys ModalCancelledGlobalEvent and
	// TransactionConfirmedGlobalEvent are the same strings named by the implementer attributes on
	// the methods below.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
	[VariableDef("Session")]
	[VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
	[VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
	[VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
	[ControlDef("ConditionalConfirmDialog", ControlType.Public, ControlVisibilityType.Public, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[MethodDef("RefreshPage", MethodType.Event, MethodVisibilityType.Event, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType.Event, MethodVisibilityType.Event, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType.Event, MethodVisibilityType.Event, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType.Method, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Method, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Method, MethodVisibilityType.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType.Method, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType.Method, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[MethodDef("UserWizardConfirm", MethodType.Event, MethodVisibilityType.Event, "'U_WizardConfirm'", true)]
	[MethodDef("Refresh", MethodType.Method, MethodVisibilityType.Object, "Refresh", false)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[MethodDef("Start", MethodType.Method, MethodVisibilityType.Object, "Start", false)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Public, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Public, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Public, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[ControlDef("PopOverUserControlName", ControlType.Public, ControlVisibilityType.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType.Public, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Method, MethodVisibilityType.Object, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ModalWebComponent", ControlType.Public, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Method, MethodVisibilityType.Object, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Method, MethodVisibilityType.Object, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
	[ControlDef("PopOverSection", ControlType.Public, ControlVisibilityType.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType.Public, ControlVisibilityType.Public, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Method, MethodVisibilityType.Object, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType.Method, MethodVisibilityType.Object, "PopOver_UC.ClearComponent", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Registered under the ModalCancelledGlobalEvent key, which the class-level MethodDef
		// pairs with GlobalEvents.K2BT_ModalCancelled. NoInlining keeps the JIT from inlining this
		// method.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ModalCancelledGlobalEvent")]
		public string GenerateTransactionCancelledGlobalEvent()
		{
			// When the guard fails the method returns null and produces no text at all, not even
			// an empty Do Case block.
			if (ContainsK2BControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				// First keeps the ControlInfo nodes whose parent object type matches Images,
				// ignoring case, then keeps only those whose Part is a VariableNode. Parts of any
				// other type become null through the as cast and are dropped. Example: three
				// Images controls bound to variables named Photo and Logo and to an attribute
				// yield two lines, Photo.Save and Logo.Save.
				foreach (VariableNode variableNode in (from c in SelectElements<ControlInfoNode>("//ControlInfo")
				where StringUtil.EqualsIgnoreCase(c.ParentObject.Type, WorkWithPanelObjectTypes.Images)
				select c).Select((ControlInfoNode c) => c.Part as VariableNode).Where((VariableNode v) => v != null))
				{
					sb.AppendLine(variableNode.Name + ".Save");
				}
				// Runs the same query a second time, now keeping parts that are SDTVariableNode,
				// and takes the name through a VariableNode cast. Lines for SDT-based variables
				// therefore come after all the lines from the first pass.
				foreach (SDTVariableNode sdtVariableNode in (from c in SelectElements<ControlInfoNode>("//ControlInfo")
				where StringUtil.EqualsIgnoreCase(c.ParentObject.Type, WorkWithPanelObjectTypes.Images)
				select c).Select((ControlInfoNode c) => c.Part as SDTVariableNode).Where((SDTVariableNode v) => v != null))
				{
					sb.AppendLine(((VariableNode)sdtVariableNode).Name + ".Save");
				}
				// The block is closed even when neither loop appended anything, so a call that
				// passes the guard returns at least the Do Case and EndCase lines.
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}

		// Produces exactly the same text as GenerateTransactionCancelledGlobalEvent, but is
		// registered under the TransactionConfirmedGlobalEvent key, which is tied to
		// GlobalEvents.K2BT_ModalConfirmed. For both events to stay alike, a change to one body
		// needs the matching change in the other.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("TransactionConfirmedGlobalEvent")]
		public string GenerateTransactionConfirmedGlobalEvent()
		{
			if (ContainsK2BControlWithAddItem())
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("Do Case");
				foreach (VariableNode item in (from c in SelectElements<ControlInfoNode>("//ControlInfo")
				where StringUtil.EqualsIgnoreCase(c.ParentObject.Type, WorkWithPanelObjectTypes.Images)
				select c).Select((ControlInfoNode c) => c.Part as VariableNode).Where((VariableNode v) => v != null))
				{
					stringBuilder.AppendLine(item.Name + ".Save");
				}
				foreach (SDTVariableNode sdtItem in (from c in SelectElements<ControlInfoNode>("//ControlInfo")
				where StringUtil.EqualsIgnoreCase(c.ParentObject.Type, WorkWithPanelObjectTypes.Images)
				select c).Select((ControlInfoNode c) => c.Part as SDTVariableNode).Where((SDTVariableNode v) => v != null))
				{
					stringBuilder.AppendLine(((VariableNode)sdtItem).Name + ".Save");
				}
				stringBuilder.AppendLine("EndCase");
				return stringBuilder.ToString();
			}
			return null;
		}

		// Returns the layout document with its GlobalGridTable tables removed and, as a side
		// effect, refreshes m_maxFormId.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlDocument GetAbstractXML(KBModel model)
		{
			// With no layout object set there is nothing to read, so the method fails with the
			// same LayoutProvided message used when the property value is missing.
			if (ResponsiveLayoutObject == null)
				throw new WebPanelDesignerException(Messages.LayoutProvided);

			// The layout is the value of the property named by the object's DesignTimeName, looked
			// up through the model's environment.
			Object layoutResult = model.Environment.GetProperty(ResponsiveLayoutObject).GetPropertyValue(ResponsiveLayoutObject.DesignTimeName);
			if (layoutResult == null)
				throw new WebPanelDesignerException(Messages.LayoutProvided);

			// A non-null value that is not an XmlDocument is rejected with a different message,
			// InvalidLayoutXml, so the two failure cases stay distinguishable.
			if (!(layoutResult is XmlDocument))
				throw new WebPanelDesignerException(WebResources.InvalidLayoutXml);

			XmlDocument definition = layoutResult as XmlDocument;
			if (definition != null)
			{
				// Matches table elements anywhere in the document whose controlName attribute is
				// exactly GlobalGridTable. The compiled expression is used only for its text.
				XPathExpression xpath = definition.CreateNavigator().Compile("//table[@controlName=\"GlobalGridTable\"]");
				// At least one such table must exist. A layout without one throws
				// GlobalGridTableNotFound before anything is modified.
				if (definition.SelectSingleNode(xpath.Expression) == null)
					throw new WebPanelDesignerException(Messages.GlobalGridTableNotFound);

				// The matches are copied into a list before any node is detached, so removing
				// nodes does not disturb the selection being enumerated.
				foreach (XmlNode table in definition.SelectNodes(xpath.Expression).Cast<XmlNode>().ToList())
				{
					table.ParentNode.RemoveChild(table);
				}

				// Reset before the scan so an id from a previously read layout cannot survive. If
				// no Form element carries an id, the field stays 0.
				m_maxFormId = 0;
				foreach (XmlNode formApp in definition.SelectNodes("//Form"))
				{
					// Form elements without an id attribute are skipped. An id that is not an
					// integer makes Convert.ToInt32 throw, and negative ids never replace the
					// starting 0.
					if (formApp.Attributes["id"] == null)
						continue;
					int formAppId = Convert.ToInt32(formApp.Attributes["id"].Value);
					// Keeps the running maximum: ids 3, 7 and 5, in that order, leave m_maxFormId
					// at 7.
					if (m_maxFormId < formAppId)
						m_maxFormId = formAppId;
				}
			}

			// This is the same object GetPropertyValue returned, already edited in place by the
			// removals above.
			return definition;
		}
	}
}
