/*
 * Builds a preview web panel for an entity manager pattern element. GetObjectForElement creates a
 * WebPanel on the instance's model, fills its variables and then its web form. Variables come from
 * the element's generated variables part plus those of each subWorkWith, general and
 * paralelTransaction child, with duplicate names removed ignoring case. Non-standard variables
 * from related transactions and web components are then cloned in. The web form is generated from
 * the element, and each placeholder component for a sub work-with or tabular child is replaced
 * with a generated table, after which the title caption is set.
 */
namespace GarmeLin.GarroTix.Editor
{
	using System.Xml;
	using System.Collections.Generic;
	using LanviRa.Utils;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using GarmeLin.GarroTix;
	using Jalnora.SELDAZO.Common;
	using LanviRa.Utils.Preview;
	using Artech.Genexus.Common.Parts;
	using System.Linq;
	using System.Text;
	using Artech.Packages.Patterns.Objects;
	using Artech.Common.Helpers.Structures;
	using Artech.Common.Properties;
	using Artech.Architecture.Common.Objects;
	using System;
	using Jalnora.SELDAZO.Common.Preview;

	public class EntityManagerPreviewProvider: GarroTixPreviewProvider
	{
		public EntityManagerPreviewProvider(PatternInstanceElement e):base(e){}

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
			UpdateVariables(obj);
			UpdateWebForm(obj);
			return obj;
		}
		 
