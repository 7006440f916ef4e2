/*
 * WebFormNode is the root designer node of a web panel form. It contributes the generated text of
 * three modal-window events and builds the abstract layout XML for a knowledge base model. The
 * event generators emit code only when ContainsK2BDynamiccomboControlWithAddItem reports such a
 * combo, and return null otherwise. GetAbstractXML reads the layout through
 * ResponsiveLayoutObject, checks the result and swaps in a reference table for the global grid. It
 * then recomputes m_maxFormId from the Form ids, so after each call that field reflects the most
 * recently parsed layout.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Core.UI.Interfaces;
using Artech.Core.UI.KBObject;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Exception = System.Exception;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Packages.VisualStudio.LightList;
using System.Text;
using Jalnora.SELDAZO.Common.LayoutConstraints;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the node and the controls, variables and methods it contributes.
	// The first argument of each MethodDef, such as ModalWindowCloseEvent, is the key that a
	// BaseDesignerNodeMethodImplementer attribute below uses to bind a generator method. For
	// example, that key is bound here to K2BT_ModalWindow.OnClose.
	[NodeDefinition( "WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof( Icons ), InternalNameVisible = false, CaptionProperties = "Title" )]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "PopOver_Section")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "ContextHelpUserControl")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.WorkVariable, "TrnContext", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Instance, MethodVisibilityType_Enum.Event, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Protected, MethodVisibilityType_Enum.CodeUnit, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Instance, MethodVisibilityType_Enum.GeneratedEvent, "PopOver_UC.ActivateComponent")]
	[MethodDef("ConfirmYes", MethodType_Enum.Instance, MethodVisibilityType_Enum.Event, "'ConfirmYes'")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Instance, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Instance, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ConfirmNo", MethodType_Enum.Instance, MethodVisibilityType_Enum.Event, "'ConfirmNo'")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "K2BT_ConfirmDialog")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "LineSeparatorUserControl")]
	[MethodDef("RefreshPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.CodeUnit, "'U_RefreshPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Instance, MethodVisibilityType_Enum.GeneratedEvent, "K2BT_ModalWindow.OnClose")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Instance, MethodVisibilityType_Enum.GeneratedEvent, "PopOver_UC.ClearComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Instance, MethodVisibilityType_Enum.GeneratedEvent, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Instance, MethodVisibilityType_Enum.GeneratedEvent, "GlobalEvents.K2BT_ModalCancelled")]
	[VariableDef("Message", VariableVisibilityType_Enum.WorkVariable, "Message", false)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WorkVariable, "ControlsListItem")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Variable, "ControlsList")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Variable, "LineSeparatorControlsList")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Variable, "InCollection")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Variable, "MultiRowCurrentIndex")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.WorkVariable, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WorkVariable, "LineSeparatorControlsListItem")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "K2BT_ModalWindowComponent")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "PopOver_UC")]
	[VariableDef("Window", VariableVisibilityType_Enum.WorkVariable, "Window", false)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "K2BT_ModalWindow")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.NonVisibleControl, "PopOver_WC")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WorkVariable, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Variable, "ConfirmationSubId")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WorkVariable, "ConfirmationRequired")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.WorkVariable, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.WorkVariable, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WorkVariable, "MultipleFilterItem_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.WorkVariable, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WorkVariable, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.WorkVariable, "GridColumn")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.WorkVariable, "ModalWindowOrigin")]
	[MethodDef("Refresh", MethodType_Enum.Instance, MethodVisibilityType_Enum.GeneratedEvent, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.CodeUnit, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.CodeUnit, "'U_StartPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.WorkVariable, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.WorkVariable, "ModalEventProgramName")]
	[MethodDef("Start", MethodType_Enum.Instance, MethodVisibilityType_Enum.GeneratedEvent, "Start", false)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WorkVariable, "PopOverControls")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WorkVariable, "PopOverControlsItem")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.WorkVariable, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.WorkVariable, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.WorkVariable, "AttributeName")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WorkVariable, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.WorkVariable, "FoundColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.WorkVariable, "GridColumns")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WorkVariable, "WizardItemInCollection")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WorkVariable, "WizardMainSDT")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.WorkVariable, "WizardStepCompleted")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Variable, "ActivityListItem")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.WorkVariable, "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WorkVariable, "WizardItemIndex")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WorkVariable, "GridStateFilterValue")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Variable, "GridState")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.WorkVariable, "GridStateKey")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.WorkVariable, "WizardData")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WorkVariable, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WorkVariable, "ServerDateVariable")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Variable, "ActivityList")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WorkVariable, "ServerNowVariable")]
	public partial class WebFormNode :
		BaseDesignerRootNode,
		IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview,
		IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator,
		IForm
	{
		#region Methods

		#region BaseDesignerNodeMethods

		/// <summary>
		/// Supplies the body of the K2BT_ModalWindow.OnClose event declared by the
		/// ModalWindowCloseEvent MethodDef.
		/// </summary>
		[BaseDesignerNodeMethodImplementer( "ModalWindowCloseEvent" )]
		public string GenerateModalOnCloseEvent()
		{
			// A null result means no event body is produced for this form, which happens whenever
			// it has no dynamic combo with an add-item option.
			if (ContainsK2BDynamiccomboControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();
				// Both names match ControlDef entries on this class: the modal window control and
				// the web component it hosts.
				AddEventHandler( sb, "K2BT_ModalWindow", "K2BT_ModalWindowComponent" );
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Supplies the body of the GlobalEvents.K2BT_ModalCancelled event, which is one Do Case
		/// block holding a case per eligible variable.
		/// </summary>
		[BaseDesignerNodeMethodImplementer( "ModalCancelledGlobalEvent" )]
		public string GenerateTransactionCancelledGlobalEvent()
		{
			// The same condition as the other modal generators, so that all three either emit code
			// together or return null together.
			if (ContainsK2BDynamiccomboControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();
				// Each call to GenerateControlEvent below appends its branches between this line
				// and EndCase.
				sb.AppendLine( "Do Case" );
				// Takes every ControlInfo in the node tree that is a visible variable control
				// backed by a plain VariableNode. Hidden controls and non-variable controls get no
				// case.
				foreach (VariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(
					c => c.ControlType == ControlType.Variable && c.Visible && c.Element is VariableNode ).Select(
					c => c.Element as VariableNode ))
				{
					GenerateControlEvent( variable, sb );
				}
				// A second pass handles SDT-typed variables, so their cases follow all
				// plain-variable cases. If neither pass matches anything, the output is just "Do
				// Case" followed by "EndCase".
				foreach (SDTVariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(
					c => c.ControlType == ControlType.Variable && c.Visible && c.Element is SDTVariableNode ).Select(
					c => c.Element as SDTVariableNode ))
				{
					GenerateControlEvent( variable, sb );
				}
				sb.AppendLine( "EndCase" );
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Supplies the body of GlobalEvents.K2BT_ModalConfirmed. It has the same shape as the
		/// cancelled handler, but each variable's case comes from GenerateGlobalEvent.
		/// </summary>
		[BaseDesignerNodeMethodImplementer( "TransactionConfirmedGlobalEvent" )]
		public string GenerateTransactionConfirmedGlobalEvent()
		{
			if (ContainsK2BDynamiccomboControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();
				// Opens the case block that GenerateGlobalEvent fills for each selected variable.
				sb.AppendLine( "Do Case" );
				// Plain visible variable controls are emitted first.
				foreach (VariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(
					c => c.ControlType == ControlType.Variable && c.Visible && c.Element is VariableNode ).Select(
					c => c.Element as VariableNode ))
				{
					GenerateGlobalEvent( variable, sb );
				}
				// SDT variable controls are emitted after the plain ones.
				foreach (SDTVariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(
					c => c.ControlType == ControlType.Variable && c.Visible && c.Element is SDTVariableNode ).Select(
					c => c.Element as SDTVariableNode ))
				{
					GenerateGlobalEvent( variable, sb );
				}
				sb.AppendLine( "EndCase" );
				return sb.ToString();
			}
			return null;
		}

		#endregion

		#region Abstract Definition Methods

		/// <summary>
		/// Keeps the JIT from inlining this method.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public XmlDocument GetAbstractXML( KBModel model )
		{
			XmlDocument doc;

			// Without a layout object there is nothing to execute, so the call fails the same way
			// as an empty result.
			if (ResponsiveLayoutObject == null)
			{
				throw new WebPanelDesignerException( Messages.UNABLE_TO_PARSE );
			}

			// The layout object is asked for the layout of the core root, identified by its fully
			// qualified name. A usable result is an object array whose element 0 is the layout
			// XmlDocument.
			object val = ResponsiveLayoutObject.ExecMethod( GetCoreRoot( this ).FullyQualifiedName );
			// A null result and a missing layout object raise the same UNABLE_TO_PARSE error.
			if (val == null)
			{
				throw new WebPanelDesignerException( Messages.UNABLE_TO_PARSE );
			}
			else if (!(val is Object[]))
			{
				// Any non-array result is treated as a layout format this code does not
				// understand.
				throw new WebPanelDesignerException( Messages.UNRECOGNIZED_LAYOUT_VERSION );
			}
			else
			{
				// Only element 0 of the array is read; any further elements are ignored.
				doc = ((Object[])val)[ 0 ] as XmlDocument;
				// Matches a table element anywhere in the document whose controlName attribute is
				// exactly GlobalGridTable. The same compiled expression is handed on to the
				// replacement step.
				XPathExpression gridExpression = XPathExpression.Compile( "//table[@controlName=\"GlobalGridTable\"]" );
				XmlNode gridRefNode = doc.SelectSingleNode( gridExpression.Expression );
				// The grid table must be present before replacement, because the reference table
				// is built in its place.
				if (gridRefNode == null)
				{
					throw new WebPanelDesignerException( Messages.GLOBAL_GRID_NOT_FOUND );
				}
				// Modifies doc in place, so the returned document and the Form scan below both see
				// the replaced grid.
				ReplaceGlobalGridWithReferenceTable( gridExpression, doc );

				// Reset on each call so that a value left from an earlier layout cannot survive.
				// If no Form has an id, the field stays 0.
				m_maxFormId = 0;
				// The scan runs after the grid replacement and counts whatever Form elements exist
				// then. For example, Forms with ids 3 and 7 plus one with no id give m_maxFormId =
				// 7.
				foreach (XmlNode node in doc.SelectNodes( "//Form" ))
				{
					int nodeId;
					// Forms without an id attribute are skipped. A non-numeric id makes
					// Convert.ToInt32 throw a FormatException, which aborts the whole call.
					if (node.Attributes[ "id" ] != null)
						nodeId = Convert.ToInt32( node.Attributes[ "id" ].Value );
					else
						continue;
					// A running maximum that keeps the largest id seen so far, whatever order the
					// Forms appear in.
					if (m_maxFormId < nodeId)
						m_maxFormId = nodeId;
				}
				// Returns the document after the grid replacement, not the raw layout.
				return doc;
			}
		}

		#endregion

		#endregion
	}
}
