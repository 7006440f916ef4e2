/*
 * Builds an in-memory preview of a design system layout for the wizard. It copies the edited
 * object into a new web panel, then hangs a pattern instance, a transaction with a fixed name and
 * a Work With element off that panel, filling the Work With with sample captions, actions, three
 * grid columns and two filters. The layout imported from the design system export is attached to
 * the Work With. The layout helper then turns everything into web form HTML, and the base provider
 * renders the panel with the chosen theme. AddAction and RemoveAction edit the list of action
 * names that the next GetSampleHtml call turns into actions.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemConfiguration;
using Jalnora.SELDAZO.Common.Entities;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        #region Methods
        /// <summary>
        /// Gets the sample HTML.
        /// </summary>
        /// <param name="sampleObject">Object being edited in the wizard.</param>
        /// <param name="theme">Theme.</param>
        /// <param name="themeName">Theme name.</param>
        /// <returns>HTML code as a string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            KBModel model = sampleObject.Model;

            // Copy the variables and the form of the sample object into a new panel
            WebPanel samplePanel = new WebPanel(model);
            samplePanel.Name = sampleObject.Name;
            // The preview works on a new panel named like the edited object; every later variable
            // addition and the final form content go to this panel.
            LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), samplePanel.Variables);
            samplePanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            LayoutPreviewHelper layoutHelper = new LayoutPreviewHelper(samplePanel);

            // The pattern instance is parented to the sample panel and wrapped so a transaction
            // and Work With can be attached. Its settings later supply the grid defaults and the
            // action properties.
            PatternInstance instance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
            instance.Name = samplePanel.Name + "Preview";
            instance.Parent = samplePanel;
            GarroTixInstance entityInstance = new GarroTixInstance(instance);

            // Create a new transaction with a preview name.
            TransactionElement previewTransaction = entityInstance.AddTransaction();
            // A new transaction with a fixed name gives the Work With its parent transaction.
            previewTransaction.Transaction = new Transaction(model);
            previewTransaction.Transaction.Name = "DummyPreviewTransaction";

            WorkWithElement sampleWorkWith = (WorkWithElement)(previewTransaction.AddWorkWith());
            sampleWorkWith.Description = "Object description";
            sampleWorkWith.Caption = "This is the caption";
            sampleWorkWith.NoResultsLabel = "There are no objects to show.";

            // Get the grid settings of the instance
            SettingsGridElement gridSettings = sampleWorkWith.Instance.Settings.Grid;
            // Page count here, and page options and page size below, are all read from the
            // instance grid settings.
            sampleWorkWith.PageCount = gridSettings.WorkWithGrid.DisplayPageCount;

            // The layout object comes from the design system export
            WebPanel layoutPanel = new WebPanel(model);
            // The object XML matching the edited object's qualified name and type is read from the
            // design system export and imported into a second, separate panel. That panel, not
            // samplePanel, supplies the preview layout.
            ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutPanel);
            sampleWorkWith.PreviewLayoutObject = new LayoutObject(layoutPanel);

            VariablesPart sampleVars = samplePanel.Variables;

            // Add the standard variables
            Variable selectedVar = sampleVars.Add("Selected");
            selectedVar.Type = Jalnora.Genexus.Common.eDBType.Boolean;
            selectedVar.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

            sampleWorkWith.Actions = new ActionsElement();
            // Each name in the action list becomes an action whose properties are copied from the
            // settings. Every action except "Insert" also gets a VARCHAR variable of the same
            // name. For example, the list "Insert", "Update", "Delete" yields three actions and
            // the variables Update and Delete.
            foreach (string actionName in availableActions)
            {
                // Create the action and include it in the Work With properties
                ActionElement action = sampleWorkWith.Actions.AddAction(actionName);
                entityInstance.CopyPropertiesFromSettings(action, sampleWorkWith);
                if (actionName != "Insert")
                    sampleVars.Add(actionName).Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
            }

            Domain phoneDomain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

            sampleWorkWith.Attributes = new AttributesElement(model);
            sampleWorkWith.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            sampleWorkWith.Attributes.PageOptions = gridSettings.PageDefaultOptions;
            sampleWorkWith.Attributes.Page = gridSettings.WorkWithGrid.Page;

            // The rows-per-page combo box variable is added only when default page options are
            // set, and its values are derived from those options; blank options add no variable.
            if (!String.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                Variable rowsPerPageVar = sampleVars.Add("GridSettingsRowsPerPageVariable");
                rowsPerPageVar.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                rowsPerPageVar.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
                rowsPerPageVar.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }

            string[] columnNames = new string[] { "FirstColumn", "SecondColumn", "ThirdColumn" };

            // Each column is based on the domain looked up above, can be selected at runtime and
            // is backed by two panel variables. One is a CHARACTER variable with the column name;
            // the other is a Boolean whose name is the helper's result with its first character
            // dropped.
            foreach (string columnName in columnNames)
            {
                // Set a variable in the grid and in the panel
                VariableElement column = sampleWorkWith.Attributes.AddVariable(columnName);
                column.Description = Strings.SplitCamelCase(columnName);
                column.UseInWorkWith = true;
                column.BasedOn = phoneDomain;
                column.AllowRuntimeColumnSelection = true;
                sampleVars.Add(columnName).Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
                sampleVars.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(columnName).Substring(1)).Type = Jalnora.Genexus.Common.eDBType.Boolean;
            }

            sampleWorkWith.Filter = new FilterElement();
            sampleWorkWith.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            FilterAttributeElement filterAttribute = sampleWorkWith.Filter.AddFilterAttribute("Name");
            filterAttribute.BasedOn = phoneDomain;
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            // The condition refers to the FirstColumn variable created in the column loop.
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.NoSkip = false;
            sampleVars.Add(filterAttribute.Name).Type = Jalnora.Genexus.Common.eDBType.CHARACTER;

            filterAttribute = sampleWorkWith.Filter.AddFilterAttribute("Age");
            filterAttribute.BasedOn = phoneDomain;
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            filterAttribute.NoSkip = true;
            // A numeric range filter needs two NUMERIC variables, named by the From and To helpers
            // applied to "Age".
            sampleVars.Add(ConditionsHelper.GetFromVariable(filterAttribute.Name)).Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
            sampleVars.Add(ConditionsHelper.GetToVariable(filterAttribute.Name)).Type = Jalnora.Genexus.Common.eDBType.NUMERIC;

            WorkWithObject workWithObject = new WorkWithObject(model, sampleWorkWith);
            // The transformation combines the Work With, carrying its imported layout, with the
            // instance to produce the form HTML.
            string sampleHTML = layoutHelper.ApplyWebFormTransformations(workWithObject, entityInstance);

            // Load the HTML
            samplePanel.WebForm.EditableContent = sampleHTML;
            return GetHtmlBody(samplePanel, theme, themeName, (Jalnora.Architecture.Common.Objects.KBObject)null);
        }

        /// <summary>
        /// Adds an action to the search list
        /// </summary>
        /// <param name="actionName">Name of the action to add</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            // Duplicates are ignored, so adding a name twice still yields a single action in the
            // preview.
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }
        /// <summary>
        /// Removes an action from the search list
        /// </summary>
        /// <param name="actionName">Name of the action to remove</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            // Removing a name that is not in the list does nothing.
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }

        #endregion
    }
}
