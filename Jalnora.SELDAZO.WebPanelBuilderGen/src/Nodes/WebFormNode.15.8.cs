/*
 * Fills in an abstract web form held as an XmlDocument. It locates placeholder elements by their
 * controlName attribute and then edits, replaces or deletes each one in place, using
 * TableNode.UpdateXmlNode and TableNode.RemoveXmlNode. The title textblock gets this node's Title
 * or is removed. The error viewer is removed when NeedErrorView is false. ContentTable is filled
 * with the markup that the child nodes generate, and the ConditionalConfirm textblock becomes a
 * hidden control reference or is removed. When a required placeholder is missing, the methods
 * throw WebPanelDesignerException with a resource message instead of producing a partial form.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using NodesStrings = Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes declare by name the controls, variables
	// and events or subroutines of this node, each with a visibility. A few variable names carry
	// an {InternalName} token; the rest are fixed strings.
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Start", false)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator
	, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty
	, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm

	
	{
		
		// Returns the NonDeletableTables array reference itself, so any element a caller changes
		// is changed for every later caller too.
		private string[] GetNonDeletableTables() { return NonDeletableTables; }
		#region Form generation
		// Writes a non-empty Title into the caption attribute of the Title textblock. An empty or
		// null Title removes that textblock instead, and the removal path does not first check
		// that the textblock exists.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// The selector is compiled once. Its Expression string drives SelectSingleNode, and
			// the compiled object is what the TableNode helpers receive.
			XPathExpression titleSelector = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			if(!String.IsNullOrEmpty(this.Title))
			{
				XmlNode titleNode = xmlDocument.SelectSingleNode(titleSelector.Expression);
				
				if(titleNode != null)
				{
					titleNode.Attributes["caption"].Value = this.Title;
				}
				else
				{
					// A title is only mandatory in the template when one has to be shown, so the
					// exception is raised on this branch alone.
					throw new WebPanelDesignerException(NodesStrings.PageHasNoTitle);
				}
				
				// The node was already edited in place above; it is handed to
				// TableNode.UpdateXmlNode together with the same selector that located it.
				TableNode.UpdateXmlNode(titleSelector, titleNode,  xmlDocument);
			}
			else
			{
				TableNode.RemoveXmlNode(titleSelector, xmlDocument);
			}
		}

		// Does nothing when NeedErrorView is true. When it is false, the SELDAZOErrorViewer
		// element must be present so it can be removed, and its absence is reported as an error.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
				
			if (!NeedErrorView)
			{
				// Update Error Viewer
				XPathExpression erroSelector = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
			
				if (xmlDocument.SelectSingleNode(erroSelector.Expression) == null)
				{
					throw new WebPanelDesignerException(NodesStrings.PageHasNoErrorViewer);
				}

				TableNode.RemoveXmlNode(erroSelector, xmlDocument);
			} 
		}

		// Replaces everything inside ContentTable with the concatenated output of the child nodes.
		// For example, two generating children returning A and B yield "A<br />B<br />". With no
		// generating children the table is emptied.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			StringBuilder content;
			XPathExpression contentSelector = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode contentNode = xmlDocument.SelectSingleNode(contentSelector.Expression);
			
			if(contentNode != null)
			{
				content = new StringBuilder();
				// Enumerating this node visits its direct children in order, and that order is the
				// order their markup appears in the form.
				foreach (BaseDesignerNode child in this)
				{
					// Children that do not implement IAbstractWebFormGenerator add nothing, not
					// even a separator.
					if (child is IAbstractWebFormGenerator)
					{
						content.Append((child as IAbstractWebFormGenerator).GenerateAbstractWebForm(webFormPart));
						content.Append("<br />");
					}
				}
	
				// Assigning InnerXml parses the whole string as XML. Every child's output must
				// therefore combine into a well-formed fragment, otherwise XmlDocument throws an
				// XmlException here.
				contentNode.InnerXml = content.ToString();
				TableNode.UpdateXmlNode(contentSelector, contentNode, xmlDocument);
			}
			else
			{
				throw new WebPanelDesignerException(NodesStrings.PageHasNoContent);
			}
		}
		
		// Returns null when there is no conditional confirm. Otherwise it returns one self-closing
		// SELDAZOControlRef element of ControlType hidden, whose ControlName is the resolved name
		// of the ConditionalConfirmDialog control.
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			string hiddenControlCode = null;
			
			if (HasConditionalConfirm())
			{
				StringBuilder internalControls = new StringBuilder();

				// The flag attributes are fixed strings; only ControlName varies, taken from
				// GetControlName.
				internalControls.AppendFormat("<SELDAZOControlRef ControlType=\"hidden\" EditControl=\"true\" GridProperties=\"false\" Id=\"true\" Location=\"true\" ControlName=\"{0}\" ElementId=\"false\" IsSelectControl=\"false\" LocationType=\"0\" />",
					GetControlName("ConditionalConfirmDialog"));
				hiddenControlCode = internalControls.ToString();
			}
			
			return hiddenControlCode;
		}
		
		// The ConditionalConfirm textblock must exist in every template; without it the method
		// throws. It is removed when no hidden control is produced, or replaced by the imported
		// hidden control reference.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			XmlDocument outerControls;
			string hiddenControlCode;
			XPathExpression textBlockSelector;
			XmlNode controlNode;

			hiddenControlCode = GenerateConditionalConfirmHiddenAbstractForm();
			textBlockSelector = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			if (xmlDocument.SelectSingleNode(textBlockSelector.Expression) != null)
			{
				// IsNullOrEmpty covers the null that GenerateConditionalConfirmHiddenAbstractForm
				// returns when HasConditionalConfirm is false.
				if (String.IsNullOrEmpty(hiddenControlCode))
				{
					TableNode.RemoveXmlNode(textBlockSelector, xmlDocument);
				}
				else
				{
					// The generated markup is parsed in a separate XmlDocument first, because it
					// arrives as a string rather than as nodes.
					outerControls = new XmlDocument();
					outerControls.LoadXml(hiddenControlCode);
					// Nodes from one XmlDocument cannot be inserted into another, so the root
					// element is deep-imported into the target document before
					// TableNode.UpdateXmlNode receives it.
					controlNode = xmlDocument.ImportNode(outerControls.DocumentElement, true);
					
					TableNode.UpdateXmlNode(textBlockSelector, controlNode, xmlDocument);
				}
			}
			else
			{
				throw new WebPanelDesignerException(NodesStrings.NeedConditionMandatory);
			}
		}

		// True when the form needs its hidden-items section: when there is a conditional confirm,
		// when there is a dynamic combo control with an add-item option, or both.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return (HasConditionalConfirm() || ContainsSELDAZODynamiccomboControlWithAddItem());
		}
		#endregion Form generation
	}
}
