/*
 * Converts an entity-manager XML element of a pattern instance into the newer layout, in place.
 * ConvertEntityManagerNode tags the element with the instance name and rewrites its caption and
 * master page. It then decides, from how the element's parameter names match primary keys in the
 * main transaction, whether the parameters are converted, copied into tabs or left alone. Each tab
 * is passed to a converter chosen by its type. Last, "tabs" becomes "components", a general
 * component is added when absent, and the element is renamed "entityManager".
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			// Records the instance name on the element itself before any other change.
			XmlAttribute instanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceNameAtt);
			// The caption is read from the element's attributes below, so this step runs first.
			ConvertNodeToAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				string caption = entityManagerNode.Attributes["caption"].Value;
				// A caption that names an attribute of the current model moves to captionAtt; any
				// other caption moves to captionValue. In both cases caption itself is left empty.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, caption) != null)
				{
					XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAtt);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					ChangePropertyNode(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValue);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				Transaction mainTransaction = (Transaction)_mainTransactionObject;
				bool convertParameters = true;
				bool copyParametersToTabs = false;
				bool useParametersToCreateComponents = false;
				// Parameters that exactly match a non-root level's key are copied into tabs and
				// flagged for component creation, not converted. Parameters are converted only
				// when they exactly match the root level's key.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransaction))
				{
					convertParameters = false;
					copyParametersToTabs = true;
					useParametersToCreateComponents = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransaction.Structure.Root))
				{
					// A root key attribute that is missing from the parameters is logged. Extra
					// parameters alone are not logged, but they still stop conversion.
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransaction.Structure.Root))
					{
						string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, message);
						LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}

				if (convertParameters)
					ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

				if (useParametersToCreateComponents)
				{
					XmlAttribute useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAtt.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAtt);
				}

				bool tabularConverted = false;
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Only tabs with no parameters of their own receive deep copies of the entity
					// manager's parameters. A "parameters" child is created if the tab lacks one.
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
							tabParametersNode.AppendChild(parameterNode.CloneNode(true));
						}
					}

					// The type is lowercased, so "Grid" and "grid" match the same branch. Types
					// not listed here are not converted in this loop.
					string tabType = tabNode.Attributes["type"].Value.ToLower();
					if (tabType == "tabular")
					{
						// The non-short-circuit | calls ConvertTabularNode for every tabular tab.
						// The flag stays true once any call returns true, and its earlier value is
						// passed in.
						tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, tabularConverted) | tabularConverted;
					}
					else if (tabType == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabType == "defaultgrid")
					{
						// Default grid tabs get their own conversion and then the shared grid
						// conversion.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabType == "userdefined" || tabType == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}

			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			// Looks up "components", so it must follow the rename above.
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNode(entityManagerNode, "entityManager");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Returns true at the first non-root level whose key matches the parameters exactly.
			// The root level is tested separately by the caller.
			foreach (TransactionLevel current in ((StructurePart)mainTransactionObject.Structure).GetLevels())
			{
				if (current != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, current))
					return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Checks equality as two subset tests. Each parameter must name a key attribute, and
			// then each key attribute must appear among the parameters. With key {A,B}, parameters
			// A,B give true, A,B,C give false because of C, and A alone gives false. Duplicate
			// names such as A,A,B still give true.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parameterNodes)
			{
				if (transactionLevel.PrimaryKey.Find((TransactionAttribute tAtt) => parameterNode.Attributes["name"].Value == tAtt.Name) == null)
					return false;
			}
			return EntityManagerParametersContainsLevelPK(parameterNodes, transactionLevel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");
			return EntityManagerParametersContainsLevelPK(parameterNodes, transactionLevel);
		}

		private static bool EntityManagerParametersContainsLevelPK(XmlNodeList parameterNodes, TransactionLevel transactionLevel)
		{
			// Extra parameters are allowed here. An empty key returns true, and a non-empty key
			// with no parameters returns false.
			foreach (TransactionAttribute current in transactionLevel.PrimaryKey)
			{
				bool flag = false;
				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value == current.Name)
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
			// Any value other than the two placeholders gets the "H" prefix.
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement generalNode = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute codeNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute descriptionAtt = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute nameAtt = entityManagerNode.OwnerDocument.CreateAttribute("name");
				codeNameAtt.Value = "General";
				descriptionAtt.Value = "General";
				// The name is derived from the level's name, so level "Customer" gives
				// "CustomerGeneral".
				nameAtt.Value = levelElement.Attributes["name"].Value + "General";
				generalNode.Attributes.Append(codeNameAtt);
				generalNode.Attributes.Append(descriptionAtt);
				generalNode.Attributes.Append(nameAtt);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			// Returns an empty string when the tab has no transaction child.
			if (transactionElement != null)
				return ConvertTransactionName(transactionElement.Attributes["name"].Value);
			else
				return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute attribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			attribute.Value = transactionName;
			entityManagerTab.Attributes.Append(attribute);
			// Handled like captionAtt, but passed to ChangePropertyNode as a transaction
			// reference.
			ChangePropertyNode(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