		private void UpdateWebForm(WebPanel obj)
		{
			PatternInstance pidb = CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			UpdateTabsNotIncludedInUrl(pidb);
			XmlDocument doc = new XmlDocument();
			// The element's own web form part is generated, passed through GetWebFormSource and
			// parsed; the later steps edit this DOM in place, and its OuterXml becomes the panel's
			// editable content.
			doc.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));
			IncludeSubWorkWithForms(obj, doc);
			IncludeTabularForms(obj, doc);
			UpdateTitleCaption(doc);
			obj.WebForm.EditableContent = doc.OuterXml;
		}

		/// <summary>
		/// Searches the whole root element of the given instance's pattern part and sets
		/// tabCodeIncludedInURL to false on each components element distributed as Tabs whose flag
		/// is currently true.
		/// </summary>
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			foreach (PatternInstanceElement elem in patternInstance.PatternPart.RootElement.SelectElements("//components").Where(elem => (elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs") && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
			{
				elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		private void UpdateTitleCaption(XmlDocument doc)
		{
			// The caption becomes the element description plus " - ", so a description of
			// "Customer" gives "Customer - "; with no such text block the document is left
			// unchanged.
			XmlNode node = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			if (node != null)
				node.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
		}

		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			// Each general or paralelTransaction descendant is matched to its placeholder
			// component by the control name built from its code; children without a placeholder in
			// the form are skipped.
			foreach (PatternInstanceElement elem in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				string code = ControlNames.ComponentWebComponent(elem.Attributes.GetPropertyValue<string>("code"));
				XmlNode componentNode = doc.SelectSingleNode("//component[@controlName='" + code + "']");
				if (componentNode == null)
					continue;

				string xml = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), elem, GetTemplatesPath(), "TabularComponentWebForm");
				xml = GetWebFormSource(xml);
				XmlDocument doc2 = new XmlDocument();
				doc2.LoadXml(xml);

				string contentInDisplayMode = elem.Attributes.GetPropertyValue<string>("contentInDisplayMode");
				// In Attributes mode the TransactionComponent is dropped, so only the generated
				// attribute table remains.
				if (contentInDisplayMode == "Attributes")
				{
					XmlNode xmlNode = doc2.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (xmlNode != null)
						xmlNode.ParentNode.RemoveChild(xmlNode);
				}
				else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
				{
					// In Transaction and WebComponent modes the attribute table is dropped, and
					// the TransactionComponent is swapped for the first layout table of the
					// transaction's or web component's own form. Any other mode leaves the
					// generated form as it is.
					XmlNode tableAttributes = doc2.SelectSingleNode("//table[@controlName='TableAttributes']");
					if (tableAttributes != null)
						tableAttributes.ParentNode.RemoveChild(tableAttributes);

					XmlNode parentNode = null;
					XmlNode transactionComponent = doc2.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (transactionComponent != null)
					{
						parentNode = transactionComponent.ParentNode;
						parentNode.RemoveChild(transactionComponent);
					}

					XmlDocument doc3 = new XmlDocument();
					if (contentInDisplayMode == "Transaction")
					{
						Transaction transaction = GetTransactionForTabularElement(elem);
						doc3.LoadXml(transaction.WebForm.EditableContent);
					}
					else
					{
						WebPanel webPanel = elem.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
						doc3.LoadXml(webPanel.WebForm.EditableContent);
					}

					// If the template had no TransactionComponent there is no parent to insert
					// into, so the loaded external form is not used.
					if (parentNode != null)
						parentNode.AppendChild(doc2.ImportNode(doc3.SelectSingleNode("//layout/table"), true));
				}

				// RemoveAll clears both the children and the attributes of the placeholder's
				// parent. ImportNode is required because the table belongs to doc2, not doc.
				XmlNode componentParent = componentNode.ParentNode;
				componentParent.RemoveAll();
				componentParent.AppendChild(doc.ImportNode(doc2.SelectSingleNode("//layout/table"), true));
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction transaction = null;
			// A ParalelTransaction uses its relatedTransaction property; any other type uses the
			// pattern instance's parent, giving null when that parent is not a Transaction.
			if (tabular.Type == "ParalelTransaction")
				transaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			else
				transaction = GetPatternInstance().Parent as Transaction;

			return transaction;
		}

		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement item in m_element.SelectElements(".//subWorkWith"))
			{
				// Same placeholder replacement as the tabular case, but every sub work-with uses
				// the BaseGridObjectWebForm template and has no display-mode handling.
				XmlNode selectSingleNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(item.Attributes.GetPropertyValue<string>("code")) + "']");
				if (selectSingleNode == null)
					continue;

				string xml = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), item, GetTemplatesPath(), "BaseGridObjectWebForm");
				xml = GetWebFormSource(xml);
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(xml);

				XmlNode parentNode = selectSingleNode.ParentNode;
				parentNode.RemoveAll();
				parentNode.AppendChild(doc.ImportNode(xmlDocument.SelectSingleNode("//layout/table"), true));
			}
		}

		private void UpdateVariables(WebPanel obj)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (PatternInstanceElement item2 in m_element.SelectElements(".//subWorkWith"))
			{
				// The Part wrapper is stripped so only the inner Variable elements are collected
				// for splicing.
				stringBuilder.Append(new GeneratedObject(item2).GetVariablesPartContent(obj).Replace("<Part type=\"" + PartType.Variables + "\">", "").Replace("</Part>", ""));
			}

			foreach (PatternInstanceElement item3 in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				stringBuilder.Append(GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), item3, GetTemplatesPath(), "TabularComponentVariables").Replace("<Part type=\"" + PartType.Variables + "\">", "").Replace("</Part>", ""));
			}

			// The main part's opening tag becomes <Variables> and its closing tag becomes the
			// collected children plus </Variables>, yielding one document that holds every
			// variable.
			string xml = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace("<Part type=\"" + PartType.Variables + "\">", "<Variables>").Replace("</Part>", stringBuilder.ToString() + "</Variables>");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			List<XmlNode> list = new List<XmlNode>();
			List<string> varNames = new List<string>();
			// The first occurrence of a name is kept and later ones are compared ignoring case, so
			// "Mode" followed by "mode" drops the second. Removal happens after the loop so the
			// node list is not changed while it is being read.
			foreach (XmlNode item in doc.SelectNodes("//Variable"))
			{
				string varName = item.Attributes["Name"].Value;
				if (!varNames.Any((string adv) => string.Equals(adv, varName, StringComparison.InvariantCultureIgnoreCase)))
					varNames.Add(varName);
				else
					list.Add(item);
			}

			foreach (XmlNode variable in list)
			{
				variable.ParentNode.RemoveChild(variable);
			}

			VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

			foreach (PatternInstanceElement item4 in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				// Non-standard variables of each tabular child's transaction are cloned into the
				// panel only when no existing name matches ignoring case. ToList takes a snapshot
				// before the panel's collection grows.
				foreach (Variable variable2 in (from v in GetTransactionForTabularElement(item4).Variables.Variables
					where !v.IsStandard
					select v).ToList())
				{
					Variable newVariable = variable2;

					if(obj.Variables.Variables.All((Variable existingVariable)=> existingVariable.Name.ToLowerInvariant() != newVariable.Name.ToLowerInvariant())){
						obj.Variables.Variables.Add(newVariable.Clone(obj.Variables));
					}
				}

				// Only WebComponent mode also pulls variables from the content web component; a
				// missing web component is skipped.
				if (item4.Attributes.GetPropertyValue<string>("contentInDisplayMode") != "WebComponent")
				{
					continue;
				}

				WebPanel webPanel = item4.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
				if (!(webPanel != null))
					continue;
				foreach (Variable variable3 in (from v in webPanel.Variables.Variables
					where !v.IsStandard
					select v).ToList())
				{
					Variable newVariable = variable3;
					if(obj.Variables.Variables.All((Variable existingVariable)=> existingVariable.Name.ToLowerInvariant() != newVariable.Name.ToLowerInvariant())){
						obj.Variables.Variables.Add(newVariable.Clone(obj.Variables));
					}
				}
			}
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// The value argument is not used. Action group metadata is gathered from every
			// subWorkWith found by an absolute path over the whole document and flattened into a
			// single sequence.
			return from e in m_element.SelectElements("//subWorkWith") from elem in GarroTixPreviewProvider.ExtractActionGroupMetadata(e)
				select elem;
		}
	}
}
