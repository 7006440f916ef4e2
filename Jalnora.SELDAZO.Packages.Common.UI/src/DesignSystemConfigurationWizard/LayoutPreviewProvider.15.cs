/*
 * Builds an HTML preview of a work-with page layout for the design system configuration wizard.
 * GetSampleHtml copies the sample object's variables and web form into a new WebPanel. It then
 * builds a pattern instance with a placeholder transaction and a WorkWith element, filled with
 * sample actions, three grid columns and two filters, and declares the variables those controls
 * need on the panel. Finally it runs the layout transformations and renders the resulting web form
 * through the base class. AddAction and RemoveAction edit the availableActions list, which
 * GetSampleHtml reads on every call, so a change appears in the next preview.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.DesignSystemConfiguration;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(Architecture.Common.Objects.KBObject sampleObject, Jalnora.Genexus.Common.Objects.Theme theme, string themeName)
        {
            // The cast requires the sample object's model to be a KBModel; any other model type
            // throws InvalidCastException here.
            KBModel model = (KBModel)sampleObject.Model;

            WebPanel previewObject = new WebPanel(model);
            previewObject.Name = sampleObject.Name;
            // Copying the sample's variables first means the variables added below extend that
            // set, so controls from the sample's web form still resolve.
            LanviRa.Utils.Variables.Copy(((Jalnora.Architecture.Common.Collections.KBPartCollection<Architecture.Common.Objects.KBObject, Architecture.Common.Objects.KBObjectPart>)sampleObject.Parts).Get<Jalnora.Genexus.Common.Parts.VariablesPart>(), previewObject.Variables);
            previewObject.WebForm.EditableContent = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>)sampleObject.Parts).Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;

            // The helper is bound to previewObject now but is used only at the end, once every
            // variable has been declared.
            LayoutPreviewHelper layoutHelper = new LayoutPreviewHelper(previewObject);

            // Creates the preview object
            Jalnora.Packages.Patterns.Objects.PatternInstance patternInstance = new Jalnora.Packages.Patterns.Objects.PatternInstance(model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
            // For a sample named "Customers", the instance becomes "CustomersPreview", parented to
            // the preview panel.
            patternInstance.Name = previewObject.Name + "Preview";
            patternInstance.Parent = previewObject;
            GarroTixInstance k2bInstance = new GarroTixInstance(patternInstance);

            // The transaction is a placeholder that gives the WorkWith element a parent; only its
            // name is set.
            TransactionElement dummyTransaction = (TransactionElement)k2bInstance.AddTransaction();
            dummyTransaction.Transaction = new Transaction(model);
            dummyTransaction.Transaction.Name = "DummyPreviewTransaction";

            // WorkWith element
            WorkWithElement workWithElement = (WorkWithElement)dummyTransaction.AddWorkWith();
            workWithElement.Description = "Object description";
            workWithElement.Caption = "This is the caption";
            workWithElement.NoResultsLabel = "There are no objects to show.";
            // The page count comes from the instance's grid settings, so the preview follows the
            // configured grid rather than a fixed value.
            workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

            // Get the PreviewLayoutObject layout
            WebPanel previewLayout = new WebPanel(model);
            // The layout object is rebuilt from the XML that DesignSystemCfg.Xpz holds for the
            // same qualified name and type as the sample.
            ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, previewLayout);
            workWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(previewLayout);

            // Selected is a Boolean shown as a check box.
            Variable selectedVariable = (Variable)previewObject.Variables.Add("Selected");
            selectedVariable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
            selectedVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.checkBox);

            workWithElement.Actions = new ActionsElement();
            // Every action except "Insert" also gets a BITMAP variable of the same name; for
            // example, "Delete" yields a Delete variable.
            foreach (string actionName in availableActions)
            {
                ActionElement actionElement = (ActionElement)workWithElement.Actions.AddAction(actionName);
                k2bInstance.CopyPropertiesFromSettings(actionElement, workWithElement);
                if (actionName != "Insert")
                    ((Variable)previewObject.Variables.Add(actionName)).Type = Jalnora.Genexus.Common.eDBType.BITMAP;
            }

            // The phone domain is the BasedOn value for all three columns and both filters.
            Domain phone = Domain.Get(model, new Architecture.Common.Objects.QualifiedName("GeneXus.Phone"));

            workWithElement.Attributes = new AttributesElement(model);
            workWithElement.Attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            workWithElement.Attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
            workWithElement.Attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;

            // The rows-per-page combo variable exists only when PageDefaultOptions is not blank,
            // because its values are derived from that string.
            if (!String.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                Variable variableGridRows = (Variable)previewObject.Variables.Add("GridSettingsRowsPerPageVariable");
                variableGridRows.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                variableGridRows.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.comboBox);
                variableGridRows.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
            }

            // Each column adds a VARCHAR variable and a Boolean visibility variable, giving six
            // variables for these three names.
            string[] columnNames = new string[] { "FirstColumn", "SecondColumn", "ThirdColumn" };
            for (int i = 0; i < columnNames.Length; i++)
            {
                string columnName = columnNames[i];

                VariableElement variableElement = (VariableElement)workWithElement.Attributes.AddVariable(columnName);
                variableElement.Description = Strings.SplitCamelCase(columnName);
                variableElement.UseInWorkWith = true;
                variableElement.BasedOn = phone;
                variableElement.AllowRuntimeColumnSelection = true;

                ((Variable)previewObject.Variables.Add(columnName)).Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
                ((Variable)previewObject.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(columnName).Substring(1))).Type = Jalnora.Genexus.Common.eDBType.Boolean;
            }

            workWithElement.Filter = new FilterElement();
            workWithElement.Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;

            // The Name filter is a standard filter whose condition refers to the FirstColumn
            // variable, and it is backed by a VARCHAR variable called Name.
            FilterAttributeElement attributeElement = (FilterAttributeElement)workWithElement.Filter.AddFilterAttribute("Name");
            attributeElement.BasedOn = phone;
            attributeElement.Description = Strings.SplitCamelCase(attributeElement.Name);
            attributeElement.FilterType = "Standard";
            attributeElement.Condition = "&FirstColumn like '%';";
            attributeElement.NoSkip = false;
            ((Variable)previewObject.Variables.Add(attributeElement.Name)).Type = Jalnora.Genexus.Common.eDBType.VARCHAR;

            // A NumericRange filter needs two bounds, so Age adds two NUMERIC variables, named by
            // ConditionsHelper's From and To helpers.
            attributeElement = (FilterAttributeElement)workWithElement.Filter.AddFilterAttribute("Age");
            attributeElement.BasedOn = phone;
            attributeElement.Description = Strings.SplitCamelCase(attributeElement.Name);
            attributeElement.FilterType = "NumericRange";
            attributeElement.NoSkip = true;
            ((Variable)previewObject.Variables.Add(ConditionsHelper.GetFromVariable(attributeElement.Name))).Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
            ((Variable)previewObject.Variables.Add(ConditionsHelper.GetToVariable(attributeElement.Name))).Type = Jalnora.Genexus.Common.eDBType.NUMERIC;

            WorkWithObject workWithObject = new WorkWithObject(model, workWithElement);
            string generatedWebform = layoutHelper.ApplyWebFormTransformations(workWithObject, k2bInstance);
            // The generated web form replaces the content copied from the sample, so this step
            // must come after all variables are declared.
            previewObject.WebForm.EditableContent = generatedWebform;

            // Rendering uses the given theme and theme name, with null passed as the last
            // argument.
            return base.GetHtmlBody(previewObject, theme, themeName, null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            // The Contains check keeps availableActions free of duplicates, so GetSampleHtml adds
            // each action and its variable only once.
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            // Removing an action that is not in the list does nothing.
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
    }
}
