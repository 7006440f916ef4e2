/*
 * Builds a web panel's form markup by loading the form of the layout object as an XML template and
 * then filling or dropping its DIV sections, each found by id. The steps run in this order: title,
 * error viewer, conditional confirm, grid, generated content and hidden items. Each step edits the
 * same template document through RemoveElement and InsertElement, and the edited document is then
 * serialized. The grid section is not kept in the form: its markup is saved to GridLayout instead.
 * A missing layout object, a multi-form template or a missing required section raises
 * WebPanelDesignerException.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Xml;
	using System.Text;
	using System.Collections.Generic;
	using System.Linq;
	using Artech.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

	public partial class WebFormNode
	{
		/// <summary>
		/// Returns the OuterXml of the edited template. As a side effect it sets GridLayout, so
		/// that value is only current after this call.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			XmlDocument m_xmlDoc = null;
			XmlDocument titleXmlDoc = null;
			XmlDocument errorViewerXmlDoc = null;
			XmlNode gridTitleNode = null;
			XmlDocument confirmXmlDoc = null;
			XmlDocument contentXmlDoc = null;
			XmlDocument hiddenElementsXmlDoc = null;
			StringBuilder variableCollector = null;
			StringBuilder replacementContent = null;
			KBObjectReference layoutObject = this.LayoutObject;
			if(layoutObject == null)
				throw new WebPanelDesignerException("Object layout is null");
			WebPanel wpObject = layoutObject.GetObject(webFormPart.Model) as WebPanel;
			// A null reference and an object that is not a WebPanel both end in the same
			// exception.
			if(wpObject == null)
				throw new WebPanelDesignerException("Object layout is null");

			m_xmlDoc = new XmlDocument();
			m_xmlDoc.LoadXml(wpObject.WebForm.EditableContent);
			// Only single-form templates are handled, so a template whose root is GxMultiForm is
			// rejected before any section is touched.
			if(m_xmlDoc.DocumentElement.Name.Equals("GxMultiForm"))
				throw new WebPanelDesignerException(ErrorType.LayoutError.GetDescription());

			#region Load Title
			// A null or empty title removes the "K2BSection_TitleContainerDelete" DIV. Otherwise a
			// TextBlock is appended after the existing content of "K2BSection_TitleContainer".
			if(string.IsNullOrEmpty(this.Title))
			{
				RemoveElement("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", m_xmlDoc);
			}
			else
			{
				titleXmlDoc = new XmlDocument();
				titleXmlDoc.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
				InsertElement("//DIV[@id=\"K2BSection_TitleContainer\"]", titleXmlDoc, m_xmlDoc, true);
			}
			#endregion

			if(NeedErrorView)
			{
				errorViewerXmlDoc = new XmlDocument();
				errorViewerXmlDoc.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				InsertElement("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerXmlDoc, m_xmlDoc, true);
			}
			else
			{
				RemoveElement("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", m_xmlDoc);
			}

			#region Load Confirm
			// The confirm markup is built as one string. Three BeginSection calls are closed by
			// three EndSection calls before the cell and table close, so LoadXml receives one
			// well-formed element.
			if(HasConditionalConfirm())
			{
				WebPanelDesignerSettings graphicOptions = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				variableCollector = new StringBuilder();
				variableCollector.Append(WebForm.BeginTable(GetControlNameFromId("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				variableCollector.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				Dictionary<string, object> @params = new Dictionary<string, object>();
				@params.Add("visible", false);
				variableCollector.Append(WebForm.Variable(GetVariableNameFromId("ConfirmationSubId"), string.Empty, null, @params));
				// A fresh dictionary is used here, so "visible" false applies only to
				// ConfirmationSubId and "ReadOnly" true applies only to ConfirmMessage.
				@params = new Dictionary<string, object>();
				@params.Add("ReadOnly", true);
				variableCollector.Append(WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				variableCollector.Append(WebForm.BeginSection(GetControlNameFromId("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
				variableCollector.Append(WebForm.Variable(GetVariableNameFromId("ConfirmMessage"), "Attribute_ConditionalConfirm", null, @params));
				variableCollector.Append(WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				variableCollector.Append(WebForm.Image("I_ButtonConfirmYes", graphicOptions.ConfirmYesImage, graphicOptions.ConfirmYesTooltip, GetEventNameFromId("ConfirmYes")));
				variableCollector.Append(WebForm.Image("I_ButtonConfirmNo", graphicOptions.ConfirmNoImage, graphicOptions.ConfirmNoTooltip, GetEventNameFromId("ConfirmNo")));
				variableCollector.Append(WebForm.EndSection());
				variableCollector.Append(WebForm.EndSection());
				variableCollector.Append(WebForm.EndSection());
				variableCollector.Append("</TD></TR>");
				variableCollector.Append(WebForm.EndTable());

				confirmXmlDoc = new XmlDocument();
				confirmXmlDoc.LoadXml(variableCollector.ToString());
				// Passing false replaces the placeholder content of the confirm DIV instead of
				// adding to it.
				InsertElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", confirmXmlDoc, m_xmlDoc, false);
			}
			else
			{
				RemoveElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", m_xmlDoc);
			}
			#endregion

			#region Load Grid
			// Without the grid section the layout is treated as broken. Its whole DIV, tag
			// included, is stored and then cut from the template.
			gridTitleNode = m_xmlDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
			if (gridTitleNode == null) throw new WebPanelDesignerException(ErrorType.LayoutError.GetDescription());
			this.GridLayout = gridTitleNode.OuterXml;
			RemoveElement("//DIV[@id=\"K2BSection_AllGridContainer\"]", m_xmlDoc);
			#endregion

			#region Content
			// Children are visited in order, and only those implementing IWebFormGenerator add
			// markup. The outer section gives the concatenated pieces a single root for LoadXml,
			// so a node with no generating children still inserts an empty section.
			replacementContent = new StringBuilder();
			replacementContent.Append(WebForm.BeginSection());
			foreach(BaseDesignerNode child in this.Children)
			{
				if(child is IWebFormGenerator)
					replacementContent.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
			}
			replacementContent.Append(WebForm.EndSection());
			contentXmlDoc = new XmlDocument();
			contentXmlDoc.LoadXml(replacementContent.ToString());
			InsertElement("//DIV[@id=\"K2BSection_DataGen\"]", contentXmlDoc, m_xmlDoc, false);
			#endregion

			#region Get the hidden elements
			replacementContent = new StringBuilder();
			hiddenElementsXmlDoc = new XmlDocument();
			replacementContent.Append(WebForm.BeginSection());
			// The help control is added once if any Variable or SDTVariable node has a non-empty
			// ContextualHelpValue. For example, 0 variables plus 2 SDT variables gives a sum of 2,
			// so the control is added. With no matches, an empty section still replaces the hidden
			// container content.
			IEnumerable<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> helpSdtVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			if(helpVariables.Count() + helpSdtVariables.Count() > 0)
				replacementContent.Append(WebForm.UserControl("I_ContextualHelpUserContol", GetVariableNameFromId("ContextualHelpControlsList")));
			replacementContent.Append(WebForm.EndSection());
			hiddenElementsXmlDoc.LoadXml(replacementContent.ToString());
			InsertElement("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenElementsXmlDoc, m_xmlDoc, false);
			#endregion

			return m_xmlDoc.OuterXml;
		}
	
		// GetWebForm drops the template sections it does not fill. A section the
		// template lacks is left as it is.
		private static void RemoveElement(string xpath, XmlDocument xmlDocument)
		{
			XmlNode node = xmlDocument.SelectSingleNode(xpath);
			if (node != null && node.ParentNode != null)
			{
				node.ParentNode.RemoveChild(node);
			}
		}

		// GetWebForm fills the template sections with generated markup. The root of the generated
		// document goes into the section found by the xpath, after its current content when append
		// is true, in place of it otherwise. A template without the section is a layout error.
		private static void InsertElement(string xpath, XmlDocument content, XmlDocument xmlDocument, bool append)
		{
			XmlNode node = xmlDocument.SelectSingleNode(xpath);
			if (node == null)
			{
				throw new WebPanelDesignerException(ErrorType.LayoutError.GetDescription());
			}
			if (!append)
			{
				// XmlElement.RemoveAll clears the section's attributes as well as its children, so
				// after this call the DIV no longer carries the id it was found by.
				node.RemoveAll();
			}
			// ImportNode with deep copy is needed because a node owned by the content document
			// cannot be appended to another XmlDocument.
			node.AppendChild(xmlDocument.ImportNode(content.DocumentElement, true));
		}
}
}
