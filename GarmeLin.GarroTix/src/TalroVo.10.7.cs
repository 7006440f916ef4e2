/*
 * Converts parts of imported pattern XML for transactions and their levels. It compares an entity
 * manager's parameters/parameter names with a transaction level's primary key, adds a prefix to
 * master page names, adds a default general component, and stores a tab's transaction as a
 * relatedTransaction attribute. Each method changes the passed nodes in place inside their owning
 * document. Name resolution and reference checking come from the PatternImportHelper base class.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Web.Resources;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Environment;
using Artech.Genexus.Common.Parts.Web;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Helpers;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when the names match in both directions: every parameter is a key
		/// attribute and every key attribute is a parameter. Duplicates are not counted, so
		/// parameters A, A still match key A. A node with no parameters matches only a level with
		/// an empty key.
		/// </summary>
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList levelKeyNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in levelKeyNodeList)
			{
				// A parameter with no name attribute throws NullReferenceException here.
				if (transactionLevel.PrimaryKey.Find((TransactionAttribute xpKey) => xpKey.DataItemName == parameterNode.Attributes["name"].InnerText) == null)
				{
					return false;
				}
			}
			foreach (TransactionAttribute areaKey in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in levelKeyNodeList)
				{
					if (parameterNode.Attributes["name"].InnerText == areaKey.DataItemName)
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

		/// <summary>
		/// Checks one direction only, so extra parameters are allowed. Parameters A, B, C with key
		/// A, B gives true; key A, D gives false.
		/// </summary>
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList levelKeyNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute areaKey in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in levelKeyNodeList)
				{
					if (parameterNode.Attributes["name"].InnerText == areaKey.DataItemName)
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
			if (masterPageNode.Attributes["masterPage"].InnerText == "<none>")
				return;

			if (masterPageNode.Attributes["masterPage"].InnerText == "<default>")
				return;

			// Any other value gets an H prefix, so Main becomes HMain.
			masterPageNode.Attributes["masterPage"].InnerText = string.Format("H{0}", masterPageNode.Attributes["masterPage"].InnerText);
		}

		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Returning early keeps a second general component from being added.
			if (entityManagerNode.SelectSingleNode("components/general") != null)
				return;
			XmlElement general = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("general");

			XmlAttribute code = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("code");

			//The description attr must be generated in General node
			XmlAttribute description = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("description");

			XmlAttribute attribute = (XmlAttribute)entityManagerNode.OwnerDocument.CreateAttribute("name");

			code.InnerText = "General";
			description.InnerText = "General";
			// A level named Customer gives the name CustomerGeneral.
			attribute.InnerText = string.Format("{0}General", levelElement.Attributes["name"].InnerText);

			general.Attributes.Append(code);
			general.Attributes.Append(description);
			general.Attributes.Append(attribute);
			// A components child must already exist; otherwise SelectSingleNode returns null and
			// AppendChild throws.
			entityManagerNode.SelectSingleNode("components").AppendChild(general);
		}

		public string GetTabTransactionName(XmlElement tabElement)
		{ 
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionElement != null)
			{
				return ResolveImportObjectName(transactionElement.Attributes["name"].InnerText); 
			}
			// When the tab has no transaction child, the result is the empty string.
			return ""; 
		}

		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute tabRelatedTransactionAttribute = (XmlAttribute)entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			tabRelatedTransactionAttribute.InnerText = transactionName;
			// XmlAttributeCollection.Append replaces any existing relatedTransaction attribute, so
			// calling this again overwrites the value.
			entityManagerTab.Attributes.Append(tabRelatedTransactionAttribute);
			// Runs after the append, so the base-class check reads the value just set.
			InvalidRefenceTabRelatedTransaction(entityManagerTab, "relatedTransaction", Jalnora.Genexus.Common.ObjClass.Transaction);
		}
	}
}
