/*
 * Runs the build hooks for one pattern instance bound to a transaction. Before the build it resets
 * the settings cache, imports resources, and, when the instance contains a history component,
 * checks audit integration. ShouldBuild forces a rebuild when related instances of the same
 * pattern type were created after this instance was last generated. For each generated object, it
 * resets index counters and then picks a name and whether the object is generated at all. Around
 * saving, it applies element properties, marks some parts as default, then refreshes analysis and
 * calendar parameters; SaveObject is a static save-and-log helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Services;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Helpers.Calendar;

namespace GarmeLin.GarroTix
{
	public class K2BESBuildProcess : PatternBuildProcess
	{
		/// <summary>
		/// Priority order for parts that BeforeSaveObjects sets back to default. Parts listed here
		/// are handled first, in this order, and any other part follows after them.
		/// </summary>
		readonly Guid[] reapplyOrder = new Guid[] {
			PartType.Variables,
			PartType.Events,
			PartType.Procedure,
			PartType.Conditions,
			PartType.WebForm
		};

		public override void BeforeStartBuild(PatternInstance instance)
		{
			// The cache is reset both before and after the base call, so any value cached while
			// the base step runs is thrown away before this method reads settings again.
			GarroTixSettings.ResetCache(instance.Model);

			Jalnora.SELDAZO.Common.EventsHandlers.CheckCurrentModel(instance.Model);

			base.BeforeStartBuild(instance);

            GarroTixSettings.ResetCache(instance.Model);

            // Guid.Empty means no dialog was opened. The finally block closes a dialog only when
            // one was started, including when an import below throws.
            Guid feedbackDialogId = Guid.Empty;
            try
            {
                if (LanviRa.Utils.Context.IsRunningWithUI)
                    feedbackDialogId = Artech.Architecture.UI.Framework.Services.UIServices.Environment.StartFeedbackDialog(LanviRa.Resources.Messages.ImportingLanviRaThemes);

                // Passing false means only tool resources are checked here; pattern resources are
                // not re-imported, and the returned flag is ignored.
                UpdateEntityServicesResources(instance.Model, false);
                // The "//" XPath matches a businessAnalysisView element at any depth in the
                // instance part, so a single match anywhere triggers the import.
                if (instance.PatternPart.SelectElements("//businessAnalysisView").Count() > 0)
                {
                    LanviRa.Utils.ImportExport.ImportUserControlResources(instance.Model, "QueryViewer"); // Import userControl resources.
                }
                // The audit checks run only when at least one historyComponent element exists, and
                // they may throw and stop the build.
                if (instance.PatternPart.SelectElements("//historyComponent").Count() > 0)
                {
                    this.CheckK2BAuditIntegration(instance.Model, instance.Parent as Transaction);
                }
            }
            finally
            {
                if (feedbackDialogId != Guid.Empty)
                    Artech.Architecture.UI.Framework.Services.UIServices.Environment.EndFeedbackDialog(feedbackDialogId);
            }
		}

		#region Methods to check if the Entity Services Resources need to be updated  

		/// <summary>
		/// True if any one of four checks asks for an update: themes, modules for the current
		/// design system family, global events, or this pattern's resources. Because ||
		/// short-circuits, the later checks are skipped once one returns true.
		/// </summary>
		public static bool ShouldUpdateEntityServicesResourcesOrRelatedResources(KBModel model)
		{
            return Jalnora.SELDAZO.Common.ThemesManagment.ThemeImportHelper.ShouldUpdateThemes(model) || Jalnora.SELDAZO.Common.ModulesManager.ShouldUpdateAnyModule(model, SELDAZOGeneralSettings.Get(model).DesignSystemFamily) || Jalnora.SELDAZO.Common.Helpers.GlobalEventsHelper.Instance.CheckGlobalEvents(model) || GarmeLin.SELDAZO.Common.Helper.ShouldUpdatePatternResources(model, K2BPattern.EntityServices.Guid);
		}

		/// <summary>
		/// Updates Entity Services Resources preserving all user customizations.
		/// </summary>
		/// <returns>True if changes were made and a transaction or extension point need to be regenerated</returns>
		public static bool UpdateEntityServicesResources(KBModel model, bool updatePatternResources)
		{
            // Tool resources are checked on every call, whatever updatePatternResources says.
            GarmeLin.SELDAZO.Common.Helpers.ToolsResources.CheckAndUpdate(model); // Import tools resources
			// When updatePatternResources is false this stays false, so the result reports only
			// pattern-resource changes and never tool-resource updates.
			bool updated = false;
            if (updatePatternResources)
            {
                // Import pattern resources
                var result = GarmeLin.SELDAZO.Common.Helper.CheckAndUpdateK2BESResources(model);
                // If there were changes in the attribute editor templates, then clear the cache in EntityNode to reload the new templates
                if (result)
                {
                    GarroTixSettings.ResetCache(model);
                }
                updated |= result;
            }
			return updated;
        }

		#endregion

		#region Functions to apply/rebuild the K2BES Transaction

		/// <summary>
		/// Three checks run in order. If audit is not installed, an exception stops the build. If
		/// the transaction lacks audit, an error is logged but the check goes on. If importing the
		/// basic audit objects fails, an exception is thrown with the helper's message.
		/// </summary>
		public void CheckK2BAuditIntegration(KBModel model, Transaction trn)
		{
			// Check the K2BAudit pattern is installed
			if (!GarmeLin.SELDAZO.Common.Helpers.K2BAuditHelper.CheckK2BAuditInstalled())
			{
				throw new PatternApplicationException(LanviRa.Resources.Messages.HistoryComponentSELDAZOAuditNotInstalled);
			}

			// Report an error if transaction doesn't have audit enabled
			if (!GarmeLin.SELDAZO.Common.Helpers.K2BAuditHelper.HasAudit(trn))
			{
				// Only logged as an output error, so this method keeps going to the import step.
				CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.HistoryComponentTrnHasNotAudit, trn.Name), MessageLevel.Error));
			}

			// Import the K2BAudit basic objects if needed
			string message;
			bool okToContinue = GarmeLin.SELDAZO.Common.Helpers.K2BAuditHelper.ImportK2BAuditBasicObjectsIfNeeded(model, out message);
			if (!okToContinue)
			{
				throw new PatternApplicationException(message);
			}
		}

		public override void AfterEndBuild(PatternInstance instance)
		{ 
			base.AfterEndBuild(instance);
            // Runs after the base step, so the module warning is the last output of the build.
            ModulesManager.WarnInfModueIsNotUpToDate(instance.Model, SELDAZOGeneralSettings.Get(instance.Model).DesignSystemFamily, CommonServices.Output);
        }

		#endregion

		public override void AfterImportResources(PatternInstance instance)
		{
			var performanceHelper = new LanviRa.Utils.Helpers.PerformanceHelper(instance, "AfterImportResources");
			GarroTixSettings.ResetCache(instance.Model);
			base.AfterImportResources(instance);
			// Generator can be null, for example when the model has none, and then the warning
			// setting is left alone.
			GxGenerator generator = instance.Model.GetAs<GxModel>().Generator;
			if (generator != null)
			{
				// For generators 12 and 15, "spc0140" is added to SPC_WARNINGS_DISABLED once. For
				// example, "spc0001" becomes "spc0001 spc0140", and on the next run Contains finds
				// it, so nothing is appended again.
				if (generator.Generator == 12)
				{
					string spcWarningsDisabled = generator.Properties.GetPropertyValue<string>("SPC_WARNINGS_DISABLED");
					if (!spcWarningsDisabled.Contains("spc0140"))
					{
						generator.Properties.SetPropertyValue("SPC_WARNINGS_DISABLED", spcWarningsDisabled + " spc0140");
					}
				}
                else if (generator.Generator == 15)
				{
					string spcWarningsDisabled = generator.Properties.GetPropertyValue<string>("SPC_WARNINGS_DISABLED");
					if (!spcWarningsDisabled.Contains("spc0140"))
					{
						generator.Properties.SetPropertyValue("SPC_WARNINGS_DISABLED", spcWarningsDisabled + " spc0140");
					}
				}
			}
			performanceHelper.End();
		}

		/// <summary>
		/// Gets the timestamp of the last generation of the instance.
		/// </summary>
		internal static DateTime? GetInstanceField(PatternInstance instance)
		{
			//Using Reflection to call internal property PatternInstance.LastInstanceGeneration (get)
			const System.Reflection.BindingFlags publicPrivateInstance = System.Reflection.BindingFlags.NonPublic |
																		 System.Reflection.BindingFlags.Public |
																		 System.Reflection.BindingFlags.Instance |
																		 System.Reflection.BindingFlags.Static;
			// Reflection reads the non-public LastInstanceGeneration property, which returns a
			// TimestampData object of a type that cannot be referenced directly.
			var timestampDataProperty = typeof(PatternInstance).GetProperty("LastInstanceGeneration", publicPrivateInstance);
			var timestampData = timestampDataProperty.GetValue(instance);
			//Using Reflection to call internal property TimestampData.Timestamp (get)
			var timestampType = typeof(PatternInstance).Assembly.GetType("Artech.Packages.Patterns.Objects.TimestampData");
			var timestampProperty = timestampType.GetProperty("Timestamp", publicPrivateInstance);
			// The "as" cast gives null when Timestamp holds no DateTime, and ShouldBuild then
			// falls back to the base decision.
			return timestampProperty.GetValue(timestampData) as DateTime?;
		}

		public override bool? ShouldBuild(PatternInstance instance)
		{
			// The last generation time of this instance, used below as the cut-off for related
			// instances.
			DateTime? instanceModificationDate = GetInstanceField(instance);
			if (instanceModificationDate != null && instanceModificationDate.HasValue)
			{
				// Finds the transactions this instance references, other than its own parent, and
				// then the instances of this pattern type that reference those transactions.
				var extensionPoints = instance.Model.GetReferencesFrom(instance.Key, 1, new Guid[] { ObjClass.Transaction })
							.Where(r => r.To != instance.Parent.Key)
							.SelectMany(t => instance.Model.GetReferencesTo(t.To, 2, new Guid[] { K2BPattern.EntityServices.Guid }));

				Jalnora.SELDAZO.Common.Metadata.Metadata consistentMetadata = Jalnora.SELDAZO.Common.Metadata.MetadataManager.GetConsistentMetadataInstance(instance.Model);

				// DefaultIfEmpty(DateTime.MinValue) keeps Max from throwing when there are no
				// related instances, and MinValue never exceeds a real timestamp. For example,
				// with the last generation at 10:00 and a related instance created at 10:05, this
				// returns true.
				var lastExtensionPointsBuildDate = extensionPoints.Select(r => consistentMetadata.GetInstanceMetadata(r.From).CreationDate).DefaultIfEmpty(DateTime.MinValue).Max();
				if (lastExtensionPointsBuildDate > instanceModificationDate.Value)
					return true;
			}
			return base.ShouldBuild(instance);
		}

        public override void BeforeGenerateObject(PatternInstance instance, InstanceObject instanceObject)
        {
            // Timing starts here and stops at End, which is reached only if no branch throws.
            var performanceHelper = new LanviRa.Utils.Helpers.PerformanceHelper(instanceObject, "Before Generate");
            // These shared counters are reset before each object is generated, so numbering starts
            // over for every object instead of carrying on from the previous one.
            GarmeLin.SELDAZO.Common.Helpers.Form.TabularAttributesSectionComponent.ResetTableContainerIndex();
            HtmlElementIndex.GetInstance().ResetIndex();  
            GarmeLin.SELDAZO.Common.CommonElements.CommonGroup.ResetIndex();
            GarmeLin.SELDAZO.Common.CommonElements.CommonColumns.ResetTableIndex();
            // INIT
            base.BeforeGenerateObject(instance, instanceObject);

            // Loaded only when the instance object has an instance; every branch below reads
            // elements through it.
            GarroTixInstance instanceSDK = null;
            if (instanceObject.Instance != null)
                instanceSDK = GarroTixInstance.Load(instanceObject.Instance);

            // Each object kind sets the generated name, and some also turn Generate off, so that
            // object is skipped for this build.
            if (instanceObject.Object == GarroTixObject.WorkWith)
            {
                WorkWithElement element = instanceSDK.GetElement<WorkWithElement>(instanceObject.Element);
                element.DeleteHelper();
                instanceObject.Name = element.Name;
            }
            else if (instanceObject.Object == GarroTixObject.SubWorkWith)
            {
                SubWorkWithElement subWorkWithElement = instanceSDK.GetElement<SubWorkWithElement>(instanceObject.Element);
                subWorkWithElement.DeleteHelper();

                instanceObject.Name = subWorkWithElement.Name;
            }
            else if (instanceObject.Object == GarroTixObject.EntityManager)
            {
                EntityManagerElement emElement = instanceSDK.GetElement<EntityManagerElement>(instanceObject.Element);
                emElement.DeleteHelper();

                instanceObject.Name = emElement.ObjectName;
            }
            else if (instanceObject.Object == GarroTixObject.ReportWorkWith)
            {
                IGridElement element = instanceSDK.GetElement<IGridElement>(instanceObject.Element);
                // The report object gets a name only when the grid's modes generate the "Report"
                // standard action; otherwise Generate is set to false.
                if (element.Modes.GenerateStandardAction("Report"))
                {
                    instanceObject.Name = element.GeneratedReportObjectName;
                }
                else
                {
                    instanceObject.Generate = false;
                }
            }
            else if (instanceObject.Object == GarroTixObject.TabularComponent)
            {
                var element = instanceSDK.GetElement<ITabularElement>(instanceObject.Element);
                instanceObject.Name = element.Name;
			}
            else if (instanceObject.Object == GarroTixObject.GridSDT)
            {
                var element = instanceSDK.GetElement<IGridElement>(instanceObject.Element);
                instanceObject.Name = element.GeneratedGridSdtName;
				// Generated only if at least one action has a row selection other than "None".
				// When Actions is null, the comparison is null == true, which is false, so the
				// object is skipped.
				instanceObject.Generate = element.Actions?.GetAllActions().Any(a => a.GetRowSelection() != "None") == true;
            }
            else if (instanceObject.Object == GarroTixObject.SearchViewer)
            {
                var element = instanceSDK.GetElement<TransactionElement>(instanceObject.Element);

                instanceObject.Name = element.SearchViewerObjectName;
                // Both search objects depend on the same IsSearchableTransaction flag, so they are
                // generated together or not at all.
                instanceObject.Generate = element.IsSearchableTransaction;
            }
            else if (instanceObject.Object == GarroTixObject.GetSearchResultData)
            {
                var element = instanceSDK.GetElement<TransactionElement>(instanceObject.Element);

                instanceObject.Name = element.SearchGetDataObjectName;
                instanceObject.Generate = element.IsSearchableTransaction;
            }
            else if (instanceObject.Object == GarroTixObject.HistoryComponent)
            {
                var element = instanceSDK.GetElement<HistoryComponentElement>(instanceObject.Element);
                instanceObject.Name = element.ObjectName;
            }
            else if (instanceObject.Object == GarroTixObject.BusinessAnalysisView)
            {
                var element = instanceSDK.GetElement<BusinessAnalysisViewElement>(instanceObject.Element);
                instanceObject.Name = element.ObjectName;
            }
            else if (instanceObject.Object == GarroTixObject.SecondaryGrid)
            {
                var element = instanceSDK.GetElement<LayoutContentElement>(instanceObject.Element);
                // The name joins the parent grid's name and the element's code; for example, grid
                // "Orders" with code "2" gives "Orders2". The primary grid is not generated as a
                // secondary object.
                instanceObject.Name = ((element.Parent as IGridElement).Name) + element.GetCode();
                instanceObject.Generate = !element.IsPrimaryGrid();
            }
            else if (instanceObject.Object == GarroTixObject.ImportFromCsvPreview)
            {
                // GetElement<object> with "as" gives null when the element is not a grid, and that
                // null is passed to the wrapper.
                var element = new ImportFromCsvPreviewObject(instanceSDK.GetElement<object>(instanceObject.Element) as IGridElement);
                instanceObject.Name = element.GeneratedObjectName;
                instanceObject.Generate = element.ShouldBeGenerated;
            }
            else if (instanceObject.Object == GarroTixObject.ImportFromCsvPreviewPanel)
            {
                var element = new ImportFromCsvPreviewPanelObject(instanceSDK.GetElement<object>(instanceObject.Element) as IGridElement);
                instanceObject.Name = element.GeneratedObjectName;
                instanceObject.Generate = element.ShouldBeGenerated;
            }
            else
            {
                // Fallback for export objects: the definition whose PatternObject equals this
                // object decides the name or turns Generate off. If no definition matches, the
                // name and Generate stay as the base set them.
                if (instanceObject.Element != null)
                {
                    IGridElement element = instanceSDK.GetElement<object>(instanceObject.Element) as IGridElement;
					if (element != null)
					{
	                    foreach (ExportGenerators.ReportGeneratorDefinition reportGeneratorDefinition in element.ExportGenerators)
	                    {
	                        if (instanceObject.Object == reportGeneratorDefinition.PatternObject)
	                        {
	                            if (element.Modes.GenerateStandardAction(reportGeneratorDefinition.StandardActionIdentifier))
	                            {
	                                instanceObject.Name = reportGeneratorDefinition.GeneratedObjectName;
	                            }
	                            else
	                            {
	                                instanceObject.Generate = false;
	                            }
	                        }
	                    }
					}
                }
            }
            // END
            performanceHelper.End();
        }

		public override void AfterSaveObjects(PatternInstance instance, InstanceObjects instanceObjects)
		{
			var performanceHelper = new LanviRa.Utils.Helpers.PerformanceHelper(instance, "AfterSaveObjects");
			// INIT
			base.AfterSaveObjects(instance, instanceObjects);

            // Prints warnings for the parts of each generated object that are not default, after
            // the base save.
            foreach (var obj in instanceObjects.GeneratedObjects)
            {
                Jalnora.SELDAZO.Common.Helpers.KBObjectPartDefaultsHelper.PrintWarningLinesForNonDefaultParts(obj);
            }

            // The instance is loaded again here, then analysis views and calendar nodes refresh
            // their parameters from the model.
            var instanceSDK = GarroTixInstance.Load(instance);
            foreach (BusinessAnalysisViewElement element in instanceSDK.AllBusinessAnalysis())
            {
                element.UpdateParametersAndConditions();
            }
            foreach (CalendarElement node in instanceSDK.AllCalendarNodes())
            {
                CalendarHelper.CheckAndUpdateDataProviderParameters(node, instance.Model);
            }

            // END
			performanceHelper.End();
		}

        public override void BeforeSaveObjects(PatternInstance instance, InstanceObjects instanceObjects)
        {
            var performanceHelper = new LanviRa.Utils.Helpers.PerformanceHelper(instance, "BeforeSaveObjects");
			// INIT
			base.BeforeSaveObjects(instance, instanceObjects);

			var obj = GarroTixInstance.Load(instance);
			var psettings = obj.Settings;
			var defaultValues = SELDAZOGeneralSettings.Get(instance.Model);

			// Every element referenced by an instance object must implement ISetProperties,
			// because the result is used without a null check. The general settings serve as
			// defaults for each object.
			foreach (var instanceObject in instanceObjects.Objects)
			{
				var element = obj.GetElement<ISetProperties>(instanceObject.Element);
				element.SetProperties(instanceObject.GeneratedObject, instanceObject.Object, defaultValues);
			}

            //Define parts as not default in case they are different to the instance parts to avoid saving and building the transaction twice
            foreach (var instanceObject in instanceObjects.Objects)
            {
                KBObject generatedObject = instanceObject.GeneratedObject;
                // Looks up an object with the same key in the KB. Objects not yet stored give null
                // and keep their parts unchanged.
                KBObject existingKBObject = KBObject.Get(generatedObject.Model, generatedObject.Key);
                if (existingKBObject != null)
                {
                    if (generatedObject.Parts.Values.Any(p => !p.IsDefault))
                    {
                        List<Guid> partsToSetAsDefault = new List<Guid>();

                        // Objects whose existing parent is a pattern instance are left alone.
                        if (existingKBObject != null && !(existingKBObject.Parent is PatternInstance))
                        {
                            foreach (KBObjectPartDescriptor partDescriptor in existingKBObject.Parts.Values.Select(p => p.TypeDescriptor))
                            {
                                KBObjectPart existingPart = existingKBObject.Parts[partDescriptor.Id];
                                KBObjectPart generatedPart = generatedObject.Parts[partDescriptor.Id];

                                // A part is queued when the existing part cannot calculate a
                                // default, the generated part can, and the generated part is not
                                // default yet.
                                if (!existingPart.Default.CanCalculateDefault() && generatedPart.Default.CanCalculateDefault() && !generatedPart.IsDefault)
                                {
                                    partsToSetAsDefault.Add(partDescriptor.Id);
                                }
                            }
                        }

                        // Parts named in reapplyOrder come first in that order, then the rest in
                        // their found order; Union also drops duplicates. For example, [WebForm,
                        // X, Events] becomes Events, WebForm, X.
                        foreach (var partId in reapplyOrder.Where(g => partsToSetAsDefault.Contains(g)).Union(partsToSetAsDefault.Where(g => !reapplyOrder.Contains(g))))
                        {
                            if (generatedObject.Parts.ContainsKey(partId))
                            {
                                generatedObject.Parts[partId].IsDefault = true;
                            }
                        }
                    }
                }
            }

            // END
            performanceHelper.End();
        }

		public override void UpdateParentObject(KBObject parent, PatternInstance instance)
		{
			var performanceHelper = new LanviRa.Utils.Helpers.PerformanceHelper(instance, "UpdateParentObject");
			// INIT
			base.UpdateParentObject(parent, instance);

			// Applied after the base update, so this pattern's changes to the parent transaction
			// are layered on top of whatever the base update wrote.
			K2BESTransactionUpdater.Apply(instance, parent);

			// END
			performanceHelper.End();
		}

		/// <summary>
		/// Returns true when the object was saved or the save was skipped because nothing changed,
		/// and false only after an exception was caught and reported. Progress text is written only
		/// at output level Minor or above.
		/// </summary>
		internal static bool SaveObject(KBObject kbObject, ApplySettings settings)
		{
            Jalnora.SELDAZO.Common.Helpers.KBObjectPartDefaultsHelper.PrintWarningLinesForNonDefaultParts(kbObject);

            try
            {
                if (settings.OutputLevel >= LogLevel.Minor)
                {
                    // When the "ConvertedNameFrom" flag holds a previous name, the message also
                    // shows the rename.
                    string convertedNameFrom = kbObject.Flags.Get<string>("ConvertedNameFrom");
                    if (string.IsNullOrEmpty(convertedNameFrom))
                    {
                        CommonServices.Output.AddText(Artech.Packages.Patterns.Resources.Messages.FormatSavingObject(kbObject.GetFullName()));
                    }
                    else
                    {
                        CommonServices.Output.AddText(Artech.Packages.Patterns.Resources.Messages.FormatSavingObjectRenamed(kbObject.GetFullName(), convertedNameFrom));
                    }
                }

                // Saves when the object is dirty or when ForceSave is set. A forced save of an
                // unchanged object uses the force-save helper, and a dirty object uses a plain
                // Save.
                if (kbObject.Dirty || settings.ForceSave)
                {
                    if (settings.OutputLevel >= LogLevel.Minor && !kbObject.Dirty)
                    {
                        CommonServices.Output.AddText(Artech.Packages.Patterns.Resources.Messages.SaveForced);
                    }

                    if (!kbObject.Dirty)
                    {
                        Jalnora.SELDAZO.Common.Compatibility.SaveWithForceSavePreference(kbObject);
                    }
                    else
                    {
                        kbObject.Save();
                    }

                    if (settings.OutputLevel >= LogLevel.Minor)
                    {
                        CommonServices.Output.AddLine(Artech.Packages.Patterns.Resources.Messages.SaveSucceeded);
                    }
                }
                else
                {
                    if (settings.OutputLevel >= LogLevel.Minor)
                    {
                        CommonServices.Output.AddLine(Artech.Packages.Patterns.Resources.Messages.SaveSkipped);
                    }
                }

                return true;
            }
            catch (ValidationException ex)
            {
                // At levels from Error up to but not including Minor, the "saving" heading was
                // never printed earlier, so it is printed here so the failure line has the
                // object's name. The validation messages follow it.
                if (settings.OutputLevel >= LogLevel.Error)
                {
                    if (settings.OutputLevel < LogLevel.Minor)
                    {

                        CommonServices.Output.AddText(Artech.Packages.Patterns.Resources.Messages.FormatSavingObject(kbObject.GetFullName()));
                    }
                    CommonServices.Output.AddLine(Artech.Packages.Patterns.Resources.Messages.SaveFailed);
                    CommonServices.Output.AddAll(ex.Messages, false);
                }
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are always passed to ExceptionManager, whatever the output
                // level. The error line adds the inner exception's message, or an empty string
                // when there is none.
                ExceptionManager.LogException(ex);
                if (settings.OutputLevel >= LogLevel.Error)
                {
                    if (settings.OutputLevel < LogLevel.Minor)
                    {

                        CommonServices.Output.AddText(Artech.Packages.Patterns.Resources.Messages.FormatSavingObject(kbObject.GetFullName()));
                    }
                    CommonServices.Output.AddErrorLine(Artech.Packages.Patterns.Resources.Messages.FormatSaveFailedDetails(ex.Message, (ex.InnerException != null) ? ex.InnerException.Message : string.Empty));
                }
            }
			// Reached only through one of the catch blocks above.
			return false;
		}
	}
}
