/*
 * Builds an HTML preview of a design-system layout by assembling a throwaway web panel and a
 * work-with definition around a sample object. GetSampleHtml copies the sample into a new WebPanel
 * and attaches an Entity Services pattern instance. It then fills in actions, three grid columns
 * and two filters, adding the matching variables to the panel. Finally it runs the preview form
 * transformations and renders the panel through the base provider. AddAction and RemoveAction edit
 * availableActions, which GetSampleHtml reads on every call, so changes made between calls show in
 * the next preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.DesignSystemConfiguration;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class LayoutPreviewProvider : LanviRa.Utils.Preview.LanviRaPreviewProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			// The cast throws if the sample's model is not a KBModel.
			KBModel model = (KBModel)sampleObject.Model;

			// Later steps add variables and replace the form content on this new panel, not on
			// sampleObject.
			WebPanel objectToPreview = new WebPanel(model);
			objectToPreview.Name = sampleObject.Name;
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), objectToPreview.Variables);
			objectToPreview.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

			LayoutPreviewHelper sampleHelper = new LayoutPreviewHelper(objectToPreview);

			// Create the Entity Services instance
			PatternInstance pi = new PatternInstance(model, K2BPattern.EntityServices.Guid);
			// For a sample named "Customer" the instance becomes "CustomerPreview".
			pi.Name = objectToPreview.Name + "Preview";
			pi.Parent = objectToPreview;
			GarroTixInstance ei = new GarroTixInstance(pi);

			// Add a dummy preview WWP
			TransactionElement dummyPreviewTransaction = ei.AddTransaction();
			dummyPreviewTransaction.Transaction = new Transaction(model);
			dummyPreviewTransaction.Transaction.Name = "DummyPreviewTransaction";
			WorkWithElement wwp = dummyPreviewTransaction.AddWorkWith();

			wwp.Description = "Object description";
			wwp.Caption = "This is the caption";
			wwp.NoResultsLabel = "There are no objects to show.";
			wwp.PageCount = wwp.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

			// Layout object used by the preview
			WebPanel layoutSample = new WebPanel(model);
			// The layout comes from the sample's XML in DesignSystemCfg.Xpz, imported into a
			// second panel separate from objectToPreview.
			LanviRa.Utils.ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutSample);
			wwp.PreviewLayoutObject = new LayoutObject(layoutSample);

			// Variable for Selected property
			var selectedVariable = objectToPreview.Variables.Add("Selected");
			selectedVariable.Type = eDBType.Boolean;
			selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Switch);

			// Actions
			wwp.Actions = new ActionsElement();

			// Each name in availableActions gives one action, in collection order. Every name
			// except "Insert" also gets a VARCHAR variable of the same name on the panel.
			foreach (string actionName in availableActions)
			{
				// Get the action and apply the settings to it
				ActionElement action = wwp.Actions.AddAction(actionName);
				ei.CopyPropertiesFromSettings(action, wwp);

				// Add a variable to the web panel, if necessary
				if (actionName != "Insert")
				{
					objectToPreview.Variables.Add(actionName).Type = eDBType.VARCHAR;
				}
			}

			// This one domain is the BasedOn for all three grid columns and both filters.
			Domain d = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

			// Set up grid
			wwp.Attributes = new AttributesElement(model);

			SettingsGridElement settings = wwp.Instance.Settings.Grid;
			wwp.Attributes.AllowRuntimeColumnSelection = settings.AllowRuntimeColumnSelection;
			wwp.Attributes.PageOptions = settings.PageDefaultOptions;
			wwp.Attributes.Page = settings.WorkWithGrid.Page;

			// The rows-per-page combo box is added only when PageDefaultOptions has non-whitespace
			// text. Null, empty or blank options skip it.
			if (!string.IsNullOrWhiteSpace(settings.PageDefaultOptions))
			{
				var rowsPerPageVariable = objectToPreview.Variables.Add("GridSettingsRowsPerPageVariable");
				rowsPerPageVariable.Type = eDBType.NUMERIC;
				rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
				rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(settings.PageDefaultOptions));
			}

			// Grid columns
			foreach (string columnName in new string[] { "FirstColumn", "SecondColumn", "ThirdColumn" })
			{
				VariableElement column = wwp.Attributes.AddVariable(columnName);
				column.Description = LanviRa.Utils.Strings.SplitCamelCase(columnName);
				column.UseInWorkWith = true;
				column.BasedOn = d;
				column.AllowRuntimeColumnSelection = true;

				// Each column adds two variables: a character value and a Boolean visibility flag.
				// The flag's name is the helper's result with its first character dropped.
				objectToPreview.Variables.Add(columnName).Type = eDBType.CHARACTER;
				objectToPreview.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(columnName).Substring(1)).Type = eDBType.Boolean;
			}

			// Needed for setting default logic
			wwp.Filter = new FilterElement();
			wwp.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement filterAttribute = wwp.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = d;
			filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			// This condition names &FirstColumn, which the column loop has already added as a
			// panel variable.
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.NoSkip = false;
			objectToPreview.Variables.Add(filterAttribute.Name).Type = eDBType.CHARACTER;

			filterAttribute = wwp.Filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = d;
			filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			filterAttribute.NoSkip = true;
			// A NumericRange filter gets two numeric variables, the from and to names from
			// ConditionsHelper, and no variable named "Age" itself.
			objectToPreview.Variables.Add(ConditionsHelper.GetFromVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;
			objectToPreview.Variables.Add(ConditionsHelper.GetToVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;

			// Apply transformations specific to preview
			WorkWithObject workWithObject = new WorkWithObject(model, wwp);
			// This runs last because it reads the actions, columns and filters set above. Its
			// result replaces the panel's form content before rendering.
			string content = (string)sampleHelper.ApplyWebFormTransformations(workWithObject, ei);
			objectToPreview.WebForm.EditableContent = content;

			return base.GetHtmlBody(objectToPreview, theme, themeName, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddAction(string actionName)
		{
			// The Contains check keeps availableActions free of duplicates, so GetSampleHtml never
			// adds the same action twice.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAction(string actionName)
		{
			// Removing a name that is not present does nothing.
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
	}
}
