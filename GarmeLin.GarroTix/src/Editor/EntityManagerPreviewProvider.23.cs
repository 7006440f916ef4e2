/*
 * Builds an in-memory WebPanel that previews an entity-manager pattern element by filling its
 * variables and web form from templates. GetObjectForElement fills variables first, then the web
 * form. The form is rendered against the instance from CreateDummyPatternInstanceFoPreview after
 * its tab URL flags are cleared. Each component placeholder whose controlName matches a
 * subWorkWith or tabular element code is then swapped for that element's rendered table. Variables
 * from the main template, each subWorkWith and each tabular element are merged, duplicate names
 * are dropped, and missing non-standard variables of related transactions and web components are
 * appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{

	/// <summary>
	/// Preview provider whose template path and template names come from the three Get overrides;
	/// m_element, inherited from the base class, is the element whose descendants drive every merge
	/// step below.
	/// </summary>
	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		public EntityManagerPreviewProvider(PatternInstanceElement e)
			: base(e)
		{
		}

		public override string GetTemplatesPath()
		{
			return @"Packages\Patterns\GarroTix\Templates";
		}

		/// <summary>
		/// Template name passed to GetPartContent for the variables part, for the root element and
		/// for each subWorkWith.
		/// </summary>
		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		/// <summary>
		/// Template name for the root web form only; child elements use their own template names.
		/// </summary>
		public override string GetWebFormDKT()
		{
			return "EntityManagerWebForm";
		}

		
		/// <summary>
		/// Variables are filled before the web form, and both steps write into the same new panel
		/// created on the pattern instance's model.
		/// </summary>
		protected override KBObject GetObjectForElement()
		{
			WebPanel obj = new WebPanel(GetPatternInstance().Model);
			
			UpdateVariables(obj);
			UpdateWebForm(obj);
			return obj;
		}

		private void UpdateWebForm(WebPanel obj){
            XmlDocument doc;
	
			// The web form template is rendered against the instance returned here, after
			// UpdateTabsNotIncludedInUrl has cleared its tab flags.
			PatternInstance patternInstance  = CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			UpdateTabsNotIncludedInUrl(patternInstance);
			string source = GetPartContent(obj, obj.WebForm, patternInstance, GetPatternInstanceElement(), GetTemplatesPath(), GetWebFormDKT());
		   	source = GetWebFormSource(source);
			
            doc = new XmlDocument();
			// GetWebFormSource must yield well-formed XML, otherwise LoadXml throws an
			// XmlException.
			doc.LoadXml(source);
		
            // Sub-work-with forms are placed first, then tabular forms, then the caption is set;
            // each step edits the same document before it is serialized back below.
            IncludeSubWorkWithForms(obj, doc);
            IncludeTabularForms(obj, doc);
			UpdateTitleCaption(doc);
	
		    obj.WebForm.EditableContent = doc.OuterXml;
		
		}
		
		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance){
			// Only components with componentDistribution "Tabs" and tabCodeIncludedInURL true are
			// touched. For example, of two Tabs components flagged true and one flagged false, the
			// two are set to false and the third is left as is.
			using (IEnumerator<PatternInstanceElement> tabs = ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components").Where(elem => ((PropertiesObject)elem.Attributes).GetPropertyValue<string>("componentDistribution") == "Tabs" &&
			   ((PropertiesObject)elem.Attributes).GetPropertyValue<bool>("tabCodeIncludedInURL")).GetEnumerator())
			{
			  while (tabs.MoveNext())
			   ((PropertiesObject)tabs.Current.Attributes).SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		
		private void UpdateTitleCaption(XmlDocument doc)
		{
			XmlNode titlenode = default(XmlNode);
			// Caption becomes the element description followed by " - ", so "Customers" gives
			// "Customers - ". A matching textblock is expected to carry a caption attribute.
			titlenode = doc.SelectSingleNode("//textblock[@controlName='SELDAZOPgmDesc']");
			if(titlenode!=null)
				titlenode.Attributes["caption"].Value = ((PropertiesObject)m_element.Attributes).GetPropertyValue<string>("description") + " - " ;
				
				
		}

		
		//Tabular elements
		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			XmlNode componentsNode = null;
			string source = "";
			XmlDocument xTabularSource = null;
			string displayMode =null;
			XmlNode tableAttributesNode =null;
			XmlNode tableTransactionNode =null;
			XmlNode node =null, currentCell =null, componentPlaceHolder =null;
			XmlDocument webFormDoc =null; 
			Transaction tr = default(Transaction);
			WebPanel webObj = null;
			
			// The XPath union picks every general and paralelTransaction descendant; an element
			// whose code has no matching component placeholder in the form is skipped.
			foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				componentsNode = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(((PropertiesObject)tabular.Attributes).GetPropertyValue<string>("code")), "']"));
				if (componentsNode == null)
					continue;

				source = GetPartContent(obj, obj.WebForm, GetPatternInstance(), tabular, GetTemplatesPath(), "TabularComponentWebForm");
				source = GetWebFormSource(source);
				xTabularSource = new XmlDocument();
				xTabularSource.LoadXml(source);
										
				// "Attributes" keeps TableAttributes and drops the transaction placeholder.
				// "Transaction" and "WebComponent" do the reverse and embed a foreign form. Any
				// other value leaves the tabular template unchanged.
				displayMode = ((PropertiesObject)tabular.Attributes).GetPropertyValue<string>("contentInDisplayMode");

				if (displayMode == "Attributes"){
					tableTransactionNode = xTabularSource.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (tableTransactionNode != null)
						tableTransactionNode.ParentNode.RemoveChild(tableTransactionNode);
				}
				else if (displayMode == "Transaction" || displayMode == "WebComponent")
				{
					tableAttributesNode = xTabularSource.SelectSingleNode("//table[@controlName='TableAttributes']");
					if (tableAttributesNode != null)
						tableAttributesNode.ParentNode.RemoveChild(tableAttributesNode);

					// Reset on each pass so a cell found for an earlier element is not reused when
					// this template has no TransactionComponent.
					currentCell = null;
					componentPlaceHolder = xTabularSource.SelectSingleNode("//component[@controlName='TransactionComponent']");
					if (componentPlaceHolder != null)
					{
						currentCell = componentPlaceHolder.ParentNode;
						currentCell.RemoveChild(componentPlaceHolder);
					}

					// Left empty when the web component property is null, so DocumentElement stays
					// null and nothing is embedded.
					webFormDoc = new XmlDocument();
					if (displayMode == "Transaction")
					{
						// The transaction's editable web form is parsed as is; a null transaction
						// here would make the property access throw.
						tr = GetTransactionForTabularElement(tabular);
						webFormDoc.LoadXml(tr.WebForm.EditableContent);
					}
					else
					{
						webObj = ((PropertiesObject)tabular.Attributes).GetPropertyValue<WebPanel>("contentWebComponent");
						if ((KBObject)webObj != (KBObject)null)
							webFormDoc.LoadXml(webObj.WebForm.EditableContent);
					}

					// Only the first layout table of the foreign form is deep-imported into the
					// cell that held the placeholder.
					if (currentCell != null && webFormDoc.DocumentElement != null)
						currentCell.AppendChild(xTabularSource.ImportNode(webFormDoc.SelectSingleNode("//layout/table"), true));
				}

				node = componentsNode.ParentNode;
				// RemoveAll clears both children and attributes of the placeholder's parent before
				// the rendered table is put in its place.
				node.RemoveAll();
				node.AppendChild(doc.ImportNode(xTabularSource.SelectSingleNode("//layout/table"), true));
			}

		}
		
		/// <summary>
		/// "ParalelTransaction" elements use their relatedTransaction property; any other type
		/// falls back to the pattern instance's parent, giving null when that parent is not a
		/// Transaction.
		/// </summary>
		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular){
			Transaction tr = null;
			if (tabular.Type == "ParalelTransaction")
					tr = ((PropertiesObject)tabular.Attributes).GetPropertyValue<Transaction>("relatedTransaction");
			else
				tr = GetPatternInstance().Parent as Transaction;
			
			return tr;
			
		}
		
		//SubWorkWith elements
		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
            XmlNode componentsNode = null;
            string source = "";
            XmlDocument xSubWorkWithSource = null;
            XmlNode parentNode = null;
            
			// Same placeholder swap as for tabular elements, rendered with the
			// BaseGridObjectWebForm template and without display modes.
			foreach (PatternInstanceElement subWorkWith in m_element.SelectElements(".//subWorkWith"))
			{
				
					componentsNode = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(((PropertiesObject)subWorkWith.Attributes).GetPropertyValue<string>("code")), "']"));
					if (componentsNode != null){
						source = GetPartContent(obj, obj.WebForm, GetPatternInstance(), subWorkWith, GetTemplatesPath(), "BaseGridObjectWebForm");
						source = GetWebFormSource(source);
						xSubWorkWithSource = new XmlDocument();
						xSubWorkWithSource.LoadXml(source);
						parentNode = componentsNode.ParentNode;
						parentNode.RemoveAll();
						parentNode.AppendChild(doc.ImportNode(xSubWorkWithSource.SelectSingleNode("//layout/table"), true));
					}
			}
			
		}


		private void UpdateVariables(WebPanel obj)
		{
			string variablesPartContent = GetPartContent(obj, obj.Variables, GetPatternInstance(), GetPatternInstanceElement(), GetTemplatesPath(), GetVariablesDKT());
			var variablesPartContentBuilder = new System.Text.StringBuilder();
		
			//adding Variables
		    foreach (PatternInstanceElement elem in m_element.SelectElements(".//subWorkWith"))
            {
            // The Part wrapper is stripped so only the inner variable XML is appended.
            variablesPartContentBuilder.Append(GetPartContent(obj, obj.Variables, GetPatternInstance(), elem, GetTemplatesPath(), GetVariablesDKT()).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));

            }

		    // Adding Variables from TransactionWebComponent 
			foreach (PatternInstanceElement tabularElement in m_element.SelectElements(".//general | .//paralelTransaction"))
			 {
			 variablesPartContentBuilder.Append(GetPartContent(obj, obj.Variables, GetPatternInstance(), tabularElement, GetTemplatesPath(), "TabularComponentVariables").Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
			 }
            // The root wrapper is renamed and the collected fragments go before its closing tag.
            // For example, "<Part type=\"X\">A</Part>" with collected "BC" becomes
            // "<Variables>ABC</Variables>".
            variablesPartContent = variablesPartContent.Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", variablesPartContentBuilder.ToString() + "</Variables>");
		
            XmlDocument xVariablesPartContent;
            xVariablesPartContent=new XmlDocument();
            xVariablesPartContent.LoadXml(variablesPartContent);

            // The first occurrence of a name wins, compared case-insensitively. If "Code" comes
            // before "CODE", the second node is removed.
            List<string> addedVariableNames = new List<string>();
            List<XmlNode> variablesNodesToRemove = new List<XmlNode>();
            foreach (XmlNode sourceNode in xVariablesPartContent.SelectNodes("//Variable"))
            {
                string varName = sourceNode.Attributes["Name"].Value;
                if (addedVariableNames.Any(addedName => addedName.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    variablesNodesToRemove.Add(sourceNode);
                    continue;
                }

                addedVariableNames.Add(varName);
            }
            
			// Removal waits until after the scan so the selected node list is not changed while it
			// is enumerated.
			foreach (XmlNode node in variablesNodesToRemove)
                node.ParentNode.RemoveChild(node);
			
			// The deduplicated XML is loaded into the panel's variables part before transaction
			// variables are added.
			VariableTransformation.Deserialize<KMString>(xVariablesPartContent.OuterXml, (VariablesPart)obj.Variables);

		    
			foreach (PatternInstanceElement tabularElem in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				// Only non-standard variables are copied, and only when no existing variable has
				// the same lowercase name. This keeps names unique across the template and
				// transaction sources.
				foreach (Variable v in ((VariablesPart)GetTransactionForTabularElement(tabularElem).Variables).Variables.Where(candidate => candidate.IsStandard == false))
				{
					if (((VariablesPart)obj.Variables).Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
						((VariablesPart)obj.Variables).Variables.Add((Variable)v.Clone(obj.Variables));
				}

				// Add variables of the component in display mode web component
				if (((PropertiesObject)tabularElem.Attributes).GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel webPanelWebComponent = ((PropertiesObject)tabularElem.Attributes).GetPropertyValue<WebPanel>("contentWebComponent");
					if ((KBObject)webPanelWebComponent != (KBObject)null)
					{
						foreach (Variable v in ((VariablesPart)webPanelWebComponent.Variables).Variables.Where(candidate => candidate.IsStandard == false))
						{
							if (((VariablesPart)obj.Variables).Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
								((VariablesPart)obj.Variables).Variables.Add((Variable)v.Clone(obj.Variables));
						}
					}
				}
			}
				
		}

		
	}
}
