/*
 * Copies settings from an old instance's XML document onto the transaction that owns the new
 * pattern instance. PostConvertInstance reads the BusinessEntity and ActivityNaming children of
 * the document's root element and writes their attributes as transaction properties. After each
 * group of writes it saves through UpdateTransaction. It then applies the queued entries in
 * _autoLinkTransactionAttribute to individual transaction attributes.
 */
using System.Xml;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects.Properties;
using GarmeLin.SELDAZO.Common;
using lanviRa=GarmeLin.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using seldazoResources=LanviRa.Resources;
using Jalnora.Genexus.Common.Objects.SubTypes;
namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Each of the three sections runs only when its source exists. An old file lacking both
		/// XML nodes, and with no queued entries, leaves the transaction untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void PostConvertInstance(PatternInstance instance,OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction=null;
			XmlNode mainPattern=null,businessEntity=null,activityNaming=null;
			mainTransaction=(instance.Parent as Transaction);
			mainPattern=oldInstanceFile.Document.DocumentElement;
			if(mainPattern.SelectSingleNode("BusinessEntity")!=null)
			{
				businessEntity=mainPattern.SelectSingleNode("BusinessEntity");
				XmlAttribute nameAttribute=businessEntity.Attributes["name"];
				// A missing or empty name skips the write and the update, so EntitySecurityName
				// keeps its current value.
				if(nameAttribute!=null && !string.IsNullOrEmpty(nameAttribute.Value))
				{
					mainTransaction.SetPropertyValue("EntitySecurityName",nameAttribute.Value);
					UpdateTransaction(mainTransaction,true);
				}
			}
			if(mainPattern.SelectSingleNode("ActivityNaming")!=null)
			{
				activityNaming=mainPattern.SelectSingleNode("ActivityNaming");
				// An attribute left out of ActivityNaming clears its property rather than keeping
				// the old value. For example, with only insert and list given, the other three
				// properties become empty.
				SetPropertyValue(mainTransaction,"UserActivityInsert",activityNaming.Attributes["insert"]);
				SetPropertyValue(mainTransaction,"UserActivityUpdate",activityNaming.Attributes["update"]);
				SetPropertyValue(mainTransaction,"UserActivityDelete",activityNaming.Attributes["delete"]);
				SetPropertyValue(mainTransaction,"UserActivityDisplay",activityNaming.Attributes["display"]);
				SetPropertyValue(mainTransaction,"UserActivityList",activityNaming.Attributes["list"]);
				UpdateTransaction(mainTransaction,true);
			}
			if(_autoLinkTransactionAttribute.Count>0)
			{
				foreach(AutoLinkTransactionAttribute attr in _autoLinkTransactionAttribute)
				{
					SetPropertyInTransactionAttribute(mainTransaction,attr.TransactionAttributePath,"AutoLink",attr.AutoLink);
					SetPropertyInTransactionAttribute(mainTransaction,attr.TransactionAttributePath,"LinkTo",attr.LinkToText);
					SetPropertyInTransactionAttribute(mainTransaction,attr.TransactionAttributePath,"LinkToParameters",attr.LinkToParameters);
				}
				// The structure, which holds the changed attributes, is updated before the
				// transaction itself.
				UpdateTransaction(mainTransaction.Structure,true);
				UpdateTransaction(mainTransaction,true);
			}
		}
		/// <summary>
		/// A null attribute writes string.Empty, so a caller never has to check for null first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Transaction mainTransaction,string protertyName,XmlAttribute nodeAttribute)
		{
			if(nodeAttribute!=null)
			{
				mainTransaction.SetPropertyValue(protertyName,nodeAttribute.Value);
			}
			else
			{
				mainTransaction.SetPropertyValue(protertyName,string.Empty);
			}
		}
	}
}
