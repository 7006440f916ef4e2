///<summary>
/// Handling of the entityManager nodes
///</summary>
using System;
using System.Xml;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo
	{
		/// <summary>
		/// Converts one entity manager element in place, working on the node's attributes, its
		/// parameters and then its tabs. The order at the end matters: tabs must be renamed to
		/// components before GenerateGeneralNodeIfNotGenerated runs, because that method looks up
		/// and appends under "components". The element itself is renamed last.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute instanceNameAttribute;
			bool convertParameters, copyParametersToTabs, useParametersToCreateComponents, tabularConverted;
			XmlAttribute captionAtt, captionValue;
			string message;
			XmlAttribute useParametersToCreateComponentsAttribute;
			Transaction mainTransactionObject;

			instanceNameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceNameAttribute);

			ConvertStringProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				//convert caption 
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					//attribute values are stored in captionAtt attribute
					captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					// The caption text names an attribute of the current model, so it moves to a
					// new captionAtt attribute. That attribute name is then passed with
					// ObjClass.Attribute to SetReferenceOrFireTransactionRule.
					captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAtt);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					SetReferenceOrFireTransactionRule(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					// Otherwise the caption is kept as literal text in captionValue. In both
					// branches the original caption attribute ends up as an empty string.
					captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValue);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}

				//set backToWorkWith (backToSelection in 9.0)
				ConvertBooleanPropertyOrCreateIt(entityManagerNode, "backToSelection", "backToWorkWith");

				mainTransactionObject = (Transaction)_mainTransactionObject;
				// By default the parameters are converted and are neither copied to tabs nor
				// flagged for component creation. The checks below can only turn conversion off.
				convertParameters = true;
				copyParametersToTabs = false;
				useParametersToCreateComponents = false;

				// When this is a subordinate level, or the parameters match exactly the primary
				// key of some non-root level, the parameters are not converted. Instead they are
				// copied into tabs that have none, and the node is flagged with
				// useParametersToCreateComponents.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					convertParameters = false;
					copyParametersToTabs = true;
					useParametersToCreateComponents = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					// Here the parameters do not match the root key exactly. Example: with root
					// key {A,B}, parameters {A,B,C} cover the key, so nothing is logged.
					// Parameters {A} leave B out, so an error and a warning are logged. In both
					// cases conversion is skipped.
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, message);
						LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}

				if (convertParameters)
				{
					// Reached only when the parameters, taken as a set of names, equal the root
					// level's primary key.
					ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}

				if (useParametersToCreateComponents)
				{
					useParametersToCreateComponentsAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersToCreateComponentsAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersToCreateComponentsAttribute);
				}

				// Once any tabular tab reports true, the flag stays true. The current flag is also
				// passed into each later ConvertTabularNode call. The non-short-circuit | makes
				// sure ConvertTabularNode still runs after the flag is set.
				tabularConverted = false;
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Copies go only to tabs with zero parameter children, and a parameters
					// element is created when the tab lacks one. Clone is used so the entity
					// manager keeps its own parameter nodes.
					if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode tabParametersNode = tabNode.SelectSingleNode("parameters");
						if (tabParametersNode == null)
						{
							tabParametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(tabParametersNode);
						}
						foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							tabParametersNode.AppendChild(parameterNode.Clone());
						}
					}

					// The type is compared in lowercase. Any tab type not listed below is left
					// unconverted.
					string tabType = tabNode.Attributes["type"].Value.ToLower();
					if (tabType == "tabular")
					{
						tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, tabularConverted) | tabularConverted;
					}
					else if (tabType == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabType == "defaultgrid")
					{
						// A defaultgrid tab gets the default-grid conversion first and then the
						// ordinary grid conversion.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabType == "userdefined" || tabType == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}

			// Must run before GenerateGeneralNodeIfNotGenerated, which expects a "components"
			// child to exist.
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNode(entityManagerNode, "entityManager");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// Values other than the two markers get an "H" prefix, so "Main" becomes "HMain".
			// Nothing stops a second call from prefixing again.
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}

		/// <summary>
		/// Adds a general element only when components has none. Its code and description are
		/// "General" and its name is the level name plus "General", e.g. level "Customer" gives
		/// "CustomerGeneral". The components element must already exist.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			XmlElement generalNode;

			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				generalNode = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute code = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute description = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute name = entityManagerNode.OwnerDocument.CreateAttribute("name");
				code.Value = "General";
				description.Value = "General";
				name.Value = levelElement.Attributes["name"].Value + "General";
				generalNode.Attributes.Append(code);
				generalNode.Attributes.Append(description);
				generalNode.Attributes.Append(name);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionNode = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionNode != null)
			{
				// The transaction child's name is mapped through GetTo16TransactionName. A tab
				// without a transaction child yields an empty string.
				return (GetTo16TransactionName(transactionNode.Attributes["name"].Value));
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relatedTransactionAttribute;

			// The attribute is appended first, because SetReferenceOrFireTransactionRule is handed
			// only its name, along with ObjClass.Transaction.
			relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);
			SetReferenceOrFireTransactionRule(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// The root level is skipped here because the caller tests it separately. The method
			// returns on the first non-root level whose key matches.
			foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transactionLevel != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tests set equality of names in both directions: every parameter must be a key attribute,
		/// and every key attribute must appear among the parameters. Comparison is case-sensitive
		/// and duplicates do not count, so parameters {A,A} equal key {A}. No parameters and an
		/// empty key also count as equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameterNodes;
			bool found;

			parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (XmlNode parameterNode in parameterNodes)
			{
				if (transactionLevel.PrimaryKey.Find(delegate (Jalnora.Genexus.Common.Parts.TransactionAttribute aRow)
				{ return (aRow.Name == parameterNode.Attributes["name"].Value); })
				== null)
				{
					return false;
				}
			}

			// The first loop alone would accept a strict subset of the key, so this second pass
			// rejects parameters that leave out any key attribute.
			foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute primaryKey in transactionLevel.PrimaryKey)
			{
				found = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (string.Equals(parameterNode.Attributes["name"].Value, primaryKey.Name))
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
			XmlNodeList parameterNodes;

			parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

			// Checks only that every key attribute appears among the parameters, so extra
			// parameters are allowed. An empty primary key always returns true.
			foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute primaryKey in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (string.Equals(parameterNode.Attributes["name"].Value, primaryKey.Name))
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
	}
}
