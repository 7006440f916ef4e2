/*
 * Wraps one knowledge base through its design model and answers lookups against that model's
 * target environment: directories, target paths, generators, data stores and versions. Whatever
 * model the constructor gets, it keeps the KB's design model and listens for its ReadOnly property
 * turning true, which asks Context to refresh the current model. Static helpers run the same
 * lookups for any model or knowledge base, and the nested DataStore resolves stores by name
 * against Context.Model. The version helpers rebuild a frozen version and branch, or make a
 * version active and update Context to match.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.ModelParts;

namespace LanviRa.Utils
{
	public class KnowledgeBase
	{
		public readonly KBModel Model;
		private Artech.Architecture.Common.Objects.KnowledgeBase KB
		{
			get
			{
				return Model.KB;
			}
		}

		public KnowledgeBase(KBModel model)
		{
			Model = model.KB.DesignModel;
			Model.PropertyValueChanged += Model_PropertyValueChanged;
		}

		public KnowledgeBase(Artech.Architecture.Common.Objects.KnowledgeBase knowledgebase) : this(knowledgebase.DesignModel)
		{
		}

		/// <summary>
		/// Reacts only to a change to true. ChangeCurrentModel then switches only if the KB is
		/// closed or this design model is no longer Context's current one.
		/// </summary>
		private void Model_PropertyValueChanged(object sender, Artech.Common.Properties.PropertyValueChangedArgs e)
		{
			if (e.Name == "ReadOnly" && e.Value is bool isReadOnly && isReadOnly)
			{
				Context.ChangeCurrentModel(Model.KB.DesignModel);
			}
		}

		public string Directory
		{
			get { return GetDirectory(KB); }
		}
		public string OpenUri
		{
			get { return GetOpenUri(KB); }
		}
		public static string GetDirectory(Artech.Architecture.Common.Objects.KnowledgeBase knowledgebase)
		{
			return knowledgebase.Location;
		}
		public static string GetOutputLogsDirectory(Artech.Architecture.Common.Objects.KnowledgeBase knowledgebase)
		{
			return Path.Combine(GetDirectory(knowledgebase), "OutputLogs");
		}
		/// <summary>
		/// The first .gxw file found in the KB directory, or null if there is none.
		/// </summary>
		public static string GetOpenUri(Artech.Architecture.Common.Objects.KnowledgeBase knowledgebase)
		{
			return System.IO.Directory.GetFiles(GetDirectory(knowledgebase), "*.gxw").FirstOrDefault();
		}

		public string TargetPath
		{
			get { return Model?.Environment.TargetModel.TargetPath; }
		}

		public string WebTargetPath
		{
			get { return Model?.Environment.TargetModel.GetAs<GxModel>()?.WebTargetFullPath; }
		}
		
		public static string GetWebTargetPath(KBModel model)
		{
			return model?.Environment.TargetModel.GetAs<GxModel>()?.WebTargetFullPath;
		}


		public Artech.Architecture.Common.Objects.KnowledgeBase ActiveKnowledgeBase
		{
			get { return GetKnowledgeBase(Model); }
		}
		public static Artech.Architecture.Common.Objects.KnowledgeBase GetKnowledgeBase(KBModel model)
		{
			return model?.KB;
		}

		public GeneratorsPart EnvironmentsPart
		{
			get
			{
				return Model?.Environment?.TargetModel?.Parts?.Get<GeneratorsPart>();
			}
		}

		public DataStoresPart DataStoresPart
		{
			get
			{
				return Model?.Environment?.TargetModel?.Parts?.Get<DataStoresPart>();
			}
		}

		public static DataStoresPart GetDataStores(KBModel model)
		{
			return model?.Environment?.TargetModel?.Parts?.Get<DataStoresPart>();
		}
		/// <summary>
		/// Uses First, so an existing but empty data store list throws InvalidOperationException;
		/// GetDefaultDatastore below uses FirstOrDefault instead.
		/// </summary>
		public static GxDataStore GetDefaultDataStore(KBModel model)
		{
			return GetDataStores(model)?.DataStores?.First();
		}
		public static GxDataStore GetDataStore(KBModel model, string name)
		{
			return GetDataStores(model)?.GetDataStore(name);
		}
		/// <summary>
		/// Iterator: the generators are read when enumerated, not when the property is read.
		/// </summary>
		public IEnumerable<GxGenerator> Environments
		{
			get
			{
				foreach (GxGenerator itemEnv in this.EnvironmentsPart?.Generators)
				{
					yield return itemEnv;
				}
			}
		}

		public GxDataStore DefaultDataStore
		{
			get
			{
				// Throws InvalidOperationException when there are no data stores.
				return DataStores.First();
			}
		}

		public IEnumerable<GxDataStore> DataStores
		{
			get
			{
				foreach (GxDataStore itemds in this.DataStoresPart?.DataStores)
				{
					yield return itemds;
				}
			}
		}

		public KBModel ActiveVersion
		{
			get
			{
				// Gives the design model of Model's KB, which is Model itself, since the
				// constructor already stored the design model.
				return Version(Model);
			}
		}

		public KBVersion ActiveKbVersion
		{
			get
			{
				return GetActiveVersion(GetKnowledgeBase(Model));
			}
		}

		public GxGenerator ActiveEnvironment
		{
			get
			{
				return EnvironmentsPart?.Generators?.FirstOrDefault();
			}
		}
		public static KBModel Version(KBModel model)
		{
			return GetKnowledgeBase(model)?.DesignModel;
		}

		public static KBVersion GetActiveVersion(Artech.Architecture.Common.Objects.KnowledgeBase knowledgebase)
		{
			return KBVersion.GetActive(knowledgebase);
		}

		public static KBEnvironment GetActiveEnvironment(Artech.Architecture.Common.Objects.KnowledgeBase knowledgebase)
		{
			return GetActiveVersion(knowledgebase)?.Environment;
		}

		public static GxDataStore GetDefaultDatastore(Artech.Architecture.Common.Objects.KnowledgeBase knowledgebase)
		{
			return GetActiveEnvironment(knowledgebase)?.TargetModel?.Parts?.Get<DataStoresPart>()?.DataStores?.FirstOrDefault();
		}

		/// <summary>
		/// Looks up a store by name against Context.Model on first use of GxDataStore. A null
		/// result is not cached, so the next access looks again.
		/// </summary>
		public class DataStore
		{
			private readonly string datastoreName;

			public DataStore(string datastoreName, Context environment)
			{
				this.datastoreName = datastoreName;
			}

			private GxDataStore m_GxDataStore;
			public GxDataStore GxDataStore
			{
				get
				{
					if (m_GxDataStore == null)
					{
						m_GxDataStore = Get(datastoreName);
					}
					return m_GxDataStore;
				}
			}

			public T GetPropertyValue<T>(Property<T> property)
			{
				return property.GetValue(GxDataStore.Properties);
			}

			public static T GetPropertyValue<T>(string datastoreName,Property<T> property)
			{
				return property.GetValue(Get(datastoreName).Properties);
			}

			public static GxDataStore Default
			{
				get
				{
					return GetDefaultDataStore(Context.Model);
				}
			}

			public static GxDataStore Get(string name)
			{
				return GetDataStore(Context.Model, name);
			}

			
		}
		/// <summary>
		/// Removes any existing branch and its frozen base, then freezes the active version and
		/// branches from it. If branchName exists, its parent's name is reused: an existing Release
		/// branch with parent Freeze_Old deletes Release, then Freeze_Old, and recreates Freeze_Old
		/// and Release. Otherwise the frozen name is Freeze_ plus branchName, and a version with
		/// that name in Context's active KB is deleted first. The freeze always comes from
		/// Context.ActiveKbVersion, not from model.
		/// </summary>
		public static KBVersion CreateOrReplaceBranch(KBModel model, string branchName)
		{
			KBVersion branchedVersion = null;
			string branchedFrozenVersionName = "Freeze_" + branchName;
			KBVersion branchVersion = KBVersion.Get(model.KB, branchName);
			if (branchVersion != null)
			{
				branchedVersion = branchVersion.Parent;
				branchedFrozenVersionName = branchedVersion.Name;
				SELDAZOOutput.Message("Removing branch \"" + branchName + "\".");
				// The branch is deleted before its parent frozen version.
				branchVersion.Delete();
			}

			if (branchedVersion == null)
			{
				branchedVersion = KBVersion.Get(Context.ActiveKnowledgBase, branchedFrozenVersionName);
			}
			if (branchedVersion != null)
			{
				SELDAZOOutput.Message("Removing frozen version \"" + branchedFrozenVersionName + "\".");
				branchedVersion.Delete();
			}
			SELDAZOOutput.Message("Creating frozen version \"" + branchedFrozenVersionName + "\".");
			branchedVersion = Artech.Architecture.Common.Helpers.KBVersionHelper.FreezeModel(branchedFrozenVersionName, "Freeze automatico", Context.ActiveKbVersion);
			SELDAZOOutput.Message("Creating branch \"" + branchName + "\".");
			branchVersion = Artech.Architecture.Common.Helpers.KBVersionHelper.BranchModel(branchName, "Branch automatico", branchedVersion, true);
			return branchVersion;
		}

		public static KBModel SetVersionCurrent(KBModel model, string branchName)
		{
			// Logs an error and returns null when no version has that name.
			KBVersion branchVersion = KBVersion.Get(model.KB, branchName);
			if (branchVersion == null)
			{
				SELDAZOOutput.Error("Version \"" + branchName + "\" does not exist.");
				return null;
			}
			return SetVersionCurrent(branchVersion);
		}

		public static KBModel SetVersionCurrent(KBVersion branchVersion)
		{
			// Marks the version active, then points Context at its design model and returns
			// Context.Model.
			KBVersionHelper.SetAsActive(branchVersion);
			Context.ChangeCurrentModel(branchVersion.Environment.DesignModel);
			return Context.Model;

		}

	}
}
