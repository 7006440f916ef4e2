/*
 * Builds an in-memory web panel that previews an entity manager pattern element.
 * GetObjectForElement creates the panel, fills its variables and then its web form. Variables come
 * from the element's own template plus each subWorkWith, general and paralelTransaction child;
 * they are merged into one Variables XML, duplicate names are dropped ignoring case, and missing
 * non-standard variables are copied from related transactions and web components. The form is
 * generated from the element's template, then each component placeholder whose controlName matches
 * a child's code is replaced by that child's generated layout table, and the page title caption is
 * set from the element description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{

	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e) { }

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
			WebPanel previewWebPanel;
			previewWebPanel = new WebPanel(GetPatternInstance().Model);

			// Variables are loaded first, so the panel already holds them when its form parts are
			// generated from it below.
			UpdateVariables(previewWebPanel);
			UpdateWebForm(previewWebPanel);

			return previewWebPanel;
		}

		private void UpdateWebForm(WebPanel obj)
		{
			// Clears tabCodeIncludedInURL on the Tabs-distributed components of the preview
			// pattern instance before the form template is expanded.
			PatternInstance patternInstance = (PatternInstance)(GarroTixPreviewProvider.CreateDummyPatternInstanceFoPreview(GetPatternInstance()));
			UpdateTabsNotIncludedInUrl(patternInstance);

			XmlDocument doc = new XmlDocument();
			string source = GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj));

			doc.LoadXml(source);

			// Sub work-with forms are spliced in before tabular forms; both steps replace the
			// whole parent of the matching placeholder in the same document.
			IncludeSubWorkWithForms(obj, doc);
			IncludeTabularForms(obj, doc);

			UpdateTitleCaption(doc);

			obj.WebForm.EditableContent = doc.OuterXml;
		}

		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// Only components whose componentDistribution is exactly "Tabs" and whose
			// tabCodeIncludedInURL is true are changed; components already set to false are left
			// alone.
			foreach (PatternInstanceElement tabularComponent in ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components").Where(elem => ((PropertiesObject)elem.Attributes).GetPropertyValue<string>("componentDistribution") == "Tabs" && ((PropertiesObject)elem.Attributes).GetPropertyValue<bool>("tabCodeIncludedInURL")))
			{
				((PropertiesObject)tabularComponent.Attributes).SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		private void UpdateTitleCaption(XmlDocument doc)
		{
			// When the template has no K2BPgmDesc text block, the caption is left as generated.
			XmlNode title = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");

			if (title != null)
			{
				// A description of "Customer" gives the caption "Customer - ".
				title.Attributes["caption"].Value = (((PropertiesObject)m_element.Attributes).GetPropertyValue<string>("description") + " - ");
			}
		}

		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			// Children whose code has no matching component placeholder in the form are skipped,
			// so they add nothing to the preview.
			foreach (PatternInstanceElement component in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				XmlNode tabularComponent = doc.SelectSingleNode($"//component[@controlName='{((PropertiesObject)component.Attributes).GetPropertyValue<string>("code").ComponentWebComponent()}']");
				if (tabularComponent == null)
					continue;

				string content;
				content = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), component, this.GetTemplatesPath(), "TabularComponentWebForm");
				content = GetWebFormSource(content);

				XmlDocument tabularFile = new XmlDocument();

				tabularFile.LoadXml(content);

				string contentInDisplayMode = ((PropertiesObject)component.Attributes).GetPropertyValue<string>("contentInDisplayMode");

				// The display mode picks what survives in the tabular template: "Attributes" keeps
				// TableAttributes and drops the TransactionComponent placeholder, while
				// "Transaction" and "WebComponent" drop TableAttributes and put another form's
				// layout table where the placeholder was. Any other value leaves the template
				// unchanged.
				switch (contentInDisplayMode)
				{
					case "Attributes":
						XmlNode attributesComponentPlaceHolder = tabularFile.SelectSingleNode($"//component[@controlName='TransactionComponent']");

						if (attributesComponentPlaceHolder != null)
						{
							attributesComponentPlaceHolder.ParentNode.RemoveChild(attributesComponentPlaceHolder);
						}

						break;
					case "Transaction":
					case "WebComponent":
						XmlNode tableAttributes = tabularFile.SelectSingleNode($"//table[@controlName='TableAttributes']");
						if (tableAttributes != null)
						{
							tableAttributes.ParentNode.RemoveChild(tableAttributes);
						}

						XmlNode attributesComponent = null;
						XmlNode transactionComponentPlaceHolder = tabularFile.SelectSingleNode($"//component[@controlName='TransactionComponent']");
						if (transactionComponentPlaceHolder != null)
						{
							// The placeholder's parent is kept as the insertion point; with no
							// placeholder it stays null and no form is inserted.
							attributesComponent = transactionComponentPlaceHolder.ParentNode;
							attributesComponent.RemoveChild(transactionComponentPlaceHolder);
						}

						XmlDocument attributesFile = new XmlDocument();
						// The Transaction mode uses the transaction found for this element; the
						// WebComponent mode uses the configured web component, and adds nothing
						// while none is set. The chosen form must have a layout table, or the
						// import fails.
						if (contentInDisplayMode == "Transaction")
						{
							Transaction transaction = GetTransactionForTabularElement(component);
							attributesFile.LoadXml(transaction.WebForm.EditableContent);
						}
						else
						{
							WebPanel wp = ((PropertiesObject)component.Attributes).GetPropertyValue<WebPanel>("contentWebComponent");
							if (wp != null)
								attributesFile.LoadXml(wp.WebForm.EditableContent);
						}

						// DocumentElement is null when nothing was loaded, as in WebComponent mode
						// with no web component set.
						if (attributesComponent != null && attributesFile.DocumentElement != null)
						{
							attributesComponent.AppendChild(tabularFile.ImportNode(attributesFile.SelectSingleNode($"//layout/table"), true));
						}

						break;
				}

				// The placeholder's container loses all its children and attributes and gets the
				// tabular layout table instead; ImportNode copies the table into doc because a
				// node cannot be appended to another document.
				XmlNode tabularContainer = tabularComponent.ParentNode;
				tabularContainer.RemoveAll();
				tabularContainer.AppendChild(doc.ImportNode(tabularFile.SelectSingleNode($"//layout/table"), true));
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction result;
			// A ParalelTransaction child reads its relatedTransaction property; any other type
			// uses the transaction the pattern instance is attached to, giving null when that
			// parent is not a Transaction.
			bool isParalelTransaction = tabular.Type == "ParalelTransaction";

			if (isParalelTransaction)
				result = ((PropertiesObject)tabular.Attributes).GetPropertyValue<Transaction>("relatedTransaction");
			else
				result = GetPatternInstance().Parent as Transaction;

			return result;
		}

		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			// Same splicing as IncludeTabularForms, but with the BaseGridObjectWebForm template
			// and no display-mode handling.
			foreach (PatternInstanceElement subWorkWithComponent in m_element.SelectElements(".//subWorkWith"))
			{

				XmlNode tabularComponent = doc.SelectSingleNode($"//component[@controlName='{((PropertiesObject)subWorkWithComponent.Attributes).GetPropertyValue<string>("code").ComponentWebComponent()}']");
				if (tabularComponent == null)
					continue;

				string content;
				content = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), subWorkWithComponent, this.GetTemplatesPath(), "BaseGridObjectWebForm");
				content = GetWebFormSource(content);

				XmlDocument tabularFile = new XmlDocument();

				tabularFile.LoadXml(content);

				XmlNode tabularContainer = tabularComponent.ParentNode;
				tabularContainer.RemoveAll();
				tabularContainer.AppendChild(doc.ImportNode(tabularFile.SelectSingleNode($"//layout/table"), true));
			}
		}

		private void UpdateVariables(WebPanel obj)
		{
			// Collects the children's variable XML with the Part wrapper stripped, so the
			// fragments can be placed inside the element's own root.
			StringBuilder fullVariablesXml = new StringBuilder();

			string componentXmlVariablesXml;
			foreach (PatternInstanceElement subWorkWith in m_element.SelectElements(".//subWorkWith"))
			{
				componentXmlVariablesXml = new GeneratedObject(subWorkWith).GetVariablesPartContent(obj);
				fullVariablesXml.Append(componentXmlVariablesXml.Replace($"<Part type=\"{PartType.Variables.ToString()}\">", "").Replace("</Part>", ""));
			}

			foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				componentXmlVariablesXml = GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), tabular, this.GetTemplatesPath(), "TabularComponentVariables");
				fullVariablesXml.Append(componentXmlVariablesXml.Replace($"<Part type=\"{PartType.Variables.ToString()}\">", "").Replace("</Part>", ""));
			}

			// Rewraps the element's own Variables part: the opening Part tag becomes <Variables>
			// and the closing tag becomes the children's fragments plus </Variables>, giving one
			// document with a single root.
			string variablesXml = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace($"<Part type=\"{PartType.Variables.ToString()}\">", "<Variables>").Replace("</Part>", fullVariablesXml.ToString() + "</Variables>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(variablesXml);

			List<XmlNode> repeatedVariables = new List<XmlNode>();
			List<string> deserializedVariableNames = new List<string>();

			// The first occurrence of a name wins, compared ignoring case, in document order: the
			// element's own variables, then sub work-with ones, then tabular ones. "CustomerId"
			// followed by "customerid" keeps only the first.
			foreach (XmlNode variable in doc.SelectNodes("//Variable"))
			{
				string varName = variable.Attributes["Name"].Value;
				if (deserializedVariableNames.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
					repeatedVariables.Add(variable);
				else
					deserializedVariableNames.Add(varName);
			}

			// Duplicates are removed after the scan so the node list being enumerated is not
			// changed mid-loop.
			foreach (XmlNode variable in repeatedVariables)
			{
				variable.ParentNode.RemoveChild(variable);
			}

			Jalnora.Genexus.Common.VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

			// After deserialization, non-standard variables of each tabular child's transaction,
			// and in WebComponent mode of its web component, are cloned into the panel when no
			// variable of the same name, ignoring case, exists yet. Variables already present keep
			// their existing definition.
			foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				Transaction tabularTransaction = GetTransactionForTabularElement(tabular);
				if (tabularTransaction != null)
				foreach (Variable existingVariable in tabularTransaction.Variables.Variables.Where(variable => !variable.IsStandard))
				{
					if (obj.Variables.Variables.All(variable => variable.Name.ToLowerInvariant() != existingVariable.Name.ToLowerInvariant()))
						obj.Variables.Variables.Add(existingVariable.Clone(obj.Variables));
				}
				if (((PropertiesObject)tabular.Attributes).GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel wp = ((PropertiesObject)tabular.Attributes).GetPropertyValue<WebPanel>("contentWebComponent");
					if (wp != null)
					{
						foreach (Variable existingVariable in wp.Variables.Variables.Where(variable => !variable.IsStandard))
						{
							if (obj.Variables.Variables.All(variable => variable.Name.ToLowerInvariant() != existingVariable.Name.ToLowerInvariant()))
								obj.Variables.Variables.Add(existingVariable.Clone(obj.Variables));
						}
					}
				}
			}
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Action groups are gathered from subWorkWith elements selected by an absolute path
			// and flattened into one sequence.
			return from e in m_element.SelectElements(@"//subWorkWith")
			       from ag in GarroTixPreviewProvider.ExtractActionGroupMetadata(e)
			       select ag;
		}
	}
}
