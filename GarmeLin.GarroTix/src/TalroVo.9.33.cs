/*
 * Converts an entity manager XML node, and the tabs under it, into the components layout of the
 * pattern instance, working on the XML in place. ConvertEntityManagerNode is the entry point. It
 * compares the node's parameters with the primary keys of the main transaction's levels to decide
 * whether to drop the parameters, keep them, or copy them into tabs. Each tab is then sent to a
 * converter chosen by its type, and a general component is added if none exists. The private
 * helpers do the key comparisons, and the public helpers let other converters look up a tab's
 * transaction or record it on a tab.
 */
using System;
using System.Linq;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.ExtendedRules;

using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			// Keeps the instance name on the node itself so it stays with the converted XML.
			XmlAttribute originalInstanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			originalInstanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(originalInstanceNameAtt);
			
			this.ConvertPropertyValue(entityManagerNode, "caption");
			
			this.ConvertMasterPageProperty(entityManagerNode);
			
			if(entityManagerNode != null)
			{
				// A caption that names an existing model attribute is moved into captionAtt and
				// resolved as an attribute reference. Any other text goes into captionValue as
				// literal text. In both cases the caption element is emptied.
				if(Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, entityManagerNode.SelectSingleNode("caption").InnerText) != null)
				{
					XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttribute.Value = entityManagerNode.SelectSingleNode("caption").InnerText;
					entityManagerNode.Attributes.Append(captionAttribute);
					entityManagerNode.SelectSingleNode("caption").InnerText = string.Empty;
					this.CopyAttValueToValueProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValueAttribute.Value = entityManagerNode.SelectSingleNode("caption").InnerText;
					entityManagerNode.Attributes.Append(captionValueAttribute);
					entityManagerNode.SelectSingleNode("caption").InnerText = string.Empty;
				}
				
				this.RenameProperty(entityManagerNode, "backToSelection", "backToWorkWith");
				
				// Assumes the main object is a Transaction; the cast throws otherwise.
				Transaction mainTransactionObject = (Transaction)this._mainTransactionObject;
				
				bool removeParameters = true;
				bool generateCaption = false;
				bool generateGeneralTabs = false;
				
				// Subordinate levels, and parameters that match a subordinated level's key, keep
				// their parameters and also pass them on to tabs. Parameters that match the root
				// key exactly are removed. All other parameters are kept, and an error is logged
				// when they do not cover the root key.
				if(isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					removeParameters = false;
					generateCaption = true;
					generateGeneralTabs = true;
				}
				else if(!this.EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					// Reached only when the parameters differ from the root key, so a true result
					// here means the parameters are a strict superset of the key.
					if(!this.EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						this.LogInstanceError(entityManagerNode, message);
						this.LogWarning(string.Concat(message, "EntityManager: ", entityManagerNode.SelectSingleNode("name").InnerText));
					}
					
					removeParameters = false;
				}
				
				if(removeParameters)
					this.RemoveNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				
				if(generateGeneralTabs)
				{
					XmlAttribute useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAtt.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAtt);
				}
				
				bool useParameterToCaption = false;
				
				// useParameterToCaption is ORed across the tabs and passed into each tabular
				// conversion. Once any tab sets it, later tabs receive true.
				foreach(XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					//Copy entity manager parameters to tabs without parameters
					if(generateCaption && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode tabParamsNode = tabNode.SelectSingleNode("parameters");
						
						if(tabParamsNode == null)
						{
							tabParamsNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(tabParamsNode);
						}
						
						foreach(XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							tabParamsNode.AppendChild(parameterNode.Clone());
						}
					}
					
					// Type matching ignores case. Tabs of any other type are left unconverted.
					if(tabNode.SelectSingleNode("type").InnerText.ToLower() == "tabular")
						useParameterToCaption = this.ConvertTabularNode(levelElement, (XmlElement)tabNode, false, useParameterToCaption) || useParameterToCaption;
					else if(tabNode.SelectSingleNode("type").InnerText.ToLower() == "grid")
						this.ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					else if(tabNode.SelectSingleNode("type").InnerText.ToLower() == "defaultgrid")
					{
						// Default grid tabs get their default-grid conversion and then the same
						// conversion as plain grid tabs.
						this.ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						this.ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if(tabNode.SelectSingleNode("type").InnerText.ToLower() == "userdefined" ||
						tabNode.SelectSingleNode("type").InnerText.ToLower() == "referencedtab")
					{
						this.ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}
			
			// The general-node step below looks up a components child and appends to it, so it
			// runs after this call on the tabs section.
			this.ConvertPropertySection((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			
			//Generate general node
			this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			
			// The node as a whole is converted last, after its tabs and the general node are in
			// place.
			this.ConvertPropertySection(entityManagerNode, "entityManager");
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Returns true at the first level subordinated to the root whose key equals the
			// parameter names. Returns false when there is no such level or no parameters match.
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if(level.IsSubordinatedTo(mainTransactionObject.Structure.Root))
				{
					if(this.EntityManagerParametersEqualToLevel(entityManagerNode, level))
						return true;						
				}
			}
			
			return false;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Checks set equality by name: every parameter must be a key attribute, and every key
			// attribute must be a parameter. Example: parameters {CustomerId} against key
			// {CustomerId, OrderId} pass the first loop but fail the second on OrderId. No
			// parameters and an empty key gives true.
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
			
			foreach(XmlNode parameterNode in parameters)
			{
				if(transactionLevel.PrimaryKey.Find(att => att.Name == parameterNode.SelectSingleNode("name").InnerText) == null)
					return false;
			}
			
			foreach(Jalnora.Genexus.Common.Parts.TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool foundInParameters = false;
				foreach(XmlNode parameterNode in parameters)
				{
					if(parameterNode.SelectSingleNode("name").InnerText == attribute.Name)
					{
						foundInParameters =  true;
						break;
					}
				}
				
				if(!foundInParameters)
					return false;
			}
			
			return true;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{	
			// Checks only that each key attribute appears among the parameters, so extra
			// parameters are allowed. An empty key gives true.
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
			
			foreach(Jalnora.Genexus.Common.Parts.TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool attributeFound = false;
					
				foreach(XmlNode parameterNode in parameters)
				{
					if(parameterNode.SelectSingleNode("name").InnerText == attribute.Name)
					{
						attributeFound = true;
						break;
					}
				}
				
				if(!attributeFound)
					return false;
			}
			
			return true;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			string masterPage = masterPageNode.SelectSingleNode("masterPage").InnerText;
			
			// The two placeholder values are left as they are. Any other name gets an H prefix;
			// for example, Main becomes HMain.
			if(masterPage == "<default>" || masterPage == "<none>")
			{
				return;
			}
			
			masterPageNode.SelectSingleNode("masterPage").InnerText = "H" + masterPageNode.SelectSingleNode("masterPage").InnerText;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Requires a components child to exist, since the append below uses it without a null
			// check. An existing general component is left untouched.
			if(entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement general = entityManagerNode.OwnerDocument.CreateElement("general");
				
				XmlAttribute codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute descriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute nameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");
				
				codeAttribute.Value = "General";
				descriptionAttribute.Value = "General";
				// The name is the level name followed by General; for example, level Order gives
				// OrderGeneral.
				nameAttribute.Value = string.Concat(levelElement.SelectSingleNode("name").InnerText, "General");
				
				general.Attributes.Append(codeAttribute);
				general.Attributes.Append(descriptionAttribute);
				general.Attributes.Append(nameAttribute);
				
				entityManagerNode.SelectSingleNode("components").AppendChild(general);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// Returns an empty string when the tab has no transaction element. Otherwise the
			// transaction name goes through AddK2BToTransactionName.
			XmlElement tabTransaction = (XmlElement)tabElement.SelectSingleNode("transaction");
			if(tabTransaction != null)
				return this.AddK2BToTransactionName(tabTransaction.SelectSingleNode("name").InnerText);
				
			return "";
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// The name is stored as an attribute first and then resolved as a Transaction
			// reference into the value property. This follows the same pattern used for
			// captionAtt.
			XmlAttribute attribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			
			attribute.Value = transactionName;
			entityManagerTab.Attributes.Append(attribute);
			
			this.CopyAttValueToValueProperty(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
