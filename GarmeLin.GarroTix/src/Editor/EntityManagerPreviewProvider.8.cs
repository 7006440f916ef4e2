/*
 * Builds a throwaway web panel for previewing an entity manager pattern instance.
 * GetObjectForElement creates the panel on the instance's model, fills its variables and then its
 * web form. The form is rendered from templates as XML. For each subWorkWith, general and
 * paralelTransaction element, the placeholder component is swapped for that element's own rendered
 * table. Variables from sub-grids, tabular templates, related transactions and content web
 * components are merged, and any name already present, ignoring case, is dropped.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		#region Constructors
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e)
		{
		}
		#endregion

		#region Public methods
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
		#endregion

		#region Protected methods overrided
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override KBObject GetObjectForElement()
		{
			WebPanel obj = new WebPanel(GetPatternInstance().Model);

			// Variables are filled before the form, and both steps write into the same panel.
			UpdateVariables(obj);
			UpdateWebForm(obj);
			return obj;
		}
		#endregion

		#region Private Methods

		#region UpdateWebForm Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWebForm(WebPanel obj)
		{
			PatternInstance patternInstance = CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			XmlDocument doc = new XmlDocument();

			// Update the tabs included in url property
			UpdateTabsNotIncludedInUrl(patternInstance);
			// The main form is generated from the instance element and parsed. The three steps
			// that follow edit this one document in place before it is written back to the panel.
			doc.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));
			IncludeSubWorkWithForms(obj, doc);
			IncludeTabularForms(obj, doc);
			UpdateTitleCaption(doc);
			obj.WebForm.EditableContent = doc.OuterXml;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// Every components element anywhere under the root whose distribution is "Tabs" and
			// whose tabCodeIncludedInURL is true gets that flag set to false. The change is made
			// on the object from CreateDummyPatternInstanceFoPreview.
			IEnumerable<PatternInstanceElement> nodes = patternInstance.PatternPart.RootElement.SelectElements("//components")
				.Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs"
					&& elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL"));
			foreach (PatternInstanceElement node in nodes)
			{
				node.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleCaption(XmlDocument doc)
		{
			XmlNode node = null;

			// When the form has no K2BPgmDesc text block, the document is left unchanged.
			if ((node = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']")) == null)
			{
				return;
			}
			// The caption becomes the element's description plus " - ", so a description of
			// "Customer" yields "Customer - ". This line expects the node to carry a caption
			// attribute.
			node.Attributes["caption"].Value = ((m_element.Attributes as PropertiesObject).GetPropertyValue<string>("description") + " - ");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			// A general or paralelTransaction element is skipped when the form has no component
			// whose control name ComponentWebComponent builds from the element's code.
			foreach (PatternInstanceElement element in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				XmlNode xComponent;
				string content;
				string code = element.Attributes.GetPropertyValue<string>("code");
				if ((xComponent = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(code) + "']")) != null)
				{
					XmlDocument xTabularDoc;
					XmlDocument xNewDoc;
					XmlNode xTableAttrs, xTransactionComponent, xContainer, xParent;
					Transaction transaction;
					WebPanel webCom;

					content = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), element, GetTemplatesPath(), "TabularComponentWebForm");
					content = GetWebFormSource(content);
					xTabularDoc = new XmlDocument();
					xTabularDoc.LoadXml(content);

					string inDisplayMode = element.Attributes.GetPropertyValue<string>("contentInDisplayMode");
					// "Attributes" keeps the template's attribute table and drops
					// TransactionComponent. "Transaction" and "WebComponent" drop TableAttributes
					// and put another form's table where TransactionComponent was. Any other value
					// leaves the template as rendered.
					if (inDisplayMode == "Attributes")
					{
						if ((xTransactionComponent = xTabularDoc.SelectSingleNode("//component[@controlName='TransactionComponent']")) != null)
						{
							xTransactionComponent.ParentNode.RemoveChild(xTransactionComponent);
						}
					}
					else if (inDisplayMode == "Transaction" || inDisplayMode == "WebComponent")
					{
						if ((xTableAttrs = xTabularDoc.SelectSingleNode("//table[@controlName='TableAttributes']")) != null)
						{
							xTableAttrs.ParentNode.RemoveChild(xTableAttrs);
						}

						xContainer = null;
						if ((xTransactionComponent = xTabularDoc.SelectSingleNode("//component[@controlName='TransactionComponent']")) != null)
						{
							xContainer = xTransactionComponent.ParentNode;
							xContainer.RemoveChild(xTransactionComponent);
						}

						// xNewDoc stays empty when no transaction or web panel is found. Its
						// DocumentElement is then null, and the check below skips the append.
						xNewDoc = new XmlDocument();
						if (inDisplayMode == "Transaction")
						{
							transaction = GetTransactionForTabularElement(element);
							if (transaction != null)
							{
								xNewDoc.LoadXml(transaction.WebForm.EditableContent);
							}
						}
						else
						{
							webCom = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
							if (webCom != null)
							{
								xNewDoc.LoadXml(webCom.WebForm.EditableContent);
							}
						}

						if (xContainer != null && xNewDoc.DocumentElement != null)
						{
							// The first layout table of the borrowed form is deep-imported,
							// because a node must belong to the target document before it can be
							// appended.
							xContainer.AppendChild(xTabularDoc.ImportNode(xNewDoc.SelectSingleNode("//layout/table"), true));
						}
					}

					xParent = xComponent.ParentNode;
					// RemoveAll clears the placeholder's parent of children and, on an element, of
					// attributes. The tabular layout table then becomes its only content.
					xParent.RemoveAll();
					xParent.AppendChild(doc.ImportNode(xTabularDoc.SelectSingleNode("//layout/table"), true));
				}
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction transaction;

			// A ParalelTransaction element uses its relatedTransaction property. Any other type
			// uses the pattern instance's parent, which is null when that parent is not a
			// Transaction.
			if (tabular.Type == "ParalelTransaction")
			{
				transaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			}
			else
			{
				transaction = GetPatternInstance().Parent as Transaction;
			}
			return transaction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			// This is the same placeholder swap as for tabular elements, using the
			// BaseGridObjectWebForm template for each subWorkWith element.
			foreach (PatternInstanceElement element in m_element.SelectElements(".//subWorkWith"))
			{
				XmlNode xComponent;
				string content;
				string code = element.Attributes.GetPropertyValue<string>("code");

				XmlDocument subWorkWithDoc;

				if ((xComponent = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(code) + "']")) != null)
				{
					content = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), element, GetTemplatesPath(), "BaseGridObjectWebForm");
					content = GetWebFormSource(content);
					subWorkWithDoc = new XmlDocument();
					subWorkWithDoc.LoadXml(content);

					XmlNode xParent = xComponent.ParentNode;
					xParent.RemoveAll();
					xParent.AppendChild(doc.ImportNode(subWorkWithDoc.SelectSingleNode("//layout/table"), true));
				}
			}
		}
		#endregion

		#region Updating Variables

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariables(WebPanel obj)
		{
			StringBuilder varsStringBuilder = new StringBuilder();
			string variablesDownLevel;
			XmlDocument docVariablesDownLevel;
			List<XmlNode> duplicatedVariablesNodes;
			List<string> generatedVariablesNames;
			// Each sub-grid's variables part has its Part wrapper stripped, so only bare Variable
			// fragments are collected.
			foreach (PatternInstanceElement subEle in m_element.SelectElements(".//subWorkWith"))
			{
				varsStringBuilder.Append(new GeneratedObject(subEle).GetVariablesPartContent(obj).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}

			foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				varsStringBuilder.Append(GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), tabular, GetTemplatesPath(), "TabularComponentVariables").Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}

			// The main part's opening tag becomes <Variables> and its closing tag becomes the
			// collected fragments plus </Variables>, giving one root. For example, main A with
			// fragment a produces <Variables> A a </Variables>.
			variablesDownLevel = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", varsStringBuilder.ToString() + "</Variables>");

			docVariablesDownLevel = new XmlDocument();
			docVariablesDownLevel.LoadXml(variablesDownLevel);
			duplicatedVariablesNodes = new List<XmlNode>();
			generatedVariablesNames = new List<string>();
			// The first occurrence of each name wins, compared case-insensitively. With A, a and
			// B, the list keeps A and B and marks a as a duplicate. Marked nodes are removed only
			// after this loop, so the node list is not changed while it is iterated.
			foreach (XmlNode xNodeVariableDownLevel in docVariablesDownLevel.SelectNodes("//Variable"))
			{
				string varName = xNodeVariableDownLevel.Attributes["Name"].Value;
				if (!generatedVariablesNames.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
				{
					generatedVariablesNames.Add(varName);
				}
				else
				{
					duplicatedVariablesNodes.Add(xNodeVariableDownLevel);
				}
			}

			foreach (XmlNode xNodeVariableDownLevel in duplicatedVariablesNodes)
			{
				xNodeVariableDownLevel.ParentNode.RemoveChild(xNodeVariableDownLevel);
			}

			// The de-duplicated XML is loaded into the panel's variables part. The cloned
			// variables below are added on top of that.
			VariableTransformation.Deserialize<KMString>(docVariablesDownLevel.OuterXml, obj.Variables as VariablesPart);

			foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				Transaction relatedTransaction = GetTransactionForTabularElement(tabular);
				if (relatedTransaction != null)
				{
					// Only non-standard variables are copied, each cloned into the panel's
					// variables part.
					List<Variable> newVars = relatedTransaction.Variables.Variables
						.Where(v => !v.IsStandard)
						.Select(v => v.Clone(obj.Variables as VariablesPart)).ToList();

					// The filter runs lazily against the live collection. So a name added earlier
					// in this loop also blocks a later clone with the same lowercase name.
					foreach (Variable var in newVars.Where(v => (obj.Variables as VariablesPart).Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant())))
					{
						(obj.Variables as VariablesPart).Variables.Add(var);
					}
				}

				// A WebComponent-mode element also brings in its content web component's
				// non-standard variables, under the same name rule.
				if (tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel webCom = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
					if (webCom != null)
					{
						List<Variable> newVars = webCom.Variables.Variables.Where(v => !v.IsStandard).
						Select(v => v.Clone(obj.Variables as VariablesPart)).ToList();

						foreach (Variable var in newVars.Where(v => (obj.Variables as VariablesPart).Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant())))
						{
							(obj.Variables as VariablesPart).Variables.Add(var);
						}

					}
				}
			}
		}
		#endregion
		#endregion

		#region Action Groups
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Action group metadata from every subWorkWith element that "//subWorkWith" selects is
			// flattened into one sequence.
			return m_element.SelectElements("//subWorkWith")
				.SelectMany(e => ExtractActionGroupMetadata(e));
		}
		#endregion
	}
}
