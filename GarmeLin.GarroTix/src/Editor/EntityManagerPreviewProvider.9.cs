/*
 * Builds a preview web panel for an entity manager pattern instance by putting together its
 * variables and web form from generated templates. GetObjectForElement creates the panel and fills
 * its variables before its web form. Variables come from the instance template and from each
 * subWorkWith, general and paralelTransaction element below m_element, with case-insensitive
 * duplicate names dropped. Non-standard variables from related transactions and web components are
 * then added. The web form starts from the instance layout. Each child element's placeholder
 * container is then replaced by that element's own generated layout table, and the title caption
 * is set.
 */
using Artech.Architecture.Common.Collections;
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
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Preview provider for the entity manager element held in m_element, supplying its own
	/// template keys and building the previewed object.
	/// </summary>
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
		/// Creates the web panel used as preview of the entity manager.
		/// </summary>
		/// <returns>Pattern preview.</returns>
		protected override KBObject GetObjectForElement()
		{
			WebPanel obj = new WebPanel(this.GetPatternInstance().Model);

			// Variables are filled before the web form, so by the time form parts are generated
			// the panel already holds the merged variable collection.
			UpdateVariables(obj);
			UpdateWebForm(obj);

			return obj;
		}

		/// <summary>
		/// Updates the web part for the entity manager.
		/// </summary>
		/// <param name="obj">Web panel.</param>
		private void UpdateWebForm(WebPanel obj)
		{
			// Tab settings are changed on a dummy instance created from the pattern instance, not
			// on the instance itself.
			PatternInstance pi = (PatternInstance)CreateDummyPatternInstanceFoPreview(this.GetPatternInstance());
			UpdateTabsNotIncludedInUrl(pi);

			XmlDocument layoutTemplate = new XmlDocument();
			// The instance's generated web form part passes through GetWebFormSource before it is
			// parsed, and the parsed XML is the document every later step edits in place.
			layoutTemplate.LoadXml(this.GetWebFormSource(new GeneratedObject(this.GetPatternInstanceElement()).GetWebFormPartContent(obj)));

			// Both include steps search the same template for placeholders. The subWorkWith ones
			// are replaced first, then the tabular ones.
			IncludeSubWorkWithForms(obj, layoutTemplate);
			IncludeTabularForms(obj, layoutTemplate);
			UpdateTitleCaption(layoutTemplate);

			// The edited template becomes the panel's web form only once every replacement and the
			// caption update are done.
			obj.WebForm.EditableContent = layoutTemplate.OuterXml;
		}

		/// <summary>
		/// Added attribute to all tabular element so that they are not included in the url if there is navigation from a grid.
		/// </summary>
		/// <param name="patternInstance">Pattern instance.</param>
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// Matches every components element anywhere under the root whose distribution is Tabs
			// and whose tabCodeIncludedInURL is true. Elements where the flag is already false are
			// left untouched.
			foreach (PatternInstanceElement elem in patternInstance.PatternPart.RootElement.SelectElements("//components").Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
			{
				elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		/// <summary>
		/// Sets the web form title with the description of the instance.
		/// </summary>
		/// <param name="doc">Web form template.</param>
		private void UpdateTitleCaption(XmlDocument doc)
		{
			// When the layout has no K2BPgmDesc textblock, the caption step does nothing.
			XmlNode name = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			if (name != null)
			{
				// The caption is the element description followed by a separator, for example a
				// description of "Customers" gives "Customers - ".
				name.Attributes["caption"].Value = string.Concat(((PropertiesObject)m_element.Attributes).GetPropertyValue<string>("description"), " - ");
			}
		}

		/// <summary>
		/// Imports the web form for each tabular element.
		/// </summary>
		/// <param name="obj">Web panel.</param>
		/// <param name="doc">Web form template.</param>
		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement elem in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				// The placeholder's control name is derived from the element's code attribute.
				// Elements whose placeholder is absent from the layout are skipped, without
				// generating their content.
				XmlNode parentNode = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(elem.Attributes.GetPropertyValue<string>("code")), "']"));

				if (parentNode == null)
				{
					continue;
				}
				string partContent = GeneratedObject.GetPartContent(obj, obj.WebForm, this.GetPatternInstance(), elem, this.GetTemplatesPath(), "TabularComponentWebForm");
				partContent = this.GetWebFormSource(partContent);
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(partContent);

				XmlNode transactionControl;
				XmlNode tableAttribute;
				// Attributes mode keeps the attribute table and drops the transaction component.
				// Transaction and WebComponent modes do the reverse. Any other mode keeps the
				// tabular template as generated.
				string displayMode = elem.Attributes.GetPropertyValue<string>("contentInDisplayMode");
				if (displayMode == "Attributes")
				{
					transactionControl = xmlDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (transactionControl != null)
					{
						transactionControl.ParentNode.RemoveChild(transactionControl);
					}
				}
				else if (displayMode == "Transaction" || displayMode == "WebComponent")
				{
					tableAttribute = xmlDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
					if (tableAttribute != null)
					{
						tableAttribute.ParentNode.RemoveChild(tableAttribute);
					}
					// The parent of the removed TransactionComponent is remembered so the embedded
					// form can be appended in its place.
					XmlNode transactionParent = null;
					transactionControl = xmlDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (transactionControl != null)
					{
						transactionParent = transactionControl.ParentNode;
						transactionParent.RemoveChild(transactionControl);
					}
					XmlDocument contentDoc = new XmlDocument();
					if (displayMode == "Transaction")
					{
						// A null result from GetTransactionForTabularElement leaves the content empty.
						// Parent mode relies on the instance's parent being a Transaction.
						Transaction transaction = this.GetTransactionForTabularElement(elem);
						if (transaction != null)
						{
							contentDoc.LoadXml(transaction.WebForm.EditableContent);
						}
					}
					else
					{
						WebPanel webComponent = elem.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
						if (webComponent != null)
						{
							contentDoc.LoadXml(webComponent.WebForm.EditableContent);
						}
					}
					// An empty contentDoc has no DocumentElement, so nothing is appended when no
					// transaction or web component was found or when the template had no
					// TransactionComponent.
					if (transactionParent != null && contentDoc.DocumentElement != null)
					{
						// Only the first layout/table of the embedded form is copied, deep, into
						// the tabular document.
						transactionParent.AppendChild(xmlDoc.ImportNode(contentDoc.SelectSingleNode("//layout/table"), true));
					}
				}
				// The placeholder's parent, not the placeholder, is emptied, so the placeholder
				// itself and any siblings are discarded before the tabular table is imported.
				XmlNode container = parentNode.ParentNode;
				container.RemoveAll();
				container.AppendChild(doc.ImportNode(xmlDoc.SelectSingleNode("//layout/table"), true));
			}
		}

		/// <summary>
		/// Gets the transaction for a tabular element inside the entity manager. It could be paralel
		/// transaction or the parent transaction.
		/// </summary>
		/// <param name="tabular">Tabular element.</param>
		/// <returns>Transaction for the element.</returns>
		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction result = null;

			// Only elements of type ParalelTransaction use their own related transaction. Every
			// other type falls back to the pattern instance's parent, giving null when that parent
			// is not a Transaction.
			if (tabular.Type == "ParalelTransaction")
			{
				result = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			}
			else
			{
				result = this.GetPatternInstance().Parent as Transaction;
			}
			return result;
		}

		/// <summary>
		/// Imports the web form for each element of type subWorkWith.
		/// </summary>
		/// <param name="obj">Web panel.</param>
		/// <param name="doc">Web form template.</param>
		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement elem in m_element.SelectElements(".//subWorkWith"))
			{
				XmlNode parentNode = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(elem.Attributes.GetPropertyValue<string>("code")), "']"));
				if (parentNode == null)
				{
					continue;
				}
				string partContent = GeneratedObject.GetPartContent(obj, obj.WebForm, this.GetPatternInstance(), elem, this.GetTemplatesPath(), "BaseGridObjectWebForm");
				partContent = this.GetWebFormSource(partContent);
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(partContent);
				XmlNode container = parentNode.ParentNode;
				container.RemoveAll();
				container.AppendChild(doc.ImportNode(xmlDoc.SelectSingleNode("//layout/table"), true));
			}
		}

		/// <summary>
		/// Gets the variables for the tabular elements used in the instance and adds them to the provided
		/// web panel.
		/// </summary>
		/// <param name="obj">Web panel.</param>
		private void UpdateVariables(WebPanel obj)
		{
			// Collects the bare Variable nodes of every child element, with the Part wrapper text
			// stripped so they can be spliced into one document.
			StringBuilder innerWebFormContent = new StringBuilder();
			foreach (PatternInstanceElement elem in m_element.SelectElements(".//subWorkWith"))
			{
				innerWebFormContent.Append(
					new GeneratedObject(elem).GetVariablesPartContent(obj)
						.Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "")
						.Replace("</Part>", "")
						);
			}
			foreach (PatternInstanceElement elem2 in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				innerWebFormContent.Append(
					GeneratedObject.GetPartContent(obj, obj.Variables, this.GetPatternInstance(), elem2, this.GetTemplatesPath(), "TabularComponentVariables")
						.Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "")
						.Replace("</Part>", "")
						);
			}
			// Wraps everything in a single Variables root. The instance's Part opening tag becomes
			// <Variables>, and its closing tag becomes the collected child content plus
			// </Variables>. For example, <Part type="..."><Variable Name="A"/></Part> becomes
			// <Variables><Variable Name="A"/>child variables</Variables>.
			string varTemplate = new GeneratedObject(this.GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", string.Concat(innerWebFormContent.ToString(), "</Variables>"));
			XmlDocument layoutVariablesTemplate = new XmlDocument();
			layoutVariablesTemplate.LoadXml(varTemplate);
			List<XmlNode> refactorNodes = new List<XmlNode>();
			List<string> existingVariables = new List<string>();
			// The first occurrence of a name wins and later ones are queued for removal, so "Mode"
			// followed by "mode" keeps only "Mode". Removal happens after the scan so the list
			// being iterated is not changed mid-loop.
			foreach (XmlNode childNode in layoutVariablesTemplate.SelectNodes("//Variable"))
			{
				string varName = childNode.Attributes["Name"].Value;
				if (existingVariables.Any(name => name.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
				{
					refactorNodes.Add(childNode);
				}
				else
				{
					existingVariables.Add(varName);
				}
			}
			foreach (XmlNode duplicatedNode in refactorNodes)
			{
				duplicatedNode.ParentNode.RemoveChild(duplicatedNode);
			}
			// The deduplicated XML is loaded into the panel's variable collection, and the
			// following loop only adds variables to that result.
			VariableTransformation.Deserialize<KMString>(layoutVariablesTemplate.OuterXml, obj.Variables);

			// For each tabular element, non-standard variables of its transaction are cloned into
			// the panel only when no existing variable shares the name ignoring case. A null
			// transaction contributes nothing.
			foreach (PatternInstanceElement elem3 in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				Transaction relatedObj = GetTransactionForTabularElement(elem3);
				IEnumerable<Variable> enumerable = relatedObj == null ? Enumerable.Empty<Variable>() : relatedObj.Variables.Variables.Where((Variable v) => !v.IsStandard);
				foreach (Variable variable in enumerable)
				{
					if (obj.Variables.Variables.All((Variable existingVariable) => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
					{
						obj.Variables.Variables.Add(variable.Clone(obj.Variables));
					}
				}
				// Only WebComponent mode also pulls in the selected web component's non-standard
				// variables, using the same name check.
				if (!(elem3.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent"))
				{
					continue;
				}
				WebPanel webComponent = elem3.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
				if (webComponent == null)
				{
					continue;
				}
				enumerable = webComponent.Variables.Variables.Where((Variable v) => !v.IsStandard);
				foreach (Variable variable2 in enumerable)
				{
					if (obj.Variables.Variables.All((Variable existingVariable) => existingVariable.Name.ToLowerInvariant() != variable2.Name.ToLowerInvariant()))
					{
						obj.Variables.Variables.Add(variable2.Clone(obj.Variables));
					}
				}
			}
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Gathers action group metadata from every subWorkWith in the whole instance. The
			// absolute //subWorkWith path searches from the root, unlike the relative .// queries
			// used elsewhere, and SelectMany flattens each element's groups into one sequence.
			return m_element.SelectElements("//subWorkWith").SelectMany((PatternInstanceElement e) => ExtractActionGroupMetadata(e));
		}
	}
}
