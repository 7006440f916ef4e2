/*
 * Builds the preview object for an entity manager pattern instance as a fresh WebPanel. Variables
 * are filled first: the main element's generated variables are merged with those of every
 * subWorkWith, general and paralelTransaction element, duplicates are dropped ignoring case, and
 * variables from related transactions or web components are cloned in. The web form is then
 * generated and each placeholder component whose control name is built from an element's code is
 * replaced by that element's own generated form. Finally the program description caption is set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Artech.LanviRa.Resources.ImageManagement;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2BCrudServices;
using LanviRa.Utils;
using LanviRa.Utils.Constants.K2BControlNames;
using LanviRa.Utils.K2BFormat.Genexus.Resources;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace GarmeLin.GarroTix.Editor
{
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		public EntityManagerPreviewProvider(PatternInstanceElement e)
			: base(e)
		{
		}

		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		public override string GetWebFormDKT()
		{
			return "EntityManagerWebForm";
		}

		/// <summary>
		/// The variables are filled before the form is built, and both steps write to the same new
		/// panel.
		/// </summary>
		protected override KBObject GetObjectForElement()
		{
			WebPanel obj = new WebPanel(GetPatternInstance().Model);
			UpdateVariables(obj);
			UpdateWebForm(obj);
			return obj;
		}

		private void UpdateWebForm(WebPanel obj)
		{
			// Works on a dummy copy of the pattern instance, so the tab flags cleared here do not
			// touch the real instance.
			PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			UpdateTabsNotIncludedInUrl(patternInstance);

			XmlDocument doc = new XmlDocument();
			// The generated form source is parsed as XML, so LoadXml throws if GetWebFormSource
			// returns text that is not well-formed.
			doc.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));

			// Both steps search the same document for placeholders and replace the placeholder's
			// container with a generated layout table.
			IncludeSubWorkWithForms(obj, doc);
			IncludeTabularForms(obj, doc);

			UpdateTitleCaption(doc);

			obj.WebForm.EditableContent = doc.OuterXml;
		}

		/// <summary>
		/// Turns off tabCodeIncludedInURL on every components element anywhere under the root whose
		/// componentDistribution is Tabs.
		/// </summary>
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			foreach( PatternInstanceElement components in
				patternInstance.PatternPart.RootElement.SelectElements("//components").Where(
					elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs"
					&& elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")
				)
			)
			{
				components.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		private void UpdateTitleCaption(XmlDocument doc)
		{
			// If there is no K2BPgmDesc textblock, the caption is left unchanged; for a
			// description "Customers" the caption becomes "Customers - ".
			XmlNode captionNode = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			if (captionNode != null)
				captionNode.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
		}

		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement element in
				m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				// The placeholder is found by a control name derived from the element's code; an
				// element with no placeholder in the form is skipped.
				XmlNode parentNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(element.Attributes.GetPropertyValue<string>("code")) + "']");

				if (parentNode == null)
					continue;

				XmlDocument workWithDoc = new XmlDocument();
				workWithDoc.LoadXml(GetWebFormSource(GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), element, GetTemplatesPath(), "TabularComponentWebForm")));

				string contentInDisplayMode = element.Attributes.GetPropertyValue<string>("contentInDisplayMode");

				// Attributes keeps the attribute table and drops the transaction component;
				// Transaction and WebComponent drop both and put the chosen form's layout table
				// where the component was; any other value leaves the generated form as it is.
				switch (contentInDisplayMode)
				{
					case "Attributes":
						XmlNode transactionComponent = workWithDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
						if (transactionComponent != null)
							transactionComponent.ParentNode.RemoveChild(transactionComponent);
						break;

					case "Transaction":
					case "WebComponent":
						XmlNode workWithBasePanel = workWithDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
						if (workWithBasePanel != null)
							workWithBasePanel.ParentNode.RemoveChild(workWithBasePanel);

						// Stays null when the form has no TransactionComponent, and then nothing
						// is appended below.
						XmlNode parent = null;
						XmlNode childPanel = workWithDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
						if (childPanel != null)
						{
							parent = childPanel.ParentNode;
							parent.RemoveChild(childPanel);
						}

						XmlDocument componentDocument = new XmlDocument();
						if (contentInDisplayMode == "Transaction")
						{
							Transaction transactionForCurrentElement = GetTransactionForTabularElement(element);
							componentDocument.LoadXml(transactionForCurrentElement.WebForm.EditableContent);
						}
						else
						{
							WebPanel webComponent = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
							if (webComponent != null)
								componentDocument.LoadXml(webComponent.WebForm.EditableContent);
						}

						// DocumentElement is null when no web component is set, because nothing
						// was loaded; in that case only the removals take effect.
						if (parent != null && componentDocument.DocumentElement != null)
							parent.AppendChild(workWithDoc.ImportNode(componentDocument.SelectSingleNode("//layout/table"), true));
						break;
				}

				// RemoveAll clears both the children and the attributes of the placeholder's
				// container, which then holds only the element's top layout table.
				XmlNode container = parentNode.ParentNode;
				container.RemoveAll();
				container.AppendChild(doc.ImportNode(workWithDoc.SelectSingleNode("//layout/table"), true));
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction transaction;

			// A ParalelTransaction uses its relatedTransaction; any other element uses the pattern
			// instance's parent, which is null if that parent is not a Transaction.
			if (tabular.Type == "ParalelTransaction")
			{
				transaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			}
			else
				transaction = GetPatternInstance().Parent as Transaction;

			return transaction;
		}

		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement element in
				m_element.SelectElements(".//subWorkWith"))
			{
				XmlNode parentNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(element.Attributes.GetPropertyValue<string>("code")) + "']");

				if (parentNode == null)
					continue;

				XmlDocument workWithDoc = new XmlDocument();
				workWithDoc.LoadXml(GetWebFormSource(GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), element, GetTemplatesPath(), "BaseGridObjectWebForm")));

				XmlNode parent = parentNode.ParentNode;
				parent.RemoveAll();
				// As with the tabular forms, the placeholder's container is emptied and gets the
				// first layout table of the BaseGridObjectWebForm output.
				parent.AppendChild(doc.ImportNode(workWithDoc.SelectSingleNode("//layout/table"), true));
			}
		}

		private void UpdateVariables(WebPanel obj)
		{
			StringBuilder xmlContent = new StringBuilder();
			foreach (PatternInstanceElement element in
				m_element.SelectElements(".//subWorkWith"))
			{
				// The Part wrapper is removed so that each fragment's Variable nodes can be
				// concatenated into one list.
				xmlContent.Append(new GeneratedObject(element).GetVariablesPartContent(obj).Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}

			IEnumerable<PatternInstanceElement> componentSubWorkWithElements = m_element.SelectElements(".//general | .//paralelTransaction");

			foreach (PatternInstanceElement element in
				componentSubWorkWithElements)
			{
				xmlContent.Append(GeneratedObject.GetPartContent(obj,
					obj.Variables, GetPatternInstance(), element, GetTemplatesPath(), "TabularComponentVariables").
					Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}

			// The main variables part is rewrapped in a Variables element, with the collected
			// fragments inserted before its closing tag; for example, a Part holding variable A
			// plus a fragment holding B gives a Variables element holding A then B.
			string resultXml = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", xmlContent.ToString() + "</Variables>");

			XmlDocument variablesDocument = new XmlDocument();
			variablesDocument.LoadXml(resultXml);

			List<XmlNode> variablesNodes = new List<XmlNode>();
			List<string> variableNames = new List<string>();

			// The first occurrence of a name wins and later ones are removed even if their case
			// differs, so "Mode" then "mode" keeps only "Mode". Removal is deferred to the next
			// loop so the node list isn't changed while it is being read.
			foreach (XmlNode xmlNode in variablesDocument.SelectNodes("//Variable"))
			{
				string varName = xmlNode.Attributes["Name"].Value;
				if (variableNames.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
					variablesNodes.Add(xmlNode);
				else
					variableNames.Add(varName);
			}

			foreach (XmlNode xmlNode in variablesNodes)
			{
				xmlNode.ParentNode.RemoveChild(xmlNode);
			}

			VariableTransformation.Deserialize<KMString>(variablesDocument.OuterXml, obj.Variables);

			Transaction transactionForCurrentElement;

			foreach (PatternInstanceElement element in
				m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				transactionForCurrentElement = GetTransactionForTabularElement(element);

				// Only non-standard variables are copied, and only when no panel variable has the
				// same name ignoring case; each is cloned with the panel's variables part as
				// owner.
				foreach (var variable in transactionForCurrentElement.Variables.Variables.Where(v => !v.IsStandard))
				{
					if (obj.Variables.Variables.All(existingVariable =>
										(existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant())))
					{
						obj.Variables.Variables.Add(variable.Clone(obj.Variables));
					}
				}

				// Only the WebComponent display mode also brings in the variables of its content
				// web component, using the same name check as above.
				if (element.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel contentWebComponent = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");

					if (contentWebComponent != null)
					{
						foreach (var variable in contentWebComponent.Variables.Variables.Where(v => !v.IsStandard))
						{
							if (obj.Variables.Variables.All(existingVariable =>
												(existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant())))
							{
								obj.Variables.Variables.Add(variable.Clone(obj.Variables));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gathers action group metadata from every subWorkWith element that the absolute path
		/// reaches and flattens it into one sequence.
		/// </summary>
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			return m_element
				.SelectElements("//subWorkWith")
				.SelectMany(e => ExtractActionGroupMetadata(e));
		}
	}

}
