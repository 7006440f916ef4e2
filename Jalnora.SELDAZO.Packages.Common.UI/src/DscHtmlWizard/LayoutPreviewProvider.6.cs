/*
 * Builds HTML previews of sample web panels for a design-system wizard. GetSampleContent copies a
 * sample object into a fresh web panel and attaches a temporary pattern instance holding a dummy
 * transaction. The sample's layout type property then picks whether a grid, sub-grid, form or
 * entity-manager element is built, and a matching preview helper turns it into form XML.
 * GetSampleHtml does this for the main sample, renders each embedded component the same way and
 * splices the component's MainTable into its placeholder node. Temporary domains are created on
 * demand, saved in the model and removed by DropTmpDomains. AddAction and RemoveAction change a
 * static action set that AddGridElements reads for every instance.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    /// <summary>
    /// Preview provider whose public entry point is GetSampleHtml; the other public members manage
    /// the temporary domains and the shared action set.
    /// </summary>
    public class LayoutPreviewProvider : Jalnora.SELDAZO.Common.Preview.BasePreviewProvider
    {
        /// <summary>
        /// Kinds of temporary domain a preview can ask for; each value maps to one saved domain
        /// named by TmpDomainName, and DropTmpDomains walks all of them.
        /// </summary>
        private enum DomainTypes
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
        /// Static, so one set serves every provider instance in the process; changes made through
        /// AddAction and RemoveAction affect the grids AddGridElements builds for all later
        /// previews.
        /// </summary>
        private static readonly HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

        /// <summary>
        /// Produces the preview body for a sample web panel. The sample is expanded through
        /// GetSampleContent using the inherited SampleComponents, and its form is parsed as XML so
        /// that component placeholders can be replaced by the tables the components generate
        /// themselves.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleWebPanel, LanviRa.Utils.StyleObject style, string styleName, string colorVariant)
        {
            KBModel sampleKBModel = sampleWebPanel.Model;

            XmlDocument doc = new XmlDocument();
            // The returned string, whether a transformed form or an error body, is loaded as XML,
            // so a malformed result throws here rather than being reported in the red error body
            // further down.
            doc.LoadXml(GetSampleContent(sampleWebPanel, SampleComponents, sampleKBModel, ReadOnlyVariableInGeneral, out var webPanel));

            foreach (var component in SampleComponents)
            {
                // Entries without a web panel have nothing to render and are skipped.
                if (!(component.Item2 is null))
                {
                    // The placeholder is found by the control name that
                    // ControlNames.ComponentWebComponent derives from the component's code; if the
                    // sample form has no such control, the component is skipped without notice.
                    var webComponentXmlNode = doc.SelectSingleNode($"//component[@controlName='{LanviRa.Utils.ControlNames.ComponentWebComponent(component.Item1)}']");

                    if (webComponentXmlNode != null)
                    {
                        var webComponentDoc = new XmlDocument();
                        // Null is passed as the component list; GetSampleContent reads that list
                        // only in its AttributesList case. The component's own generated panel
                        // comes back through the out parameter so its variables can be merged
                        // below.
                        webComponentDoc.LoadXml(GetSampleContent(component.Item2, null, sampleKBModel, ReadOnlyVariableInGeneral, out var customDesignSystemDistributionWebPanel));
                        // Only the table named MainTable is carried over; anything around it in
                        // the component's form is dropped, and without a MainTable the placeholder
                        // stays in place.
                        var workWithGridXml = webComponentDoc.SelectSingleNode("//table[@controlName='MainTable']");

                        if (workWithGridXml != null)
                        {
                            // Trimming runs on the component's own document before ImportNode,
                            // because ImportNode with deep set to true copies the subtree, and
                            // later edits to the source would not reach the main document.
                            FixWebComponentXml(component.Item2.GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType"), workWithGridXml);

                            // The imported copy takes the placeholder's place in the same parent,
                            // keeping its position among the siblings.
                            webComponentXmlNode.ParentNode.ReplaceChild(doc.ImportNode(workWithGridXml, true), webComponentXmlNode);
                            // The variables of the component's generated panel are copied into the
                            // main panel, so the merged form and the variables its controls were
                            // built with end up on the same object.
                            Variables.Copy(customDesignSystemDistributionWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
                            // The form is rewritten after each merged component, so when the loop
                            // ends it holds every replacement made so far.
                            webPanel.WebForm.EditableContent = doc.InnerXml;

                            // Reading EditableContent back is the check: an exception raised while
                            // reading the stored XML stops the loop and returns a red error body
                            // instead of a preview. SecurityElement.Escape escapes characters such
                            // as < and & in the message so they do not break the markup.
                            try
                            {
                                var formTest = webPanel.WebForm.EditableContent;
                            }
                            catch (Exception ex)
                            {
                                return $"<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {System.Security.SecurityElement.Escape(ex.Message)}</div></body>";
                            }
                        }
                    }
                }
            }

            // Renders whatever form the panel holds now: the merged content if at least one
            // component was spliced in, otherwise the content GetSampleContent stored.
            return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Trims a component's MainTable before it is grafted into the main form. For a column
        /// break-down layout, the reference moves to the first child if it is a row, then to that
        /// node's first child if it is a cell, then to whatever first child remains. For example,
        /// table/row/cell/table ends on the inner table. Reassigning the parameter only moves the
        /// local reference, while removals act on the real tree.
        /// </summary>
        private void FixWebComponentXml(Constants.LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            if (layoutType == Constants.LayoutType_Enum.ColumnBreakDown)
            {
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
            }

            // The first child is removed only when it is a row and the XPath //errorviewer finds a
            // node; with no children, or with a first child of another kind, nothing changes.
            if (webComponentXml.ChildNodes.Count > 0
                && webComponentXml.ChildNodes[0].Name == "row"
                && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
            {
                // ChildNodes[0].ParentNode is webComponentXml itself, so this detaches the first
                // row from the node the descent ended on.
                webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

        /// <summary>
        /// Builds the preview form for one sample object and returns it, also storing it in the new
        /// panel handed back through webPanel. The sample's name, module, variables and form are
        /// copied into that panel. The layout type property decides which element is built and
        /// which helper produces the XML. model is cast to KBModel throughout, so any other object
        /// throws InvalidCastException.
        /// </summary>
        private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            // A fresh panel is used, and the sample object is only read here, never modified.
            webPanel = new WebPanel((KBModel)model);
            webPanel.Module = sampleObject.Module;
            webPanel.Name = sampleObject.Name;
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
            // Read once and used by the switch below; a value without a case there throws.
            var layoutType = sampleObject.GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType");

            // The pattern instance is parented to the new panel and named after it; for example, a
            // sample named Customers gives CustomersPreview.
            var patternInstance = new Jalnora.Packages.Patterns.Objects.PatternInstance((KBModel)model, Jalnora.SELDAZO.Common.SELDAZOPattern.EntityServices.Guid);
            patternInstance.Name = $"{webPanel.Name}Preview";
            patternInstance.Parent = webPanel;
            var preview = new GarroTixInstance(patternInstance);

            // The transaction is only named here, never saved, and serves as the owner of the
            // work-with and entity-manager elements added below.
            var transaction = preview.AddTransaction();
            transaction.Transaction = new Jalnora.Genexus.Common.Objects.Transaction((KBModel)model);
            transaction.Transaction.Name = "DummyPreviewTransaction";
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;

            // These seven sample fields are used only by the ColumnBreakDown case, but the list is
            // built on every call. All seven GetTmpDomain calls therefore run, and any missing
            // temporary domain is created and saved in the model whatever the layout.
            IEnumerable<(string name, string desc, ElementRelativePositionEnum position, Domain domain, string themeClass)> variables = new List<(string name, string desc, ElementRelativePositionEnum position, Domain domain, string themeClass)>()
            {
                ("CustomerId", "Id", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                ("CustomerFirstName", "First Name", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                ("CustomerLastName", "Last Name", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                ("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                ("CustomerAddedDate", "Added", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                ("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                ("CustomerComments", "Comments", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn"),
            };

            // The entity manager is created for every layout; its components container,
            // distributed as cards, is what AddGeneralHeader and AddSubWorkWithHeader add to.
            var em = transaction.AddEntityManager();
            em.CaptionValue = "\"Valor\"";
            em.ComponentsUIGeneration = "DefinedInComponents";
            em.Components.ComponentDistribution = "Cards";
            var components = em.Components;
            components.Code = "Components";
            components.ComponentDistribution = "Cards";

            string html;
            // Each case leaves either the generated form or an error body in html.
            switch (layoutType)
            {
                case Constants.LayoutType_Enum.RegularGrid:
                    var ww = transaction.AddWorkWith();
                    ww.Description = "Object description";
                    ww.NoResultsLabel = "There are no objects to show.";
                    // The page count is taken from the pattern instance's grid settings rather
                    // than a fixed number.
                    ww.PageCount = ww.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    var tmpPanelGrid1 = new WebPanel((KBModel)model);

                    // The grid layout comes from the design-system configuration export, looked up
                    // by the panel's qualified name and type. A missing entry logs an internal
                    // error and breaks out with a red error body, which is then stored as the
                    // panel's form.
                    var xmlToImportAux = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    if (xmlToImportAux == null)
                    {
                        SELDAZOOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        html = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
                        break;
                    }
                    // The exported XML is imported into a scratch panel, which becomes the layout
                    // object the work-with element is previewed against.
                    LanviRa.Utils.ImportExport.ImportInObject(xmlToImportAux.OuterXml, tmpPanelGrid1);
                    ww.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(tmpPanelGrid1);
                    ww.Attributes = new AttributesElement((KBModel)model);

                    AddGridElements(webPanel, preview, ww);

                    var objectAsPreviewObject = new WorkWithObject((KBModel)model, ww);
                    var helper = new WorkWithPreviewHelper(webPanel);
                    html = helper.ApplyWebFormTransformations(objectAsPreviewObject, preview);
                    break;
                case Constants.LayoutType_Enum.RegularSubWW:
                    // Unlike the AttributesList case, the sub-grid header is always added here,
                    // and its element is kept so it can be configured.
                    var subww = AddSubWorkWithHeader(em, model);
                    var tmpPanelGrid2 = new WebPanel((KBModel)model);

                    var xmlToImportAux2 = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    // The export lookup is checked. A missing object yields an error body instead
                    // of a layout.
                    if (xmlToImportAux2 == null)
                    {
                        SELDAZOOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        html = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
                    }
                    else
                    {
                        LanviRa.Utils.ImportExport.ImportInObject(xmlToImportAux2.OuterXml, tmpPanelGrid2);
                        subww.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(tmpPanelGrid2);
                        subww.Attributes = new AttributesElement();
                        // Variables of the imported layout panel are copied into the preview panel
                        // before the grid elements add their own.
                        Variables.Copy(tmpPanelGrid2.Variables, webPanel.Variables);

                        AddGridElements(webPanel, preview, subww);
                        // Variable ids are renumbered from 100 in enumeration order, overwriting
                        // whatever ids the copies carried; for example, three variables get 100,
                        // 101 and 102.
                        int id = 100;
                        foreach (Variable variable in webPanel.Variables.Variables)
                        {
                            variable.Id = id++;
                        }

                        var tmpWWObject = new SubWorkWithObject((KBModel)model, subww);
                        var subwwHelper = new SubWorkWithPreviewHelper(webPanel);
                        html = subwwHelper.ApplyWebFormTransformations(tmpWWObject, preview);
                    }
                    break;
                case Constants.LayoutType_Enum.ColumnBreakDown:
                    // Update and Delete modes are enabled before AddStandardActions is called, so
                    // that call runs against an element with those modes already set.
                    var generalElement = AddGeneralHeader(components);
                    generalElement.Modes.Update = true;
                    generalElement.Modes.Delete = true;
                    preview.AddStandardActions(generalElement, true);
                    generalElement.ContentInDisplayMode = "Attributes";
                    generalElement.ContentInEditModes = "Attributes";
                    generalElement.Attributes = new AttributesInFormSectionElement();
                    foreach (var variable in variables)
                    {
                        var attHeader = generalElement.Attributes.AddVariableInFormSection(variable.name);
                        attHeader.Description = variable.desc;
                        attHeader.BasedOn = variable.domain;
                        attHeader.ElementRelativePosition = variable.position;
                        attHeader.ThemeClass = variable.themeClass;
                        // ReadOnly is set only when the caller supplies a value; null leaves each
                        // field as the form section creates it.
                        if (readOnlyVariableInGeneral.HasValue)
                            attHeader.ReadOnly = readOnlyVariableInGeneral.Value;
                        Variables.GetOrCreate(variable.name, webPanel.Variables).DomainBasedOn = variable.domain;
                    }
                    // Default responsive sizes are computed from the section's items after all
                    // seven are added, turned into a string, then converted back into the typed
                    // value through K2BESResponsiveSizesConverter.
                    var responsiveSizeValue = GarmeLin.SELDAZO.Common.Helpers.Form.TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (KBModel)model).ToString();
                    generalElement.Attributes.ResponsiveSizes = (GarmeLin.SELDAZO.Common.CommonElements.K2BESResponsiveSizes)new GarmeLin.GarroTix.Code.K2BESResponsiveSizesConverter().ConvertFrom(responsiveSizeValue);
                    var generalObjHelper = new GeneralPreviewHelper(webPanel);
                    var generalObject = new GeneralObject((KBModel)model, generalElement);
                    html = generalObjHelper.ApplyWebFormTransformations(generalObject, preview);
                    break;
                case Constants.LayoutType_Enum.AttributesList:
                    (string, WebPanel) subGridComponent = default;
                    // Sub-grid presence depends on a component coded SubWW in the list passed in,
                    // the same code AddSubWorkWithHeader assigns; GetSampleHtml passes null here
                    // when it renders a component.
                    var hasSubGrid = LanviRa.Utils.Preview.LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subGridComponent);
                    if (hasSubGrid)
                    {
                        AddSubWorkWithHeader(em, model);
                    }
                    var generalH = AddGeneralHeader(components);
                    // The same flag tells the entity-manager helper whether a sub-grid exists; the
                    // general header added just above gets no further setup.
                    var emHelper = new EntityManagerPreviewHelper(webPanel, hasSubGrid);
                    var emObject = new EntityManagerObject((KBModel)model, em);
                    html = emHelper.ApplyWebFormTransformations(emObject, preview);
                    break;
                // Any layout value without a case throws, so a new layout type needs a case here
                // before its previews work.
                default:
                    throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
            }

            // The result is stored as the panel's form as well as returned, so the out panel and
            // the return value match, error bodies included.
            webPanel.WebForm.EditableContent = html;
            return html;
        }

        /// <summary>
        /// Adds a general element coded General to the components container and gives it three
        /// bottom-placed buttons, Primary, Secondary and Tertiary, each with its own button class.
        /// The argument must be a ComponentsElement or the cast throws.
        /// </summary>
        private static GeneralElement AddGeneralHeader(object componentsElement)
        {
            var general = ((ComponentsElement)componentsElement).AddGeneral("Preview");
            general.Code = "General";
            general.Description = "Form";
            general.Actions = new ActionsElement();
            // One local is reused for all three actions; each is added to the collection before
            // the local is pointed at a new element.
            var primaryAction = new ActionElement("Primary");
            primaryAction.Caption = "Primary button";
            primaryAction.Layout = "Bottom";
            primaryAction.ButtonClass = "LanviRaButton_MainAction";
            general.Actions.Add(primaryAction);
            primaryAction = new ActionElement("Secondary");
            primaryAction.Caption = "Secondary button";
            primaryAction.Layout = "Bottom";
            primaryAction.ButtonClass = "Button_Standard";
            general.Actions.Add(primaryAction);
            primaryAction = new ActionElement("Tertiary");
            primaryAction.Caption = "Tertiary button";
            primaryAction.Layout = "Bottom";
            primaryAction.ButtonClass = "LanviRaButton_MinimalAction";
            general.Actions.Add(primaryAction);
            return general;
        }

        /// <summary>
        /// Adds a sub-grid element coded SubWW under the entity manager's components, with a dummy
        /// related transaction that is never saved here. Both arguments are cast, so the wrong
        /// types throw.
        /// </summary>
        private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
        {
            var subww = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
            subww.Description = "Grid";
            subww.NoResultsLabel = "There are no objects to show.";
            subww.PageCount = subww.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subww.RelatedTransaction = new Jalnora.Genexus.Common.Objects.Transaction((KBModel)model);
            subww.RelatedTransaction.Name = "DummyRelatedTransaction";
            subww.Code = "SubWW";
            return subww;
        }

        /// <summary>
        /// Fills a grid element and its web panel with what a grid preview shows: actions from the
        /// shared set, two in-grid overflow actions, five columns, a selection checkbox, paging
        /// settings and two filters, each with matching panel variables. The parameters are object
        /// and cast inside, so webPanel must be a WebPanel, esInstance a GarroTixInstance, and
        /// gridElement must implement IK2BESComponent, IGridElement and IGarroTixInstanceElement.
        /// Actions are replaced with a new collection first.
        /// </summary>
        private static void AddGridElements(object webPanel, object esInstance, object gridElement)
        {
            Variable variable;

            // Actions
            ((IK2BESComponent)gridElement).Actions = new ActionsElement();

            // Iterates the static set, so names added or removed through AddAction and
            // RemoveAction appear here. Insert gets a character variable, and every other name,
            // including any custom one, gets a bitmap variable.
            foreach (var availableAction in availableActions)
            {
                var action = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(availableAction);
                ((GarroTixInstance)esInstance).CopyPropertiesFromSettings(action, (IGridElement)gridElement);
                variable = Variables.GetOrCreate(availableAction, ((WebPanel)webPanel).Variables);
                if (availableAction == "Insert")
                {
                    variable.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
                }
                else
                {
                    variable.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
                }
            }

            // These two actions use the InGrid layout and always go to the overflow menu; each
            // variable is created first, and the action is then added under that variable's name.
            var gridActions = new List<(string Name, Jalnora.Genexus.Common.eDBType Type)>()
            {
                ("Action1", Jalnora.Genexus.Common.eDBType.CHARACTER),
                ("Action2", Jalnora.Genexus.Common.eDBType.CHARACTER),
            };

            foreach (var gridAction in gridActions)
            {
                variable = Variables.GetOrCreate(gridAction.Name, ((WebPanel)webPanel).Variables);
                variable.Type = gridAction.Type;
                var action = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(variable.Name);
                action.Layout = "InGrid";
                action.MoveToOverflowMenu = "Always";
            }

            // Five sample columns, each based on a temporary domain, used in the work-with and
            // allowing runtime column selection.
            var gridColumns = new List<(string Name, string Description, Jalnora.Genexus.Common.Objects.Domain Domain)>
            {
                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
            };

            foreach (var att in gridColumns)
            {
                var column = (VariableElement)((IGridElement)gridElement).Attributes.AddVariable(att.Name);
                column.Description = att.Description;
                column.UseInWorkWith = true;
                column.BasedOn = att.Domain;
                column.AllowRuntimeColumnSelection = true;

                variable = Variables.GetOrCreate(att.Name, ((WebPanel)webPanel).Variables);
                variable.DomainBasedOn = att.Domain;

                // Each column also gets a boolean visibility variable whose name CommonVariable
                // derives from the column name.
                variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(att.Name), ((WebPanel)webPanel).Variables);
                variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
            }

            variable = Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
            variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
            variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

            // Runtime column selection, page options and page size all come from the pattern
            // instance's grid settings.
            var settings = ((IGarroTixInstanceElement)gridElement).Instance.Settings;
            ((IGridElement)gridElement).Attributes.AllowRuntimeColumnSelection = settings.Grid.AllowRuntimeColumnSelection;
            ((IGridElement)gridElement).Attributes.PageOptions = settings.Grid.PageDefaultOptions;
            ((IGridElement)gridElement).Attributes.Page = settings.Grid.WorkWithGrid.Page;

            // The rows-per-page combo variable is created only when the default page options are
            // not blank; its values are derived from those options by CommonGridGenerationHelper.
            if (!string.IsNullOrWhiteSpace(settings.Grid.PageDefaultOptions))
            {
                variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
                variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
                variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(settings.Grid.PageDefaultOptions));
            }

            ((IGridElement)gridElement).Filter = new FilterElement();
            ((IGridElement)gridElement).Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

            // Name is a standard text filter with a fixed condition on the FirstColumn variable;
            // its description is the name passed through SplitCamelCase.
            FilterAttributeElement filterAttribute = (FilterAttributeElement)((IGridElement)gridElement).Filter.AddFilterAttribute("Name");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.Vertical;
            variable = Variables.GetOrCreate(filterAttribute.Name, ((WebPanel)webPanel).Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Jalnora.Genexus.Common.Objects.Domain;

            filterAttribute = (FilterAttributeElement)((IGridElement)gridElement).Filter.AddFilterAttribute("Age");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            // Age's position depends on the instance name: a name containing Vertical, compared
            // case-sensitively, gives Vertical (GridVertical, for example), and any other name
            // gives Horizontal.
            filterAttribute.ElementRelativePosition = ((IGarroTixInstanceElement)gridElement).Instance.Name.Contains("Vertical")
                ? ElementRelativePositionEnum.Vertical
                : ElementRelativePositionEnum.Horizontal;
            // A numeric range filter needs two variables, named from Age by the Conditions from
            // and to helpers, both based on the numeric domain.
            variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Jalnora.Genexus.Common.Objects.Domain;
            variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Jalnora.Genexus.Common.Objects.Domain;
        }

        /// <summary>
        /// For example, DomainTypes.Date gives K2BT_tmpDate; GetTmpDomain and DropTmpDomains both
        /// depend on this name.
        /// </summary>
        private static string TmpDomainName(DomainTypes type) => "K2BT_tmp" + type.ToString();

        /// <summary>
        /// Returns the temporary domain of the given kind, reusing one the model already holds
        /// under that name and otherwise creating and saving a new one. It works on Context.Model,
        /// not on the model GetSampleContent receives.
        /// </summary>
        private static Jalnora.Genexus.Common.Objects.Domain GetTmpDomain(DomainTypes type)
        {
            if (Jalnora.Genexus.Common.Objects.Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type))) is Jalnora.Genexus.Common.Objects.Domain existingDom)
            {
                return existingDom;
            }

            Jalnora.Genexus.Common.Objects.Domain dom = new Jalnora.Genexus.Common.Objects.Domain(Context.Model);
            dom.Name = TmpDomainName(type);

            // Each kind sets its type and, except Boolean, a length; only DateTime also sets
            // decimals.
            switch (type)
            {
                case DomainTypes.Numeric:
                    dom.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                    dom.Length = 10;
                    break;
                case DomainTypes.Character:
                    dom.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
                    dom.Length = 20;
                    break;
                case DomainTypes.Varchar:
                    dom.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
                    dom.Length = 20;
                    break;
                case DomainTypes.Date:
                    dom.Type = Jalnora.Genexus.Common.eDBType.DATE;
                    dom.Length = 10;
                    break;
                case DomainTypes.DateTime:
                    dom.Type = Jalnora.Genexus.Common.eDBType.DATETIME;
                    dom.Length = 10;
                    dom.Decimals = 2;
                    break;
                case DomainTypes.Boolean:
                    dom.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                    break;
                case DomainTypes.LongVarchar:
                    dom.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
                    dom.Length = 239;
                    break;
                // Only a value outside the seven defined kinds, such as a cast integer, reaches
                // this; it returns null without saving anything.
                default:
                    return null;
            }

            // The domain is saved into the model before it is returned; DropTmpDomains is the
            // matching cleanup.
            dom.Save();
            return dom;
        }

        /// <summary>
        /// Deletes one temporary domain per enum value by its TmpDomainName, working on
        /// Context.Model as GetTmpDomain does. Nothing here checks whether a domain exists before
        /// asking for its deletion.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Jalnora.Genexus.Common.Objects.Domain).GUID, TmpDomainName(type));
            }
        }

        /// <summary>
        /// Add one action for the sample. It can be "Insert", "Update" or "Delete".
        /// </summary>
        public void AddAction(string actionName)
        {
            // Any string is accepted, not only the three names the summary lists; the change lasts
            // for the process because the set is static, and adding a name already present does
            // nothing.
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Remove one action for the sample. It can be "Insert", "Update" or "Delete".
        /// </summary>
        public void RemoveAction(string actionName)
        {
            // Removing a name that is not in the set does nothing; removing Insert, Update or
            // Delete drops that action from every later grid preview.
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }
    }
}
