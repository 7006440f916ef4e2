/*
 * Copies settings from an older pattern instance's XML onto the converted instance's first
 * referenced transaction. An optional BusinessEntity node supplies the entity security name, and
 * an optional ActivityNaming node supplies five user-activity names. Entries in the class's
 * _autoLinkTransactionAttribute collection then set link properties on individual transaction
 * attributes. Each group saves the transaction once its own changes are made.
 */
#region using 

using System.Linq;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Sections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI;
using ObjectTransformation = Artech.Packages.Patterns.Objects.ObjectTransformation;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Artech.Common;
using System.Diagnostics.CodeAnalysis;
using LanviRa.Resources;
using LanviRa.Utils;

#endregion

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {

        #region Patterns v3 Methods

        /// <summary>
        /// Post conversion of a Pattern instance after converting it from an older version
        /// </summary>
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            // The first reference is the transaction that receives every converted setting below.
            Transaction mainTransaction = instance.References[0] as Transaction;
            XmlNode binding = oldInstanceFile.Document.DocumentElement;

            if(binding.SelectSingleNode("BusinessEntity") != null)
            {
                XmlNode businessEntity = binding.SelectSingleNode("BusinessEntity") as XmlNode;

                // An empty name leaves EntitySecurityName as it was and skips the save.
                if (!string.IsNullOrEmpty(businessEntity.Attributes["name"].Value))
                {
                    mainTransaction.SetPropertyValue("EntitySecurityName", businessEntity.Attributes["name"].Value);
                    mainTransaction.EnsureSave(true);
                }
            }

            if (binding.SelectSingleNode("ActivityNaming") != null)
            {
                XmlNode activityNaming = binding.SelectSingleNode("ActivityNaming");
                // A missing activity attribute clears its property to an empty string instead of
                // keeping the old value. For example, a node with only insert="X" sets
                // UserActivityInsert to X and the other four properties to empty.
                SetPropertyValue(mainTransaction, "UserActivityInsert", activityNaming.Attributes["insert"]);
                SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNaming.Attributes["update"]);
                SetPropertyValue(mainTransaction, "UserActivityDelete", activityNaming.Attributes["delete"]);
                SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNaming.Attributes["display"]);
                SetPropertyValue(mainTransaction, "UserActivityList", activityNaming.Attributes["list"]);
                mainTransaction.EnsureSave(true);
            }

            // When the collection is empty, no attribute is touched and nothing is saved.
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute _autoLink in _autoLinkTransactionAttribute)
                {
                    SetPropertyInTransactionAttribute(mainTransaction, _autoLink._transactionAttribute, "AutoLink", _autoLink._autoLink);
                    SetPropertyInTransactionAttribute(mainTransaction, _autoLink._transactionAttribute, "LinkTo", _autoLink._linkTo);
                    SetPropertyInTransactionAttribute(mainTransaction, _autoLink._transactionAttribute, "LinkToParameters", _autoLink._linkToParameter);
                }
                // The structure part and then the transaction are saved once after all entries are
                // applied, not once per entry.
                mainTransaction.Structure.EnsureSave(true);
                mainTransaction.EnsureSave(true);
            }
        }

        /// <summary>
        /// Assigns the attribute's value to the named transaction property, or an empty string when
        /// the attribute is null, so the property is assigned in both cases.
        /// </summary>
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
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
