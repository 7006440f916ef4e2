/*
 * Build hooks that the pattern engine calls around generating a RaltaVio instance. Before the
 * build, the model is checked, the settings cache is reset and resources are updated, with a
 * feedback dialog shown when a UI is present. Later hooks copy the theme setting to the model,
 * name prompt objects, and apply element properties to generated objects. Before saving, a part is
 * set back to default when the new object can calculate its default but the stored version could
 * not. The parent object must be a Transaction, which is updated from the loaded instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;

using LanviRa.Resources;

namespace GarmeLin.RaltaVio
{
	class RaltaVioBuildProcess : PatternBuildProcess
	{
		public override void BeforeStartBuild(PatternInstance instance)
		{
			EventsHandlers.CheckCurrentModel(instance.Model);


			base.BeforeStartBuild(instance);
			RaltaVioSettings.ResetCache(instance.Model);
			// Guid.Empty marks that no dialog was opened; the finally block closes an opened
			// dialog even when CheckAndUpdate throws.
			var dialogId = Guid.Empty;
			try {
				if (LanviRa.Utils.Context.IsRunningWithUI) {
					dialogId = UIServices.Environment.StartFeedbackDialog(Messages.ImportingLanviRaThemes);
				}
				ToolsResources.CheckAndUpdate(instance.Model);
			} finally {
				if (dialogId != Guid.Empty) {
					UIServices.Environment.EndFeedbackDialog(dialogId);
				}
			}
		}

		/// <summary>
		/// Short-circuit OR: evaluation stops at the first check that returns true, so the later
		/// checks run only when the earlier ones find nothing to update.
		/// </summary>
		public static bool ShouldUpdateRaltaVioResourcesOrRelatedResources(KBModel model)
		{
			return Jalnora.SELDAZO.Common.ThemesManagment.ThemeImportHelper.ShouldUpdateThemes(model) ||
			Jalnora.SELDAZO.Common.ModulesManager.ShouldUpdateAnyModule(model,
				Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(model).DesignSystemFamily) ||
			Jalnora.SELDAZO.Common.Helpers.GlobalEventsHelper.Instance.CheckGlobalEvents(model) ||
			Helper.ShouldUpdatePatternResources(model, K2BPattern.Prompt.Guid);
		}

		public override void AfterImportResources(PatternInstance instance)
		{
			base.AfterImportResources(instance);
			var general = SELDAZOGeneralSettings.Get(instance.Model);
			// The model's Theme is overwritten and saved only when the general settings hold a
			// theme reference.
			if (general.GetPropertyValue<KBObjectReference>("Theme") != null) {
				var model = instance.Model;
				model.SetPropertyValue("Theme", general.GetPropertyValue<KBObjectReference>("Theme"));
				model.Save();
			}
		}

		public override void BeforeGenerateObject(PatternInstance instance, InstanceObject instanceObject)
		{
			base.BeforeGenerateObject(instance, instanceObject);
			RaltaVioInstance promptInstance = null;
			if (instanceObject.Instance != null) {
				promptInstance = RaltaVioInstance.Load(instanceObject.Instance);
			}
			// Prompt objects take their name from the PromptElement addressed by the instance
			// object's element path.
			if (instanceObject.Object == RaltaVioObject.Prompt) {
				var element = promptInstance.GetElement<PromptElement>(instanceObject.Element);
				instanceObject.Name = element.ObjectName;
			}
		}
		/// <summary>
		/// Order for resetting parts to default: variables first, then events, procedure,
		/// conditions and web form.
		/// </summary>
		readonly Guid[] reapplyOrder = { PartType.Variables, PartType.Events, PartType.Procedure, PartType.Conditions, PartType.WebForm };
		public override void BeforeSaveObjects(PatternInstance instance, InstanceObjects instanceObjects)
		{
			base.BeforeSaveObjects(instance, instanceObjects);

			// Set properties from the instance:
			var promptInstance = RaltaVioInstance.Load(instance);
			var general = SELDAZOGeneralSettings.Get(instance.Model);
			foreach (var instanceObject in instanceObjects.Objects) {
				// The element behind every generated object applies its own properties, using the
				// general settings.
				promptInstance.GetElement<ISetProperties>(instanceObject.Element).SetProperties(instanceObject.GeneratedObject, instanceObject.Object, general);
			}

			// A missing K2BSetTrnContextByName procedure is reported as an error in the output,
			// but the save goes on.
			if (Procedure.Get(instance.Model, new QualifiedName("", "K2BSetTrnContextByName")) == null) {
				CommonServices.Output.Add(new OutputError(Messages.RaltaVioResourcesMissing, MessageLevel.Error,
					new UrlPosition("http://wiki.vendor-docs.example/docs/servlet/hwikibypageid?20384", Messages.MoreInformation)));
			}
			foreach (var instanceObject in instanceObjects.Objects) {
				var partsToSetAsDefault = new List<Guid>();
				var beingGenerated = instanceObject.GeneratedObject;
				// Finds the stored version that matches the object's current VersionId; with no
				// match, no parts are reset.
				var theObject = beingGenerated.GetVersions().FirstOrDefault(o => o.VersionId == beingGenerated.VersionId);
				// Versions whose parent is the pattern instance are skipped; only changes made to the
				// generated objects themselves are detected
				if (theObject != null && !(theObject.Parent is PatternInstance)) {
					foreach (var partType in theObject.Parts.Values.Select(p => p.TypeDescriptor)) {
						var backupPart = theObject.Parts[partType.Id];
						var toBeGeneratedPart = beingGenerated.Parts[partType.Id];
						// For example, a part whose stored version had no computable default but
						// whose new version has one, and which is not already default, is queued
						// for reset.
						if (!backupPart.Default.CanCalculateDefault() && toBeGeneratedPart.Default.CanCalculateDefault()) {
							if (!toBeGeneratedPart.IsDefault) {
								partsToSetAsDefault.Add(partType.Id);
							}
						}
					}
				}
				// Parts are set back to default in a fixed order first, then any remaining parts.
				foreach (var i in reapplyOrder.Where(g => partsToSetAsDefault.Contains(g)).Union(partsToSetAsDefault.Where(g => !reapplyOrder.Contains(g)))) {
					// Union keeps each id once. For example, a queue of {WebForm, X, Variables} is
					// applied as Variables, WebForm, X. Ids the object lacks are skipped.
					if (beingGenerated.Parts.ContainsKey(i)) {
						beingGenerated.Parts[i].IsDefault = true;
					}
				}
			}
		}

		public override void UpdateParentObject(KBObject parent, PatternInstance instance)
		{
			base.UpdateParentObject(parent, instance);
			// The base update runs before this check, so a non-Transaction parent throws only
			// after it.
			if (parent == null || !(parent is Transaction)) {
				throw new PatternApplicationException(Messages.ParentMustBeATransaction);
			}

			var promptInstance = RaltaVioInstance.Load(instance);
			var general = SELDAZOGeneralSettings.Get(instance.Model);
			RaltaVioTransactionUpdater.Apply(promptInstance, parent as Transaction, general);
		}

		public override void AfterSaveObjects(PatternInstance instance, InstanceObjects instanceObjects)
		{
			base.AfterSaveObjects(instance, instanceObjects);
			// After saving, a warning is printed for each generated object's non-default parts.
			foreach (var i in instanceObjects.GeneratedObjects) {
				KBObjectPartDefaultsHelper.PrintWarningLinesForNonDefaultParts(i);
			}
		}
	}
}
