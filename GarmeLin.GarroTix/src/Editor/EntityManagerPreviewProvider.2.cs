/*
 * Builds a preview web panel for an entity manager pattern element. GetObjectForElement creates an
 * empty WebPanel in the instance's model, fills its variables and then its web form. Variables
 * come from the element's own generated part, merged with the parts of its subWorkWith and tabular
 * (general or paralelTransaction) children, with repeated names removed; related transaction and
 * web component variables are then added. The web form is the generated HTML parsed as XML, where
 * each child's component placeholder is replaced by that child's own layout table before the title
 * caption is set.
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
		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		public override string GetWebFormDKT()
		{
			return "EntityManagerWebForm";
		}
		public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e) { }

		/// <summary>
		/// Variables are filled before the web form, and both steps work on the same new WebPanel
		/// instance that is returned.
		/// </summary>
		protected override KBObject GetObjectForElement()
		{
			WebPanel generatedObject = new WebPanel(GetPatternInstance().Model);
			UpdateVariables(generatedObject);
			UpdateWebForm(generatedObject);

			return generatedObject;
		}

		private void UpdateWebForm(WebPanel obj)
		{
			PatternInstance dummyInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			UpdateTabsNotIncludedInUrl(dummyInstance);

			XmlDocument html = new XmlDocument();
			// GetWebFormSource turns the generated part content into markup that LoadXml must
			// parse as well-formed XML, or it throws an XmlException.
			html.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));

			// Sub work with tabs are expanded before tabular components; each step searches the
			// same document for placeholders by control name.
			IncludeSubWorkWithForms(obj, html);
			IncludeTabularForms(obj, html);

			UpdateTitleCaption(html);

			// The edited XML is serialized back into the panel's web form.
			obj.WebForm.EditableContent = html.OuterXml;
		}

		/// <summary>
		/// Turns off tabCodeIncludedInURL on every components element that uses the Tabs
		/// distribution and has the flag set.
		/// </summary>
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			foreach (PatternInstanceElement element in patternInstance.PatternPart.RootElement.SelectElements("//components").Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
			{
				element.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		private void UpdateTitleCaption(XmlDocument doc)
		{
			// Only the first matching textblock is changed, and nothing happens when none exists;
			// the node is expected to carry a caption attribute.
			XmlNode _caption = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			if (_caption != null)
			{
				// For a description of "Customer" the caption becomes "Customer - ".
				_caption.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
			}
		}

		/// <summary>
		/// Transform Transaction child elements, updating html form in order to include Transaction tabular components
		/// </summary>
		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			XmlNode colaboTabularTransaction;
			string webFormSource;
			XmlDocument colaboTabularTransactionWebForm;
			string contentInDisplayMode;

			XmlNode _transactionTransactionComponent;
			XmlNode _transactionAttributesTable;
			XmlNode _transactionTabularContainer;
			XmlDocument _inputDoc;
			Transaction _transaction;
			WebPanel _webComponent;
			XmlNode _tabularParent;

			// The XPath union visits both general and paralelTransaction descendants of this
			// element, in document order.
			foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				// The placeholder's control name is derived from the child's code; children with
				// no placeholder in the form are skipped.
				colaboTabularTransaction = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(tabular.Attributes.GetPropertyValue<string>("code")) + "']");
				if (colaboTabularTransaction == null)
				{
					continue;
				}

				webFormSource = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), tabular, GetTemplatesPath(), "TabularComponentWebForm");
				webFormSource = GetWebFormSource(webFormSource);
				colaboTabularTransactionWebForm = new XmlDocument();
				colaboTabularTransactionWebForm.LoadXml(webFormSource);

				contentInDisplayMode = tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode");
				// In Attributes mode the TransactionComponent is dropped so that only the
				// TableAttributes table remains.
				if (contentInDisplayMode == "Attributes")
				{
					_transactionTransactionComponent = colaboTabularTransactionWebForm.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (_transactionTransactionComponent != null)
					{
						_transactionTransactionComponent.ParentNode.RemoveChild(_transactionTransactionComponent);
					}
				}
				else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
				{
					// In Transaction and WebComponent modes the attributes table is dropped
					// instead and the content is taken from another form.
					_transactionAttributesTable = colaboTabularTransactionWebForm.SelectSingleNode("//table[@controlName='TableAttributes']");
					if (_transactionAttributesTable != null)
					{
						_transactionAttributesTable.ParentNode.RemoveChild(_transactionAttributesTable);
					}

					_transactionTabularContainer = null;
					_transactionTransactionComponent = colaboTabularTransactionWebForm.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (_transactionTransactionComponent != null)
					{
						// The component's parent is kept as the point where the imported content
						// will be appended.
						_transactionTabularContainer = _transactionTransactionComponent.ParentNode;
						_transactionTabularContainer.RemoveChild(_transactionTransactionComponent);
					}

					_inputDoc = new XmlDocument();
					if (contentInDisplayMode == "Transaction")
					{
						_transaction = GetTransactionForTabularElement(tabular);
						_inputDoc.LoadXml(_transaction.WebForm.EditableContent);
					}
					else
					{
						_webComponent = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
						if (_webComponent != null)
						{
							_inputDoc.LoadXml(_webComponent.WebForm.EditableContent);
						}
					}

					// Nothing is appended when no TransactionComponent was found, or when no web
					// component is set and _inputDoc stayed empty with a null DocumentElement.
					// Only the first layout table of the source form is imported, as a deep copy.
					if (_transactionTabularContainer != null && _inputDoc.DocumentElement != null)
					{
						_transactionTabularContainer.AppendChild(colaboTabularTransactionWebForm.ImportNode(_inputDoc.SelectSingleNode("//layout/table"), true));
					}
				}

				// XmlNode.RemoveAll clears both the children and the attributes of the
				// placeholder's parent before the child's layout table is imported into it.
				_tabularParent = colaboTabularTransaction.ParentNode;
				_tabularParent.RemoveAll();
				_tabularParent.AppendChild(doc.ImportNode(colaboTabularTransactionWebForm.SelectSingleNode("//layout/table"), true));
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			// Every type other than ParalelTransaction uses the pattern instance's parent; the as
			// cast yields null when that parent is not a Transaction.
			if (tabular.Type != "ParalelTransaction")
			{
				return GetPatternInstance().Parent as Transaction;
			}
			else
			{
				return tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			}
		}

		/// <summary>
		/// Transform SubWorkWith child elements, updating html form in order to include object form as tab content
		/// </summary>
		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			// Each subWorkWith child that has a placeholder in the form gets its
			// BaseGridObjectWebForm layout in place of the placeholder's parent content.
			XmlNode tabNode;
			string webformContent;
			XmlDocument tabWebform;
			XmlNode tabParent;

			foreach (PatternInstanceElement element in m_element.SelectElements(".//subWorkWith"))
			{
				tabNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(element.Attributes.GetPropertyValue<string>("code")) + "']");
				if (tabNode != null)
				{
					webformContent = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), element, GetTemplatesPath(), "BaseGridObjectWebForm");
					webformContent = GetWebFormSource(webformContent);
					tabWebform = new XmlDocument();

					tabWebform.LoadXml(webformContent);
					tabParent = tabNode.ParentNode;
					tabParent.RemoveAll();
					tabParent.AppendChild(doc.ImportNode(tabWebform.SelectSingleNode("//layout/table"), true));
				}
			}
		}
		/// <summary>
		/// Combine the instance, sub work with and tabular variables into the generated object, without repeated names
		/// </summary>
		private void UpdateVariables(WebPanel obj)
		{
			// Collects the inner XML of each child's variables part, with its Part wrapper
			// stripped, so the pieces can be spliced into one document.
			StringBuilder variables = new StringBuilder();

			// Collect Sub Work With Variables
			foreach (PatternInstanceElement element in m_element.SelectElements(".//subWorkWith"))
			{
				variables.Append(new GeneratedObject(element).GetVariablesPartContent(obj).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}

			// Collect tabular variables
			foreach (PatternInstanceElement element in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				variables.Append(GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), element, GetTemplatesPath(), "TabularComponentVariables").Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			}

			string parentVariablesPart = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj);
			// The parent's wrapper is renamed to Variables and the collected children are inserted
			// before its closing tag, so '<Part type=...><Variable Name="A"/></Part>' becomes
			// '<Variables><Variable Name="A"/>...collected...</Variables>'.
			parentVariablesPart = parentVariablesPart.Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>");
			parentVariablesPart = parentVariablesPart.Replace("</Part>", variables.ToString() + "</Variables>");

			// Delete repeated variables
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(parentVariablesPart);
			List<XmlNode> variablesToDelete = new List<XmlNode>();
			List<string> varNames = new List<string>();
			// The first occurrence of a name wins in document order, so the parent's own variables
			// take precedence over subWorkWith ones, which take precedence over tabular ones;
			// "Mode" followed by "MODE" keeps only "Mode". Every Variable node is expected to have
			// a Name attribute.
			foreach (XmlNode variable in doc.SelectNodes("//Variable"))
			{
				string varName = variable.Attributes["Name"].Value;
				if (varNames.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
				{
					variablesToDelete.Add(variable);
				}
				else
				{
					varNames.Add(varName);
				}
			}

			// Removal waits until after the scan so that the node list being walked does not
			// change.
			foreach (XmlNode variable in variablesToDelete)
			{
				variable.ParentNode.RemoveChild(variable);
			}

			VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

			// Add the variables of the tabular transactions and web components
			foreach (PatternInstanceElement element in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				Transaction tabularTransaction = GetTransactionForTabularElement(element);
				// Standard variables are skipped, and a null transaction contributes nothing.
				foreach (Variable variable in (tabularTransaction != null ? tabularTransaction.Variables.Variables.Where(v => !v.IsStandard) : Enumerable.Empty<Variable>()))
				{
					// The double negation skips a variable when any existing one has the same name
					// ignoring case, which keeps names unique after the XML merge.
					if (!obj.Variables.Variables.All(existing => existing.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
					{
						continue;
					}
					// A clone tied to obj.Variables is added instead of the source variable.
					obj.Variables.Variables.Add(variable.Clone(obj.Variables));
				}

				// Web component variables are merged only in WebComponent mode and only when a web
				// component is set, using the same case-insensitive name check.
				if (element.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel _colaboTabularWebComponent = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
					if (_colaboTabularWebComponent != null)
					{
						foreach (Variable variableWebComponent in _colaboTabularWebComponent.Variables.Variables.Where(v => !v.IsStandard))
						{
							if (!obj.Variables.Variables.All(existing => existing.Name.ToLowerInvariant() != variableWebComponent.Name.ToLowerInvariant()))
							{
								continue;
							}
							obj.Variables.Variables.Add(variableWebComponent.Clone(obj.Variables));
						}
					}
				}
			}
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// The absolute //subWorkWith path searches the whole element tree from its root, not
			// only below m_element as the relative .// paths elsewhere do.
			return m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
		}
	}
}
