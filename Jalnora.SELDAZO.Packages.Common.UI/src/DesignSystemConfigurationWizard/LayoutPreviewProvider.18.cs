/*
 * Builds the HTML preview of a layout sample by putting together a temporary web panel and a mock
 * work-with setup around it. GetSampleHtml copies the sample's variables and form into a new
 * WebPanel. It then hangs a dummy pattern instance and transaction off that panel and fills a
 * work-with element with fixed captions, actions, three columns and two filters. The layout helper
 * then rewrites the form, and the panel is rendered. AddAction and RemoveAction edit the
 * availableActions collection, which GetSampleHtml reads on each call, so their changes affect the
 * next preview rendered.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.DesignSystemConfiguration;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using Artech.Genexus.Common.Properties;
using System.Runtime.CompilerServices;


namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            var kbModel = sampleObject.Model;
            var webPanel = new WebPanel(kbModel);
            webPanel.Name = sampleObject.Name;
            // Variables and form content are copied so the preview panel starts from the same
            // definitions as the sample before being extended below.
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
            var helper = new LayoutPreviewHelper(webPanel);
            // The pattern instance uses the EntityServices pattern guid and is parented to the
            // preview panel, giving GarroTixInstance an instance to wrap.
            var dummyPattern = new PatternInstance(kbModel, K2BPattern.EntityServices.Guid);
            dummyPattern.Name = webPanel.Name + "Preview";
            dummyPattern.Parent = webPanel;
            var garroTix = new GarroTixInstance(dummyPattern);
            var dummyTransaction = garroTix.AddTransaction();
            dummyTransaction.Transaction = new Jalnora.Genexus.Common.Objects.Transaction(kbModel);
            dummyTransaction.Transaction.Name = "DummyPreviewTransaction";
            var workWithElement = dummyTransaction.AddWorkWith();
            workWithElement.Description = "Object description";
            workWithElement.Caption = "This is the caption";
            workWithElement.NoResultsLabel = "There are no objects to show.";
            // Page count and the grid options below are read from the instance's grid settings, so
            // the preview follows those settings rather than fixed values.
            workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            var sampleObjectWebPanel = new WebPanel(kbModel);
            // The sample's XML is fetched from DesignSystemCfg.Xpz by qualified name and type and
            // imported into a second, separate web panel that serves as the layout object;
            // webPanel remains the panel that is rendered.
            ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, sampleObjectWebPanel);
            workWithElement.PreviewLayoutObject = new LayoutObject(sampleObjectWebPanel);
            var selectedVariable = webPanel.Variables.Add("Selected");
            selectedVariable.Type = eDBType.Boolean;
            selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);
            workWithElement.Actions = new ActionsElement();
            foreach (string action in availableActions)
            {
                var addedAction = workWithElement.Actions.AddAction(action);
                garroTix.CopyPropertiesFromSettings(addedAction, workWithElement);
                // Each action except Insert also gets a BITMAP variable of the same name, e.g.
                // "Delete" adds variable Delete.
                if (action != "Insert") webPanel.Variables.Add(action).Type = eDBType.BITMAP;
            }
            // This one domain is reused by all three columns and both filters.
            var domain = Domain.Get(kbModel, new QualifiedName("GeneXus.Phone"));
            workWithElement.Attributes = new AttributesElement(kbModel);
            workWithElement.Attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            workWithElement.Attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
            workWithElement.Attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;
            // The rows-per-page combo box is added only when PageDefaultOptions is not blank, and
            // its values are built from those options.
            if (!string.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                var rowsPerPageVariable = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
                rowsPerPageVariable.Type = eDBType.NUMERIC;
                rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
            }
            var columnNames = new string[] {"FirstColumn", "SecondColumn", "ThirdColumn"};
            foreach (string column in columnNames)
            {
                var columnVariable = workWithElement.Attributes.AddVariable(column);
                columnVariable.Description = Strings.SplitCamelCase(column);
                columnVariable.UseInWorkWith = true;
                columnVariable.BasedOn = domain;
                columnVariable.AllowRuntimeColumnSelection = true;
                webPanel.Variables.Add(column).Type = eDBType.CHARACTER;
                // The first character of the name returned by the helper is dropped before it is
                // added as a Boolean variable.
                webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(column).Substring(1)).Type = eDBType.Boolean;
            }
            workWithElement.Filter = new FilterElement();
            workWithElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;
            var filterAttribute = workWithElement.Filter.AddFilterAttribute("Name");
            filterAttribute.BasedOn = domain;
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            // The Name filter's condition is a like on &FirstColumn.
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.NoSkip = false;
            webPanel.Variables.Add(filterAttribute.Name).Type = eDBType.CHARACTER;
            filterAttribute = workWithElement.Filter.AddFilterAttribute("Age");
            filterAttribute.BasedOn = domain;
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            // A NumericRange filter needs two numeric variables, one from each of the from and to
            // names derived from "Age".
            filterAttribute.NoSkip = true;
            webPanel.Variables.Add(ConditionsHelper.GetFromVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;
            webPanel.Variables.Add(ConditionsHelper.GetToVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;
            var workWithObject = new WorkWithObject(kbModel, workWithElement);
            // The transformed layout replaces the content copied from the sample earlier, so the
            // rendered form is the helper's output.
            string layout = helper.ApplyWebFormTransformations(workWithObject, garroTix);
            webPanel.WebForm.EditableContent = layout;

            // The last argument is passed as null.
            return GetHtmlBody(webPanel, theme, themeName, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            // Duplicates are ignored, so each action is added to the work-with only once per
            // preview.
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
