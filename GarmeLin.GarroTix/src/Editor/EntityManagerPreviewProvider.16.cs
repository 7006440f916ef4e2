/*
 * Builds a preview WebPanel for an entity-manager pattern element. A new panel is created in the
 * pattern instance's model, its variables are filled first, and then its web form is generated
 * from templates. In that form, each subWorkWith, general and paralelTransaction child replaces
 * the component placeholder whose control name comes from the child's code. Variables are merged
 * in a fixed order: the root element's generated part, then each child's template fragment, with
 * later case-insensitive duplicates dropped. After that, non-standard variables from related
 * transactions and web components are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e)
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

		protected override KBObject GetObjectForElement()
		{
			WebPanel obj = new WebPanel(GetPatternInstance().Model);
			// Variables are filled before the form, so the template calls that receive obj for the
			// web form see the panel with its merged variables already in place.
			UpdateVariables(obj);
			UpdateWebForm(obj);
			return obj;
		}

		private void UpdateWebForm(WebPanel obj)
		{
			PatternInstance patternInstance = (PatternInstance)GarroTixPreviewProvider.CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			UpdateTabsNotIncludedInUrl(patternInstance);
			XmlDocument doc = new XmlDocument();
			// The root element's whole form is generated first. The sub-work-with and tabular
			// layouts then overwrite their placeholders, and the title caption is set last on the
			// finished document.
			doc.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));
			IncludeSubWorkWithForms(obj, doc);
			IncludeTabularForms(obj, doc);
			UpdateTitleCaption(doc);
			obj.WebForm.EditableContent = doc.OuterXml;
		}

		/// <summary>
		/// Sets tabCodeIncludedInURL to false on every components element of the given instance
		/// whose componentDistribution is Tabs and whose flag was true.
		/// </summary>
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			foreach (PatternInstanceElement tabsElement in patternInstance.PatternPart.RootElement.SelectElements("//components").Where(elem => (elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs") && (elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL"))))
			{
				tabsElement.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		private void UpdateTitleCaption(XmlDocument doc)
		{
			XmlNode titleNode = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			// A form without a K2BPgmDesc textblock keeps its template title. Otherwise the
			// caption becomes the description plus a dash, e.g. "Customer" gives "Customer - ".
			if (titleNode != null)
			{
				titleNode.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<String>("description") + " - ";
			}
		}

		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement child in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				// Children whose placeholder component is missing from the root form are skipped,
				// so they get no tabular layout at all.
				XmlNode childNode = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(child.Attributes.GetPropertyValue<String>("code")) + "']");
				if (childNode == null)
				{
					continue;
				}
				String webPanelTextTabularElement = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), child, GetTemplatesPath(), "TabularComponentWebForm");
				webPanelTextTabularElement = GetWebFormSource(webPanelTextTabularElement);
				XmlDocument myDocAux = new XmlDocument();
				myDocAux.LoadXml(webPanelTextTabularElement);
				string elementType = child.Attributes.GetPropertyValue<string>("contentInDisplayMode");
				// "Attributes" mode keeps the template's attributes table and drops the
				// TransactionComponent. Any mode other than the three named ones uses the template
				// unchanged.
				if (elementType == "Attributes")
				{
					XmlNode transactionNode = myDocAux.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (transactionNode != null)
					{
						transactionNode.ParentNode.RemoveChild(transactionNode);
					}
				}
				else if (elementType == "Transaction" || elementType == "WebComponent")
				{
					// Transaction and WebComponent modes drop the attributes table and swap the
					// TransactionComponent for the first layout table of the content object's
					// form. That table is appended to the component's former parent, so it lands
					// after any remaining siblings.
					XmlNode attributesTable = myDocAux.SelectSingleNode("//table[@controlName='TableAttributes']");
					if (attributesTable != null)
					{
						attributesTable.ParentNode.RemoveChild(attributesTable);
					}
					XmlNode componentParent = null;
					XmlNode transactionNode = myDocAux.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (transactionNode != null)
					{
						componentParent = transactionNode.ParentNode;
						componentParent.RemoveChild(transactionNode);
					}
					XmlDocument contentDoc = new XmlDocument();
					if (elementType == "Transaction")
					{
						Transaction transaction = GetTransactionForTabularElement(child);
						contentDoc.LoadXml(transaction.WebForm.EditableContent);
					}
					else
					{
						WebPanel webPanelComponentObj = child.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
						contentDoc.LoadXml(webPanelComponentObj.WebForm.EditableContent);
					}
					// Without a TransactionComponent in the template there is no parent to receive
					// the content, and the loaded content form is not inserted.
					if (componentParent != null)
					{
						componentParent.AppendChild(myDocAux.ImportNode(contentDoc.SelectSingleNode("//layout/table"), true));
					}
				}
				XmlNode childParent = childNode.ParentNode;
				// RemoveAll on an element clears its attributes as well as all children, so the
				// placeholder and its siblings are replaced by the single imported table.
				childParent.RemoveAll();
				childParent.AppendChild(doc.ImportNode(myDocAux.SelectSingleNode("//layout/table"), true));
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			// Any type other than ParalelTransaction, such as a general element, uses the
			// instance's parent object. The as-cast yields null when that parent is not a
			// Transaction.
			if (tabular.Type != "ParalelTransaction")
			{
				return GetPatternInstance().Parent as Transaction;
			}
			return tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
		}

		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement child in m_element.SelectElements(".//subWorkWith"))
			{
				XmlNode node = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(child.Attributes.GetPropertyValue<String>("code")) + "']");
				if (node == null)
				{
					continue;
				}
				String webPanelTextBaseObjectGridAux = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), child, GetTemplatesPath(), "BaseGridObjectWebForm");
				webPanelTextBaseObjectGridAux = GetWebFormSource(webPanelTextBaseObjectGridAux);
				XmlDocument myDocAux = new XmlDocument();
				myDocAux.LoadXml(webPanelTextBaseObjectGridAux);
				XmlNode parentNode = node.ParentNode;
				parentNode.RemoveAll();
				// Only the first layout table of the BaseGridObjectWebForm template is imported,
				// and it replaces everything under the placeholder's parent.
				parentNode.AppendChild(doc.ImportNode(myDocAux.SelectSingleNode("//layout/table"), true));
			}
		}

		private void UpdateVariables(WebPanel obj)
		{
			StringBuilder variablesText = new StringBuilder();
			foreach (PatternInstanceElement subWorkWithElement in m_element.SelectElements(".//subWorkWith"))
			{
				// The Part wrapper is stripped so that each fragment is bare Variable XML and can
				// be concatenated inside one root element.
				variablesText.Append(new GeneratedObject(subWorkWithElement).GetVariablesPartContent(obj).Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}
			foreach (PatternInstanceElement tabularElement in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				string varsFromTabular = GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), tabularElement, GetTemplatesPath(), "TabularComponentVariables");
				variablesText.Append(varsFromTabular.Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}
			// The opening Part tag becomes Variables, and the closing tag is replaced by the
			// collected child fragments plus a closing Variables tag. This yields one well-formed
			// document with the root variables first.
			string webPanelFormVariables = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", variablesText.ToString() + "</Variables>");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webPanelFormVariables);
			List<XmlNode> rootAttributeNodes = new List<XmlNode>();
			List<string> rootVariablesToIgnore = new List<string>();
			// The first occurrence of a name wins and later ones are collected. Since root
			// variables come first, a root "Name" survives and a child's "name" is removed.
			// Removal waits until after the loop so the node list is not changed while it is being
			// enumerated.
			foreach (XmlNode node in doc.SelectNodes("//Variable"))
			{
				string varName = node.Attributes["Name"].Value;
				if (rootVariablesToIgnore.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
				{
					rootAttributeNodes.Add(node);
				}
				else
				{
					rootVariablesToIgnore.Add(varName);
				}
			}
			foreach (XmlNode node in rootAttributeNodes)
			{
				node.ParentNode.RemoveChild(node);
			}
			// Only the de-duplicated XML is loaded into the panel's Variables part.
			VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

			foreach (PatternInstanceElement subWorkWithElement in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				// Non-standard variables of the related transaction are cloned into the panel
				// unless one with the same name, ignoring case, already exists. For example, a
				// transaction's &CustomerId is skipped if &customerid was already deserialized.
				foreach (Variable var in GetTransactionForTabularElement(subWorkWithElement).Variables.Variables.Where(v => !v.IsStandard))
				{
					Variable newVar = var;
					if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != newVar.Name.ToLowerInvariant()))
					{
						obj.Variables.Variables.Add(newVar.Clone(obj.Variables));
					}
				}
				// WebComponent mode also merges the web component's non-standard variables under
				// the same name rule. A missing web component is skipped.
				if (subWorkWithElement.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel webPanelComponentObj = subWorkWithElement.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
					if (webPanelComponentObj != null)
					{
						foreach (Variable var in webPanelComponentObj.Variables.Variables.Where(v => !v.IsStandard))
						{
							Variable newVar = var;
							if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != newVar.Name.ToLowerInvariant()))
							{
								obj.Variables.Variables.Add(newVar.Clone(obj.Variables));
							}
						}
					}
				}
			}
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Action-group metadata from every subWorkWith element matched by the absolute path is
			// flattened into one sequence.
			return m_element.SelectElements("//subWorkWith").SelectMany(e => GarroTixPreviewProvider.ExtractActionGroupMetadata(e));
		}
	}
}
