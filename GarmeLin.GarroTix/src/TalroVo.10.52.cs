/*
 * Helpers for a pattern import that read and edit entity manager XML nodes. Two of them compare an
 * entity manager's parameter names with a transaction level's primary key attributes, one exactly
 * and one as a subset. The others prefix a master page value, add a default general component when
 * none exists, and read or set the transaction a tab refers to through the inherited GetObjectName
 * and ConvertObjectReference.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{

	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (XmlNode parameterNode in parameters)
			{
				// The first loop rejects any parameter not found in the key and the second rejects
				// any key attribute missing from the parameters, so names must match as sets;
				// parameters {A, A} against key {A} returns true, while {A, B} against {A} returns
				// false.
				if (transactionLevel.PrimaryKey.Find(keyAttribute => keyAttribute.Name == parameterNode.Attributes["name"].Value) == null)
				{
					return false;
				}
			}

			foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (parameterNode.Attributes["name"].Value == transactionAttribute.Name)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");

			// Only checks one direction, so extra parameters are allowed; an empty key returns
			// true.
			foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (parameterNode.Attributes["name"].Value == transactionAttribute.Name)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// The two placeholder values are kept as they are; any other value gains an "H"
			// prefix, so "Main" becomes "HMain", and a second call would make it "HHMain".
			if (masterPageNode.Attributes["masterPage"].Value != "<default>"
				&& masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Returning early means repeated calls add at most one general element.
			if (entityManagerNode.SelectSingleNode("components/general") != null)
			{
				return;
			}

			XmlElement generalElement = entityManagerNode.OwnerDocument.CreateElement("general");
			XmlAttribute codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
			XmlAttribute descriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
			XmlAttribute nameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");

			codeAttribute.Value = "General";
			descriptionAttribute.Value = "General";
			// For a level named "Customer" this gives "CustomerGeneral".
			nameAttribute.Value = levelElement.Attributes["name"].Value + "General";

			generalElement.Attributes.Append(codeAttribute);
			generalElement.Attributes.Append(descriptionAttribute);
			generalElement.Attributes.Append(nameAttribute);

			// A components child must already exist, or SelectSingleNode returns null and this
			// call throws.
			entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionElement != null)
			{
				return this.GetObjectName(transactionElement.Attributes["name"].Value);
			}
			// An empty string, not null, signals a tab without a transaction child.
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.Value = transactionName;
			// XmlAttributeCollection.Append replaces any existing attribute of the same name, so
			// the tab keeps a single relatedTransaction.
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);
			this.ConvertObjectReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
