/*
 * Renders an HTML preview of a design-system layout by building a throwaway web panel from a
 * sample object and filling a pattern work-with description with fixed sample content.
 * GetSampleHtml copies the sample's name, variables and web form into a new web panel and attaches
 * a pattern instance to it. It then describes a dummy transaction's work-with grid with a caption,
 * actions, three columns and two filters, adding a panel variable for each control the layout will
 * reference. The layout helper transforms the web form from that description, and the base
 * provider turns the panel into HTML. AddAction and RemoveAction edit the action names that
 * GetSampleHtml places in the preview, so changes show on the next render.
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
using LanviRa.Utils.Preview;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            KBModel kbModel = (KBModel)sampleObject.Model;

            WebPanel webPanelDataWorkWith = new WebPanel(kbModel);
            webPanelDataWorkWith.Name = sampleObject.Name;
            LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanelDataWorkWith.Variables);
            webPanelDataWorkWith.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            // The helper is bound to this panel, so every variable added to it below is visible
            // when the transformation runs.
            LayoutPreviewHelper layoutHelper = new LayoutPreviewHelper(webPanelDataWorkWith);

            // The pattern instance is parented to the preview panel and named after it. For
            // example, a sample named Customers gives CustomersPreview.
            PatternInstance kb = new PatternInstance(kbModel, K2BPattern.EntityServices.Guid);
            kb.Name = webPanelDataWorkWith.Name + "Preview";
            kb.Parent = webPanelDataWorkWith;
            GarroTixInstance instance = new GarroTixInstance(kb);

            TransactionElement transactionElement = instance.AddTransaction();
            transactionElement.Transaction = new Transaction(kbModel);
            transactionElement.Transaction.Name = "DummyPreviewTransaction";
            WorkWithElement ww = transactionElement.AddWorkWith();

            ww.Description = "Object description";
            ww.Caption = "This is the caption";
            ww.NoResultsLabel = "There are no objects to show.";
            ww.PageCount = ww.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

            WebPanel layoutWebPanel = new WebPanel(kbModel);
            // The layout object is read from the design-system export XML stored for the sample's
            // qualified name and type, and imported into a second, empty web panel.
            LanviRa.Utils.ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutWebPanel);
            ww.PreviewLayoutObject = new LayoutObject(layoutWebPanel);

            // Selected backs a check-box column and goes on the preview panel, not on the layout
            // panel.
            Variable selectedVariable = webPanelDataWorkWith.Variables.Add("Selected");
            selectedVariable.Type = eDBType.Boolean;
            selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Check_Box);

            ww.Actions = new ActionsElement();
            // Each action copies its properties from the instance settings. The Insert action also
            // gets a bitmap variable of the same name.
            foreach (string actionName in availableActions)
            {
                ActionElement action = ww.Actions.AddAction(actionName);
                instance.CopyPropertiesFromSettings(action, ww);
                if (actionName == "Insert")
                    webPanelDataWorkWith.Variables.Add(actionName).Type = eDBType.BITMAP;
            }

            Domain tablet = Domain.Get(kbModel, new QualifiedName("GeneXus.Phone"));

            ww.Attributes = new AttributesElement(kbModel);
            ww.Attributes.AllowRuntimeColumnSelection = ww.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            ww.Attributes.PageOptions = ww.Instance.Settings.Grid.PageDefaultOptions;
            ww.Attributes.Page = ww.Instance.Settings.Grid.WorkWithGrid.Page;

            // The rows-per-page variable is added only when the default page options have text,
            // and its control values are derived from those options.
            if (!string.IsNullOrWhiteSpace(ww.Instance.Settings.Grid.PageDefaultOptions))
            {
                Variable rowsPerPageVariable = webPanelDataWorkWith.Variables.Add("GridSettingsRowsPerPageVariable");
                rowsPerPageVariable.Type = eDBType.NUMERIC;
                rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Edit);
                rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(ww.Instance.Settings.Grid.PageDefaultOptions));
            }

            // Each sample column is a grid variable based on the Phone domain with runtime column
            // selection. The panel gets a varchar of the same name, plus a boolean visibility
            // variable named with the helper's result minus its first character.
            foreach (string branch in new[] { "FirstColumn", "SecondColumn", "ThirdColumn" })
            {
                VariableElement variable = ww.Attributes.AddVariable(branch);
                variable.Description = LanviRa.Utils.Strings.SplitCamelCase(branch);
                variable.UseInWorkWith = true;
                variable.BasedOn = tablet;
                variable.AllowRuntimeColumnSelection = true;

                webPanelDataWorkWith.Variables.Add(branch).Type = eDBType.VARCHAR;
                webPanelDataWorkWith.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(branch).Substring(1)).Type = eDBType.Boolean;
            }

            ww.Filter = new FilterElement();
            ww.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            // Name is a standard filter whose condition reads &FirstColumn. Age is a numeric
            // range, so it needs separate from and to numeric variables instead of one.
            FilterAttributeElement filterName = ww.Filter.AddFilterAttribute("Name");
            filterName.BasedOn = tablet;
            filterName.Description = LanviRa.Utils.Strings.SplitCamelCase(filterName.Name);
            filterName.FilterType = "Standard";
            filterName.Condition = "&FirstColumn like '%';";
            filterName.NoSkip = false;
            webPanelDataWorkWith.Variables.Add(filterName.Name).Type = eDBType.VARCHAR;

            FilterAttributeElement filterAge = ww.Filter.AddFilterAttribute("Age");
            filterAge.BasedOn = tablet;
            filterAge.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAge.Name);
            filterAge.FilterType = "NumericRange";
            filterAge.NoSkip = true;
            webPanelDataWorkWith.Variables.Add(ConditionsHelper.GetFromVariable(filterAge.Name)).Type = eDBType.NUMERIC;
            webPanelDataWorkWith.Variables.Add(ConditionsHelper.GetToVariable(filterAge.Name)).Type = eDBType.NUMERIC;

            // This must run after all variables above exist on the panel. The result replaces the
            // panel's web form before the base class renders the body.
            WorkWithObject workWithObject = new WorkWithObject(kbModel, ww);
            string result = layoutHelper.ApplyWebFormTransformations(workWithObject, instance);

            webPanelDataWorkWith.WebForm.EditableContent = result;
            return base.GetHtmlBody(webPanelDataWorkWith, theme, themeName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            // The Contains check keeps a name from being listed twice, so repeated calls leave a
            // single entry.
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            // Removing a name that is not listed does nothing.
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
    }
}
