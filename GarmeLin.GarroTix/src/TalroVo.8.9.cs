/*
 * Rewrites a pattern instance XmlDocument in place while it is imported. Condition attributes on
 * action, tab, actionInCombo and modes nodes that consist only of a udp(...) call get " =
 * K2BBoolean.True" appended. An entityManager element is built and attached under the instance
 * node when the document has none, with its caption and description taken from the transaction's
 * name attribute. Parameter and transaction properties are converted partly through inherited
 * helpers, and the instance node's values are copied onto a separate transaction element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Declares no fields; apart from the inherited transaction-name members read in
    /// UpdateTransactionNodeProperties, each method works only on the nodes it is given.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
		/// <summary>
		/// Running this twice appends nothing more: a rewritten value ends in "True" rather than
		/// ")", so neither pattern matches it again.
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string strCondition;
			
			// Matches a bare call such as "udp(&Mode)"; matching is case-sensitive, so
			// "UDP(&Mode)" is left unchanged.
			String pattern1 = @"^udp\(.*\)\s*$";
			// Matches a qualified call that starts with a letter, such as "Tools.udp(&A)"; a
			// leading "&" or digit does not match.
			String pattern2 = @"^([a-z]|[A-Z])\S*\.udp\(.*\)$";
			
			//Replace conditions starting with udp or .udp -> Restrictions\actions in Combobox
			foreach (XmlNode actionNode in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				// A node here without a condition attribute makes the indexer return null and
				// throws, because these loops have no try/catch.
				strCondition = actionNode.Attributes["condition"].Value;
				strCondition = strCondition.Trim();
				// Both branches append the same suffix, so only whether either pattern matches
				// matters. The suffix goes on the untrimmed value: " udp(&A)" becomes " udp(&A) =
				// K2BBoolean.True".
				if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern2))
				{
					actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern1))
				{
					actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}	
			
			//Replace conditions starting with udp or .udp -> Restrictions\actions in Combobox
			foreach (XmlNode tabNode in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				// Tabs follow the same matching rule and have the same exception on a missing
				// condition attribute.
				strCondition = tabNode.Attributes["condition"].Value;
				strCondition = strCondition.Trim();
				if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern2))
				{
					tabNode.Attributes["condition"].Value = tabNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern1))
				{
					tabNode.Attributes["condition"].Value = tabNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			
			//Replace ActionInCombo section
			foreach (XmlNode actionInCombo in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				strCondition = actionInCombo.Attributes["condition"].Value;
				strCondition = strCondition.Trim();
				if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern2))
				{
					actionInCombo.Attributes["condition"].Value = actionInCombo.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern1))
				{
					actionInCombo.Attributes["condition"].Value = actionInCombo.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			
			//Replace Modes section
			foreach (XmlNode mode in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				//Replace Insert section
				try
				{
					// A modes node without this attribute throws NullReferenceException, which the
					// empty catch swallows. The other four condition attributes of the same node
					// are still checked.
					strCondition = mode.Attributes["InsertCondition"].Value;
					strCondition = strCondition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern2))
					{
						mode.Attributes["InsertCondition"].Value = mode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
					else if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern1))
					{
						mode.Attributes["InsertCondition"].Value = mode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{

				}
				
				//Replace Update section
				try
				{
					strCondition = mode.Attributes["UpdateCondition"].Value;
					strCondition = strCondition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern2))
					{
						mode.Attributes["UpdateCondition"].Value = mode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
					else if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern1))
					{
						mode.Attributes["UpdateCondition"].Value = mode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{

				}
				
				//Replace Delete section
				try
				{
					strCondition = mode.Attributes["DeleteCondition"].Value;
					strCondition = strCondition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern2))
					{
						mode.Attributes["DeleteCondition"].Value = mode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
					else if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern1))
					{
						mode.Attributes["DeleteCondition"].Value = mode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{

				}
				
				//Replace Display Section
				try
				{
					strCondition = mode.Attributes["DisplayCondition"].Value;
					strCondition = strCondition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern2))
					{
						mode.Attributes["DisplayCondition"].Value = mode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
					else if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern1))
					{
						mode.Attributes["DisplayCondition"].Value = mode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{

				}
				
				//Replace Report Section
				try
				{
					strCondition = mode.Attributes["ReportCondition"].Value;
					strCondition = strCondition.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern2))
					{
						mode.Attributes["ReportCondition"].Value = mode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
					else if (System.Text.RegularExpressions.Regex.IsMatch(strCondition, pattern1))
					{
						mode.Attributes["ReportCondition"].Value = mode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{

				}
			}
		}
		
		/// <summary>
		/// The guard makes this a no-op when an entityManager element exists anywhere in the
		/// document.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string strEMDescription="";
		
		    //Add General component
			if(instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) == null)
			{
				// The text after the first ':' is kept and its last character dropped. For
				// example, "x:Customer]" gives "Customer". With no ':', IndexOf gives -1, so the
				// whole name is kept minus its last character.
				strEMDescription = instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
				strEMDescription = strEMDescription.Substring(strEMDescription.IndexOf(':') + 1);
				// If nothing follows the ':', Remove(-1) throws ArgumentOutOfRangeException; a
				// missing transaction node throws earlier.
				strEMDescription = strEMDescription.Remove(strEMDescription.Length - 1);
				
				XmlNode generalNode; 
				XmlAttribute generalNodeName; 
				XmlAttribute generalNodeCode; 
				XmlAttribute generalNodeDescription; 
				
			    // Builds the single default component, which is named "<default>" and has the code
			    // and description "General".
			    generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			    generalNodeName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				// Value is stored as literal text, so the angle brackets are escaped once
				// when the document is written out.
				generalNodeName.Value = "<default>";
			    generalNodeCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
					generalNodeCode.Value = "General";
			    generalNodeDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
					generalNodeDescription.Value = "General";
						generalNode.Attributes.Append(generalNodeName);
						generalNode.Attributes.Append(generalNodeCode);
						generalNode.Attributes.Append(generalNodeDescription);
					
				//Add new EntityManager structure
				XmlNode entityManagerNode;
				XmlNode componentsNode;
				
				entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				
				// The nesting is entityManager, then components, then general. It is assembled
				// detached and attached to the document only at the end.
				componentsNode.AppendChild(generalNode);
				entityManagerNode.AppendChild(componentsNode);
				
				
				
				XmlAttribute  EMPropertiesName; 
				XmlAttribute  EMPropertiesBackToWorkWith; 
				XmlAttribute  EMPropertiesMasterPage; 
				XmlAttribute EMPropertiesCaption; 
				XmlAttribute  EMPropertiesDescription; 
								
			    EMPropertiesName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
					// The master page uses the same "<default>" literal as the name.
					EMPropertiesName.Value = "<default>";
			    EMPropertiesBackToWorkWith = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
					EMPropertiesBackToWorkWith.Value = "True";
			    EMPropertiesMasterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
					EMPropertiesMasterPage.Value = "<default>";
			    EMPropertiesCaption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
					// The caption and description both come from the derived transaction text.
					EMPropertiesCaption.Value = strEMDescription;
			    EMPropertiesDescription  = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
					EMPropertiesDescription.Value = strEMDescription;
						
						entityManagerNode.Attributes.Append(EMPropertiesName);
						entityManagerNode.Attributes.Append(EMPropertiesBackToWorkWith);
						entityManagerNode.Attributes.Append(EMPropertiesMasterPage);
						entityManagerNode.Attributes.Append(EMPropertiesCaption);
						entityManagerNode.Attributes.Append(EMPropertiesDescription);
						
				// The new element is appended to the first instance node; if the document has
				// none, SelectSingleNode returns null and this throws.
				instanceFile.DocumentElement.SelectSingleNode("//instance").AppendChild(entityManagerNode);
			}
		}
	
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same inherited name/basedOn fix is applied to parameters under view, selection
			// and tab nodes, in that order.
			FixVariableBasedOnProperty((System.Xml.XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((System.Xml.XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((System.Xml.XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
		}
		
		/// <summary>
		/// XmlAttributeCollection.Append removes any attribute that has the same name and adds the
		/// new one at the end. Calling this again therefore replaces the value instead of
		/// duplicating the attribute.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{	
			XmlAttribute currentAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			currentAttribute.Value = attributeValue;
            currentNode.Attributes.Append(currentAttribute);
		}
		
		public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
			// Only two normalized phrases are mapped: "go to view" becomes "EntityManager" and
			// "continue in transaction" becomes "Return to Caller". Any other value passes through
			// unchanged. A missing attribute throws.
			if(GenericProperty.NormalizeString(instanceNode.Attributes[property].Value) == "go to view")
				return "EntityManager";
			else if(GenericProperty.NormalizeString(instanceNode.Attributes[property].Value) == "continue in transaction")
				return "Return to Caller";
			else
				return instanceNode.Attributes[property].Value;
        }
		
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
			// Both legacy values are rewritten on the instance node itself, so the source document
			// is changed as well as the transaction element.
			if(instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if(instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				// Only the "Do not update" case logs a warning; the K2BWW style is replaced
				// without one.
				this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// Because Append replaces an attribute with the same name, any existing name attribute
			// on the transaction element becomes "transaction".
			AppendAttributeWithValue(transactionNode, "name", "transaction");
			// The knowledge-base name is written before FixObjectReference runs, so that call
			// reads the overridden value whenever the two names differ.
			if(mainTransactionInKBName != mainTransactionName)
				transactionNode.SetAttribute("transaction", mainTransactionInKBName);
			this.FixObjectReference(transactionNode, "transaction", ObjClass.Transaction);
			// This copies the value as already rewritten above, so the transaction element never
			// receives "Apply K2BWW Style" or "Do not update".
			this.AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			this.AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			this.AppendChildNodeFromProperty(instanceNode, transactionNode, "parameters");
			// Each navigation attribute goes through AfterNavigationValue, so the legacy phrases
			// are stored in their mapped form.
			this.AppendAttributeWithValue(transactionNode, "afterInsert", this.AfterNavigationValue(instanceNode, "afterInsert"));
			this.AppendAttributeWithValue(transactionNode, "afterUpdate", this.AfterNavigationValue(instanceNode, "afterUpdate"));
			this.AppendAttributeWithValue(transactionNode, "afterDelete", this.AfterNavigationValue(instanceNode, "afterDelete"));
        }
    }
}
