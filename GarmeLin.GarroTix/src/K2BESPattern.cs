/*
 * Plugs the K2BES pattern into the pattern engine: the overrides hand the engine a new helper
 * object for build, delete, instance generation, import, validation, version adaptation, custom
 * types, the editor and custom properties. Initialize registers a UI type editor and subscribes
 * the instance to IDE events. As a result, before a transaction with a dirty structure is saved,
 * its pattern instance is updated to match. GetGeneratedObjectsForElement lists the KB objects
 * that an element produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix.Code;
using GarmeLin.GarroTix.Custom;
using GarmeLin.GarroTix.Editor;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using PerformanceHelper = LanviRa.Utils.Helpers.PerformanceHelper;

namespace GarmeLin.GarroTix
{
	public class K2BESPattern : PatternImplementation
	{
		public override void Initialize()
		{
			PerformanceHelper perf = new PerformanceHelper("K2BESPattern", "Initialize");
			base.Initialize();
			// Associates the K2BESResponsiveSizes type with its UI editor, so property grids show
			// the custom editor for values of that type.
			DescriptionProvider.AddUITypeEditor<K2BESResponsiveSizes, K2BESResponsiveSizesUITypeEditor>();
			// Registers this object with the event broker; without this call the EventSubscription
			// on OnBeforeSaveDocument never fires.
			EventsService.Events.Participate(this);

			perf.End();
		}

		public override void InitializeBatch(KBModel model)
		{
			base.InitializeBatch(model);
			// Stores the model in EventsHandlers after base setup, so later handler code works
			// against this model.
			EventsHandlers.SetCurrentModel(model);
		}

		[Microsoft.Practices.CompositeUI.EventBroker.EventSubscription(Artech.Architecture.Common.Events.EventsTopics.BeforeSaveKBObject)]
		private void OnBeforeSaveDocument(object sender, KBObjectCancelEventArgs e)
		{
			// If the EntityServices definition isn't loaded there are no instances to update, so
			// every save passes through untouched.
			if (K2BPattern.EntityServices.Instance.Definition == null)
				return;
			// exit if dirty flag was not set
			Transaction trn = e.KBObject as Transaction;
			// Non-transaction objects and saves with an unchanged structure are skipped, so those
			// saves cost only a type check.
			if (trn != null && trn.Structure.Dirty)
			{
				// check if there's an instance for this transaction
				PatternInstance instance = K2BPattern.EntityServices.Instance.GetInstance(trn);
				if (instance != null)
				{
					// Points the instance at the transaction being saved before
					// ApplyAfterStructureChange runs, all inside the before-save event.
					instance.Parent = trn;
					K2BESTransactionUpdater.ApplyAfterStructureChange(instance, trn);
				}
			}
		}

		// The element attribute holding an element's description (the restore-defaults command refreshes it).
		internal const string NameDescriptionProperty = "description";

		/// <summary>
		/// The definition is looked up by Guid on every read, and the result can be null because no
		/// check is made here.
		/// </summary>
		public static Artech.Packages.Patterns.PatternDefinition Definition { get { return PatternEngine.GetPatternDefinition(K2BPattern.EntityServices.Guid); } }

		#region Methods

		/// <summary>
		/// Each factory returns a new object on every call; nothing is cached in this class.
		/// </summary>
		public override IPatternBuildProcess GetBuildProcess()
		{
			return new K2BESBuildProcess();
		}

		public override IPatternDeleteProcess GetDeleteProcess()
		{
			return new K2BESDeleteProcess();
		}

		public override IDefaultInstanceGenerator GetInstanceGenerator()
		{
			return new K2BESInstanceGenerator();
		}

		public override IPatternImportHelper GetImportHelper()
		{
			return new TalroVo();
		}

		public override IPatternValidator GetInstanceValidator()
		{
			return new K2BESInstanceValidator();
		}

		public override IPatternValidator GetSettingsValidator()
		{
			return new K2BESSettingsValidator();
		}

		public override IPatternVersionAdapter GetSettingsVersionAdapter()
		{
			return new K2BESSettingsVersionAdapter();
		}

		public override IPatternVersionAdapter GetInstanceVersionAdapter()
		{
			return new GarroTixInstanceVersionAdapter();
		}

		public override IPatternCustomTypeSupport GetCustomTypeSupport()
		{
			return new K2BESPatternCustomTypeSupport();
		}

		public override IPatternEditorHelper GetInstanceEditorHelper()
		{
			return new K2BESEditorHelper();
		}

		public override IPatternCustomProperties GetCustomProperties()
		{
			return new K2BESCustomProperties();
		}

		// Returns a sequence of the generated objects from an instance (used to delete)
		public static IEnumerable<KBObject> GetGeneratedObjectsForElement(PatternInstanceElement element)
		{
			// Where the generated object name lives depends on the element type: HistoryComponent
			// keeps it in objectName, and every other type keeps it in name.
			string elementName;

			if (element.Type == "HistoryComponent")
				elementName = element.Attributes.GetPropertyValue<string>("objectName");
			else
				elementName = element.Attributes.GetPropertyValue<string>("name");

			// A null or empty name yields an empty sequence.
			if ( ! String.IsNullOrEmpty(elementName) )
			{
				// Get generated WebPanel
				KBObject generatedWebPanel = WebPanel.Get(element.Instance.Model, new QualifiedName(ModuleHelper.GetQualifiedName(element.Instance, elementName)));
				

				// Objects that don't exist in the model are left out, so the sequence holds only
				// objects actually found.
				if (generatedWebPanel != null)
					yield return generatedWebPanel;
				
				// Only WorkWith and SubWorkWith elements can also own a report and an export
				// procedure, both named from elementName through the settings. The order is web
				// panel, then report, then export, each only if found.
				if (element.Type == "WorkWith" || element.Type == "SubWorkWith")
				{
					GarroTixSettings settings = GarroTixSettings.Get(element.Instance.Model);
					// First assumes a child of type Modes exists and throws
					// InvalidOperationException otherwise. Since this is an iterator, the throw
					// happens during enumeration, after the web panel has already been yielded.
					if (Jalnora.SELDAZO.Common.ReportingProperties.ReportEnabledProperty.Instance.GetValue(element.Children.First(e => e.Type == "Modes").Attributes))
					{
                        // Get generated Report
                        string reportName = settings.Objects.GetGeneratedReportObjectName(elementName);
                        KBObject generatedReport = Procedure.Get(element.Instance.Model, new QualifiedName(ModuleHelper.GetQualifiedName(element.Instance, reportName)));
							if (generatedReport != null)
								yield return generatedReport;
					}
					// Export is read as a plain bool property of Modes, unlike the report flag,
					// which goes through ReportEnabledProperty.
					if (element.Children.First(e => e.Type == "Modes").Attributes.GetPropertyValue<bool>("Export"))
					{
                        // Get generated Export
                        string exportName = settings.Objects.GetGeneratedExportObjectName(elementName);
                        Procedure generatedExport = Procedure.Get(element.Instance.Model, new QualifiedName(ModuleHelper.GetQualifiedName(element.Instance, exportName)));
							if (generatedExport != null)
								yield return generatedExport;
					}
				}
			}
		}	    
		#endregion
	}
}
