/*
 * Builds a preview of an entity-manager pattern element as an in-memory WebPanel, filling its
 * variables first and its web form second. The form is generated from the main element's template.
 * Each subWorkWith, general or paralelTransaction child then has its own generated layout table
 * put in place of the container that holds its web-component control. Variables from the main
 * template, the child templates, related transactions and content web panels are merged into one
 * list, and a name that repeats (ignoring case) keeps only its first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using System.Collections;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.Editor;
using Artech.Packages.Patterns.UI.Editor.TransactionManager;
using Artech.Packages.Patterns;
using LanviRa.Utils;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Preview provider for the entity-manager element; m_element is the element being previewed.
	/// </summary>
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e)
		{ }

		/// <summary>
		/// Returns fixed template keys: one for the variables and one for the main web form of the
		/// preview.
		/// </summary>
		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		public override string GetWebFormDKT()
		{
			return "EntityManagerWebForm";
		}

		/// <summary>
		/// Variables are loaded before the form, in this order, onto a WebPanel created in the
		/// pattern instance's model.
		/// </summary>
		protected override KBObject GetObjectForElement()
		{
			WebPanel main = new WebPanel(GetPatternInstance().Model);
			UpdateVariables(main);
			UpdateWebForm(main);
			return main;
		}

		private void UpdateWebForm(WebPanel obj)
		{
			// Clears the tab-code-in-URL flag on the instance returned for preview before the main
			// form is generated.
			PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			UpdateTabsNotIncludedInUrl(patternInstance);

			XmlDocument doc = new XmlDocument();
			// The main form is parsed here, and every child insertion and the title change below
			// edit this one document before it is written back.
			doc.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));

			IncludeSubWorkWithForms(obj, doc);
			IncludeTabularForms(obj, doc);

			UpdateTitleCaption(doc);

			obj.WebForm.EditableContent = doc.OuterXml;
		}

		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// Matches every components element in the pattern part that uses Tabs distribution and
			// currently has tabCodeIncludedInURL set to true.
			foreach (PatternInstanceElement elem in ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components").Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
			{
				elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		private void UpdateTitleCaption(XmlDocument doc)
		{
			// When no K2BPgmDesc textblock exists the form is left as is; otherwise its caption
			// becomes the description plus " - ", e.g. "Customers - ".
			XmlNode title = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			if (title != null)
				title.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
		}

		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			// The XPath union visits both general and paralelTransaction descendants of the
			// element in one pass.
			foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				// The placeholder is found by the control name built from the child's code; a
				// child with no matching placeholder in the main form is skipped.
				XmlNode insertedNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(tabular.Attributes.GetPropertyValue<string>("code")) + "']");
				if (insertedNode == null)
					continue;

				string tabularForm = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), tabular, GetTemplatesPath(), "TabularComponentWebForm");
				tabularForm = GetWebFormSource(tabularForm);

				XmlDocument tabularFormDoc = new XmlDocument();
				tabularFormDoc.LoadXml(tabularForm);

				string contentInDisplayMode = tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode");

				// In Attributes mode only the TransactionComponent is dropped, keeping the
				// attributes table; modes other than the three named leave the tabular template
				// unchanged.
				if (contentInDisplayMode == "Attributes")
				{
					XmlNode component = tabularFormDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (component != null)
						component.ParentNode.RemoveChild(component);
				}
				else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
				{
					// Attributes
					XmlNode attributes = tabularFormDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
					if (attributes != null)
						attributes.ParentNode.RemoveChild(attributes);

					// Other parts
					XmlNode componentParent = null;
					// The component's parent is remembered so that the content layout can be
					// appended at the same spot.
					XmlNode component = tabularFormDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (component != null)
					{
						componentParent = component.ParentNode;
						componentParent.RemoveChild(component);
					}

					XmlDocument contentDoc = new XmlDocument();
					// Transaction mode shows the related transaction's own form; WebComponent mode
					// shows the configured web panel's form, and a null panel leaves contentDoc
					// empty.
					if (contentInDisplayMode == "Transaction")
					{
						Transaction relatedTransaction = GetTransactionForTabularElement(tabular);
						contentDoc.LoadXml(relatedTransaction.WebForm.EditableContent);
					}
					else
					{
						WebPanel wpContent = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
						if (wpContent != null)
							contentDoc.LoadXml(wpContent.WebForm.EditableContent);
					}

					// Content is inserted only when both a component slot existed and a content
					// document was loaded.
					if (componentParent != null && contentDoc.DocumentElement != null)
						componentParent.AppendChild(tabularFormDoc.ImportNode(contentDoc.SelectSingleNode("//layout/table"), true));
				}

				XmlNode parent = insertedNode.ParentNode;
				// RemoveAll clears every child and attribute of the placeholder's parent, which
				// then holds only the tabular layout table.
				parent.RemoveAll();
				parent.AppendChild(doc.ImportNode(tabularFormDoc.SelectSingleNode("//layout/table"), true));
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction relatedTransaction;
			// A ParalelTransaction child names its transaction in relatedTransaction; any other
			// child uses the pattern instance's parent, which yields null if that parent is not a
			// Transaction.
			bool isParalelTransaction = tabular.Type.Equals("ParalelTransaction");
			if (isParalelTransaction)
			{
				relatedTransaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			}
			else
			{
				relatedTransaction = (GetPatternInstance().Parent as Transaction);
			}

			return relatedTransaction;
		}

		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement subWorkWithElement in m_element.SelectElements(".//subWorkWith"))
			{
				XmlNode insertedNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(subWorkWithElement.Attributes.GetPropertyValue<string>("code")) + "']");
				if (insertedNode == null)
					continue;

				string subWorkWithForm = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), subWorkWithElement, GetTemplatesPath(), "BaseGridObjectWebForm");
				subWorkWithForm = GetWebFormSource(subWorkWithForm);

				XmlDocument subworkwithDoc = new XmlDocument();
				subworkwithDoc.LoadXml(subWorkWithForm);

				// Only the first layout/table of the generated sub work-with form is carried over
				// into the main form.
				XmlNode layout = subworkwithDoc.SelectSingleNode("//layout/table");

				XmlNode parent = insertedNode.ParentNode;
				parent.RemoveAll();
				parent.AppendChild(doc.ImportNode(layout, true));
			}
		}

        private void UpdateVariables(WebPanel obj)
        {
			StringBuilder builder = new StringBuilder();
			// Each child part's opening tag and closing </Part> are stripped so that only the
			// Variable entries are gathered in the builder.
			string partStart = "<Part type=\"" + PartType.Variables + "\">";

            foreach (PatternInstanceElement subWorkWithElement in m_element.SelectElements(".//subWorkWith"))
            {
				builder.Append(new GeneratedObject(subWorkWithElement).GetVariablesPartContent(obj).Replace(partStart, "").Replace("</Part>", ""));
            }

            foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
				builder.Append(GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), tabular, GetTemplatesPath(), "TabularComponentVariables").Replace(partStart, "").Replace("</Part>", ""));
            }

			// The main part is rewrapped in Variables with the children's entries added before its
			// closing tag, e.g. main A plus child B gives <Variables>A B</Variables>.
			string variablesDocument = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(partStart, "<Variables>").Replace("</Part>", builder.ToString() + "</Variables>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(variablesDocument);

            List<XmlNode> variablesToRemove = new List<XmlNode>();
			List<string> existingVariableNames = new List<string>();

            // The first occurrence of a name wins; a later "mode" after "Mode" is marked for
            // removal, and removal waits until the scan ends so the node list is not changed while
            // it is being read.
            foreach (XmlNode insertedNode in doc.SelectNodes("//Variable"))
            {
				XmlAttributeCollection varAttributes = insertedNode.Attributes;
				string varName = (string)varAttributes["Name"].Value;

				if (existingVariableNames.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                {
					variablesToRemove.Add(insertedNode);
				}
				else
				{
					existingVariableNames.Add(varName);
				}
            }

            foreach (XmlNode insertedNode in variablesToRemove)
            {
                insertedNode.ParentNode.RemoveChild(insertedNode);
            }

            // The deduplicated XML is deserialized into the panel's variables part.
            VariableTransformation.Deserialize<KMString>(doc.OuterXml, (VariablesPart)obj.Variables);

            foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                // Non-standard variables of the related transaction are cloned into the panel
                // unless a variable with that name, ignoring case, is already there.
                foreach (Variable v in GetTransactionForTabularElement(tabular).Variables.Variables.Where(v => !v.IsStandard))
                {
                    if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
                        obj.Variables.Variables.Add(v.Clone(obj.Variables));
                }

                // A WebComponent child also contributes its panel's non-standard variables,
                // following the same no-duplicate rule.
                if (tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
                {
                    WebPanel wp = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                    if (wp != null)
                    {
                        foreach (Variable v in wp.Variables.Variables.Where(v => !v.IsStandard))
                        {
                            if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
                                obj.Variables.Variables.Add(v.Clone(obj.Variables));
                        }
                    }
                }
            }
        }
        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // Uses "//subWorkWith", which searches the whole document rather than only below
            // m_element, and flattens the action-group metadata of every match.
            return m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
        }
    }
}
