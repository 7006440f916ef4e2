/*
 * Renders an HTML preview of a list-page layout for a sample object. It copies the sample's
 * variables and form into a new web panel and builds an in-memory work-with definition with a
 * dummy transaction, actions, three sample columns and two filters. The layout helper then
 * rewrites the panel's form from that definition, and the result is rendered with the given theme.
 * Each element added to the definition gets matching variables on the panel so the rewritten form
 * can bind to them. AddAction and RemoveAction edit the action list that later GetSampleHtml calls
 * iterate over.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;
			WebPanel webPanel = new WebPanel(model);
			webPanel.Name = sampleObject.Name;
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
			// The helper holds this panel, whose form content is replaced at the end with the
			// helper's transformed output.
			LayoutPreviewHelper layoutHelper = new LayoutPreviewHelper(webPanel);

			PatternInstance patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
			// The instance is named after the panel and parented to it, so a sample named
			// "Customers" gives "CustomersPreview".
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			GarroTixInstance instance = new GarroTixInstance(patternInstance);

			TransactionElement transactionElement = instance.AddTransaction();
			transactionElement.Transaction = new Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			WorkWithElement workWith = transactionElement.AddWorkWith();
			workWith.Description = "Object description";
			workWith.Caption = "This is the caption";
			workWith.NoResultsLabel = "There are no objects to show.";
			// These grid settings from the pattern instance also drive the paging values and the
			// rows-per-page variable below.
			SettingsGridElement gridSettings = ((GarroTixInstance)workWith.Instance).Settings.Grid;
			workWith.PageCount = gridSettings.WorkWithGrid.DisplayPageCount;

			WebPanel layoutPanel = new WebPanel(model);
			// A second panel is filled from the stored XML of the sample object and used only as
			// the preview layout object, apart from the working panel.
			ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutPanel);
			workWith.PreviewLayoutObject = new LayoutObject(layoutPanel);

			Jalnora.Genexus.Common.Variable selectedVariable = webPanel.Variables.Add("Selected");
			selectedVariable.Type = (Jalnora.Genexus.Common.eDBType)15;
			selectedVariable.SetPropertyValue("ControlType", (ATT.ControlType_Enum)3);

			workWith.Actions = new ActionsElement();
			foreach (string action in availableActions)
			{
				ActionElement actionElement = workWith.Actions.AddAction(action);
				instance.CopyPropertiesFromSettings(actionElement, workWith);
				// Every action except "Insert" also gets a panel variable with the action's name.
				if (action != "Insert")
				{
					webPanel.Variables.Add(action).Type = (Jalnora.Genexus.Common.eDBType)7;
				}
			}

			Domain phoneDomain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));
			workWith.Attributes = new AttributesElement(model);
			workWith.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			workWith.Attributes.PageOptions = gridSettings.PageDefaultOptions;
			workWith.Attributes.Page = gridSettings.WorkWithGrid.Page;
			// The rows-per-page variable is only added when default page options are set, and its
			// control values are derived from those options.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				Jalnora.Genexus.Common.Variable rowsPerPageVariable = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
				rowsPerPageVariable.Type = (Jalnora.Genexus.Common.eDBType)4;
				rowsPerPageVariable.SetPropertyValue("ControlType", (ATT.ControlType_Enum)0);
				rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
			}

			string[] columns = new string[3]
			{
				"FirstColumn",
				"SecondColumn",
				"ThirdColumn"
			};
			// Each of the three columns adds a grid variable based on the phone domain, a panel
			// variable with the column's name, and a visibility variable whose name has its first
			// character removed.
			for (int index = 0; index < columns.Length; index++)
			{
				string column = columns[index];
				VariableElement variableElement = workWith.Attributes.AddVariable(column);
				variableElement.Description = Strings.SplitCamelCase(column);
				variableElement.UseInWorkWith = true;
				variableElement.BasedOn = phoneDomain;
				variableElement.AllowRuntimeColumnSelection = true;
				webPanel.Variables.Add(column).Type = (Jalnora.Genexus.Common.eDBType)5;
				webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(column).Substring(1)).Type = (Jalnora.Genexus.Common.eDBType)15;
			}

			workWith.Filter = new FilterElement();
			workWith.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement nameFilter = workWith.Filter.AddFilterAttribute("Name");
			nameFilter.BasedOn = phoneDomain;
			nameFilter.Description = Strings.SplitCamelCase(nameFilter.Name);
			nameFilter.FilterType = "Standard";
			// This condition refers to the FirstColumn variable that the column loop added to the
			// panel.
			nameFilter.Condition = "&FirstColumn like '%';";
			nameFilter.NoSkip = false;
			webPanel.Variables.Add(nameFilter.Name).Type = (Jalnora.Genexus.Common.eDBType)5;

			FilterAttributeElement ageFilter = workWith.Filter.AddFilterAttribute("Age");
			ageFilter.BasedOn = phoneDomain;
			ageFilter.Description = Strings.SplitCamelCase(ageFilter.Name);
			ageFilter.FilterType = "NumericRange";
			ageFilter.NoSkip = true;
			// The numeric range filter needs both a from and a to variable on the panel, both
			// derived from the name "Age".
			webPanel.Variables.Add(ConditionsHelper.GetFromVariable(ageFilter.Name)).Type = (Jalnora.Genexus.Common.eDBType)4;
			webPanel.Variables.Add(ConditionsHelper.GetToVariable(ageFilter.Name)).Type = (Jalnora.Genexus.Common.eDBType)4;

			WorkWithObject workWithObject = new WorkWithObject(model, workWith);
			// The form is generated from the finished definition, so every element has to be added
			// before this call.
			string webFormContent = layoutHelper.ApplyWebFormTransformations(workWithObject, instance);
			webPanel.WebForm.EditableContent = webFormContent;
			// Null is passed as the last argument to the base rendering method.
			return GetHtmlBody(webPanel, theme, themeName, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddAction(string actionName)
		{
			// The Contains check keeps the list free of duplicates, so adding the same action
			// twice has no further effect.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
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
