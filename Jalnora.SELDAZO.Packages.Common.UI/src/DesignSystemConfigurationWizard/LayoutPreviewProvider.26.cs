/*
 * Builds the HTML preview of a work-with layout for a sample object. A new web panel takes the
 * sample's variables and web form, and an in-memory pattern instance is parented to it. That
 * instance holds a dummy transaction whose work-with element gets fixed captions, the actions in
 * availableActions, three sample columns and two filters. The layout helper then rewrites the
 * panel's form from that element, and the panel is rendered with the given theme. AddAction and
 * RemoveAction edit availableActions, so they change what the next GetSampleHtml call produces.
 */
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// The sample object itself is never edited: its variables, form content and exported XML
        /// are only read, and all preview state lives in new objects built in the same model.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            KBModel sampleObjectModel = sampleObject.Model;
            WebPanel comboWebPanel = new WebPanel(sampleObjectModel);
            comboWebPanel.Name = sampleObject.Name;
            // comboWebPanel starts with the sample's variables and form; every variable added
            // below joins these, and the form content is replaced at the end with the transformed
            // source.
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), comboWebPanel.Variables);
            comboWebPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
            // The helper is bound to comboWebPanel, so the source it produces later is meant for
            // that panel's form and variables.
            LayoutPreviewHelper layoutHelper = new LayoutPreviewHelper(comboWebPanel);

            PatternInstance patternInstance = new PatternInstance(sampleObjectModel, SELDAZOPattern.EntityServices.Guid);
            // The name reuses the sample's name, so a sample named Customer gives an instance
            // named CustomerPreview.
            patternInstance.Name = comboWebPanel.Name + "Preview";
            patternInstance.Parent = comboWebPanel;
            GarroTixInstance instance = new GarroTixInstance(patternInstance);

            // Add transaction
            var transaction = instance.AddTransaction();
            transaction.Transaction = new Transaction(sampleObjectModel);
            transaction.Transaction.Name = "DummyPreviewTransaction";
            WorkWithElement workWithElement = (WorkWithElement)transaction.AddWorkWith();
            workWithElement.Description = "Object description";
            workWithElement.Caption = "This is the caption";
            workWithElement.NoResultsLabel = "There are no objects to show.";
            // The page count comes from the instance's grid settings rather than a fixed value, so
            // the preview follows the configured grid.
            workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

            // Layout object
            WebPanel sampleWebPanel = new WebPanel(sampleObjectModel);
            // The sample object's XML is looked up by qualified name and type and imported into a
            // second, separate web panel, which becomes the layout object the work-with element
            // previews.
            string workWithXpzStr = DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml;
            ImportExport.ImportInObject(workWithXpzStr, sampleWebPanel);
            workWithElement.PreviewLayoutObject = new LayoutObject(sampleWebPanel);

            Variable selectedVariable = comboWebPanel.Variables.Add("Selected");
            selectedVariable.Type = (eDBType)15;
            selectedVariable.SetPropertyValue("ControlType", (ATT.ControlType_Enum)3);

            // Actions
            workWithElement.Actions = new ActionsElement();
            // Every action gets an element with properties copied from settings, but only actions
            // other than Insert also get a panel variable named after them; for actions Insert and
            // Update, only an Update variable is added.
            foreach (var action in availableActions)
            {
                ActionElement copyFrom = (ActionElement)workWithElement.Actions.AddAction(action);
                instance.CopyPropertiesFromSettings(copyFrom, workWithElement);

                if (action == "Insert")
                {
                    continue;
                }

                comboWebPanel.Variables.Add(action).Type = (eDBType)7;
            }

            // One domain is shared by all three sample columns and both filters below.
            Domain lookupDomain = (Domain)Domain.Get(sampleObjectModel, new QualifiedName("GeneXus.Phone"));

            // Attributes
            workWithElement.Attributes = new AttributesElement(sampleObjectModel);
            workWithElement.Attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            workWithElement.Attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
            workWithElement.Attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;

            // Row settings
            if (!string.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                Variable rowSettingsVariable = comboWebPanel.Variables.Add("GridSettingsRowsPerPageVariable");
                rowSettingsVariable.Type = (eDBType)4;
                rowSettingsVariable.SetPropertyValue("ControlType", (ATT.ControlType_Enum)0);
                rowSettingsVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
            }

            string[] ars = new string[] { "FirstColumn", "SecondColumn", "ThirdColumn" };
            for (var i = 0; i < ars.Length; i++)
            {
                string name = ars[i];
                var attributeElement = workWithElement.Attributes.AddVariable(name);
                attributeElement.Description = Strings.SplitCamelCase(name);
                attributeElement.UseInWorkWith = true;
                attributeElement.BasedOn = lookupDomain;
                attributeElement.AllowRuntimeColumnSelection = true;
                comboWebPanel.Variables.Add(name).Type = (eDBType)5;
                // Each column also gets a visibility variable; the name returned for the column
                // loses its first character before it is added.
                comboWebPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(name).Substring(1)).Type = (eDBType)15;
            }

            // Filter
            workWithElement.Filter = new FilterElement();
            workWithElement.Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;
            FilterAttributeElement filterAtt = (FilterAttributeElement)workWithElement.Filter.AddFilterAttribute("Name");
            filterAtt.BasedOn = lookupDomain;
            filterAtt.Description = Strings.SplitCamelCase(filterAtt.Name);
            filterAtt.FilterType = "Standard";
            // The Name filter's condition refers to the FirstColumn variable added in the loop
            // above.
            filterAtt.Condition = "&FirstColumn like '%';";
            filterAtt.NoSkip = false;
            comboWebPanel.Variables.Add(filterAtt.Name).Type = (eDBType)5;

            filterAtt = (FilterAttributeElement)workWithElement.Filter.AddFilterAttribute("Age");
            filterAtt.BasedOn = lookupDomain;
            filterAtt.Description = Strings.SplitCamelCase(filterAtt.Name);
            filterAtt.FilterType = "NumericRange";
            filterAtt.NoSkip = true;
            // A numeric-range filter needs a from and a to variable, so Age adds two variables
            // instead of one.
            comboWebPanel.Variables.Add(ConditionsHelper.GetFromVariable(filterAtt.Name)).Type = (eDBType)4;
            comboWebPanel.Variables.Add(ConditionsHelper.GetToVariable(filterAtt.Name)).Type = (eDBType)4;

            // Apply layout
            WorkWithObject workWith = new WorkWithObject(sampleObjectModel, workWithElement);
            // The transformed source replaces the panel's form content, so the rendered HTML
            // reflects the work-with layout and not the sample's own form.
            string sourceCode = layoutHelper.ApplyWebFormTransformations(workWith, instance);
            comboWebPanel.WebForm.EditableContent = sourceCode;

            return GetHtmlBody(comboWebPanel, theme, themeName, null);
        }

        #region Add/Remove actions

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            // A name already present is ignored, so repeated calls never add duplicates.
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            // Removing a name that is absent does nothing.
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
        #endregion
    }
}
