/*
 * Copies settings from an old instance's XML document onto the transaction that the converted
 * pattern instance belongs to. The BusinessEntity name, the five ActivityNaming attributes and the
 * entries held in the shared _autoLinkTransactionAttribute list each become property values on the
 * transaction. Each group that changes something marks the transaction dirty, so the change is
 * treated as modified.
 */
using System.Xml;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.TransformationTools;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Transaction tran = instance.KBObject as Transaction;
            XmlNode instanceNode, transactionDefNode, activityNaming;

            instanceNode = oldInstanceFile.Document.DocumentElement;

            if (instanceNode.SelectSingleNode("BusinessEntity") != null)
            {
                transactionDefNode = instanceNode.SelectSingleNode("BusinessEntity");
				// An absent or empty name attribute leaves EntitySecurityName untouched rather
				// than clearing it.
				if (transactionDefNode.Attributes["name"] != null && !string.IsNullOrEmpty(transactionDefNode.Attributes["name"].Value))
                {
					tran.SetPropertyValue("EntitySecurityName", transactionDefNode.Attributes["name"].Value);
					tran.Dirty = true;
                }
            }

			if (instanceNode.SelectSingleNode("ActivityNaming") != null)
			{
                activityNaming = instanceNode.SelectSingleNode("ActivityNaming");
				// Once ActivityNaming exists, all five properties are written; a missing attribute
				// such as "list" sets that property to an empty string through the helper below.
				SetPropertyValue(tran, "UserActivityInsert", activityNaming.Attributes["insert"]);
				SetPropertyValue(tran, "UserActivityUpdate", activityNaming.Attributes["update"]);
				SetPropertyValue(tran, "UserActivityDelete", activityNaming.Attributes["delete"]);
				SetPropertyValue(tran, "UserActivityDisplay", activityNaming.Attributes["display"]);
				SetPropertyValue(tran, "UserActivityList", activityNaming.Attributes["list"]);
				tran.Dirty = true;
			}

            // Each entry writes AutoLink, LinkTo and LinkToParameters on the structure attribute
            // it names, so two entries for one attribute leave the later entry's values.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute autoLinkAttribute in _autoLinkTransactionAttribute)
                {                        
                    SetPropertyInTransactionAttribute(tran, autoLinkAttribute.AttributeName, "AutoLink", autoLinkAttribute.AutoLink);
                    SetPropertyInTransactionAttribute(tran, autoLinkAttribute.AttributeName, "LinkTo", autoLinkAttribute.LinkTo);
                    SetPropertyInTransactionAttribute(tran, autoLinkAttribute.AttributeName, "LinkToParameters", autoLinkAttribute.LinkToParameters);
                }
                // The structure gets its own dirty flag besides the transaction's, since these
                // edits land on structure attributes.
                tran.Structure.Dirty = true;
                tran.Dirty = true;
            }

        }		

        /// <summary>
        /// A null attribute is stored as an empty string, so a stale value never survives.
        /// </summary>
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            if (nodeAttribute == null)
            {
                mainTransaction.SetPropertyValue(protertyName, string.Empty);
                return;
            }
            mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
        }
	}
}
