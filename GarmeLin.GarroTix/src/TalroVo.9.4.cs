/*
 * Converts an EntityManager XML element from an older pattern instance, editing it in place in its
 * owning document. ConvertEntityManagerNode tags the node with its instance name and rewrites the
 * caption and master page. It then compares the node's parameters with the primary keys of the
 * main transaction's levels, using the comparison helpers, to decide how parameters are handled.
 * Each tab is dispatched by its type to a per-type converter, and any missing tabs, general and
 * entityManager components are added afterwards. Two public helpers read a tab's transaction name
 * and record a related transaction on a tab.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils.UI;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region ConvertEntityManagerNode
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			// Keeps the name of the instance this node came from, under its own attribute, for the
			// converted output.
			XmlAttribute instanceNameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceNameAttribute);
			// Both conversions run before the caption is read below. ConvertMasterPageProperty
			// expects a masterPage attribute on the node.
			this.ConvertStringProperty(entityManagerNode, "caption");
			this.ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				// When the caption text names an attribute of currentModel, it moves to captionAtt
				// and a component is generated for that attribute. Otherwise it moves to
				// captionValue. Either way caption is emptied, so the original text survives only
				// in the new attribute.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute captionAttAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAttAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					this.GenerateComponentIfNotGenerated(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValueAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValueAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				Transaction transaction = (Transaction)_mainTransactionObject;
				// Three outcomes. In a subordinate level, or when the parameters match a non-root
				// level's key, parameters are not converted, are copied to tabs, and are flagged
				// for component creation. When they match the root key exactly, they are
				// converted. Otherwise nothing is converted. Example: root key {A} and parameters
				// {A,B}, with no non-root level keyed {A,B}: no conversion and no error.
				// Parameters {B} also log an error, since A is missing.
				bool convertParameters = true;
				bool copyParametersToTabs = false;
				bool useParametersToCreateComponents = false;
				if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transaction))
				{
					convertParameters = false;
					copyParametersToTabs = true;
					useParametersToCreateComponents = true;
				}
				else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, transaction.Structure.Root))
				{
					if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, transaction.Structure.Root))
					{
						string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, message);
						LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}

				if (convertParameters)
				{
					this.ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}
				if (useParametersToCreateComponents)
				{
					XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAttribute);
				}

				bool tabularConverted = false;
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Only tabs with no parameter of their own get copies, and existing tab
					// parameters are left alone. Cloning leaves the entity manager's own parameter
					// nodes in place.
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

					// The type is lowercased, so matching ignores case. Types not listed below
					// pass through without conversion. Each tab needs a type attribute.
					string tabType = tabNode.Attributes["type"].Value.ToLower();
					if (tabType == "tabular")
					{
						// The flag only accumulates. Once any tabular conversion returns true, it
						// stays true and is passed into every later call. The non-short-circuit |
						// means ConvertTabularNode still runs for every tabular tab.
						tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, tabularConverted) | tabularConverted;
					}
					else if (tabType == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabType == "defaultgrid")
					{
						// A defaultgrid tab gets the default-grid conversion and then the same
						// conversion as an ordinary grid tab.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabType == "userdefined" || tabType == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}
			// Runs after every tab has been converted, so the generated components reflect the
			// converted tabs.
			this.GenerateComponentIfNotGenerated((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			this.GenerateComponentIfNotGenerated(entityManagerNode, "entityManager");
		}
		#endregion

		#region Other Public Methods

		/// <summary>
		/// Checks whether the EntityManager parameters match the primary key of any level other than the root level.
		/// </summary>
		/// <param name="entityManagerNode"></param>
		/// <param name="mainTransactionObject"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			bool sameSubLevel = false;
			// Skips the root and stops at the first other level whose key matches the parameters
			// exactly. Returns false when the transaction has only a root level.
			foreach (TransactionLevel subordinateLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (subordinateLevel == mainTransactionObject.Structure.Root)
				{
					continue;
				}
				if (EntityManagerParametersEqualToLevel(entityManagerNode, subordinateLevel))
				{
					sameSubLevel = true;
					break;
				}
			}
			return sameSubLevel;

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Both directions must hold: every parameter is a key attribute, and every key
			// attribute appears among the parameters, matched by name. Duplicates are not counted,
			// so parameters {A,A} equal a key {A}. No parameters and an empty key give true.
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parameters)
			{
				// Each parameter node must carry a name attribute.
				if (transactionLevel.PrimaryKey.Find(delegate (TransactionAttribute ta) { return ta.Name == parameterNode.Attributes["name"].Value; }) == null)
				{
					return false;
				}
			}
			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool hasTransactionKey = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (parameterNode.Attributes["name"].Value == attribute.Name)
					{
						hasTransactionKey = true;
						break;
					}
				}
				if (!hasTransactionKey)
				{
					return false;
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Checks only that the key is covered, so extra parameters are allowed. Key {A} with
			// parameters {A,B} gives true, and an empty key always gives true.
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool pkAttributeFound = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (parameterNode.Attributes["name"].Value == attribute.Name)
					{
						pkAttributeFound = true;
						break;
					}
				}
				if (!pkAttributeFound)
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// The two placeholder values stay as they are. Any other master page name gets an "H"
			// prefix, for example "Main" becomes "HMain".
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Adds a general component only when none exists under components. Its name is the
			// level name plus "General", so level "Customer" gives "CustomerGeneral". The method
			// expects the entity manager node to already have a components child.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement generalElement = entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute codeAttr = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute descriptionAttr = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute nameAttr = entityManagerNode.OwnerDocument.CreateAttribute("name");
				codeAttr.Value = "General";
				descriptionAttr.Value = "General";
				nameAttr.Value = levelElement.Attributes["name"].Value + "General";
				generalElement.Attributes.Append(codeAttr);
				generalElement.Attributes.Append(descriptionAttr);
				generalElement.Attributes.Append(nameAttr);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// Returns the KB name mapped from the tab's transaction child name, or an empty string
			// when the tab has no transaction child.
			XmlElement dummyTransactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (dummyTransactionElement != null)
			{
				return NameMapping.GetKBName(dummyTransactionElement.GetElementAttValueStr("name"));
			}
			return "";
		}
		

		/// <summary>
		/// Method added in order to complete the EntityManager node obtained with the related transaction
		/// to the tabular or not tabular tab also obtain whit the pattern node.
		/// </summary>
		/// <param name="entityManagerTab"></param>
		/// <param name="transactionName"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// Records the transaction name on the tab and makes sure a transaction component
			// exists for it.
			XmlAttribute relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);
			this.GenerateComponentIfNotGenerated(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
