/*
 * Builds a preview WebPanel for an entity manager pattern element. GetObjectForElement creates the
 * panel, fills its variables and then builds its web form. The variables are merged from the
 * subWorkWith, general and paralelTransaction parts and the layout, then deduplicated by name.
 * Non-standard variables from related transactions and content web panels are added after that.
 * The form starts from the layout XML, and each component placeholder is swapped for a table
 * generated from that component's template before the title caption is set.
 */
using System;
using System.Xml;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e) { }

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override string GetWebFormDKT()
		{
			return "EntityManagerWebForm";
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override KBObject GetObjectForElement()
		{
			WebPanel obj = new WebPanel(this.GetPatternInstance().Model);

			// Variables are filled before the form is built, and both steps work on the same new
			// panel, which is returned without any further change.
			UpdateVariables(obj);
			UpdateWebForm(obj);

			return obj;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void UpdateWebForm(WebPanel obj)
		{
			// The tab flags are switched off on the instance returned by
			// CreateDummyPatternInstanceFoPreview, not on the one GetPatternInstance returns.
			PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview(this.GetPatternInstance());
			UpdateTabsNotIncludedInUrl(patternInstance);

			XmlDocument xmlDocument = new XmlDocument();
			// The layout form comes from the root pattern element, passed through
			// GetWebFormSource, and LoadXml throws if the result is not well-formed XML.
			xmlDocument.LoadXml(this.GetWebFormSource(new GeneratedObject((PatternInstanceElement)this.GetPatternInstanceElement()).GetWebFormPartContent(obj)));

			// Both include steps find their placeholders in this same document by control name, so
			// they run before the caption update and before the XML is written back to the panel.
			this.IncludeSubWorkWithForms(obj, xmlDocument);
			this.IncludeTabularForms(obj, xmlDocument);
			
			this.UpdateTitleCaption(xmlDocument);

			obj.WebForm.EditableContent = xmlDocument.OuterXml;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// Every components element anywhere under the root whose componentDistribution is
			// "Tabs" and whose tabCodeIncludedInURL is true gets that flag set to false;
			// components with any other distribution are left unchanged.
			foreach (PatternInstanceElement elem in ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components").Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
			{
				elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void UpdateTitleCaption(XmlDocument doc)
		{
			// The caption is the element's description followed by " - ", so "Customers" becomes
			// "Customers - ". This assumes the textblock carries a caption attribute.
			XmlNode node = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			if (node != null)
			{
				node.Attributes["caption"].Value = string.Concat(m_element.Attributes.GetPropertyValue<string>("description") , " - ");
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			XmlNode node;
			string code;
			XmlDocument xmlDocument;
			string contentDisplayMode;
			XmlNode componentParent;
			XmlNode attributesTable = null;
			XmlNode transactionComponent;
			XmlDocument docTabularIncludedInTransaction;
			WebPanel contentWebPanel;
			Transaction relatedTransaction;

			// Each general or paralelTransaction element is matched to its placeholder through the
			// control name that ControlNames.ComponentWebComponent builds from the element's code,
			// and elements without a placeholder are skipped.
			foreach (PatternInstanceElement element in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				node = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(element.Attributes.GetPropertyValue<string>("code")) + "']");

				if (node != null)
				{
					code = GeneratedObject.GetPartContent(obj, obj.WebForm, this.GetPatternInstance(), element, this.GetTemplatesPath(), "TabularComponentWebForm");
					code = this.GetWebFormSource(code);

					xmlDocument = new XmlDocument();
					xmlDocument.LoadXml(code);

					contentDisplayMode = element.Attributes.GetPropertyValue<string>("contentInDisplayMode");

					// In "Attributes" mode the template keeps TableAttributes and loses
					// TransactionComponent. In "Transaction" and "WebComponent" modes it is the
					// other way round, and the removed component is replaced by an outside form.
					// Any other mode leaves the template as generated.
					if (contentDisplayMode == "Attributes")
					{
						transactionComponent = xmlDocument.SelectSingleNode("//component[@controlName='TransactionComponent']");
						if (transactionComponent != null)
						{
							transactionComponent.ParentNode.RemoveChild(transactionComponent);
						}
					}
					else if (contentDisplayMode == "Transaction" || contentDisplayMode == "WebComponent")
					{
						attributesTable = xmlDocument.SelectSingleNode("//table[@controlName='TableAttributes']");
						if (attributesTable != null)
						{
							attributesTable.ParentNode.RemoveChild(attributesTable);
						}

						componentParent = null;
						transactionComponent = xmlDocument.SelectSingleNode("//component[@controlName='TransactionComponent']");
						if (transactionComponent != null)
						{
							componentParent = transactionComponent.ParentNode;
							componentParent.RemoveChild(transactionComponent);
						}

						// DocumentElement stays null unless one of the branches below loads XML,
						// which is what the append check depends on.
						docTabularIncludedInTransaction = new XmlDocument();

						if (contentDisplayMode == "Transaction")
						{
							relatedTransaction = this.GetTransactionForTabularElement(element);
							docTabularIncludedInTransaction.LoadXml(relatedTransaction.WebForm.EditableContent);
						}
						else
						{
							contentWebPanel = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
							if (contentWebPanel != null)
							{
								docTabularIncludedInTransaction.LoadXml(contentWebPanel.WebForm.EditableContent);
							}
						}

						// When the template has no TransactionComponent, or no related form was
						// loaded, there is nothing to place, so nothing is appended.
						if (componentParent != null && docTabularIncludedInTransaction.DocumentElement != null)
						{
							// The table belongs to another XmlDocument, so it has to be
							// deep-imported before it can be appended. Only the first layout/table
							// of the loaded form is taken.
							componentParent.AppendChild(xmlDocument.ImportNode(docTabularIncludedInTransaction.SelectSingleNode("//layout/table"), true));
						}
					}

					// RemoveAll clears all children and attributes of the placeholder's parent, so
					// the generated table replaces any siblings of the placeholder as well.
					XmlNode parentNode = node.ParentNode;
					parentNode.RemoveAll();
					parentNode.AppendChild(doc.ImportNode(xmlDocument.SelectSingleNode("//layout/table"), true));
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction relatedTransaction = null;

			// A ParalelTransaction uses its own relatedTransaction property. Any other type uses
			// the pattern instance's parent, which gives null when that parent is not a
			// Transaction.
			if (tabular.Type == "ParalelTransaction")
			{
				relatedTransaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			}
			else
			{
				relatedTransaction = this.GetPatternInstance().Parent as Transaction;
			}

			return relatedTransaction;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			XmlNode node;
			string code;
			XmlDocument xmlDocument;

			// SubWorkWith components get the same placeholder replacement using the
			// BaseGridObjectWebForm template, with no display-mode handling.
			foreach (PatternInstanceElement element in m_element.SelectElements(".//subWorkWith"))
			{
				node = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(element.Attributes.GetPropertyValue<string>("code")) + "']");

				if (node != null)
				{
					code = GeneratedObject.GetPartContent(obj, obj.WebForm, this.GetPatternInstance(), element, this.GetTemplatesPath(), "BaseGridObjectWebForm");
					code = this.GetWebFormSource(code);

					xmlDocument = new XmlDocument();
					xmlDocument.LoadXml(code);

					XmlNode parentNode = node.ParentNode;
					parentNode.RemoveAll();
					parentNode.AppendChild(doc.ImportNode(xmlDocument.SelectSingleNode("//layout/table"), true));
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void UpdateVariables(WebPanel obj)
		{
			StringBuilder variablesContent = new StringBuilder();
			string layoutVariablesContent;
			XmlDocument xmlDocument;
			XmlNodeList variablesNodes;
			List<XmlNode> duplicatedVariables;
			List<string> variablesNames;

			// Each fragment is stripped of its Part wrapper so that only the bare Variable
			// elements are appended.
			foreach (PatternInstanceElement ele in m_element.SelectElements(".//subWorkWith"))
			{
				variablesContent.Append(new GeneratedObject(ele).GetVariablesPartContent(obj).Replace("<Part type=\"" + PartType.Variables + "\">", "").Replace("</Part>", ""));
			}

			foreach (PatternInstanceElement element in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				variablesContent.Append(GeneratedObject.GetPartContent(obj, obj.Variables, this.GetPatternInstance(), element, this.GetTemplatesPath(), "TabularComponentVariables").Replace("<Part type=\"" + PartType.Variables + "\">", "").Replace("</Part>", ""));
			}

			// The layout's opening Part tag becomes <Variables>, and its closing tag becomes the
			// collected fragments followed by </Variables>, which yields one document holding
			// every variable.
			layoutVariablesContent = new GeneratedObject((PatternInstanceElement)this.GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace("<Part type=\"" + PartType.Variables + "\">", "<Variables>").Replace("</Part>", variablesContent.ToString() + "</Variables>");
			xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(layoutVariablesContent);

			duplicatedVariables = new List<XmlNode>();
			variablesNames = new List<string>();
			variablesNodes = xmlDocument.SelectNodes("//Variable");

			// The first occurrence of a name wins and later ones are compared case-insensitively,
			// so "CustomerId" followed by "customerid" drops the second. Nodes are only collected
			// here so that the node list is not changed while it is being iterated.
			foreach (XmlNode variableNode in variablesNodes)
			{
				XmlNode node = variableNode;
				var varName = node.Attributes["Name"].Value;

				if (variablesNames.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
				{
					duplicatedVariables.Add(node);
					continue;
				}

				variablesNames.Add(varName);
			}

			foreach (XmlNode node in duplicatedVariables)
			{
				node.ParentNode.RemoveChild(node);
			}

			// The deduplicated XML is deserialized into the panel's variables before transaction
			// and web component variables are added.
			VariableTransformation.Deserialize<KMString>(xmlDocument.OuterXml, obj.Variables);

			foreach (PatternInstanceElement element in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				Transaction relatedTransaction = this.GetTransactionForTabularElement(element);
				// When there is no related transaction an empty sequence is used, so the loop
				// simply does nothing.
				foreach (Variable existingVariable in (relatedTransaction != null ? relatedTransaction.Variables.Variables.Where(v => !v.IsStandard) : Enumerable.Empty<Variable>()))
				{
					// All returns true only when no existing name matches case-insensitively, so a
					// match skips the copy. Because each copy is added right away, later sources
					// are checked against it too.
					if (!obj.Variables.Variables.All(v => (existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant())))
					{
						continue;
					}

					// Clone is given the panel's Variables part, so the copy is created for this
					// panel.
					obj.Variables.Variables.Add(existingVariable.Clone(obj.Variables));
				}

				string contentDisplayMode = element.Attributes.GetPropertyValue<string>("contentInDisplayMode");

				// Only the WebComponent mode pulls in variables from the content web panel, and a
				// missing panel adds nothing.
				if (contentDisplayMode == "WebComponent")
				{
					WebPanel contentWebPanel = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");

					if (contentWebPanel != null)
					{
						foreach (Variable existingVariable in contentWebPanel.Variables.Variables.Where(v => !v.IsStandard))
						{
							if (!obj.Variables.Variables.All(v => (existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant())))
							{
								continue;
							}

							obj.Variables.Variables.Add(existingVariable.Clone(obj.Variables));
						}
					}
				}
			}

		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// The "//subWorkWith" path starts at the root of the element tree, while the other
			// selections here use ".//", which is relative to m_element.
			return m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
		}
	}
}
