/*
 * Rewrites the XML for one entity-manager pattern instance into a new layout, working on a main
 * transaction and a model held by the base helper. ConvertEntityManagerNode is the entry point. It
 * tags the node with its old instance name, moves the caption into a new attribute and prefixes
 * the master page. It then compares the parameters with transaction primary keys to pick the
 * conversion mode, and handles each tab by its type. Last, it renames the tabs and entity-manager
 * nodes and adds a general component if none exists. The three comparison helpers supply the mode
 * decision.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Utils;
using Artech.Genexus.Common.ToolWindows;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.Genexus.Common.Types;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using KBModel = Artech.Architecture.Common.Objects.KBModel;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Language.Introspector.Combined;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Inherits _mainTransactionObject, currentModel and the Convert, Log and Copy helpers used
	/// below, so they must be set before any method here runs.
	/// </summary>
	class TalroVo : PatternImportHelper
	{	
		#region Interface methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode	(XmlNode	instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{	
			XmlAttribute					convertedFrom90InstanceNameAtt;					
			Transaction 					mainTransactionObject;
			// Starts true and is cleared when the parameters match a subordinate level or do not
			// match the root key; in both cases ConvertParameters is skipped.
			bool 							parametersEqualToMainLevel = true;
			bool 							convertToTabularTransaction = false;
			bool 							useParametersToCreateComponents = false;
			bool 							convertToGridTabMapping = false;
			XmlAttribute					captionAtt, captionValueAtt;
			XmlAttribute					useParametersToCreateComponentsAtt;

			// Records the name the instance had before conversion on the entity-manager node
			// itself.
			convertedFrom90InstanceNameAtt	= entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			XmlParsingHelper.SetAttributeValue(convertedFrom90InstanceNameAtt, instanceName);
			entityManagerNode.Attributes.Append(convertedFrom90InstanceNameAtt);

			ConvertCaption(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// A caption that names an attribute of the current model moves to captionAtt; any
				// other value moves to captionValue. Either way, caption is then emptied. For
				// example, a caption equal to an existing attribute name ends up only in
				// captionAtt.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					captionAtt					= entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					XmlParsingHelper.SetAttributeValue(captionAtt, entityManagerNode.Attributes["caption"].Value);
					entityManagerNode.Attributes.Append(captionAtt);
					XmlParsingHelper.SetAttributeValue(entityManagerNode.Attributes["caption"], string.Empty);
					CopyCaptionToQualifyEmptyAttribute(entityManagerNode, "captionAtt", Jalnora.Genexus.Common.ObjClass.Attribute);
				}
				else
				{
					captionValueAtt				= entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					XmlParsingHelper.SetAttributeValue(captionValueAtt, entityManagerNode.Attributes["caption"].Value);
					entityManagerNode.Attributes.Append(captionValueAtt);
					XmlParsingHelper.SetAttributeValue(entityManagerNode.Attributes["caption"], string.Empty);
				}

				CopyBackToSelectionPropertyToDeleteProperty(entityManagerNode, "backToSelection", "backToWorkWith");

				mainTransactionObject = (Transaction)base._mainTransactionObject;

				// Subordinate mode covers a subordinate level, or parameters that exactly match a
				// non-root level key. In that mode, tabs inherit the parameters and the node is
				// flagged useParametersToCreateComponents. With root key {CustomerId}, parameters
				// {CustomerId, Extra} are not equal, yet they contain the key, so no error is
				// logged but the parameters are not converted.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					parametersEqualToMainLevel			= false;
					convertToTabularTransaction			= true;
					useParametersToCreateComponents		= true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						string log		= "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, log);
						LogWarning(log + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					parametersEqualToMainLevel			= false;
				}

				if (parametersEqualToMainLevel)
					ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

				if (useParametersToCreateComponents)
				{
					useParametersToCreateComponentsAtt	= entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					XmlParsingHelper.SetAttributeValue(useParametersToCreateComponentsAtt, "True");
					entityManagerNode.Attributes.Append(useParametersToCreateComponentsAtt);
				}

				convertToGridTabMapping = false;

				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Only tabs with no parameter children receive parameters. Each one is cloned
					// because appending the original node would move it out of the entity manager.
					if (convertToTabularTransaction && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode tabParameters = tabNode.SelectSingleNode("parameters");
						if (tabParameters == null)
						{
							tabParameters = entityManagerNode.OwnerDocument.CreateNode(XmlNodeType.Element, "parameters", "");
							tabNode.AppendChild(tabParameters);
						}
						foreach (XmlNode tabParameter in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							tabParameters.AppendChild(tabParameter.Clone());
						}
					}

					// The type is trimmed and compared case-insensitively; a tab whose type
					// matches no branch is left as it is.
					if (StringUtil.EqualsIgnoreCase(tabNode.Attributes["type"].Value.Trim(), "tabular"))
					{
						// The non-short-circuit | makes ConvertTabularNode run for every tabular
						// tab, while the flag stays true once any call returns true.
						convertToGridTabMapping = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, convertToGridTabMapping) | convertToGridTabMapping;
					}
					else if(StringUtil.EqualsIgnoreCase(tabNode.Attributes["type"].Value.Trim(), "grid"))
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					else if(StringUtil.EqualsIgnoreCase(tabNode.Attributes["type"].Value.Trim(), "defaultgrid"))
					{
						// Default grid tabs get their own conversion first and then the same grid
						// conversion as plain grid tabs.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if(StringUtil.EqualsIgnoreCase(tabNode.Attributes["type"].Value.Trim(), "userdefined") || StringUtil.EqualsIgnoreCase(tabNode.Attributes["type"].Value.Trim(), "referencedtab"))
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}

			XmlElement gridTabsElement = (XmlElement) entityManagerNode.SelectSingleNode("tabs");
			// GenerateGeneralNodeIfNotGenerated looks under a components child, so the tabs
			// element is passed to ConvertTabName with that name before the check runs.
			ConvertTabName(gridTabsElement, "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ConvertTabName(entityManagerNode, "entityManager");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Returns true at the first non-root level whose key matches the parameters exactly.
			// The root is skipped because the caller tests it separately.
			foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transactionLevel != mainTransactionObject.Structure.Root)
					if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
						return true;				
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList							parametersNodeList;
			
			// Two-way, case-insensitive match: every parameter must be a key attribute, and every
			// key attribute must be a parameter. Duplicates are not counted, so {A, A} matches key
			// {A}. Empty parameters match only an empty key.
			parametersNodeList = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (XmlNode parameterNode in parametersNodeList)
			{
				if (transactionLevel.PrimaryKey.Find(attribute => StringUtil.EqualsIgnoreCase(parameterNode.Attributes["name"].Value, attribute.Name)) == null)
					return false;
			}

			//Verifies the oposite equality
			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool elementExists = false;
				
				foreach (XmlNode parameterNode in parametersNodeList)
				{
					if (StringUtil.EqualsIgnoreCase(parameterNode.Attributes["name"].Value, attribute.Name))
					{
						elementExists = true;
						break;
					}
				}
				if (!elementExists)
					return false;
			}

			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// One-way check: each key attribute must appear among the parameters, and extra
			// parameters are allowed. Parameters {Id, Mode} contain key {Id}, while {Mode} does
			// not.
			XmlNodeList parametersNodeList		= entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
				bool 			elementExists		= false;

				foreach (XmlNode parameterNode in parametersNodeList)
				{
					if (StringUtil.EqualsIgnoreCase(parameterNode.Attributes["name"].Value, attribute.Name))
					{
						elementExists	= true;
						break;
					}
				}
				if (!elementExists)
					return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			// Exact, case-sensitive comparison against the two bracketed sentinels. Any other
			// value gets an H prefix, so Main becomes HMain.
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				XmlParsingHelper.SetAttributeValue(masterPageNode.Attributes["masterPage"], "H" + masterPageNode.Attributes["masterPage"].Value);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{	
			XmlAttribute					generalCode;
			XmlElement						generalElement;
			XmlAttribute					nameAtt, descriptionAtt;

			// A general component is added only when none exists. The components element must
			// already be present, because AppendChild is called on it.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				generalElement							= entityManagerNode.OwnerDocument.CreateElement("general");
				generalCode								= entityManagerNode.OwnerDocument.CreateAttribute("code");
				descriptionAtt							= entityManagerNode.OwnerDocument.CreateAttribute("description");
				nameAtt									= entityManagerNode.OwnerDocument.CreateAttribute("name");
				XmlParsingHelper.SetAttributeValue(generalCode, "General");
				XmlParsingHelper.SetAttributeValue(descriptionAtt, "General");
				// The name joins the level name with General, so level Customer gives
				// CustomerGeneral.
				XmlParsingHelper.SetAttributeValue(nameAtt, string.Concat(levelElement.Attributes["name"].Value, "General"));
				generalElement.Attributes.Append(generalCode);
				generalElement.Attributes.Append(descriptionAtt);
				generalElement.Attributes.Append(nameAtt);
				entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// Uses the first transaction child and maps its name through GetConvertedObjectName; a
			// tab without one yields an empty string.
			XmlElement		transaction	= (XmlElement) tabElement.SelectSingleNode("transaction");
			if (transaction != null)
				return GetConvertedObjectName(transaction.Attributes["name"].Value);
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// Append replaces any relatedTransaction attribute already on the tab, so repeated
			// calls leave only the last name.
			XmlAttribute relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			XmlParsingHelper.SetAttributeValue(relatedTransactionAttribute, transactionName);
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);
			// The transaction name just stored is then handed on with the Transaction object
			// class, the same way captionAtt is handled with the Attribute class.
			CopyCaptionToQualifyEmptyAttribute(entityManagerTab, "relatedTransaction", Jalnora.Genexus.Common.ObjClass.Transaction);
		}

		#endregion
	}
}
