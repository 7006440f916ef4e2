/*
 * Builds a preview web panel for an entity manager pattern element. GetObjectForElement creates an
 * empty WebPanel, fills its variables and then its web form. The form is generated for the preview
 * pattern instance, with URL tab codes switched off. Each component placeholder for a sub
 * work-with or tabular element is then replaced by the layout table of that element's own
 * generated form, and the title caption is set last. Variables from the main element, the sub
 * work-with elements and the tabular elements are merged and deduplicated by case-insensitive
 * name. Non-standard variables from related transactions and content web components are then
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using LanviRa.Utils;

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
		/// Variables are loaded before the form, so obj already holds the merged variables when its
		/// form parts are generated.
		/// </summary>
		protected override KBObject GetObjectForElement()
		{
			WebPanel objectForElement = new WebPanel(GetPatternInstance().Model);

			UpdateVariables(objectForElement);
			UpdateWebForm(objectForElement);
			return objectForElement;
		}

		private void UpdateWebForm(WebPanel obj)
		{
			// The tab flag is changed on the instance returned by
			// CreateDummyPatternInstanceFoPreview, and the form is generated from that instance
			// rather than from GetPatternInstance().
			PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			UpdateTabsNotIncludedInUrl(patternInstance);

			XmlDocument completeDocument = new XmlDocument();
			// The element is looked up by its own path inside the preview instance, and its
			// generated form part is passed through GetWebFormSource before parsing.
			completeDocument.LoadXml((string)GetWebFormSource((string)new GeneratedObject((PatternInstanceElement)patternInstance.PatternPart.SelectSingleElement(GetPatternInstanceElement().Path)).GetWebFormPartContent(obj)));

			IncludeSubWorkWithForms(obj, completeDocument);
			IncludeTabularForms(obj, completeDocument);
			// The title runs after the insertions, so the lookup searches the assembled document
			// and takes the first matching text block in document order.
			UpdateTitleCaption(completeDocument);

			obj.WebForm.EditableContent = completeDocument.OuterXml;
		}

		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// Only components elements with Tabs distribution and the flag already true are
			// touched; all others keep their values.
			foreach(var tabPaneElem in ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components")
				.Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
				tabPaneElem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
		}

		private void UpdateTitleCaption(XmlDocument doc)
		{
			XmlNode titleTextBlockNode = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			// Without the title text block nothing changes; when it is found, its caption
			// attribute must exist, or the indexer returns null.
			if (titleTextBlockNode != null)
			{
				// For example, a description of "Customers" gives the caption "Customers - ".
				titleTextBlockNode.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
			}
		}

		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			// A general or paralelTransaction element whose placeholder component is absent from
			// the form is skipped.
			foreach (PatternInstanceElement child in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				XmlNode tabularComponentTag = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(child.Attributes.GetPropertyValue<string>("code")) + "']");
				if (tabularComponentTag == null)
					continue;

				string frmToInsert = (string)GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), child, GetTemplatesPath(), "TabularComponentWebForm");
				frmToInsert = (string)GetWebFormSource(frmToInsert);

				XmlDocument tabularComponentDoc = new XmlDocument();
				tabularComponentDoc.LoadXml(frmToInsert);

				// Attributes mode drops the transaction component. Transaction and WebComponent
				// modes drop TableAttributes and put the related form's layout table where the
				// transaction component was. Any other value keeps the generated form as it is.
				string sourceTabularComponent = child.Attributes.GetPropertyValue<string>("contentInDisplayMode");
				if (sourceTabularComponent == "Attributes")
				{
					XmlNode transactionComponent = tabularComponentDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (transactionComponent != null)
						transactionComponent.ParentNode.RemoveChild(transactionComponent);
				}
				else if (sourceTabularComponent == "Transaction" || sourceTabularComponent == "WebComponent")
				{
					XmlNode tableAttributes = tabularComponentDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
					if (tableAttributes != null)
						tableAttributes.ParentNode.RemoveChild(tableAttributes);

					XmlNode tableSize = null;
					XmlNode transactionComponent = tabularComponentDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (transactionComponent != null)
					{
						// The removed component's parent becomes the container for the imported
						// layout table.
						tableSize = transactionComponent.ParentNode;
						tableSize.RemoveChild(transactionComponent);
					}

					XmlDocument targetTableSizeDoc = new XmlDocument();
					if (sourceTabularComponent == "Transaction")
					{
						Transaction transaction = GetTransactionForTabularElement(child);
						targetTableSizeDoc.LoadXml(transaction.WebForm.EditableContent);
					}
					else
					{
						WebPanel contentWebComponent = child.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
						// With no content web component, targetTableSizeDoc stays empty, so its
						// DocumentElement is null and the check below appends nothing.
						if (contentWebComponent != null)
							targetTableSizeDoc.LoadXml(contentWebComponent.WebForm.EditableContent);
					}

					if (tableSize != null && targetTableSizeDoc.DocumentElement != null)
						tableSize.AppendChild(tabularComponentDoc.ImportNode(targetTableSizeDoc.SelectSingleNode("//layout/table"), true));
				}

				var replace = tabularComponentTag.ParentNode;
				// RemoveAll clears the children and attributes of the placeholder's parent before
				// the tabular layout table is imported into the main document.
				replace.RemoveAll();
				replace.AppendChild(doc.ImportNode(tabularComponentDoc.SelectSingleNode("//layout/table"), true));
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction t;
			// ParalelTransaction elements use their relatedTransaction property; all others use
			// the pattern instance's parent, which is null when that parent is not a Transaction.
			if (tabular.Type == "ParalelTransaction")
				t = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			else
				t = GetPatternInstance().Parent as Transaction;
			return t;
		}

		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement child in m_element.SelectElements(".//subWorkWith"))
			{
				// Each matched placeholder's parent is cleared and receives the layout table of
				// the BaseGridObjectWebForm generated for that sub work-with element.
				XmlNode subWorkWithComponentTag = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(child.Attributes.GetPropertyValue<string>("code")) + "']");

				if (subWorkWithComponentTag != null)
				{
					string templatesPath = GetTemplatesPath();
					string frmToInsert = (string)GeneratedObject.GetPartContent((KBObject)obj, (KBObjectPart)obj.WebForm, GetPatternInstance(), child, templatesPath, "BaseGridObjectWebForm");
					frmToInsert = (string)GetWebFormSource(frmToInsert);

					XmlDocument subWorkWithComponentTagDoc = new XmlDocument();
					subWorkWithComponentTagDoc.LoadXml(frmToInsert);

					var parentNode = subWorkWithComponentTag.ParentNode;
					parentNode.RemoveAll();
					parentNode.AppendChild(doc.ImportNode((XmlNode)subWorkWithComponentTagDoc.SelectSingleNode("//layout/table"), true));
				}
			}
		}

		private void UpdateVariables(WebPanel obj)
		{
			// Collects the bare Variable fragments of the child elements, with their Part wrapper
			// tags stripped.
			StringBuilder str = new StringBuilder();

			foreach (PatternInstanceElement patternInstance in m_element.SelectElements(".//subWorkWith"))
			{
				str.Append(((string)new GeneratedObject(patternInstance).GetVariablesPartContent(obj)).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}

			foreach (PatternInstanceElement patternInstance in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				str.Append(((string)GeneratedObject.GetPartContent((KBObject)obj, (KBObjectPart)obj.Variables, GetPatternInstance(), patternInstance, GetTemplatesPath(), "TabularComponentVariables")).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}

			// The opening Part tag becomes <Variables> and the closing tag is replaced by the
			// collected fragments plus </Variables>, giving one root. For example, <Part
			// type="…"><Variable Name="A"/></Part> with fragment <Variable Name="a"/> yields
			// <Variables><Variable Name="A"/><Variable Name="a"/></Variables>.
			string str1 = ((string)new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj)).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", str.ToString() + "</Variables>");

			XmlDocument varsDoc = new XmlDocument();
			varsDoc.LoadXml(str1);

			var duplicatedVariables = new List<XmlNode>();
			var existingVariables = new List<string>();
			// The first occurrence of a name wins; later names equal to it ignoring case are
			// collected. In the example above, "a" is removed. Removal happens after the loop, so
			// the node list is not changed while it is being enumerated.
			foreach (XmlNode variableNode in varsDoc.SelectNodes("//Variable"))
			{
				string currentVarName = variableNode.Attributes["Name"].Value;
				if (existingVariables.Any(adv => adv.Equals(currentVarName, StringComparison.InvariantCultureIgnoreCase)))
					duplicatedVariables.Add(variableNode);
				else
					existingVariables.Add(currentVarName);
			}

			foreach (XmlNode duplicatedVariable in duplicatedVariables)
			{
				duplicatedVariable.ParentNode.RemoveChild(duplicatedVariable);
			}

			// Loads the deduplicated variable list into the web panel's Variables part.
			VariableTransformation.Deserialize<KMString>(varsDoc.OuterXml, obj.Variables);

			foreach (PatternInstanceElement patternInstance in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				// Non-standard variables of the related transaction are cloned into obj only when
				// no existing variable has the same lowercase name. This keeps the
				// case-insensitive uniqueness enforced above.
				foreach (Variable item in GetTransactionForTabularElement(patternInstance).Variables.Variables.Where(v => !v.IsStandard))
				{
					if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != item.Name.ToLowerInvariant()))
						obj.Variables.Variables.Add((Variable)item.Clone(obj.Variables));
				}
				// In WebComponent mode, the content web component's non-standard variables are
				// merged under the same name rule.
				if (patternInstance.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel contentWebComponent = patternInstance.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
					if (contentWebComponent != null)
					{
						foreach (Variable item in contentWebComponent.Variables.Variables.Where(v => !v.IsStandard))
						{
							if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != item.Name.ToLowerInvariant()))
								obj.Variables.Variables.Add((Variable)item.Clone(obj.Variables));
						}
					}
				}
			}
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// The absolute path matches subWorkWith elements anywhere in the document, not only
			// under m_element. Each match is expanded through ExtractActionGroupMetadata and the
			// results are flattened into one sequence.
			return m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
		}
	}
}
