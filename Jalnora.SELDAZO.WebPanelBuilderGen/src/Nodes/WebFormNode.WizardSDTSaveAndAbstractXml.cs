/*
 * Builds generated-code text for a wizard step and prepares the layout web panel's abstract XML.
 * The three Append helpers write lines into a caller's StringBuilder. Those lines copy grid SDT
 * variables, plain variables and attribute-group SDT variables into the WizardMainSDT variable,
 * each path coming from a matched ReferencedSDT. GetAbstractXML loads and checks the layout
 * document and records its highest Form id in m_maxFormId. AddHTMLFormSection then increments that
 * id, so GetAbstractXML has to run first or the new section ids can collide with the document's
 * forms. Method-implementer attributes bind GenerateUserWizardConfirm and the pop-over methods to
 * named generated methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;

#pragma warning disable CS1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{

		private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT sdtReferences = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			// No line is written when the grid's SDT has no match in the reference collection.
			if (sdtReferences != null)
			{
				// ItemPath is appended with no separator of its own. For example, with ItemPath
				// ".Customer" and variables WizardData and GridSDT, the line reads
				// &WizardData.Customer= &GridSDT.
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + sdtReferences.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));
			}
		}

		private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<String> plainFields)
		{
			// Each name yielded is used both as the SDT member and as the source variable, so a
			// match Name writes &Main.Name  = &Name.
			foreach (String sdtPlainMatch in WizardMainSDTMatchVariables(true, plainFields))
			{
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + sdtPlainMatch + "  = &" + sdtPlainMatch + "  ");
			}
		}

		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizard = new Dictionary<AttributesNode, ReferencedSDT>();
			foreach (AttributesNode attributesNode in SelectElements(".//Attributes"))
			{
				// Only attribute groups bound to a whole SDT qualify; a group with a
				// BasedOnSDTLevel set is skipped.
				if (attributesNode.BasedOnSDT != null && string.IsNullOrEmpty(attributesNode.BasedOnSDTLevel))
				{
					SDT relatedSDT = attributesNode.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
					// The first reference whose Equals accepts the resolved SDT is used; a node
					// without a match is left out of the map.
					ReferencedSDT sdtReference = referencedSDTs.Find(referencedSDT => referencedSDT.Equals(relatedSDT));
					if (sdtReference != null)
					{
						attributesSDTWizard.Add(attributesNode, sdtReference);
					}
				}
			}
			return attributesSDTWizard;
		}

		private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizard = GetAttributesSDTWizardRelated(plainSDTReferences);
			// Dictionary enumeration order is not guaranteed, so the emitted lines' order should
			// not be relied upon.
			foreach (AttributesNode attributesNode in attributesSDTWizard.Keys)
			{
				{
					sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attributesSDTWizard[attributesNode].ItemPath() + "= &" + attributesNode.GetVariableNameFromId("SDTVariable"));
				}
			}
		}

		[BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
		public string GenerateUserWizardConfirm()
		{
			// Outside a wizard the method returns null instead of the guidance text.
			if (IsInsideWizard())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
				sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
		public string GeneratePopOverActivateComponent()
		{
			// The explicit cast reaches the IPopOverGenerator implementation on this node and
			// throws InvalidCastException if the node does not implement it.
			return ((IPopOverGenerator)this).GeneratePopOverActivateComponent();
		}

		[BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
		public string GeneratePopOverClearComponent()
		{
			return ((IPopOverGenerator)this).GeneratePopOverClearComponent();
		}
		
		// The populated layout is the abstract web form of the responsive layout web panel, read
		// as LayoutExtractionWizard reads it: null when the layout object or its form is missing,
		// the form's text when the form is not an abstract (XML) form, else the parsed document.
		private object GetPopulatedLayoutXml(KBModel model)
		{
			WebPanel layout = ResponsiveLayoutObject.GetKBObject(model) as WebPanel;
			if (layout == null || layout.WebForm == null || string.IsNullOrEmpty(layout.WebForm.EditableContent))
				return null;
			if (!WebLayoutHelper.WebPanelFormRootIsAbstract(layout))
				return layout.WebForm.EditableContent;
			XmlDocument populated = new XmlDocument();
			populated.LoadXml(layout.WebForm.EditableContent);
			return populated;
		}

		// Returns the document read from the layout web panel; the node removal below changes only
		// this copy.
		public XmlDocument GetAbstractXML(KBModel model)
		{
			XmlDocument doc = null;

			if (ResponsiveLayoutObject == null)
				throw new WebPanelDesignerException(Resources.PatternInstanceNotPopulated);

			// The populated layout can be missing, or not be an abstract form; each case raises
			// its own designer exception.
			Object xmlPopulated = GetPopulatedLayoutXml(model);
			if(xmlPopulated == null)
				throw new WebPanelDesignerException(Resources.PatternInstanceNotPopulated);
			if (!(xmlPopulated is XmlDocument))
				throw new WebPanelDesignerException(Resources.XmlPopulationNotRight);
			
			doc = (XmlDocument)xmlPopulated;

			// The compiled expression's string is reused for the existence check, and the same
			// expression is handed to RemoveXmlNodesIfEmpty.
			XPathExpression xtableEx = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
			// A document lacking the GlobalGridTable table is rejected before any node is removed.
			if (doc.SelectSingleNode(xtableEx.Expression) == null)
				throw new WebPanelDesignerException(Resources.XMLIncorrect);

			RemoveXmlNodesIfEmpty(xtableEx, doc);

			// Reset before scanning so ids from an earlier document don't carry over. Forms
			// without an id are skipped, and a non-numeric id makes int.Parse throw
			// FormatException. For example, ids 2, 7 and 4 leave 7.
			m_maxFormId = 0;
			foreach (XmlNode xsingleForm in doc.SelectNodes("//Form"))
			{
				if (xsingleForm.Attributes["id"] == null)
					continue;
				int currentFormId = int.Parse(xsingleForm.Attributes["id"].Value);
				if (m_maxFormId < currentFormId)
					m_maxFormId = currentFormId;
			}
			
			return doc;
		}

		private int m_maxFormId = 0;
		public int AddHTMLFormSection(string innerXml)
		{
			// Pre-increment: after GetAbstractXML found a maximum of 7, the first section gets id
			// 8 and the next gets 9.
			Int32 UUIDHTMLFormSection = ++m_maxFormId;
			StringBuilder openFormSection = new StringBuilder();
			openFormSection.AppendFormat("<Form id=\"{0}\" type=\"html\">",UUIDHTMLFormSection);
			openFormSection.Append(innerXml);
			openFormSection.Append("</Form>");
			// The section is kept as markup text in htmlFormSections, and the returned id lets the
			// caller reference it.
			htmlFormSections.Add(openFormSection.ToString());
			return UUIDHTMLFormSection;
		}

		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			// A //cell expression applies the removal check to every cell element in the document,
			// at any depth.
			RemoveXmlNodesIfEmpty(
				XPathExpression.Compile("//cell"), 
				xmlDocumentWebForm);
		}
	}
}
