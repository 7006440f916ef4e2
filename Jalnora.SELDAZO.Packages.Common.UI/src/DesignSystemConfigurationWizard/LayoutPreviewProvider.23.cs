/*
 * Renders a preview of a sample web panel as HTML, using a theme and the layout chosen in the
 * design system wizard. GetSampleHtml builds a new web panel from the sample's name, variables and
 * form. It attaches a pattern instance with a dummy transaction and a work-with element holding
 * fixed captions, actions, three columns and two filters. Each such element also gets a matching
 * variable on the panel, and the layout helper then rewrites the panel's form before it is
 * rendered. AddAction and RemoveAction edit the action list that GetSampleHtml reads, so they only
 * affect previews built after they are called.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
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

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// Variable types given to the variables added to the preview panel below.
        /// </summary>
        private const eDBType NumericVariableType = (eDBType)4;
        private const eDBType TextVariableType = (eDBType)5;
        private const eDBType ActionVariableType = (eDBType)7;
        private const eDBType FlagVariableType = (eDBType)15;

        /// <summary>
        /// Control types set through the "ControlType" property of the rows-per-page and Selected
        /// variables.
        /// </summary>
        private const ATT.ControlType_Enum RowsPerPageControlType = (ATT.ControlType_Enum)0;
        private const ATT.ControlType_Enum SelectedControlType = (ATT.ControlType_Enum)3;

        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            // The cast requires the sample's model to be a KBModel.
            KBModel kbModel = (KBModel)sampleObject.Model;
            WebPanel objectToPreview = new WebPanel(kbModel);
            objectToPreview.Name = sampleObject.Name;
            // Later steps add variables to this panel and replace its form content, working from
            // the sample's own name, variables and form.
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), objectToPreview.Variables);
            objectToPreview.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
            LayoutPreviewHelper layoutHelper = new LayoutPreviewHelper(objectToPreview);

            // The pattern instance is parented to the preview panel, and state wraps it; state
            // supplies the transaction, the action defaults and, through the cast below, the grid
            // settings.
            PatternInstance previewInstance = new PatternInstance(kbModel, K2BPattern.EntityServices.Guid);
            previewInstance.Name = objectToPreview.Name + "Preview";
            previewInstance.Parent = objectToPreview;
            GarroTixInstance state = new GarroTixInstance(previewInstance);

            TransactionElement transactionElement = state.AddTransaction();
            transactionElement.Transaction = new Transaction(kbModel);
            // The transaction exists only as the parent of the work-with element.
            transactionElement.Transaction.Name = "DummyPreviewTransaction";
            WorkWithElement transaction = transactionElement.AddWorkWith();

            transaction.Description = "Object description";
            transaction.Caption = "This is the caption";
            transaction.NoResultsLabel = "There are no objects to show.";

            // The cast requires the work-with element's instance to be a GarroTixInstance; its
            // grid settings drive page count, column selection and paging below.
            SettingsGridElement gridSettings = ((GarroTixInstance)transaction.Instance).Settings.Grid;
            transaction.PageCount = gridSettings.WorkWithGrid.DisplayPageCount;

            // Apply the layout chosen in the wizard to the preview.
            WebPanel previewLayout = new WebPanel(kbModel);
            // The layout XML is looked up by the sample's qualified name and type, imported into a
            // separate panel, and wrapped as the preview layout.
            ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, previewLayout);
            transaction.PreviewLayoutObject = new LayoutObject(previewLayout);

            // A "Selected" variable with the flag type and the selected control type.
            Variable selectedVariable = objectToPreview.Variables.Add("Selected");
            selectedVariable.Type = FlagVariableType;
            selectedVariable.SetPropertyValue("ControlType", SelectedControlType);

            // The action list is rebuilt from availableActions on every call. Each action takes
            // its defaults from the settings, and every action except "Insert" also gets a
            // same-named variable of the action type.
            transaction.Actions = new ActionsElement();

            foreach (string actionName in availableActions)
            {
                ActionElement action = (ActionElement)transaction.Actions.AddAction(actionName);
                state.CopyPropertiesFromSettings(action, transaction);
                if (actionName != "Insert")
                {
                    objectToPreview.Variables.Add(actionName).Type = ActionVariableType;
                }
            }

            // The phone domain is the base for all three columns and both filters.
            Domain domPhone = Domain.Get(kbModel, new QualifiedName("GeneXus.Phone"));

            transaction.Attributes = new AttributesElement(kbModel);
            transaction.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            transaction.Attributes.PageOptions = gridSettings.PageDefaultOptions;
            transaction.Attributes.Page = gridSettings.WorkWithGrid.Page;

            // The rows-per-page variable is added only when the page default options are not
            // blank; its control values are derived from those options.
            if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                Variable rowsPerPageVariable = objectToPreview.Variables.Add("GridSettingsRowsPerPageVariable");
                rowsPerPageVariable.Type = NumericVariableType;
                rowsPerPageVariable.SetPropertyValue("ControlType", RowsPerPageControlType);
                rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }

            string[] columnNames = { "FirstColumn", "SecondColumn", "ThirdColumn" };
            foreach (string columnName in columnNames)
            {
                // Each column is shown in the work-with, can be toggled at runtime, and gets a
                // text variable of the same name on the panel.
                VariableElement column = (VariableElement)transaction.Attributes.AddVariable(columnName);
                column.Description = Strings.SplitCamelCase(columnName);
                column.UseInWorkWith = true;
                column.BasedOn = domPhone;
                column.AllowRuntimeColumnSelection = true;

                objectToPreview.Variables.Add(columnName).Type = TextVariableType;
                // IsVisible variable
                objectToPreview.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(columnName).Substring(1)).Type = FlagVariableType;
            }

            transaction.Filter = new FilterElement();
            // Whether a generic filter is included comes from the general settings.
            transaction.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            // "Name" is a standard filter whose condition refers to the &FirstColumn variable;
            // NoSkip is false.
            FilterAttributeElement genericAttribute = (FilterAttributeElement)transaction.Filter.AddFilterAttribute("Name");
            genericAttribute.BasedOn = domPhone;
            genericAttribute.Description = Strings.SplitCamelCase(genericAttribute.Name);
            genericAttribute.FilterType = "Standard";
            genericAttribute.Condition = "&FirstColumn like '%';";
            genericAttribute.NoSkip = false;
            objectToPreview.Variables.Add(genericAttribute.Name).Type = TextVariableType;

            // "Age" is a numeric range filter with NoSkip true; its from and to variables are
            // numeric and named by ConditionsHelper.
            FilterAttributeElement firstAttribute = (FilterAttributeElement)transaction.Filter.AddFilterAttribute("Age");
            firstAttribute.BasedOn = domPhone;
            firstAttribute.Description = Strings.SplitCamelCase(firstAttribute.Name);
            firstAttribute.FilterType = "NumericRange";
            firstAttribute.NoSkip = true;
            objectToPreview.Variables.Add(ConditionsHelper.GetFromVariable(firstAttribute.Name)).Type = NumericVariableType;
            objectToPreview.Variables.Add(ConditionsHelper.GetToVariable(firstAttribute.Name)).Type = NumericVariableType;

            WorkWithObject workWithObject = new WorkWithObject(kbModel, transaction);
            // The transformed form replaces the panel's content, and the variables added above sit
            // on this same panel.
            objectToPreview.WebForm.EditableContent = (string)layoutHelper.ApplyWebFormTransformations(workWithObject, state);

            // The last argument passed to GetHtmlBody is null.
            return GetHtmlBody(objectToPreview, theme, themeName, null);
        }

        /// <summary>
        /// Adding a name that is already in the list does nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        /// <summary>
        /// Removing a name that is not in the list does nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
    }
}
