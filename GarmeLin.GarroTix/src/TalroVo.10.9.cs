/*
 * Supports a pattern import by checking an entity manager node's parameters/parameter names
 * against transaction level primary keys, and by editing that XML in place. Names are compared
 * with StrUtil.StrCmp. One check requires parameters and key attributes to cover each other, and
 * one only requires the parameters to cover the key. A third applies the two-way check to each
 * non-root level. The other methods prefix a master page value, add a components/general element
 * once, and read or record a tab's related transaction.
 */
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Returns true at the first non-root level whose key matches, so the root level's own
			// key never counts here.
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, level))
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// The two loops together test set equality of names. Duplicates do not count:
			// parameters A, A against key A match, while parameter A against key A, B fails in the
			// second loop.
			XmlNodeList xmlNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in xmlNodeList)
			{
				if (transactionLevel.PrimaryKey.Find(attribute => StrUtil.StrCmp(parameterNode.Attributes["name"].Value, attribute.Name)) == null)
				{
					return false;
				}
			}
			foreach (TransactionAttribute current in transactionLevel.PrimaryKey)
			{
				bool flag = false;
				foreach (XmlNode parameterNode in xmlNodeList)
				{
					if (StrUtil.StrCmp(parameterNode.Attributes["name"].Value, current.Name))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Only the key side is checked, so extra parameters beyond the key attributes are
			// allowed.
			XmlNodeList xmlNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute current in transactionLevel.PrimaryKey)
			{
				bool flag = false;
				foreach (XmlNode parameterNode in xmlNodeList)
				{
					if (StrUtil.StrCmp(parameterNode.Attributes["name"].Value, current.Name))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// The early return means repeated calls add at most one general component.
			if (entityManagerNode.SelectSingleNode("components/general") != null)
			{
				return;
			}
			XmlElement xmlElement = entityManagerNode.OwnerDocument.CreateElement("general");
			XmlAttribute xmlAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
			XmlAttribute xmlAttribute2 = entityManagerNode.OwnerDocument.CreateAttribute("description");
			XmlAttribute xmlAttribute3 = entityManagerNode.OwnerDocument.CreateAttribute("name");
			xmlAttribute.Value = "General";
			xmlAttribute2.Value = "General";
			// The name is the level element's name with General appended; for example, Customer
			// gives CustomerGeneral.
			xmlAttribute3.Value = levelElement.Attributes["name"].Value + "General";
			xmlElement.Attributes.Append(xmlAttribute);
			xmlElement.Attributes.Append(xmlAttribute2);
			xmlElement.Attributes.Append(xmlAttribute3);
			entityManagerNode.SelectSingleNode("components").AppendChild(xmlElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionElement != null)
			{
				return TransactionNameFromExternal(transactionElement.Attributes["name"].Value);
			}
			// An empty string stands for a tab with no transaction child element.
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute xmlAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			xmlAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(xmlAttribute);
			// The attribute is appended first, so the tab already carries relatedTransaction when
			// SetAttributeToObject receives that name.
			this.SetAttributeToObject(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
