/*
 * Builds an HTML preview of a work-with page layout. GetSampleHtml copies the sample object's
 * variables and web form into a throwaway web panel and builds an in-memory pattern instance
 * around it. That instance holds a dummy transaction and a work-with element with placeholder
 * captions, actions, three grid columns and two filters. It declares on the panel each variable
 * those elements refer to, applies the layout's web form transformations and renders the body with
 * the given theme. AddAction and RemoveAction edit the shared availableActions list, which the
 * next GetSampleHtml call reads.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemConfiguration;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.GarroTix;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		public override string GetSampleHtml(KBObject sampleObject, Jalnora.Genexus.Common.Objects.Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;

			WebPanel previewPanel = new WebPanel(model);
			previewPanel.Name = sampleObject.Name;
			// The panel starts as a copy of the sample's variables and form, so variables the
			// layout already uses are declared before the preview-specific ones are added below.
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), previewPanel.Variables);
			previewPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

			LayoutPreviewHelper layoutPreviewHelper = new LayoutPreviewHelper(previewPanel);

			PatternInstance patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
			patternInstance.Name = previewPanel.Name + "Preview";
			// Parenting the pattern instance to the preview panel ties the generated work-with
			// elements to that panel rather than to the sample object.
			patternInstance.Parent = previewPanel;
			GarroTixInstance instance = new GarroTixInstance(patternInstance);

			TransactionElement transactionElement = instance.AddTransaction();
			transactionElement.Transaction = new Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";

			WorkWithElement workWith = transactionElement.AddWorkWith();
			workWith.Description = "Object description";
			workWith.Caption = "This is the caption";
			workWith.NoResultsLabel = "There are no objects to show.";
			// Page count follows the instance's grid settings, so the preview shows it only when
			// the settings say to.
			workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

			WebPanel layoutPanel = new WebPanel(model);
			// The layout panel is filled from the object XML held by DesignSystemCfg.Xpz, looked
			// up by the sample's qualified name and type, not from the sample's in-memory parts.
			LanviRa.Utils.ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutPanel);
			workWith.PreviewLayoutObject = new LayoutObject(layoutPanel);

			// Boolean variable shown as a radio button, declared so the grid's selection control
			// has a variable to bind to.
			var selectedVariable = previewPanel.Variables.Add("Selected");
			selectedVariable.Type = eDBType.BOOLEAN;
			selectedVariable.SetPropertyValue("ControlType", Properties.ATT.ControlType_Enum.Radio_button);

			workWith.Actions = new ActionsElement();
			foreach (string actionName in availableActions)
			{
				ActionElement actionElement = workWith.Actions.AddAction(actionName);
				instance.CopyPropertiesFromSettings(actionElement, workWith);
				// Every action except Insert gets a same-named VARCHAR variable on the panel;
				// Insert gets none.
				if (actionName != "Insert")
				{
					previewPanel.Variables.Add(actionName).Type = eDBType.VARCHAR;
				}
			}

			Domain phoneDomain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

			SettingsGridElement gridSettings = workWith.Instance.Settings.Grid;
			workWith.Attributes = new AttributesElement(model);
			workWith.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			workWith.Attributes.PageOptions = gridSettings.PageDefaultOptions;
			workWith.Attributes.Page = gridSettings.WorkWithGrid.Page;

			// The rows-per-page combo and its values are added only when default page options are
			// set; a blank or whitespace value leaves the variable undeclared.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				var rowsPerPageVariable = previewPanel.Variables.Add("GridSettingsRowsPerPageVariable");
				rowsPerPageVariable.Type = eDBType.NUMERIC;
				rowsPerPageVariable.SetPropertyValue("ControlType", Properties.ATT.ControlType_Enum.Combo);
				rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
			}

			string[] columns = new string[] { "FirstColumn", "SecondColumn", "ThirdColumn" };
			for (int index = 0; index < columns.Length; index++)
			{
				string column = columns[index];
				VariableElement variableElement = workWith.Attributes.AddVariable(column);
				variableElement.Description = LanviRa.Utils.Strings.SplitCamelCase(column);
				variableElement.UseInWorkWith = true;
				variableElement.BasedOn = phoneDomain;
				variableElement.AllowRuntimeColumnSelection = true;

				previewPanel.Variables.Add(column).Type = eDBType.CHARACTER;
				// The name returned for the column's visibility variable is added without its
				// first character, giving one BOOLEAN per column.
				previewPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(column).Substring(1)).Type = eDBType.BOOLEAN;
			}

			workWith.Filter = new FilterElement();
			workWith.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement filterAttribute = workWith.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = phoneDomain;
			filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			// The filter condition refers to &FirstColumn, which the column loop above has already
			// declared.
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.NoSkip = false;
			previewPanel.Variables.Add(filterAttribute.Name).Type = eDBType.CHARACTER;

			filterAttribute = workWith.Filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = phoneDomain;
			filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			filterAttribute.NoSkip = true;
			// A NumericRange filter needs two variables, a from and a to, both NUMERIC, instead of
			// one variable named after the filter.
			previewPanel.Variables.Add(ConditionsHelper.GetFromVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;
			previewPanel.Variables.Add(ConditionsHelper.GetToVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;

			WorkWithObject workWithObject = new WorkWithObject(model, workWith);
			// The transformed form replaces the content copied from the sample at the start, so
			// the rendered HTML reflects the work-with layout.
			string webFormContent = layoutPreviewHelper.ApplyWebFormTransformations(workWithObject, instance);
			previewPanel.WebForm.EditableContent = webFormContent;

			return GetHtmlBody(previewPanel, theme, themeName, null);
		}

		public void AddAction(string actionName)
		{
			// Duplicate names are ignored, so each action is added to the preview at most once.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		public void RemoveAction(string actionName)
		{
			// Removing a name that is not in the list does nothing.
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
	}
}
