using System;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Organization;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using System.IO;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.RulesModel;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.A2BPattern.ObjectDefinition;
using Jalnora.SELDAZO.Common.Interfaces;
using Artech.Packages.Patterns.A2BPattern.Extensions;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		#region Convert Methods

		/// <summary>
		/// Perform any changes to be done before converting the instance.
		/// </summary>
		/// <param name="instanceNode">Instance node.</param>
		/// <param name="levelElement">Level element for the instance part (Form, Panel, Compile File, etc).</param>
		/// <param name="entityManagerNode">Entity Manager node.</param>
		/// <param name="isSubordLevel">True if the level of the instance is subordinated to the level where the Main Transaction is.</param>
		/// <param name="instanceName">Object name of the instance.</param>
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
            // This records the source instance name on the node so later steps can still find it.
            XmlAttribute instanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            Transaction transaction;
            bool convertParameters, generateBCInTransaction, useParametersToCreateComponents;
            bool initializeGridTab = false;

            instanceNameAtt.Value = instanceName;
            entityManagerNode.Attributes.Append(instanceNameAtt);

            ConvertAttribute(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            //If the caption is the name of an attribute, it is kept as the caption attribute; otherwise, as the caption value.
            if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes.GetNamedItem("caption").Value) != null)
            {
                XmlAttribute formCaption = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                formCaption.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
                entityManagerNode.Attributes.Append(formCaption);
                // The caption is emptied after its text is moved. Only one of captionAtt or
                // captionValue then carries the caption.
                entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
                ConvertAttribute(entityManagerNode, "captionAtt", Jalnora.Genexus.Common.ObjClass.Attribute);
            }
            else
            {
                XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                captionValue.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
                entityManagerNode.Attributes.Append(captionValue);
                entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
            }

            ConvertPropertyValueRemovingGXEditStringPrefix(entityManagerNode, "backToSelection", "backToWorkWith");

            transaction = (Transaction)_mainTransactionObject;
            convertParameters = true;
            generateBCInTransaction = false;
            useParametersToCreateComponents = false;

            //If entity manager parameters are equal to a subordinated level, the parameters are used to create the components.
            if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transaction))
            {
                convertParameters = false;
                generateBCInTransaction = true;
                useParametersToCreateComponents = true;
            }
            else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transaction.Structure.Root))
            {
                if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transaction.Structure.Root))
                {
                    string message = @"An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                    LogInstanceError(entityManagerNode, message);
                    LogWarning(message + @"EntityManager: " + entityManagerNode.Attributes.GetNamedItem("name").Value);
                }

                convertParameters = false;
            }

            if (convertParameters)
            {
                ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode(@"parameters"));
            }

            if (useParametersToCreateComponents)
            {
                XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                useParametersAttribute.Value = "True";
                entityManagerNode.Attributes.Append(useParametersAttribute);
            }

            //Convert tabs
            foreach (XmlNode tabNode in entityManagerNode.SelectNodes(@"tabs/tab"))
            {
                // When the entity manager's parameters match a subordinated level, each tab that
                // declares no parameters of its own inherits them. Tabs that already list
                // parameters keep their own.
                if (generateBCInTransaction && tabNode.SelectNodes(@"parameters/parameter").Count == 0)
                {
                    XmlNode parametersNode = tabNode.SelectSingleNode(@"parameters");

                    if (parametersNode == null)
                    {
                        parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
                        tabNode.AppendChild(parametersNode);
                    }

                    foreach (XmlNode entityManagerParameterNode in entityManagerNode.SelectNodes(@"parameters/parameter"))
                    {
                        // Each parameter is cloned because an XML node can have only one parent.
                        // Appending the original would move it out of the entity manager's
                        // parameters, and the next tab would get nothing.
                        parametersNode.AppendChild(entityManagerParameterNode.Clone());
                    }
                }

                // Tab types are matched case-insensitively. A tab whose type is not listed here is
                // left unconverted. A tab with no type attribute makes this line throw.
                switch (tabNode.Attributes.GetNamedItem("type").Value.ToLower())
                {
                    case "tabular":
                        // The flag only ever moves from false to true. Once one tabular tab
                        // reports that it initialized the grid tab, later tabular tabs receive
                        // true, so that work is done only for the first such tab.
                        initializeGridTab = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, initializeGridTab) || initializeGridTab;
                        break;

                    case "grid":
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                        break;

                    case "defaultgrid":
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        // A default grid tab is first converted as a default grid and then goes
                        // through the same conversion as a plain grid tab.
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                        break;

                    case "userdefined":
                    case "referencedtab":
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                        break;
                }
            }

            // This runs after every tab is converted, so tab conversions still see the components
            // value before the prefix is removed.
            ConvertPropertyValueRemovingGXEditStringPrefix((XmlElement)entityManagerNode.SelectSingleNode(@"tabs"), "components");

            //If the general node of the components does not exist, generate it.
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

            // The entity manager's own value is converted last, after the tabs and the general
            // component.
            ConvertPropertyValueRemovingGXEditStringPrefix(entityManagerNode, "entityManager");
        }

		#endregion

		#region Entity Manager Methods
		/// <summary>
		/// Checks if parameters in Entity Manager are equal to the primary key of a level other than the root level.
		/// </summary>
		/// <param name="entityManagerNode">Node of the entity manager)</param>
		/// <param name="mainTransactionObject">Main transaction object</param>
		/// <returns></returns>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
            foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				// The root level is skipped. Matching its key is handled separately by the caller.
				if (transactionLevel != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
				{
					return true;
				}
			}
            return false;
        }

        /// <summary>
        /// Returns true if EntityManager parameters coincide with the pk of the level received in the method.
        /// </summary>
        /// <param name="entityManagerNode">entityManagerNode.</param>
        /// <param name="transactionLevel">Level to validate PK.</param>
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameters = entityManagerNode.SelectNodes(@"parameters/parameter");

			//First validate whether all the EM parameters are included in the pk of the level
			foreach (XmlNode parameterNode in parameters)
			{
				// This is set equality by name in both directions. Every parameter must be a key
				// attribute, and every key attribute must be a parameter. Parameters listed twice
				// do not make it fail.
				if (transactionLevel.PrimaryKey.Find(attribute => attribute.Name == parameterNode.Attributes.GetNamedItem("name").Value) == null)
				{
					return false;
				}
			}

			//Second, validate all the attributes of the primary key of the level are EM parameters.
            foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
			{
                bool foundAttribute = false;
                foreach (XmlNode parameter in parameters)
                {
                    if (parameter.Attributes.GetNamedItem("name").Value == attribute.Name)
                    {
                            foundAttribute = true;
                            break;
                    }
                }
                if (!foundAttribute)
                {
                     return false;
                }
			}

			return true;
		}

		/// <summary>
		/// Defines if the level's Primary Key is included in the Entity Manager parameters.
		/// </summary>
		/// <param name="entityManagerNode">Node of the entity manager.</param>
        /// <param name="transactionLevel">Level whose PK must be included in the EM parameters.</param>
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			XmlNodeList parameters = entityManagerNode.SelectNodes(@"parameters/parameter");

            // This only checks containment. Every key attribute must appear among the parameters,
            // and extra parameters are allowed. A level with an empty key returns true.
            foreach (TransactionAttribute levelAttribute in transactionLevel.PrimaryKey)
			{
                bool foundAttribute = false;
                foreach (XmlNode parameter in parameters)
                {
                    if (parameter.Attributes.GetNamedItem("name").Value == levelAttribute.Name)
                    {
                        foundAttribute = true;
                        break;
                    }
                }
                if (!foundAttribute)
                {
                    return false;
                }
			}

			return true;
		}
        /// <summary>
        /// Convert MasterPageProperty
        /// </summary>
        /// <param name="masterPageNode"></param>
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            // The default and no-master-page markers are kept as they are.
            if (masterPageNode.Attributes.GetNamedItem("masterPage").Value == "<default>")
                return;
            if (masterPageNode.Attributes.GetNamedItem("masterPage").Value == "<none>")
                return;
            // Any other master page name gets an "H" prefix, for example "Main" becomes "HMain".
            masterPageNode.Attributes.GetNamedItem("masterPage").Value = "H" + masterPageNode.Attributes.GetNamedItem("masterPage").Value;
        }
        #endregion

        #region General Node
        /// <summary>
        /// Generates general node if not generated.
        /// </summary>
        /// <param name="entityManagerNode">Node of the entity manager.</param>
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            // If a general component already exists, nothing is added, so repeated calls never
            // create a second one.
            if (entityManagerNode.SelectSingleNode(@"components/general") != null)
                return;

            XmlElement generalElement = entityManagerNode.OwnerDocument.CreateElement("general");
            XmlAttribute codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
            XmlAttribute descriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
            XmlAttribute nameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");

            descriptionAttribute.Value = "General";
            // The name is built from the level name, for example level "Customer" gives
            // "CustomerGeneral".
            nameAttribute.Value = levelElement.Attributes.GetNamedItem("name").Value + "General";
            codeAttribute.Value = "General";

            generalElement.Attributes.Append(codeAttribute);
            generalElement.Attributes.Append(descriptionAttribute);
            generalElement.Attributes.Append(nameAttribute);
            // This assumes a components node already exists under the entity manager.
            entityManagerNode.SelectSingleNode(@"components").AppendChild(generalElement);
        }
        #endregion

        /// <summary>
        ///  Get parameter's transaction name.
        /// </summary>
        /// <param name="tabElement">Tab element</param>
        /// <returns></returns>
        public string GetTabTransactionName(XmlElement tabElement)
		{
			XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode(@"transaction");

			if (transactionElement != null)
			{
				return ConvertObjectName(transactionElement.Attributes.GetNamedItem("name").Value);
			}

			// A tab without a transaction element yields an empty name instead of null.
			return string.Empty;
		}

		/// <summary>
		/// Sets the related transaction for a tab of the EntityManager form.
		/// </summary>
		/// <param name="entityManagerTab">EntityManagerTab.</param>
		/// <param name="transactionName">Local part for the transaction name.</param>
		public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
		{
			XmlAttribute relatedTransactionAttribute;

			relatedTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
			relatedTransactionAttribute.Value = transactionName;
			entityManagerTab.Attributes.Append(relatedTransactionAttribute);

			// The attribute is added first and then converted as a transaction reference, so
			// ConvertAttribute finds it on the tab.
			ConvertAttribute(entityManagerTab, "relatedTransaction", Jalnora.Genexus.Common.ObjClass.Transaction);
		}
	}
}
