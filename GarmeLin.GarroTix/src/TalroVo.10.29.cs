/*
 * Helpers for importing a pattern's XML definition against GeneXus transactions. The parameter
 * checks compare an entity manager's "parameters/parameter" names with a transaction level's
 * primary key, either as an exact two-way match or as containment of the key. The remaining
 * methods edit the XML in place: they prefix master page names, add a "general" component once,
 * and record a tab's related transaction. Each parameter node must carry a "name" attribute.
 */
using System;
using System.Xml;
using Artech.Common.Helpers.Strings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Jalnora.Genexus.Common.Objects.Transaction mainTransactionObject)
		{			
			// Returns true at the first non-root level whose key matches the parameters exactly,
			// so the order of levels only decides which match ends the search.
			foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transactionLevel != mainTransactionObject.Structure.Root)
				{
					//Only compare parameters with subordinated (non-root) levels
					if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
					{
						return true;
					}
				}
			}

			return false;
		}

		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

			// First direction: every parameter must name a key attribute, compared with ==. For
			// example, parameters {A,B,C} against key {A,B} fail here.
			foreach (XmlNode parameterNode in parameterNodes)
			{
				if (transactionLevel.PrimaryKey.Find(att => att.Name == parameterNode.Attributes["name"].Value) == null)
				{
					return false;
				}
			}

			// Second direction: every key attribute must appear among the parameters, compared
			// with EqualsIC. For example, parameters {A} against key {A,B} fail here, and {A,B}
			// against {A,B} pass both. A parameter listed twice still passes.
			foreach (TransactionAttribute primaryKeyAtt in transactionLevel.PrimaryKey)
			{
				bool primaryKeyAttInParameters = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value.EqualsIC(primaryKeyAtt.Name))
					{
						primaryKeyAttInParameters = true;
						break;
					}
				}

				if (!primaryKeyAttInParameters)
				{
					return false;
				}
			}

			//All parameters are equal to all attributes of the level
			return true;
		}

		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			// Unlike the exact match, extra parameters are allowed. Parameters {A,B,C} against key
			// {A,B} return true, and an empty key always returns true.
			foreach (TransactionAttribute levelPK in transactionLevel.PrimaryKey)
			{
				bool primaryKeyAttInParameters = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value.EqualsIC(levelPK.Name))
					{
						primaryKeyAttInParameters = true;
						break;
					}
				}

				if (!primaryKeyAttInParameters)
				{
					return false;
				}
			}

			return true;
		}

		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// The two placeholder values are kept as they are. Any other name gets an "H" prefix,
			// so "Main" becomes "HMain", and a second call would give "HHMain".
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}

		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// This check makes repeated calls add only one "general" node. A "components" child
			// must already exist for the append to work.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement generalNode = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute entityManagerCodeAtt = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute entityManagerDescriptionAtt = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute entityManagerNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("name");

				entityManagerCodeAtt.Value = "General";
				entityManagerDescriptionAtt.Value = "General";
				// For example, a level named "Customer" yields "CustomerGeneral".
				entityManagerNameAtt.Value = levelElement.Attributes["name"].Value + "General";

				generalNode.Attributes.Append(entityManagerCodeAtt);
				generalNode.Attributes.Append(entityManagerDescriptionAtt);
				generalNode.Attributes.Append(entityManagerNameAtt);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
			}
		}

		/// <summary>
		/// Se obtiene el nombre de la transaccion
		/// </summary>
		/// <param name="tabElement"></param>
		/// <returns></returns>
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionNode = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionNode != null)
			{
				return GetTransactionName(transactionNode.Attributes["name"].Value);
			}
			// An empty string means the tab has no "transaction" child.
			return "";
		}

		/// <summary>
		/// Modifica la propiedad que identifica la transaccion que maneja el Tab
		/// </summary>
		/// <param name="entityManagerTab"></param>
		/// <param name="transactionName"></param>
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, String transactionName)
		{
			XmlAttribute relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");

			relatedTransactionAttribute.Value = transactionName;
			// Append replaces any existing "relatedTransaction" attribute instead of adding a
			// duplicate. The attribute is set before the conversion call, which is given only its
			// name.
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);

			ConvertObjectReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
