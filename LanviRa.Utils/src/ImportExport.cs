/*
 * Wraps the knowledge manager's import and export calls with shared option presets, output
 * sections and per-object exclusion rules. Callers get fresh ImportOptions from
 * DoNotUpdateToolsImportOptions and adjust them. The ImportXPZ overloads chain from
 * section-reporting wrappers down to KnowledgeManagerService.ImportFile.
 * ImportAllButTheseImportType and DoNotOverwriteButThese decide, per existing object, whether it
 * is overwritten, using ImportItem entries of type GUID and qualified name. Xpz explores an export
 * file once and caches its items, actions, identity map and dependencies, which its Import method
 * later reuses; XpzDescription reads and writes a side file named after the XPZ.
 */
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace LanviRa.Utils
{
	public static class ImportExport
	{
		// Objetos que no se actualizan nunca
		public static readonly List<ImportItem> NeverOverwriteObjects = new List<ImportItem>(new ImportItem[]
			{
				new ImportItem(ObjClass.Procedure, CommonObjects.SetContextProcedure.Name),
				new ImportItem(ObjClass.Procedure, CommonObjects.GetContextProcedure.Name),
				new ImportItem(ObjClass.Procedure, CommonObjects.SessionGetProcedure.Name),		// SessionGet
				new ImportItem(ObjClass.SDT, CommonObjects.ContextSDT.Name),					// SDT Context
				new ImportItem(ObjClass.Domain, Constants.ActivityLog.EntryClassDomain.QualifiedNameStr),	// Dominio Clase Entrada LOG
				new ImportItem(CommonObjects.SELDAZOHomePanel.TypeGuid, CommonObjects.SELDAZOHomePanel.Name),			// Panel inicio
			});
		private static readonly IKnowledgeManagerService KnowledgeManagerService = BLServices.KnowledgeManager;
		/// <summary>
		/// True only for options created by DoNotUpdateToolsImportOptions or CloneImportOptions,
		/// since both return the private subclass; DefaultImportOptions carries the same values but
		/// fails this check.
		/// </summary>
		public static bool IsDoNotUpdateToolsImportOptions(Object obj)
		{
			return (obj is DoNotUpdateToolsImportOptionsClass);
		}
		private class DoNotUpdateToolsImportOptionsClass : ImportOptions
		{
		}

		/// <summary>
		/// Each read builds a new instance, so a caller may change the returned options without
		/// affecting other callers.
		/// </summary>
		public static ImportOptions DoNotUpdateToolsImportOptions
		{
			get
			{
				return new DoNotUpdateToolsImportOptionsClass()
				{
					AutomaticBackup = false,
					IdentityType = ImportOptions.ObjectIdentityType.KeepObjectIds,
					ImportType = ImportType.AllObjects,
					ClassConflicts = ImportOptions.ThemeClassConflict.Overwrite,
					ThemeImportBehavior = ImportOptions.ThemeOptions.ImportResources
				};
			}
		}
		
		public static ImportOptions DefaultImportOptions
		{
			get
			{
				return new ImportOptions()
				{
					AutomaticBackup = false,
					IdentityType = ImportOptions.ObjectIdentityType.KeepObjectIds,
					ImportType = ImportType.AllObjects,
					ClassConflicts = ImportOptions.ThemeClassConflict.Overwrite,
					ThemeImportBehavior = ImportOptions.ThemeOptions.ImportResources
				};
			}
		}
		/// <summary>
		/// Prefixes the name, so name "Sync" yields the qualified name
		/// "LanviRa.IntegrationProcedures.Sync".
		/// </summary>
		public class IntegrationModuleItem : ImportItem
		{
			public IntegrationModuleItem(Guid type, string name) : base(type, "LanviRa.IntegrationProcedures." + name)
			{
			}
		}
		public static ImportItem[] AuditAnalyzerCustomizedObjects
		{
			get
			{
				return new ImportItem[]
				{
					new ImportItem(ObjClass.Procedure, "SELDAZOGetUserMenu")

				};
			}
		}
		

		/// <summary>
		/// Built anew on each read: two fixed items followed by the AuditAnalyzerCustomizedObjects
		/// entries, three items in all.
		/// </summary>
		public static ImportItem[] DoNotOverwriteObjects
		{
			get
			{
				List<ImportItem> importItems = new List<ImportItem>()
				{
					new ImportItem(ObjClass.Domain, ActivityLog.EntryTypeDomain),
					new ImportItem(CommonObjects.GetScriptsDirectory.TypeGuid, CommonObjects.GetScriptsDirectory.QualifiedNameStr)
				};
				importItems.AddRange(AuditAnalyzerCustomizedObjects);
				return importItems.ToArray();
			}
		}

		private static readonly ImportItem[] emptyKBOjectItemArray = new ImportItem[] { };

		/// <summary>
		/// Starts from DoNotUpdateToolsImportOptions, so the result keeps the private subclass and
		/// passes IsDoNotUpdateToolsImportOptions. It then overwrites each listed property from the
		/// source; any property not listed keeps the preset's value.
		/// </summary>
		static public ImportOptions CloneImportOptions(ImportOptions importOptions)
		{
			ImportOptions options = DoNotUpdateToolsImportOptions;

			options.AllowCreateModuleObject = importOptions.AllowCreateModuleObject;
			options.AllowCreateParentObjects = importOptions.AllowCreateParentObjects;
			options.AllowMissingCategories = importOptions.AllowMissingCategories;
			options.AllowOverrideNonInterface = importOptions.AllowOverrideNonInterface;
			options.AutomaticBackup = importOptions.AutomaticBackup;
			options.AutomaticRollbackOnCancel = importOptions.AutomaticRollbackOnCancel;
			options.ClassConflicts = importOptions.ClassConflicts;
			options.FailIfCantDelete = importOptions.FailIfCantDelete;
			options.IdentityType = importOptions.IdentityType;
			options.ImageOptions = importOptions.ImageOptions;
			options.ImportType = importOptions.ImportType;
			options.LanguageTranslations = importOptions.LanguageTranslations;
			options.ModelsIdentityType = importOptions.ModelsIdentityType;
			options.OutputLevel = importOptions.OutputLevel;
			options.RedefineExternalPrograms = importOptions.RedefineExternalPrograms;
			options.RollBackOnError = importOptions.RollBackOnError;
			options.SaveInterfaces = importOptions.SaveInterfaces;
			options.Settings = importOptions.Settings;
			options.ShowPropertiesErrors = importOptions.ShowPropertiesErrors;
			options.TableIndexes = importOptions.TableIndexes;
			options.TableStructure = importOptions.TableStructure;
			options.ThemeImportBehavior = importOptions.ThemeImportBehavior;
			options.UserCredentials = importOptions.UserCredentials;

			return options;
		}
		static public IKnowledgeManagerImport PrepareImport(string xpzFile)
		{
			return PrepareImport(xpzFile, DoNotUpdateToolsImportOptions);
		}
		/// <summary>
		/// Prepares against Context.Model rather than a caller-supplied model; the returned object
		/// performs the import later, as Xpz.Import does.
		/// </summary>
		static public IKnowledgeManagerImport PrepareImport(string xpzFile, ImportOptions importOptions)
		{
			return KnowledgeManagerService.PrepareImport(xpzFile, Context.Model, importOptions);
		}

		/// <summary>
		/// Opens a nested output section, records the export result as the section's success, and
		/// returns what EndSection reports. Current versions are exported, together with objects
		/// reached through direct and indirect event references.
		/// </summary>
		static public bool ExportXPZ(KBModel model, string sectionName, IEnumerable<KBObject> exportedObjects, string xpz)
		{
			SELDAZOOutput.StartNestedSection(sectionName);

			string file = xpz;

			ExportOptions expOptions = new ExportOptions()
			{
				DependencyType = DependencyType.ExportedObject,
				ExportCurrentVersion = true,
				References = DependenciesTypes.EventsIndirectReferences | DependenciesTypes.EventsDirectReferences
			};
			SELDAZOOutput.Success = ExportHelper.Export(model, exportedObjects, file, expOptions, false);

			return SELDAZOOutput.EndSection();
		}

		/// <summary>
		/// An exception is reported and fails the section, and its false is kept; the section is
		/// always closed.
		/// </summary>
		static public bool ImportXPZ(string xpz, string directory, KBModel model, IEnumerable<ImportItem> noOverwiteObjects, string sectionName)
		{
			bool result = true;
			{
				SELDAZOOutput.StartNestedSection(sectionName);
				try
				{
					// The XPZ is resolved under the install directory; for example, directory
					// "Packages" and xpz "a.xpz" give InstallDirectory\Packages\a.xpz.
					string file = Path.Combine(Context.InstallDirectory, directory, xpz);
					// Calls the overload that turns the no-overwrite list into an
					// ImportAllButTheseImportType.
					SELDAZOOutput.Success = ImportXPZ(model, file, noOverwiteObjects);
				}
				catch (Exception ex)
				{
					SELDAZOOutput.InternalError(ex);
					result = false;
				}
				finally
				{
					result = SELDAZOOutput.EndSection() && result;
				}
			}
			return result;
		}

		static public bool ImportXPZ(KBModel model, string xpz, IEnumerable<ImportItem> noOverwriteObjects)
		{
			ImportOptions options = DoNotUpdateToolsImportOptions;
			options.AutomaticBackup = false;
			// A null list imports every object. A non-null list, even an empty one, switches to
			// per-object exclusion, where an existing object is overwritten only when it is
			// header-only, forced or newer.
			if (noOverwriteObjects != null)
			{
				options.ImportType = new ImportAllButTheseImportType(noOverwriteObjects);
			}
			else
			{
				options.ImportType = ImportType.AllObjects;
			}
			return ImportXPZ(xpz, model, options);
		}
		/// <summary>
		/// Same section handling as the overload above, but the caller supplies the full
		/// ImportOptions instead of an exclusion list.
		/// </summary>
		static public bool ImportXPZ(string xpz, string directory, KBModel model, ImportOptions options, string sectionName)
		{
			bool result = true;
			{

				SELDAZOOutput.StartNestedSection(sectionName);
				try
				{
					SELDAZOOutput.Success = ImportXPZ(Path.Combine(Context.InstallDirectory, directory, xpz), model, options);
				}
				catch (Exception ex)
				{
					SELDAZOOutput.InternalError(ex);
					result = false;
				}
				finally
				{
					result = SELDAZOOutput.EndSection() && result;
				}
			}
			return result;
		}

		static public bool ImportXPZ(string xpz, KBModel model, ImportOptions options)
		{
			return KnowledgeManagerService.ImportFile(xpz, model, options);
		}

		/// <summary>
		/// The XmlNode overloads pass OuterXml, so the node itself, with its children, is imported
		/// into kbobject; without options, DoNotUpdateToolsImportOptions is used.
		/// </summary>
		public static void ImportInObject(XmlNode xpzXml, KBObject kbobject)
		{
			ImportInObject(xpzXml.OuterXml, kbobject);
		}
		public static void ImportInObject(string xpzXml, KBObject kbobject)
		{
			ImportInObject(xpzXml, DoNotUpdateToolsImportOptions, kbobject);
		}
		public static void ImportInObject(XmlNode xpzXml, ImportOptions importOptions, KBObject kbobject)
		{
			ImportInObject(xpzXml.OuterXml, importOptions, kbobject);
		}
		public static void ImportInObject(string xpzString, ImportOptions importOptions, KBObject kbobject)
		{
			KnowledgeManagerService.ImportInObject(XmlReader.Create(new StringReader(xpzString)), kbobject, importOptions);
		}
		/// <summary>
		/// Without options, the object XML from the reader is imported using
		/// DoNotUpdateToolsImportOptions.
		/// </summary>
		static public bool ImportObjects(KBModel model, XmlReader reader)
		{
			return ImportObjects(model, reader, DoNotUpdateToolsImportOptions);
		}
		static public bool ImportObjects(KBModel model, XmlReader reader, ImportOptions options)
		{
			return KnowledgeManagerService.ImportObjects(model, reader, options);
		}
		/// <summary>
		/// Same import as ImportXPZ with options, but it also imports the language translations
		/// found in the file.
		/// </summary>
		public static bool ImportLanguageUpdate(KBModel model, string xpz)
		{
			ImportOptions options = DoNotUpdateToolsImportOptions;
			options.AutomaticBackup = false;
			options.LanguageTranslations = ImportOptions.LanguageTranslationOptions.Import;
			return ImportXPZ(xpz, model, options);
		}
		/// <summary>
		/// Imports the control's resource file into the design model, not into model itself, as
		/// soon as one export item is missing there. The break makes this happen at most once per
		/// call; if every item already exists, nothing is imported.
		/// </summary>
		public static void ImportUserControlResources(KBModel model, string userControlName)
		{
			ControlDefinition def = GenexusBLServices.UserControlsManager.GetDefinition(model, userControlName);
			foreach (IExportItem item in def.GetExportItems(model))
			{
				KBObject obj = KBObject.Get(model.KB.DesignModel, item.Type, item.QualifiedName);
				if (obj == null)
				{
					BLServices.KnowledgeManager.ImportFile(Path.Combine(def.DefinitionDirectory, def.GxResources), model.KB.DesignModel, ImportOptions.NoBackup);
					break;
				}
			}
		}
		/// <summary>
		/// Serialized as element ExportDescription with an xpz attribute; FileName is left out of
		/// the XML.
		/// </summary>
		[XmlRoot("ExportDescription")]
		public class XpzDescription
		{
			[XmlIgnore]
			public readonly string FileName;

			[XmlAttribute("xpz")]
			public string XpzFileName;

			public XpzDescription()
			{
			}

			/// <summary>
			/// Derives the side-file path: "C:\k\pack.xpz" gives FileName "C:\k\pack_xref.xml" and
			/// XpzFileName "pack_xref.xml", which is the side file's name, not the XPZ's.
			/// </summary>
			public XpzDescription(string xpzFullPath)
			{
				FileName = Path.Combine(Path.GetDirectoryName(xpzFullPath), Path.GetFileNameWithoutExtension(xpzFullPath) + "_xref.xml");
				XpzFileName = Path.GetFileName(FileName);
			}

			/// <summary>
			/// Writes to FileName, so it needs an instance built from a path; the XML uses
			/// Settings.DotNetNamespaces as its namespaces.
			/// </summary>
			public void Save()
			{
				XmlSerializer serializer = new XmlSerializer(typeof(XpzDescription));
				TextWriter writer = new StreamWriter(FileName);
				serializer.Serialize(writer, this, Settings.DotNetNamespaces);
				writer.Close();
			}
			/// <summary>
			/// Any read or parse failure is swallowed, and the description built from the path is
			/// returned instead. A successful load returns the deserialized instance, which the
			/// parameterless constructor creates, so its FileName is null.
			/// </summary>
			public static XpzDescription Load(string xpzFullPath)
			{
				XpzDescription description = new XpzDescription(xpzFullPath);
				try
				{
					XmlSerializer serializer = new XmlSerializer(typeof(XpzDescription));
					TextReader reader = new StreamReader(description.FileName);
					description = serializer.Deserialize(reader) as XpzDescription;
					reader.Close();
				}
				catch (Exception)
				{
				}
				return description;
			}
		}

		/// <summary>
		/// Allows to analyze an XPZ file.
		/// </summary>
		public class Xpz
		{
			public readonly string FullXpzFileName;

			private string m_fullXmlFileName;
			/// <summary>
			/// Resolved from the XPZ path through ExportHelper.GetExportFile on first read, then
			/// cached. Every load, import and XML query uses this path, not the XPZ path itself.
			/// </summary>
			public string FullXmlFileName
			{
				get
				{
					if (m_fullXmlFileName == null)
					{
						m_fullXmlFileName = ExportHelper.GetExportFile(FullXpzFileName);
					}
					return m_fullXmlFileName;
				}
			}

			private IList<IExportItem> m_objectsInXpz;

			private static readonly IKnowledgeManagerService knowledgeManagerService = BLServices.KnowledgeManager;

			/// <summary>
			/// These hold the actions and identity map from the last load of this instance, and
			/// Import uses those.
			/// </summary>
			private IList<ExportAction> m_exportActions;
			private IList<IdentityMapItem> m_identityMapItems;

			private IList<KBObjectDependency> m_dependencies;

			private XpzDescription m_XpzInformation;
			private XmlDocument m_xpzDocument;

			public Xpz(string fullXpzFileName)
			{
				this.FullXpzFileName = fullXpzFileName;
			}

			/// <summary>
			/// The model matters only on the first call, which explores the file; later calls
			/// return the cache. If exploring leaves the list null, an empty list is cached and the
			/// error is reported once.
			/// </summary>
			public IEnumerable<IExportItem> ObjectsInXpz(KBModel model)
			{
				if (m_objectsInXpz == null)
				{
					LoadExportData(model);
				}

				if (m_objectsInXpz == null)
				{
					m_objectsInXpz = new List<IExportItem>();
					SELDAZOOutput.Error("Unexpected error loading export file \"" + this.FullXpzFileName + "\".");
				}

				return m_objectsInXpz;
			}

			/// <summary>
			/// Shares the single load with ObjectsInXpz. If that load left the dependencies null,
			/// null is returned, and a later call explores the file again.
			/// </summary>
			public IEnumerable<KBObjectDependency> XpzDependencies(KBModel model)
			{
				if (m_dependencies == null)
				{
					LoadExportData(model);
				}

				return m_dependencies;
			}

			/// <summary>
			/// One ExploreExport call fills all four cached fields together, so whichever accessor
			/// runs first loads the data for the others.
			/// </summary>
			private void LoadExportData(KBModel model)
			{
				KMFileInfo fileInfo;
				KMSourceInfo sourceInfo;
				knowledgeManagerService.ExploreExport(this.FullXmlFileName, model,
					ExploreExportOptions.Default,
					out m_objectsInXpz, out m_exportActions, out m_identityMapItems, out fileInfo, out sourceInfo, out m_dependencies);
			}

			public XpzDescription XpzInformation
			{
				get
				{
					if (m_XpzInformation == null)
					{
						m_XpzInformation = XpzDescription.Load(this.FullXpzFileName);
					}
					return m_XpzInformation;
				}
			}

			/// <summary>
			/// Relies on ObjectsInXpz or XpzDependencies having run first; before any load, the
			/// actions and identity map passed to the import are still null.
			/// </summary>
			public bool Import(IEnumerable<IExportItem> objectsToImport, ImportOptions importOptions)
			{
				var importFile = ImportExport.PrepareImport(this.FullXmlFileName, importOptions);
				return importFile.Import(objectsToImport, m_exportActions, m_identityMapItems);
			}

			/// <summary>
			/// Loaded once from the exported XML file and kept; XpzString and every GetObjectXml
			/// query read this cached document.
			/// </summary>
			public XmlDocument XpzDocument
			{
				get
				{
					if (m_xpzDocument == null)
					{
						m_xpzDocument = new XmlDocument();
						m_xpzDocument.Load(this.FullXmlFileName);
					}
					return m_xpzDocument;
				}
			}

			public string XpzString
			{
				get
				{
					return XpzDocument.InnerXml;
				}
			}

			/// <summary>
			/// Matches the type exactly and the qualified name case-sensitively, returning the
			/// first match or null.
			/// </summary>
			public IExportItem GetObject(Guid type, String name, KBModel model)
			{
				return ObjectsInXpz(model).Where(x => x.Type == type && x.QualifiedName.ToString() == name).FirstOrDefault();
			}

			/// <summary>
			/// Returns the first Object element anywhere in the document whose name attribute
			/// equals the text, or null.
			/// </summary>
			public XmlNode GetObjectXml(String objectName)
			{
				return XpzDocument.SelectSingleNode("//Object[@name='" + objectName + "']");
			}

			/// <summary>
			/// The Guid is formatted in its default hyphenated lowercase form, which must match the
			/// type attribute text exactly.
			/// </summary>
			public XmlNode GetObjectXml(String name, Guid type)
			{
				return XpzDocument.SelectSingleNode(String.Format("//Object[@name='{0}' and @type='{1}']", name, type));
			}

			public XmlNode GetObjectXml(QualifiedName objectName)
			{
				return XpzDocument.SelectSingleNode(String.Format("//Object[@fullyQualifiedName='{0}']", objectName));
			}

			public XmlNode GetObjectXml(QualifiedName name, Guid type)
			{
				return XpzDocument.SelectSingleNode(String.Format("//Object[@fullyQualifiedName='{0}' and @type='{1}']", name, type));
			}

			/// <summary>
			/// True when any dependency has this package and, ignoring case, this type and id;
			/// loads the export data first if it is not yet loaded.
			/// </summary>
			public bool HasReferenceTo(Guid package, string type, string id, KBModel model)
			{
				return XpzDependencies(model).Where(x => x.Package == package && String.Compare(x.Type, type, true) == 0 && String.Compare(x.Id, id, true) == 0).FirstOrDefault() != null;
			}
		}

		/// <summary>
		/// Identifies an object by type GUID and qualified name. ToString yields "&lt;guid&gt;
		/// &lt;name&gt;", which ImportAllButTheseImportType uses as a case-sensitive lookup key.
		/// </summary>
		public class ImportItem
		{
			public Guid Type;
			public String QualifiedName;
			public ImportItem(Guid type, String qualifiedName)
			{
				this.Type = type;
				this.QualifiedName = qualifiedName;
			}
			public bool Contained(IList<ImportItem> list)
			{
				return Contained(list, this.Type, this.QualifiedName);

			}
			/// <summary>
			/// Unlike that key lookup, this compares names ignoring case and compares types
			/// exactly.
			/// </summary>
			public static bool Contained(IList<ImportItem> list, Guid type, String qualifiedName)
			{
				return list.Where(x => x.Type == type && string.Compare(x.QualifiedName, qualifiedName, true) == 0).FirstOrDefault() != null;
			}
			public override string ToString()
			{
				return Type.ToString() + " " + QualifiedName;
			}
		}
		/// <summary>
		/// Keeps only qualified names, ignoring item types and case, so the same name under two
		/// types becomes one entry.
		/// </summary>
		public class DoNotOverwriteButThese : ImportType
		{
			public readonly HashSet<string> IncludeObjectNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

			public DoNotOverwriteButThese(IEnumerable<ImportItem> items)
			{
				foreach (ImportItem item in items)
				{
					if (!this.IncludeObjectNames.Contains(item.QualifiedName))
					{
						this.IncludeObjectNames.Add(item.QualifiedName);
					}

				}
			}

			/// <summary>
			/// An existing object is overwritten when its name is listed; otherwise OnlyNewObjects
			/// decides. When current is null, the name test fails and OnlyNewObjects decides as
			/// well.
			/// </summary>
			public override bool Include(IExportItem exportItem, KBObject current)
			{
				return (this.IncludeObjectNames.Contains(current?.QualifiedNameString)) ||
					ImportType.OnlyNewObjects.Include(exportItem, current);
			}
		}
		public class ImportAllButTheseImportType : ImportType
		{
			/// <summary>
			/// Extra hook evaluated before NewerObjects; the default returns false, which leaves
			/// the decision to NewerObjects.
			/// </summary>
			public Func<KBObject, bool> ImportObject { get; set; } = ImportObjectAlways;

			private static bool ImportObjectAlways(KBObject kbObject)
			{
				return false;
			}
			/// <summary>
			/// Keys of objects already warned about, so each excluded object is reported at most
			/// once per instance.
			/// </summary>
			private readonly HashSet<string> WarningShown = new HashSet<string>();

			/// <summary>
			/// Keyed by ImportItem.ToString, so a match needs the same GUID and the exact case of
			/// the qualified name.
			/// </summary>
			private readonly Dictionary<string, ImportItem> DoNotImportByName = new Dictionary<string, ImportItem>();
			private readonly HashSet<Guid> DoNotImportByType = new HashSet<Guid>();

			private readonly HashSet<Guid> ForceImportByType = new HashSet<Guid>();

			public bool WarnNotImportedObject = true;
			public ImportAllButTheseImportType()
			{
			}

			public ImportAllButTheseImportType(IEnumerable<ImportExport.ImportItem> noOverwriteObjects):this()
			{
				this.AddDoNotImportItemRange(noOverwriteObjects);
			}
			public void AddDoNotImportItemRange(IEnumerable<ImportItem> noOverwriteObjects)
			{
				foreach (var item in noOverwriteObjects)
				{
					AddDoNotImportItem(item);
				}
			}

			public void AddDoNotImportItem(ImportItem item)
			{
				string itemString = item.ToString();
				if (!DoNotImportByName.ContainsKey(itemString))
				{
					DoNotImportByName.Add(itemString, item);
				}
			}

			/// <summary>
			/// Excludes whole object types. These are checked against current.Type alongside the
			/// name key, and an exclusion here overrides ForceImportByType for the same type.
			/// </summary>
			public void AddDoNotImportItemRange(IEnumerable<Guid> noOverwriteObjects)
			{
				foreach (var item in noOverwriteObjects)
				{
					if (!DoNotImportByType.Contains(item))
					{
						DoNotImportByType.Add(item);
					}
				}
			}
			/// <summary>
			/// Forces import of existing objects of these types, older ones included, unless the
			/// object is first excluded by name or type.
			/// </summary>
			public void AddForcedImportItemRange(IEnumerable<Guid> forcedImportItems)
			{
				foreach (var item in forcedImportItems)
				{
					if (!ForceImportByType.Contains(item))
					{
						ForceImportByType.Add(item);
					}
				}
			}

			/// <summary>
			/// Checks run in a fixed order, and the first that applies wins: new or header-only
			/// objects are imported, modules are not, excluded names or types are not, and forced
			/// types are. Any other object is imported only when ImportObject approves it or it is
			/// newer. For example, an existing procedure listed in DoNotImportByName is skipped
			/// even if its type is also in ForceImportByType.
			/// </summary>
			public override bool Include(IExportItem exportItem, KBObject current)
			{
				// Si es nuevo, incluirlo
				if (current == null)
				{
					return true;
				}
				if (KBObjectHelper.IsHeaderOnly(current))
				{
					return true;
				}
				// Si es un folder no incluirlo
				if (current is Module)
				{
					return false;
				}

				// Builds the same "<guid> <name>" key format that AddDoNotImportItem stores.
				string objName = new ImportItem(current.TypeDescriptor.Id, current.QualifiedName.ToString()).ToString();

				// Si está en la lista de objetos que no se actualizan, omitir la actualización
				if (DoNotImportByName.ContainsKey(objName) ||
					DoNotImportByType.Contains(current.Type))
				{
					if (this.WarnNotImportedObject && !WarningShown.Contains(objName))
					{
						WarningShown.Add(objName);
						// When the object has parts, the warning carries the position of its first
						// part, so the user can navigate to it.
						if (current.Parts.Count > 0)
						{
							SELDAZOOutput.Warning($"{current.TypeDescriptor.Name} {current.QualifiedName} not imported to preserve possible customization.", new KBObjectPosition(current.Parts.ToArray()[0]));
						}
						else
						{
							SELDAZOOutput.Warning($"{current.TypeDescriptor.Name} {current.QualifiedName} not imported to preserve possible customization.");	
						}

					}
					return false;
				}

				if (ForceImportByType.Contains(current.Type))
				{
					return true;
				}

				return ImportObject(current) || ImportType.NewerObjects.Include(exportItem, current);
			}
		}
	}
}
