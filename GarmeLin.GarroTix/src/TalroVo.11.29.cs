/*
 * After a pattern instance is converted, this copies settings from the old instance's XML onto the
 * instance's Transaction. It carries over the business-entity name used for entity security, the
 * five user-activity names, and per-attribute link settings held in the
 * _autoLinkTransactionAttribute field of this partial class. PostConvertInstance reads the old
 * document's root element and writes values through Transaction.SetPropertyValue, either directly
 * or through the SetPropertyValue helper below. Each branch that writes values marks the
 * transaction Dirty.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Exceptions;
using Artech.Common.Extensions;
using Artech.Common.Framework.Commands;
using Artech.GxClasses.Framework;
using Artech.GxClasses.Framework.Helpers.Xml90;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilder.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Artech.Packages.Patterns.Infrastructure.Extensions;
using GarmeLin.K2B.Common;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Utils.Dependencies;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Entities;  
using Artech.Common.Helpers;  
using Artech.Common.Helpers.Errors;  
using Artech.Common.Helpers.Structure;  
using Artech.Common.Properties;  
using Artech.Udm.Framework;  
using Artech.Genexus.Common;  
using Artech.Architecture.Common.Collections; 
using Artech.Architecture.Language.Service;  
using Artech.Genexus.Common.Entities;  
using Jalnora.SELDAZO.Common;  
using Artech.Packages.Patterns;  
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        
        /// <summary>
        /// Takes each setting from the old XML and applies it only when its element or entries are
        /// present, so missing sections leave the transaction untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Transaction mainTransaction;
            XmlDocument xmlOldInstanceDoc;
            XmlNode rootNode;
            XmlNode activityNamingNode;
            XmlNode businessEntityNode;

            // The instance's object must be a Transaction; for any other type the as-cast yields
            // null and the property calls below would throw NullReferenceException.
            mainTransaction = instance.KBObject as Transaction;
            xmlOldInstanceDoc = oldInstanceFile.Document;
            rootNode = xmlOldInstanceDoc.DocumentElement;
            // A bare element name matches only a direct child of the root element.
            businessEntityNode = rootNode.SelectSingleNode("BusinessEntity");
            if (businessEntityNode != null )
            {
                // An empty name leaves EntitySecurityName unchanged and does not mark the
                // transaction dirty.
                if (!String.IsNullOrEmpty(businessEntityNode.Attributes["name"].Value))
                {
                    mainTransaction.SetPropertyValue("EntitySecurityName", businessEntityNode.Attributes["name"].Value);
                    mainTransaction.Dirty = true;
                }
            }
            // Unlike BusinessEntity, an absent attribute here clears its property: <ActivityNaming
            // insert="X"/> sets UserActivityInsert to X and the other four properties to empty
            // strings.
            activityNamingNode = rootNode.SelectSingleNode("ActivityNaming");
            if (activityNamingNode != null)
            {
                SetPropertyValue(mainTransaction, "UserActivityInsert", activityNamingNode.Attributes["insert"]);
                SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNamingNode.Attributes["update"]);
                SetPropertyValue(mainTransaction, "UserActivityDelete", activityNamingNode.Attributes["delete"]);
                SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNamingNode.Attributes["display"]);
                SetPropertyValue(mainTransaction, "UserActivityList", activityNamingNode.Attributes["list"]);
                mainTransaction.Dirty = true;
            }

            // Each entry writes three properties on the transaction attribute named by
            // FullAttributeName. Both Structure and the transaction are flagged dirty because the
            // attributes belong to the structure part.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute transAttribute in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(mainTransaction, transAttribute.FullAttributeName, "AutoLink", transAttribute.AutoLink);
                    SetPropertyInTransactionAttribute(mainTransaction, transAttribute.FullAttributeName, "LinkTo", transAttribute.LinkTo);
                    SetPropertyInTransactionAttribute(mainTransaction, transAttribute.FullAttributeName, "LinkToParameters", transAttribute.LinkToParameters);
                }
                mainTransaction.Structure.Dirty = true;
                mainTransaction.Dirty = true;
            }
        }



        /// <summary>
        /// Maps a missing XML attribute (null) to String.Empty, so the property is always
        /// overwritten and never left at its earlier value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            if (nodeAttribute != null)
            {
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
            }
            else
            {
                mainTransaction.SetPropertyValue(protertyName, String.Empty);
            }
        }

    }
}
