/*
 * Copies settings from an old pattern-instance XML document onto the Transaction obtained from the
 * instance by a7SXtny0iNIvmbpPiHB. Optional BusinessEntity and ActivityNaming children of the root
 * element set transaction-level properties. The entries in _autoLinkTransactionAttribute then set
 * link properties on individual transaction attributes. Each group of changes is followed by a
 * call to pyhCghyM3Icx7b4Ygqr with true. SetPropertyValue is the helper that writes an XML
 * attribute's value, or an empty string when the attribute is absent.
 */
using System.Xml;
using System;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
using Artech.Common.Compatibility;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Properties;
using Artech.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Framework;
using Artech.Common;
using Artech.Architecture.Language.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.GXplorer.Common;
using Artech.Common.Framework.Navigation;
using Artech.Architecture.UI.Framework.Designer;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework;
using Artech.Architecture;
using Microsoft.Win32;
using Artech.Common.Framework.IO;
using Jalnora.SELDAZO.Common.Conversion.Tasks;
using LanviRa.Utils.XmlHelper;
using LanviRa.Utils.Path;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.CoreSym;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        #region Import Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Jalnora.Genexus.Common.Objects.Transaction obj = a7SXtny0iNIvmbpPiHB(instance) as Jalnora.Genexus.Common.Objects.Transaction;
            XmlNode XmlNode_Root = oldInstanceFile.Document.DocumentElement;

            // The relative name "BusinessEntity" matches only a direct child element of the root.
            // The node is selected again on the next line.
            if (XmlNode_Root.SelectSingleNode("BusinessEntity") != null)
            {
                XmlNode XmlNode_BussinessEntity = XmlNode_Root.SelectSingleNode("BusinessEntity");
                XmlAttribute nameAttribute = XmlNode_BussinessEntity.Attributes["name"];
                // EntitySecurityName is written only when the name attribute exists and is
                // non-empty. Otherwise the property and the follow-up call are skipped.
                if (nameAttribute != null && !string.IsNullOrEmpty(nameAttribute.Value))
                {
                    obj.SetPropertyValue("EntitySecurityName", nameAttribute.Value);
                    pyhCghyM3Icx7b4Ygqr(obj, true);
                }
            }

            if (XmlNode_Root.SelectSingleNode("ActivityNaming") != null)
            {
                XmlNode XmlNode_BPMActivityNaming = XmlNode_Root.SelectSingleNode("ActivityNaming");
                // All five attributes go through SetPropertyValue, so each of the five properties
                // is always written. An attribute missing from the element, such as no "delete",
                // clears its property to an empty string.
                SetPropertyValue(obj, "UserActivityInsert", XmlNode_BPMActivityNaming.Attributes["insert"]);
                SetPropertyValue(obj, "UserActivityUpdate", XmlNode_BPMActivityNaming.Attributes["update"]);
                SetPropertyValue(obj, "UserActivityDelete", XmlNode_BPMActivityNaming.Attributes["delete"]);
                SetPropertyValue(obj, "UserActivityDisplay", XmlNode_BPMActivityNaming.Attributes["display"]);
                SetPropertyValue(obj, "UserActivityList", XmlNode_BPMActivityNaming.Attributes["list"]);
                pyhCghyM3Icx7b4Ygqr(obj, true);
            }

            if (_autoLinkTransactionAttribute.Count <= 0)
            {
                return;
            }

            // Each entry sets three properties on the transaction attribute named by
            // AttributeName.
            foreach (AutoLinkTransactionAttribute linkTransAttri in _autoLinkTransactionAttribute)
            {
                SetPropertyInTransactionAttribute(obj, linkTransAttri.AttributeName, "AutoLink", linkTransAttri.AutoLink);
                SetPropertyInTransactionAttribute(obj, linkTransAttri.AttributeName, "LinkTo", linkTransAttri.LinkTo);
                SetPropertyInTransactionAttribute(obj, linkTransAttri.AttributeName, "LinkToParameters", linkTransAttri.IsLinkToParameter);
            }
            // The Structure is passed before the transaction itself, and both calls pass true.
            pyhCghyM3Icx7b4Ygqr(obj.Structure, true);
            pyhCghyM3Icx7b4Ygqr(obj, true);
        }

        /// <summary>
        /// For the element &lt;ActivityNaming insert="Add"/&gt;, UserActivityInsert becomes "Add".
        /// The other four properties become "" because their attributes are null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPropertyValue(Jalnora.Genexus.Common.Objects.Transaction mainTransaction, string protertyName, System.Xml.XmlAttribute nodeAttribute)
        {
            if (nodeAttribute != null)
            {
                mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
            }
            else
            {
                mainTransaction.SetPropertyValue(protertyName, string.Empty);
            }
        }
        #endregion
    }
}
