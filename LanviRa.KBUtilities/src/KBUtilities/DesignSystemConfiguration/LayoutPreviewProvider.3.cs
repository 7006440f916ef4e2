/*
 * Builds HTML previews of a layout by assembling throwaway web panels from a sample object and
 * rendering them with a given style and color variant. GetSampleHtml runs GetSampleContent on the
 * sample and on each sample component. It then swaps each component placeholder in the sample's
 * form XML for that component's MainTable and merges the component's variables into the main
 * panel. GetSampleContent picks the pattern element from the object's layout type: a work-with, a
 * sub work-with, a general form or an entity manager. It fills that element with fixed sample
 * actions, columns and filters, and a preview helper turns it into form XML. Sample domains are
 * saved into the model by GetTmpDomain and reused by name until DropTmpDomains deletes them, while
 * the grid action set is static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using static LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.K2B.Common.Helpers.Form;
using Artech.Common.Properties;
using LanviRa.Utils.Helpers;
using System.Linq;
using GarmeLin.K2B.Common.CommonElements;
using System.ComponentModel;
using Artech.Common.Framework;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using System.Collections;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
    public partial class LayoutPreviewProvider : BasePreviewProvider
    {

        /// <summary>
        /// Returns the styled HTML body for the sample panel, with each component that can be
        /// matched expanded in place. If reading back the assembled form throws, it returns a red
        /// error body at once and leaves later components unprocessed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            // Every generated panel is built in the sample's model, so the component previews and
            // the main preview share one model.
            KBModel model = sampleWebPanel.Model;
            XmlDocument xmlDoc = new XmlDocument();

            // Builds the main sample's form first; sampleWebPanelForm is the detached panel whose
            // variables and form the loop below keeps extending.
            string modifiedSampleHtml = GetSampleContent(sampleWebPanel, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel sampleWebPanelForm);
            xmlDoc.LoadXml(modifiedSampleHtml);
            // A component is skipped, leaving its placeholder untouched, when it has no web panel,
            // when no placeholder matches it, or when its generated form has no MainTable.
            foreach ((string componentDescription, WebPanel componentWebPanel) in SampleComponents)
            {
                if (componentWebPanel == null)
                    continue;

                // The placeholder is matched on its controlName attribute, whose value
                // ControlNames.ComponentWebComponent derives from the component description.
                XmlNode placeholderComponentNode = xmlDoc.SelectSingleNode(@"//component[@controlName='" + ControlNames.ComponentWebComponent(componentDescription) + @"']");
                if (placeholderComponentNode == null)
                    continue;

                XmlDocument componentWebComponentXmlDoc = new XmlDocument();
                // Components are built with null components of their own, so only one level of
                // nesting is expanded.
                string modifiedComponentHtml = GetSampleContent(componentWebPanel, null, model, ReadOnlyVariableInGeneral, out WebPanel componentWebPanelForm);
                componentWebComponentXmlDoc.LoadXml(modifiedComponentHtml);
                // Only the component's MainTable is carried over; the rest of its generated form
                // is dropped.
                XmlNode componentWebComponentWebForm = componentWebComponentXmlDoc.SelectSingleNode(@"//table[@controlName='MainTable']");
                if (componentWebComponentWebForm == null)
                    continue;

                // Trimming runs on the component's own document before the import, so the imported
                // deep copy already lacks any removed row.
                FixWebComponentXml(componentWebPanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), componentWebComponentWebForm);


                // ImportNode is needed because ReplaceChild rejects a node owned by another
                // XmlDocument; the deep import copies the whole table subtree into the main
                // document.
                placeholderComponentNode.ParentNode.ReplaceChild(xmlDoc.ImportNode(componentWebComponentWebForm, true), placeholderComponentNode);

                //COPY VARIABLES FROM COMPONENT to MAIN WEB PANEL
                Variables.Copy(componentWebPanelForm.Parts.Get<VariablesPart>(), sampleWebPanelForm.Variables);

                //CREATE THE GENERATED COMPONENT WEB PANEL (DONT SAVE IT)
                sampleWebPanelForm.WebForm.EditableContent = xmlDoc.InnerXml;

                // The component's variables have just been copied in and the merged XML stored as
                // the panel's form, so reading EditableContent back lets an error in the assembled
                // form surface here as an exception; the value read is discarded.
                try
                {
                    var form = sampleWebPanelForm.WebForm.EditableContent;
                }
                catch (Exception ex)
                {
                    // The exception message is XML-escaped so it can sit inside the HTML body.
                    return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + System.Security.SecurityElement.Escape(ex.Message) + "</div></body>";
                }
            }

            // Renders the panel as last updated in the loop; if no component was expanded, this is
            // the sample's own generated form from GetSampleContent.
            return GetHtmlBody(sampleWebPanelForm, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Trims a component's MainTable before it is merged. Only the local cursor moves while
        /// descending; the single removal happens at the end, on whichever node the cursor reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            // For SingleTable the cursor enters the first child if it is a row, then its first
            // child if it is a cell, then that node's first child. It stops at any level with no
            // children, so table > row > cell > table ends on the inner table.
            if (layoutType == LayoutType_Enum.SingleTable)
            {
                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
                    webComponentXml = webComponentXml.ChildNodes[0];

                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
                    webComponentXml = webComponentXml.ChildNodes[0];

                if (webComponentXml.ChildNodes.Count > 0)
                    webComponentXml = webComponentXml.ChildNodes[0];
            }

            // The first child is removed when it is a row and the errorviewer query finds a node;
            // the query starts with //, so XPath evaluates it from the document root.
            if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode(@"//errorviewer") != null)
            {
                webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }


        /// <summary>
        /// Builds a detached WebPanel mirroring sampleObject, wraps it in a transient pattern
        /// instance and configures the element matching the object's layout type. It returns the
        /// form XML produced by the matching preview helper and also stores that XML in the out
        /// panel's form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string ComponentDescription, WebPanel ComponentWebPanel)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            // The panel is new and never saved here; it takes the sample's module and name, so its
            // qualified name is the one looked up in DesignSystemCfg.Xpz below.
            WebPanel sampleWebPanelForm = new WebPanel(model) { Module = sampleObject.Module };
            sampleWebPanelForm.Name = sampleObject.Name;
            webPanel = sampleWebPanelForm;

            // Variables and form content come from the sample, so the preview helpers start from
            // the sample's own form and variables.
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), sampleWebPanelForm.Variables);
            sampleWebPanelForm.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            // The layout type is read from the sample object, not from the copy, and selects the
            // switch branch below.
            LayoutType_Enum layoutType = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            // The pattern instance is parented to the detached panel and named after it, e.g. a
            // panel named Customer gives CustomerPreview.
            PatternInstance patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
            patternInstance.Name = webPanel.Name + "Preview";
            patternInstance.Parent = webPanel;
            GarroTixInstance entityServicesInstance = new GarroTixInstance(patternInstance);

            //TRANSACTION
            TransactionElement transactionElement = entityServicesInstance.AddTransaction();
            // The transaction is a new unsaved object named DummyPreviewTransaction, with event
            // subscription and user comments enabled on its element.
            transactionElement.Transaction = new Transaction(model) { Name = "DummyPreviewTransaction" };
            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;

            //FILTERS
            IEnumerable<(string Name, string Description, ElementRelativePositionEnum ElementRelativePosition, Domain Domain, string ThemeClass)> filters =
            new List<(string Name, string Description, ElementRelativePositionEnum ElementRelativePosition, Domain Domain, string ThemeClass)>()
            {
        (Name: "CustomerId", Description: "Id", ElementRelativePosition: ElementRelativePositionEnum.Vertical, Domain: GetTmpDomain(DomainTypes.Numeric), ThemeClass: "Attribute_Trn"),
        (Name: "CustomerFirstName", Description: "First Name", ElementRelativePosition: ElementRelativePositionEnum.Horizontal, Domain: GetTmpDomain(DomainTypes.Character), ThemeClass: "Attribute_Trn"),
        (Name: "CustomerLastName", Description: "Last Name",  ElementRelativePosition: ElementRelativePositionEnum.Vertical, Domain: GetTmpDomain(DomainTypes.Varchar), ThemeClass: "Attribute_Trn"),
        (Name: "CustomerBirthDate", Description: "BirthDate", ElementRelativePosition: ElementRelativePositionEnum.Vertical, Domain: GetTmpDomain(DomainTypes.Date), ThemeClass: "Attribute_TrnDate"),
        (Name: "CustomerAddedDate", Description: "Added", ElementRelativePosition: ElementRelativePositionEnum.Vertical, Domain: GetTmpDomain(DomainTypes.DateTime), ThemeClass: "Attribute_TrnDateTime" ),
        (Name: "CustomerIsLocal", Description: "Is Local", ElementRelativePosition: ElementRelativePositionEnum.Horizontal, Domain: GetTmpDomain(DomainTypes.Boolean), ThemeClass: "Attribute_Trn"),
        (Name: "CustomerComments", Description: "Comments",  ElementRelativePosition: ElementRelativePositionEnum.Vertical, Domain: GetTmpDomain(DomainTypes.LongVarchar), ThemeClass: "Attribute_Trn")
            };

            //ENTITY MANAGER
            EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
            // CaptionValue holds a string literal, so the double quotes are part of the value. The
            // Cards distribution is set twice through the same Components object.
            entityManagerElement.CaptionValue = "\"Valor\"";
            entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
            entityManagerElement.Components.ComponentDistribution = "Cards";
            ComponentsElement componentsElement = entityManagerElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";

            // Each branch below assigns content; the default branch throws instead.
            string content;
            switch (layoutType)
            {
                // Classic previews a work-with grid. Its layout comes from this panel's copy in
                // DesignSystemCfg.Xpz, imported into a fresh panel used as PreviewLayoutObject;
                // when the object is absent, the red not-found body becomes the content.
                case LayoutType_Enum.Classic:
                    {
                        //WORKWITH
                        WorkWithElement workWithElement = transactionElement.AddWorkWith();
                        workWithElement.Description = "Object description";
                        workWithElement.NoResultsLabel = "There are no objects to show.";
                        // Page count and grid settings come from the instance and general
                        // settings, so the preview follows the configured defaults.
                        workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                        workWithElement.GenerateGridSettings = SELDAZOGeneralSettings.Instance.GenerateGridSettings;

                        // Gets necessary data from the current WebPanel to create the dummy web panel that the code will reference
                        WebPanel tableConfigurationPanel = new WebPanel(model);
                        XmlNode xmlNode = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);
                        if (xmlNode != null)
                        {
                            ImportExport.ImportInObject(xmlNode.OuterXml, tableConfigurationPanel);

                            workWithElement.PreviewLayoutObject = new LayoutObject(tableConfigurationPanel);

                            workWithElement.Attributes = new AttributesElement(model);

                            // Runs after Attributes is replaced with a new element, because
                            // AddGridElements adds the sample columns to that element.
                            AddGridElements(webPanel, entityServicesInstance, workWithElement);

                            WorkWithObject workWithObject = new WorkWithObject(model, workWithElement);

                            WorkWithPreviewHelper workWithHelper = new WorkWithPreviewHelper(webPanel);
                            content = workWithHelper.ApplyWebFormTransformations(workWithObject, entityServicesInstance);
                        }
                        else
                        {
                            content = ObjectNotFoundInXpz(webPanel);
                        }
                        break;
                    }

                // Cards previews a sub work-with grid built like Classic. In addition, the
                // imported panel's variables are copied into the preview panel before the grid
                // elements are added.
                case LayoutType_Enum.Cards:
                    {
                        //SUBWORKWITH
                        SubWorkWithElement subWorkWithElement;
                        subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);

                        //TABLE CONFIGURATION
                        // Gets necessary data from the current WebPanel to create the dummy web panel that the code will reference
                        WebPanel tableConfigurationPanel = new WebPanel(model);
                        XmlNode xmlNode = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);
                        if (xmlNode != null)
                        {
                            ImportExport.ImportInObject(xmlNode.OuterXml, tableConfigurationPanel);

                            subWorkWithElement.PreviewLayoutObject = new LayoutObject(tableConfigurationPanel);

                            subWorkWithElement.Attributes = new AttributesElement();
                            Variables.Copy(tableConfigurationPanel.Variables, webPanel.Variables);

                            AddGridElements(webPanel, entityServicesInstance, subWorkWithElement);

                            //avoid messing up other variables id used in the main webpanel by the ProcessedHelper
                            int id = 100;
                            // Every variable on the preview panel, including those just added for
                            // the grid, is renumbered from 100 upward; e.g. three variables get
                            // ids 100, 101 and 102.
                            foreach (Variable variable in webPanel.Variables.Variables)
                            {
                                variable.Id = id++;
                            }

                            SubWorkWithObject workWithObject = new SubWorkWithObject(model, subWorkWithElement);
                            SubWorkWithPreviewHelper workWithHelper = new SubWorkWithPreviewHelper(webPanel);

                            content = workWithHelper.ApplyWebFormTransformations(workWithObject, entityServicesInstance);
                        }
                        else
                        {
                            content = ObjectNotFoundInXpz(webPanel);
                        }
                        break;
                    }

                // SingleTable previews a general form with update and delete modes and the
                // standard actions. It adds one form variable per entry of the filters list, and
                // each entry is also created on the panel with its domain.
                case LayoutType_Enum.SingleTable:
                    {
                        //GENERAL
                        GeneralElement generalElement = AddGeneralHeader(componentsElement);
                        generalElement.Modes.Update = true;
                        generalElement.Modes.Delete = true;

                        //ACTIONS
                        entityServicesInstance.AddStandardActions(generalElement, true);

                        //ATTRIBUTES
                        generalElement.ContentInDisplayMode = "Attributes";
                        generalElement.ContentInEditModes = "Attributes";
                        generalElement.Attributes = new AttributesInFormSectionElement();

                        // The seven entries are added in list order, each keeping its own relative
                        // position and theme class.
                        foreach ((string Name, string Description, ElementRelativePositionEnum ElementRelativePosition, Domain Domain, string ThemeClass) sampleAttribute in filters)
                        {
                            VariableInFormSectionElement variableInForm = generalElement.Attributes.AddVariableInFormSection(sampleAttribute.Name);

                            variableInForm.Description = sampleAttribute.Description;
                            variableInForm.BasedOn = sampleAttribute.Domain;
                            variableInForm.ElementRelativePosition = sampleAttribute.ElementRelativePosition;
                            variableInForm.ThemeClass = sampleAttribute.ThemeClass;

                            // ReadOnly is set only when the caller passes a value; null leaves the
                            // element's default.
                            if (readOnlyVariableInGeneral != null)
                                variableInForm.ReadOnly = (bool)readOnlyVariableInGeneral;

                            Variables.GetOrCreate(sampleAttribute.Name, webPanel.Variables).DomainBasedOn = sampleAttribute.Domain;
                        }

                        // The default responsive sizes are computed for the added attributes,
                        // turned into text and parsed back by the converter into the element's
                        // ResponsiveSizes type.
                        string attributesSectionSizesString = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, model).ToString();

                        generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(attributesSectionSizesString);

                        GeneralPreviewHelper generalHelper = new GeneralPreviewHelper(webPanel);
                        content = generalHelper.ApplyWebFormTransformations(new GeneralObject(model, generalElement), entityServicesInstance);
                        break;
                    }

                // Tabs previews an entity manager. A sub work-with tab is added only when the
                // sample components include one with code SubWW, the code AddSubWorkWithHeader
                // assigns, and the helper is told whether it exists.
                case LayoutType_Enum.Tabs:
                    {
                        bool hasSubWorkWith = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", out var _);
                        if (hasSubWorkWith)
                            AddSubWorkWithHeader(entityManagerElement, model);

                        //GENERAL
                        GeneralElement generalElement = AddGeneralHeader(componentsElement);

                        EntityManagerPreviewHelper entityManagerHelper = new EntityManagerPreviewHelper(webPanel, hasSubWorkWith);
                        content = entityManagerHelper.ApplyWebFormTransformations(new EntityManagerObject(model, entityManagerElement), entityServicesInstance);
                        break;
                    }

                default:
                    // Any other layout type stops the preview with an exception naming the value.
                    throw new Exception(String.Format("Unexpected component layout object type '{0}'.", layoutType));

            }

            // Keeps the out panel's form equal to the returned string; GetSampleHtml renders this
            // panel directly when no component is merged.
            webPanel.WebForm.EditableContent = content;
            return content;
        }

        /// <summary>
        /// Reports that the panel's object is missing from the configured xpz file as an internal
        /// error. It returns the same message as a red HTML body, which is used as the preview
        /// content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ObjectNotFoundInXpz(KBObject webPanel)
        {
            string msg = "Object " + webPanel.QualifiedNameString + " not found in '" + DesignSystemCfg.Xpz.FullXpzFileName + "'.";
            SELDAZOOutput.InternalError(msg, @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.0.1 - Nightbuild\LanviRa\LanviRa.KBUtilities\DesignSystemConfiguration\LayoutPreviewProvider.cs", 258);

            return "<body><div style=\"color:red; border: red 1px solid\">" + msg + "</div></body>";
        }


        /// <summary>
        /// Adds a general element with code General and three bottom actions, Primary, Secondary
        /// and Tertiary, each with its own button class; both the SingleTable and Tabs branches use
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
        {
            //GENERAL
            GeneralElement generalElement = (GeneralElement)componentsElement.AddGeneral("Preview");
            generalElement.Code = "General";
            generalElement.Description = "Form";
            generalElement.Actions = new ActionsElement();
            ActionElement actionElement;

            //ACTIONS
            actionElement = new ActionElement("Primary");
            actionElement.Caption = "Primary button";
            actionElement.Layout = "Bottom";
            actionElement.ButtonClass = "LanviRaButton_MainAction";
            generalElement.Actions.Add(actionElement);

            actionElement = new ActionElement("Secondary");
            actionElement.Caption = "Secondary button";
            actionElement.Layout = "Bottom";
            actionElement.ButtonClass = "Button_Standard";
            generalElement.Actions.Add(actionElement);

            actionElement = new ActionElement("Tertiary");
            actionElement.Caption = "Tertiary button";
            actionElement.Layout = "Bottom";
            actionElement.ButtonClass = "LanviRaButton_MinimalAction";
            generalElement.Actions.Add(actionElement);
            return generalElement;
        }

        /// <summary>
        /// Adds a sub work-with component with a dummy unsaved related transaction; its code SubWW
        /// is what the Tabs branch looks for among the sample components.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
        {
            //SUBWORKWITH
            SubWorkWithElement subWorkWithElement = entityManagerElement.Components.AddSubWorkWith();
            subWorkWithElement.Description = "Grid";
            subWorkWithElement.NoResultsLabel = "There are no objects to show.";
            subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWithElement.RelatedTransaction = new Transaction(model) { Name = "DummyRelatedTransaction" };
            subWorkWithElement.Code = "SubWW";

            return subWorkWithElement;
        }

        /// <summary>
        /// Fills a grid element with sample actions, columns, grid settings and filters, and
        /// creates on the panel each variable those elements name, with matching types or domains.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
        {
            Variable variable;
            FilterAttributeElement filter;

            //ACTIONS
            gridElement.Actions = new ActionsElement();
            // One action is added per name in the shared availableActions set; Insert gets a
            // character variable and every other action a bitmap variable.
            foreach (string actionName in availableActions)
            {
                ActionElement actionElement = gridElement.Actions.AddAction(actionName);
                esInstance.CopyPropertiesFromSettings(actionElement, gridElement);

                variable = Variables.GetOrCreate(actionName, webPanel.Variables);
                if (actionName == "Insert")
                    variable.Type = eDBType.CHARACTER;
                else
                    variable.Type = eDBType.BITMAP;
            }

            ActionElement gridAction;

            // Action1 and Action2 are in-grid actions that are always moved to the overflow menu.
            variable = Variables.GetOrCreate("Action1", webPanel.Variables);
            variable.Type = eDBType.CHARACTER;
            gridAction = gridElement.Actions.AddAction(variable.Name);
            gridAction.Layout = "InGrid";
            gridAction.MoveToOverflowMenu = "Always";

            variable = Variables.GetOrCreate("Action2", webPanel.Variables);
            variable.Type = eDBType.CHARACTER;
            gridAction = gridElement.Actions.AddAction(variable.Name);
            gridAction.Layout = "InGrid";
            gridAction.MoveToOverflowMenu = "Always";

            //GRID CUSTOM VARIABLES
            IEnumerable<(string Name, string Description, Domain Domain)> columns =
            new List<(string Name, string Description, Domain Domain)>()
            {
        (Name: "FirstColumn", Description: "Id", Domain: GetTmpDomain(DomainTypes.Numeric)),
        (Name: "SecondColumn", Description: "Last Name", Domain: GetTmpDomain(DomainTypes.Varchar)),
        (Name: "ThirdColumn", Description: "BirthDate", Domain: GetTmpDomain(DomainTypes.Date)),
        (Name: "CustomerIsLocal", Description: "Is Local", Domain: GetTmpDomain(DomainTypes.Boolean)),
        (Name: "CustomerAddedDate", Description: "Added", Domain: GetTmpDomain(DomainTypes.DateTime))
            };

            // Each of the five columns gets a variable with the column's domain, plus a boolean
            // visibility variable whose name CommonVariable derives from the column name.
            foreach ((string Name, string Description, Domain Domain) column in columns)
            {
                VariableElement variableElement = gridElement.Attributes.AddVariable(column.Name);
                variableElement.Description = column.Description;
                variableElement.UseInWorkWith = true;
                variableElement.BasedOn = column.Domain;
                variableElement.AllowRuntimeColumnSelection = true;

                variable = Variables.GetOrCreate(column.Name, webPanel.Variables);
                variable.DomainBasedOn = column.Domain;

                variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(column.Name), webPanel.Variables);
                variable.Type = eDBType.BOOLEAN;
            }

            // Selected is a boolean variable shown as a check box.
            variable = Variables.GetOrCreate("Selected", webPanel.Variables);
            variable.Type = eDBType.BOOLEAN;
            variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

            //GRID SETTINGS
            gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;
            gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;

            // The rows-per-page combo variable is created only when default page options are set,
            // and its values are derived from that same option string.
            if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
                variable.Type = eDBType.NUMERIC;
                variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
            }

            //FILTERS
            gridElement.Filter = new FilterElement();
            gridElement.Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

            // Name is a standard filter with a like condition on FirstColumn; its description is
            // split from the camel-case name.
            filter = gridElement.Filter.AddFilterAttribute("Name");
            filter.BasedOn = GetTmpDomain(DomainTypes.Character);
            filter.Description = Strings.SplitCamelCase(filter.Name);
            filter.FilterType = "Standard";
            filter.Condition = "&FirstColumn like '%';";
            filter.ElementRelativePosition = ElementRelativePositionEnum.Vertical;

            variable = Variables.GetOrCreate(filter.Name, webPanel.Variables);
            variable.DomainBasedOn = filter.BasedOn as Domain;

            // Age is a numeric range, placed vertically only when the instance name contains
            // Vertical. It needs separate from and to variables, named by ConditionsHelper.
            filter = gridElement.Filter.AddFilterAttribute("Age");
            filter.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filter.Description = Strings.SplitCamelCase(filter.Name);
            filter.FilterType = "NumericRange";
            filter.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Vertical : ElementRelativePositionEnum.Horizontal;

            variable = Variables.GetOrCreate(ConditionsHelper.GetFromVariable(filter.Name), webPanel.Variables);
            variable.DomainBasedOn = filter.BasedOn as Domain;

            variable = Variables.GetOrCreate(ConditionsHelper.GetToVariable(filter.Name), webPanel.Variables);
            variable.DomainBasedOn = filter.BasedOn as Domain;
        }

        /// <summary>
        /// Gives the name shared by GetTmpDomain and DropTmpDomains, e.g. DomainTypes.Date gives
        /// K2BT_tmpDate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string TmpDomainName(DomainTypes type)
        {
            return string.Format("K2BT_tmp{0}", type);
        }

        /// <summary>
        /// Returns the temporary domain for a type from Context.Model, not from a model passed by
        /// the caller, and reuses one already saved under that name. Otherwise it creates one with
        /// a fixed type, length and decimals; a type with no case returns null and nothing is
        /// saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));

            //IF DOMAIN ALREADY EXISTS, IT'LL BE REMOVED ON DROPTMPDOMAINS
            if (domain != null)
                return domain;

            domain = new Domain(Context.Model);
            domain.Name = TmpDomainName(type);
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
                case DomainTypes.LongVarchar:
                    domain.Type = eDBType.LONGVARCHAR;
                    domain.Length = 239;
                    break;
                case DomainTypes.Boolean:
                    domain.Type = eDBType.BOOLEAN;
                    break;
                case DomainTypes.DateTime:
                    domain.Type = eDBType.DATETIME;
                    domain.Length = 10;
                    domain.Decimals = 2;
                    break;
                case DomainTypes.Date:
                    domain.Type = eDBType.DATE;
                    domain.Length = 10;
                    break;
                default:
                    return null;
            }

            // Saving writes the domain into the model, where it stays until DropTmpDomains deletes
            // it.
            domain.Save();

            return domain;
        }

        /// <summary>
        /// Deletes, by name, one temporary domain for each DomainTypes value, using the names
        /// TmpDomainName gives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
            }

        }

        /// <summary>
        /// The action set starts as Insert, Update and Delete and is static, so every instance of
        /// the provider shares it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LayoutPreviewProvider()
        {
            availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
        }

        /// <summary>
        /// Adds a name to the shared set read by AddGridElements; names compare case-sensitively,
        /// and a name already present is left as is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Removes a name from the shared set, so later grid previews of every instance omit that
        /// action; an absent name changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }
    }
}
