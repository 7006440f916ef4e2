/*
 * Copies settings from an old pattern instance's XML document onto the transaction that owns the
 * converted instance. PostConvertInstance reads the root element's BusinessEntity and
 * ActivityNaming children and writes them as transaction properties. It then applies the auto-link
 * entries held in _autoLinkTransactionAttribute to the transaction's attributes. Each group that
 * changes something marks the transaction dirty so the changes are kept.
 */
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;
using System.Windows.Forms;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Parts.Descriptors;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Properties;
using LanviRa.Utils;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.CoreSpecializations;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Progress;
using Artech.Common;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Runs after an instance is converted and uses the instance's parent object as a
        /// Transaction. Each of the three steps runs only when its XML node exists or its
        /// collection has entries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Transaction mainTransaction = instance.ParentObject as Transaction;
            XmlNode instanceNode = oldInstanceFile.Document.DocumentElement;

            // EntitySecurityName is set only when the name attribute holds text, so an empty name
            // leaves the existing value unchanged.
            if (instanceNode.SelectSingleNode("BusinessEntity") != null)
            {
                XmlNode businessEntityNode = instanceNode.SelectSingleNode("BusinessEntity");
                if (!String.IsNullOrEmpty(businessEntityNode.Attributes["name"].Value))
                {
                    mainTransaction.SetPropertyValue("EntitySecurityName", businessEntityNode.Attributes["name"].Value);
                    mainTransaction.Dirty = true;
                }
            }

            // All five activity properties are written whenever this node exists. A missing
            // attribute still overwrites its property, through the helper below.
            if (instanceNode.SelectSingleNode("ActivityNaming") != null)
            {
                XmlNode activityNamingNode = instanceNode.SelectSingleNode("ActivityNaming");
                SetPropertyValue(mainTransaction, "UserActivityInsert", activityNamingNode.Attributes["insert"]);
                SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNamingNode.Attributes["update"]);
                SetPropertyValue(mainTransaction, "UserActivityDelete", activityNamingNode.Attributes["delete"]);
                SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNamingNode.Attributes["display"]);
                SetPropertyValue(mainTransaction, "UserActivityList", activityNamingNode.Attributes["list"]);
                mainTransaction.Dirty = true;
            }

            // For each stored entry, three properties are written on the structure attribute named
            // by AttributeName. With two entries, that makes six writes.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute autoLinkAttribute in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(mainTransaction, autoLinkAttribute.AttributeName, "AutoLink", autoLinkAttribute.AutoLink);
                    SetPropertyInTransactionAttribute(mainTransaction, autoLinkAttribute.AttributeName, "LinkTo", autoLinkAttribute.LinkTo);
                    SetPropertyInTransactionAttribute(mainTransaction, autoLinkAttribute.AttributeName, "LinkToParameters", autoLinkAttribute.LinkToParameters);
                }
                // The structure and the transaction are both marked dirty, because the writes
                // above change the structure part.
                mainTransaction.Structure.Dirty = true;
                mainTransaction.Dirty = true;
            }
        }

        /// <summary>
        /// Writes the attribute's value to the named property, or String.Empty when the attribute
        /// is absent, so a property is never left at its earlier value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            if (nodeAttribute == null)
            {
                mainTransaction.SetPropertyValue(protertyName, String.Empty);
            }
            else
            {
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
            }
        }
    }
}
