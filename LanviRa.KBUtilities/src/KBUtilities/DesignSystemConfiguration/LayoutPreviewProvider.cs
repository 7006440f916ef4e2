/*
 * Renders a design-system preview of a sample layout object as HTML. GetSampleHtml asks
 * GetSampleContent to rebuild the sample as a scratch WebPanel driven by a synthetic
 * EntityServices pattern instance, whose elements are filled with fixed demo data for the object's
 * layout type (Grid, SubWorkWith, Form or EntityManager). Each sample component registered in
 * SampleComponents is rendered the same way, and its MainTable is spliced into the parent form in
 * place of the component placeholder. Typed scratch domains are created on demand and can be
 * removed with DropTmpDomains. The static availableActions set decides which row actions every
 * grid preview gets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using GarmeLin.RaltaVio;
using LanviRa.Resources;
using LanviRa.Utils;
using static LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.Preview;
using KBVariable = Artech.Genexus.Common.Variable;
using WebPanel = Artech.Genexus.Common.Objects.WebPanel;
using Strings = LanviRa.Utils.Strings;
using ConditionsHelper = GarmeLin.SELDAZO.Common.Helpers.ConditionsHelper;
using ControlNames = LanviRa.Utils.ControlNames;
using TransactionElement = GarmeLin.GarroTix.TransactionElement;
using AttributesElement = GarmeLin.GarroTix.AttributesElement;
using AttributesInFormSectionElement = GarmeLin.GarroTix.AttributesInFormSectionElement;
using ActionsElement = GarmeLin.GarroTix.ActionsElement;
using ActionElement = GarmeLin.GarroTix.ActionElement;
using FilterElement = GarmeLin.GarroTix.FilterElement;
using FilterAttributeElement = GarmeLin.GarroTix.FilterAttributeElement;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
    /// <summary>
    /// Works in two stages: GetSampleContent rebuilds the form XML for one object, and
    /// GetSampleHtml merges the components and renders the result through the base class's
    /// GetHtmlBody.
    /// </summary>
    public class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// The set is static, so AddAction and RemoveAction change the grid actions for every
        /// provider instance and for all later previews. AddGridElements creates one grid action
        /// and one same-named variable for each entry.
        /// </summary>
        private static readonly HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };

        /// <summary>
        /// Only the Form layout reads this value. When it is null, the demo form variables keep
        /// their default ReadOnly setting; otherwise each one is forced to this value.
        /// </summary>
        public bool? ReadOnlyVariableInGeneral;

        public LayoutPreviewProvider(KBModel model) : base(model)
        { }

        /// <summary>
        /// Returns the HTML for the whole sample. If reading back a merged form throws, it returns
        /// a red error body instead and stops merging the remaining components.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            var model = sampleWebPanel.Model;

            var xmlDoc = new XmlDocument();
            // The out webPanel is the scratch panel that receives each merged component and is
            // finally passed to GetHtmlBody.
            var mainContent = GetSampleContent(sampleWebPanel, SampleComponents, model, ReadOnlyVariableInGeneral, out var webPanel);
            xmlDoc.LoadXml(mainContent);

            // Entries with no panel, or with no matching placeholder in the main XML, are skipped,
            // and the main form is left as it is.
            foreach (var (controlName, sampleComponent) in SampleComponents)
            {
                if (sampleComponent == null)
                    continue;

                // The placeholder is located through the attribute name that
                // ControlNames.ComponentWebComponent builds from the entry's control name.
                var webComponent = xmlDoc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(controlName) + "']");
                if (webComponent == null)
                    continue;

                var sampleXml = new XmlDocument();
                // The component is rendered with no components of its own, so nesting stops at one
                // level.
                string componentContent = GetSampleContent(sampleComponent, null, model, ReadOnlyVariableInGeneral, out var sampleWPanel);
                sampleXml.LoadXml(componentContent);

                // Only the component's MainTable is imported. A component without one is skipped
                // and its placeholder stays in the output.
                var importedObjectRoot = sampleXml.SelectSingleNode("//table[@controlName='MainTable']");
                if (importedObjectRoot == null)
                    continue;

                // The layout type decides how far FixWebComponentXml descends before it checks for
                // an error viewer.
                var layoutType = sampleComponent.GetPropertyValue<LayoutType_Enum>(LayoutTypePropertyName);
                FixWebComponentXml(layoutType, importedObjectRoot);

                // ImportNode with deep set to true copies the component subtree into xmlDoc's
                // ownership, so it can replace the placeholder node.
                webComponent.ParentNode.ReplaceChild(xmlDoc.ImportNode(importedObjectRoot, true), webComponent);

                // The component's variables must exist in the parent panel; otherwise the merged
                // controls would refer to variables the parent form does not declare.
                Variables.Copy(sampleWPanel.Parts.Get<VariablesPart>(), webPanel.Variables);                
                // The form is rewritten after every component, so each later iteration builds on
                // the already merged XML.
                webPanel.WebForm.EditableContent = xmlDoc.InnerXml;
                try
                {
                    // The getter is read only so that any exception it raises is caught here and
                    // reported in the preview, instead of escaping to the caller.
                    var _ = webPanel.WebForm.EditableContent;
                }
                catch (System.Exception exception)
                {
                    // SecurityElement.Escape replaces XML special characters in the message, so
                    // the text cannot break the returned markup.
                    return $"<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {System.Security.SecurityElement.Escape(exception.Message)}</div></body>";
                }
            }
            return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }
        /// <summary>
        /// Removes an error viewer row from a component subtree before it is shown. For a Form
        /// layout it first descends through a leading row, then a leading cell, then the first
        /// child, and checks that node. The descent only changes which node is examined; the node
        /// imported by the caller is still the MainTable root.
        /// </summary>
        void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            switch (layoutType)
            {
                case LayoutType_Enum.Form:
                    if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
                    {
                        webComponentXml = webComponentXml.ChildNodes[0];
                    }
                    if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
                    {
                        webComponentXml = webComponentXml.ChildNodes[0];
                    }
                    if (webComponentXml.ChildNodes.Count > 0)
                    {
                        webComponentXml = webComponentXml.ChildNodes[0];
                    }
                    break;
                case LayoutType_Enum.SubWorkWith:
                    break;
            }
            // Only the first child is checked, and only if it is a row. An error viewer anywhere
            // inside that row causes the whole row to be dropped.
            if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
            {
                // Removing the ErrorViewer from the preview
                if (webComponentXml.ChildNodes[0].SelectSingleNode(".//errorviewer") != null)
                {
                    webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
                }
            }
        }

        /// <summary>
        /// Builds a scratch WebPanel that copies the sample's variables and form. It then fills a
        /// synthetic pattern instance with demo data for the sample's layout type and runs the
        /// matching preview helper's ApplyWebFormTransformations. The resulting XML is both
        /// returned and stored in the panel's form. An unknown layout type throws. Grid and
        /// SubWorkWith need the object in DesignSystemCfg.Xpz; when it is absent, they return an
        /// error body instead.
        /// </summary>
        private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string ControlName, WebPanel SamplePanel)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            // The copy keeps the sample's Module and Name, so its QualifiedNameString matches the
            // key used for the Xpz lookups below.
            webPanel = new WebPanel(model) { Module = sampleObject.Module, Name = sampleObject.Name };
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
            LayoutType_Enum layoutObjectType = sampleObject.GetPropertyValue<LayoutType_Enum>(LayoutTypePropertyName);

            // The instance's Parent is the scratch panel, and its name is the panel's name plus
            // "Preview". It carries no link to a real transaction.
            var entityServicesInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid)
            {
                Name = $"{webPanel.Name}Preview",
                Parent = webPanel
            };
            var esInstance = new GarroTixInstance(entityServicesInstance);

            TransactionElement transactionElement = esInstance.AddTransaction();
            transactionElement.Transaction = new Transaction(model) { Name = "DummyPreviewTransaction" };
            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;

            const string customerIdAttName = "CustomerId";
            const string customerFirstNameAttName = "CustomerFirstName";
            const string customerLastNameAttName = "CustomerLastName";
            const string customerBirthDateAttName = "CustomerBirthDate";
            const string customerAddedDateAttName = "CustomerAddedDate";
            const string customerIsLocalAttName = "CustomerIsLocal";
            const string customerCommentsAttName = "CustomerComments";

            // Fixed demo fields for the Form layout. The two entries marked NewCell (First Name
            // and Is Local) follow Id and Added respectively. Each field's theme class varies with
            // its data type.
            IEnumerable<(string name, string description, ElementRelativePositionEnum elementRelativePosition, Domain baseOn, string themeClass)> sampleAttributes = new List<(string name, string description, ElementRelativePositionEnum elementRelativePosition, Domain baseOn, string themeClass)>
                {
                    (customerIdAttName, "Id", ElementRelativePositionEnum.NewRow, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                    (customerFirstNameAttName, "First Name", ElementRelativePositionEnum.NewCell, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                    (customerLastNameAttName, "Last Name", ElementRelativePositionEnum.NewRow, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                    (customerBirthDateAttName, "BirthDate", ElementRelativePositionEnum.NewRow, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                    (customerAddedDateAttName, "Added", ElementRelativePositionEnum.NewRow, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                    (customerIsLocalAttName, "Is Local", ElementRelativePositionEnum.NewCell, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                    (customerCommentsAttName, "Comments", ElementRelativePositionEnum.NewRow, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
                };

            EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
            // The caption is given with its own surrounding quotes.
            entityManagerElement.CaptionValue = "\"Valor\"";
            entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
            entityManagerElement.Components.ComponentDistribution = "Cards";

            var componentsElement = entityManagerElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";

            string content;
            // Every branch assigns content or throws, so the assignment after the switch always
            // has a value.
            switch (layoutObjectType)
            {
                case LayoutType_Enum.Grid:
                    {
                        // The work-with element takes its page count from the instance grid
                        // settings and its grid-settings flag from the general settings.
                        var ww = transactionElement.AddWorkWith();
                        ww.Description = "Object description"; //Preview
                        ww.NoResultsLabel = "There are no objects to show.";
                        ww.PageCount = ww.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                        ww.GenerateGridSettings = SELDAZOGeneralSettings.Get(model).GenerateGridSettings;

                        var layoutObject = new WebPanel(model);
                        // The layout is imported from the Xpz by the scratch panel's qualified
                        // name and type, into a fresh WebPanel used only as the preview layout
                        // object.
                        var webPanelXml = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);
                        if (webPanelXml != null)
                        {
                            ImportExport.ImportInObject(webPanelXml.OuterXml, layoutObject);

                            ww.PreviewLayoutObject = new LayoutObject(layoutObject);
                            ww.Attributes = new AttributesElement(model);

                            // Demo actions, columns, filters and their variables are added to the
                            // scratch panel before the helper transforms the form.
                            AddGridElements(webPanel, esInstance, ww);

                            content = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new WorkWithObject(model, ww), esInstance);
                        }
                        else
                        {
                            content = ObjectNotFoundInXpz(webPanel);
                        }
                        break;
                    }
                case LayoutType_Enum.SubWorkWith:
                    {
                        // The same SubWorkWith header used by the EntityManager layout supplies
                        // the grid element here.
                        var ww = AddSubWorkWithHeader(entityManagerElement, model);

                        var layoutObject = new WebPanel(model);
                        var webPanelXml = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);
                        if (webPanelXml != null)
                        {
                            ImportExport.ImportInObject(webPanelXml.OuterXml, layoutObject);

                            // Setting Layout
                            ww.PreviewLayoutObject = new LayoutObject(layoutObject);
                            // Unlike the Grid branch, this AttributesElement is created without
                            // the model.
                            ww.Attributes = new AttributesElement();

                            // Copy the variables
                            Variables.Copy(layoutObject.Variables, webPanel.Variables);

                            AddGridElements(webPanel, esInstance, ww);

                            // Renumbers every variable in order from 100. For example, three
                            // variables end up with Ids 100, 101 and 102, whatever Ids they had
                            // after the copies.
                            int variableId = 100;
                            foreach (KBVariable v in webPanel.Variables.Variables)
                            {
                                v.Id = variableId++;
                            }

                            content = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject(model, ww), esInstance);
                        }
                        else
                        {
                            content = ObjectNotFoundInXpz(webPanel);
                        }
                        break;
                    }
                case LayoutType_Enum.Form:
                    {
                        // The general element comes with the Primary, Secondary and Tertiary
                        // bottom buttons from AddGeneralHeader.
                        var generalElement = AddGeneralHeader(componentsElement);
                        // Update and Delete modes are turned on before AddStandardActions runs, so
                        // the standard actions are generated with these modes in place.
                        generalElement.Modes.Update = true;
                        generalElement.Modes.Delete = true;

                        esInstance.AddStandardActions(generalElement, true);

                        generalElement.ContentInDisplayMode = "Attributes";
                        generalElement.ContentInEditModes = "Attributes";
                        generalElement.Attributes = new AttributesInFormSectionElement();

                        // Each demo field becomes a form-section variable element and also a panel
                        // variable of the same name and domain, so the transformed controls have
                        // variables to bind to.
                        foreach (var (name, description, elementRelativePosition, baseOn, themeClass) in sampleAttributes)
                        {
                            VariableInFormSectionElement variableElement = generalElement.Attributes.AddVariableInFormSection(name);
                            variableElement.Description = description;
                            variableElement.BasedOn = baseOn;
                            variableElement.ElementRelativePosition = elementRelativePosition;
                            variableElement.ThemeClass = themeClass;

                            if (readOnlyVariableInGeneral != null)
                            {
                                variableElement.ReadOnly = readOnlyVariableInGeneral.Value;
                            }
                            Variables.GetOrCreate(name, webPanel.Variables).DomainBasedOn = baseOn;
                        }

                        // The default responsive sizes are computed from the attribute items just
                        // added, so this step must follow the loop. The result is stored as a
                        // string and converted back through K2BESResponsiveSizesConverter.
                        string defaultSizesValue = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, model).ToString();
                        generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)K2BESResponsiveSizesConverter.Instance.ConvertFrom(defaultSizesValue);

                        content = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, generalElement), esInstance);
                        break;
                    }

                case LayoutType_Enum.EntityManager:
                    (string, WebPanel) subSampleWebPanelData = default;
                    // "SubWW" is the Code that AddSubWorkWithHeader assigns. The grid component is
                    // added only when the caller passed a component with that code, and the flag
                    // is also handed to the helper.
                    bool subWorkWithAdded = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", out subSampleWebPanelData);

                    if (subWorkWithAdded)
                    {
                        AddSubWorkWithHeader(entityManagerElement, model);
                    }
                    // The general component is always added here, after the optional grid, without
                    // the Update and Delete modes or the demo fields that the Form layout sets.
                    AddGeneralHeader(componentsElement);

                    content = new EntityManagerPreviewHelper(webPanel, subWorkWithAdded).ApplyWebFormTransformations(new EntityManagerObject(model, entityManagerElement), esInstance);
                    break;

                default:
                    throw new System.Exception($"Unexpected component layout object type '{layoutObjectType}'.");
            }
            // Storing the content here lets the out webPanel carry the transformed form that
            // GetSampleHtml edits and renders.
            webPanel.WebForm.EditableContent = content;
            return content;
        }

        /// <summary>
        /// Logs the missing object as an internal error, then returns the same message as a red
        /// HTML body so that the preview shows it.
        /// </summary>
        private static string ObjectNotFoundInXpz(WebPanel webPanel)
        {
            var errorMessage = $"Object {webPanel.QualifiedNameString} not found in '{DesignSystemCfg.Xpz.FullXpzFileName}'.";
            SELDAZOOutput.InternalError(errorMessage);
            return $"<body><div style=\"color:red; border: red 1px solid\">{errorMessage}</div></body>";
        }

        /// <summary>
        /// Adds a component coded "General" and described as "Form" with three bottom-placed
        /// buttons. The ButtonClass values distinguish primary, secondary and tertiary styling.
        /// </summary>
        private static GeneralElement AddGeneralHeader(ComponentsElement  componentsElement)
        {
            // Adding the General
            var generalElement = componentsElement.AddGeneral("Preview");
            generalElement.Code = "General";
            generalElement.Description = "Form";

            generalElement.Actions = new ActionsElement();
            // Add the three types of actions 
            ActionElement primaryActionElement = new ActionElement("Primary");
            primaryActionElement.Caption = "Primary button";
            primaryActionElement.Layout = "Bottom";
            primaryActionElement.ButtonClass = "LanviRaButton_MainAction";
            generalElement.Actions.Add(primaryActionElement);

            ActionElement secondaryActionElement = new ActionElement("Secondary");
            secondaryActionElement.Caption = "Secondary button";
            secondaryActionElement.Layout = "Bottom";
            secondaryActionElement.ButtonClass = "Button_Standard";
            generalElement.Actions.Add(secondaryActionElement);

            ActionElement tertiaryActionElement = new ActionElement("Tertiary");
            tertiaryActionElement.Caption = "Tertiary button";
            tertiaryActionElement.Layout = "Bottom";
            tertiaryActionElement.ButtonClass = "LanviRaButton_MinimalAction";
            generalElement.Actions.Add(tertiaryActionElement);
            return generalElement;
        }
        private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
        {
            // Adding the SubWW
            var subWorkWithElement = entityManagerElement.Components.AddSubWorkWith();
            subWorkWithElement.Description = "Grid";
            subWorkWithElement.NoResultsLabel = "There are no objects to show.";
            subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWithElement.RelatedTransaction = new Transaction(model) { Name = "DummyRelatedTransaction" };
            subWorkWithElement.Code = "SubWW";
            return subWorkWithElement;
        }

        /// <summary>
        /// Fills a grid element with demo data and creates the matching variables on the panel. It
        /// adds row actions from availableActions, two in-grid actions that always go to the
        /// overflow menu, five columns, a selection checkbox, paging options and two filters.
        /// GetOrCreate reuses a variable that already exists with that name.
        /// </summary>
        private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
        {
            gridElement.Actions = new ActionsElement();

            KBVariable var;
            // Runs in the set's enumeration order. Each action copies its defaults from the
            // instance settings through CopyPropertiesFromSettings.
            foreach (string actionName in availableActions)
            {
                var actionElement = gridElement.Actions.AddAction(actionName);
                esInstance.CopyPropertiesFromSettings(actionElement, gridElement);

                var = Variables.GetOrCreate(actionName, webPanel.Variables);
                // Insert is backed by a character variable; every other action in the set,
                // including any added through AddAction, gets a bitmap variable.
                if (actionName == "Insert")
                {
                    var.Type = eDBType.CHARACTER;
                }
                else
                {
                    var.Type = eDBType.BITMAP;

                }
            }

            // Group action
            var = Variables.GetOrCreate("Action1", webPanel.Variables);
            var.Type = eDBType.CHARACTER;

            // The action is named after its variable, so Action1 and Action2 are each paired with
            // a character variable of the same name.
            ActionElement actionElement1 = gridElement.Actions.AddAction(var.Name);
            actionElement1.Layout = "InGrid";
            actionElement1.MoveToOverflowMenu = "Always";

            var = Variables.GetOrCreate("Action2", webPanel.Variables);
            var.Type = eDBType.CHARACTER;

            ActionElement actionElement2 = gridElement.Actions.AddAction(var.Name);
            actionElement2.Layout = "InGrid";
            actionElement2.MoveToOverflowMenu = "Always";

            // Demo grid columns. Each one gets a variable element, a panel variable with the same
            // domain, and a boolean visibility variable whose name comes from CommonVariable.
            var attributes = new List<(string name, string description, Domain baseOn)>();
            attributes.Add(("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)));
            attributes.Add(("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)));
            attributes.Add(("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)));
            attributes.Add(("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)));
            attributes.Add(("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)));

            // Every column is flagged for use in the work-with and for runtime column selection.
            foreach (var (name, description, baseOn) in attributes)
            {
                var variableElement = gridElement.Attributes.AddVariable(name);
                variableElement.Description = description;
                variableElement.UseInWorkWith = true;
                variableElement.BasedOn = baseOn;
                variableElement.AllowRuntimeColumnSelection = true;
                var = Variables.GetOrCreate(name, webPanel.Variables);
                var.DomainBasedOn = baseOn;

                // Is Visible (may be used in a specific control)
                Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(name), webPanel.Variables).Type = eDBType.BOOLEAN;
            }

            // Selected
            var = Variables.GetOrCreate("Selected", webPanel.Variables);
            // The ControlType property makes Selected render as a checkbox.
            var.Type = eDBType.BOOLEAN;
            var.SetPropertyValue("ControlType", ControlType_Enum.CHECKBOX);

            // Page Options
            gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            // Paging values come straight from the instance grid settings.
            gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;
            gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;
            // The rows-per-page combo variable is created only when the default page options are
            // not blank. Its values come from CommonGridGenerationHelper.
            if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                KBVariable rowsPerPageVar = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
                rowsPerPageVar.Type = eDBType.NUMERIC;
                rowsPerPageVar.SetPropertyValue("ControlType", ControlType_Enum.COMBO);
                rowsPerPageVar.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
            }

            // The generic filter flag is read from the general settings of the panel's model.
            gridElement.Filter = new FilterElement { IncludeGenericFilter = SELDAZOGeneralSettings.Get(webPanel.Model).IncludeGenericFilter };

            // FilterAttribute
            FilterAttributeElement filterAttributeElement = gridElement.Filter.AddFilterAttribute("Name");
            filterAttributeElement.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
            filterAttributeElement.FilterType = "Standard";
            // A fixed demo condition that references the FirstColumn variable.
            filterAttributeElement.Condition = "&FirstColumn like '%';";
            filterAttributeElement.ElementRelativePosition = ElementRelativePositionEnum.NewRow;
            var = Variables.GetOrCreate(filterAttributeElement.Name, webPanel.Variables);
            var.DomainBasedOn = filterAttributeElement.BasedOn as Domain;

            // FilterAttribute - Ranges
            filterAttributeElement = gridElement.Filter.AddFilterAttribute("Age");
            filterAttributeElement.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
            filterAttributeElement.FilterType = "NumericRange";
            // An instance whose name contains "Vertical" places the range filter on a new row; any
            // other instance places it in a new cell.
            filterAttributeElement.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.NewRow : ElementRelativePositionEnum.NewCell;
            // A range filter needs a from variable and a to variable, named through
            // ConditionsHelper and both typed with the filter's numeric domain.
            var = Variables.GetOrCreate(ConditionsHelper.GetFromVariable(filterAttributeElement.Name), webPanel.Variables);
            var.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
            var = Variables.GetOrCreate(ConditionsHelper.GetToVariable(filterAttributeElement.Name), webPanel.Variables);
            var.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
        }

        /// <summary>
        /// One scratch domain per member. DropTmpDomains enumerates every member, so a new member
        /// is also covered by cleanup.
        /// </summary>
        enum DomainTypes
        {
            Numeric,
            Character,
            Varchar,
            Date,
            DateTime,
            Boolean,
            LongVarchar
        }

        /// <summary>
        /// Builds the domain name by prefixing the member name; for example, Date gives
        /// "K2BT_tmpDate".
        /// </summary>
        static string TmpDomainName(DomainTypes type)
        {
            return $"K2BT_tmp{type.ToString()}";
        }
        /// <summary>
        /// Returns the scratch domain for a type from Context.Model, creating and saving it the
        /// first time. Later calls find it by name, so a domain that already exists keeps its
        /// stored type and length.
        /// </summary>
        static Domain GetTmpDomain(DomainTypes type)
        {
            var domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
            {
                return domain;
            }
            // A new domain is sized per type; for example, Numeric has length 10, and DateTime has
            // length 10 with 2 decimals.
            domain = new Domain(Context.Model) { Name = TmpDomainName(type) };
            switch (type)
            {
                case DomainTypes.Numeric:
                    domain.Type = eDBType.NUMERIC;
                    domain.Length = 10;
                    break;
                case DomainTypes.Character:
                    domain.Type = eDBType.CHARACTER;
                    domain.Length = 20;
                    break;
                case DomainTypes.Varchar:
                    domain.Type = eDBType.VARCHAR;
                    domain.Length = 20;
                    break;
                case DomainTypes.Date:
                    domain.Type = eDBType.DATE;
                    domain.Length = 10;
                    break;
                case DomainTypes.DateTime:
                    domain.Type = eDBType.DATETIME;
                    domain.Length = 10;
                    domain.Decimals = 2;
                    break;
                case DomainTypes.Boolean:
                    domain.Type = eDBType.BOOLEAN;
                    break;
                case DomainTypes.LongVarchar:
                    domain.Type = eDBType.LONGVARCHAR;
                    domain.Length = 239;
                    break;
                // Reached only for a value outside the enum. It returns null without saving.
                default:
                    return null;
            }

            // Saving persists the domain in the model, so the lookup above finds it on later
            // calls.
            domain.Save();
            return domain;
        }

        /// <summary>
        /// Deletes all seven scratch domains by name from Context.Model, whether or not this
        /// provider created them.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
            }
        }

        /// <summary>
        /// Adds a name to the shared static set, so every later grid preview by any instance gets
        /// this action. A duplicate name leaves the set unchanged.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Removes a name from the shared static set, including the default Insert, Update and
        /// Delete. An absent name is ignored.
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
