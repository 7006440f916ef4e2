/*
 * Compares and edits import XML for entity manager nodes, checking their parameters against a
 * transaction level's primary key and managing related transaction references, building on
 * PatternImportHelper. Parameter checks read the "parameters/parameter" children by their name
 * attribute. The other methods add a general component node or an attribute to a tab element in
 * the same owner document.
 */
using System;
using System.Linq;
using System.Xml;
using Jalnora.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Packages.Patterns.Custom;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		// entity/tabs/tab/parameters/parameter
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parametersNodes = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (XmlNode node in parametersNodes)
			{
				XmlNode parameter = node;
				if (transactionLevel.PrimaryKey.Find(pkAttribute => pkAttribute.Name == parameter.Attributes["name"].InnerText) == null)
					return false;
			}

			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				XmlNode parameterNode = null;

				foreach (XmlNode node in parametersNodes)
				{
					if (node.Attributes["name"].InnerText == attribute.Name)
					{
						parameterNode = node;
						break;
					}
				}

				if (parameterNode == null)
					return false;
			}

			return true;
		}

		/// <summary>
		/// This is a subset check only: extra parameters are allowed, so key {A} with parameters
		/// {A,B} passes, and an empty key always returns true.
		/// </summary>
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parametersNodes = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool parameterFounded = false;

				foreach (XmlNode node in parametersNodes)
				{
					if (node.Attributes["name"].InnerText == attribute.Name)
					{
						parameterFounded = true;
						break;
					}
				}

				if (!parameterFounded)
					return false;
			}

			return true;
		}

		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].InnerText.Equals("<none>"))
			{
				masterPageNode.Attributes["masterPage"].InnerText = Regex.Replace(masterPageNode.Attributes["masterPage"].InnerText, "H", "^None");
			}
			else if (masterPageNode.Attributes["masterPage"].InnerText.Equals("<default>"))
			{
				masterPageNode.Attributes["masterPage"].InnerText = Regex.Replace(masterPageNode.Attributes["masterPage"].InnerText, "H", "^Default");
			}
		}

		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{

			// Because of this check, repeated calls add at most one general node. A "components"
			// child must already exist, since the append below uses it without a null check.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement generalElement = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute code = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute description = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute name = entityManagerNode.OwnerDocument.CreateAttribute("name");

				code.InnerText = "General";
				description.InnerText = "General";
				// A level named Customer yields CustomerGeneral.
				name.InnerText = levelElement.Attributes["name"].InnerText + "General";

				generalElement.Attributes.Append(code);
				generalElement.Attributes.Append(description);
				generalElement.Attributes.Append(name);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
			}
		}

		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			// Returns an empty string when the tab has no transaction child.
			return transactionElement == null ? "" : GetModelElementNameFromReference(transactionElement.Attributes["name"].InnerText);
		}

		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relatedTransaction = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransaction.InnerText = transactionName;
			// XmlAttributeCollection.Append replaces any existing relatedTransaction attribute
			// rather than adding a second one.
			entityManagerTab.Attributes.Append(relatedTransaction);
			NormalizeReferences(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
