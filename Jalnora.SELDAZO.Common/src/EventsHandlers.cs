/*
 * Handles build, model and knowledge base events through URI-based subscriptions to keep shared
 * state in step with the IDE. That state includes the current model in Context, theme, module and
 * layout caches, Entity Services metadata, and the CSS cache, which is touched only when the
 * LanviRa installation status is Active. Before a save, layout web panels and layout procedures
 * are validated, and failures throw ValidationException. A pattern instance's parent key is kept
 * in a static field from before-save until after-save. After save or delete, metadata and caches
 * are updated for the object's type. Before an import, the xpz file is checked for references that
 * need resources or global events updated.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using static LanviRa.Utils.ImportExport;
using Microsoft.Practices.CompositeUI.EventBroker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Context = LanviRa.Utils.Context;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.Common
{
	public class EventsHandlers
	{
		/// <summary>
		/// The object name that InvokesStackProcedure_impl looks for among referenced objects.
		/// </summary>
		const string STACK_PROCEDURE_NAME = "SELDAZOStackManagement";

		public EventsHandlers()
		{
		}

		[EventSubscription("event://Genexus/AfterBuild")]
		public void AfterBuild(object sender, BuildResultEventArgs args)
		{
			LanviRa.Utils.Threading.CheckQueue();
		}

		[EventSubscription("event://Genexus/BeforeSpecify")]
		public void BeforeSpecify(object sender, Artech.Architecture.Common.Events.KBModelCancelEventArgs args)
		{
			SetCurrentModel(args.KBModel);
		}

		[EventSubscription("event://KnowledgeBase/AfterCopyModel")]
		void OnAfterCopyModel(object sender, Artech.Architecture.Common.Events.CopyModelEventArgs args)
		{
			// Only a copy into an extension model changes the current model. The CSS cache is
			// updated for any copy target whose installation is Active.
			if (args.ToModel.Type == ModelType.ExtensionModel)
			{
				SetCurrentModel(args.ToModel);
			}

			if (PropertyDefinitions.LanviRaInstallationStatusProperty.Instance.GetValue(args.ToModel) == PropertyDefinitions.LanviRaStatus.Active)
			{
				StyleObject.CssCache.Update(args.ToModel);
			}
		}

		[EventSubscription("event://KnowledgeBase/AfterSetActiveVersion")]
		void OnAfterSetActiveVersion(object sender, Artech.Architecture.Common.Events.KBVersionEventArgs args)
		{
			SetCurrentModel(args.Model);
			// Called only for its side effect on the new version's model. The returned metadata
			// instance is discarded.
			Jalnora.SELDAZO.Common.Metadata.MetadataManager.GetConsistentMetadataInstance(args.Model); //Init EntityServices
			if (PropertyDefinitions.LanviRaInstallationStatusProperty.Instance.GetValue(args.Model) == PropertyDefinitions.LanviRaStatus.Active)
			{
				StyleObject.CssCache.Update(args.Model);
			}
		}

		public static void CheckCurrentModel(KBModel model)
		{
			// Leaves an existing current model untouched, so the cache resets in SetCurrentModel
			// run only on the first call.
			if (Context.Model == null)
			{
				SetCurrentModel(model);
			}
		}

		public static void SetCurrentModel(KBModel model)
		{
			// The model is switched first; after that, the theme, module, layout and Entity
			// Services caches are reset or rebuilt for it.
			Context.ChangeCurrentModel(model);
			ThemesManagment.ThemeImportHelper.ResetCacheUpdateThemes();
			ModulesManager.ResetMandatoryOrAutomaticUpdatesCache();
			LayoutObjectCache.InvalidateCache(model);
			Jalnora.SELDAZO.Common.Metadata.K2BESMetadataCache.RebuildInstanceCache(model);
		}

		[EventSubscription("event://KnowledgeBase/BeforeSaveKBObject")]
		void OnBeforeSaveKBObject(object sender, Artech.Architecture.Common.Events.KBObjectEventArgs args)
		{
			if (args.KBObject is WebPanel && args.KBObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator.BaseLayoutValidator webValidator = Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator.WebValidationFactoryHelper.CreateValidator(args.KBObject as WebPanel);

				if (webValidator != null)
				{
					Artech.Common.Diagnostics.OutputMessages outputMessages = new Artech.Common.Diagnostics.OutputMessages();
					// A false result throws with all collected messages. A true result that still
					// collected messages only writes them to the output as warnings.
					if (!webValidator.Validate(args.KBObject as WebPanel, outputMessages))
					{
						throw new Artech.Common.Diagnostics.ValidationException(string.Format(Messages.BasicLayoutValidationError, args.KBObject.Name), outputMessages);
					}
					else if (outputMessages.Count > 0)
					{ //If there is any warning
						Artech.Architecture.Common.Services.CommonServices.Output.AddAll(outputMessages, false);
					}
				}
			}
			else if (args.KBObject is Artech.Genexus.Common.Objects.Procedure && LanviRa.Utils.PropertiesDefinition.IsLayoutProcedureProperty.Instance.GetValue((Procedure)args.KBObject))
			{
				// Procedures flagged as layout are validated the same way. If valid,
				// GenerateObject is set to false and the layout rule cache is reset, in that
				// order, before the save continues.
				var outputMessages = new Artech.Common.Diagnostics.OutputMessages();

				if (!Report.ReportLayoutValidator.Validate((Procedure)args.KBObject, outputMessages))
				{
					throw new Artech.Common.Diagnostics.ValidationException(string.Format(Messages.BasicLayoutValidationError, ((Procedure)args.KBObject).QualifiedNameString), outputMessages);
				}
				// No object must be generated for a pdf Procedure
				((Procedure)args.KBObject).SetPropertyValue("GenerateObject", false);
				// clears the cahced values of the layout rules.
				Report.ReportLayoutDefinition.CachReset((Procedure)args.KBObject);
			}
			else if (args.KBObject is PatternInstance)
			{
				// Stored in a single static field that stays set until the after-save handler
				// clears it. Nested saves of pattern instances would overwrite it.
				SetInstanceBeingSavedParentKey(args.KBObject.Parent.Key);
			}
		}
		[EventSubscription("event://KnowledgeBase/AfterSaveKBObject")]
		void OnAfterSaveKBObject(object sender, Artech.Architecture.Common.Events.KBObjectEventArgs args)
		{
			// This is one of two AfterSaveKBObject subscribers in this class. It handles only
			// Domain objects.
			Domain domain = args.KBObject as Domain;
			if (domain != null)
			{
				Jalnora.SELDAZO.Common.Helpers.DataItemWithPillsHelper.CheckOrUpdateEnumeratedDomainPillProvider(domain);
			}
		}
		
		/// <summary>
		/// Static, so it is shared by every EventsHandlers instance and read through
		/// GetInstanceBeingSavedParentKey.
		/// </summary>
		private static EntityKey instanceBeingSavedParentKey;

		public static EntityKey GetInstanceBeingSavedParentKey()
		{
			return instanceBeingSavedParentKey;
		}

		private static void SetInstanceBeingSavedParentKey(EntityKey key)
		{
			instanceBeingSavedParentKey = key;
		}

		[EventSubscription("event://KnowledgeBase/AfterSaveKBObject")]
		public void AfterSaveKBObject(object sender, Artech.Architecture.Common.Events.KBObjectEventArgs args)
		{
			// Context is notified before the early return below, so it sees every saved object
			// even when the Entity Services definition does not exist.
			Context.TriggerKBObjectSaved(args);

			if (K2BPattern.EntityServices.Instance.Definition == null)
			{
				return; // Object created at GeneXus installation.
			}
			if (args.KBObject is PatternInstance)
			{
				// Clears the key stored in OnBeforeSaveKBObject, but only on this path, after the
				// Entity Services check.
				SetInstanceBeingSavedParentKey(null);
				PatternInstancePart instancePart = (args.KBObject as PatternInstance).PatternPart;
				// Metadata is updated only when the pattern part changed and belongs to Entity
				// Services. The cache refresh then follows, and the return skips the CSS update at
				// the end.
				if (instancePart.Dirty && instancePart.Definition.Id == K2BPattern.EntityServices.Guid)
				{
					UpdateMetadata(args.KBObject, args.Model);
					Jalnora.SELDAZO.Common.Metadata.K2BESMetadataCache.RefreshCacheForInstance(args.KBObject as PatternInstance, true);
					return;
				}
			}
			else if (args.KBObject is WebPanel && args.KBObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				LayoutObjectCache.Update(args.KBObject as WebPanel);

			}else if (args.KBObject is Transaction) {
				// An unchanged structure falls through to the CSS update. A changed one updates
				// metadata and returns without it.
				if (((Transaction)args.KBObject).Structure.Dirty)
				{
					UpdateMetadata(args.KBObject, args.Model);
					return;
				}
			}
			else if (args.KBObject is Language)
			{
				Jalnora.SELDAZO.Common.LanguageHandling.LanguageImportHelper.Instance.CheckLanguageVersion(args.Model, args.KBObject.Name);
			}

			if (PropertyDefinitions.LanviRaInstallationStatusProperty.Instance.GetValue(args.Model) == PropertyDefinitions.LanviRaStatus.Active)
			{
				StyleObject.CssCache.Update(args.KBObject);
			}
		}
		
		

		/// <summary>
		/// Picks the metadata update to run from the object's type. An Entity Services instance
		/// updates its own metadata. A transaction whose Name is among its dirty properties updates
		/// the Entity Services instance found for it, if any. Any other transaction change updates
		/// the transaction's own metadata. Objects of other types are ignored.
		/// </summary>
		void UpdateMetadata(KBObject KBObject, KBModel model)
		{
			PatternInstance patternInstance = KBObject as PatternInstance;
			if (patternInstance != null)
			{
				if (patternInstance.Definition.Id == K2BPattern.EntityServices.Guid)
				{
					Jalnora.SELDAZO.Common.Metadata.MetadataManager.UpdateInstanceMetadata(patternInstance);
				}
			}
			else
			{
				Transaction transaction = KBObject as Transaction;
				if (transaction != null)
				{
					if (KBObject.DirtyProperties.Contains(KBObject.GetPropertyDescriptor("Name")))
					{
						PatternInstance instance = K2BPattern.EntityServices.Instance.GetInstance(transaction);
						if (instance != null)
						{
							Jalnora.SELDAZO.Common.Metadata.MetadataManager.UpdateInstanceMetadata(instance); // It will let the instance dirty so its KBObject will also be dirty
						}
					}
					else
					{
						Jalnora.SELDAZO.Common.Metadata.MetadataManager.UpdateTransactionMetadata(KBObject as Transaction);
					}
				}
			}
		}
		
		[EventSubscription("event://KnowledgeBase/BeforeCloseKB")]
		public void OnBeforeCloseKB(object sender, EventArgs args)
		{
			// Pending CSS cache updates are cancelled before the KB closes. The after-close
			// handler then clears the metadata, theme and module caches.
			StyleObject.CssCache.CancelUpdate();
		}
		
		[EventSubscription("event://KnowledgeBase/AfterCloseKB")]
		public void OnAfterCloseKB(object sender, EventArgs args)
		{
			if (Context.IsRunningInGeneXus)
			{
				StoreHandler shandler = StoreHandler.GetInstance();
				// A handle of 0 means nothing to close. Each nonzero handle is closed on its own,
				// and then all handles are reset.
				if (shandler.SecurityHandlerWeb != 0)
				{
					HelperPol.CloseProtBatch(shandler.SecurityHandlerWeb);
				}
				if (shandler.SecurityHandlerSD != 0)
				{
					HelperPol.CloseProtBatch(shandler.SecurityHandlerSD);
				}

				shandler.ResetHandler();
			}

			// Cleares Metadata cache
			Jalnora.SELDAZO.Common.Metadata.K2BESMetadataCache.ClearCache();

			//Reset caches.
			ThemesManagment.ThemeImportHelper.ResetCacheUpdateThemes();
			ModulesManager.ResetMandatoryOrAutomaticUpdatesCache();
		}
		
		[EventSubscription("event://KnowledgeBase/AfterDeleteKBObject")]
		public void OnAfterDeleteKBObject(object sender, Artech.Architecture.Common.Events.KBObjectEventArgs args)
		{
			if (K2BPattern.EntityServices.Instance.Definition == null)
			{
				return;
			}
			if (args.KBObject is PatternInstance)
			{
				PatternInstance instance = args.KBObject as PatternInstance;
				if (instance.Definition.Id == K2BPattern.EntityServices.Guid)
				{
					Jalnora.SELDAZO.Common.Metadata.MetadataManager.DeleteInstanceMetadata(instance);
				}
			}
			if (args.KBObject is WebPanel && args.KBObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				LayoutObjectCache.Reset(args.KBObject as WebPanel);
			}
			if (args.KBObject is Language)
			{
				Jalnora.SELDAZO.Common.LanguageHandling.LanguageImportHelper.Instance.DeleteLanguage(args.Model, args.KBObject.Name);
			}

			if (PropertyDefinitions.LanviRaInstallationStatusProperty.Instance.GetValue(args.Model) == PropertyDefinitions.LanviRaStatus.Active)
			{
				StyleObject.CssCache.Clear(args.KBObject);
			}
		}

		/// <summary>
		/// Searches depth-first through referenced objects, from level 0 up to level 5; a call at
		/// level 6 returns false. A null object counts as found. Because &amp;&amp; binds tighter
		/// than ||, a name match returns true for any object type, but only Procedures and
		/// WebPanels are searched further. Example: A references procedure P1, which references P2,
		/// which references SELDAZOStackManagement. A at level 0 recurses into P1 at level 1, then
		/// P2 at level 2, where the name matches, and true propagates back up.
		/// </summary>
		bool InvokesStackProcedure_impl(KBObject obj, int level)
		{
			if (level > 5)
				return false;

			if (obj == null)
				return true;

			// Only object references are followed, as the existing note says.
			IEnumerable<EntityReference> references = obj.Model.GetReferencesFrom(obj.Key, Artech.Udm.Framework.References.Enums.ReferenceFilterFlags.Objects); //I don't consider event and bclasssproperties

			foreach (EntityReference reference in references)
			{
				KBObject referencedObj = KBObject.Get(obj.Model, reference.To);
				if (referencedObj != null)
				{
					
					if (referencedObj.Name == STACK_PROCEDURE_NAME || (referencedObj is Procedure || referencedObj is WebPanel) && InvokesStackProcedure_impl(referencedObj, level+1)) {
						return true;
					}
				}

			}
			return false;

		}

		bool InvokesStackProcedure(KBObject obj)
		{
			// Starts the depth count at 0, allowing five levels of nesting below the object.
			return InvokesStackProcedure_impl(obj, 0);
		}


		[EventSubscription("event://KnowledgeBase/AfterImport")]
		public void OnAfterImport(object sender, KMImportEventArgs args)
		{
			// Clears the same theme and module caches that are reset on model change and KB close,
			// so they are rebuilt after imported content arrives.
			ThemesManagment.ThemeImportHelper.ResetCacheUpdateThemes();
			ModulesManager.ResetMandatoryOrAutomaticUpdatesCache();
		}

		[EventSubscription("event://KnowledgeBase/BeforeImport")]
		public void BeforeImport(object sender, KMImportEventArgs args)
		{
			Xpz xpz;
			if (GetImportXpz(args, out xpz))
			{
				// Resource imports run only when an xpz could be opened for this import.
				if (xpz.HasReferenceTo(Artech.Genexus.Common.Packages.BLPackageGuid.GenexusBL, "UserControl", "QueryViewer", args.Model))
				{
					LanviRa.Utils.ImportExport.ImportUserControlResources(args.Model, "QueryViewer");
				}

				// The GarroTixGUID item check runs only when the xpz references this pattern.
				// Global events are updated in either case.
				if (xpz.HasReferenceTo(Artech.Genexus.Common.Packages.BLPackageGuid.Patterns, "Pattern", "589d4b49-e3f9-4d49-aaf4-fad023028eb1", args.Model))
				{
					Jalnora.SELDAZO.Common.Helpers.GlobalEventsHelper.Instance.UpdateGlobalEvents(args.Model);
					if (args.Import.Items.Where(i => i.Type == LanviRa.Utils.Constants.GarroTixGUID).Any())
					{
						Integration.UpdateAllResources(args.Model);
						Jalnora.SELDAZO.Common.LanguageHandling.LanguageImportHelper.Instance.CheckActiveLanguagesVersions(args.Model);
					}
				}
			}
		}

		/// <summary>
		/// Returns false whenever GetImportXpz refuses, so the file is never read for server, team
		/// development or temporary-file imports.
		/// </summary>
		public static bool ImportHasReferenceTo(KMImportEventArgs args, Guid package, string type, string guidId, KBModel model)
		{
			Xpz xpz;
			if (GetImportXpz(args, out xpz))
			{
				return xpz.HasReferenceTo(package, type, guidId, model);
			}
			return false;
		}

		public static bool GetImportXpz(KMImportEventArgs args, out Xpz xpz)
		{
			xpz = null;
			// Returns false with xpz left null when there is no model, the KB is a server
			// knowledge base, or the import is a team development import.
			if (args.Model == null || Context.GetIsServerKnowledgeBase(args.Model) || IKnowledgeManagerImportExtensions.IsTeamDevImport(args.Import))
			{
				return false;
			}

			// The escaped temp path followed by "tmp", any characters and ".tmp" is matched
			// case-insensitively and unanchored. For example, a file named tmp4F2.tmp in the temp
			// folder matches, but export.xpz in the same folder does not.
			if (Regex.Match(args.Import.Filename, Regex.Escape(System.IO.Path.GetTempPath()) + @"tmp.*?\.tmp", RegexOptions.IgnoreCase).Success) //Workaround: for Minthin build (release 71062 : report preview)
			{
				return false;
			}

			// xpz is assigned only on this path; every false return leaves it null.
			xpz = new Xpz(args.Import.Filename);
			return true;
		}
	}
}
