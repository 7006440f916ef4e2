/*
 * Checks and edits an entity manager's XML while pattern instance data is imported. Two checks
 * compare its parameters/parameter names with a transaction level's primary key. The other methods
 * prefix custom master page names, add a default general component when it is absent, and read or
 * set a tab's related transaction. The methods keep no state of their own: each works only on the
 * nodes it is given and their owner document.
 */
using Jalnora.Common.Helpers.Structure;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils.UI;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

namespace GarmeLin.GarroTix
{
	#region TalroVo Class

	//Helper methods used to deploy the Knowledge parts from a pattern instance

	internal class TalroVo : PatternImportHelper
	{
		#region Private methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Equality is tested in both directions. Duplicate names are not counted, so
			// parameters {A, A} still equal key {A}.
			XmlNodeList parameterNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			// Work report worker validate and update only works when both levels are equals.
			foreach (XmlNode parameterNode in parameterNodeList)
			{
				// Find returns null when no key attribute has this parameter's name, so an extra
				// parameter makes the sets differ.
				if (transactionLevel.PrimaryKey.Find((key) => key.Name == parameterNode.Attributes["name"].InnerText) == null)
					return false;
			}
			// This second pass catches key attributes that have no matching parameter.
			foreach (TransactionAttribute attr in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameterNodeList)
				{
					if (parameterNode.Attributes["name"].InnerText == attr.Name)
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameterNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			// Only the key side is checked, so extra parameters are allowed: parameters {A, B}
			// contain key {A} and give true. An empty key always gives true.
			foreach (TransactionAttribute attr in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameterNodeList)
				{
					if (parameterNode.Attributes["name"].InnerText == attr.Name)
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].InnerText != "<default>" && masterPageNode.Attributes["masterPage"].InnerText != "<none>")
				masterPageNode.Attributes["masterPage"].InnerText = "H" + masterPageNode.Attributes["masterPage"].InnerText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			XmlElement componentsElement;
			XmlAttribute codeAttribute;
			XmlAttribute descriptionAttribute;
			XmlAttribute nameAttribute;

			// The element is added only when missing, so repeated calls add at most one general
			// component.
			if ((entityManagerNode.SelectSingleNode("components/general") == null))
			{
				componentsElement = entityManagerNode.OwnerDocument.CreateElement("general");
				codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
				descriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
				nameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");

				codeAttribute.InnerText = "General";
				descriptionAttribute.InnerText = "General";
				// The name joins the level name with "General", so level "Invoice" gives
				// "InvoiceGeneral".
				nameAttribute.InnerText = levelElement.Attributes["name"].InnerText + "General";

				componentsElement.Attributes.Append(codeAttribute);
				componentsElement.Attributes.Append(descriptionAttribute);
				componentsElement.Attributes.Append(nameAttribute);

				entityManagerNode.SelectSingleNode("components").AppendChild(componentsElement);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			var transactionImportData = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionImportData != null)
			{
				return GetTransactionName(transactionImportData.Attributes["name"].InnerText);
			}
			// A tab without a transaction child yields an empty string.
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relatedTransactionAttribute;
			relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.InnerText = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);
			// The attribute is appended before this call, which receives that attribute's name.
			CreateRelatedTransaction(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}

		#endregion
	}

	#endregion

}
