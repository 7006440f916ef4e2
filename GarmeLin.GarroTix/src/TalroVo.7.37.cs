/*
 * Converts one entity-manager XML element of a pattern instance in place, editing its caption,
 * master page, parameters and tabs and finally renaming it to entityManager.
 * ConvertEntityManagerNode drives the work: it compares the element's parameter names with the
 * primary keys of the main transaction's levels to choose between default parameters, a
 * subordinate-level setup, or keeping the parameters as given. Each tab is then handed to a
 * converter chosen by its type. After that the tabs element becomes components, and a general
 * component is added if none exists. The remaining methods compare parameters with keys or set up
 * a tab's related transaction.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common.Parts;

using Jalnora.Packages.Patterns.Custom;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

using GxObjects = Jalnora.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			bool generalGenerated = false;
			bool setDefaultParameters = true;
			bool entityManagerForSubordTransaction = false;
			bool useParametersToCreateComponents = false;

			// Records the instance name on the element before any other change, so it is kept
			// whatever the conversion does later.
			XmlAttribute tabInstanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			tabInstanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(tabInstanceNameAtt);

			ConvertTextAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// The caption ends up in one of two attributes and caption itself is emptied. If the
			// caption names an attribute of the current model it moves to captionAtt and gets a
			// reference; otherwise it is kept as a literal in captionValue. The element needs a
			// caption attribute here.
			if (GxObjects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute attributeCaptionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				attributeCaptionAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(attributeCaptionAtt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				this.CreateAppropriateReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute attributeCaptionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				attributeCaptionValue.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(attributeCaptionValue);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			Transaction mainTransaction = (Transaction)this._mainTransactionObject;

			// Example: the root key is CustomerId and a child level's key is CustomerId plus
			// OrderId. Parameters {CustomerId, OrderId} match the child level, which gives the
			// subordinate setup. {CustomerId} matches the root, so defaults are set. {CustomerId,
			// Note} keep their parameters without an error. {Note} alone logs the error.
			if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransaction))
			{
				setDefaultParameters = false;
				entityManagerForSubordTransaction = true;
				useParametersToCreateComponents = true;
			}
			else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, mainTransaction.Structure.Root))
			{
				if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransaction.Structure.Root))
				{
					string error = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, error);
					LogWarning(error + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
				setDefaultParameters = false;
			}

			if (setDefaultParameters)
			{
				SetDefaultParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}

			if (useParametersToCreateComponents)
			{
				XmlAttribute useParametersToCreateComponentsAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersToCreateComponentsAtt.Value = "True";
				entityManagerNode.Attributes.Append(useParametersToCreateComponentsAtt);
			}

			foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// Only in the subordinate case, a tab with no parameters of its own gets copies of
				// the entity manager's parameters. A parameters element is created if the tab
				// lacks one. Clone leaves the originals under the entity manager.
				if (entityManagerForSubordTransaction && tab.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode tabParametersElement = tab.SelectSingleNode("parameters");
					if (tabParametersElement == null)
					{
						tabParametersElement = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tab.AppendChild(tabParametersElement);
					}
					foreach (XmlNode entityManagerParameter in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						tabParametersElement.AppendChild(entityManagerParameter.Clone());
					}
				}

				// The type is compared case-insensitively and must be present. A tab of any other
				// type is not converted, but it still moves under components.
				if (tab.Attributes["type"].Value.ToLowerInvariant() == "tabular")
				{
					// The flag is passed in and OR-ed with the result, so once a tabular tab
					// reports a general part it stays true for the rest of the loop.
					generalGenerated = ConvertTabularNode(levelElement, (XmlElement)tab, false, generalGenerated) || generalGenerated;
				}
				else if (tab.Attributes["type"].Value.ToLowerInvariant() == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
				}
				else if (tab.Attributes["type"].Value.ToLowerInvariant() == "defaultgrid")
				{
					// A defaultgrid tab first gets its default-grid step and then the same
					// conversion as a plain grid.
					this.ConvertDefaultGridTab(levelElement, (XmlElement)tab);
					ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
				}
				else if (tab.Attributes["type"].Value.ToLowerInvariant() == "userdefined" ||
					tab.Attributes["type"].Value.ToLowerInvariant() == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tab);
				}
			}
			// The rename must come after the loop, which selects tabs/tab. It must also come
			// before the general check, which looks under components.
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			// Renamed last, because the steps above use the element as it is still named.
			RenameNode(entityManagerNode, "entityManager");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Skips the root and returns true at the first other level whose key names match the
			// parameters exactly.
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level == mainTransactionObject.Structure.Root)
					continue;

				if (this.EntityManagerParametersEqualToLevel(entityManagerNode, level))
					return true;
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Two passes give set equality of names: each parameter must be a key attribute, and
			// each key attribute must be a parameter. With key {A,B}: {A,B} gives true, {A} fails
			// the second pass and {A,B,C} fails the first. No parameters against an empty key
			// gives true.
			XmlNodeList entityManagerParameters = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in entityManagerParameters)
			{
				if (transactionLevel.PrimaryKey.Find(p => p.Name == parameterNode.Attributes["name"].Value) == null)
				{
					return false;
				}
			}

			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool match = false;

				foreach (XmlNode parameterNode in entityManagerParameters)
				{
					if (parameterNode.Attributes["name"].Value == attribute.Name)
					{
						match = true;
						break;
					}
				}

				if (!match)
				{
					return false;
				}
			}

			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList entityManagerParameters = entityManagerNode.SelectNodes("parameters/parameter");
			// Only checks that the key is a subset of the parameters, so extra parameters are
			// allowed. An empty key returns true.
			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool match = false;

				foreach (XmlNode parameterNode in entityManagerParameters)
				{
					if (parameterNode.Attributes["name"].Value == attribute.Name)
					{
						match = true;
						break;
					}						
				}

				if (!match)
					return false;
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// Names other than the two markers get an H prefix, so Main becomes HMain. The
			// masterPage attribute must exist.
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Acts only when no general component exists and expects a components element to be
			// present. The name comes from the level, so level Customer gives CustomerGeneral.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement relatedTransaction = (XmlElement)tabElement.SelectSingleNode("transaction");
			// A tab without a transaction child yields an empty string. Otherwise the transaction
			// name is passed through GenerateSlimGuidFromGxName.
			return (relatedTransaction != null) ? this.GenerateSlimGuidFromGxName(relatedTransaction.Attributes["name"].Value) : "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// The attribute is added before CreateAppropriateReference, which is given the
			// attribute's name to build the transaction reference from.
			XmlAttribute relatedTransattribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransattribute.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransattribute);
			this.CreateAppropriateReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
