/*
 * Checks imported entity manager XML against the primary keys of a transaction's levels and
 * adjusts nodes of that XML during a pattern import. Parameter names under parameters/parameter
 * are compared by name with a level's primary key attributes, either as an exact match or as
 * containment, and a subordinated-level search applies the exact match to every non-root level.
 * The other methods rewrite a masterPage value, add a general component when none exists, resolve
 * a tab's transaction name through the model's location table and record a related transaction on
 * a tab. The methods share no state of their own beyond the inherited context.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            // Returns on the first matching level, skipping the root. Example: root key A,
            // sublevel key A,B and parameters A,B give true; a transaction with only a root level
            // gives false.
            foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
            {
                if (transactionLevel != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            var parametersNode = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (XmlNode node in parametersNode)
            {
                XmlNode parameterNode = node;
                // First pass: every parameter name must be a primary key attribute. Parameters A,B
                // against key A fail here at B.
                bool existParameterInLevel = transactionLevel.PrimaryKey.Find(pk => pk.Name == parameterNode.Attributes["name"].Value) != null;
                if (!existParameterInLevel)
                {
                    return false;
                }
            }

            // Second pass: every key attribute must appear among the parameters, so both passes
            // together require equal name sets. Repeated parameter names do not change the
            // outcome, and no parameters with an empty key give true.
            foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
            {
                bool exitAttribute = false;
                foreach (XmlNode node in parametersNode)
                {
                    if (node.Attributes["name"].Value == transactionAttribute.Name)
                    {
                        exitAttribute = true;
                        break;
                    }
                }
                if (!exitAttribute)
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parametersNode = entityManagerNode.SelectNodes("parameters/parameter");
            // One-way check only: extra parameters are allowed. Parameters A,B,C against key A,B
            // give true, and an empty key always gives true.
            foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
            {
                bool exitAttribute = false;
                foreach (XmlNode node in parametersNode)
                {
                    if (node.Attributes["name"].Value == transactionAttribute.Name)
                    {
                        exitAttribute = true;
                        break;
                    }
                }
                if (!exitAttribute)
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            // Named pages get an H prefix, so Main becomes HMain, while the two placeholder values
            // stay as they are. A second call on the same node prefixes again, giving HHMain.
            if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
            {
                masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            // Nothing is added when a general element already exists. The components element must
            // exist, because the final append dereferences it.
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement generalElement = entityManagerNode.OwnerDocument.CreateElement("general");
                XmlAttribute codeAttr = entityManagerNode.OwnerDocument.CreateAttribute("code");
                XmlAttribute descAttr = entityManagerNode.OwnerDocument.CreateAttribute("description");
                XmlAttribute nameAttr = entityManagerNode.OwnerDocument.CreateAttribute("name");
                codeAttr.Value = "General";
                descAttr.Value = "General";
                // The name is built from the level's name, so level Customer gives
                // CustomerGeneral.
                nameAttr.Value = levelElement.Attributes["name"].Value + "General";
                generalElement.Attributes.Append(codeAttr);
                generalElement.Attributes.Append(descAttr);
                generalElement.Attributes.Append(nameAttr);
                entityManagerNode.SelectSingleNode("components").AppendChild(generalElement);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionElement != null)
            {
                // The transaction element's name attribute is the lookup key, and the found
                // object's Name is returned. A tab without a transaction child yields an empty
                // string.
                var kbObject = _Context.Model.Objects.LocationTable[transactionElement.Attributes["name"].Value];
                return kbObject.Name;
            }
            else
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            XmlAttribute relatedTransactionAttr = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
            relatedTransactionAttr.Value = transactionName;
            // XmlAttributeCollection.Append replaces any existing relatedTransaction attribute, so
            // a repeated call leaves a single attribute.
            entityManagerTab.Attributes.Append(relatedTransactionAttr);
            CreateTransactionElement(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
    }
}
