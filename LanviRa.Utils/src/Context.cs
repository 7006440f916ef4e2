/*
 * Keeps the process's current GeneXus model in a static KnowledgeBase wrapper and exposes views of
 * it: open and read-only state, target paths, data stores, generators and versions. A model change
 * goes through ChangeCurrentModel or ForceChangeCurrentModel. These use reflection, set up once in
 * the static constructor, to call the private CurrentModelChanged in the LanviRa.Utils assembly
 * and, when the audit package is present, in LanviRa.Utils.Audit. That method raises Closed for
 * the old model, swaps the wrapper and raises Opened. Many properties read the shared wrapper
 * directly, so a model must have been set before they are used.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.ModelParts;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Commands;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers;
using LanviRa.Resources;

namespace LanviRa.Utils
{
	public class Context
	{
		#region Fields

		/// <summary>
		/// Shared wrapper for the current design model. It is set by CurrentModelChanged, cleared
		/// by KBClosed, and is the source for Model and many other members.
		/// </summary>
		private static KnowledgeBase knowledgebase;
		/// <summary>
		/// Per-model cache entry holding the key of the object being built. Create returns null, so
		/// a model with no stored key reads as none, and the value is kept across model reloads.
		/// </summary>
		protected class BuildingObjectKey : CacheInModelProperty<EntityKey>
		{
			public override string CacheKey
			{
				get { return "LanviRaBuildingObjectKey"; }
			}

			public override bool RestoreAfterReloadModels
			{
				get { return true; }
			}

			public override EntityKey Create(KBModel model)
			{
				return null;
			}

			public static readonly BuildingObjectKey Instance = new BuildingObjectKey();
		}
		#endregion

		#region Quality Providers
		public static bool IsOpen
		{
			get { return Model != null && Model.KB.IsOpen; }
		}

		public static bool IsReadOnly
		{
			// True when no model is current, so nothing open reads as read-only.
			get { return Model == null || Model.IsReadOnly || !Model.KB.IsOpen; }
		}
		#endregion

		#region Properties

		public static KBModel Model
		{
			get { return knowledgebase?.Model; }
		}

		public static bool GetIsServerKnowledgeBase(KBModel model)
		{
			return KBPropertiesHelper.IsHostedKB(model.KB);
		}
		public static bool IsLinkedKnowledgeBase
		{
			// Reads the wrapper directly, so a current model must have been set first.
			get { return KBPropertiesHelper.IsLinkedKB(knowledgebase.ActiveKnowledgeBase); }
		}

		private static bool? m_isRunningInGeneXus;

		public static bool IsRunningGeneXusServer
		{
			get
			{
				return Artech.Core.Connector.EnvironmentType == Artech.Core.EnvironmentType.MSBuild;
			}
		}

		public static bool IsRunningWithUI
		{
			get { return IsRunningInGeneXus; }
		}
		public static bool IsRunningInGeneXus
		{
			get
			{
				// Worked out once and cached: true only when the AppDomain's friendly name equals
				// genexus.exe, ignoring case.
				if (!m_isRunningInGeneXus.HasValue)
				{
					m_isRunningInGeneXus = Helpers.Strings.EqualsIgnoreCase("genexus.exe", System.AppDomain.CurrentDomain.FriendlyName);
				}

				return m_isRunningInGeneXus.Value;
			}
		}

		public delegate void EnvironmentChangedEvent(KBModel Model);
		public static event EnvironmentChangedEvent Opened;
		public static event EnvironmentChangedEvent Closed;
		/// <summary>
		/// Records objectKey in the model cache, then builds that one object. When the IDE build is
		/// available, this call blocks until the build finishes, clears the key and returns true.
		/// Otherwise it builds with a command over the target model's development working set and
		/// returns that command's Do result, leaving the key set.
		/// </summary>
		public static bool BuildAndRun(KBModel model, EntityKey objectKey)
		{
			BuildingObjectKey.Instance.SetValue(model, objectKey);
			if (Services.CommonServices.IDEUIService.IsBuildAvailable)
			{
				Services.CommonServices.IDEUIService.RunBuild(objectKey);
				// Blocks the calling thread; with a one-second poll the return can lag the end of
				// the build by up to a second.
				while (Services.CommonServices.IDEUIService.IsGXBuilding)
				{
					Thread.Sleep(1000);
				}
				BuildingObjectKey.Instance.Reset(model);
				return true;
			}
			DevelopmentWorkingSet devWorkingSet = new DevelopmentWorkingSet(model.Environment.TargetModel);
			BuildOptions buildOptions = BuildOptions.Build | BuildOptions.BuildFramework | BuildOptions.GenerateInline | BuildOptions.JeniffOnPrincipalObjectFile;
			BuildArgs buildArgs = new BuildArgs(devWorkingSet, buildOptions, Enumerable.Repeat(objectKey, 1));
			BuildingObjectKey.Instance.SetValue(model, objectKey);
			return BuildCommandFactory.Factory.Create(buildArgs).Do();
		}

		public static string TargetPath
		{
			get { return knowledgebase.TargetPath; }
		}

		public static string WebTargetPath
		{
			get { return GetWebTargetPath(Context.Model); }
		}

		public static string GetWebTargetPath(KBModel model)
		{
			return model?.Environment.TargetModel.GetAs<GxModel>()?.WebTargetFullPath;
		}

		public class SELDAZOPackage
		{
			private Guid PackageId;

			public SELDAZOPackage(Guid packageid)
			{
				this.PackageId = packageid;
			}

			private IGxPackage m_GxPackage;
			private bool m_GxPackageLoaded;
			private IGxPackage GxPackage
			{
				get
				{
					// The flag, not the field, guards the lookup, so a package that is not
					// installed (null) is looked up only once.
					if (!m_GxPackageLoaded)
					{
						m_GxPackageLoaded = true;
						m_GxPackage = GeneralPackageManager.Manager.GetPackage(PackageId);
					}
					return m_GxPackage;
				}
			}

			public bool IsInstalled
			{
				get { return GxPackage != null; }
			}

			/// <summary>
			/// Only valid when IsInstalled is true; with no package, GxPackage is null and GetType
			/// throws.
			/// </summary>
			public System.Reflection.Assembly Assembly
			{
				get { return this.GxPackage.GetType().Assembly; }
			}

			private string m_Version;

			public string Version
			{
				get
				{
					// Computed once. It stays empty when the package is missing or its assembly
					// has no file version attribute.
					if (m_Version == null)
					{
						m_Version = string.Empty;
						if (GxPackage != null)
						{
							AssemblyFileVersionAttribute fileVersionAttribute = TypeInformation.GetAttribute<AssemblyFileVersionAttribute>(Assembly);
							if (fileVersionAttribute != null)
								m_Version = fileVersionAttribute.Version;
						}
					}
					return m_Version;
				}
			}

			public Version VersionNo
			{
				get
				{
					if (System.Version.TryParse(this.Version, out Version version))
					{
						return version;
					}
					else
					{
						return EmptyVersion;
					}
				}
			}

			private static readonly Version EmptyVersion = new Version();
		}

		public static readonly string InstallDirectory = PathHelper.StartupPath;

		private static readonly Type m_ToolsCommonClass;
		private static readonly MethodInfo m_ToolsCurrentModelChanged;

		private static readonly Type m_AuditClass;
		private static readonly MethodInfo m_AuditCurrentModelChanged;
		public static readonly IGxPackage AuditGxPackage = PackageManager.Manager.GetPackage(Constants.AuditPackageGUID);
		/// <summary>
		/// Static field initializers, including AuditGxPackage, have already run before this body.
		/// It searches the loaded assemblies for LanviRa.Utils and the private static
		/// CurrentModelChanged(KBModel) on LanviRa.Utils.Context. Any failure is swallowed and
		/// leaves the MethodInfo null, so later model changes skip that target.
		/// </summary>
		static Context()
		{
			string classOfInterest = "LanviRa.Utils.Context";
			string dllName = "LanviRa.Utils";
			try
			{
				var toolsCommonAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == dllName);

				if (toolsCommonAssembly != null)
				{
					m_ToolsCommonClass = toolsCommonAssembly.GetType(classOfInterest);
					m_ToolsCurrentModelChanged = m_ToolsCommonClass?.GetMethod("CurrentModelChanged", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(KBModel) }, null);
				}
			}
			catch (Exception)
			{
			}

			if (AuditGxPackage == null)
				return;

			// Same class and method name, looked up in the audit assembly so that its own copy of
			// Context is notified too.
			dllName = "LanviRa.Utils.Audit";
			try
			{
				var auditAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == dllName);
				if (auditAssembly != null)
				{
					m_AuditClass = auditAssembly.GetType(classOfInterest);
					m_AuditCurrentModelChanged = m_AuditClass?.GetMethod("CurrentModelChanged", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(KBModel) }, null);
				}
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Switches only when nothing is open, the current KB is closed, or the given model's
		/// design model differs from Model. For example, passing the open KB's own design model
		/// does nothing. A null model also counts as different while a model is current.
		/// </summary>
		public static void ChangeCurrentModel(KBModel model)
		{
			if ((Model?.KB == null || !Model.KB.IsOpen || model?.KB.DesignModel != Model))
			{
				ForceChangeCurrentModel(model);
			}
		}

		/// <summary>
		/// Notifies the tools copy first, then the audit copy; each call is skipped if its method
		/// was not found.
		/// </summary>
		public static void ForceChangeCurrentModel(KBModel model)
		{
			ChangeToolsCurrentModel(model);
			ChangeAuditCurrentModel(model);
		}

		private static void ChangeToolsCurrentModel(KBModel model)
		{
			m_ToolsCurrentModelChanged?.Invoke(m_ToolsCommonClass, new object[] { model });
		}

		private static void ChangeAuditCurrentModel(KBModel model)
		{
			m_AuditCurrentModelChanged?.Invoke(m_AuditClass, new object[] { model });
		}

		/// <summary>
		/// Reached only through reflection. Closed fires with the old model before the wrapper is
		/// replaced, and Opened fires with the new one afterwards. A null model fires Closed but
		/// leaves the old wrapper in place.
		/// </summary>
		private static void CurrentModelChanged(KBModel model)
		{
			if (Model != null)
			{
				Closed?.Invoke(Model);
			}
			if (model != null)
			{
				knowledgebase = new KnowledgeBase(model);
				Opened?.Invoke(Model);
			}
		}

		public static Artech.Architecture.Common.Objects.KnowledgeBase ActiveKnowledgBase
		{
			get { return knowledgebase.ActiveKnowledgeBase; }
		}

		public static KBModel ActiveVersion
		{
			get { return knowledgebase.ActiveVersion; }
		}

		public static KBVersion ActiveKbVersion
		{
			get { return knowledgebase.ActiveKbVersion; }
		}

		/// <summary>
		/// Closed receives Model before the wrapper is cleared, so handlers still see the closing
		/// model; the argument is null if none was open.
		/// </summary>
		public static void KBClosed()
		{
			Closed?.Invoke(Model);
			knowledgebase = null;
		}

		public delegate void KBObjectEvent(KBObjectEventArgs args);
		public static event KBObjectEvent OnAfterSaveKBObject;

		public static void TriggerKBObjectSaved(KBObjectEventArgs args)
		{
			OnAfterSaveKBObject?.Invoke(args);
		}

		public static readonly Context.SELDAZOPackage ObjectDesignerPackage = new SELDAZOPackage(Constants.ObjectDesignerPackageGuid);
		public static readonly SELDAZOPackage AuditPackage = new SELDAZOPackage(Constants.AuditPackageGUID);

		private static readonly string[] ValidUserInteractionMethods = new string[2] { "IsUsingAriesInteraction", "IsUsingOrionInteraction" };
		/// <summary>
		/// Loads LanviRa.KBUtilities.dll from the packages folder and calls, in order, the static
		/// UXHelper methods named in ValidUserInteractionMethods. It returns true as soon as one of
		/// them returns true. Any failure to load, find or call is logged to the event viewer and
		/// gives false.
		/// </summary>
		public static bool IsUsingOrionInteraction(KBModel model)
		{
			var path = Path.Combine(PathHelper.PackagesPath, "LanviRa.KBUtilities.dll");
			try
			{
				var packageAssembly = Assembly.LoadFrom(path);
				if (packageAssembly != null)
				{
					Type t = packageAssembly.GetType("LanviRa.KBUtilities.UXHelper");
					if (t != null)
					{
						foreach (string method in ValidUserInteractionMethods)
						{
							if ((bool)t.GetMethod(method).Invoke(null, new object[] { model }))
							{
								return true;
							}
						}

						return false;
					}
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorToEventViewer(e, model);
			}
			return false;

		}


		public static GxDataStore DefaultDataStore
		{
			// The first data store, or null when the part or its list is null or empty.
			get { return DataStoresPart?.DataStores?.FirstOrDefault(); }
		}

		public static IEnumerable<GxDataStore> DataStores
		{
			get { return knowledgebase.DataStores; }
		}

		public static DataStoresPart DataStoresPart
		{
			get
			{
				return knowledgebase.DataStoresPart;
			}
		}

		public static GxGenerator ActiveEnvironment
		{
			get
			{
				return knowledgebase.ActiveEnvironment;
			}
		}

		public static IEnumerable<GxGenerator> Environments
		{
			get
			{
				return knowledgebase.Environments;
			}
		}
		#endregion


		/// <summary>
		/// Deferred: nothing runs until the result is enumerated. Yields the strings from the audit
		/// package's static ExternalHelpers.SELDAZOAuditEntityTabExports, and yields nothing if the
		/// package, type or method is missing.
		/// </summary>
		public static IEnumerable<string> SELDAZOAuditEntityTabExports()
		{
			if (AuditPackage.IsInstalled)
			{
				var t = AuditPackage.Assembly.GetType("Artech.SELDAZO.Packages.Audit.ExternalHelpers");

				if (t != null)
				{
					var helpMethod = t.GetMethod("SELDAZOAuditEntityTabExports");
					if (helpMethod != null)
					{
						var tabExports = (IEnumerable<string>)helpMethod.Invoke(null, new object[0]);

						foreach (var str in tabExports)
						{
							yield return str;
						}
					}
				}
			}
		}
	}
}
