/*
 * Helpers that adjust an imported pattern instance's XML. Two checks compare an entity manager's
 * "parameters/parameter" names with a transaction level's primary key, and one prefixes a master
 * page name. One adds a "general" component when it is absent, and two read and set a tab's
 * transaction reference. The methods share no state: each works on the nodes passed in and creates
 * new nodes through their owner document.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Serializers;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when parameter names and primary-key attribute names match as sets.
		/// Every parameter must name a key attribute, and every key attribute must appear as a
		/// parameter. Duplicates are not counted, so parameters A, A against key A give true.
		/// </summary>
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList results = entityManagerNode.SelectNodes("parameters/parameter");

			foreach(XmlNode parameterNode in results)
			{
				if(transactionLevel.PrimaryKey.Find(levelAttribute => levelAttribute.Name.ToString() == parameterNode.Attributes["name"].InnerText) == null)
					return false;
			}

			foreach(TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach(XmlNode parameterNode in results)
				{
					if(parameterNode.Attributes["name"].InnerText == attribute.Name.ToString())
					{
						found = true;
						break;
					}
				}

				if(!found)
					return false;

			}
			return true;
		}

		/// <summary>
		/// One-way form of the check above, so extra parameters are allowed. Parameters A, B
		/// against key A give true, but against key A, C they give false.
		/// </summary>
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList results = entityManagerNode.SelectNodes("parameters/parameter");

			foreach(TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach(XmlNode parameterNode in results)
				{
					if(parameterNode.Attributes["name"].InnerText == attribute.Name.ToString())
					{
						found = true;
						break;
					}
				}

				if (!found)
					return false;

			}
			return true;
		}

		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
		}

		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Does nothing if a general component already exists. Otherwise the new element's name
			// is built from the level's name, so level "Customer" gives "CustomerGeneral".
			if(entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement levelPartNode = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("general");

				XmlAttribute attributeCode = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("code");
				attributeCode.Value = "General";
				levelPartNode.Attributes.Append(attributeCode);

				XmlAttribute attribute = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("description");
				attribute.Value = "General";
				levelPartNode.Attributes.Append(attribute);

				XmlAttribute attributeName = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("name");
				attributeName.Value = levelElement.Attributes["name"].Value + "General";
				levelPartNode.Attributes.Append(attributeName);

				entityManagerNode.SelectSingleNode("components").AppendChild(levelPartNode);
			}
		}
		
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			// A tab with no transaction child yields an empty name.
			if(transactionElement != null)
				return GetObjectIdentifier(transactionElement.Attributes["name"].InnerText).Name;
			return "";
		}
	
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute attribute = (XmlAttribute)entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			attribute.Value = transactionName;
			entityManagerTab.Attributes.Append(attribute);
			// ConvertTransactionName is handed the attribute name added just above, so this call
			// has to come after the append.
			ConvertTransactionName(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
