/*
 * Gives IDE helpers for reopening an edited object and for driving the export tool window.
 * OpenUnsavedObject closes and reopens the object's document, then marks it dirty.
 * ExportToolWindow reaches the export window through reflection: one static
 * ExportToolWindowReference, created when the class is first used, loads the UI and knowledge
 * manager package assemblies and caches the non-public methods and types it needs. The public
 * members then call through these cached handles, which stay null when a lookup fails.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using System.Reflection;
using System.IO;
using Artech.Common.Helpers.IO;

namespace LanviRa.Utils.UI
{
	
	public class Helpers
	{
		public static void OpenUnsavedObject(KBObject obj)
		{
			Artech.Architecture.UI.Framework.Objects.IGxDocument doc;
			// Closing first means the following open builds a new document from the given object
			// rather than finding an existing one.
			UIServices.DocumentManager.CloseDocument(obj);
			UIServices.DocumentManager.OpenDocument(obj, new OpenDocumentOptions() { UseModelVersion = false });
			// The document is marked dirty only when the open succeeded and the manager reports it
			// as open.
			if (UIServices.DocumentManager.IsOpenDocument(obj, out doc))
			{
				doc.Dirty = true;
			}
		}

		public class ExportToolWindow
		{
			private static Artech.Packages.Genexus.UI.Dialogs.ExportToolWindow ToolWindow
			{
				get
				{
					var getToolWindowMethod = ToolWindowReference.GetExportToolWindowMethod;
					// GetExportToolWindow is static, so the target passed to Invoke is not used;
					// with no method found this yields null.
					var toolWindow = getToolWindowMethod == null ? null : getToolWindowMethod.Invoke(ToolWindowReference.CommandManagerClass, new object[0]);
					return toolWindow as Artech.Packages.Genexus.UI.Dialogs.ExportToolWindow;
				}
			}

			public static bool IsAvailable
			{
				get { return ToolWindowReference.IsExportToolWindowAvailable; }
			}

			public static void SetExportFileName(string fileName)
			{
				var fileNameUpdateMethod = ToolWindowReference.UpdateFileNameMethod;
				// When UpdateFilename was not found, setting the name quietly does nothing.
				if (fileNameUpdateMethod == null)
					return;

				fileNameUpdateMethod.Invoke(ToolWindow, new object[] { fileName });
			}

			/// <summary>
			/// Fill, its overload and Reset dereference ToolWindow directly, so callers should
			/// check IsAvailable first.
			/// </summary>
			public static void Fill(IEnumerable<EntityKey> objects)
			{
				ToolWindow.LoadEntities(objects);
			}

			public static void Fill(IEnumerable<EntityKey> objects, bool loadFolderChild)
			{
				ToolWindow.LoadEntities(objects, loadFolderChild);
			}

			public static void Reset()
			{
				ToolWindow.Reset();
			}

			/// <summary>
			/// These three types are null when the knowledge manager assembly lacks them or loading
			/// failed.
			/// </summary>
			public static Type KBPropertiesItemType
			{
				get { return ToolWindowReference.KbPropertiesItemType; }
			}

			public static Type VersionPropertiesItemType
			{
				get { return ToolWindowReference.VersionPropertiesItemType; }
			}

			public static Type EnvironmentPropertiesItemType
			{
				get { return ToolWindowReference.EnvironmentPropertiesItemType; }
			}

			private static Helpers.ExportToolWindow.ExportToolWindowReference ToolWindowReference = new Helpers.ExportToolWindow.ExportToolWindowReference();

			private class ExportToolWindowReference
			{
				private readonly Type _commandManagerClass;
				private readonly MethodInfo _getExportToolWindowMethod;
				private readonly Type _exportToolWindowClass;
				private readonly MethodInfo _updateFileNameMethod;

				private readonly bool _isExportToolWindowAvailable;

				private readonly Type _kbPropertiesItemType;
				private readonly Type _versionPropertiesItemType;
				private readonly Type _environmentPropertiesItemType;

				public ExportToolWindowReference()
				{
					// Assigned before the try block, so this type is set even when an assembly
					// load throws.
					_exportToolWindowClass = typeof(Artech.Packages.Genexus.UI.Dialogs.ExportToolWindow);
					// On an exception, fields assigned before the failing step keep their values
					// and later ones stay null; the error is reported and not rethrown.
					try
					{
						var geneXusUiAssembly = Assembly.LoadFrom(Path.Combine(PathHelper.PackagesPath, "Artech.Packages.GeneXusUI.dll"));

						_commandManagerClass = (geneXusUiAssembly != null ? geneXusUiAssembly.GetType("Artech.Packages.Genexus.UI.Managers.CommandManager") : null);
						_getExportToolWindowMethod = _commandManagerClass ?.GetMethod("GetExportToolWindow", BindingFlags.NonPublic | BindingFlags.Static);
						// The lookup asks for a non-public instance method taking exactly one
						// string parameter.
						_updateFileNameMethod = _exportToolWindowClass ?.GetMethod("UpdateFilename", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null);

						// Availability depends only on finding GetExportToolWindow, not on
						// UpdateFilename or the property item types.
						_isExportToolWindowAvailable = _getExportToolWindowMethod != null;

						var knowledgeManagerAssembly = Assembly.LoadFrom(Path.Combine(PathHelper.PackagesPath, "Artech.Packages.KnowledgeManager.dll"));

						_kbPropertiesItemType = (knowledgeManagerAssembly != null ? knowledgeManagerAssembly.GetType("Artech.Packages.KnowledgeManager.Services.ExportItems.KBPropertiesItem") : null);
						_versionPropertiesItemType = (knowledgeManagerAssembly != null ? knowledgeManagerAssembly.GetType("Artech.Packages.KnowledgeManager.Services.ExportItems.VersionItem") : null);
						_environmentPropertiesItemType = (knowledgeManagerAssembly != null ? knowledgeManagerAssembly.GetType("Artech.Packages.KnowledgeManager.Services.ExportItems.EnvironmentItem") : null);
					} catch (Exception ex)
					{
						SELDAZOOutput.InternalError("Error loading Export Tool Window Reference.", ex, "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 15.0.2 - Nightbuild\\LanviRa.Utils.UI\\Helpers.cs", 56);
					}
				}

				public Type CommandManagerClass
				{
					get { return _commandManagerClass; }
				}

				public MethodInfo GetExportToolWindowMethod
				{
					get { return _getExportToolWindowMethod; }
				}

				public Type ExportToolWindowClass
				{
					get { return _exportToolWindowClass; }
				}

				public MethodInfo UpdateFileNameMethod
				{
					get { return _updateFileNameMethod; }
				}

				public bool IsExportToolWindowAvailable
				{
					get { return _isExportToolWindowAvailable; }
				}

				public Type KbPropertiesItemType
				{
					get { return _kbPropertiesItemType; }
				}

				public Type VersionPropertiesItemType
				{
					get { return _versionPropertiesItemType; }
				}

				public Type EnvironmentPropertiesItemType
				{
					get { return _environmentPropertiesItemType; }
				}
			}
		}

		public Helpers()
		{
		}
    }
}
