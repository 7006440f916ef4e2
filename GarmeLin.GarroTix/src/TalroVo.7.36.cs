/*
 * Converts one entity manager XML node of a pattern instance in place, as part of the TalroVo
 * import helper. ConvertEntityManagerNode adjusts the caption and master page, then compares the
 * node's parameters with the main transaction's level keys to decide whether to convert those
 * parameters or copy them into each tab. It then converts each tab by its type. Last, it renames
 * "tabs" to "components", adds a "general" component if none exists, and renames the node itself
 * to "entityManager". The three private helpers compare the parameter names with a level's primary
 * key.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using System.Runtime.CompilerServices;
using System.Xml;
namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			// Keeps the instance name on the converted node so it can still be traced after the
			// node is renamed.
			XmlAttribute xmlAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(xmlAttribute);
			ConvertTextProperty(entityManagerNode, "caption");
			this.ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				// If the caption names an attribute of the current model, it moves to "captionAtt"
				// and is converted as an attribute reference. Otherwise it is kept as literal text
				// in "captionValue". In both cases "caption" is left empty.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute captionViewTransAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionViewTransAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionViewTransAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					ConvertAttributeReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionViewTransAttribValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionViewTransAttribValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionViewTransAttribValue);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				Transaction mainTransactionObject = (Transaction)this._mainTransactionObject;
				bool createParameters = true;
				bool createSubLevelParameters = false;
				bool useParametersToCreateComponents = false;
				// When the parameters match a level's key, whether that level is subordinate or
				// the root, they are handled in one of two ways. For a subordinate level they are
				// not converted here; they are copied into the tabs and the node is flagged with
				// useParametersToCreateComponents. For the root level they are converted directly.
				// Any other set of parameters is left unconverted.
				if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					createParameters = false;
					createSubLevelParameters = true;
					useParametersToCreateComponents = true;
				}
				else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					// A warning is logged only when some root key attribute is missing from the
					// parameters. For example, a root key {CustomerId} with parameters
					// {CustomerId, Date} is not equal to the key but does contain it, so no
					// warning is logged.
					if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
					{
						string warningPrefix = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						this.LogInstanceError(entityManagerNode, warningPrefix);
						this.LogWarning(warningPrefix + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					createParameters = false;
				}

				if (createParameters)
				{
					ConvertEntityManagerParameterNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}
				if (useParametersToCreateComponents)
				{
					XmlAttribute useParametersToCreateComponentsAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersToCreateComponentsAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersToCreateComponentsAttribute);
				}

				bool generateCodeForTransactionErrors = false;
				foreach (XmlNode xmlNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Tabs that already declare parameters keep their own. Each copy is a clone,
					// because appending the original node would move it out of the entity
					// manager's parameters.
					if (createSubLevelParameters && xmlNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode xmlNode2 = xmlNode.SelectSingleNode("parameters");
						if (xmlNode2 == null)
						{
							xmlNode2 = entityManagerNode.OwnerDocument.CreateElement("parameters");
							xmlNode.AppendChild(xmlNode2);
						}
						foreach (XmlNode xmlNode3 in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							xmlNode2.AppendChild(xmlNode3.Clone());
						}
					}
					// The tab type is compared in lowercase. A tab whose type is not listed here
					// is left unconverted.
					if (xmlNode.Attributes["type"].Value.ToLower() == "tabular")
					{
						// The result is ORed with the previous value, so once any tabular tab
						// reports true, the flag stays true for the remaining tabs.
						generateCodeForTransactionErrors = ConvertTabularNode(levelElement, (XmlElement)xmlNode, false, generateCodeForTransactionErrors) | generateCodeForTransactionErrors;
					}
					else if (xmlNode.Attributes["type"].Value.ToLower() == "grid")
					{
						this.ConvertGridTab(levelElement, (XmlElement)xmlNode, entityManagerNode);
					}
					else if (xmlNode.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						// A default grid tab gets its default-grid conversion first and then the
						// same handling as a plain grid tab.
						this.ConvertDefaultGridTab(levelElement, (XmlElement)xmlNode);
						this.ConvertGridTab(levelElement, (XmlElement)xmlNode, entityManagerNode);
					}
					else if (xmlNode.Attributes["type"].Value.ToLower() == "userdefined" || xmlNode.Attributes["type"].Value.ToLower() == "referencedtab")
					{
						this.ConvertUserDefinedTab(levelElement, (XmlElement)xmlNode);
					}
				}
			}

			// "tabs" must become "components" before the next call, because
			// GenerateGeneralNodeIfNotGenerated looks up and appends under "components".
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNode(entityManagerNode, "entityManager");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				// The root level is skipped, so this answers only whether the parameters equal the
				// key of some subordinate level. The first match returns true.
				if (level != mainTransactionObject.Structure.Root && this.EntityManagerParametersEqualToLevel(entityManagerNode, level))
				{
					return true;
				}
			}
			return false;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// Compares by name as sets, in both directions: every parameter must be a key
			// attribute, and every key attribute must be a parameter. For example, key {A, B} with
			// parameters {A, A, B} gives true, while parameters {A} gives false.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (XmlNode parameterNode in parameterNodes)
			{
				if (transactionLevel.PrimaryKey.Find(attribute => attribute.Name == parameterNode.Attributes["name"].Value) == null)
				{
					return false;
				}
			}
			foreach (TransactionAttribute key in transactionLevel.PrimaryKey)
			{
				bool isInParameters = false;

				foreach (XmlNode parameterNode in parameterNodes)
				{
					if (parameterNode.Attributes["name"].Value == key.Name)
					{
						isInParameters = true;
						break;
					}
				}

				if (!isInParameters)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
            XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

            // Only checks that every key attribute is present among the parameters; extra
            // parameters are allowed. A level with no key attributes gives true.
            foreach (TransactionAttribute key in transactionLevel.PrimaryKey)
            {
                bool isInPK = false;

                foreach (XmlNode parameterNode in parameterNodes)
                {
                    if (parameterNode.Attributes["name"].Value == key.Name)
                    {
                        isInPK = true;
                        break;
                    }
                }

                if (!isInPK)
                {
                    return false;
                }
            }
            return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
			{
				masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// Makes the call idempotent: an existing "general" component is left as is and no
			// second one is added.
			if (entityManagerNode.SelectSingleNode("components/general") != null)
			{
				return;
			}
			XmlElement xmlElement = entityManagerNode.OwnerDocument.CreateElement("general");
			XmlAttribute xmlAttribute2 = entityManagerNode.OwnerDocument.CreateAttribute("code");
			XmlAttribute xmlAttribute3 = entityManagerNode.OwnerDocument.CreateAttribute("description");
			XmlAttribute xmlAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");
			xmlAttribute2.Value = "General";
			xmlAttribute3.Value = "General";
			// The component name is the level's name followed by "General". For example, level
			// "Customer" gives "CustomerGeneral".
			xmlAttribute.Value = levelElement.Attributes["name"].Value + "General";
			xmlElement.Attributes.Append(xmlAttribute2);
			xmlElement.Attributes.Append(xmlAttribute3);
			xmlElement.Attributes.Append(xmlAttribute);
			entityManagerNode.SelectSingleNode("components").AppendChild(xmlElement);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
            // A tab without a "transaction" child yields an empty string rather than null.
            if (transactionElement != null)
            {
                return this.ReplaceOperationPrefix(transactionElement.Attributes["name"].Value);
            }
            return "";
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute xmlAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			xmlAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(xmlAttribute);
			// The attribute must be appended before this call, since the reference conversion
			// works on the attribute named "relatedTransaction" on the tab.
			this.ConvertAttributeReferenceProperty(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
		}
    }
}
