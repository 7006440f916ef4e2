/*
 * Helpers for importing pattern XML into transaction structures. Some compare an entity manager's
 * parameter list with a transaction level's primary key, matching by attribute name only. Others
 * rewrite a master page value, add a missing general component, and read or set a tab's
 * transaction reference. New nodes are always created from the owner document of the node they are
 * added to.
 */
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common.Parts;
namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when the parameter names and the key attribute names form the same
		/// set. For example, parameters {A,B} against key {A} fails on B. Repeated names are not
		/// counted, so {A,A} against {A} passes.
		/// </summary>
		bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parameters)
			{
				if (transactionLevel.PrimaryKey.Find(attribute => attribute.Name == parameterNode.Attributes["name"].Value) == null)
					return false;
			}
			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool attributeFound = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (parameterNode.Attributes["name"].Value == attribute.Name)
					{
						attributeFound = true;
						break;
					}
				}
				if (!attributeFound)
					return false;
			}
			return true; 
		}

		/// <summary>
		/// This is a weaker check in which extra parameters are allowed, so {A,B} against key {A}
		/// returns true. An empty key always returns true.
		/// </summary>
		bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (parameterNode.Attributes["name"].Value == attribute.Name)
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

		void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// The two special values are kept unchanged, and any other name gets an "H" prefix, so
			// "Main" becomes "HMain".
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>") 
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value; 
			}
		}

		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Adding the node only when it is absent keeps repeated calls from creating
			// duplicates. A components element must already exist.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement generalComponentAx;
				XmlAttribute codeNode, descriptionNode, nameNode;
				generalComponentAx = entityManagerNode.OwnerDocument.CreateElement("general");
				codeNode = entityManagerNode.OwnerDocument.CreateAttribute("code");
				descriptionNode = entityManagerNode.OwnerDocument.CreateAttribute("description");
				nameNode = entityManagerNode.OwnerDocument.CreateAttribute("name");
				codeNode.Value = "General";
				descriptionNode.Value = "General";
				// A level named "Customer" yields "CustomerGeneral".
				nameNode.Value = levelElement.Attributes["name"].Value + "General";
				generalComponentAx.Attributes.Append(codeNode);
				generalComponentAx.Attributes.Append(descriptionNode);
				generalComponentAx.Attributes.Append(nameNode);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalComponentAx);
			}
		}

		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionNode = (XmlElement) tabElement.SelectSingleNode("transaction");
			// A tab without a transaction child yields an empty string rather than null.
			if (transactionNode != null)
				return RefReplacer(transactionNode.Attributes["name"].Value);
			return "";
		}

		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relatedTransactionNode;
			relatedTransactionNode = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionNode.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionNode);
			// The raw name is appended first so that ConvertReference can act on the attribute
			// just added, using the Transaction class.
			ConvertReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
