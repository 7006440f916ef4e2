/*
 * Helpers that compare an entity manager's XML description with a GeneXus transaction and rewrite
 * parts of that XML in place. Parameter names under parameters/parameter are matched by name
 * against the primary key attributes of transaction levels, either as equal name sets or as
 * containment. The other helpers add an H prefix to the masterPage value, add a general component
 * when none exists, and write a relatedTransaction attribute that is then registered as a
 * transaction GUID relationship. A tab's transaction is read back as an object name through
 * GetObjectNameFromGuid.
 */
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using System.Xml;
using Artech.Architecture.UI.Framework.Packages;
using LanviRa.Utils;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Language.Parser;
using Artech.Common.Properties;
using Artech.Common.OpenFileDialog;
using GarmeLin.K2B.Common;


namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true as soon as any non-root level's key matches the parameters exactly. The
		/// root level is skipped, so a match only on the root gives false.
		/// </summary>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level != mainTransactionObject.Structure.Root)
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, level))
					{
						return true; //Means the levels equals                        
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Two-way name check: every parameter must be a key attribute, then every key attribute
		/// must appear as a parameter. Example: parameters A,B against key A fail in the first
		/// loop, and parameter A against key A,B fails in the second. No parameters with an empty
		/// key gives true.
		/// </summary>
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameters;
			bool result = true;

			parameters = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (XmlNode parameterNode in parameters)
			{
				// Each parameter node needs a name attribute, or reading InnerText on the missing
				// attribute throws.
				if (transactionLevel.PrimaryKey.Find(delegate(TransactionAttribute tAttribute) { return tAttribute.Name == parameterNode.Attributes["name"].InnerText; }) != null)
				{
					continue;
				}
				result = false;
				break;
			}

			// The reverse check is skipped once a parameter has failed to match.
			if (!result)
			{
				return result;
			}

			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool alreadyExists = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (parameterNode.Attributes["name"].InnerText == attribute.Name)
					{
						alreadyExists = true;
						break;
					}
				}
				if (!alreadyExists)
				{
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// One-way version: true when every key attribute appears among the parameters. Extra
		/// parameters are allowed, and an empty key always gives true.
		/// </summary>
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameters;

			parameters = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool alreadyExists = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (parameterNode.Attributes["name"].InnerText == attribute.Name)
					{
						alreadyExists = true;
						break;
					}
				}
				if (!alreadyExists)
				{
					return false;
				}
			}
			return true;
		}

		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].InnerText != "<default>" &&
				masterPageNode.Attributes["masterPage"].InnerText != "<none>")
				masterPageNode.Attributes["masterPage"].InnerText = "H" + masterPageNode.Attributes["masterPage"].InnerText;
		}

		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Adds the element only when it is missing, so repeated calls leave a single general
			// element. A components child must already exist to append to.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement transactionName = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute transactionCode = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute transactionDescription = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute transactionNameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");

				transactionCode.InnerText = "General";
				transactionDescription.InnerText = "General";
				// The name is the level's name plus General, so Customer gives CustomerGeneral.
				transactionNameAttribute.InnerText = levelElement.Attributes["name"].InnerText + "General";

				transactionName.Attributes.Append(transactionCode);
				transactionName.Attributes.Append(transactionDescription);
				transactionName.Attributes.Append(transactionNameAttribute);
				entityManagerNode.SelectSingleNode("components").AppendChild(transactionName);
			}
		}

		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");

			if (transactionElement != null)
			{
				return this.GetObjectNameFromGuid(transactionElement.Attributes["name"].InnerText);
			}

			// An empty string means the tab has no transaction child.
			return "";
		}

		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relTransaction;

			relTransaction = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relTransaction.InnerText = transactionName;
			entityManagerTab.Attributes.Append(relTransaction);
			// The attribute is appended first, then passed by name to AddGUIDRelationship with the
			// transaction class.
			AddGUIDRelationship(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
