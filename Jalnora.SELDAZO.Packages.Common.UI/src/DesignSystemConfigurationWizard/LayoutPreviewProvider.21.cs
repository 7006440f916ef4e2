/*
 * Renders an HTML preview of a design-system layout by building a throwaway web panel from a
 * sample object and attaching a pattern work-with element filled with sample data. GetSampleHtml
 * copies the sample's name, variables and form content into a new panel. It then adds a dummy
 * transaction, the actions, grid settings, three sample columns and two filters, creating a
 * matching panel variable for each. Finally it lets LayoutPreviewHelper rewrite the panel's web
 * form before producing the HTML. AddAction and RemoveAction edit the shared action list, and
 * those edits shape the actions of later previews.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;

			// Later steps add variables to webPanel and replace its form, so the sample object
			// itself is not modified by those calls.
			WebPanel webPanel = new WebPanel(model);
			webPanel.Name = sampleObject.Name;
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

			// The helper is bound to webPanel here but used only at the end, once every sample
			// variable has been added.
			LayoutPreviewHelper helper = new LayoutPreviewHelper(webPanel);

			// The instance name appends "Preview" to the panel name, so a sample named "Customers"
			// yields "CustomersPreview".
			GarroTixInstance panelWithGridInstance = new GarroTixInstance(new PatternInstance(model, K2BPattern.EntityServices.Guid)
			{
				Name = webPanel.Name + "Preview",
				Parent = webPanel
			});

			TransactionElement transactionElement = panelWithGridInstance.AddTransaction();
			transactionElement.Transaction = new Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";

			WorkWithElement workWithElement = (WorkWithElement)transactionElement.AddWorkWith();

			workWithElement.Description = "Object description";
			workWithElement.Caption = "This is the caption";
			workWithElement.NoResultsLabel = "There are no objects to show.";
			workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

			WebPanel previewLayoutPanel = new WebPanel(model);
			// The layout panel is filled from the XML stored in DesignSystemCfg.Xpz for the
			// sample's qualified name and type, not from the copied panel.
			ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, previewLayoutPanel);
			workWithElement.PreviewLayoutObject = new LayoutObject(previewLayoutPanel);

			// Sample variable
			Variable selectedVariable = webPanel.Variables.Add("Selected");
			selectedVariable.Type = eDBType.Boolean;
			selectedVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Checkbox);

			// Sample actions
			workWithElement.Actions = new ActionsElement();

			// Each listed action gets an element with settings copied from the instance. Only
			// "Insert" also gets a VARCHAR panel variable named after it.
			foreach (string actionName in availableActions)
			{
				ActionElement actionElement = (ActionElement)workWithElement.Actions.AddAction(actionName);
				panelWithGridInstance.CopyPropertiesFromSettings(actionElement, workWithElement);

				if (actionName == "Insert")
				{
					Variable actionVariable = webPanel.Variables.Add(actionName);
					actionVariable.Type = eDBType.VARCHAR;
				}
			}

			// The phone domain is the BasedOn value for all three sample columns and both sample
			// filters.
			Domain phoneDomain = (Domain)Domain.Get(model, new QualifiedName("GeneXus.Phone"));

			// Sample grid settings
			workWithElement.Attributes = new AttributesElement(model);
			workWithElement.Attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
			workWithElement.Attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
			workWithElement.Attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;

			// The rows-per-page combo variable is added only when PageDefaultOptions has
			// non-whitespace text. Its values are derived from that same text.
			if (!string.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
			{
				Variable rowsPerPageVariable = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
				rowsPerPageVariable.Type = eDBType.NUMERIC;
				rowsPerPageVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Combo_List);
				rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
			}

			// Sample attributes
			string[] columns = { "FirstColumn", "SecondColumn", "ThirdColumn" };

			// Each column needs a work-with variable element, a CHARACTER panel variable with the
			// same name, and a Boolean visibility variable.
			foreach (string columnName in columns)
			{
				VariableElement columnElement = (VariableElement)workWithElement.Attributes.AddVariable(columnName);
				columnElement.Description = Strings.SplitCamelCase(columnName);
				columnElement.UseInWorkWith = true;
				columnElement.BasedOn = phoneDomain;
				columnElement.AllowRuntimeColumnSelection = true;

				Variable columnVariable = webPanel.Variables.Add(columnName);
				columnVariable.Type = eDBType.CHARACTER;

				// Substring(1) drops the first character of the name returned by the helper before
				// the variable is added.
				Variable isVisibleVariable = webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(columnName).Substring(1));
				isVisibleVariable.Type = eDBType.Boolean;
			}

			// Sample filter attributes
			workWithElement.Filter = new FilterElement();
			workWithElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement filterAttributeElement = (FilterAttributeElement)workWithElement.Filter.AddFilterAttribute("Name");
			filterAttributeElement.BasedOn = phoneDomain;
			filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
			filterAttributeElement.FilterType = "Standard";
			// The condition refers to the FirstColumn variable created in the column loop, so that
			// loop must run first.
			filterAttributeElement.Condition = "&FirstColumn like '%';";
			filterAttributeElement.NoSkip = false;

			Variable filterVariableBase = webPanel.Variables.Add(filterAttributeElement.Name);
			filterVariableBase.Type = eDBType.CHARACTER;

			FilterAttributeElement filterAttributeElement2 = (FilterAttributeElement)workWithElement.Filter.AddFilterAttribute("Age");
			filterAttributeElement2.BasedOn = phoneDomain;
			filterAttributeElement2.Description = Strings.SplitCamelCase(filterAttributeElement2.Name);
			filterAttributeElement2.FilterType = "NumericRange";
			filterAttributeElement2.NoSkip = true;

			// The NumericRange filter on "Age" needs two NUMERIC variables, with from and to names
			// supplied by ConditionsHelper.
			Variable filterVariableFrom = webPanel.Variables.Add(ConditionsHelper.GetFromVariable(filterAttributeElement2.Name));
			filterVariableFrom.Type = eDBType.NUMERIC;

			Variable filterVariableTo = webPanel.Variables.Add(ConditionsHelper.GetToVariable(filterAttributeElement2.Name));
			filterVariableTo.Type = eDBType.NUMERIC;

			// Preview layout configuration.
			WorkWithObject workWithObject = new WorkWithObject(model, workWithElement);
			// This runs after every element and variable exists, so the rewritten form can draw on
			// all of them.
			webPanel.WebForm.EditableContent = helper.ApplyWebFormTransformations(workWithObject, panelWithGridInstance);

			return GetHtmlBody(webPanel, theme, themeName, null);
		}

		/// <summary>
		/// Names already in the list are ignored, so each action is added at most once per preview.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
				availableActions.Add(actionName);
		}

		/// <summary>
		/// Removing a name that is not in the list leaves it unchanged.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
				availableActions.Remove(actionName);
		}
	}
}
