/*
 * Helpers on a partial pattern-import class that inspect and rewrite entity manager XML. Two
 * checks compare the names in an entity manager's parameters/parameter nodes with a transaction
 * level's primary key. The first demands the same set of names, and the second only that every key
 * is present. The other methods prefix custom master page names, add a general component under
 * components when it is missing, and read or set a tab's transaction through the base class's
 * module and object-reference helpers.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
namespace GarmeLin.GarroTix {
	internal partial class TalroVo : PatternImportHelper {
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(
		XmlNode entityManagerNode,
		TransactionLevel transactionLevel) {
			//keeping the parameters if they are the same as the LevelPKs
			XmlNodeList parameters;

			parameters = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (XmlNode parameterNode in parameters) {
				// Each parameter name must match some key attribute, so an extra parameter fails
				// at once. Every parameter node needs a name attribute, or reading Value throws.
				if (transactionLevel.PrimaryKey.Find(levelPK => levelPK.Name == parameterNode.Attributes["name"].Value) == null) {
					return false;
				}
			}
			// This reverse pass makes the match two-way. Duplicates are not counted, so parameters
			// A,A against key A still return true.
			foreach (TransactionAttribute levelPK in transactionLevel.PrimaryKey) {
				bool parameterFound = false;
				foreach (XmlNode parameterNode in parameters) {
					if (parameterNode.Attributes["name"].Value == levelPK.Name) {
						parameterFound = true;
						break;
					}
				}
				if (!parameterFound) {
					return false;
				}
			}
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(
		XmlNode entityManagerNode,
		TransactionLevel transactionLevel) {
			//keeping the parameters if they contains the LevelPKs
			XmlNodeList parameters;

			parameters = entityManagerNode.SelectNodes("parameters/parameter");

			// Only key-to-parameter is checked, so parameters A,B with key A give true. A level
			// with no key attributes also gives true.
			foreach (TransactionAttribute levelPK in transactionLevel.PrimaryKey) {
				bool parameterFound = false;
				foreach (XmlNode parameterNode in parameters) {
					if (parameterNode.Attributes["name"].Value == levelPK.Name) {
						parameterFound = true;
						break;
					}
				}
				if (!parameterFound) {
					return false;
				}
			}
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode) {
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>") {
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(
		XmlNode entityManagerNode,
		XmlNode levelElement) {
			XmlElement generalNode;
			XmlAttribute generalCodeAttribute, generalNameAttribute, generalDescriptionAttribute;

			// The append below needs an existing components element. For a level named Customer,
			// the new node is named CustomerGeneral.
			if (entityManagerNode.SelectSingleNode("components/general") == null) {
				generalNode = entityManagerNode.OwnerDocument.CreateElement("general");

				generalCodeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
				generalDescriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
				generalNameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");

				generalCodeAttribute.Value = "General";
				generalDescriptionAttribute.Value = "General";
				generalNameAttribute.Value = levelElement.Attributes["name"].Value + "General";

				generalNode.Attributes.Append(generalCodeAttribute);
				generalNode.Attributes.Append(generalDescriptionAttribute);
				generalNode.Attributes.Append(generalNameAttribute);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement) {
			var transactionNode = (XmlElement)tabElement.SelectSingleNode("transaction");
			// A tab without a transaction child yields an empty string, not null.
			return transactionNode == null ? string.Empty : SimplifyModuleReference(transactionNode.Attributes["name"].Value);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName) {
			XmlAttribute relatedTransaction = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransaction.Value = transactionName;
			// Append replaces any relatedTransaction attribute already present. The conversion
			// below then works on that attribute by name.
			entityManagerTab.Attributes.Append(relatedTransaction);
			ConvertObjectReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
