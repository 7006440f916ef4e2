/*
 * Converts an entity-manager XML node from an older pattern instance into the newer layout,
 * working in place on the node's own document. ConvertEntityManagerNode tags the node with its
 * source instance name, rewrites the caption and master page, and then decides how parameters are
 * handled. It does this by comparing parameter names with the primary keys of the main
 * transaction's levels. It then converts each tab according to its type and finally makes sure a
 * general component exists. The comparison helpers treat parameter names and key attribute names
 * as sets, so neither order nor duplicates affect the result.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            // The source instance name is recorded as an attribute before any other rewriting, so
            // the converted node keeps a link to where it came from.
            XmlAttribute attOriginalInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            XmlAttribute attEntityManagerCaption, attForceCaption;
            XmlAttribute attForceUseInPanel;
            string warning;
            attOriginalInstanceName.Value = instanceName;
            entityManagerNode.Attributes.Append(attOriginalInstanceName);
            ConvertTextProperty(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);
            if (entityManagerNode != null)
            {
                // When the caption text names an attribute of the current model, it moves to
                // captionAtt; otherwise it moves to captionValue. In both cases caption is left
                // empty. For example, a caption equal to an existing attribute name ends up as
                // captionAtt with that name and caption "".
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    attEntityManagerCaption = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    attEntityManagerCaption.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(attEntityManagerCaption);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;

                    SaveDataDesigner(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    attForceCaption = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    attForceCaption.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(attForceCaption);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                }

                SaveDataDesigner(entityManagerNode, "backToSelection", "backToWorkWith");

                // The cast requires the base object to be a Transaction; any other type throws
                // InvalidCastException here.
                Transaction mainTransactionObject = (Transaction)base._mainTransactionObject;
                bool convertParameters = true, parametersWarning = false, forceUseParametersToCreateComponents = false, isGridParameterless;

                // There are three outcomes. On a subordinate level, or when the parameters exactly
                // match a non-root level key, parameters are not converted, tabs without
                // parameters inherit them, and the panel flag is set. When they do not exactly
                // match the root key, parameters are not converted either. When they match the
                // root key exactly, they are converted.
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
                {
                    convertParameters = false;
                    parametersWarning = true;
                    forceUseParametersToCreateComponents = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
                {
                    // The warning is logged only when some root key attribute is absent from the
                    // parameters. Parameters that cover the whole key plus extra names pass
                    // silently.
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
                    {
                        warning = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, warning);
                        LogWarning(warning + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }
                    convertParameters = false;
                }

                if (convertParameters)
                    ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

                if (forceUseParametersToCreateComponents)
                {
                    attForceUseInPanel = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    attForceUseInPanel.Value = "True";
                    entityManagerNode.Attributes.Append(attForceUseInPanel);
                }

                // This flag only ever turns on. Once any tabular conversion returns true, it stays
                // true and is passed into every later tabular call.
                isGridParameterless = false;
                foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // Parameters are copied only into tabs that have none, and only in the
                    // subordinate case. CloneNode(true) gives each tab its own deep copies, so the
                    // entity manager keeps its originals.
                    if (parametersWarning && tabNode.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode parametersNode = tabNode.SelectSingleNode("parameters");
                        if (parametersNode == null)
                        {
                            parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tabNode.AppendChild(parametersNode);
                        }
                        foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            parametersNode.AppendChild(parameterNode.CloneNode(true));
                        }
                    }

                    // Tab types are compared case-insensitively. A type outside the five handled
                    // names is left as is, and a tab without a type attribute throws
                    // NullReferenceException.
                    if (tabNode.Attributes["type"].Value.ToLowerInvariant() == "tabular")
                        isGridParameterless = (ConvertTabularNode(levelElement, (XmlElement)tabNode, false, isGridParameterless) || isGridParameterless);
                    else if (tabNode.Attributes["type"].Value.ToLowerInvariant() == "grid")
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    else if (tabNode.Attributes["type"].Value.ToLowerInvariant() == "defaultgrid")
                    {
                        // A defaultgrid tab goes through two conversions: first its default-grid
                        // settings, then the same grid conversion used for grid tabs.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        // Convert the content of the grid
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabNode.Attributes["type"].Value.ToLowerInvariant() == "userdefined" || tabNode.Attributes["type"].Value.ToLowerInvariant() == "referencedtab")
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                }
            }

            // These steps run after all tabs have been converted, so that whatever the tab
            // conversions added to the node is already present.
            SaveDataDesigner((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            SaveDataDesigner(entityManagerNode, "entityManager");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            // Any name other than the two placeholders gets an "H" prefix, so "Main" becomes
            // "HMain". Running this twice would give "HHMain", so it must be called only once per
            // node.
            if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
                masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            // The root level is skipped because the caller compares against it separately. The
            // result is true at the first other level whose key matches the parameters exactly.
            bool equalToLevel = false;
            foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
            {
                if (transactionLevel == mainTransactionObject.Structure.Root)
                    continue;

                if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
                {
                    equalToLevel = true;
                    break;
                }
            }
            return equalToLevel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            // Equality is checked in both directions: every parameter must be a key attribute, and
            // every key attribute must be a parameter. With key {A,B}, the parameters {B,A} give
            // true, {A} gives false, and {A,B,C} gives false. No parameters against an empty key
            // gives true.
            XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (XmlNode parameterNode in parameterNodes)
            {
                if (transactionLevel.PrimaryKey.Find(x => x.Name == parameterNode.Attributes["name"].Value) == null)
                    return false;
            }

            foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
            {
                bool keyFound = false;
                foreach (XmlNode parameterNode in parameterNodes)
                {
                    if (parameterNode.Attributes["name"].Value == attribute.Name)
                    {
                        keyFound = true;
                        break;
                    }
                }

                if (!keyFound)
                    return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            // Only the key-to-parameter direction is checked here, so extra parameters are
            // allowed. With key {A,B}, the parameters {A,B,C} give true, but {A,C} give false.
            XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (TransactionAttribute attribute in transactionLevel.PrimaryKey)
            {
                bool keyFound = false;
                foreach (XmlNode parameterNode in parameterNodes)
                {
                    if (parameterNode.Attributes["name"].Value == attribute.Name)
                    {
                        keyFound = true;
                        break;
                    }
                }

                if (!keyFound)
                    return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            // The lookup and the append both use the node's own components child, which must
            // already exist for the append on the last step to succeed.
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement newGeneralNode = entityManagerNode.OwnerDocument.CreateElement("general");
                XmlAttribute attCode = entityManagerNode.OwnerDocument.CreateAttribute("code");
                XmlAttribute attDescription = entityManagerNode.OwnerDocument.CreateAttribute("description");
                XmlAttribute attName = entityManagerNode.OwnerDocument.CreateAttribute("name");
                attCode.Value = "General";
                attDescription.Value = "General";
                // The name is built from the level name, so a level "Customer" gets a general
                // component named "CustomerGeneral". Code and description are fixed as "General".
                attName.Value = levelElement.Attributes["name"].Value + "General";
                newGeneralNode.Attributes.Append(attCode);
                newGeneralNode.Attributes.Append(attDescription);
                newGeneralNode.Attributes.Append(attName);

                entityManagerNode.SelectSingleNode("components").AppendChild(newGeneralNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            // A tab without a transaction child yields an empty string rather than null.
            XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionElement != null)
                return ConvertName(transactionElement.Attributes["name"].Value);

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            // XmlAttributeCollection.Append replaces any existing relatedTransaction attribute, so
            // calling this again overwrites the value instead of adding a duplicate.
            XmlAttribute attRelatedTransaction = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
            attRelatedTransaction.Value = transactionName;
            entityManagerTab.Attributes.Append(attRelatedTransaction);
            SaveDataDesigner(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
    }
}
