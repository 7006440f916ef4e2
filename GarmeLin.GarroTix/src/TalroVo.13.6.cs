/*
 * Copies the settings kept in an older pattern instance file onto the Transaction that owns the
 * new instance, then supplies a long set of static helpers that each cast their arguments to
 * concrete XML, file, string and knowledge-base types and forward one call. PostConvertInstance
 * reads the old document's root and copies three optional groups of data: the BusinessEntity name
 * into EntitySecurityName, the five ActivityNaming attributes into UserActivity properties through
 * SetPropertyValue, and three link properties per entry of _autoLinkTransactionAttribute. Each
 * group is skipped when its source is absent and ends in its own save, so one group's save does
 * not depend on another group running. The helpers hold no state, and every method here is marked
 * NoInlining.
 */
namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
		/// <summary>
		/// Overrides the hook that runs after an instance is converted. It takes its values from
		/// the old file's XML and writes them to the parent transaction, not to the instance
		/// itself. With all three sources present and a non-empty entity name, the transaction is
		/// saved three times and its structure once.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void PostConvertInstance(Jalnora.Packages.Patterns.Objects.PatternInstance instance, Jalnora.Packages.Patterns.Custom.OldInstanceFile oldInstanceFile)
		{
			// The as cast gives a Transaction only when the instance's parent is one; every later
			// write and save targets this reference.
			Jalnora.Genexus.Common.Objects.Transaction trn = GetParentObject(instance) as Jalnora.Genexus.Common.Objects.Transaction;
			// Root element of the old instance's XML. The lookups below are relative to it, so
			// "BusinessEntity" and "ActivityNaming" match only direct children of the root.
			System.Xml.XmlNode nOldActivity = (System.Xml.XmlNode)GetDocumentElement(GetOldInstanceDocument(oldInstanceFile));

			// SelectSingleNode returns null when no child matches, so an old file without this
			// element leaves EntitySecurityName as it was.
			if (SelectSingleNode(nOldActivity, "BusinessEntity") != null)
			{
				System.Xml.XmlNode node = (System.Xml.XmlNode)SelectSingleNode(nOldActivity, "BusinessEntity");
				// Only a name attribute with a non-empty value is copied; an empty one leaves the
				// property unchanged and skips the save below.
				if (!IsNullOrEmpty(GetNodeValue(GetAttribute(GetAttributes(node), "name"))))
				{
					SetObjectProperty(trn, "EntitySecurityName", GetNodeValue(GetAttribute(GetAttributes(node), "name")));
					SaveObject(trn, true);
				}
			}

			// Unlike the block above, this one writes all five properties whenever the element
			// exists, even when some of its attributes are missing.
			if (SelectSingleNode(nOldActivity, "ActivityNaming") != null)
			{
				System.Xml.XmlNode nNewActivity = (System.Xml.XmlNode)SelectSingleNode(nOldActivity, "ActivityNaming");
				// A missing attribute comes back from the collection indexer as null, and
				// SetPropertyValue turns that into an empty string. For <ActivityNaming
				// insert="X"/>, UserActivityInsert becomes "X" and the other four are cleared to
				// "".
				SetPropertyValue(trn, "UserActivityInsert", (System.Xml.XmlAttribute)GetAttribute(GetAttributes(nNewActivity), "insert"));
				SetPropertyValue(trn, "UserActivityUpdate", (System.Xml.XmlAttribute)GetAttribute(GetAttributes(nNewActivity), "update"));
				SetPropertyValue(trn, "UserActivityDelete", (System.Xml.XmlAttribute)GetAttribute(GetAttributes(nNewActivity), "delete"));
				SetPropertyValue(trn, "UserActivityDisplay", (System.Xml.XmlAttribute)GetAttribute(GetAttributes(nNewActivity), "display"));
				SetPropertyValue(trn, "UserActivityList", (System.Xml.XmlAttribute)GetAttribute(GetAttributes(nNewActivity), "list"));
				// One save covers all five writes above.
				SaveObject(trn, true);
			}

			// The link properties are written only when GetAutoLinkCount reports more than zero
			// for _autoLinkTransactionAttribute; otherwise neither the structure nor the
			// transaction is saved here.
			if (GetAutoLinkCount(_autoLinkTransactionAttribute) > 0)
			{
				// The enumerator is driven by hand inside try/finally, which gives the same
				// guarantee a foreach would: it is disposed even if a property write throws.
				System.Collections.Generic.IEnumerator<AutoLinkTransactionAttribute> enumerator = _autoLinkTransactionAttribute.GetEnumerator();
				try
				{
					while (MoveNext(enumerator))
					{
						AutoLinkTransactionAttribute att = enumerator.Current;
						// Each entry sets AutoLink, LinkTo and LinkToParameters on the transaction
						// attribute whose name GetAttributeName returns, so an entry affects only
						// that one attribute.
						SetPropertyInTransactionAttribute(trn, (string)GetAttributeName(att), "AutoLink", GetAutoLink(att));
						SetPropertyInTransactionAttribute(trn, (string)GetAttributeName(att), "LinkTo", GetLinkTo(att));
						SetPropertyInTransactionAttribute(trn, (string)GetAttributeName(att), "LinkToParameters", GetLinkToParameters(att));
					}
				}
				finally
				{
					// The null check guards the Dispose call; DisposeObject casts to IDisposable,
					// which the generic enumerator implements.
					if (enumerator != null)
						DisposeObject(enumerator);
				}
				// The structure is saved before the transaction itself, and only after every entry
				// has been written.
				SaveObject(GetTransactionStructure(trn), true);
				SaveObject(trn, true);
			}
		}

		/// <summary>
		/// Writes one string property from an optional XML attribute: the attribute's Value when
		/// present, otherwise an empty string. The property is therefore always overwritten. For
		/// example, a null nodeAttribute with protertyName "UserActivityList" sets that property to
		/// "" rather than keeping its earlier value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetPropertyValue(Jalnora.Genexus.Common.Objects.Transaction mainTransaction, string protertyName, System.Xml.XmlAttribute nodeAttribute)
		{
			if (nodeAttribute != null)
			{
				SetObjectProperty(mainTransaction, protertyName, GetNodeValue(nodeAttribute));
			}
			else
			{
				SetObjectProperty(mainTransaction, protertyName, string.Empty);
			}
		}

		/// <summary>
		/// Returns K2BESPattern.Definition as an untyped object; callers must cast it back.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPatternDefinition()
		{
			return K2BESPattern.Definition;
		}

		/// <summary>
		/// The static helpers from here on share one shape: most take untyped object arguments,
		/// cast them to the concrete type and forward to a single member, operator or call. A
		/// non-null argument of the wrong type fails with InvalidCastException at the cast. This
		/// one reads the Document of an OldInstanceFile, which PostConvertInstance passes to
		/// GetDocumentElement.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOldInstanceDocument(object a)
		{
			return ((Jalnora.Packages.Patterns.Custom.OldInstanceFile)a).Document;
		}

		/// <summary>
		/// Runs an XPath query against the node and returns the first match or null, which is why
		/// PostConvertInstance tests the result before casting it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectSingleNode(object a, object c)
		{
			return ((System.Xml.XmlNode)a).SelectSingleNode((string)c);
		}

		/// <summary>
		/// XmlElement.GetAttribute returns an empty string, not null, when the attribute is absent,
		/// unlike GetAttribute further down, which returns null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetElementAttribute(object a, object c)
		{
			return ((System.Xml.XmlElement)a).GetAttribute((string)c);
		}

		/// <summary>
		/// A null argument casts to a null string and yields true; a non-string argument throws on
		/// the cast.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmpty(object a)
		{
			return string.IsNullOrEmpty((string)a);
		}

		/// <summary>
		/// Asks the helper instance passed in, not this one, to turn a reference string into a
		/// name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConvertReference(object a, object c)
		{
			return ((Jalnora.Packages.Patterns.Custom.PatternImportHelper)a).ConvertReferenceToName((string)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEntityName(object a)
		{
			return ((Jalnora.Udm.Framework.Entity)a).Name;
		}

		/// <summary>
		/// Calls GetInstance on the given pattern with a knowledge-base object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPatternInstance(object a, object c)
		{
			return ((Jalnora.SELDAZO.Common.GenexusPattern)a).GetInstance((Jalnora.Architecture.Common.Objects.KBObject)c);
		}

		/// <summary>
		/// Path.Combine returns the second path alone when it is rooted; with "dir" and "file.xml"
		/// the result is "dir" joined to "file.xml" by the platform's separator.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CombinePath(object a, object c)
		{
			return System.IO.Path.Combine((string)a, (string)c);
		}

		/// <summary>
		/// File.Exists returns false rather than throwing for a null, empty or unreachable path.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool FileExists(object a)
		{
			return System.IO.File.Exists((string)a);
		}

		/// <summary>
		/// string.Concat treats null parts as empty, so Concat(null, "x") gives "x"; the three- and
		/// four-argument overloads below behave the same way.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object Concat(object a, object c)
		{
			return string.Concat((string)a, (string)c);
		}

		/// <summary>
		/// XmlDocument.Load replaces the document's existing content with the file's.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void LoadDocument(object a, object c)
		{
			((System.Xml.XmlDocument)a).Load((string)c);
		}

		/// <summary>
		/// Null when the document has no root element.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDocumentElement(object a)
		{
			return ((System.Xml.XmlDocument)a).DocumentElement;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetInnerXml(object a)
		{
			return ((System.Xml.XmlNode)a).InnerXml;
		}

		/// <summary>
		/// Gives the shared output target, which the section and line helpers below cast to
		/// IOutputTarget.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOutput()
		{
			return Jalnora.Architecture.Common.Services.CommonServices.Output;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetConversionSectionName()
		{
			return LanviRa.Resources.Messages.PatternInstanceConversionSection;
		}

		/// <summary>
		/// Opens a named section on the output target; EndOutputSection closes one by name and
		/// passes its bool through unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StartOutputSection(object a, object c)
		{
			((Jalnora.Architecture.Common.Services.IOutputTarget)a).StartSection((string)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void EndOutputSection(object a, object c, bool d)
		{
			((Jalnora.Architecture.Common.Services.IOutputTarget)a).EndSection((string)c, d);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddOutputLine(object a, object c)
		{
			((Jalnora.Architecture.Common.Services.IOutputTarget)a).AddLine((string)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddOutputWarningLine(object a, object c)
		{
			((Jalnora.Architecture.Common.Services.IOutputTarget)a).AddWarningLine((string)c);
		}

		/// <summary>
		/// Returns the document that owns a node. CreateXmlElement and CreateXmlAttribute need that
		/// document, because new nodes must be created by the document they will be added to.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOwnerDocument(object a)
		{
			return ((System.Xml.XmlNode)a).OwnerDocument;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateXmlElement(object a, object c)
		{
			return ((System.Xml.XmlDocument)a).CreateElement((string)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAttributes(object a)
		{
			return ((System.Xml.XmlNode)a).Attributes;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateXmlAttribute(object a, object c)
		{
			return ((System.Xml.XmlDocument)a).CreateAttribute((string)c);
		}

		/// <summary>
		/// XmlAttributeCollection.Append removes an existing attribute of the same name before
		/// adding, so here it acts as a replace.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendAttribute(object a, object c)
		{
			return ((System.Xml.XmlAttributeCollection)a).Append((System.Xml.XmlAttribute)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendChildNode(object a, object c)
		{
			return ((System.Xml.XmlNode)a).AppendChild((System.Xml.XmlNode)c);
		}

		/// <summary>
		/// The collection indexer returns null for a missing name, which SetPropertyValue maps to
		/// an empty string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAttribute(object a, object c)
		{
			return ((System.Xml.XmlAttributeCollection)a)[(string)c];
		}

		/// <summary>
		/// For an attribute this is its text; for an element node Value is null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeValue(object a)
		{
			return ((System.Xml.XmlNode)a).Value;
		}

		/// <summary>
		/// The casts make this string equality, an ordinal comparison in which two nulls are equal;
		/// StringsDiffer below is its negation.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringsEqual(object a, object c)
		{
			return (string)a == (string)c;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetNodeValue(object a, object c)
		{
			((System.Xml.XmlNode)a).Value = (string)c;
		}

		/// <summary>
		/// Environment.NewLine is "\r\n" on Windows and "\n" on Unix-like systems.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNewLine()
		{
			return System.Environment.NewLine;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object Concat(object a, object c, object d)
		{
			return string.Concat((string)a, (string)c, (string)d);
		}

		/// <summary>
		/// Filename of the old instance file; GetDirectoryName below returns null for a root path
		/// or a null argument.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOldInstanceFilename(object a)
		{
			return ((Jalnora.Packages.Patterns.Custom.OldInstanceFile)a).Filename;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDirectoryName(object a)
		{
			return System.IO.Path.GetDirectoryName((string)a);
		}

		/// <summary>
		/// IndexOf returns -1 when the text is absent, and the StringComparison decides case and
		/// culture handling; "order" in "MyOrder" with OrdinalIgnoreCase gives 2.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfString(object a, object c, System.StringComparison d)
		{
			return ((string)a).IndexOf((string)c, (System.StringComparison)d);
		}

		/// <summary>
		/// Substring takes a start and a length, not an end: ("abcdef", 1, 3) gives "bcd", and a
		/// start plus length beyond 6 throws ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SubstringOf(object a, int c, int d)
		{
			return ((string)a).Substring((int)c, (int)d);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPatternSettings(object a)
		{
			return ((Jalnora.SELDAZO.Common.GenexusPattern)a).Settings;
		}

		/// <summary>
		/// Reads OldType as a Guid; GetKBObject below takes a type Guid and a qualified name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Guid GetOldType(object a)
		{
			return ((ObjectTransformation)a).OldType;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOldName(object a)
		{
			return ((ObjectTransformation)a).OldName;
		}

		/// <summary>
		/// KBObject.Get looks an object up by model, type Guid and qualified name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetKBObject(object a, System.Guid c, object d)
		{
			return Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)a, (System.Guid)c, (Jalnora.Architecture.Common.Objects.QualifiedName)d);
		}

		/// <summary>
		/// Casting both sides to KBObject makes != use whatever operator KBObject defines instead
		/// of the plain object reference check; ObjectsEqual follows the same rule.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ObjectsDiffer(object a, object c)
		{
			return (Jalnora.Architecture.Common.Objects.KBObject)a != (Jalnora.Architecture.Common.Objects.KBObject)c;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNewName(object a)
		{
			return ((ObjectTransformation)a).NewName;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ObjectsEqual(object a, object c)
		{
			return (Jalnora.Architecture.Common.Objects.KBObject)a == (Jalnora.Architecture.Common.Objects.KBObject)c;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetEntityName(object a, object c)
		{
			((Jalnora.Udm.Framework.Entity)a).Name = (string)c;
		}

		/// <summary>
		/// Guid equality compares all 128 bits by value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GuidsEqual(System.Guid a, System.Guid c)
		{
			return (System.Guid)a == (System.Guid)c;
		}

		/// <summary>
		/// With GetSDTRoot, reaches the root level of an SDT in two steps: SDTStructure, then its
		/// Root.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSDTStructure(object a)
		{
			return ((Jalnora.Genexus.Common.Objects.SDT)a).SDTStructure;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSDTRoot(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.SDTStructurePart)a).Root;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCollectionItemName(object a, object c)
		{
			((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)a).CollectionItemName = (string)c;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object Concat(object a, object c, object d, object e)
		{
			return string.Concat((string)a, (string)c, (string)d, (string)e);
		}

		/// <summary>
		/// Saves a framework entity directly through its own Save, unlike the SaveObject calls in
		/// PostConvertInstance.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SaveEntity(object a)
		{
			((Jalnora.Udm.Framework.Entity)a).Save();
		}

		/// <summary>
		/// MoveNext must return true before Current is read; PostConvertInstance reads Current only
		/// inside the loop this drives.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool MoveNext(object a)
		{
			return ((System.Collections.IEnumerator)a).MoveNext();
		}

		/// <summary>
		/// The cast throws for any object that is not IDisposable.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object a)
		{
			((System.IDisposable)a).Dispose();
		}

		/// <summary>
		/// WebPanel.Get looks the panel up by qualified name in the model.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetWebPanel(object a, object c)
		{
			return Jalnora.Genexus.Common.Objects.WebPanel.Get((Jalnora.Architecture.Common.Objects.KBModel)a, (Jalnora.Architecture.Common.Objects.QualifiedName)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetEntityDescription(object a, object c)
		{
			((Jalnora.Udm.Framework.Entity)a).Description = (string)c;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetWebPanelEvents(object a)
		{
			return ((Jalnora.Genexus.Common.Objects.WebPanel)a).Events;
		}

		/// <summary>
		/// Replaces the whole source text of a part, such as the events or rules part returned by
		/// the two getters around it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetSource(object a, object c)
		{
			((Jalnora.Genexus.Common.Parts.SourcePart)a).Source = (string)c;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetWebPanelRules(object a)
		{
			return ((Jalnora.Genexus.Common.Objects.WebPanel)a).Rules;
		}

		/// <summary>
		/// Passes the value through as object without conversion; PostConvertInstance and
		/// SetPropertyValue pass only strings here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetObjectProperty(object a, object c, object d)
		{
			((Jalnora.Common.Properties.PropertiesObject)a).SetPropertyValue((string)c, d);
		}

		/// <summary>
		/// SelectNodes returns an empty list, not null, when nothing matches; GetNodeListEnumerator
		/// and GetCurrent can walk it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectNodes(object a, object c)
		{
			return ((System.Xml.XmlNode)a).SelectNodes((string)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeListEnumerator(object a)
		{
			return ((System.Xml.XmlNodeList)a).GetEnumerator();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCurrent(object a)
		{
			return ((System.Collections.IEnumerator)a).Current;
		}

		/// <summary>
		/// Strips the directory and the last extension: "data/Orders.xml" gives "Orders".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetFileNameWithoutExtension(object a)
		{
			return System.IO.Path.GetFileNameWithoutExtension((string)a);
		}

		/// <summary>
		/// Structure part of a transaction; PostConvertInstance saves it before the transaction.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTransactionStructure(object a)
		{
			return ((Jalnora.Genexus.Common.Objects.Transaction)a).Structure;
		}

		/// <summary>
		/// Root level of a structure part, whose DescriptionAttribute GetDescriptionAttribute
		/// reads.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetStructureRoot(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.StructurePart)a).Root;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDescriptionAttribute(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.TransactionLevel)a).DescriptionAttribute;
		}

		/// <summary>
		/// Same operator rule as ObjectsDiffer, applied to TransactionAttribute.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool TransactionAttributesDiffer(object a, object c)
		{
			return (Jalnora.Genexus.Common.Parts.TransactionAttribute)a != (Jalnora.Genexus.Common.Parts.TransactionAttribute)c;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTransactionAttributeAttribute(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.TransactionAttribute)a).Attribute;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringsDiffer(object a, object c)
		{
			return (string)a != (string)c;
		}

		/// <summary>
		/// string.Format fills {0} with the second argument and {1} with the third; "{0}-{1}" with
		/// "A" and "B" gives "A-B".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatString(object a, object c, object d)
		{
			return string.Format((string)a, c, d);
		}

		/// <summary>
		/// Forwards to RemoveElements on the given helper with an element and a name string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveElementsFrom(object a, object c, object d)
		{
			((Jalnora.Packages.Patterns.Custom.PatternImportHelper)a).RemoveElements((System.Xml.XmlElement)c, (string)d);
		}

		/// <summary>
		/// RemoveChild throws ArgumentException when the node is not a child of the parent.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object RemoveChildNode(object a, object c)
		{
			return ((System.Xml.XmlNode)a).RemoveChild((System.Xml.XmlNode)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveEmptyAttributesFrom(object a, object c, object d)
		{
			((Jalnora.Packages.Patterns.Custom.PatternImportHelper)a).RemoveEmptyAttributes((System.Xml.XmlElement)c, (string)d);
		}

		/// <summary>
		/// These getters lead from a pattern instance to its part and the part's root element;
		/// GetInstancePart goes back from an element to its part.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPatternPart(object a)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstance)a).PatternPart;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRootElement(object a)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternBasePart)a).RootElement;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetInstancePart(object a)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)a).InstancePart;
		}

		/// <summary>
		/// ToXmlDocument yields an XmlDocument for the part; nodes from another document must pass
		/// through ImportXmlNode before InsertNodeBefore or AppendChildNode can place them.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPartXmlDocument(object a)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternBasePart)a).ToXmlDocument();
		}

		/// <summary>
		/// With the bool true the import copies the whole subtree; the result belongs to this
		/// document but stays unattached until inserted.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ImportXmlNode(object a, object c, bool d)
		{
			return ((System.Xml.XmlDocument)a).ImportNode((System.Xml.XmlNode)c, (bool)d);
		}

		/// <summary>
		/// InsertBefore with a null reference node appends the new node after the last child.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object InsertNodeBefore(object a, object c, object d)
		{
			return ((System.Xml.XmlNode)a).InsertBefore((System.Xml.XmlNode)c, (System.Xml.XmlNode)d);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectSingleElement(object a, object c)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)a).SelectSingleElement((string)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetChildren(object a)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)a).Children;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetElementName(object a)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)a).Name;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetElementAttributes(object a)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)a).Attributes;
		}

		/// <summary>
		/// Indexer read on a properties object, the read-side counterpart of SetObjectProperty.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetProperty(object a, object c)
		{
			return ((Jalnora.Common.Properties.PropertiesObject)a)[(string)c];
		}

		/// <summary>
		/// Culture-independent lowercasing, so "ITEM" gives "item" in every locale, Turkish
		/// included.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToLowerInvariant(object a)
		{
			return ((string)a).ToLowerInvariant();
		}

		/// <summary>
		/// Forwards to GeneXus90ConversionHelper with two nodes and a name string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ConvertAttributeToNode(object a, object c, object d)
		{
			GeneXus90ConversionHelper.ConvertAttributeToNode((System.Xml.XmlNode)a, (System.Xml.XmlNode)c, (string)d);
		}

		/// <summary>
		/// Replace changes every occurrence: ("a.b.c", ".", "_") gives "a_b_c".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReplaceString(object a, object c, object d)
		{
			return ((string)a).Replace((string)c, (string)d);
		}

	}
}
