/*
 * Copies settings from an old instance's XML document onto the transaction that owns the pattern
 * instance. PostConvertInstance reads the optional BusinessEntity and ActivityNaming nodes under
 * the document root and writes their attributes as transaction properties, partly through
 * SetPropertyValue. It then applies each entry of _autoLinkTransactionAttribute to a structure
 * attribute through SetPropertyInTransactionAttribute. Dirty flags are set after each group of
 * changes.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Copies the settings of an old instance file to the main transaction of the instance
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			// Every write below targets this parent transaction.
			Transaction businessEntity = instance.ParentObject as Transaction;
			XmlNode root = oldInstanceFile.Document.DocumentElement;
			XmlNode bsin = default(XmlNode);
			XmlNode element = default(XmlNode);

			// Each section is optional; when its node is missing, the related properties are left
			// as they were.
			if (root.SelectSingleNode("BusinessEntity") != null)
			{
				bsin = root.SelectSingleNode("BusinessEntity");
				// EntitySecurityName is overwritten only by a present, non-empty name; otherwise
				// the existing value stays.
				if (bsin.Attributes["name"] != null && !string.IsNullOrEmpty(bsin.Attributes["name"].Value))
				{
					businessEntity.SetPropertyValue("EntitySecurityName", bsin.Attributes["name"].Value);
					businessEntity.Dirty = true;
				}
			}

			if (root.SelectSingleNode("ActivityNaming") != null)
			{
				element = root.SelectSingleNode("ActivityNaming");
				// Unlike the name above, a missing attribute here clears the property, because
				// SetPropertyValue writes an empty string for null.
				SetPropertyValue(businessEntity, "UserActivityInsert", element.Attributes["insert"]);
				SetPropertyValue(businessEntity, "UserActivityUpdate", element.Attributes["update"]);
				SetPropertyValue(businessEntity, "UserActivityDelete", element.Attributes["delete"]);
				SetPropertyValue(businessEntity, "UserActivityDisplay", element.Attributes["display"]);
				SetPropertyValue(businessEntity, "UserActivityList", element.Attributes["list"]);
				businessEntity.Dirty = true;
			}

			// Each entry sets three properties on the named attribute, and both dirty flags are
			// set once after the loop.
			if (_autoLinkTransactionAttribute.Count > 0)
			{
				foreach (var item in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(businessEntity, item.AttributeName, "AutoLink", item.AutoLink);
					SetPropertyInTransactionAttribute(businessEntity, item.AttributeName, "LinkTo", item.LinkTo);
					SetPropertyInTransactionAttribute(businessEntity, item.AttributeName, "LinkToParameters", item.LinkToParameters);
				}
				businessEntity.Structure.Dirty = true;
				businessEntity.Dirty = true;
			}
		}

		/// <summary>
		/// Set properties values to the main transaction of Entity WW pattern
		/// </summary>
		/// <param name="mainTransaction"></param>
		/// <param name="protertyName"></param>
		/// <param name="nodeAttribute"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A null attribute becomes an empty string, so ActivityNaming without "list" sets
			// UserActivityList to "".
			if (nodeAttribute == null)
			{
				mainTransaction.SetPropertyValue(protertyName, string.Empty);
			}
			else
			{
				mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
			}
		}
	}
}
