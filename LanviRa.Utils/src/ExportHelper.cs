/*
 * Wraps the knowledge manager's export so that objects end up either in a plain XML file or in an
 * .xpz zip that holds one XML entry, and leaves the output untouched when its content has not
 * changed. Export calls write XML (beside the target or to a temporary file), then
 * ZipResultIfNecessary or UpdateExportFile compare it with what is already on disk through
 * StreamsAreEqual. That comparison ignores per-object checksum and date attributes and all
 * Reference elements. CheckIfModelsContainsNewerObjects reads an existing export, unzipping it
 * through GetExportFile, and decides whether a re-export is needed from object GUIDs and
 * timestamps, recording unchanged objects in a set the caller owns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace LanviRa.Utils {
    public static class ExportHelper {
        /// <summary>
        /// Matches a trailing "XPZ" in any case and is used to derive the intermediate XML name, so
        /// "Out.xpz" becomes "Out.xml" while names with other endings pass through unchanged.
        /// </summary>
        private static readonly Regex extension = new Regex("XPZ$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Random-suffixed directory under the system temp folder, created during type
        /// initialization and used as the target for XML extracted by GetExportFile.
        /// </summary>
        private static readonly string temporaryPath = FileUtils.GetTemporaryDirectory("SELDAZOTemp");

        /// <summary>
        /// Theme classes that CheckIfModelsContainsNewerObjects leaves out of the added-object list
        /// and the timestamp check; names are matched exactly and case-sensitively.
        /// </summary>
        private static readonly string[] NON_EXPORTABLE_THEME_CLASSES =
            new[] {
                "Form", "Attribute", "Button", "Grid", "GridRow", "Group", "Image", "Tab", "TabPage", "Table", "TextBlock", "ReadonlyAttribute",
                "BlobContentAttribute", "ReadonlyBlobContentAttribute", "BlobInputAttribute", "AttributeDragging",
                "AttributeAcceptDrag", "AttributeNoAcceptDrag", "ErrorAttribute", "WarningAttribute", "ImageAttribute", "ReadonlyImageAttribute",
                "VideoAttribute", "ReadonlyVideoAttribute", "AudioAttribute", "ReadonlyAudioAttribute", "SpecialButtons", "BtnCancel", "BtnCheck",
                "BtnDelete", "BtnEnter", "BtnFirst", "BtnGet", "BtnHelp", "BtnLast", "BtnNext", "BtnPrevious", "BtnRefresh", "BtnSelect",
                "ButtonDragging", "ButtonAcceptDrag", "ButtonNoAcceptDrag", "EmbeddedPage", "ErrorViewer", "FreeStyleGrid", "GridDragging",
                "GridAcceptDrag", "GridNoAcceptDrag", "Hyperlink", "GridColumn", "ImageDragging", "ImageAcceptDrag", "ImageNoAcceptDrag",
                "PagingButtons", "PagingButtonsFirst", "PagingButtonsLast", "PagingButtonsNext", "PagingButtonsPrevious", "Messages",
                "ErrorMessages", "WarningMessages", "TableDragging", "TableAcceptDrag", "TableNoAcceptDrag", "TextBlockDragging",
                "TextBlockAcceptDrag", "TextBlockNoAcceptDrag", "Title", "SubTitle", "Section", "ActionGroup", "GridNoData", "GridNewRow",
                "GridLoadingText", "GridNoDataText", "Popup", "CallTarget", "NavigationStyle", "ResponsiveSlide", "ActionGroupItem", "FileUpload",
                "GridPageController", "QueryViewer", "Switch", "TableRow", "TableCell", "ErrorViewerLine", "Animation", "TableHeaderText", "DownloadAttribute",
                "ReadonlyDownloadAttribute", "Flex", "DashboardViewer", "Rating"
        };

        /// <summary>
        /// Unlike the extension regex, this requires the dot, so only names ending in ".xpz" in any
        /// case count as zip targets.
        /// </summary>
        private static bool OutputIsXPZ(string outputFile) {
            return outputFile.EndsWith(".xpz", StringComparison.InvariantCultureIgnoreCase);
        }

        public static string GetXmlOutputFile(string outputFile) {
            return extension.Replace(outputFile, "xml");
        }

        /// <summary>
        /// Only acts when the target ends in .xpz and the export succeeded; otherwise the result is
        /// returned unchanged. The intermediate XML is deleted after the zip is written and also
        /// when it was found identical, but it is kept if writing the zip failed.
        /// </summary>
        public static bool ZipResultIfNecessary(string xpzFileName, bool result, bool forceZip = false) {
            if (!OutputIsXPZ(xpzFileName) || !result) return result;
            var xmlFileName = GetXmlOutputFile(xpzFileName);
            var zip = ZipResultIfNecessary(xmlFileName, xpzFileName, forceZip);
            if (zip) {
                FileUtils.Delete(xmlFileName);
            }
            return zip;
        }

        /// <summary>
        /// Returns false only when writing the zip throws; an output left alone because its content
        /// matched still counts as success. forceZip skips the comparison, and a missing or empty
        /// archive always gets written.
        /// </summary>
        public static bool ZipResultIfNecessary(string xmlFileName, string xpzFileName, bool forceZip = false) {
            var zipIt = true;
            if (!forceZip && File.Exists(xpzFileName)) {
                using (var fs = new FileStream(xpzFileName, FileMode.Open)) {
                    using (var zip = new ZipArchive(fs, ZipArchiveMode.Read)) {
                        if (zip.Entries.Count > 0) {
                            using (var zs = zip.Entries[0].Open()) {
                                using (var ns = new FileStream(xmlFileName, FileMode.Open)) {
                                    // Only the archive's first entry is compared, matching the
                                    // single entry this method writes.
                                    zipIt = !StreamsAreEqual(zs, ns);
                                }
                            }
                        }
                    }
                }
            }

            if (zipIt) {
                try {
                    // FileMode.Create truncates any existing archive, so the new zip holds exactly
                    // one entry named after the XML file.
                    using (var fs = new FileStream(xpzFileName, FileMode.Create)) {
                        using (var zip = new ZipArchive(fs, ZipArchiveMode.Create)) {
                            zip.CreateEntryFromFile(xmlFileName, Path.GetFileName(xmlFileName));
                        }
                    }
                    SELDAZOOutput.Message("File '" + xpzFileName + "' was updated.");
                }
                catch (Exception) {
                    CommonServices.Output.AddErrorLine("Could not create zip file: " + xpzFileName);
                    return false; // Zip failed
                }
            }
            else {
                SELDAZOOutput.Warning("File '" + xpzFileName + "' was NOT updated.");
            }

            return true;
        }

        /// <summary>
        /// Reads both streams fully as UTF-8, parses them, strips volatile attributes and Reference
        /// elements, then compares the serialized text. Differences in whitespace or element order
        /// still count as changes, and text that is not valid XML throws to the caller. Disposing
        /// the readers also closes both streams.
        /// </summary>
        private static bool StreamsAreEqual(Stream stream1, Stream stream2) {
            using (var sr1 = new StreamReader(stream1, Encoding.UTF8)) {
                using (var sr2 = new StreamReader(stream2, Encoding.UTF8)) {
                    var xml1 = sr1.ReadToEnd();
                    var xml2 = sr2.ReadToEnd();

                    var doc1 = new XmlDocument();
                    doc1.LoadXml(xml1);

                    var doc2 = new XmlDocument();
                    doc2.LoadXml(xml2);

                    RemoveChecksumProperties(doc1);
                    RemoveChecksumProperties(doc2);

                    RemoveReferences(doc1);
                    RemoveReferences(doc2);

                    return doc1.OuterXml == doc2.OuterXml;
                }
            }
        }

        private static void RemoveReferences(XmlDocument doc) {
            // Copied to a list first so that removing nodes does not disturb the node list being
            // walked; each Reference element at any depth is removed together with its subtree.
            var references = doc.SelectNodes("//Reference").Cast<XmlNode>().ToList();
            foreach (var refNode in references) {
                refNode.ParentNode.RemoveChild(refNode);
            }
        }

        /// <summary>
        /// Only Object elements are touched, so two exports that differ just in these four
        /// attribute values compare as equal.
        /// </summary>
        private static void RemoveChecksumProperties(XmlDocument doc) {
            var objectNodes = doc.SelectNodes("//Object");
            foreach (XmlNode o in objectNodes) {
                if (o.Attributes["checksum"] != null) {
                    o.Attributes.Remove(o.Attributes["checksum"]);
                }
                if (o.Attributes["server_checksum"] != null) {
                    o.Attributes.Remove(o.Attributes["server_checksum"]);
                }
                if (o.Attributes["versionDate"] != null) {
                    o.Attributes.Remove(o.Attributes["versionDate"]);
                }
                if (o.Attributes["lastUpdate"] != null) {
                    o.Attributes.Remove(o.Attributes["lastUpdate"]);
                }
            }
        }

        /// <summary>
        /// Writes the language to &lt;path&gt;/&lt;languageName&gt;.xml and keeps only entries
        /// whose Message starts with messagesPrefix, ignoring case, marking each kept entry's Type
        /// as Internal. With prefix "App", for example, "AppTitle" is kept and "Save" is dropped.
        /// The file name ends in .xml, so GetXmlOutputFile leaves it unchanged and the final
        /// ZipResultIfNecessary returns the result as it is.
        /// </summary>
        public static bool ExportLanguage(KBModel designModel, string path, string languageName, string messagesPrefix, bool includeGeneXusMessages) {
            var fileName = Path.Combine(path, languageName + ".xml");
            var language = Artech.Genexus.Common.Objects.Language.Get(designModel, languageName);
            var options = new ExportOptions {
                IncludeGeneXusMessages = includeGeneXusMessages,
                IncludeUntranslatedMessages = false
            };
            var result = BLServices.KnowledgeManager.Export(designModel, new KBObject[] { language }, GetXmlOutputFile(fileName), options);
            if (result) {
                var xml = new XmlDocument();
                // This stream must be closed before the writer below reopens the same path.
                using (var fs = new FileStream(GetXmlOutputFile(fileName), FileMode.Open)) {
                    using (var reader = new StreamReader(fs, Encoding.UTF8)) {
                        xml.LoadXml(reader.ReadToEnd());
                        // Entries are collected during the loop and removed afterwards so the node
                        // list being iterated is not changed.
                        var nodesToRemove = new List<XmlNode>();

                        foreach (XmlNode entry in xml.SelectNodes("//Entry")) {
                            if (!entry.SelectSingleNode("./Message").InnerText
                                .StartsWith(messagesPrefix, StringComparison.InvariantCultureIgnoreCase)) {
                                nodesToRemove.Add(entry);
                            }
                            else {
                                entry.SelectSingleNode("./Type").InnerText = "Internal";
                            }
                        }

                        foreach (var xmlNode in nodesToRemove) {
                            xmlNode.ParentNode.RemoveChild(xmlNode);
                        }
                    }
                }

                // The filtered document overwrites the exported file, indented and UTF-8 encoded.
                using (var writer = new XmlTextWriter(GetXmlOutputFile(fileName), Encoding.UTF8)) {
                    writer.Formatting = Formatting.Indented;
                    xml.WriteContentTo(writer);
                }
                result = ZipResultIfNecessary(fileName, result);
            }

            return result;
        }

        /// <summary>
        /// The knowledge manager writes XML beside the target (the .xpz ending swapped for .xml),
        /// and the result is zipped only when the target is an .xpz.
        /// </summary>
        public static bool Export(KBModel model, IEnumerable<KBObject> objects, IEnumerable<ExportAction> actions, string outputFile, ExportOptions options) {
            var result = BLServices.KnowledgeManager.Export(model, objects, actions, GetXmlOutputFile(outputFile), options);
            return ZipResultIfNecessary(outputFile, result);
        }

        /// <summary>
        /// Same flow as the KBObject overload, for entities.
        /// </summary>
        public static bool Export(KBModel model, IEnumerable<Entity> objects, IEnumerable<ExportAction> actions, string outputFile, ExportOptions options) {
            var result = BLServices.KnowledgeManager.Export(model, objects, actions, GetXmlOutputFile(outputFile), options);
            return ZipResultIfNecessary(outputFile, result);
        }

        /// <summary>
        /// Same flow as the KBObject overload, for entity keys.
        /// </summary>
        public static bool Export(KBModel model, IEnumerable<EntityKey> objects, IEnumerable<ExportAction> actions, string outputFile, ExportOptions options) {
            var result = BLServices.KnowledgeManager.Export(model, objects, actions, GetXmlOutputFile(outputFile), options);
            return ZipResultIfNecessary(outputFile, result);
        }

        /// <summary>
        /// Exports to a temporary XML file and routes the text through UpdateExportFile, which
        /// normalizes it and compares it with the existing output before writing. The temporary
        /// file is deleted after a successful export.
        /// </summary>
        public static bool Export(KBModel model, IEnumerable<KBObject> objects, string outputFile, ExportOptions options, bool forceZip = false) {
            var xmlFileOutput = FileUtils.GetTemporaryFile("SELDAZOExport") + ".xml";
            var result = BLServices.KnowledgeManager.Export(model, objects, xmlFileOutput, options);
            if (result) {
                result = UpdateExportFile(outputFile, File.ReadAllText(xmlFileOutput, Encoding.UTF8));
                FileUtils.Delete(xmlFileOutput);
            }
            return result;
        }

        /// <summary>
        /// Same as the other entity-key overload, without explicit export actions.
        /// </summary>
        public static bool Export(KBModel model, IEnumerable<EntityKey> objects, string outputFile, ExportOptions options) {
            var result = BLServices.KnowledgeManager.Export(model, objects, GetXmlOutputFile(outputFile), options);
            return ZipResultIfNecessary(outputFile, result);
        }

        /// <summary>
        /// Returns a path to readable XML: .xml paths come back as given, other files are opened as
        /// zips and their first entry is extracted to a new temporary .xml file. A file that is not
        /// a zip raises InvalidDataException and its own path is returned.
        /// </summary>
        public static string GetExportFile(string sourceFile) {
            if (!StringComparer.InvariantCultureIgnoreCase.Equals(Path.GetExtension(sourceFile), ".xml")) {
                //Is not pure xml file
                try {
                    using (var stream = new FileStream(sourceFile, FileMode.Open))
                    using (var archive = new ZipArchive(stream, ZipArchiveMode.Read)) {
                        var entry = archive.Entries[0];
                        // The temporary name is built from the source name without its extension
                        // plus a random part, so "Model.xpz" yields a unique file starting with
                        // "Model" and ending in ".xml".
                        var tmpFile = Path.Combine(temporaryPath, FileUtils.GetTemporaryFile(Path.GetFileNameWithoutExtension(sourceFile)) + ".xml");

                        entry.ExtractToFile(tmpFile);
                        sourceFile = tmpFile;
                    }
                }
                catch (InvalidDataException) {
                    //It is not a zipped file
                }
            }

            return sourceFile;
        }

        /// <summary>
        /// Normalizes the XML, then for an .xpz target writes indented XML and zips it only if it
        /// differs from the archive's content. For any other target the XML is written to that path
        /// only when it differs from the existing file, and the result is always true.
        /// </summary>
        public static bool UpdateExportFile(string xpzFileName, string xmlToExport) {
            var xmlDoc = new XmlDocument();
            var xmlFile = GetXmlOutputFile(xpzFileName);

            // Each step parses the text again and returns unindented OuterXml; indentation is
            // applied only when the file is written.
            xmlToExport = UpdateLastModificationUser(xmlToExport);
            xmlToExport = UpdateImageOriginalFullPath(xmlToExport);

            bool result;
            if (OutputIsXPZ(xpzFileName)) {
                xmlDoc.LoadXml(xmlToExport);
                using (var writer = new XmlTextWriter(xmlFile, Encoding.UTF8)) {
                    writer.Formatting = Formatting.Indented;
                    xmlDoc.WriteContentTo(writer);
                }
                result = ZipResultIfNecessary(xmlFile, xpzFileName);
                if (result) {
                    FileUtils.Delete(xmlFile);
                }
            }
            else {
                result = true;
                bool saveXml = true;
                if (File.Exists(xpzFileName)) {
                    using (var fs = new FileStream(xpzFileName, FileMode.Open)) {
                        // The new text is encoded as UTF-8 bytes so it can be read back through
                        // the same stream comparison used for archives.
                        using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(xmlToExport))) {
                            saveXml = !StreamsAreEqual(fs, ms);
                        }
                    }
                }

                if (saveXml) {
                    xmlDoc.LoadXml(xmlToExport);
                    using (var writer = new XmlTextWriter(xmlFile, Encoding.UTF8)) {
                        writer.Formatting = Formatting.Indented;
                        xmlDoc.WriteContentTo(writer);
                    }
                }
                else {
                    SELDAZOOutput.Warning("File '" + xpzFileName + "' was NOT updated.");
                }
            }

            return result;
        }

        /// <summary>
        /// Selects the Value of each Property whose Name text is exactly ImageOriginalFullPath and
        /// empties it, so that value no longer appears in the export or affects comparisons.
        /// </summary>
        private static string UpdateImageOriginalFullPath(string xmlToExport) {
            var doc = new XmlDocument();
            doc.LoadXml(xmlToExport);
            foreach (XmlNode value in doc.SelectNodes("//Name[text() = 'ImageOriginalFullPath']/parent::Property/Value")) {
                value.InnerText = String.Empty;
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// Sets the user attribute of every Object to one fixed string, so exports do not differ by
        /// who last changed an object.
        /// </summary>
        private static string UpdateLastModificationUser(string xmlToExport) {
            var doc = new XmlDocument();
            doc.LoadXml(xmlToExport);
            foreach (XmlNode objectNode in doc.SelectNodes("//Object")) {
                objectNode.Attributes["user"].Value = "LanviRa";
            }

            return doc.OuterXml;
        }

        /// <summary>
        /// Returns true when the export file must be regenerated: when objects were added or
        /// removed, when an object's timestamps are later than those stored in the file, or when
        /// anything throws. Objects already in ObjectsMarkedAsNotModified skip the timestamp check,
        /// and each object that passes is added to it. An early return leaves the remaining objects
        /// unmarked.
        /// </summary>
        public static bool CheckIfModelsContainsNewerObjects(List<KBObject> objects, string exportFile, HashSet<EntityKey> ObjectsMarkedAsNotModified)
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(GetExportFile(exportFile));

                SELDAZOOutput.Message("Checking if objects need to be added or removed from: " + exportFile + ".");

                // Both GUID lists are sorted so that differing order between the file and the
                // model does not count as a change.
                List<Guid> fileGuids = doc.SelectNodes("//Object").Cast<XmlNode>().Select(o => o.Attributes["guid"]?.Value)
                                          .Select(s => Guid.Parse(s)).OrderBy(g => g).ToList();
                List<Guid> objGuids = objects.Select(o => o.Guid).OrderBy(g => g).ToList();

                // A mismatch alone does not force an export: if the only differences are excluded
                // theme classes present in the model, both lists below are empty and checking
                // continues.
                if (fileGuids.Count != objGuids.Count || !fileGuids.SequenceEqual(objGuids)) {
                    // Both queries are lazy, so they are evaluated again by each Any and Join call
                    // below.
                    var added = (from o in objects where !(o is ThemeClass && NON_EXPORTABLE_THEME_CLASSES.Contains(o.Name)) where !fileGuids.Contains(o.Guid) select o.QualifiedName);
                    var removed = (from XmlNode o in doc.SelectNodes("//Object") where !objGuids.Contains(Guid.Parse(o.Attributes["guid"]?.Value)) select o.Attributes["fullyQualifiedName"]?.Value);
                    if (added.Any()) {
                        SELDAZOOutput.Message("Objects added: " + String.Join(", ", added));
                    }
                    if (removed.Any()) {
                        SELDAZOOutput.Message("Objects removed: " + String.Join(", ", removed));
                    }
                    if (added.Any() || removed.Any()) {
                        SELDAZOOutput.Warning("Objects has to be added or removed from " + exportFile + ", export has to be forced");
                        return true;
                    }
                }

                SELDAZOOutput.Message("Object list matches");

                foreach (var obj in objects.Where(o => !ObjectsMarkedAsNotModified.Contains(o.Key) && !(o is ThemeClass && NON_EXPORTABLE_THEME_CLASSES.Contains(o.Name)))
                ) {
                    // The XPath match is case-sensitive, so the GUID is compared in the lowercase
                    // form used in the file.
                    var node = doc.SelectSingleNode("//Object[@guid='" + obj.Guid.ToString().ToLowerInvariant() + "']");
                    var objFileVersionDate = node.Attributes["versionDate"]?.Value;
                    var objLastVersionDate = GetObjectLastVersionDate(obj);

                    // Two-level check: lastUpdate is compared only when the object's timestamp is
                    // later than the file's versionDate, or when either value is missing. The
                    // object counts as modified only when both are later. Ordinal comparison works
                    // because the fixed-width format runs from year down to ten-millionths of a
                    // second, so character order equals time order.
                    if (objFileVersionDate == null || objLastVersionDate == null ||
                        string.CompareOrdinal(objLastVersionDate, objFileVersionDate) > 0) {

                        var objFileLastUpdate = node.Attributes["lastUpdate"]?.Value;
                        // The "Z" in the pattern is copied as literal text; the value is not
                        // converted to UTC before formatting.
                        var objLastUpdate = obj.LastUpdate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);

                        if (objFileLastUpdate == null || objLastUpdate == null ||
                            string.CompareOrdinal(objLastUpdate, objFileLastUpdate) > 0) {
                            SELDAZOOutput.Warning(string.Format("Object \"{0}\" was updated after file version", obj.QualifiedName));
                            return true;
                        }
                    }
                    // Recorded as unchanged so later calls with the same set skip this object.
                    ObjectsMarkedAsNotModified.Add(obj.Key);
                }

                SELDAZOOutput.Message("No objects added or removed from: " + exportFile + ".");
                return false;
            }
            catch (Exception e)
            {
                // The error is logged against the model of the first object, and the caller is
                // told to re-export.
                ErrorHandler.ExceptionToAllLogs(e, objects.First().Model);
                return true;
            }
        }

        /// <summary>
        /// Uses the same fixed-width pattern as lastUpdate so the result can be compared ordinally
        /// with the versionDate stored in the file.
        /// </summary>
        public static string GetObjectLastVersionDate(KBObject obj) {
            return obj.Timestamp.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
        }
    }
}
