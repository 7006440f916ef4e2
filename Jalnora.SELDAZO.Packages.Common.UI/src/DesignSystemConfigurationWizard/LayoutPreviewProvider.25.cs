/*
 * Renders a sample HTML preview of how a work-with list page will look with a chosen layout object
 * and theme. GetSampleHtml builds a throwaway web panel from the sample object, then attaches a
 * pattern instance with a dummy transaction and a work-with element filled with fixed captions,
 * actions, three columns and two filters. Every variable the transformed form can reference is
 * added to the panel, the form is rewritten from the work-with definition, and the panel is
 * rendered with the theme. AddAction and RemoveAction edit the shared action list, so changes only
 * show in the next GetSampleHtml call.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        public override String GetSampleHtml(KBObject sampleObject, Theme theme, String themeName)
        {
            KBModel model = sampleObject.Model;

            WebPanel panel = new WebPanel(model);

            panel.Name = sampleObject.Name;

            // The copied variables and form give the panel the sample object's own controls before
            // the generated parts are added.
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), panel.Variables);

            panel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            LayoutPreviewHelper helper = new LayoutPreviewHelper(panel);

            // The pattern instance is parented to the panel and only feeds the helper, so the
            // sample object is never changed.
            PatternInstance patternInstance = new PatternInstance(model, SELDAZOPattern.EntityServices.Guid);
            patternInstance.Name = panel.Name + "Preview";
            patternInstance.Parent = panel;
            GarroTixInstance instance = new GarroTixInstance(patternInstance);

            TransactionElement transactionElement = instance.AddTransaction();
            transactionElement.Transaction = new Transaction(model);
            transactionElement.Transaction.Name = "DummyPreviewTransaction";
            WorkWithElement workWith = transactionElement.AddWorkWith();

            workWith.Description = "Object description";
            workWith.Caption = "This is the caption";
            workWith.NoResultsLabel = "There are no objects to show.";

            SettingsGridElement gridSettings = workWith.Instance.Settings.Grid;
            // Page count and the grid values below come from the instance's grid settings, so the
            // preview follows the configured defaults.
            workWith.PageCount = gridSettings.WorkWithGrid.DisplayPageCount;

            WebPanel layoutPanel = new WebPanel(model);
            // A second panel is loaded from the exported XML of the sample object and used as the
            // layout source, because panel's form is overwritten at the end.
            ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutPanel);
            workWith.PreviewLayoutObject = new LayoutObject(layoutPanel);

            // The "Selected" checkbox variable is added so a selection column in the transformed
            // form has a variable behind it.
            Variable selectedVariable = panel.Variables.Add("Selected");
            selectedVariable.Type = eDBType.Boolean;
            selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

            workWith.Actions = new ActionsElement();
            // Each action in the list is added in list order. Each one except "Insert" also gets a
            // bitmap variable named after it, for example "Delete" gives a Delete bitmap variable.
            foreach (string actionName in availableActions)
            {
                ActionElement action = workWith.Actions.AddAction(actionName);
                instance.CopyPropertiesFromSettings(action, workWith);
                if (actionName != "Insert")
                {
                    panel.Variables.Add(actionName).Type = eDBType.BITMAP;
                }
            }

            Domain phoneDomain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

            workWith.Attributes = new AttributesElement(model);
            workWith.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            workWith.Attributes.PageOptions = gridSettings.PageDefaultOptions;
            workWith.Attributes.Page = gridSettings.WorkWithGrid.Page;

            // The rows-per-page combo variable is only created when page options are set; a blank
            // or whitespace value skips it.
            if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                Variable rowsPerPageVariable = panel.Variables.Add("GridSettingsRowsPerPageVariable");
                rowsPerPageVariable.Type = eDBType.NUMERIC;
                rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }

            string[] columnNames = new string[] { "FirstColumn", "SecondColumn", "ThirdColumn" };
            foreach (string columnName in columnNames)
            {
                VariableElement column = workWith.Attributes.AddVariable(columnName);
                column.Description = Strings.SplitCamelCase(columnName);
                column.UseInWorkWith = true;
                column.BasedOn = phoneDomain;
                column.AllowRuntimeColumnSelection = true;

                // Each column needs a character variable plus a boolean visibility variable whose
                // name is the helper's name with its first character dropped.
                panel.Variables.Add(columnName).Type = eDBType.CHARACTER;
                panel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(columnName).Substring(1)).Type = eDBType.Boolean;
            }

            workWith.Filter = new FilterElement();
            workWith.Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

            FilterAttributeElement filter = workWith.Filter.AddFilterAttribute("Name");
            filter.BasedOn = phoneDomain;
            filter.Description = Strings.SplitCamelCase(filter.Name);
            filter.FilterType = "Standard";
            // This condition refers to &FirstColumn, which exists because the column loop added
            // that variable.
            filter.Condition = "&FirstColumn like '%';";
            filter.NoSkip = false;
            panel.Variables.Add(filter.Name).Type = eDBType.CHARACTER;

            filter = workWith.Filter.AddFilterAttribute("Age");
            filter.BasedOn = phoneDomain;
            filter.Description = Strings.SplitCamelCase(filter.Name);
            // A numeric range filter uses a from and a to variable instead of one variable named
            // after the filter, so both are declared.
            filter.FilterType = "NumericRange";
            filter.NoSkip = true;
            panel.Variables.Add(ConditionsHelper.GetFromVariable(filter.Name)).Type = eDBType.NUMERIC;
            panel.Variables.Add(ConditionsHelper.GetToVariable(filter.Name)).Type = eDBType.NUMERIC;

            WorkWithObject workWithObject = new WorkWithObject(model, workWith);
            // The transformed form replaces the copied content, so the rendered preview shows the
            // generated work-with layout.
            string webFormContent = helper.ApplyWebFormTransformations(workWithObject, instance);
            panel.WebForm.EditableContent = webFormContent;

            return GetHtmlBody(panel, theme, themeName, null);
        }

        /// <summary>
        /// Duplicates are ignored, so each action name appears at most once.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }
        /// <summary>
        /// Removing a name that is not in the list does nothing.
        /// </summary>
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }
    }
}
