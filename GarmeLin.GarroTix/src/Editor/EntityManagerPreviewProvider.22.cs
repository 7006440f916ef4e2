/*
 * Builds an unsaved WebPanel that previews an entity-manager pattern element, filling its
 * variables and web form from templates. GetObjectForElement creates the panel from the pattern
 * instance's model, then calls UpdateVariables and UpdateWebForm, and both write into that same
 * panel. Variables come from the base template plus every subWorkWith, general and
 * paralelTransaction component; entries are merged into one Variables element and deduplicated by
 * case-insensitive name. Then non-standard variables of the related transactions and web
 * components are added. In the web form, each component placeholder found in the base form has its
 * container replaced by the layout table rendered from that component's own template.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System.Xml;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using System;
using System.Text;
using System.Collections.Generic;


namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Preview provider for the entity manager; template and part names come from the overrides
	/// below and are passed to GetPartContent.
	/// </summary>
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		#region Public Methods
		public EntityManagerPreviewProvider(PatternInstanceElement e): base(e)
		{
		}

		
		/// <summary>
		/// Templates
		/// </summary>
		/// <returns></returns>
		public override string GetTemplatesPath()
		{
			return @"Packages\Patterns\GarroTix\Templates";
		}

		/// <summary>
		/// Name of DKT to use for generate preview
		/// </summary>
		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		/// <summary>
		/// Name of DKT to use for generate preview
		/// </summary>
		public override string GetWebFormDKT()
		{
			return "EntityManagerWebForm";
		}

		/// <summary>
		/// Object to generate preview
		/// </summary>
		protected override KBObject GetObjectForElement()
		{
			WebPanel obj = null;

			//Creating virtual object
			obj = new WebPanel(GetPatternInstance().Model);
			//Updating variables
			UpdateVariables(obj);

			//The web form is updated for every single element
			UpdateWebForm(obj);

			return obj;
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Update WebForm for preview
		/// </summary>
		private void UpdateWebForm(WebPanel obj)
		{
			// The base web form is rendered against the instance returned by
			// CreateDummyPatternInstanceFoPreview, so the tab flags changed next are set on that
			// instance and not on GetPatternInstance()'s.
			PatternInstance patternInstance = CreateDummyPatternInstanceFoPreview(GetPatternInstance());

			UpdateTabsNotIncludedInUrl(patternInstance);

			// The rendered part goes through GetWebFormSource before parsing; LoadXml throws if
			// the result is not well-formed XML.
			string webform = GetPartContent(obj, obj.WebForm, patternInstance, GetPatternInstanceElement(), GetTemplatesPath(), GetWebFormDKT());
			webform = GetWebFormSource(webform);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webform);

			// Both include steps replace placeholders chosen by component code, and the caption is
			// set last on the merged document.
			IncludeSubWorkWithForms(obj, doc);

			IncludeTabularForms(obj, doc);

			UpdateTitleCaption(doc);

			obj.WebForm.EditableContent = doc.OuterXml;
		}

		/// <summary>
		/// Updates all the tabs that is not included in the URL to point to the full name (with the name space)
		/// </summary>
		/// <param name="patternInstance"></param>
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// Selects every components element under the root; e.g. one with componentDistribution
			// "Tabs" and tabCodeIncludedInURL true gets the flag set to false, while one with
			// "Tabs" and false, or any other distribution, is left unchanged.
			foreach(PatternInstanceElement elem in ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components").Where(elem=> elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
			{
				elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		/// <summary>
		/// Update the title caption with the element description
		/// </summary>
		private void UpdateTitleCaption(XmlDocument doc)  
		{
			// Only the first matching text block is used; if the form has none, the caption step
			// does nothing.
			XmlNode titleBlock = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");

			// A description of "Customers" gives the caption "Customers - ".
			if (titleBlock != null)
				titleBlock.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";

		}

		/// <summary>
		/// Includes the tabular forms
		/// </summary>
		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			XmlNode node;
			XmlNode container;
			string source;
			XmlDocument queryDoc;
			XmlDocument componentDoc;
			string designMode;
			XmlNode nodeTable;
			XmlNode attributesTable;
			XmlNode parentNode;
			Transaction trn;
			WebPanel subwwp;

			// The XPath union takes every general and paralelTransaction descendant of the
			// element, in document order.
			foreach (PatternInstanceElement component in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				// The placeholder's control name is derived from the component's code; components
				// whose placeholder is not in the form are skipped.
				node = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(component.Attributes.GetPropertyValue<string>("code")), "']"));
				if (node == null)
					continue;

				// Unlike the base form, tabular templates are rendered against
				// GetPatternInstance() rather than the dummy instance.
				source = GetPartContent(obj, obj.WebForm, GetPatternInstance(), component, GetTemplatesPath(), "TabularComponentWebForm");
				source = GetWebFormSource(source);
				queryDoc = new XmlDocument();
				queryDoc.LoadXml(source);

				designMode = component.Attributes.GetPropertyValue<string>("contentInDisplayMode");

				// "Attributes" keeps the attribute table and drops the transaction placeholder;
				// "Transaction" and "WebComponent" drop the attribute table and put the other
				// form's layout table where that placeholder was. Any other value leaves both in
				// place.
				if (designMode == "Attributes")
				{
					nodeTable = queryDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (nodeTable != null)
						nodeTable.ParentNode.RemoveChild(nodeTable);
				}
				else if (designMode == "Transaction" || designMode == "WebComponent")
				{
					attributesTable = queryDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
					if (attributesTable != null)
						attributesTable.ParentNode.RemoveChild(attributesTable);

					parentNode = null;
					nodeTable = queryDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (nodeTable != null)
					{
						parentNode = nodeTable.ParentNode;
						parentNode.RemoveChild(nodeTable);
					}

					componentDoc = new XmlDocument();
					// For "Transaction" the form comes from GetTransactionForTabularElement; for
					// "WebComponent" it comes from the contentWebComponent panel, and nothing is
					// loaded when that panel is null.
					if (designMode == "Transaction")
					{
						trn = GetTransactionForTabularElement(component);
						componentDoc.LoadXml(trn.WebForm.EditableContent);
					}
					else
					{
						//Subwwp
						subwwp = component.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
						if (subwwp != null)
							componentDoc.LoadXml(subwwp.WebForm.EditableContent);
					}

					// With no placeholder, or an empty componentDoc (null web component), nothing
					// is appended; ImportNode is required because the table belongs to another
					// document.
					if (parentNode != null && componentDoc.DocumentElement != null)
						parentNode.AppendChild(queryDoc.ImportNode(componentDoc.SelectSingleNode("//layout/table"), true));
				}

				// RemoveAll clears the container's children and its attributes before the imported
				// layout table is appended as its only content.
				container = node.ParentNode;
				container.RemoveAll();
				container.AppendChild(doc.ImportNode(queryDoc.SelectSingleNode("//layout/table"), true));
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction trn;
			// A ParalelTransaction uses its relatedTransaction; every other type uses the pattern
			// instance's parent, which is null when that parent is not a Transaction.
			if (tabular.Type == "ParalelTransaction")
			{
				trn = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			}
			else
			{
				trn = GetPatternInstance().Parent as Transaction;
			}

			return trn;
		}

		/// <summary>
		/// Include the subwworks forms
		/// </summary>
		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			XmlNode node;
			XmlNode container;
			string source;
			XmlDocument queryDoc;

			foreach (PatternInstanceElement component in m_element.SelectElements(".//subWorkWith"))
			{
				node = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent((component.Attributes.GetPropertyValue<string>("code"))), "']"));
				if (node == null)
					continue;

				// Each sub work with is rendered from the BaseGridObjectWebForm template and
				// spliced in like a tabular component, without any design-mode handling.
				source = GetPartContent(obj, obj.WebForm, GetPatternInstance(), component, GetTemplatesPath(), "BaseGridObjectWebForm");
				source = GetWebFormSource(source);
				queryDoc = new XmlDocument();
				queryDoc.LoadXml(source);

				container = node.ParentNode;
				container.RemoveAll();
				container.AppendChild(doc.ImportNode(queryDoc.SelectSingleNode("//layout/table"), true));
			}
		}

		/// <summary>
		/// Update variables for preview
		/// </summary>
		private void UpdateVariables(WebPanel obj)
		{
			//Including basic variables
			string vars;
			// Base variables part, still wrapped in its Part element.
			vars = GetPartContent(obj, obj.Variables, GetPatternInstance(), GetPatternInstanceElement(), GetTemplatesPath(), GetVariablesDKT());

			StringBuilder entireVarPart = new StringBuilder();
			//Include subwwp variables
			foreach (PatternInstanceElement component in m_element.SelectElements(".//subWorkWith"))
			{
				// Each component's Part wrapper is stripped so its Variable entries can be
				// concatenated inside the single element built below.
				entireVarPart.Append(
					GetPartContent(obj, obj.Variables, GetPatternInstance(), component, GetTemplatesPath(), GetVariablesDKT())
					.Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "")
					.Replace("</Part>", ""));
			}

			//Include tabular variables
			foreach (PatternInstanceElement component in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				entireVarPart.Append(
					GetPartContent(obj, obj.Variables, GetPatternInstance(), component, GetTemplatesPath(), "TabularComponentVariables")
					.Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "")
					.Replace("</Part>", ""));
			}

			// E.g. base "<Part type=…>A</Part>" with fragments B and C becomes
			// "<Variables>ABC</Variables>".
			vars = vars.Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", entireVarPart.ToString() + "</Variables>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(vars);

			// Repeats are collected first and removed in a separate loop, so the node list being
			// scanned isn't changed during the scan.
			List<XmlNode> refNodes = new List<XmlNode>();
			var refVars = new List<string>();
			//Find repeated variables
			foreach (XmlNode refVar in doc.SelectNodes("//Variable"))
			{
				// The first occurrence wins: "Mode" followed by "mode" keeps "Mode" and removes
				// "mode".
				string varName = refVar.Attributes["Name"].Value;
				if (refVars.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
					refNodes.Add(refVar);
				else
					refVars.Add(varName);
			}

			//Remove repeated variables
			foreach (XmlNode refNode in refNodes)
			{
				refNode.ParentNode.RemoveChild(refNode);
			}

			// The deduplicated XML is loaded into the panel's Variables part.
			Jalnora.Genexus.Common.VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

			//Include details variables
			foreach (PatternInstanceElement component in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				// A transaction's non-standard variable is added as a clone only if no panel
				// variable already has the same name ignoring case; this check also covers
				// variables added earlier in this loop.
				foreach (Variable var in GetTransactionForTabularElement(component).Variables.Variables.Where(v => !v.IsStandard))
				{
					Variable ev = var;
					if (!obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != ev.Name.ToLowerInvariant()))
						continue;

					obj.Variables.Variables.Add(ev.Clone(obj.Variables));
				}

				// Web-component tabulars also contribute the sub panel's non-standard variables,
				// with the same name check.
				if (component.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel subwwp = component.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
					if (subwwp != null)
					{
						foreach (Variable v in subwwp.Variables.Variables.Where(v => !v.IsStandard))
						{
							Variable ev = v;
							if (!obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != ev.Name.ToLowerInvariant()))
								continue;

							obj.Variables.Variables.Add(ev.Clone(obj.Variables));
						}
					}
				}
			}
		}
		#endregion
	}
}
