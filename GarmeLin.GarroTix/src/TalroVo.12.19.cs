/*
 * Copies settings from an old pattern instance's XML file onto the transaction that the converted
 * instance references. PostConvertInstance reads the BusinessEntity and ActivityNaming elements
 * under the document root, then applies the link settings held in _autoLinkTransactionAttribute to
 * individual transaction attributes. Each of these three steps ends with UpdateGeneralProperties.
 * SetPropertyValue turns a possibly missing XML attribute into a property value.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectModel;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Language.Services;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Errors;
using LanviRa.Resources;
using Artech.Common.Helpers.Naming;
using LanviRa.Utils;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using LanviRa.Utils.Helpers;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            // Every property written below goes onto this referenced transaction.
            Transaction businessEntityTransaction = instance.Reference as Transaction;
            XmlNode rootNode = oldInstanceFile.Document.DocumentElement;
            if (rootNode.SelectSingleNode("BusinessEntity") != null)
            {
                XmlNode node = rootNode.SelectSingleNode("BusinessEntity");
                // An empty name leaves EntitySecurityName as it was, and UpdateGeneralProperties
                // is not called for this step.
                if (!string.IsNullOrEmpty(node.Attributes["name"].Value))
                {
                    businessEntityTransaction.SetPropertyValue("EntitySecurityName", node.Attributes["name"].Value);
                    UpdateGeneralProperties(businessEntityTransaction, true);
                }
            }
            // Each of the five properties is written whenever the element exists, so attributes
            // missing from ActivityNaming clear their property rather than keeping it.
            if (rootNode.SelectSingleNode("ActivityNaming") != null)
            {
                XmlNode nodeNaming = (XmlNode)rootNode.SelectSingleNode("ActivityNaming");
                // For example, an ActivityNaming element with only insert="Add" sets
                // UserActivityInsert to "Add" and the other four properties to empty strings.
                SetPropertyValue(businessEntityTransaction, "UserActivityInsert", nodeNaming.Attributes["insert"]);
                SetPropertyValue(businessEntityTransaction, "UserActivityUpdate", nodeNaming.Attributes["update"]);
                SetPropertyValue(businessEntityTransaction, "UserActivityDelete", nodeNaming.Attributes["delete"]);
                SetPropertyValue(businessEntityTransaction, "UserActivityDisplay", nodeNaming.Attributes["display"]);
                SetPropertyValue(businessEntityTransaction, "UserActivityList", nodeNaming.Attributes["list"]);
                UpdateGeneralProperties(businessEntityTransaction, true);
            }
            // With an empty collection, no attribute properties are touched and no update runs.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                // AutoLink, LinkTo and LinkToParameters are set on the transaction attribute named
                // by each entry.
                foreach (AutoLinkTransactionAttribute transAtt in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(businessEntityTransaction, transAtt.AttributeName, "AutoLink", transAtt.AutoLink);
                    SetPropertyInTransactionAttribute(businessEntityTransaction, transAtt.AttributeName, "LinkTo", transAtt.LinkTo);
                    SetPropertyInTransactionAttribute(businessEntityTransaction, transAtt.AttributeName, "LinkToParameters", transAtt.LinkToParameters);
                }
                // The loop changes properties on attributes in the structure, so the structure is
                // updated as well as the transaction itself.
                UpdateGeneralProperties(businessEntityTransaction.Structure, true);
                UpdateGeneralProperties(businessEntityTransaction, true);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            // A missing attribute writes string.Empty instead of skipping the property, which
            // overwrites any earlier value.
            if (nodeAttribute != null)
            {
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
            }
            else
            {
                mainTransaction.SetPropertyValue(protertyName, string.Empty);
            }
        }
    }
}
