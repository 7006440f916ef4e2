/*
 * Builds the XML web form for a designer node from its responsive layout object, and tracks the
 * numeric ids of Form elements so that extra HTML form sections can be added with fresh ids.
 * GetAbstractXML asks the layout object to create the form, strips GlobalGridTable tables from it,
 * and records the highest integer Form id in m_maxFormId. AddHTMLFormSection then advances that
 * counter and stores each wrapped section as a string in htmlFormSections. GetAbstractXML resets
 * the counter and rebuilds it from the new document only, so ids from AddHTMLFormSection are fresh
 * relative to the latest generated document and to sections added since. CleanupDisposableCells
 * passes cell and section item paths of a given document to a removal helper.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Helper;

using LanviRa.Resources;

using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Clipboard;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Services;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Controls;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Enumerations;

using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Actions.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeGeneration;
using Jalnora.SELDAZO.Common.Description.Columns;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.UI;

using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

using Jalnora.Common;
using Jalnora.SELDAZO.Common.CodeGeneration.GenerateCode;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes from here to the class declaration describe the node to the designer and
	// generator. This one defines a "WebForm" node with Title as its caption property and the
	// internal name hidden. The VariableDef, ControlDef and MethodDef lists that follow are
	// grouped by feature, as their inline comments mark.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]

	#region Variables
	// Browser
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "HttpRequest", false)]

	// Popover
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "PopOverSelectedUrl")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ModalWindowOrigin")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "PopOverControlsItem")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "PopOverControls")]

	// Conditional Confirm
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ConfirmationRequired")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Private, "InCollection")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ConfirmMessage")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Private, "ConfirmationSubId")]

	// LineSeparator
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Private, "LineSeparatorControlsList")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "LineSeparatorControlsListItem")]

	// Contextual Help
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Private, "ControlsList")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ControlsListItem")]

	// Activity Log
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Private, "ActivityList")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Private, "ActivityListItem")]

	// common
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Private, "MultiRowCurrentIndex")]

	// WizardGrid 
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Private, "GridState")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "GridConfiguration")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "GridColumns")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "CurrentColumn")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "FoundColumn")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "GridColumn")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "WizardStepCompleted")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "WizardItemInCollection")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "WizardItemIndex")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "GridColumnSelectedByDefault")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "AttributeName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "WizardData")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "MultipleFilterItem_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "SELDAZOFilterValuesSDT_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "SavedGridView")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "WizardMainSDT")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "GridStateFilterValue")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ColumnTitle")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "GridStateKey")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ModalEventProgramName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ModalEventReturnValues")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ServerDateVariable")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType.Public, "ServerNowVariable")]
	#endregion Variables
	#region Controls

	// LineSeparator
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "LineSeparatorUserControl")]

	// Conditional Confirm
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "K2BT_ConfirmDialog")]

	// PopOver
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "K2BT_ModalWindowComponent")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "K2BT_ModalWindow")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "PopOver_WC")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "PopOver_UC")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "PopOver_Section")]

	// Contextual help
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "ContextHelpUserControl")]

	// Line separator
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Private, "Table_LineSeparator_ContextHelp_Container")]
	#endregion
	#region Events
	// Modal
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Internal, "GlobalEvents.K2BT_ModalCancelled")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Internal, "GlobalEvents.K2BT_ModalConfirmed")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Internal, "PopOver_UC.ClearComponent")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Internal, "PopOver_UC.ActivateComponent")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Internal, "K2BT_ModalWindow.OnClose")]
	//Wizard grid conditional confirmation
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "'U_WizardConfirm'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnOKClicked")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnCancelClicked")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'ConfirmYes'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'ConfirmNo'")]

	//Standard subroutines
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Internal, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Internal, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "'U_StartPage'", false)]

	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Multiple WebForm support

		// Returns the generated form document or throws WebPanelDesignerException with the
		// WebFormInvalid message; it never returns null. Three separate failures lead to that same
		// exception: no layout object, a null result from CreateWebform, and a result that
		// calledMethodSucceed rejects. On success it also rewrites m_maxFormId, which later
		// AddHTMLFormSection calls build on.
		public XmlDocument GetAbstractXML(KBModel model)
		{
			// This initial null is never returned, because every path either assigns and returns
			// the document or throws.
			XmlDocument generatedWebForm = null;

			//We look for a table with controlName=GlobalGridTable. This will only be found in layouts that are genexus created (.NET) and includes a GlobalGrid
			//The problem with this table is that it is created using fake properties and that creates conflicts when the webform is analyzed
			//In the next if we remove that table if it is in the ResponsiveLayoutObject

			var tableNodeExpression = @"//table[@controlName=""GlobalGridTable""]";
			// The expression object is built once, and only its Expression string is handed to
			// SelectNodes below.
			XPathExpression tableNodeSearch = new K2BXPathExpression (tableNodeExpression);


			// Without a layout object there is nothing to build the form from, so control goes
			// straight to the final throw.
			if (ResponsiveLayoutObject != null)
			{
				// CreateWebform is requested by name with the designer site as argument. Its
				// result is not used directly: calledMethodSucceed checks it, and getMethodResult
				// unpacks the document from it.
				object objectLayout = ResponsiveLayoutObject.CallMethod("CreateWebform", base.Site);
				// A null result is treated like a failed call and raises the same exception before
				// any success check is attempted.
				if (objectLayout == null)
					throw new WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Messages.WebFormInvalid(this));
				if (calledMethodSucceed(objectLayout))
				{
					// The cast expects the payload to be an XmlDocument. Any other type raises
					// InvalidCastException here instead of the designer exception.
					generatedWebForm = (XmlDocument)getMethodResult(objectLayout);
					// The counter is reset before the scan so the maximum reflects this document
					// only. Ids from an earlier call, or from sections added since, are no longer
					// counted unless they appear in this document.
					m_maxFormId = 0;

					// Removes GlobalGrid tableNode
					XmlNodeList tableList;
					XmlNodeList HTMLForms;
					// Receives each parsed id during the scan below; its value is only read when
					// TryParse succeeds.
					int formNum;

					// SelectNodes returns a list of matches, which is copied before any node is
					// removed. A matched table with no parent is left in place.
					tableList = generatedWebForm.SelectNodes (tableNodeSearch.Expression);
					// Removing a matched table also removes its whole subtree, including any
					// nested tables that were matched too. Their ParentNode is still set, so the
					// RemoveChild call inside the loop is still made for them.
					foreach(XmlNode node in tableList.Cast<XmlNode>().ToList())
					{
						if (node.ParentNode != null)
						{
							node.ParentNode.RemoveChild (node);
						}
					}

					// This search runs after the table removal, so Form elements that sat inside a
					// removed GlobalGridTable do not count toward the maximum id. The name match
					// is case-sensitive, like the "Form" element that AddHTMLFormSection writes.
					HTMLForms = generatedWebForm.SelectNodes (@"//Form");

					foreach(XmlNode node in HTMLForms)
					{
						// Forms with no id attribute, or with an id that is not an integer, are
						// skipped. Example: ids "1", "3" and "abc" leave m_maxFormId at 3. With no
						// usable ids it stays 0, so the first added section gets id 1. A negative
						// id parses but never exceeds the starting 0.
						if (node.Attributes ["id"] != null 	&& (Int32.TryParse (node.Attributes ["id"].Value, out formNum)))
						{
							// Only a strictly larger value replaces the maximum, so duplicate ids
							// change nothing.
							if (m_maxFormId < formNum) {
								m_maxFormId = formNum;
							}
						}
					}

					// The returned document is the one with the GlobalGridTable nodes already
					// removed, not a copy.
					return generatedWebForm;
				}
				else
				{
					// Reached when calledMethodSucceed rejects the layout result.
					throw new WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Messages.WebFormInvalid(this));
				}
			}
			else
			{
				// Reached when ResponsiveLayoutObject is null.
				throw new WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Messages.WebFormInvalid(this));
			}
		}

		// Wraps innerXml in a Form element of type html with the next id, stores the text in
		// htmlFormSections and returns that id. Ids continue from the maximum found by the last
		// GetAbstractXML call: after a document whose highest id is 3, two calls return 4 and then
		// 5. Called before any GetAbstractXML, it counts up from whatever m_maxFormId holds at
		// that moment. A GetAbstractXML call made later recomputes the counter from its own
		// document only.
		public int AddHTMLFormSection(string innerXml)
		{
			int newId;
			StringBuilder htmlFormXml;

			htmlFormXml = new StringBuilder ();

			// The pre-increment updates the shared counter before its value is used, so the field
			// always equals the last id handed out and newId holds the same value. innerXml
			// follows verbatim with no escaping or parsing here. The stored string is therefore
			// well-formed XML only if the fragment is.
			htmlFormXml.Append (string.Format ("<Form id=\"{0}\" type=\"html\">", (newId=++m_maxFormId)));
			htmlFormXml.Append (innerXml);
			htmlFormXml.Append ("</Form>");

			// The section is kept as a string only; nothing in this method inserts it into a
			// generated XmlDocument.
			htmlFormSections.Add (htmlFormXml.ToString ());

			// The caller gets the id it can use to refer to this section, matching the id
			// attribute written above.
			return newId;
		}


		// Runs RemoveXmlNodesIfEmpty for every cell element and then for every item element
		// directly under a section. The leading "//" makes both searches cover the whole document,
		// not only the children of the root. The order is fixed: cells are processed before
		// section items.
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			var disposableCells = @"//cell";
			// Only item elements whose parent is a section match. Items anywhere else are left out
			// of the second pass.
			var disposableItems = @"//section/item";

			// Both paths are wrapped in K2BXPathExpression in the same way as the table search in
			// GetAbstractXML.
			XPathExpression disposableCellsXPath=new K2BXPathExpression (disposableCells);
			XPathExpression disposableItemsXPath = new K2BXPathExpression (disposableItems);

			// Each call works on the document passed in, so the caller's XmlDocument is changed in
			// place and nothing is returned.
			RemoveXmlNodesIfEmpty (disposableCellsXPath, xmlDocumentWebForm);
			RemoveXmlNodesIfEmpty (disposableItemsXPath, xmlDocumentWebForm);

		}



		#endregion
	}
}
