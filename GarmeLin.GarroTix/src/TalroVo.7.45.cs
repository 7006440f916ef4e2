/*
 * Converts one EntityManager element of an older pattern instance XML into the current layout, in
 * place, as part of a partial importer class. The public entry point tags the node with its source
 * instance name and splits the caption into either an attribute reference or a literal value. It
 * then uses the main transaction's level keys to decide whether parameters are converted, copied
 * into tabs or left alone, and dispatches each tab by its type attribute. Finally, a components
 * child gets a General entry if it has none.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Mutates entityManagerNode and its tabs; levelElement is passed to the tab converters and
		/// supplies the name of the generated General node. isSubordLevel forces the
		/// subordinate-level handling whatever the parameters match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute originalInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			originalInstanceName.Value = instanceName;
			entityManagerNode.Attributes.Append(originalInstanceName);
			ConvertTextNode(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// The caption text is looked up as an attribute name in currentModel. On a match
				// it moves into captionAtt to be converted as an attribute reference; otherwise it
				// moves into captionValue. Either way, caption itself is blanked.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAtt);
					entityManagerNode.Attributes["caption"].Value = String.Empty;
					ConvertNode(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValue);
					entityManagerNode.Attributes["caption"].Value = String.Empty;
				}
				ConvertNode(entityManagerNode, "backToSelection", "backToWorkWith");

				Transaction mainTxObject = (Transaction)_mainTransactionObject;
				bool convertParameters = true;
				bool copyParametersToTabs = false;
				bool mustSetUseParametersToCreateComponents = false;

				// There are three outcomes. Parameters matching a subordinate level's key, or any
				// parameters on a subordinate instance, are copied into tabs and flagged with
				// useParametersToCreateComponents. Parameters exactly matching the root key are
				// converted in place. Any other set is left unconverted, with an error logged only
				// when a root key attribute is missing; root key {CustomerId} with parameters
				// {CustomerId, Extra} is skipped silently.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTxObject))
				{
					convertParameters = false;
					copyParametersToTabs = true;
					mustSetUseParametersToCreateComponents = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, (TransactionLevel)mainTxObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, (TransactionLevel)mainTxObject.Structure.Root))
					{
						string warningMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, warningMessage);
						LogWarning(warningMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}

				if (convertParameters)
				{
					ConvertListNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}

				if (mustSetUseParametersToCreateComponents)
				{
					XmlAttribute useParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersToCreateComponents.Value = "True";
					entityManagerNode.Attributes.Append(useParametersToCreateComponents);
				}

				#region Convert Tabs

				// Once any tabular tab reports true, the OR keeps the flag true for later tabs.
				// ConvertTabularNode still runs for every tabular tab because it is evaluated
				// before the OR.
				bool isGridInSDTTab = false;

				XmlNodeList tabNodes = entityManagerNode.SelectNodes("tabs/tab");

				foreach (XmlNode tabNode in tabNodes)
				{
					// Tabs that already declare parameters keep their own; others receive clones
					// of every EntityManager parameter, with a parameters element created if
					// absent. Cloning matters because appending the original node would move it
					// out of the EntityManager.
					if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode parametersNode = tabNode.SelectSingleNode("parameters");

						if (parametersNode == null)
						{
							parametersNode = (XmlNode)entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(parametersNode);
						}

						foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							parametersNode.AppendChild(parameterNode.Clone());
						}
					}

					// Type matching ignores case. A defaultgrid tab gets the default-grid
					// conversion and then the regular grid conversion, and unknown types are left
					// untouched.
					switch (tabNode.Attributes["type"].Value.ToLower())
					{
						case "tabular":
							isGridInSDTTab = this.ConvertTabularNode(levelElement, (XmlElement)tabNode, false, isGridInSDTTab) | isGridInSDTTab;
							break;
						case "grid":
							this.ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
							break;
						case "defaultgrid":
							this.ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
							this.ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
							break;
						case "userdefined":
						case "referencedtab":
							ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
							break;
					}
				}
				#endregion
			}

			// GenerateGeneralNodeIfNotGenerated looks up and appends to a components child, so it
			// runs after the tabs element is handled here.
			ConvertNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ConvertNode(entityManagerNode, "entityManager");
		}
		
		/// <summary>
		/// Returns true as soon as one non-root level of the main transaction has a primary key
		/// equal by name to the parameter set. The root is skipped because the caller tests it
		/// separately.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			bool equals = false;
			foreach (TransactionLevel transLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transLevel != mainTransactionObject.Structure.Root)
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, transLevel))
					{
						equals = true;
						break;
					}
				}
			}
			return equals;
		}
		
		
		/// <summary>
		/// Tests set equality by name in two passes: each parameter must name a key attribute, and
		/// each key attribute must appear among the parameters. Duplicate parameter names don't
		/// change the result. With key {CustomerId, OrderId} and parameters {CustomerId}, the first
		/// pass succeeds and the second fails on OrderId. No parameters against an empty key gives
		/// true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parametersNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parametersNodes)
			{
				if (transactionLevel.PrimaryKey.Find(delegate(TransactionAttribute pk) { return pk.Name == parameterNode.Attributes["name"].Value; }) == null)
				{
					return false;
				}
			}

			bool nodeParametersContainsLevelPK;
			foreach (TransactionAttribute txPK in transactionLevel.PrimaryKey)
			{
				//Every attribute of the level's primary key must be among the parameters.
				nodeParametersContainsLevelPK = false;
				foreach (XmlNode parameterNode in parametersNodes)
				{
					if (parameterNode.Attributes["name"].Value == txPK.Name)
					{
						nodeParametersContainsLevelPK = true;
						break;
					}
				}
				if (!nodeParametersContainsLevelPK)
				{
					return false;
				}
			}
			return true;
		}
		
		
		/// <summary>
		/// A superset check only: true when every key attribute appears among the parameters,
		/// regardless of extra parameters. An empty key gives true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parametersNodes = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute txPK in transactionLevel.PrimaryKey)
			{
				bool isNamePk = false;
				foreach (XmlNode parameterNode in parametersNodes)
				{
					if (parameterNode.Attributes["name"].Value == txPK.Name)
					{
						isNamePk = true;
					}
				}
				if (!isNamePk)
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Values other than the two markers get an H prefix, so MyMaster becomes HMyMaster; the
		/// markers stay as they are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}
		
		/// <summary>
		/// The new node has code and description General and a name built from the level name, so
		/// level Customer yields CustomerGeneral. An existing components/general child leaves
		/// everything unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			//Generates a general node holding the buttons of the EntityManager.
			XmlAttribute attributeName;
			XmlAttribute attributeCode;
			XmlAttribute attributeDescription;
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement generalNode = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("general");

				attributeCode = entityManagerNode.OwnerDocument.CreateAttribute("code");
				attributeDescription = entityManagerNode.OwnerDocument.CreateAttribute("description");
				attributeName = entityManagerNode.OwnerDocument.CreateAttribute("name");

				attributeCode.Value = "General";
				attributeDescription.Value = "General";
				attributeName.Value = levelElement.Attributes["name"].Value + "General";

				generalNode.Attributes.Append(attributeCode);
				generalNode.Attributes.Append(attributeDescription);
				generalNode.Attributes.Append(attributeName);
				
				entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
			}
		}
		
		/// <summary>
		/// Returns the converted name of the tab's transaction child, or an empty string when the
		/// tab has none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionName = (XmlElement)tabElement.SelectSingleNode("transaction");
			if(transactionName != null)
			{
				return ConvertName(transactionName.Attributes["name"].Value);
			}
			else
			{
				return "";
			}
		}
		
		/// <summary>
		/// Appending replaces any existing relatedTransaction attribute on the tab, since an
		/// attribute collection keeps one attribute per name. The value is then converted as a
		/// transaction reference, just as captionAtt is converted as an attribute reference.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relatedTransactionAtt;

			relatedTransactionAtt = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAtt.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAtt);
			ConvertNode(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
	}
}
