/*
 * Rewrites an entity-manager XML node in place into a new shape, reading the model through
 * currentModel and the main transaction through _mainTransactionObject. ConvertEntityManagerNode
 * marks the node with its instance name and converts the caption and master page. It then compares
 * the node's parameters with the primary keys of the transaction's levels. That comparison decides
 * whether the parameters are converted, left alone with a possible warning, or copied into the
 * tabs. Each tab then goes to a converter chosen by its type, and a "general" component is added
 * if none exists.
 */
using System;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Attribute = Artech.Genexus.Common.Objects.Attribute;


namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Converts one entity-manager node. The order of steps matters: caption and master page
		/// are rewritten first, then parameters and tabs, and the referencing conversions and the
		/// general node come last. The node needs caption, masterPage and name attributes, because
		/// they are read without null checks.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			bool entityManagerParametersEqualsSubord = false;
			bool convertParameters = true;

			XmlAttribute convertedFrom90InstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.InnerText = instanceName;
			entityManagerNode.Attributes.Append(convertedFrom90InstanceName);

			ConvertCaptionProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// The caption text is looked up as an attribute name in the model. For example,
				// caption "CustomerName" matching a model attribute becomes
				// captionAtt="CustomerName" and is converted to an attribute reference. Text that
				// matches nothing moves to captionValue. In both branches caption itself is left
				// empty.
				if (Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].InnerText) != null)
				{
					XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttribute.InnerText = entityManagerNode.Attributes["caption"].InnerText;
					entityManagerNode.Attributes.Append(captionAttribute);
					entityManagerNode.Attributes["caption"].InnerText = string.Empty;
					ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValueAttribute.InnerText = entityManagerNode.Attributes["caption"].InnerText;
					entityManagerNode.Attributes.Append(captionValueAttribute);
					entityManagerNode.Attributes["caption"].InnerText = string.Empty;
				}

				ConvertBackAction(entityManagerNode, "backToSelection", "backToWorkWith");

				string warning = "";
				Transaction mainTransactionObject = (Transaction) _mainTransactionObject;

				// This chooses one of three outcomes. A subordinate level, or parameters that
				// match a non-root level's key, keeps the parameters unconverted, marks
				// useParametersToCreateComponents and copies them into tabs. Parameters that
				// exactly match the root key are converted. Anything else is not converted, and a
				// warning is logged only when some root key attribute is missing from the
				// parameters.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					convertParameters = false;
					entityManagerParametersEqualsSubord = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						warning = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, warning);
						LogWarning(warning + "EntityManager: " + entityManagerNode.Attributes["name"].InnerText);
					}
					convertParameters = false;
				}

				if (convertParameters)
					ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

				if (entityManagerParametersEqualsSubord)
				{
					XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAttribute.InnerText = "True";
					entityManagerNode.Attributes.Append(useParametersAttribute);
				}

				bool isInclude = false;
				foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// This runs only in the subordinate case. A tab with no parameter children
					// gets deep copies of the entity manager's parameters, and a parameters
					// element is created if the tab lacks one. Tabs that already have parameters
					// keep their own.
					if (entityManagerParametersEqualsSubord && tab.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode parametersNode = tab.SelectSingleNode("parameters");
						if (parametersNode == null)
						{
							parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tab.AppendChild(parametersNode);
						}

						foreach (XmlNode param in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							parametersNode.AppendChild(param.CloneNode(true));
						}
					}

					// Dispatch uses the lowercased type attribute, which must be present. Types
					// other than the ones listed are left as they are.
					if (tab.Attributes["type"].InnerText.ToLower() == "tabular")
					{
						// isInclude is threaded through the loop. Once any tabular conversion
						// returns true it stays true, and its current value is passed to later
						// tabular tabs.
						isInclude = ConvertTabularNode(levelElement, (XmlElement)tab, false, isInclude) || isInclude;
					}
					else if (tab.Attributes["type"].InnerText.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
					}
					else if (tab.Attributes["type"].InnerText.ToLower() == "defaultgrid")
					{
						// A defaultgrid tab first gets the default-grid conversion and then the
						// same conversion a grid tab gets.
						ConvertDefaultGridTab(levelElement, (XmlElement)tab);
						ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
					}
					else if (tab.Attributes["type"].InnerText.ToLower() == "userdefined" || tab.Attributes["type"].InnerText.ToLower() == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tab);
					}
				}
			}

			// The tabs element is converted with the name "components" before
			// GenerateGeneralNodeIfNotGenerated runs, which looks up a components child.
			ConvertEntityManagerReferencing((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ConvertEntityManagerReferencing(entityManagerNode, "entityManager");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if((masterPageNode.Attributes["masterPage"].InnerText != "<default>") && (masterPageNode.Attributes["masterPage"].InnerText != "<none>"))
			{
				masterPageNode.Attributes["masterPage"].InnerText = "H" + masterPageNode.Attributes["masterPage"].InnerText;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement) {
			// The check makes the method add nothing when components/general already exists, so
			// repeated calls add one general element at most. The components element must exist.
			// The name comes from the level, so level "Customer" gives "CustomerGeneral".
			if(entityManagerNode.SelectSingleNode("components/general") == null){
				XmlElement generalElement;
				generalElement = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("general");
				
				XmlAttribute codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
				codeAttribute.InnerText = "General";
				generalElement.Attributes.Append(codeAttribute);

				XmlAttribute descriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
				descriptionAttribute.InnerText = "General";
				generalElement.Attributes.Append(descriptionAttribute);

				XmlAttribute nameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");
				nameAttribute.InnerText = levelElement.Attributes["name"].InnerText + "General";
				generalElement.Attributes.Append(nameAttribute);

				entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// Returns the corrected name of the tab's transaction child, or an empty string when
			// the tab has no transaction child.
			XmlElement transactionNode = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (transactionNode != null)
				return CorrectName(transactionNode.Attributes["name"].InnerText);
			else
				return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			// The attribute is appended before ConvertObjectReference is called, because that call
			// is given the attribute by name and turns it into a transaction reference.
			XmlAttribute relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.InnerText = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);

			ConvertObjectReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			bool entityManagerParametersEqualsSubord = false;
			// Returns true at the first non-root level whose key equals the parameters. The root
			// is skipped because the caller tests it separately.
			foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transactionLevel != mainTransactionObject.Structure.Root)
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
					{
						entityManagerParametersEqualsSubord = true;
						break;
					}
				}
			}
			return entityManagerParametersEqualsSubord;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// This checks two-way equality of name sets, ignoring case: every parameter must name
			// a key attribute, and every key attribute must have a parameter. Duplicate parameters
			// do not change the result. For example, parameters CustomerId and OrderId against key
			// {OrderId} fail in the first loop on CustomerId. No parameters against an empty key
			// gives true.
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
			bool entityManagerParametersEqualsLevel = true;
			foreach (XmlNode parameterNode in parameters)
			{
				if (transactionLevel.PrimaryKey.Find(delegate(TransactionAttribute matchKey) { return String.Equals(parameterNode.Attributes["name"].InnerText, matchKey.Name, StringComparison.OrdinalIgnoreCase); }) == null)
				{
					entityManagerParametersEqualsLevel = false;
					break;
				}
			}
			foreach (TransactionAttribute transPK in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (String.Equals(parameterNode.Attributes["name"].InnerText, transPK.Name, StringComparison.OrdinalIgnoreCase))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					entityManagerParametersEqualsLevel = false;
					break;
				}
			}
			return entityManagerParametersEqualsLevel;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// This checks one way only: every key attribute must appear among the parameters, and
			// extra parameters are allowed. Names are compared with ordinal, case-sensitive
			// equality, unlike the check above. Parameters OrderId and Extra against key {OrderId}
			// give true, but "orderid" would not match.
			XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
			foreach (TransactionAttribute transPK in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameterNode in parameters)
				{
					if (String.Equals(parameterNode.Attributes["name"].InnerText, transPK.Name))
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
