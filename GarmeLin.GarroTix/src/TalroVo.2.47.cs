/*
 * Rewrites an XML pattern instance after conversion by editing the code held in the `beginCode`
 * and `endCode` attributes and restructuring a few elements. PostConversionMain runs a fixed
 * sequence of passes over one document. Each pass selects nodes by XPath and changes attribute
 * text in place with plain string replacement. The passes also read state kept elsewhere in the
 * class: `sdtConvertedToDomain` and the primary key of `_mainTransactionObject`. Separately, the
 * class renames the Insert, Update, Delete and Display actions to User-prefixed names, and builds
 * an empty `entityManager` element for callers to attach.
 */
using Jalnora.Architecture.Language.Parser;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.SELDAZO.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Util = Jalnora.Architecture.Common.Helpers.Util;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Applies the renames one after another, so order matters: "RptControlExcel" must go
		/// before "RptControl", or "RptControlExcel" would become "ReportExcel" instead of
		/// "Export". Each name in `sdtConvertedToDomain` followed by "()" collapses to "()", so
		/// "Foo()" becomes "()". The caller's transformations run last and match against text that
		/// the fixed renames have already changed. The result then passes through
		/// ConvertCardalSourceToTilo with native rules.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			string text = code.Replace("RptControlExcel", "Export");
			text = text.Replace("RptControl", "Report");
			text = text.Replace("SELDAZORefresh", "Refresh");
			text = text.Replace("NewControl", "Insert");
			text = text.Replace("Grid1", "Grid");
			text = text.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");
			text = text.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");
			text = text.Replace("TopCompoment", "WebComponentTop");
			text = text.Replace("BottomCompoment", "WebComponentBottom");
			// The program descriptor rename happens only when the code's parent node is a
			// `workWith` element; other parents keep "SELDAZOPgmDesc".
			if (parentNode.LocalName == "workWith")
			{
				text = text.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");
			}
			foreach (string current in sdtConvertedToDomain)
			{
				text = text.Replace(string.Format("{0}()", current), "()");
			}
			foreach (ObjectTransformation current2 in objectTransformationList)
			{
				text = text.Replace(current2.OldName, current2.NewName);
			}
			return ToEvo3OrderConverter.ConvertCardalSourceToTilo(text, ParserType.NativeRules);
		}

		/// <summary>
		/// The link pass receives the whole document and the later passes receive its root element.
		/// The extended tabs pass runs after the key attribute pass, so code copied out of
		/// SetWebComponent already carries the '&amp;'-prefixed key names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			this.PostConversionConvertLink(instanceFile);
			this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		/// <summary>
		/// For each `events` node under `entityManager`, looks for the Subs LoadAllTabs and
		/// SetWebComponent. If both exist and LoadAllTabs has an `endCode`, SetWebComponent's
		/// `beginCode` and `endCode` are joined with no separator. That text is woven into
		/// LoadAllTabs' `endCode`, and the SetWebComponent element is removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement xmlElement = null;
			XmlElement xmlElement2 = null;
			string webComponentCode = string.Empty;
			IEnumerator enumerator = documentElement.SelectNodes("//entityManager/events").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement xmlElement3 = (XmlElement)enumerator.Current;
					xmlElement = this.GetSubCodeBySubName("LoadAllTabs", xmlElement3);
					xmlElement2 = this.GetSubCodeBySubName("SetWebComponent", xmlElement3);
					if (xmlElement == null)
					{
						continue;
					}
					if (xmlElement2 == null)
					{
						continue;
					}
					// Reset for every `events` node so code from an earlier node never leaks into
					// the next one.
					webComponentCode = string.Empty;
					if (xmlElement2.Attributes["beginCode"] != null)
					{
						webComponentCode += xmlElement2.Attributes["beginCode"].Value;
					}
					if (xmlElement2.Attributes["endCode"] != null)
					{
						webComponentCode += xmlElement2.Attributes["endCode"].Value;
					}
					// Without a target `endCode` nothing is merged, so SetWebComponent is left in
					// place rather than deleted with its code lost.
					if (xmlElement.Attributes["endCode"] == null)
					{
						continue;
					}
					xmlElement.Attributes["endCode"].Value = this.ParseExtendedTabsCode(xmlElement.Attributes["endCode"].Value, webComponentCode);
					xmlElement3.RemoveChild(xmlElement2);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Matches `workWith` and `subWorkWith` at any depth. Only nodes that have a direct
		/// `attributes` child get their `page` and `pageCount` properties converted; the rest are
		/// skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			IEnumerator enumerator = documentElement.SelectNodes("//workWith | //subWorkWith").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode xmlNode = (XmlNode)enumerator.Current;
					XmlNode xmlNode2 = xmlNode.SelectSingleNode("attributes");
					if (xmlNode2 != null)
					{
						Util.ConvertPropertyValue(xmlNode, xmlNode2, "page");
						Util.ConvertPropertyValue(xmlNode, xmlNode2, "pageCount");
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Converts the key attribute names in every `eventOrSub` under `entityManager/events`. A
		/// missing `beginCode` or `endCode` stays missing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			IEnumerator enumerator = documentElement.SelectNodes("//entityManager/events/eventOrSub").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement xmlElement = (XmlElement)enumerator.Current;
					if (xmlElement.Attributes["beginCode"] != null)
					{
						xmlElement.Attributes["beginCode"].Value = this.ConvertEntityManagerParmAttributeToVariable(xmlElement.Attributes["beginCode"].Value);
					}
					if (xmlElement.Attributes["endCode"] != null)
					{
						xmlElement.Attributes["endCode"].Value = this.ConvertEntityManagerParmAttributeToVariable(xmlElement.Attributes["endCode"].Value);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// For each primary key attribute of the main transaction's root level, the method first
		/// collapses double spaces twice, so four spaces become two and then one. It then prefixes
		/// every occurrence of the name with '&amp;'. Finally it strips the '&amp;' again after
		/// "For Each Order" in four casings, which also normalises that phrase to "For Each Order".
		/// With key CustomerId, "for each Order CustomerId Do(CustomerId)" becomes "For Each Order
		/// CustomerId Do(&amp;CustomerId)". With an empty primary key, the value comes back
		/// unchanged, without the space collapse.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			IEnumerator<TransactionAttribute> enumerator = this._mainTransactionObject.Structure.Root.PrimaryKey.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TransactionAttribute current = enumerator.Current;
					value = value.Replace("  ", " ");
					value = value.Replace("  ", " ");
					value = value.Replace(current.Name, "&" + current.Name);
					value = value.Replace("For Each Order &" + current.Name, "For Each Order " + current.Name);
					value = value.Replace("for Each Order &" + current.Name, "For Each Order " + current.Name);
					value = value.Replace("for each Order &" + current.Name, "For Each Order " + current.Name);
					value = value.Replace("For each Order &" + current.Name, "For Each Order " + current.Name);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return value;
		}

		/// <summary>
		/// Renames `&amp;TabOption` to `&amp;Tab` in both inputs and shortens the item constructor
		/// to "new()". It then splits the tabs code on '\n'. Before each line that starts exactly
		/// with "&amp;Tabs.Add(", it inserts three lines: the link, the user-defined component
		/// type, and the web component code with "Data.Object" turned into "&amp;Tab.WebComponent".
		/// For example, "&amp;Tab = new()\n&amp;Tabs.Add(&amp;Tab)" gains those three lines between
		/// its two lines. An indented Add line does not match and gets nothing inserted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			string[] array = loadAllTabsCode.Split(new char[]
			{
				'\n'
			});
			BaseCollection<string> baseCollection = new BaseCollection<string>();
			string text = webComponentCode.Replace("&TabOption", "&Tab");
			text = text.Replace("Data.Object", "&Tab.WebComponent");
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].StartsWith("&Tabs.Add("))
				{
					baseCollection.Add("&Tab.Link = \"#EntityManagerLink#\"");
					baseCollection.Add("&Tab.ComponentType = SELDAZOComponentType.UserDefined");
					baseCollection.Add(text);
				}
				baseCollection.Add(array[i]);
			}
			// Rejoins with '\n', so the line breaks split on earlier are restored and each
			// inserted entry sits on its own line.
			return string.Join("\n", baseCollection.ToArray());
		}

		/// <summary>
		/// Returns the first direct `eventOrSub` child whose `type` is exactly "Sub" and whose
		/// `name` equals `subName`, or null if there is none. Both comparisons are case-sensitive.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			IEnumerator enumerator = eventsNode.SelectNodes("eventOrSub").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement xmlElement = (XmlElement)enumerator.Current;
					if (xmlElement.GetAttribute("type") != "Sub")
					{
						continue;
					}
					if (xmlElement.GetAttribute("name") == subName)
					{
						return xmlElement;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// The XPath starts with "//", so it searches the whole owner document, not just
		/// `instanceNode`. Each matching action is renamed, and the same rename is then carried
		/// into the event code beside it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			IEnumerator enumerator = instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode xmlNode = (XmlNode)enumerator.Current;
					xmlNode.Attributes["name"].Value = "UserInsert";
					this.PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Insert", "UserInsert");
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			IEnumerator enumerator2 = instanceNode.SelectNodes("//actions/action[@name=\"Update\"]").GetEnumerator();
			try
			{
				while (enumerator2.MoveNext())
				{
					XmlNode xmlNode2 = (XmlNode)enumerator2.Current;
					xmlNode2.Attributes["name"].Value = "UserUpdate";
					this.PostConversionEventFixReservedWordsConversionChanged(xmlNode2, "Update", "UserUpdate");
				}
			}
			finally
			{
				IDisposable disposable2 = enumerator2 as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
			}
			IEnumerator enumerator3 = instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]").GetEnumerator();
			try
			{
				while (enumerator3.MoveNext())
				{
					XmlNode xmlNode3 = (XmlNode)enumerator3.Current;
					xmlNode3.Attributes["name"].Value = "UserDelete";
					this.PostConversionEventFixReservedWordsConversionChanged(xmlNode3, "Delete", "UserDelete");
				}
			}
			finally
			{
				IDisposable disposable3 = enumerator3 as IDisposable;
				if (disposable3 != null)
				{
					disposable3.Dispose();
				}
			}
			IEnumerator enumerator4 = instanceNode.SelectNodes("//actions/action[@name=\"Display\"]").GetEnumerator();
			try
			{
				while (enumerator4.MoveNext())
				{
					XmlNode xmlNode4 = (XmlNode)enumerator4.Current;
					xmlNode4.Attributes["name"].Value = "UserDisplay";
					this.PostConversionEventFixReservedWordsConversionChanged(xmlNode4, "Display", "UserDisplay");
				}
			}
			finally
			{
				IDisposable disposable4 = enumerator4 as IDisposable;
				if (disposable4 != null)
				{
					disposable4.Dispose();
				}
			}
		}

		/// <summary>
		/// Climbs from the action to the parent of its `actions` element. There it replaces
		/// `oldName` with `newName` as plain substrings in the `beginCode` and `endCode` of every
		/// `events/eventOrSub`.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			IEnumerator enumerator = actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement xmlElement = (XmlElement)enumerator.Current;
					if (xmlElement.Attributes["beginCode"] != null)
					{
						xmlElement.Attributes["beginCode"].Value = xmlElement.Attributes["beginCode"].Value.Replace(oldName, newName);
					}
					if (xmlElement.Attributes["endCode"] != null)
					{
						xmlElement.Attributes["endCode"].Value = xmlElement.Attributes["endCode"].Value.Replace(oldName, newName);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Builds an `entityManager` element holding `components/general`, with both `code` and
		/// `description` set to "General". `levelNode` only supplies the owner document. The
		/// element is returned unattached, so the caller must append it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement xmlElement = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement xmlElement2 = xmlElement.OwnerDocument.CreateElement("components");
			xmlElement.AppendChild(xmlElement2);
			XmlElement xmlElement3 = xmlElement2.OwnerDocument.CreateElement("general");
			xmlElement2.AppendChild(xmlElement3);
			xmlElement3.Attributes.Append(xmlElement3.OwnerDocument.CreateAttribute("code"));
			xmlElement3.Attributes.Append(xmlElement3.OwnerDocument.CreateAttribute("description"));
			xmlElement3.Attributes["code"].Value = "General";
			xmlElement3.Attributes["description"].Value = "General";
			return xmlElement;
		}
	}
}
