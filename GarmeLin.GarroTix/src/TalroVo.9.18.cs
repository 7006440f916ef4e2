/*
 * Converts an entity-manager XML node from an older pattern instance into the newer layout,
 * editing the element in place. ConvertEntityManagerNode is the entry point: it tags the node with
 * its instance name, converts caption and master page, then compares the node's parameters with
 * the primary keys of the main transaction's levels. Based on that comparison it removes or keeps
 * the parameters, or marks them for building components. It then sends each tab to a converter
 * chosen by the tab's type and finally orders the children and makes sure a general component
 * exists. Parameter-to-key comparisons ignore case, and all steps rely on the base class's
 * currentModel and _mainTransactionObject.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Collections;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Adds entity-manager and tab conversion steps on top of PatternImportHelper, whose
    /// conversion, logging and ordering members it calls directly.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            // Records the name of the instance this node came from, before any other attribute is
            // changed.
            XmlAttribute attInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            XmlAttribute attCaption;
            XmlAttribute attCaptionConverted;
            attInstanceName.Value = instanceName;
            entityManagerNode.Attributes.Append(attInstanceName);
            // Text conversion of the caption runs before the caption is checked against model
            // attributes below.
            ConvertTextProperty(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);
            if (entityManagerNode == null)
                return;

            // A caption that names an attribute in currentModel moves to captionAtt and its
            // reference is updated. Any other caption moves to captionValue. Either way caption
            // itself is left empty, so a caption "CustomerName" that matches an attribute ends as
            // captionAtt="CustomerName", caption="".
            if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
            {
                attCaptionConverted = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                attCaptionConverted.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(attCaptionConverted);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
                UpdateReferenceCaptionAndLog(entityManagerNode, "captionAtt", ObjClass.Attribute);
            }
            else
            {
                attCaption = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                attCaption.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(attCaption);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
            }

            RenameNode(entityManagerNode, "backToSelection", "backToWorkWith");

            // The main transaction supplies the root level and all levels used by the parameter
            // checks below.
            Transaction mainTransactionObject = (Transaction)_mainTransactionObject;
            bool sameParamsAsLevel = true;
            bool partOfMainLevelPK = false;
            bool ignoreEntityManager = false;
            bool panelTabsConverted;
            string invalidParameterMsg;

            // Three outcomes. If the parameters match a subordinate level's key, or the caller
            // says this is a subordinate level, they are kept and flagged for components. If they
            // match the root key exactly, they are removed. Otherwise they are kept, with an error
            // logged when they do not cover the root key.
            if (isSubordLevel == true || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
            {
                sameParamsAsLevel = false;
                partOfMainLevelPK = true;
                ignoreEntityManager = true;
            }
            else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
            {
                // A missing key attribute is only logged as an instance error and a warning.
                // Conversion still continues with the parameters kept.
                if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
                {
                    invalidParameterMsg = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                    LogInstanceError(entityManagerNode, invalidParameterMsg);
                    LogWarning("EntityManager: " + entityManagerNode.Attributes["name"].Value + invalidParameterMsg);
                }
                sameParamsAsLevel = false;
            }

            // Parameters equal to the root level's key add nothing, so the whole parameters
            // element is dropped.
            if (sameParamsAsLevel)
            {
                RemoveNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
            }

            if (ignoreEntityManager == true)
            {
                // Set only for the subordinate-level case, marking that the kept parameters are
                // used to create components.
                XmlAttribute attUse = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                attUse.Value = "True";
                entityManagerNode.Attributes.Append(attUse);
            }

            // Accumulates with |= across tabs, so once one tabular tab reports a panel conversion,
            // later tabular tabs receive true.
            panelTabsConverted = false;
            foreach (System.Xml.XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
            {
                // In the subordinate-level case, a tab with no parameter of its own inherits the
                // entity manager's parameters. A parameters element is created if the tab lacks
                // one.
                if (partOfMainLevelPK && tab.SelectNodes("parameters/parameter").Count == 0)
                {
                    XmlNode parametersNode = tab.SelectSingleNode("parameters");
                    if (parametersNode == null)
                    {
                        parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
                        tab.AppendChild(parametersNode);
                    }

                    foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
                    {
                        // Cloned so the entity manager keeps its own parameter nodes and each tab
                        // gets separate copies.
                        parametersNode.AppendChild(parameterNode.Clone());
                    }
                }

                // The type is compared in lower case. A tab whose type matches none of these
                // branches is left unconverted.
                if (tab.Attributes["type"].Value.ToLower() == "tabular")
                    panelTabsConverted |= ConvertTabularNode(levelElement, (XmlElement)tab, false, panelTabsConverted);
                else if (tab.Attributes["type"].Value.ToLower() == "grid")
                {
                    ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                }
                else if (tab.Attributes["type"].Value.ToLower() == "defaultgrid")
                {
                    // A default grid tab goes through its own conversion first and then through
                    // the ordinary grid conversion.
                    ConvertDefaultGridTab(levelElement, (XmlElement)tab);
                    ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                }
                else if (tab.Attributes["type"].Value.ToLower() == "userdefined" || tab.Attributes["type"].Value.ToLower() == "referencedtab")
                {
                    ConvertUserDefinedTab(levelElement, (XmlElement)tab);
                }
            }

            // Ordering happens after every tab is converted, so elements added during conversion
            // are placed too.
            JustOrder((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            // Runs after the tab loop, so the check sees the components child as the tab
            // conversions left it.
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            JustOrder(entityManagerNode, "entityManager");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            // True as soon as any non-root level has a key equal to the parameter set; the root
            // level is skipped because the caller checks it separately.
            bool parametersEqual = false;
            foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
            {
                if (!transactionLevel.Equals(mainTransactionObject.Structure.Root) && EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
                {
                    parametersEqual = true;
                    break;
                }
            }
            return parametersEqual;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode,TransactionLevel transactionLevel)
        {
            // Set equality by name in two passes: every parameter must be a key attribute, and
            // every key attribute must have a parameter. Parameters A, A against key [A] count as
            // equal. Equally, no parameters against an empty key gives true, while no parameters
            // against a non-empty key gives false.
            bool parametersEqual = true;
            XmlNodeList entityManagerParameters;

            entityManagerParameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (XmlNode parameterNode in entityManagerParameters)
            {
                if (transactionLevel.PrimaryKey.Find(levelKeyAttr => levelKeyAttr.Name.ToLower().Equals(parameterNode.Attributes["name"].Value.ToLower())) == null)
                {
                    parametersEqual = false;
                    break;
                }
            }
            if (parametersEqual == false)
                return false;

            foreach (TransactionAttribute levelKeyAttr in transactionLevel.PrimaryKey)
            {
                bool isAnyParamEqualToKeyAttr = false;
                foreach (XmlNode parameterNode in entityManagerParameters)
                {
                    if (parameterNode.Attributes["name"].Value.ToLower().Equals(levelKeyAttr.Name.ToLower()))
                    {
                        isAnyParamEqualToKeyAttr = true;
                        break;
                    }
                }
                if (!isAnyParamEqualToKeyAttr)
                    return false;
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList entityManagerParameters;


            // Only checks that every key attribute appears among the parameters; extra parameters
            // are allowed. Key [A, B] with parameters A, B, C gives true here, although the
            // equality check above gives false.
            entityManagerParameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (TransactionAttribute levelKeyAttr in transactionLevel.PrimaryKey)
            {
                bool isAnyParamEqualToKeyAttr = false;
                foreach (XmlNode parameterNode in entityManagerParameters)
                {
                    if (parameterNode.Attributes["name"].Value.ToLower().Equals(levelKeyAttr.Name.ToLower()))
                    {
                        isAnyParamEqualToKeyAttr = true;
                        break;
                    }
                }
                if (!isAnyParamEqualToKeyAttr)
                    return false;

            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
            {
                masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            // Only when no general component exists does it append one with code and description
            // "General" and a name built from the level name. Level "Customer" gives
            // "CustomerGeneral". The components child must already exist.
            if(entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement newGeneralNode = entityManagerNode.OwnerDocument.CreateElement("general");
                XmlAttribute code = entityManagerNode.OwnerDocument.CreateAttribute("code");
                XmlAttribute caption = entityManagerNode.OwnerDocument.CreateAttribute("description");
                XmlAttribute attName = entityManagerNode.OwnerDocument.CreateAttribute("name");
                code.Value = "General";
                caption.Value = "General";
                attName.Value = levelElement.Attributes["name"].Value + "General";

                newGeneralNode.Attributes.Append(code);
                newGeneralNode.Attributes.Append(caption);
                newGeneralNode.Attributes.Append(attName);
                entityManagerNode.SelectSingleNode("components").AppendChild(newGeneralNode);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            // Resolves the name found on the tab's transaction child through
            // GetRelatedTransactionName. With no transaction child it returns an empty string.
            XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionElement != null)
                return this.GetRelatedTransactionName(transactionElement.Attributes["name"].Value);
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            XmlAttribute attRelatedTrn;
            // An existing relatedTransaction attribute is reused. A new one is prepended, so it
            // becomes the tab's first attribute.
            if (entityManagerTab.Attributes["relatedTransaction"] == null)
            {
                attRelatedTrn = (XmlAttribute)entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
                entityManagerTab.Attributes.Prepend(attRelatedTrn);
            }
            else
            {
                attRelatedTrn = entityManagerTab.Attributes["relatedTransaction"]; ;
            }
            attRelatedTrn.Value = transactionName;
            // The reference is updated after the value is set, so it sees the new transaction
            // name.
            UpdateReferenceCaptionAndLog(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
    }
}
