/*
 * Compares the parameters of an entity manager's XML definition with transaction-level primary
 * keys and edits pattern XML during import. Three predicates read the names of the
 * "parameters/parameter" nodes and compare them with a level's primary key attributes: exact
 * name-set equality, key containment, and whether any non-root level matches. The other methods
 * change the XML in place: they prefix a master page value, add a "general" component when there
 * is none, read a tab's transaction name, and tag a tab with its related transaction. The class
 * keeps no fields, so the methods can be called in any order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Wizards;
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework;
using Artech.Common.Framework.References;
using Artech.Common.Framework.Services;
using Artech.Common.Framework.Utils;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Wizards.Parameters;
using Artech.Common.Wizards;
using Artech.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WorkWith;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.Wizards;
using Artech.Packages.Patterns;
using GarmeLin.K2B.Common;
using LanviRa.Resources.Components.Selector;
using LanviRa.Resources.Components;
using LanviRa.Utils.UI.ObjectSelector;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Layout;

namespace GarmeLin.GarroTix
{
#region PATTERN IMPORT HELPER

    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Skips the root level and returns true on the first other level whose key names match the
        /// parameter names exactly. For example, parameters CustomerId and OrderId match a second
        /// level keyed on CustomerId and OrderId. A transaction with only a root level always gives
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            foreach (TransactionLevel trnLevel in mainTransactionObject.Structure.GetLevels())
            {
                if (trnLevel != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, trnLevel))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares names in both directions, so the parameter names and the key names must form
        /// the same set. The first pass rejects extra parameters, and the second rejects key
        /// attributes that have no parameter. For example, parameters {A, B} against key {A} fail
        /// the first pass, and {A} against key {A, B} fails the second. Each parameter node needs a
        /// "name" attribute, or reading its value throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameterNodeList = entityManagerNode.SelectNodes("parameters/parameter");
            IEnumerator enumParameterNodeList = parameterNodeList.GetEnumerator();
            while (enumParameterNodeList.MoveNext())
            {
                XmlNode parameterNode = (XmlNode)enumParameterNodeList.Current;
                // This first pass returns false when a parameter names no attribute of the
                // level's primary key. With no parameters the loop body never runs.
                if (transactionLevel.PrimaryKey.Find(delegate(TransactionAttribute rootLevelTrnAtt)
                {
                    return rootLevelTrnAtt != null && rootLevelTrnAtt.Name == parameterNode.Attributes["name"].Value;
                }) == null)
                {
                    return false;
                }
            }
            foreach (TransactionAttribute levelTrnAtt in transactionLevel.PrimaryKey)
            {
                bool trnAttFound = false;
                // The first pass used up the earlier enumerator, so a fresh one restarts the scan
                // over the parameter nodes for each key attribute.
                enumParameterNodeList = parameterNodeList.GetEnumerator();
                while (enumParameterNodeList.MoveNext())
                {
                    if (((XmlNode)enumParameterNodeList.Current).Attributes["name"].Value == levelTrnAtt.Name)
                    {
                        trnAttFound = true;
                        break;
                    }
                }
                if (!trnAttFound)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs only the key-to-parameter half of the equality check, so extra parameters are
        /// allowed. For example, parameters {A, B, C} contain key {A, B} and give true. An empty
        /// key also gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameterNodeList = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (TransactionAttribute levelTrnAtt in transactionLevel.PrimaryKey)
            {
                bool trnAttFound = false;
                IEnumerator enumParameterNodeList = parameterNodeList.GetEnumerator();
                while (enumParameterNodeList.MoveNext())
                {
                    if (((XmlNode)enumParameterNodeList.Current).Attributes["name"].Value == levelTrnAtt.Name)
                    {
                        trnAttFound = true;
                        break;
                    }
                }
                if (!trnAttFound)
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            if (masterPageNode.Attributes["masterPage"].Value == "<none>")
                return;
            if (masterPageNode.Attributes["masterPage"].Value == "<default>")
                return;
            masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
        }

        /// <summary>
        /// The existence check keeps repeated calls from adding a second general component. The new
        /// node's name joins the level name with "General", so level "Customer" gives
        /// "CustomerGeneral". The entity manager node is expected to have a "components" child to
        /// append to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(System.Xml.XmlNode entityManagerNode, System.Xml.XmlNode levelElement)
        {
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement generalNode = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("general");
                XmlAttribute desc = entityManagerNode.OwnerDocument.CreateAttribute("description");            
                XmlAttribute code = entityManagerNode.OwnerDocument.CreateAttribute("code");
                XmlAttribute name = entityManagerNode.OwnerDocument.CreateAttribute("name");
                code.Value = "General";
                desc.Value = "General";
                name.Value = levelElement.Attributes["name"].Value + "General";
                generalNode.Attributes.Append(code);
                generalNode.Attributes.Append(desc);
                generalNode.Attributes.Append(name);          
                entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
            }
        }

        /// <summary>
        /// A tab with no "transaction" child gives an empty string. Otherwise the name attribute's
        /// value is passed through FixK2BTransactionName before it is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement transactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionElement != null)
            {
                return FixK2BTransactionName(transactionElement.Attributes["name"].Value);
            }
            return "";
        }

        /// <summary>
        /// XmlAttributeCollection.Append replaces an attribute of the same name, so calling this
        /// again overwrites relatedTransaction instead of duplicating it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            XmlAttribute relatedAttribute;
            relatedAttribute = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
            relatedAttribute.Value = transactionName;
            entityManagerTab.Attributes.Append(relatedAttribute);
            // The attribute is written first, so it already exists on the tab when its name is
            // passed here together with the Transaction class.
            this.SetRelatedTransactionAttribute(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
    }
#endregion
}
