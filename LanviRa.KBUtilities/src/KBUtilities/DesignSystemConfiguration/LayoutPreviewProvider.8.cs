/*
 * Builds an HTML preview of a sample web panel laid out in one of four styles: WorkWith,
 * SubWorkWith, General or EntityManager. GetSampleHtml asks GetSampleContent for the host form as
 * XML. It then generates each sample component the same way and splices the component's MainTable
 * into the host in place of its placeholder control. GetSampleContent builds an in-memory web
 * panel with a pattern instance, a dummy transaction and an entity manager, then fills the element
 * tree for the chosen layout and lets the matching preview helper produce the form. Sample
 * attributes use temporary domains that GetTmpDomain saves to the model and DropTmpDomains
 * deletes. The grid action names come from the static availableActions set, which AddAction and
 * RemoveAction change for every later preview.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using GarmeLin.WorkWith.Common.Grid;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using static LanviRa.Utils.DesignSystemCfg.DesignSystemCfg;
using Artech.Genexus.Common.Parts;
using static GarmeLin.K2B.Common.CommonElements.CommonFilterAttribute;
using Artech.Genexus.Common;
using static LanviRa.Utils.Constants;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
    public partial class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// Seeds the static action set once per type. AddGridElements turns each name into a grid
        /// action plus a panel variable, typed CHARACTER for Insert and BITMAP for the rest.
        /// </summary>
        static LayoutPreviewProvider()
        {
            availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
        }

        /// <summary>
        /// Returns an HTML body for the sample. When a component's merged form fails validation, it
        /// returns a red error box instead. The host form is rebuilt after every splice, so each
        /// component is added on top of the ones already merged.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            // The same model is passed to every GetSampleContent call, so the host and its
            // components are built in one KB model.
            KBModel model = (KBModel)sampleWebPanel.Model;

            XmlDocument componentByCode = new XmlDocument();
            WebPanel webPanel;
            // Along with the form XML, the out parameter yields the host web panel that later
            // receives component forms and variables and is rendered at the end.
            componentByCode.LoadXml(GetSampleContent(sampleWebPanel, this.SampleComponents, model, this.ReadOnlyVariableInGeneral, out webPanel));
            // Each entry pairs a control name in the host form with the web panel whose layout
            // should fill it. Entries with a null panel are skipped.
            foreach ((string controlName, WebPanel sampleSetting) in this.SampleComponents)
            {
                // The placeholder is found by the control name that
                // ControlNames.ComponentWebComponent derives from the entry name. If no such
                // component node exists, the entry is ignored.
                if (sampleSetting is not null &&
                    componentByCode.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(controlName) + "']") is XmlNode componentPlaceholder)
                {
                    XmlDocument componentWebPanelXml = new XmlDocument();
                    // Components are generated with no component list of their own, so their forms
                    // are built without nested components.
                    componentWebPanelXml.LoadXml(GetSampleContent(sampleSetting, null, model, this.ReadOnlyVariableInGeneral, out WebPanel componentWebPanel));

                    // Only the component's MainTable is taken. If it is missing, nothing is
                    // spliced and the placeholder stays as it was.
                    if (componentWebPanelXml.SelectSingleNode("//table[@controlName='MainTable']") is XmlNode renderedComponent)
                    {
                        // Trimming depends on the component's own layout type, not the host's.
                        FixWebComponentXml(sampleSetting.GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType"), renderedComponent);
                        // ImportNode with deep copy is needed because the rendered node belongs to
                        // another XmlDocument, and XmlNode.ReplaceChild rejects nodes from a
                        // different document.
                        componentPlaceholder.ParentNode.ReplaceChild(componentByCode.ImportNode(renderedComponent, true), componentPlaceholder);
                        // The spliced controls refer to the component's variables, so those
                        // variables must also exist in the host panel.
                        Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);

                        // Writes the whole merged document back after each splice. The read in the
                        // try block below then surfaces any error the form raises on that content.
                        webPanel.WebForm.EditableContent = componentByCode.InnerXml;
                        try
                        {
                            //Use the exception to validate code
                            string _ = webPanel.WebForm.EditableContent;
                        }
                        catch(Exception ex)
                        {
                            // The exception message is escaped with SecurityElement.Escape before
                            // it goes into the HTML. Returning here stops processing of any
                            // remaining components.
                            return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
                        }
                    }
                }
            }

            // Renders the host panel, which by now holds the merged form and every copied
            // variable.
            return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Select common element
        /// And remove other controls
        /// </summary>
        /// <param name="webComponentXml"></param>
        private void FixWebComponentXml(Constants.LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            // For General layouts, the method steps down from the table into its first row, then
            // that row's first cell, then the cell's first child. The row and cell steps happen
            // only when the names match. Reassigning the parameter changes only which node the
            // check below inspects; the caller keeps the node it passed in.
            if (layoutType == Constants.LayoutType_Enum.General)
            {
                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
                    webComponentXml = webComponentXml.ChildNodes[0];

                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
                    webComponentXml = webComponentXml.ChildNodes[0];

                if (webComponentXml.ChildNodes.Count > 0)
                    webComponentXml = webComponentXml.ChildNodes[0];
            }

            // Because the XPath begins with //, the search covers the whole owning document, not
            // just the first row. The first row is therefore dropped whenever an errorviewer
            // exists anywhere in that document.
            if (webComponentXml.ChildNodes.Count > 0
                && webComponentXml.ChildNodes[0].Name == "row"
                && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") is not null)
            {
                // The parent of that first child is the inspected node itself, so the call removes
                // its leading row.
                webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

        /// <summary>
        /// Builds a throwaway web panel mirroring the sample, configures a K2B entity services
        /// pattern instance for the sample's layout type, and returns the generated form. It also
        /// stores that form in the panel passed back through webPanel. An unrecognised layout type
        /// throws.
        /// </summary>
        private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            // Module and name are copied from the sample so the panel's qualified name matches the
            // object looked up in the XPZ further down.
            webPanel = new WebPanel((KBModel)model)
            {
                Module = sampleObject.Module,
                Name = sampleObject.Name
            };

            // The sample's variables and form are copied first, so the preview helpers start from
            // the sample's own layout.
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            // The sample's LanviRa_LayoutType property selects the switch branch below.
            Constants.LayoutType_Enum layoutType = sampleObject.GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType");
            // The pattern instance is parented to the temporary panel and named after it with a
            // Preview suffix. All element objects below hang off it.
            PatternInstance patternInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid)
            {
                Name = webPanel.Name + "Preview",
                Parent = webPanel
            };

            // Wraps the pattern instance so transactions, actions and settings can be added
            // through one object.
            GarroTixInstance entityServicesInstance = new GarroTixInstance(patternInstance);

            //Add Transaction
            TransactionElement transactionElement = entityServicesInstance.AddTransaction();
            // The transaction only gives the elements an owner; no real transaction is looked up.
            transactionElement.Transaction = new Transaction((KBModel)model)
            {
                Name = "DummyPreviewTransaction"
            };

            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;

            string generatedForm;
            // Sample attributes for the General branch. Each gives the variable name, caption,
            // relative position, domain and theme class. The list is built before the switch, so
            // GetTmpDomain runs for all seven types, fetching or creating those domains whatever
            // the layout.
            var fields = new List<(string Name, string Description, ElementRelativePositionEnum WebLayoutPosition, Domain Domain, string ThemeClass)>
                    {
                        ("CustomerId", "Id", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                        ("CustomerFirstName", "First Name", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                        ("CustomerLastName", "Last Name", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                        ("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                        ("CustomerAddedDate", "Added", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                        ("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                        ("CustomerComments", "Comments", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
                    };

            // Every layout hangs off this entity manager. Its components are placed as cards and
            // generated from the components defined on it.
            EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
            // The caption is stored with its surrounding double quotes.
            entityManagerElement.CaptionValue = "\"Valor\"";
            entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
            entityManagerElement.Components.ComponentDistribution = "Cards";
            ComponentsElement componentsElement = entityManagerElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";

            // Every branch that completes assigns generatedForm. The default branch throws
            // instead.
            switch (layoutType)
            {
                // The WorkWith layout needs the sample's exported definition from the configured
                // XPZ as its layout object. Without it, the form becomes an error box.
                case Constants.LayoutType_Enum.WorkWith:
                    // DEFAULT: this preview should look like the default WorkWith layout
                    WorkWithElement workWithElement = transactionElement.AddWorkWith();
                    workWithElement.Description = "Object description";
                    workWithElement.NoResultsLabel = "There are no objects to show.";
                    // Page count and grid settings come from the pattern's global settings, so the
                    // preview follows them.
                    workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    workWithElement.GenerateGridSettings = SELDAZOGeneralSettings.Instance.GenerateGridSettings;

                    WebPanel exportedWebPanel = new WebPanel((KBModel)model);
                    // The lookup uses the qualified name and type of the temporary panel, which
                    // match the sample's.
                    XmlNode webPanelInfo = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);

                    if (webPanelInfo is not null)
                    {
                        // The exported XML is imported into a fresh panel, so the host panel keeps
                        // the form copied from the sample.
                        ImportExport.ImportInObject(webPanelInfo.OuterXml, exportedWebPanel);

                        workWithElement.PreviewLayoutObject = new LayoutObject(exportedWebPanel);
                        workWithElement.Attributes = new AttributesElement((KBModel)model);

                        // Adds grid actions, columns and filters, and creates the variables they
                        // need in the host panel.
                        AddGridElements(webPanel, entityServicesInstance, workWithElement);
                        WorkWithObject workWithLayoutObject = new WorkWithObject((KBModel)model, workWithElement);
                        WorkWithPreviewHelper previewHelper = new WorkWithPreviewHelper(webPanel);

                        // The helper merges the WorkWith object into the host panel's form and
                        // returns the result.
                        generatedForm = previewHelper.ApplyWebFormTransformations(workWithLayoutObject, entityServicesInstance);
                    }
                    else
                    {
                        generatedForm = ObjectNotFoundInXpz(webPanel);
                    }
                    break;
                // Same flow as WorkWith, but the element is a SubWorkWith component inside the
                // entity manager.
                case Constants.LayoutType_Enum.SubWorkWith:
                    SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);

                    exportedWebPanel = new WebPanel((KBModel)model);
                    webPanelInfo = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);

                    if (webPanelInfo is not null)
                    {
                        ImportExport.ImportInObject(webPanelInfo.OuterXml, exportedWebPanel);

                        subWorkWithElement.PreviewLayoutObject = new LayoutObject(exportedWebPanel);
                        subWorkWithElement.Attributes = new AttributesElement();

                        // Exported variables are copied before the grid variables are created.
                        // GetOrCreate can then reuse names that already exist.
                        Variables.Copy(exportedWebPanel.Variables, webPanel.Variables);
                        AddGridElements(webPanel, entityServicesInstance, subWorkWithElement);

                        // Renumbers all host variables in order from 100 after the merge. With
                        // five variables, for example, the ids become 100 through 104.
                        int varId = 100;
                        foreach (Variable var in webPanel.Variables.Variables)
                            var.Id = varId++;

                        SubWorkWithObject subWwLayoutObject = new SubWorkWithObject((KBModel)model, subWorkWithElement);
                        SubWorkWithPreviewHelper previewHelper = new SubWorkWithPreviewHelper(webPanel);

                        generatedForm = previewHelper.ApplyWebFormTransformations(subWwLayoutObject, entityServicesInstance);
                    }
                    else
                    {
                        generatedForm = ObjectNotFoundInXpz(webPanel);
                    }
                    break;
                // The General layout builds a form section from the fields list rather than a
                // grid, with update and delete modes on.
                case Constants.LayoutType_Enum.General:
                    // General
                    GeneralElement generalElement = AddGeneralHeader(componentsElement);
                    generalElement.Modes.Update = true;
                    generalElement.Modes.Delete = true;

                    // Use default actions
                    entityServicesInstance.AddStandardActions(generalElement, true);

                    // General layout-specific elements
                    generalElement.ContentInDisplayMode = "Attributes";
                    generalElement.ContentInEditModes = "Attributes";
                    generalElement.Attributes = new AttributesInFormSectionElement();

                    // Create and add attributes
                    foreach (var field in fields)
                    {
                        // Each field becomes a form-section variable with the caption, domain,
                        // position and theme class from the list.
                        var fieldElement = generalElement.Attributes.AddVariableInFormSection(field.Name);
                        fieldElement.Description = field.Description;
                        fieldElement.BasedOn = field.Domain;
                        fieldElement.ElementRelativePosition = field.WebLayoutPosition;
                        fieldElement.ThemeClass = field.ThemeClass;
                        // ReadOnly is set only when the caller passed a value. When null, the
                        // element keeps its own default.
                        if (readOnlyVariableInGeneral.HasValue)
                            fieldElement.ReadOnly = readOnlyVariableInGeneral.Value;

                        // Variables in WebPanel.            
                        Variables.GetOrCreate(field.Name, webPanel.Variables).DomainBasedOn = field.Domain;
                    }

                    // Set responsive sizes
                    string defaultResponsiveSizes = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (KBModel)model).ToString();
                    // The default responsive sizes are computed from the section's items as a
                    // string, then parsed back into the typed value through its TypeConverter.
                    generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(defaultResponsiveSizes);

                    // Generate form
                    GeneralObject generalLayoutObject = new GeneralObject((KBModel)model, generalElement);
                    GeneralPreviewHelper generalPreviewHelper = new GeneralPreviewHelper(webPanel);

                    generatedForm = generalPreviewHelper.ApplyWebFormTransformations(generalLayoutObject, entityServicesInstance);
                    break;
                // In the EntityManager layout, the sample components decide whether a SubWorkWith
                // is added next to the General component.
                case Constants.LayoutType_Enum.EntityManager:
                    // Entity Manager
                    (string, WebPanel) subWorkWithPanel = default;
                    // Looks for a component with code SubWW, the same code AddSubWorkWithHeader
                    // assigns. The result is reported as isRelated.
                    bool isRelated = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithPanel);

                    // The SubWorkWith is added only when related, and the helper is told the same
                    // through isRelated. The General component is added in either case.
                    if (isRelated)
                        AddSubWorkWithHeader(entityManagerElement, model);

                    generalElement = AddGeneralHeader(componentsElement);

                    EntityManagerObject entityManagerObject = new EntityManagerObject((KBModel)model, entityManagerElement);
                    EntityManagerPreviewHelper entityManagerPreviewHelper = new EntityManagerPreviewHelper(webPanel, isRelated);

                    generatedForm = entityManagerPreviewHelper.ApplyWebFormTransformations(entityManagerObject, entityServicesInstance);
                    break;
                default:
                    // Any layout type not listed above stops preview generation with this
                    // exception.
                    throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
            }

            // Storing the form makes the panel handed back through webPanel match the returned
            // string.
            webPanel.WebForm.EditableContent = generatedForm;
            return generatedForm;
        }

        /// <summary>
        /// Logs the missing-object message as an internal error and also returns it as a red HTML
        /// box. The message names the object and the XPZ file.
        /// </summary>
        private static string ObjectNotFoundInXpz(object webPanel)
        {
            string msg = "Object " + ((KBObject)webPanel).QualifiedNameString + " not found in '" + DesignSystemCfg.Xpz.FullXpzFileName + "'.";
            SELDAZOOutput.InternalError(msg);
            return "<body><div style=\"color:red; border: red 1px solid\">" + msg + "</div></body>";
        }

        /// <summary>
        /// Adds a General component coded General with a Form caption and three bottom buttons. The
        /// Primary, Secondary and Tertiary buttons each carry their own button class, so all three
        /// styles show in the preview.
        /// </summary>
        private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
        {
            // General
            GeneralElement generalElement = componentsElement.AddGeneral("Preview");
            generalElement.Code = "General";
            generalElement.Description = "Form";

            generalElement.Actions = new ActionsElement();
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

        /// <summary>
        /// Adds a SubWorkWith grid component to the entity manager and gives it a dummy related
        /// transaction. Its code, SubWW, is the one the EntityManager branch searches for.
        /// </summary>
        private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, object model)
        {
            //Sub Work With
            SubWorkWithElement subWorkWithElement = entityManagerElement.Components.AddSubWorkWith();
            subWorkWithElement.Description = "Grid";
            subWorkWithElement.NoResultsLabel = "There are no objects to show.";
            subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWithElement.RelatedTransaction = new Transaction((KBModel)model)
            {
                Name = "DummyRelatedTransaction"
            };
            subWorkWithElement.Code = "SubWW";

            return subWorkWithElement;
        }
        /// <summary>
        /// Fills a grid element with actions, five columns, a selection checkbox, optional paging,
        /// and Name and Age filters. For each of these it creates the matching variable in the web
        /// panel.
        /// </summary>
        private static void AddGridElements(object webPanel, GarroTixInstance esInstance, IGridElement gridElement)
        {
            Variable columnVariable;
            FilterAttributeElement filterAttribute;
            ActionElement actionElement;

            // Grid actions
            gridElement.Actions = new ActionsElement();
            // One grid action per name in the static set, so actions added through AddAction also
            // show up here.
            foreach (string action in availableActions)
            {
                actionElement = (ActionElement)gridElement.Actions.AddAction(action);
                // Each action takes its defaults from the pattern settings for that grid.
                esInstance.CopyPropertiesFromSettings(actionElement, gridElement);

                columnVariable = Variables.GetOrCreate(action, ((WebPanel)webPanel).Variables);
                // Insert gets a CHARACTER variable; every other action gets a BITMAP variable.
                if (action == "Insert")
                    columnVariable.Type = eDBType.CHARACTER;
                else
                    columnVariable.Type = eDBType.BITMAP;
            }

            // Action1 and Action2 are in-grid actions that always go to the overflow menu.
            columnVariable = Variables.GetOrCreate("Action1", ((WebPanel)webPanel).Variables);
            columnVariable.Type = eDBType.CHARACTER;
            actionElement = (ActionElement)gridElement.Actions.AddAction(columnVariable.Name);
            actionElement.Layout = "InGrid";
            actionElement.MoveToOverflowMenu = "Always";

            columnVariable = Variables.GetOrCreate("Action2", ((WebPanel)webPanel).Variables);
            columnVariable.Type = eDBType.CHARACTER;
            actionElement = (ActionElement)gridElement.Actions.AddAction(columnVariable.Name);
            actionElement.Layout = "InGrid";
            actionElement.MoveToOverflowMenu = "Always";

            // Grid columns
            List<(string Name, string Description, Domain Domain)> columns = new List<(string Name, string Description, Domain Domain)>
                    {
                        ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                        ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                        ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                        ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                        ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
                    };

            // Each column gets a grid variable element, a host variable with the column's domain,
            // and a boolean companion variable. That companion is named by
            // CommonVariable.GetIsVisibleVariableNameForVariable.
            foreach (var column in columns)
            {
                VariableElement variableElement = (VariableElement)gridElement.Attributes.AddVariable(column.Name);
                variableElement.Description = column.Description;
                variableElement.UseInWorkWith = true;
                variableElement.BasedOn = column.Domain;
                variableElement.AllowRuntimeColumnSelection = true;

                columnVariable = Variables.GetOrCreate(column.Name, ((WebPanel)webPanel).Variables);
                columnVariable.DomainBasedOn = column.Domain;

                columnVariable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(column.Name), ((WebPanel)webPanel).Variables);
                columnVariable.Type = eDBType.BOOLEAN;
            }

            // The Selected variable is shown as a checkbox.
            columnVariable = Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
            columnVariable.Type = eDBType.BOOLEAN;
            columnVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

            //Grid
            gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            // Paging options and page size are copied from the pattern's grid settings.
            gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;
            gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;

            // The rows-per-page combo variable exists only when default page options are set. Its
            // values are derived from those options.
            if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                columnVariable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
                columnVariable.Type = eDBType.NUMERIC;
                columnVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
                columnVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
            }

            // Add filters
            gridElement.Filter = new FilterElement();
            // Whether the generic filter is included follows the general settings.
            gridElement.Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

            // Name is a standard filter over the first column, captioned through SplitCamelCase. A
            // single word such as Name keeps its spelling.
            filterAttribute = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Name");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.Vertical;

            columnVariable = Variables.GetOrCreate(filterAttribute.Name, ((WebPanel)webPanel).Variables);
            columnVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            // Age is a numeric range filter. It is laid out vertically when the instance name
            // contains Vertical and horizontally otherwise.
            filterAttribute = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Age");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            filterAttribute.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Vertical : ElementRelativePositionEnum.Horizontal;

            // A range filter needs both a from and a to variable. Their names come from
            // Conditions.GetFromVariable and Conditions.GetToVariable.
            columnVariable = Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
            columnVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            columnVariable = Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
            columnVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;
        }

        /// <summary>
        /// Prefixes the enum member name; DomainTypes.Date, for example, gives K2BT_tmpDate.
        /// </summary>
        private static string TmpDomainName(DomainTypes type) => "K2BT_tmp" + type.ToString();
        /// <summary>
        /// Returns the saved domain with this name in Context.Model if there is one. Otherwise it
        /// creates, types and saves it, so later calls reuse it. Types not listed return null
        /// without saving.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            if (Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type))) is Domain domain)
                return domain;
            else
            {
                // Created in Context.Model, not the model passed to GetSampleContent.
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
                    case DomainTypes.Date:
                        domain.Type = eDBType.DATE;
                        domain.Length = 10;
                        break;
                    // Boolean is the only listed type that gets no length.
                    case DomainTypes.Boolean:
                        domain.Type = eDBType.BOOLEAN;
                        break;
                    case DomainTypes.DateTime:
                        domain.Type = eDBType.DATETIME;
                        domain.Length = 10;
                        domain.Decimals = 2;
                        break;
                    case DomainTypes.LongVarchar:
                        domain.Type = eDBType.LONGVARCHAR;
                        domain.Length = 239;
                        break;
                    default:
                        return null;
                }
                // Saving puts the domain in the KB, where the next lookup finds it and
                // DropTmpDomains can delete it.
                domain.Save();
                return domain;
            }
        }

        /// <summary>
        /// Deletes a temporary domain for every DomainTypes member by its generated name, including
        /// types GetTmpDomain never created.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
            }
        }

        /// <summary>
        /// Duplicate names are ignored. The set is static, so the change applies to every later
        /// preview.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        /// <summary>
        /// Names not in the set are ignored. This also changes the shared static set, so default
        /// actions such as Insert can be dropped for all later previews.
        /// </summary>
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
    }
}
