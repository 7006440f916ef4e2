/*
 * Supplies predefined-option behaviour for two pattern elements, a WorkWith element and an
 * EntityManager element, by subclassing PredefinedOptionsController. Each controller keeps the
 * element it was built for and stores the user's choice in its own property of a PatternResult. A
 * preview applies the chosen option to a dummy element made by GarroTixPreviewProvider and renders
 * that, while ApplyOption writes the option into the real element. ControllerHelper holds the
 * style, design-system-family and fallback-preview code both controllers share.
 */
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using K2BESPredefinedOptionGenerator;
using LanviRa.Utils.PredefinedOptionsWizard;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Editor;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using System;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
	/// <summary>
	/// Stateless helpers shared by both controllers, so their style and family lookups read the
	/// same general settings.
	/// </summary>
	public static class ControllerHelper
	{
		/// <summary>
		/// Reads the responsive web theme reference from the model's K2BGeneralSettings, resolves
		/// it to a KB object in the same model, and wraps that object in a StyleObject.
		/// </summary>
		public static StyleObject GetStyleObject(KBModel model)
		{
			return new StyleObject(K2BGeneralSettings.Get(model).GetPropertyValue<KBObjectReference>(PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name).GetKBObject(model));
		}

		public static string GetDesingSystemFamily(KBModel model)
		{
			return PropertiesDefinition.DesignSystemFamilyProperty.Instance.GetValue(K2BGeneralSettings.Get(model)).ToString();
		}

		/// <summary>
		/// Logs the exception against Context.Model, not a model passed in, and returns a fixed
		/// HTML heading to show in place of the preview.
		/// </summary>
		public static string NoPreviewAvaiable(Exception ex)
		{
			ErrorHandler.ExceptionToAllLogs(ex, Context.Model);
			return "<h1> No preview available </h1>";
		}
	}

	public class WorkWithPredefinedOptionsController : PredefinedOptionsController
	{
		private readonly PatternInstanceElement _workWithElement;

		/// <summary>
		/// The base receives the parent of the element's instance, not the element itself; the
		/// element is kept here for previews, applying options and the filter check.
		/// </summary>
		public WorkWithPredefinedOptionsController(KBModel model, PatternInstanceElement  workWithInstanceElement) : base(workWithInstanceElement.Instance.Parent, model)
		{
			_workWithElement = workWithInstanceElement;
		}

		public override StyleObject GetStyleObject()
		{
			return ControllerHelper.GetStyleObject(_workWithElement.Instance.Model); 
		}

		public override string Namespace()
		{
			return "WorkWith";
		}

		public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
		{
			return OptionGenerator.GetWorkWithPredefinedOptionsFromMetadata(m_Model);
		}

		/// <summary>
		/// Expects result to be a PatternResult; this choice goes to SelectedWorkWithOption, kept
		/// apart from the EntityManager choice on the same result.
		/// </summary>
		public override void SetSelectedOption(Result result, string selectedOption)
		{
			(result as PatternResult).SelectedWorkWithOption = selectedOption;
		}

		public override string GetSelectedOption(Result result)
		{
			return (result as PatternResult).SelectedWorkWithOption;
		}

		/// <summary>
		/// The option is applied to a dummy element so the real instance is untouched; a null or
		/// empty option previews the dummy as created. Only the render sits inside the try, so a
		/// failure while creating the dummy or applying the option is not turned into the fallback
		/// HTML.
		/// </summary>
		public override string GetPreviewHtml(Result result, string selectedOption)
		{
			PatternInstanceElement dummyElement = GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(_workWithElement.Instance as PatternInstance, _workWithElement);

			if (!string.IsNullOrEmpty(selectedOption))
			{
				OptionGenerator.ApplyWorkWithPredefinedOption(selectedOption, dummyElement);
			}
			try
			{
				LanviRaPreviewProvider previewProvider = new GridObjectPreviewProvider(dummyElement);
				previewProvider.RefreshContents();
				return previewProvider.PreviewHtml;
			}
			catch (Exception ex)
			{
				return ControllerHelper.NoPreviewAvaiable(ex);
			}
		}

		public void ApplyOption(string optionCode)
		{
			OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, _workWithElement);
		}

		protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
		{
			// Options not flagged ShowOnlyIfHasDetailedFilters are shown regardless; flagged ones
			// appear only when HasDetailedFilters finds at least one filterAttribute.
			return (!(predefinedOption as WorkWithPredefinedOptionMetadata).ShowOnlyIfHasDetailedFilters) || HasDetailedFilters();
		}

		private bool HasDetailedFilters()
		{
			// A missing filter child yields false; otherwise any filterAttribute at any depth
			// below it counts.
			PatternInstanceElement filter = _workWithElement.SelectSingleElement("filter");
			return (filter != null) && filter.SelectElements(".//filterAttribute").Count > 0;
		}
		
		public override string GetDesignSystemFamily()
		{
			return ControllerHelper.GetDesingSystemFamily(m_Model);
		}
	}

	public class EntityManagerPredefinedOptionsController : PredefinedOptionsController
	{
		private readonly PatternInstanceElement _entityManagerElement;

		public EntityManagerPredefinedOptionsController(KBModel model, PatternInstanceElement entityManagerElement) : base(entityManagerElement.Instance.Parent, model)
		{
			_entityManagerElement = entityManagerElement;

		}

		public override string Namespace()
		{
			return "EntityManager";
		}

		public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
		{
			return OptionGenerator.GetEntityManagerPredefinedOptionsFromMetadata(m_Model);
		}

		public override void SetSelectedOption(Result result, string selectedOption)
		{
			(result as PatternResult).SelectedEntityManagerOption = selectedOption;
		}

		public override string GetSelectedOption(Result result)
		{
			return (result as PatternResult).SelectedEntityManagerOption;
		}

		public override string GetPreviewHtml(Result result, string selectedOption)
		{
			PatternInstanceElement dummyElement = GarroTixPreviewProvider.CreateAndGetDummyInstanceElement(_entityManagerElement.Instance as PatternInstance, _entityManagerElement);
			if (!string.IsNullOrEmpty(selectedOption))
			{
				OptionGenerator.ApplyEntityManagerPredefinedOption(selectedOption, dummyElement);
			}

			try
			{
				LanviRaPreviewProvider previewProvider = new EntityManagerPreviewProvider(dummyElement);
				previewProvider.RefreshContents();
				return previewProvider.PreviewHtml;
			}
			catch (Exception ex)
			{
				return ControllerHelper.NoPreviewAvaiable(ex);
			}
		}
		
		public override StyleObject GetStyleObject()
		{
			return ControllerHelper.GetStyleObject(_entityManagerElement.Instance.Model);
		}

		/// <summary>
		/// Unlike GetPreviewHtml, this changes the real EntityManager element kept by the
		/// constructor.
		/// </summary>
		public void ApplyOption(string optionCode)
		{
			OptionGenerator.ApplyEntityManagerPredefinedOption(optionCode, _entityManagerElement);
		}

		protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
		{
			EntityManagerPredefinedOptionsMetadata optionOnlyIf = predefinedOption as EntityManagerPredefinedOptionsMetadata;
			// A threshold of zero or less shows the option unconditionally. Otherwise the count
			// must exceed it: with a threshold of 3, four components show the option and three
			// hide it.
			return (optionOnlyIf.ShowOnlyIfHasMoreThanXComponents <= 0 || GetEntityManagerComponentsCount() > optionOnlyIf.ShowOnlyIfHasMoreThanXComponents);
		}

		private int GetEntityManagerComponentsCount()
		{
			PatternInstanceElement componentList = _entityManagerElement.SelectSingleElement("components");
			// Counts the elements matched by the union of five names, general, historyComponent,
			// paralelTransaction, subWorkWith and userDefined, as one total.
			IEnumerable<PatternInstanceElement> updateComponents = componentList.SelectElements("//general|//historyComponent|//paralelTransaction|//subWorkWith|//userDefined");

			return updateComponents.Count();
		}

		public override string GetDesignSystemFamily()
		{
			return ControllerHelper.GetDesingSystemFamily(m_Model);
		}
	}
}
