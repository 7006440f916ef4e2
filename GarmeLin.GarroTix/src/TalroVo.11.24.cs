/*
 * Copies settings from an old pattern instance XML file onto the main transaction of a pattern
 * instance, and supplies many static helpers that each cast object arguments to a concrete type
 * and forward exactly one call to an XML, path, string, output or object-model API.
 * PostConvertInstance reads up to three optional sources in order: the BusinessEntity element's
 * name, the ActivityNaming element's five attributes, and the entries of the
 * _autoLinkTransactionAttribute field. Each source is written into transaction properties or
 * transaction attribute properties, and each is followed by a call to jeU58dX5PKclgiYsDUf. The
 * static helpers keep no state of their own. Every method here is marked NoInlining, so each stays
 * a separate call in the compiled code.
 */
namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
		#region Methods
		/// <summary>
		/// Runs once per converted instance with the old file already parsed into
		/// oldInstanceFile.Document. Each of the three blocks is independent, so an old file with
		/// none of the expected elements and a non-positive guard value changes nothing on the
		/// transaction.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		public override void PostConvertInstance(Jalnora.Packages.Patterns.Objects.PatternInstance instance, Jalnora.Packages.Patterns.Custom.OldInstanceFile oldInstanceFile)
		{
			// The as cast yields null when the returned object is not a Transaction, and every
			// block below dereferences mainTransaction without a check, so the object returned
			// here must be a Transaction.
			Jalnora.Genexus.Common.Objects.Transaction mainTransaction = rxA8ZIXfVdRFPAeVXq6(instance) as Jalnora.Genexus.Common.Objects.Transaction;
			// All lookups below use XPath relative to the document element, so BusinessEntity and
			// ActivityNaming must be its direct children; deeper elements with those names are not
			// found.
			System.Xml.XmlNode patternSettingsNode = oldInstanceFile.Document.DocumentElement;

			// SelectSingleNode returns only the first matching child, so a second BusinessEntity
			// element is ignored.
			if (patternSettingsNode.SelectSingleNode("BusinessEntity") != null)
			{
				System.Xml.XmlNode businessEntityNode = patternSettingsNode.SelectSingleNode("BusinessEntity");
				System.Xml.XmlAttribute nameAttribute = businessEntityNode.Attributes["name"];
				// An absent or empty name attribute skips the whole block: EntitySecurityName
				// keeps its current value and jeU58dX5PKclgiYsDUf is not called for it.
				if (nameAttribute != null && !string.IsNullOrEmpty(nameAttribute.Value))
				{
					// The raw attribute text is stored unchanged; nothing here trims or validates
					// it.
					mainTransaction.SetPropertyValue("EntitySecurityName", nameAttribute.Value);
					// The same call with true follows every group of writes in this method, once
					// per block that actually writes.
					jeU58dX5PKclgiYsDUf(mainTransaction, true);
				}
			}

			// Unlike the BusinessEntity block, this one does not require any attribute to exist;
			// the element alone is enough to overwrite all five properties.
			if (patternSettingsNode.SelectSingleNode("ActivityNaming") != null)
			{
				System.Xml.XmlNode activityNamingNode = patternSettingsNode.SelectSingleNode("ActivityNaming");
				// Goes through SetPropertyValue below, which writes an empty string for a missing
				// attribute. For example, an element with only insert="Add" sets
				// UserActivityInsert to "Add" and clears UserActivityUpdate, UserActivityDelete,
				// UserActivityDisplay and UserActivityList to empty strings.
				SetPropertyValue(mainTransaction, "UserActivityInsert", activityNamingNode.Attributes["insert"]);
				SetPropertyValue(mainTransaction, "UserActivityUpdate", activityNamingNode.Attributes["update"]);
				SetPropertyValue(mainTransaction, "UserActivityDelete", activityNamingNode.Attributes["delete"]);
				SetPropertyValue(mainTransaction, "UserActivityDisplay", activityNamingNode.Attributes["display"]);
				SetPropertyValue(mainTransaction, "UserActivityList", activityNamingNode.Attributes["list"]);
				// Runs whether or not any of the five attributes were present, because all five
				// properties were written above.
				jeU58dX5PKclgiYsDUf(mainTransaction, true);
			}

			// The loop and the two calls after it run only when AvYo0ZXNdiuyuGVIE4C returns a
			// positive value for the field; zero or a negative value skips the block entirely.
			if (AvYo0ZXNdiuyuGVIE4C(_autoLinkTransactionAttribute) > 0)
			{
				// The foreach cast requires every element of the field to be an
				// AutoLinkTransactionAttribute, or an InvalidCastException is thrown partway
				// through the writes.
				foreach (AutoLinkTransactionAttribute autoLinkTransactionAttr in _autoLinkTransactionAttribute)
				{
					// s1Uy5tXcWLLeWd9yG8n is evaluated once for each of the three calls, and its
					// result, cast to string, names the transaction attribute that receives
					// AutoLink, LinkTo and LinkToParameters.
					SetPropertyInTransactionAttribute(mainTransaction, (string)s1Uy5tXcWLLeWd9yG8n(autoLinkTransactionAttr), "AutoLink", dgNSUIXgXsk5EHnVbEF(autoLinkTransactionAttr));
					SetPropertyInTransactionAttribute(mainTransaction, (string)s1Uy5tXcWLLeWd9yG8n(autoLinkTransactionAttr), "LinkTo", qw32HsXFsHHZJbZFfgC(autoLinkTransactionAttr));
					SetPropertyInTransactionAttribute(mainTransaction, (string)s1Uy5tXcWLLeWd9yG8n(autoLinkTransactionAttr), "LinkToParameters", QNnOBwXeCSsmycSPai2(autoLinkTransactionAttr));
				}

				// After all entries are written, jeU58dX5PKclgiYsDUf is called on the structure
				// first and then on the transaction, unlike the other blocks, which call it only
				// on the transaction.
				jeU58dX5PKclgiYsDUf(mainTransaction.Structure, true);
				jeU58dX5PKclgiYsDUf(mainTransaction, true);
			}
		}
		/// <summary>
		/// Writes one transaction property from an optional XML attribute, never leaving it
		/// untouched: a present attribute gives its Value (which may itself be empty), and a null
		/// attribute gives string.Empty.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		public void SetPropertyValue(Jalnora.Genexus.Common.Objects.Transaction mainTransaction, string protertyName, System.Xml.XmlAttribute nodeAttribute)
		{
			if (nodeAttribute != null)
			{
				mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
			}
			else
			{
				// This branch is what makes a missing ActivityNaming attribute clear the
				// corresponding property rather than keep its earlier value.
				mainTransaction.SetPropertyValue(protertyName, string.Empty);
			}
		}
		/// <summary>
		/// Returns the static K2BESPattern.Definition value typed as object, so callers must cast
		/// it back.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetPatternDefinition()
		{
			return K2BESPattern.Definition;
		}
		/// <summary>
		/// Returns a constant; because of NoInlining the JIT cannot replace the call with the
		/// literal true.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool AlwaysTrue()
		{
			return true;
		}
		/// <summary>
		/// Returns a constant; because of NoInlining the JIT cannot replace the call with the
		/// literal false.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool AlwaysFalse()
		{
			return false;
		}
		/// <summary>
		/// Casts to OldInstanceFile, so any other argument type throws InvalidCastException; a null
		/// argument passes the cast and then throws on the Document access.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetOldInstanceDocument(object oldInstanceFile)
		{
			return ((Jalnora.Packages.Patterns.Custom.OldInstanceFile)oldInstanceFile).Document;
		}
		/// <summary>
		/// SelectSingleNode returns null when nothing matches, so callers must test the result
		/// before using it as a node.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object SelectNode(object node, object xpath)
		{
			return ((System.Xml.XmlNode)node).SelectSingleNode((string)xpath);
		}
		/// <summary>
		/// XmlElement.GetAttribute returns an empty string, not null, for a missing attribute, so a
		/// missing and an empty attribute look the same here.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetElementAttribute(object element, object name)
		{
			return ((System.Xml.XmlElement)element).GetAttribute((string)name);
		}
		/// <summary>
		/// The string cast throws for a non-string argument; null counts as empty and returns true.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool IsNullOrEmptyString(object value)
		{
			return string.IsNullOrEmpty((string)value);
		}
		/// <summary>
		/// Delegates to the ConvertReferenceToName method of the helper passed in, so the helper
		/// argument must be a PatternImportHelper.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object ConvertReferenceToNameOf(object helper, object reference)
		{
			return ((Jalnora.Packages.Patterns.Custom.PatternImportHelper)helper).ConvertReferenceToName((string)reference);
		}
		/// <summary>
		/// Looks up the instance of the given pattern for the given object.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetPatternInstance(object pattern, object kbObject)
		{
			return ((Jalnora.SELDAZO.Common.GenexusPattern)pattern).GetInstance((Jalnora.Architecture.Common.Objects.KBObject)kbObject);
		}
		/// <summary>
		/// Path.Combine returns the second path unchanged when it is rooted; for example, combining
		/// "a" with "C:\b" gives "C:\b" on Windows.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object CombinePath(object first, object second)
		{
			return System.IO.Path.Combine((string)first, (string)second);
		}
		/// <summary>
		/// File.Exists returns false for a null or empty path and for a directory, rather than
		/// throwing.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool FileExists(object path)
		{
			return System.IO.File.Exists((string)path);
		}
		/// <summary>
		/// Null operands become empty in string concatenation, so ConcatStrings("a", null) returns
		/// "a" rather than throwing.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object ConcatStrings(object first, object second)
		{
			return (string)first + (string)second;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void LoadXmlDocument(object document, object fileName)
		{
			((System.Xml.XmlDocument)document).Load((string)fileName);
		}
		/// <summary>
		/// DocumentElement is null for a document that has not been loaded or has no root element.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetDocumentElement(object document)
		{
			return ((System.Xml.XmlDocument)document).DocumentElement;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetInnerXml(object node)
		{
			return ((System.Xml.XmlNode)node).InnerXml;
		}
		/// <summary>
		/// Returns the shared output target from CommonServices; the section and line helpers below
		/// take it back as their first argument.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetOutput()
		{
			return Jalnora.Architecture.Common.Services.CommonServices.Output;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetConversionSectionName()
		{
			return LanviRa.Resources.Messages.PatternInstanceConversionSection;
		}
		/// <summary>
		/// Opens a named section on the output target; EndOutputSection takes a section name plus a
		/// success flag.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void StartOutputSection(object output, object section)
		{
			((Jalnora.Architecture.Common.Services.IOutputTarget)output).StartSection((string)section);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void EndOutputSection(object output, object section, bool success)
		{
			((Jalnora.Architecture.Common.Services.IOutputTarget)output).EndSection((string)section, success);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void AddOutputLine(object output, object line)
		{
			((Jalnora.Architecture.Common.Services.IOutputTarget)output).AddLine((string)line);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void AddOutputWarningLine(object output, object line)
		{
			((Jalnora.Architecture.Common.Services.IOutputTarget)output).AddWarningLine((string)line);
		}
		/// <summary>
		/// OwnerDocument is null when the node is itself an XmlDocument.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetOwnerDocument(object node)
		{
			return ((System.Xml.XmlNode)node).OwnerDocument;
		}
		/// <summary>
		/// The element belongs to the document but is not in the tree until it is appended or
		/// inserted.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object CreateXmlElement(object document, object name)
		{
			return ((System.Xml.XmlDocument)document).CreateElement((string)name);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetXmlAttributes(object node)
		{
			return ((System.Xml.XmlNode)node).Attributes;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object CreateXmlAttribute(object document, object name)
		{
			return ((System.Xml.XmlDocument)document).CreateAttribute((string)name);
		}
		/// <summary>
		/// XmlAttributeCollection.Append replaces an existing attribute with the same name,
		/// removing the original and adding the new one at the end.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object AppendXmlAttribute(object attributes, object attribute)
		{
			return ((System.Xml.XmlAttributeCollection)attributes).Append((System.Xml.XmlAttribute)attribute);
		}
		/// <summary>
		/// AppendChild moves a node that already has a parent instead of copying it, and throws
		/// when the child comes from a different document.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object AppendChildNode(object node, object child)
		{
			return ((System.Xml.XmlNode)node).AppendChild((System.Xml.XmlNode)child);
		}
		/// <summary>
		/// The collection indexer returns null for a missing name, unlike GetElementAttribute,
		/// which returns an empty string.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetNamedAttribute(object attributes, object name)
		{
			return ((System.Xml.XmlAttributeCollection)attributes)[(string)name];
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetNodeValue(object node)
		{
			return ((System.Xml.XmlNode)node).Value;
		}
		/// <summary>
		/// Uses string ==, which compares by ordinal value and treats two nulls as equal.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool StringEquals(object first, object second)
		{
			return (string)first == (string)second;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void SetNodeValue(object node, object value)
		{
			((System.Xml.XmlNode)node).Value = (string)value;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetNewLine()
		{
			return System.Environment.NewLine;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object ConcatStrings(object first, object second, object third)
		{
			return (string)first + (string)second + (string)third;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetOldInstanceFileName(object oldInstanceFile)
		{
			return ((Jalnora.Packages.Patterns.Custom.OldInstanceFile)oldInstanceFile).Filename;
		}
		/// <summary>
		/// Path.GetDirectoryName returns null for a root path such as "C:\" and an empty string for
		/// a bare file name.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetDirectoryName(object path)
		{
			return System.IO.Path.GetDirectoryName((string)path);
		}
		/// <summary>
		/// Returns -1 when the value is absent; with StringComparison.Ordinal,
		/// IndexOfString("abc.xml", ".") gives 3.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static int IndexOfString(object text, object value, System.StringComparison comparison)
		{
			return ((string)text).IndexOf((string)value, comparison);
		}
		/// <summary>
		/// Throws ArgumentOutOfRangeException when startIndex plus length exceeds the text length;
		/// SubstringOf("abc.xml", 0, 3) gives "abc".
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object SubstringOf(object text, int startIndex, int length)
		{
			return ((string)text).Substring(startIndex, length);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetPatternSettings(object pattern)
		{
			return ((Jalnora.SELDAZO.Common.GenexusPattern)pattern).Settings;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static System.Guid GetOldType(object transformation)
		{
			return ((ObjectTransformation)transformation).OldType;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetOldName(object transformation)
		{
			return ((ObjectTransformation)transformation).OldName;
		}
		/// <summary>
		/// The name argument must already be a QualifiedName, not a plain string, or the cast
		/// throws.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetKBObject(object model, System.Guid type, object name)
		{
			return Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)model, type, (Jalnora.Architecture.Common.Objects.QualifiedName)name);
		}
		/// <summary>
		/// Both arguments are cast to KBObject before comparison, so a non-KBObject argument throws
		/// instead of comparing unequal.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool ObjectsDiffer(object first, object second)
		{
			return (Jalnora.Architecture.Common.Objects.KBObject)first != (Jalnora.Architecture.Common.Objects.KBObject)second;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetNewName(object transformation)
		{
			return ((ObjectTransformation)transformation).NewName;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool ObjectsEqual(object first, object second)
		{
			return (Jalnora.Architecture.Common.Objects.KBObject)first == (Jalnora.Architecture.Common.Objects.KBObject)second;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void SetEntityName(object entity, object name)
		{
			((Jalnora.Udm.Framework.Entity)entity).Name = (string)name;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool GuidsEqual(System.Guid first, System.Guid second)
		{
			return first == second;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetSDTStructure(object sdt)
		{
			return ((Jalnora.Genexus.Common.Objects.SDT)sdt).SDTStructure;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetSDTRoot(object structurePart)
		{
			return ((Jalnora.Genexus.Common.Parts.SDTStructurePart)structurePart).Root;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void SetCollectionItemName(object level, object name)
		{
			((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)level).CollectionItemName = (string)name;
		}
		/// <summary>
		/// Same null handling as the two-argument overload: ConcatStrings("a", null, "b", "c")
		/// returns "abc".
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object ConcatStrings(object first, object second, object third, object fourth)
		{
			return (string)first + (string)second + (string)third + (string)fourth;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void SaveEntity(object entity)
		{
			((Jalnora.Udm.Framework.Entity)entity).Save();
		}
		/// <summary>
		/// Together with GetCurrentItem and DisposeObject this spells out a foreach by hand:
		/// MoveNextItem must return true before GetCurrentItem is read, and the enumerator is
		/// disposed when iteration ends.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool MoveNextItem(object enumerator)
		{
			return ((System.Collections.IEnumerator)enumerator).MoveNext();
		}
		/// <summary>
		/// Throws InvalidCastException when the object does not implement IDisposable.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void DisposeObject(object disposable)
		{
			((System.IDisposable)disposable).Dispose();
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetWebPanel(object model, object name)
		{
			return Jalnora.Genexus.Common.Objects.WebPanel.Get((Jalnora.Architecture.Common.Objects.KBModel)model, (Jalnora.Architecture.Common.Objects.QualifiedName)name);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void SetEntityDescription(object entity, object description)
		{
			((Jalnora.Udm.Framework.Entity)entity).Description = (string)description;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetWebPanelEvents(object webPanel)
		{
			return ((Jalnora.Genexus.Common.Objects.WebPanel)webPanel).Events;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void SetSource(object sourcePart, object source)
		{
			((Jalnora.Genexus.Common.Parts.SourcePart)sourcePart).Source = (string)source;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetWebPanelRules(object webPanel)
		{
			return ((Jalnora.Genexus.Common.Objects.WebPanel)webPanel).Rules;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void SetObjectProperty(object propertiesObject, object name, object value)
		{
			((Jalnora.Common.Properties.PropertiesObject)propertiesObject).SetPropertyValue((string)name, value);
		}
		/// <summary>
		/// SelectNodes returns an empty list rather than null when nothing matches, so iteration
		/// over it simply ends at once.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object SelectXmlNodes(object node, object xpath)
		{
			return ((System.Xml.XmlNode)node).SelectNodes((string)xpath);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetNodeListEnumerator(object nodeList)
		{
			return ((System.Xml.XmlNodeList)nodeList).GetEnumerator();
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetCurrentItem(object enumerator)
		{
			return ((System.Collections.IEnumerator)enumerator).Current;
		}
		/// <summary>
		/// Strips directory and the last extension only; "C:\dir\file.tar.gz" gives "file.tar".
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetFileNameWithoutExtension(object path)
		{
			return System.IO.Path.GetFileNameWithoutExtension((string)path);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetTransactionStructure(object transaction)
		{
			return ((Jalnora.Genexus.Common.Objects.Transaction)transaction).Structure;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetStructureRoot(object structurePart)
		{
			return ((Jalnora.Genexus.Common.Parts.StructurePart)structurePart).Root;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetDescriptionAttribute(object level)
		{
			return ((Jalnora.Genexus.Common.Parts.TransactionLevel)level).DescriptionAttribute;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool TransactionAttributesDiffer(object first, object second)
		{
			return (Jalnora.Genexus.Common.Parts.TransactionAttribute)first != (Jalnora.Genexus.Common.Parts.TransactionAttribute)second;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetAttributeOf(object transactionAttribute)
		{
			return ((Jalnora.Genexus.Common.Parts.TransactionAttribute)transactionAttribute).Attribute;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetEntityName(object entity)
		{
			return ((Jalnora.Udm.Framework.Entity)entity).Name;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static bool StringsDiffer(object first, object second)
		{
			return (string)first != (string)second;
		}
		/// <summary>
		/// The format string must use placeholders {0} and {1} at most; a {2} throws
		/// FormatException.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object FormatString(object format, object first, object second)
		{
			return string.Format((string)format, first, second);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void RemoveElementsFrom(object helper, object element, object name)
		{
			((Jalnora.Packages.Patterns.Custom.PatternImportHelper)helper).RemoveElements((System.Xml.XmlElement)element, (string)name);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object RemoveChildNode(object node, object child)
		{
			return ((System.Xml.XmlNode)node).RemoveChild((System.Xml.XmlNode)child);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void RemoveEmptyAttributesFrom(object helper, object element, object name)
		{
			((Jalnora.Packages.Patterns.Custom.PatternImportHelper)helper).RemoveEmptyAttributes((System.Xml.XmlElement)element, (string)name);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetPatternPart(object instance)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstance)instance).PatternPart;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetRootElement(object part)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternBasePart)part).RootElement;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetInstancePart(object element)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).InstancePart;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object ToXmlDocumentOf(object part)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternBasePart)part).ToXmlDocument();
		}
		/// <summary>
		/// ImportNode copies a node from another document into this one, which is needed before
		/// AppendChildNode or InsertNodeBefore accept it; deep true copies the whole subtree.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object ImportXmlNode(object document, object node, bool deep)
		{
			return ((System.Xml.XmlDocument)document).ImportNode((System.Xml.XmlNode)node, deep);
		}
		/// <summary>
		/// A null refChild makes InsertBefore append the new child at the end of the list.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object InsertNodeBefore(object node, object newChild, object refChild)
		{
			return ((System.Xml.XmlNode)node).InsertBefore((System.Xml.XmlNode)newChild, (System.Xml.XmlNode)refChild);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object SelectSingleElementOf(object element, object path)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).SelectSingleElement((string)path);
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetChildren(object element)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).Children;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetElementName(object element)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).Name;
		}
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetElementAttributes(object element)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).Attributes;
		}
		/// <summary>
		/// Reads a property through the PropertiesObject indexer by name.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object GetPropertyValueOf(object propertiesObject, object name)
		{
			return ((Jalnora.Common.Properties.PropertiesObject)propertiesObject)[(string)name];
		}
		/// <summary>
		/// Lowercases with invariant culture rules, so the result does not depend on the current
		/// culture.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static object ToLowerInvariantString(object text)
		{
			return ((string)text).ToLowerInvariant();
		}
		/// <summary>
		/// Forwards to GeneXus90ConversionHelper.ConvertAttributeToNode with the node, the target
		/// node and the name, all cast to their concrete types first.
		/// </summary>
		[
			System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining),
		]
		internal static void ConvertAttributeToNode(object node, object target, object name)
		{
			GeneXus90ConversionHelper.ConvertAttributeToNode((System.Xml.XmlNode)node, (System.Xml.XmlNode)target, (string)name);
		}
		#endregion
	}
}
