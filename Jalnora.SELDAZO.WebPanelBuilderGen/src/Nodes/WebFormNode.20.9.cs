/*
 * Declares, through its class attributes, the named controls, events and variables that the web
 * form node supplies, and generates three pieces of output from the form's design. These are the
 * body of the transaction-confirmed global event, built from dynamic grid-special-state controls;
 * the abstract XML document of the responsive layout; and numbered HTML form sections.
 * GetAbstractXML and AddHTMLFormSection share m_maxFormId. GetAbstractXML resets it to the highest
 * Form id in the layout document, and AddHTMLFormSection then hands out ids above that value and
 * stores each section's text in htmlFormSections. GetAbstractXML has to run before sections are
 * added, or their ids can clash with Form ids already in the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Events;
using Jalnora.Udm.Framework;
using System.Collections;
using System.Xml;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Entities;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Localization;
using Jalnora.Common.Helpers.Structure;
using System.Xml.XPath;
using Jalnora.Udm.Framework.Commands;
using Jalnora.Architecture.Common.Interop;
using Jalnora.Genexus.Knowledge;
using Jalnora.Genexus.Common.Objects.Entities;
using Jalnora.Genexus.Common.Objects.Commands;
using Jalnora.Genexus.I18N;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.Physical;
using Jalnora.Common.Iterators;
using Jalnora.Architecture.Common.Description;
using System.Windows.Forms;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Verifier;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.CssGen;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers.VariablesRelatedHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebPanel;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop.GxDefault;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebPanel.FormLayout;
using Jalnora.SELDAZO.ObjectDesigner.Interop.ChangeCodeImpact;
using Jalnora.SELDAZO.Common.Object;
using Jalnora.SELDAZO.WebPanelBuilderGen.Localization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.SELDAZOFilters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebPanel.Grid;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef attribute gives a key, then a kind or visibility
	// and the name that element carries in generated code. Several variable names contain an
	// {InternalName} placeholder rather than a fixed suffix. NodeDefinition takes the node's
	// caption from its Title property.
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		#region IMethodsGenerator Members
		// The attribute uses the same key as the TransactionConfirmedGlobalEvent MethodDef
		// declared on the class.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("TransactionConfirmedGlobalEvent")]
		public string GenerateTransactionConfirmedGlobalEvent()
		{
			// The builder is created only on the path that produces code, so the method returns
			// null rather than an empty string when nothing applies.
			StringBuilder parameters;
			// A body is generated only when the form holds a dynamic combo control that allows
			// adding items. Without one, the method skips straight to returning null.
			if (ContainsSELDAZODynamiccomboControlWithAddItem())
			{
				// The whole event body is a single Do Case block, and both loops below append
				// their cases to this one builder in order.
				parameters = new StringBuilder();
				parameters.Append("Do Case");
				// Selects ControlInfo elements anywhere in the form whose type is
				// GridSpecialState, that are marked dynamic, and whose bound control is a
				// VariableNode. The query is lazy, so the selection runs as the enumerator is
				// advanced.
				using (IEnumerator<VariableNode> gridSpecialStateAttributesEnum = (from c in this.SelectElements<ControlInfoNode>("//ControlInfo")
																				   where c.ControlType == ControlType_Enum.GridSpecialState && c.DynamicControl && c.Control is VariableNode
																				   select c.Control as VariableNode).GetEnumerator())
				{
					// Each matching variable adds its own part of the case block through
					// GenerateGridSpecialState. The parts appear in the order SelectElements
					// returns the ControlInfo elements.
					while (gridSpecialStateAttributesEnum.MoveNext())
					{
						GenerateGridSpecialState(gridSpecialStateAttributesEnum.Current, parameters);
					}
				}
				// Uses the same filter as the loop above, except that the bound control must be an
				// SDTVariableNode. These entries are appended after all the plain variable cases.
				using (IEnumerator<SDTVariableNode> mediaItemSDTEnum = (from c in this.SelectElements<ControlInfoNode>("//ControlInfo")
																		where c.ControlType == ControlType_Enum.GridSpecialState && c.DynamicControl && c.Control is SDTVariableNode
																		select c.Control as SDTVariableNode).GetEnumerator())
				{
					while (mediaItemSDTEnum.MoveNext())
					{
						// RegisterMediaItemSDT writes into the same builder, so its output lands
						// inside the Do Case block.
						RegisterMediaItemSDT(mediaItemSDTEnum.Current, parameters);
					}
				}
				// When neither query matches anything, the returned text holds only the opening
				// and closing keywords, with nothing between them.
				parameters.Append("EndCase");
				return parameters.ToString();
			}
			return null;
		}
		#endregion


		#region IWebFormGenerator Members

		// Builds the layout document from ResponsiveLayoutObject. It throws
		// WebPanelDesignerException with one shared localized message in four cases: the layout
		// object is missing, the layout result is null, the result reports failure, or the
		// document has no table named GlobalGridTable. On success it expands any collapsed
		// fieldset around the grid and records the highest Form id for later sections.
		public System.Xml.XmlDocument GetAbstractXML(KBModel model)
		{
			XmlDocument doc;
			XPathExpression gridExpression;
			if (this.ResponsiveLayoutObject == null)
			{
				throw new WebPanelDesignerException(TextLocalizer.Translate(AssemblyInfo.AT, "Web forms and web panels cannot be generated due to an error in the XML.", Constants.DIRECTORY_LOCALIZATION));
			}
			else
			{
				// The layout is produced for the current Environment, and the call returns a
				// result object with a Success flag and a Document rather than the document
				// itself.
				var layoutResult = (this.ResponsiveLayoutObject as ResponsiveLayoutObject).GetXMLLayoutDocument(this.Environment);
				if (layoutResult == null)
				{
					throw new WebPanelDesignerException(TextLocalizer.Translate(AssemblyInfo.AT, "Web forms and web panels cannot be generated due to an error in the XML.", Constants.DIRECTORY_LOCALIZATION));
				}
				// A result can exist yet still report failure. Its Document is then not used,
				// because the same exception is raised.
				if (!layoutResult.Success)
				{
					throw new WebPanelDesignerException(TextLocalizer.Translate(AssemblyInfo.AT, "Web forms and web panels cannot be generated due to an error in the XML.", Constants.DIRECTORY_LOCALIZATION));
				}
				doc = layoutResult.Document;
			}
			// If the grid is in the collapsed fieldset section will expand automatically when loading the page
			gridExpression = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
			// A layout without the global grid table is treated as invalid, so
			// ExpandCollapsedFieldset always receives a document that contains the grid.
			if (doc.SelectSingleNode(gridExpression.Expression) == null)
			{
				throw new WebPanelDesignerException(TextLocalizer.Translate(AssemblyInfo.AT, "Web forms and web panels cannot be generated due to an error in the XML.", Constants.DIRECTORY_LOCALIZATION));
			}
			this.ExpandCollapsedFieldset(gridExpression, doc);
			// The counter is reset before the scan so that a value from an earlier call does not
			// carry over. For Form ids 1, 4 and 2 it ends at 4; with no Form elements, or none
			// carrying an id, it stays 0.
			m_maxFormId = 0;
			foreach (XmlNode xmlNode in doc.SelectNodes("//Form"))
			{
				// Form elements without an id attribute are skipped and do not affect the maximum.
				if (xmlNode.Attributes["id"] != null)
				{
					// int.Parse throws FormatException on an id that is not an integer, and that
					// exception leaves the method before the document is returned.
					int currentFormId = int.Parse(xmlNode.Attributes["id"].Value);
					if (m_maxFormId < currentFormId)
					{
						m_maxFormId = currentFormId;
					}
				}
			}
			return doc;

		}

		#endregion

		// Wraps innerXml in a Form element of type html with the next free id, keeps the text in
		// htmlFormSections, and returns that id. For example, after GetAbstractXML sets the
		// counter to 4, the first call emits id 5 and returns 5, and a second call returns 6.
		// innerXml is inserted as is, without escaping, so it must already be well-formed XML for
		// the section to parse.
		public int AddHTMLFormSection(string innerXml)
		{
			int formSectionId;

			StringBuilder sb = new StringBuilder();
			// The id written here is computed from the counter before the counter is advanced on
			// the next line. This keeps the attribute equal to the id that is returned.
			sb.Append(System.String.Format("<Form id=\"{0}\" type=\"{1}\">", (m_maxFormId + 1), "html"));
			m_maxFormId = (m_maxFormId + 1);
			sb.Append(innerXml);
			sb.Append("</Form>");

			// The section is kept only as text in the list and is not inserted into the document
			// that GetAbstractXML returned.
			htmlFormSections.Add(sb.ToString());
			// Callers can use the returned id to refer to this section, and it matches the id
			// attribute in the stored text.
			formSectionId = m_maxFormId;
			return formSectionId;


		}
	}
}
