/*
 * Builds a throwaway web panel that previews an entity manager pattern instance in the editor.
 * GetObjectForElement creates the panel, fills its variables first and then its web form. The form
 * comes from the main element's template. Each placeholder component for a sub work with or a
 * tabular element is then replaced by the layout table of that element's own generated partial
 * form. Tabular partial forms are first trimmed to show either attribute fields or an imported
 * transaction or web panel layout. Variables from all nested elements are merged and deduplicated
 * by name, ignoring case, then extended with the non-standard variables of related transactions
 * and web components.
 */
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;

using System;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		public EntityManagerPreviewProvider(Packages.Patterns.Objects.PatternInstanceElement e): base(e) { }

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
			var obj = new Genexus.Common.Objects.WebPanel(this.GetPatternInstance().Model);
			UpdateVariables(obj);
			UpdateWebForm(obj);
			return obj;
		}
		
		private void UpdateWebForm(Genexus.Common.Objects.WebPanel obj)
		{
			Packages.Patterns.Objects.PatternInstance patternInstance = (Packages.Patterns.Objects.PatternInstance)this.GetPatternInstance();
			XmlDocument xmldoc = new XmlDocument();
			// patternInstance is reassigned to the instance returned here, so the tab setting
			// change on the next line acts on that returned instance, not on the one read above.
			patternInstance = (Packages.Patterns.Objects.PatternInstance)GarroTixPreviewProvider.CreateDummyPatternInstanceFoPreview(patternInstance);
			UpdateTabsNotIncludedInUrl(patternInstance);
			var content = new GeneratedObject(this.GetPatternInstanceElement()).GetWebFormPartContent(obj);
			content = this.GetWebFormSource(content);
			xmldoc.LoadXml(content);
			this.IncludeSubWorkWithForms(obj, xmldoc);
			this.IncludeTabularForms(obj, xmldoc);
			this.UpdateTitleCaption(xmldoc);
			obj.WebForm.EditableContent = xmldoc.OuterXml;
		}

		private void UpdateTabsNotIncludedInUrl(Packages.Patterns.Objects.PatternInstance patternInstance)
		{
			// Matches every components element below the root whose distribution is Tabs and whose
			// tabCodeIncludedInURL is true, and turns that flag off.
			foreach (var elem in patternInstance.PatternPart.RootElement.SelectElements(@"//components")
				.Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
			{
				elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}

		}

		private void UpdateTitleCaption(XmlDocument doc)
		{

			// Increase the readability of the Web Form by showing the actual description instead of the one used as a prefix.
			XmlNode textblock = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			// With no such textblock the form is left as is; for a description of "Customer" the
			// caption becomes "Customer - ".
			if (textblock != null)
				textblock.Attributes["caption"].Value = ((string)m_element.Attributes.GetPropertyValue<string>("description") + " - ");

		}

		/// <summary>
		/// Handles general and paralelTransaction elements. Each element's placeholder is found by
		/// a control name built from its code, and elements without a placeholder in the form are
		/// skipped.
		/// </summary>
		private void IncludeTabularForms(Genexus.Common.Objects.WebPanel obj, XmlDocument doc)
		{
			XmlNode nodeToReplace;
			String templateDistribution;
			XmlDocument xmldocPartial;
			string partialWebForm;
			XmlNode attributesTable = null, fieldsParent = null, componentParent = null, transComponent = null;
			XmlDocument xmldocObject;
			Genexus.Common.Objects.Transaction transaction;
			Genexus.Common.Objects.WebPanel wPanel;
			foreach (Packages.Patterns.Objects.PatternInstanceElement tabular in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				nodeToReplace = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(tabular.Attributes.GetPropertyValue<string>("code")) + "']");
				if (nodeToReplace != null)
				{
					partialWebForm = GeneratedObject.GetPartContent(obj, obj.WebForm, (Packages.Patterns.Objects.PatternInstance)GetPatternInstance(), tabular, this.GetTemplatesPath(), @"TabularComponentWebForm");
					partialWebForm = GetWebFormSource(partialWebForm);
					xmldocPartial = new XmlDocument();
					xmldocPartial.LoadXml(partialWebForm);
					templateDistribution = tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode");
					// "Attributes" keeps the attributes table and drops the transaction component.
					// "Transaction" and "WebComponent" drop both and then import another object's
					// layout where the component was. Any other value leaves the partial form as
					// generated.
					if (templateDistribution == "Attributes")
					{
						transComponent = xmldocPartial.SelectSingleNode("//component[@controlName='TransactionComponent']");
						if (transComponent != null)
						{
							transComponent.ParentNode.RemoveChild(transComponent);
						}
					}
					else if (templateDistribution == "Transaction" || templateDistribution == "WebComponent")
					{
						attributesTable = xmldocPartial.SelectSingleNode(@"//table[@controlName='TableAttributes']");
						if (attributesTable != null)
						{
							attributesTable.ParentNode.RemoveChild(attributesTable);
						}
						// The variable is declared outside the loop, so it is reset here;
						// otherwise a parent found for an earlier element could receive this
						// element's imported table.
						fieldsParent = null;
						transComponent = xmldocPartial.SelectSingleNode("//component[@controlName='TransactionComponent']");
						if (transComponent != null)
						{
							fieldsParent = transComponent.ParentNode;
							fieldsParent.RemoveChild(transComponent);
						}
						xmldocObject = new XmlDocument();
						if (templateDistribution == "Transaction")
						{
							transaction = GetTransactionForTabularElement(tabular);
							xmldocObject.LoadXml(transaction.WebForm.EditableContent);
						}
						else
						{
							// When no web panel is set, xmldocObject stays empty, its
							// DocumentElement is null and nothing is appended below.
							wPanel = tabular.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("contentWebComponent");
							if (wPanel != null)
								xmldocObject.LoadXml(wPanel.WebForm.EditableContent);
						}
						// The imported table is appended only when a transaction component was
						// found, because its former parent is where the content goes, and only
						// when there is content to import.
						if (fieldsParent != null && xmldocObject.DocumentElement != null)
						{
							// ImportNode with deep set to true copies the table with all its
							// descendants into xmldocPartial, since a node from another document
							// cannot be appended directly.
							fieldsParent.AppendChild(xmldocPartial.ImportNode(xmldocObject.SelectSingleNode("//layout/table"), true));
						}
					}
					// XmlElement.RemoveAll clears the placeholder's parent of every child and
					// attribute, so the imported table becomes its only content.
					componentParent = nodeToReplace.ParentNode;
					componentParent.RemoveAll();
					componentParent.AppendChild(doc.ImportNode(xmldocPartial.SelectSingleNode("//layout/table"), true));
				}
			}
		}
		/// <summary>
		/// Elements whose Type is not "ParalelTransaction" use the transaction owning the pattern
		/// instance, and the cast yields null when that parent is not a transaction. Parallel ones
		/// use their relatedTransaction property.
		/// </summary>
		private Genexus.Common.Objects.Transaction GetTransactionForTabularElement(Packages.Patterns.Objects.PatternInstanceElement tabular)
		{
			Genexus.Common.Objects.Transaction transaction;
			if (tabular.Type != "ParalelTransaction")
			{
				transaction = this.GetPatternInstance().Parent as Genexus.Common.Objects.Transaction;
			}
			else
			{
				transaction = tabular.Attributes.GetPropertyValue<Genexus.Common.Objects.Transaction>("relatedTransaction");
			}
			return transaction;
		}

		/// <summary>
		/// Same placeholder replacement as for tabular elements, using the BaseGridObjectWebForm
		/// template with no trimming of the partial form.
		/// </summary>
		private void IncludeSubWorkWithForms(Genexus.Common.Objects.WebPanel obj, XmlDocument doc)
		{
			XmlNode nodeToReplace;
			XmlDocument xmldocPartial;
			foreach (Packages.Patterns.Objects.PatternInstanceElement tabular in m_element.SelectElements(".//subWorkWith"))
			{
				nodeToReplace = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(tabular.Attributes.GetPropertyValue<string>("code")) + "']");
				if (nodeToReplace != null)
				{
					string partialWebForm = GeneratedObject.GetPartContent(obj, obj.WebForm, (Packages.Patterns.Objects.PatternInstance)GetPatternInstance(), tabular, this.GetTemplatesPath(), @"BaseGridObjectWebForm");
					partialWebForm = GetWebFormSource(partialWebForm);
					xmldocPartial = new XmlDocument();
					xmldocPartial.LoadXml(partialWebForm);
					XmlNode componentParent = nodeToReplace.ParentNode;
					componentParent.RemoveAll();
					componentParent.AppendChild(doc.ImportNode(xmldocPartial.SelectSingleNode("//layout/table"), true));
				}
			}
		}

		private void UpdateVariables(Genexus.Common.Objects.WebPanel obj)
		{
			var varsSb = new StringBuilder();
			string varsPart;
			XmlDocument xmldocVars;

			// Removing each part's opening tag and every closing tag leaves bare Variable
			// fragments that can be concatenated into one buffer.
			foreach (Packages.Patterns.Objects.PatternInstanceElement subWorkWith in m_element.SelectElements(".//subWorkWith"))
			{
				varsSb.Append(new GeneratedObject(subWorkWith).GetVariablesPartContent(obj).Replace(
						$"<Part type=\"{Genexus.Common.PartType.Variables}\">",
						"").Replace("</Part>", ""));
			}

			foreach (Packages.Patterns.Objects.PatternInstanceElement elem in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				varsPart = GeneratedObject.GetPartContent(obj, obj.Variables, (Packages.Patterns.Objects.PatternInstance)GetPatternInstance(), elem, this.GetTemplatesPath(), @"TabularComponentVariables");
				varsSb.Append(varsPart.Replace(
					$"<Part type=\"{Genexus.Common.PartType.Variables}\">",
					"").Replace("</Part>", ""));
			}

			// The main element's opening Part tag becomes <Variables>, and its closing tag is
			// replaced by the collected fragments plus </Variables>. For example, <Part
			// …><Variable Name="A"/></Part> with fragment <Variable Name="a"/> becomes
			// <Variables><Variable Name="A"/><Variable Name="a"/></Variables>, a single root that
			// LoadXml accepts.
			varsPart = new GeneratedObject((Packages.Patterns.Objects.PatternInstanceElement)this.GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(
				$"<Part type=\"{Genexus.Common.PartType.Variables}\">",
				"<Variables>").Replace("</Part>",
				((string)varsSb.ToString() + "</Variables>"));

			xmldocVars = new XmlDocument();
			xmldocVars.LoadXml(varsPart);

			// Duplicates are collected first and removed in a second pass, so the node list is not
			// changed while it is being walked.
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			List<string> variablesAdded = new List<string>();
			foreach (XmlNode node in xmldocVars.SelectNodes(@"//Variable"))
			{
				var varName = node.Attributes["Name"].Value;
				// Only the first occurrence of a name survives, comparing case-insensitively. In
				// the example above "a" is dropped. Since the main element's variables come first
				// in the document, they win over nested ones.
				if (variablesAdded.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
				{
					nodesToRemove.Add(node);
					continue;
				}
				variablesAdded.Add(varName);
			}

			foreach (XmlNode nodeToRemove in nodesToRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}

			Genexus.Common.VariableTransformation.Deserialize<Jalnora.Common.Properties.KMString>((string)xmldocVars.OuterXml, obj.Variables);

			foreach (Packages.Patterns.Objects.PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				// Each non-standard variable of the tabular element's transaction is cloned into
				// the panel unless a variable with the same lower-cased name is already present.
				foreach (Jalnora.Genexus.Common.Variable variable in GetTransactionForTabularElement(tabular).Variables.Variables.Where(v => !v.IsStandard))
				{
					if (!(obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant())))
					{
						continue;
					}
					obj.Variables.Variables.Add((Jalnora.Genexus.Common.Variable)variable.Clone(obj.Variables));
				}
				// In web component mode, the referenced web panel's non-standard variables are
				// added under the same name rule, and a missing panel adds nothing.
				if (tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					var referencedWP = tabular.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("contentWebComponent");
					if (referencedWP != null)
					{
						foreach (Jalnora.Genexus.Common.Variable variable in referencedWP.Variables.Variables.Where(v => !v.IsStandard))
						{
							if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
							{
								obj.Variables.Variables.Add((Jalnora.Genexus.Common.Variable)variable.Clone(obj.Variables));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Flattens the action group metadata of every element matched by //subWorkWith; the
		/// SelectMany projection runs only when the caller enumerates the result.
		/// </summary>
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			IEnumerable<ActionGroupPreviewMetadata> res =
				m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));

			return res;
		}
	}
}
