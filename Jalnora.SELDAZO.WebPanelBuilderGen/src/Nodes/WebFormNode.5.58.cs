/*
 * Builds the abstract web form layout for this root web-panel node by editing an XmlDocument in
 * place. Child nodes' HTML fills the ContentTable. The ConditionalConfirm and HiddenItems
 * textblock placeholders are each replaced by generated markup, or removed when nothing is
 * generated. Markup is assembled as strings from EmptyStringPattern row, cell and table fragments
 * and WebLayoutHelper builders, parsed into a separate XmlDocument, inserted into the target, and
 * then swapped in for the placeholder. Each update throws WebPanelDesignerException when its
 * anchor node is missing from the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Framework.Parts;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml.XPath;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.StyleGeneration;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controllers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.HTMLTags;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The names that GetVariable, GetAttribute and GetMethod receive below match the first
	// argument of these declarations, for example ConfirmMessage, ButtonConfirmYes and ConfirmYes.
	// Renaming a declaration therefore means renaming every lookup string that uses it.
	[VariableDef("Window", VariableVisibilityType_Enum.PERMANENT, "Window")]
	[VariableDef("Message", VariableVisibilityType_Enum.PERMANENT, "Message")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.INTERNAL, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.INTERNAL, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PERMANENT, "TrnContext")]
	[VariableDef("GridState", VariableVisibilityType_Enum.INTERNAL, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PERMANENT, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PERMANENT, "TrnContextAtt")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PERMANENT, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PERMANENT, "HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PERMANENT, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.INTERNAL, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PERMANENT, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.INTERNAL, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.INTERNAL, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.INTERNAL, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PERMANENT, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.INTERNAL, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PERMANENT, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PERMANENT, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PERMANENT, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PERMANENT, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PERMANENT, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PERMANENT, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PERMANENT, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.SUBROUTINE, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.REPORT, MethodVisibilityType_Enum.PROTECTED, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PERMANENT, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.SUBROUTINE, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PERMANENT, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PERMANENT, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PERMANENT, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PERMANENT, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PERMANENT, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PERMANENT, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PERMANENT, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PERMANENT, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PERMANENT, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PERMANENT, "FoundColumn", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'ConfirmYes'", true)]

	//Conditional Confirm
	[MethodDef("StartPage", MethodType_Enum.REPORT, MethodVisibilityType_Enum.PROTECTED, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.REPORT, MethodVisibilityType_Enum.PROTECTED, "'U_RefreshPage'", false)]

	[ControlDef("TableConditionalConfirm", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "TableConditionalConfirm", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "Confirm_Hidden_ActionsTable", true)]

	//Hidden Items
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "Table_LineSeparator_ContextHelp_Container", true)]

	//Line Separator
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "LineSeparatorUserControl", true)]

	//Context Help
	[ControlDef("ContextHelpUserControl", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PERMANENT, "ContextHelpUserControl", true)]

	//Generic Confirm
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.REPORT, MethodVisibilityType_Enum.PROTECTED, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title" )]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{

		#region updateChildrenContentAbstractForm

		// Rebuilds the ContentTable body from the children, in ChildrenNode order. Children that
		// do not implement IAbstractWebFormGenerator contribute nothing, so with no such child the
		// table gets empty content.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The XPath is compiled once because it is used twice: to fetch the node and to put
			// the edited node back.
			XPathExpression tableContentXpath = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode tableContent = WebLayoutHelper.GetNode(xmlDocument, tableContentXpath);

			// A template without a ContentTable table cannot host the children, so generation
			// stops here instead of silently dropping them.
			if (tableContent == null)
			{
				throw new WebPanelDesignerException("Null node Content Table cell");
			}
			StringBuilder childrenSb = new StringBuilder();

			foreach (BaseDesignerNode child in ChildrenNode)
			{
				// Each contributing child gets its own row holding a single cell. For example,
				// three generating children yield three stacked rows in child order.
				if (child is IAbstractWebFormGenerator)
				{
					childrenSb.Append(EmptyStringPattern.RowBegin);
					childrenSb.Append(EmptyStringPattern.CellBegin);

					childrenSb.Append((child as IAbstractWebFormGenerator).GetHTMLForm(webFormPart));

					childrenSb.Append(EmptyStringPattern.CellEnd);
					childrenSb.Append(EmptyStringPattern.RowEnd);
				}
			}
			// The concatenated rows become the table's content through ModifyTextContent.
			// ReplaceByXpath then writes the modified node back at the same XPath location.
			WebLayoutHelper.ModifyTextContent(tableContent, childrenSb.ToString());
			WebLayoutHelper.ReplaceByXpath(tableContentXpath, tableContent, xmlDocument);
		}

		#endregion updateChildrenContentAbstractForm

		#region updateConditionalConfirm

		//CONDITIONAL CONFIRM
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{

			// When no conditional confirm is configured, the method returns null. The caller then
			// removes the ConditionalConfirm placeholder.
			if (HasConditionalConfirm())
			{
				// The settings supply the CSS classes and captions for the Yes and No buttons.
				WebPanelDesignerSettings settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder actionConfirmTemplateSB = new StringBuilder();

				// The outer table, the dialog section and the inner section are nested, each
				// opened by a PlaceHolder followed by a row and a cell. The closing groups at the
				// end must unwind them in reverse.
				actionConfirmTemplateSB.Append(WebLayoutHelper.PlaceHolder(GetAttribute("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowBegin);
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellBegin);

				actionConfirmTemplateSB.Append(WebLayoutHelper.PlaceHolder(GetAttribute("Section_CondConf_Dialog"), "Section_CondConf_Dialog"));
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowBegin);
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellBegin);


				actionConfirmTemplateSB.Append(WebLayoutHelper.PlaceHolder(GetAttribute("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowBegin);
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellBegin);


				// The confirmation message variable is emitted hidden, disabled, read-only and
				// without a label, so it sits in the layout without being shown as a field.
				Dictionary<string, object> confirmMessageVariableProperties = new Dictionary<string, object>();
				confirmMessageVariableProperties["visible"] = false;
				confirmMessageVariableProperties["labelPosition"] = "None";
				confirmMessageVariableProperties["enabled"] = false;
				confirmMessageVariableProperties["ReadOnly"] = true;

				actionConfirmTemplateSB.Append(WebLayoutHelper.Variable(GetVariable("ConfirmMessage"), "Attribute_ConditionalConfirm", null, null, confirmMessageVariableProperties));
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowEnd);

				actionConfirmTemplateSB.Append(EmptyStringPattern.RowBegin);
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellBegin);

				// The actions table gets a null second argument, unlike the other placeholders,
				// which are given a name.
				actionConfirmTemplateSB.Append(WebLayoutHelper.PlaceHolder(GetAttribute("Confirm_Hidden_ActionsTable"), null));
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowBegin);
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellBegin);

				//Confirm Yes Button
				actionConfirmTemplateSB.Append(WebLayoutHelper.Button(GetAttribute("ButtonConfirmYes"), settings.CssStandardButtonClass, settings.YesButtonCaption, GetMethod("ConfirmYes")));

				// Closing the Yes cell and opening a new one puts the two buttons side by side in
				// one row of the actions table. Yes uses the standard button class and is bound to
				// ConfirmYes. No uses the cancel class and is bound to ConfirmNo.
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellBegin);

				//Confirm No Button
				actionConfirmTemplateSB.Append(WebLayoutHelper.Button(GetAttribute("ButtonConfirmNo"), settings.CssCancelButtonClass, settings.NoButtonCaption, GetMethod("ConfirmNo")));

				// Four cell, row and table closing groups unwind the nesting innermost first: the
				// actions table, the inner section, the dialog section and the outer
				// conditional-confirm table. Adding or removing a level above requires the same
				// change here, or the string will not parse as XML in
				// UpdateConditionalConfirmAbstractForm.
				actionConfirmTemplateSB.Append(EmptyStringPattern.CellEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.TableEnd);

				actionConfirmTemplateSB.Append(EmptyStringPattern.CellEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.TableEnd);

				actionConfirmTemplateSB.Append(EmptyStringPattern.CellEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.TableEnd);

				actionConfirmTemplateSB.Append(EmptyStringPattern.CellEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.RowEnd);
				actionConfirmTemplateSB.Append(EmptyStringPattern.TableEnd);

				return actionConfirmTemplateSB.ToString();
			}
			// Null, not an empty string, signals "nothing to emit". The caller checks with
			// IsNullOrEmpty, so either value leads to removal.
			return null;
		}

		// Swaps the ConditionalConfirm textblock for the generated confirm markup, or deletes the
		// textblock when the node has no conditional confirm.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The markup is built before the placeholder check, so generation runs even when the
			// exception below is then thrown.
			string hiddenConfirm = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression conditionalConfirmXpath = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			XmlDocument emptyPlaceHolderXmlDocument;
			XmlNode hiddenPlaceHolder;
			// The placeholder must exist in both branches, because both replacing it and removing
			// it address it by the same XPath.
			if (WebLayoutHelper.GetNode(xmlDocument, conditionalConfirmXpath) == null)
			{
				throw new WebPanelDesignerException("Unabled to find ConditionalConfirm placeholder object");
			}
			if (!string.IsNullOrEmpty(hiddenConfirm))
			{
				emptyPlaceHolderXmlDocument = new XmlDocument();
				// Assigning InnerXml requires the generated string to be well-formed XML with a
				// single root, which depends on the balanced open and close fragments in the
				// generator.
				emptyPlaceHolderXmlDocument.InnerXml = hiddenConfirm;
				// The parsed fragment is inserted into the target document first, and the returned
				// node is what replaces the placeholder. The fragment's own document is only a
				// parsing vehicle.
				hiddenPlaceHolder = WebLayoutHelper.InsertLayout(xmlDocument, emptyPlaceHolderXmlDocument, true);
				WebLayoutHelper.ReplaceByXpath(conditionalConfirmXpath, hiddenPlaceHolder, xmlDocument);
			}
			else
			{
				// With no confirm, the placeholder is removed rather than left as an empty
				// textblock in the output.
				WebLayoutHelper.RemoveByXpath(conditionalConfirmXpath, xmlDocument);
			}
		}

		#endregion updateConditionalConfirm

		#region updateHiddenItems

		// Fills the HiddenItems textblock with invisible helper controls, currently the line
		// separator user control, or removes the textblock when there is none.
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			string toAdd = GenerateLineSeparatorHiddenAbstractForm();
			XPathExpression hiddenItemsXpath = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

			// A missing HiddenItems container is an error even when nothing would be added,
			// because removal also needs the node.
			if (WebLayoutHelper.GetNode(xmlDocument, hiddenItemsXpath) == null)
			{
				throw new WebPanelDesignerException("Unabled to find HiddenItems container in the page");
			}

			// A null or empty result from the line separator generator means no hidden items, so
			// the container is dropped.
			if (string.IsNullOrEmpty(toAdd))
			{
				WebLayoutHelper.RemoveByXpath(hiddenItemsXpath, xmlDocument);
			}
			else
			{
				//Append the content to LineSeparatorContainer table
				StringBuilder itemsListSb = new StringBuilder();
				// The generated rows are wrapped in a container placeholder given the
				// LanviRaTable_Invisible name, keeping the helper controls out of the visible
				// layout.
				itemsListSb.Append(WebLayoutHelper.PlaceHolder(GetAttribute("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

				itemsListSb.Append(toAdd);
				// This TableEnd closes the container opened by the PlaceHolder above; the
				// generated rows supply their own row and cell closings.
				itemsListSb.Append(EmptyStringPattern.TableEnd);

				XmlDocument emptyMainDocument = new XmlDocument();
				emptyMainDocument.InnerXml = itemsListSb.ToString();

				// As with the conditional confirm, the parsed fragment is inserted into the target
				// document, and the inserted node then replaces the HiddenItems placeholder.
				XmlNode hiddenPlaceHolder = WebLayoutHelper.InsertLayout(xmlDocument, emptyMainDocument, true);
				WebLayoutHelper.ReplaceByXpath(hiddenItemsXpath, hiddenPlaceHolder, xmlDocument);
			}
		}
		#endregion updateHiddenItems

		#region updateLineSeparator

		// Produces one row and cell holding the line separator user control when
		// ShouldGenerateLineSeparatorUserControl allows it, otherwise null. The row has no table
		// of its own; UpdateHiddenItemsAbstractForm supplies the enclosing table.
		private string GenerateLineSeparatorHiddenAbstractForm()
		{
			if (this.ShouldGenerateLineSeparatorUserControl())
			{
				StringBuilder userControlsSB = new StringBuilder();

				userControlsSB.Append(EmptyStringPattern.RowBegin);
				userControlsSB.Append(EmptyStringPattern.CellBegin);

				Dictionary<string, object> variablesForTableRow = new Dictionary<string, object>();
				// ListControls is filled from the LineSeparatorControlsList variable passed
				// through String.Join with "&" as the separator, and is handed to the user control
				// as a property.
				variablesForTableRow["ListControls"] = String.Join("&", GetVariable("LineSeparatorControlsList"));

				// The user control is built against the part's model under the
				// LineSeparatorUserControl control definition, using the SELDAZOLineSeparator
				// control type.
				userControlsSB
					.Append(WebLayoutHelper.UserControl(Part.Model, GetAttribute("LineSeparatorUserControl"), 
						"SELDAZOLineSeparator",  variablesForTableRow));
				userControlsSB.Append(EmptyStringPattern.CellEnd);
				userControlsSB.Append(EmptyStringPattern.RowEnd);
				return userControlsSB.ToString();
			}
			// Returning null here makes UpdateHiddenItemsAbstractForm remove the HiddenItems
			// container entirely.
			return null;
		}

		#endregion updateLineSeparator
	}
}
