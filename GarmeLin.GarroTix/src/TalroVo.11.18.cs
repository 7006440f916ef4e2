/*
 * Copies settings from an old pattern instance file onto the transaction attached to the converted
 * instance. PostConvertInstance reads child elements of the old document's root, writes their
 * attribute values as transaction properties, and then applies auto-link settings from the
 * _autoLinkTransactionAttribute collection to the transaction's structure attributes.
 * SetPropertyValue is the helper that turns an attribute that may be missing into a property
 * value.
 */
namespace GarmeLin.GarroTix
{
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework;
    using Artech.Common.Helpers.Structures;
    using Artech.Common.Framework.Selection;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Entities;
    using Artech.Genexus.Common.Interfaces;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Jalnora.SELDAZO.Common;
    using Artech.Packages.Patterns.Custom;
    using Artech.Packages.Patterns.Objects;
    using Artech.Packages.Patterns.Objects.Dependencies;
    using Artech.Packages.Patterns;
    using Artech.Packages.Patterns.Diagnostic;
    using Artech.Udm.Framework;
    using Artech.Udm.Framework.References;
    using Artech.Udm.Framework.References.Arguments;
    using Artech.Common.Properties;
    using LanviRa.Resources;
    using LanviRa.Utils;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Converts the old instances to the new ones (after pattern update).
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Specific for pattern needs. To Be refactored")]
    internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Converts the instance.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="oldInstanceFile">The old instance file.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			var mainTransaction = instance.AttachedObject as Transaction;
			// SelectSingleNode with a bare element name matches only direct children of this root,
			// so BusinessEntity and ActivityNaming nested deeper are not found.
			var structure = (XmlNode)oldInstanceFile.Document.DocumentElement;

			if (structure.SelectSingleNode("BusinessEntity") != null)
			{
				var businessEntity = structure.SelectSingleNode("BusinessEntity");

				// An empty name attribute leaves EntitySecurityName unchanged, unlike the activity
				// names below, which are cleared when missing.
				if (!string.IsNullOrEmpty(businessEntity.Attributes["name"].Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName", businessEntity.Attributes["name"].Value);
					// The Update flag is set only when a property was actually written in this
					// block.
					mainTransaction.Update = true;
				}
			}

			// All five activity properties are always written once ActivityNaming exists. For
			// example, a node with only insert="Add" sets UserActivityInsert to "Add" and the
			// other four to empty strings.
			if (structure.SelectSingleNode("ActivityNaming") != null)
			{
				var activityNaming = structure.SelectSingleNode("ActivityNaming");

				SetPropertyValue(mainTransaction, "UserActivityInsert", activityNaming.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNaming.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", activityNaming.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNaming.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", activityNaming.Attributes["list"]);
				mainTransaction.Update = true;
			}

			// Each collected entry sets AutoLink, LinkTo and LinkToParameters on the structure
			// attribute named by its NameAtt. Nothing is flagged when the collection is empty.
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (AutoLinkTransactionAttribute autoLinkTransactionAttribute in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction, (string)autoLinkTransactionAttribute.NameAtt, "AutoLink", autoLinkTransactionAttribute.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction, (string)autoLinkTransactionAttribute.NameAtt, "LinkTo", autoLinkTransactionAttribute.LinkTo);
					SetPropertyInTransactionAttribute(mainTransaction, (string)autoLinkTransactionAttribute.NameAtt, "LinkToParameters", autoLinkTransactionAttribute.LinkToParameters);
				}

				// Both the structure and the transaction are flagged, because the changes were
				// made on structure attributes rather than on the transaction itself.
				mainTransaction.Structure.Update = true;
				mainTransaction.Update = true;
			}
		}

		/// <summary>
		/// Sets the property values.
		/// </summary>
		/// <param name="mainTransaction">The main transaction.</param>
		/// <param name="protertyName">Name of the protertyName.</param>
		/// <param name="nodeAttribute">The node attribute.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A missing attribute writes string.Empty instead of skipping the call, so any earlier
			// value of the property is replaced.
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
