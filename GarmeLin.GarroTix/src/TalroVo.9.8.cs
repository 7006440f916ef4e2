/*
 * Rewrites an entity manager's XML node during pattern import. It compares the node's
 * parameters/parameter names with a transaction level's primary key, prefixes master page names
 * that are not a keyword value, adds a general component when one is missing, and records a tab's
 * related transaction. The parameter checks match by attribute name only. Every XML edit changes
 * the passed nodes in place.
 */
using System.Runtime.CompilerServices;
using System.Xml;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		#region K2BIEntityServices

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Every level except the root is tried, and the first exact match returns true. A
			// transaction whose only level is the root gives false.
			foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transactionLevel != mainTransactionObject.Structure.Root)
					if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
						return true;
			}
			return false;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Checks that the parameter names and the key names are the same set. The first loop
			// rejects any parameter that names no key attribute, and the second rejects any key
			// attribute with no parameter. For example, parameters {A, B} against key {A} fail in
			// the first loop.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parameterNodes)
				if (transactionLevel.PrimaryKey.Find(delegate(Jalnora.Genexus.Common.Parts.TransactionAttribute att) { return parameterNode.Attributes["name"].Value == att.Name; }) == null)
					return false;
			foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool attributeFound = false;
				foreach (XmlNode parameterNode in parameterNodes)
					if (parameterNode.Attributes["name"].Value == attribute.Name)
					{
						attributeFound = true;
						break;
					}
				if (!attributeFound)
					return false;
			}
			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Only tests that the parameters cover the key, so extra parameters are allowed.
			// Parameters {A, B} against key {A} give true, and an empty key always gives true.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool attributeFound = false;
				foreach (XmlNode parameterNode in parameterNodes)
					if (parameterNode.Attributes["name"].Value == attribute.Name)
					{
						attributeFound = true;
						break;
					}
				if (!attributeFound)
					return false;
			}
			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>")
			{
				if (masterPageNode.Attributes["masterPage"].Value != "<none>")
				{
					masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Nothing is added when a general component already exists. The new element's name is
			// built from the level name, so level "Customer" gives "CustomerGeneral".
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement generalElement = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute descriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute nameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");
				codeAttribute.Value = "General";
				descriptionAttribute.Value = "General";
				nameAttribute.Value = levelElement.Attributes["name"].Value + "General";
				generalElement.Attributes.Append(codeAttribute);
				generalElement.Attributes.Append(descriptionAttribute);
				generalElement.Attributes.Append(nameAttribute);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// An empty string means the tab has no transaction child.
			XmlElement relatedTransaction = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (relatedTransaction != null)
				return GetFullyQualifiedName(relatedTransaction.Attributes["name"].Value);
			return "";
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// XmlAttributeCollection.Append replaces an attribute of the same name, so the tab
			// keeps only one relatedTransaction value.
			XmlAttribute relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);
			setDependency(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
		#endregion
	}
}
