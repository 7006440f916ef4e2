/*
 * Builds an editor preview object for a pattern instance element: GetObjectForElement creates an
 * empty WebPanel, fills its variables, then its web form. Variables come from the element's own
 * generated part, its subWorkWith and general/paralelTransaction children, and the transactions or
 * web components those children point to, with case-insensitive duplicates dropped. The web form
 * is generated XML in which each child's placeholder component is replaced by that child's own
 * generated layout table. All members read the same m_element, and the variables are filled before
 * the form is generated from the same WebPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Variable;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using System.Text;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.Common.DataStructures;
using Artech.Architecture.Common.Attributes;
using Artech.Common.WebServices;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Common;
using Artech.Template.Base.OutputEngineModel;
using Artech.Template.Base;

using Variable = Artech.Genexus.Common.Variable;
using Artech.Common.Diagnostics;

using LanviRa.Utils.Preview.IntoForm;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Supplies the template keys and the preview object for this pattern, reusing the base
	/// provider's generation helpers.
	/// </summary>
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EntityManagerPreviewProvider(PatternInstanceElement e)
			:base(e)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebFormDKT()
		{
			return "EntityManagerWebForm";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override KBObject GetObjectForElement()
		{
			// The panel is attached to the pattern instance's model but only serves as a preview.
			WebPanel obj = new WebPanel(GetPatternInstance().Model);
			UpdateVariables(obj);
			UpdateWebForm(obj);
			return obj;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWebForm(WebPanel obj)
		{
			// Works on the instance returned by CreateDummyPatternInstanceFoPreview, so the flag
			// changes below are made to that instance rather than written directly on the instance
			// that GetPatternInstance returns.
			PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview((PatternInstance)GetPatternInstance());

			UpdateTabsNotIncludedInUrl(patternInstance);

			XmlDocument document = new XmlDocument();
			// Loads the web form generated for the root element; the child forms below are spliced
			// into this document before it is stored.
			document.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));
			IncludeSubWorkWithForms(obj, document);
			IncludeTabularForms(obj, document);
			UpdateTitleCaption(document);

			obj.WebForm.EditableContent = document.OuterXml;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// Only component groups whose componentDistribution is "Tabs" and whose
			// tabCodeIncludedInURL is true are changed; every match gets the flag set to false.
			foreach (PatternInstanceElement el in patternInstance.PatternPart.RootElement.SelectElements("//components").Where(elem => (elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs") && (elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL"))))
			{
				el.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleCaption(XmlDocument doc)
		{
			XmlNode controlNode = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			if (controlNode != null)
			{
				// The caption attribute must already exist on the node. For example, a description
				// of "Customer" gives the caption "Customer - ".
				controlNode.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement general in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				// The placeholder is located by the control name derived from the child's code.
				// Children without a placeholder in the form are skipped.
				XmlNode controlNode = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(general.Attributes.GetPropertyValue<string>("code")), "']"));
				if (controlNode == null)
				{
					continue;
				}

				// The form comes from the "TabularComponentWebForm" template and is generated for
				// this child element.
				string tabularSource = GeneratedObject.GetPartContent(obj, obj.WebForm, (PatternInstance)GetPatternInstance(), general, GetTemplatesPath(), "TabularComponentWebForm");
				tabularSource = GetWebFormSource(tabularSource);

				XmlDocument tabularXDoc = new XmlDocument();
				tabularXDoc.LoadXml(tabularSource);

				string contentInDisplayMode = general.Attributes.GetPropertyValue<string>("contentInDisplayMode");

				// In "Attributes" mode the generated attribute table stays and the
				// TransactionComponent placeholder is removed. Any other mode leaves the generated
				// form unchanged.
				if (contentInDisplayMode == "Attributes")
				{
					XmlNode inDoc = tabularXDoc.SelectSingleNode(string.Concat("//component[@controlName='TransactionComponent']"));
					if (inDoc != null)
					{
						inDoc.ParentNode.RemoveChild(inDoc);
					}
				}
				else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
				{
					XmlNode tableNode = tabularXDoc.SelectSingleNode(string.Concat("//table[@controlName='TableAttributes']"));
					if (tableNode != null)
					{
						tableNode.ParentNode.RemoveChild(tableNode);
					}

					// This remembers where the TransactionComponent placeholder sat, so the
					// foreign form's table can be put back in its place.
					XmlNode parent = null;
					XmlNode inDoc = tabularXDoc.SelectSingleNode(string.Concat("//component[@controlName='TransactionComponent']"));
					if (inDoc != null)
					{
						parent = inDoc.ParentNode;
						parent.RemoveChild(inDoc);
					}

					XmlDocument contentXDoc = new XmlDocument();
					if (contentInDisplayMode == "Transaction")
					{
						Transaction t = GetTransactionForTabularElement(general);
						contentXDoc.LoadXml(t.WebForm.EditableContent);
					}
					else
					{
						WebPanel webComponent = general.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
						if (webComponent != null)
						{
							contentXDoc.LoadXml(webComponent.WebForm.EditableContent);
						}
					}

					// An empty XmlDocument has a null DocumentElement, for example when no
					// contentWebComponent is set, so nothing is inserted in that case. The first
					// //layout/table of the loaded form is deep-imported.
					if (parent != null && contentXDoc.DocumentElement != null)
					{
						parent.AppendChild(tabularXDoc.ImportNode(contentXDoc.SelectSingleNode(string.Concat("//layout/table")), true));
					}
				}

				XmlNode container = controlNode.ParentNode;
				// RemoveAll clears the container's attributes as well as its children before the
				// tabular layout table is inserted.
				container.RemoveAll();
				container.AppendChild(doc.ImportNode(tabularXDoc.SelectSingleNode(string.Concat("//layout/table")), true));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction t = null;

			// "ParalelTransaction" elements use their relatedTransaction property. Every other
			// element uses the pattern instance's parent, which gives null if that parent is not a
			// Transaction.
			if(tabular.Type == "ParalelTransaction")
            {
				t = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
            }
			else
				t = GetPatternInstance().Parent as Transaction;

			return t;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			foreach (PatternInstanceElement subWorkWithElement in m_element.SelectElements(".//subWorkWith"))
			{
				XmlNode parent;
				
				XmlNode controlNode = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(subWorkWithElement.Attributes.GetPropertyValue<string>("code")), "']"));
				if (controlNode != null)
				{
					parent = controlNode.ParentNode;
				}
				else
				{
					continue;
				}

				// This is the same splice as for tabular children, but it uses the
				// "BaseGridObjectWebForm" template and has no per-mode editing.
				string subworkSource = GeneratedObject.GetPartContent(obj, obj.WebForm, (PatternInstance)GetPatternInstance(), subWorkWithElement, GetTemplatesPath(), "BaseGridObjectWebForm");
				subworkSource = GetWebFormSource(subworkSource);

				XmlDocument subworkXDoc = new XmlDocument();
				subworkXDoc.LoadXml(subworkSource);
				XmlNode formNode = subworkXDoc.SelectSingleNode(string.Concat("//layout/table"));

				parent.RemoveAll();
				parent.AppendChild(doc.ImportNode(formNode, true));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariables(WebPanel obj)
		{
			StringBuilder source = new StringBuilder();

			foreach (PatternInstanceElement subWorkElement in m_element.SelectElements(".//subWorkWith"))
			{
				// The Part wrapper is stripped, so only the bare Variable nodes of each child are
				// collected for concatenation.
				source.Append(new GeneratedObject(subWorkElement).GetVariablesPartContent(obj).Replace("<Part type=\"" + Jalnora.Genexus.Common.PartType.Variables + "\">", "").Replace("</Part>", ""));
			}

			foreach (PatternInstanceElement element in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				source.Append(GeneratedObject.GetPartContent(obj, obj.Variables, (PatternInstance)GetPatternInstance(), element, GetTemplatesPath(), "TabularComponentVariables").Replace("<Part type=\"" + Jalnora.Genexus.Common.PartType.Variables + "\">", "").Replace("</Part>", ""));
			}

			// The root part's wrapper is turned into one Variables root, with the children's
			// fragments inserted before its close. For example, root A and fragment a give
			// <Variables>A a</Variables>, so the whole text parses as a single document.
			string content = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace("<Part type=\"" + Jalnora.Genexus.Common.PartType.Variables + "\">", "<Variables>").Replace("</Part>", string.Concat(source.ToString(), "</Variables>"));
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(content);

			List<XmlNode> list = new List<XmlNode>();
			List<string> newVars = new List<string>();

			// The first occurrence of a name is kept, and later names that match
			// case-insensitively are queued for removal. For example, "Mode" followed by "mode"
			// keeps only "Mode". Removal waits until after the scan so the node list being
			// enumerated is not changed.
			foreach (XmlNode node in doc.SelectNodes("//Variable"))
			{
				var xAttribute = new { varName = node.Attributes["Name"].Value };

				if (!newVars.Any(adv => string.Equals(adv, xAttribute.varName, StringComparison.InvariantCultureIgnoreCase)))
				{
					newVars.Add(xAttribute.varName);
				}
				else
				{
					list.Add(node);
				}
			}

			foreach (XmlNode node in list)
			{
				node.ParentNode.RemoveChild(node);
			}

			// Only the deduplicated XML is deserialized into the panel's variables. Variables from
			// transactions and web components are added afterwards.
			Jalnora.Genexus.Common.VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

			foreach (PatternInstanceElement element in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				// Non-standard variables of the child's transaction are cloned into the panel, and
				// any whose name already exists, ignoring case, are skipped.
				foreach (Variable v in GetTransactionForTabularElement(element).Variables.Variables.Where(variable => !variable.IsStandard))
				{
					if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
					{
						obj.Variables.Variables.Add(v.Clone(obj.Variables));
					}
				}

				// Only "WebComponent" mode pulls in the referenced web component's non-standard
				// variables, using the same case-insensitive skip.
				if (element.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel webComponent = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
					if ((webComponent != null))
					{
						foreach (Variable v in webComponent.Variables.Variables.Where(variable => !variable.IsStandard))
						{
							if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
							{
								obj.Variables.Variables.Add(v.Clone(obj.Variables));
							}
						}
					}
				}

			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Collects action-group metadata from every subWorkWith element matched by the
			// absolute "//subWorkWith" path, flattening the groups from each element into one
			// sequence.
			return m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
		}


	}
}
