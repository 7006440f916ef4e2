/*
 * Builds an HTML preview of a layout sample. It turns the sample object into a throwaway web panel
 * plus a generated pattern instance, and a preview helper chosen by layout type produces that
 * panel's form. GetSampleHtml calls GetSampleContent for the sample. For each embedded component
 * it calls GetSampleContent again, splices the component's MainTable into its placeholder node and
 * merges the component's variables, then renders everything through GetHtmlBody. GetSampleContent
 * branches on the sample's LanviRa_LayoutType property; AddGridElements, AddGeneralHeader and
 * AddSubWorkWithHeader supply the fixed sample actions, columns and filters. Sample attributes use
 * temporary domains that GetTmpDomain creates and saves in the current model on first use, and
 * DropTmpDomains deletes them by name.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;

using Jalnora.Common.Properties;

using Jalnora.SELDAZO.Common.Preview;
using LanviRa.Utils.Preview;

using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Properties;

using GarmeLin.GarroTix;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Jalnora.Packages.Patterns.Objects;

using LanviRa.Utils;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// Produces the preview markup for a sample object and any embedded components listed in
        /// SampleComponents. Each component's generated table is merged into one XML document, and
        /// that document is written back into the sample's web panel. If reading the merged form
        /// back throws, an inline red error body is returned instead of the rendered preview.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName, string colorVariant)
        {
            KBModel kbmodel = (KBModel)sampleObject.Model;
            XmlDocument xmlDocForSample = new XmlDocument();
            // SampleComponents is passed so the EntityManager branch can check for a "SubWW"
            // component. webPanelForSample is the panel that every later merge writes into and
            // that is finally rendered.
            string sampleContent = GetSampleContent(sampleObject, SampleComponents, kbmodel, ReadOnlyVariableInGeneral, out WebPanel webPanelForSample);
            // This load is outside the try block, so content that is not well-formed XML raises an
            // XmlException to the caller.
            xmlDocForSample.LoadXml(sampleContent);

            //Handle embedded components
            foreach (var currentComponent in SampleComponents)
            {
                // Item1 is the component's control name and Item2 its web panel. Entries without a
                // web panel are skipped and leave their placeholder untouched.
                if (currentComponent.Item2 != null)
                {
                    //We look for the component in the sample html
                    var componentXml = xmlDocForSample.SelectSingleNode($"//component[@controlName='{LanviRa.Utils.ControlNames.ComponentWebComponent(currentComponent.Item1)}']");
                    // A component whose placeholder is not in the sample form is skipped, so
                    // listing extra components does no harm.
                    if (componentXml != null)
                    {
                        var embeddedHtmlDoc = new XmlDocument();
                        // Null is passed for the component list, so an embedded component's own
                        // components are not expanded in turn.
                        var embeddedContent = GetSampleContent(currentComponent.Item2, null, kbmodel, ReadOnlyVariableInGeneral, out WebPanel emWebPanel);
                        embeddedHtmlDoc.LoadXml(embeddedContent);
                        // Only the embedded form's MainTable is carried over. The rest of the
                        // embedded form is discarded, and if no such table exists the placeholder
                        // stays as it was.
                        var tableElement = embeddedHtmlDoc.SelectSingleNode($"//table[@controlName='MainTable']");

                        if (tableElement != null)
                        {
                            // The layout type is read from the component's own property, not from
                            // the sample's. The trimming is done on the embedded document before
                            // import, because ImportNode makes a copy and later edits to the
                            // source would not reach the sample.
                            FixWebComponentXml(((PropertiesObject)currentComponent.Item2).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), tableElement);

                            // ReplaceChild puts the imported table at the placeholder's exact
                            // position among its siblings.
                            componentXml.ParentNode.ReplaceChild(xmlDocForSample.ImportNode(tableElement, true), componentXml);

                            // Brings the component's variables into the sample panel next to the
                            // table that was just imported from it.
                            LanviRa.Utils.Variables.Copy(emWebPanel.Parts.Get<VariablesPart>(), webPanelForSample.Variables);

                            // This runs after every merged component, so the panel always holds
                            // the cumulative XML, including all earlier merges.
                            webPanelForSample.WebForm.EditableContent = xmlDocForSample.InnerXml;
                            try
                            {
                                //This will validate that the preview has no errors by parsing the XML
                                string validateFormat = webPanelForSample.WebForm.EditableContent;
                            }
                            catch (Exception e)
                            {
                                // SecurityElement.Escape turns <, >, &, and quotes in the message
                                // into entities so they cannot break the error markup. Returning
                                // here stops processing of any remaining components.
                                return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + System.Security.SecurityElement.Escape(e.Message) + "</div></body>";
                            }
                        }
                    }
                }
            }

            // Reached after all components are merged, or straight away when there are none; the
            // sample panel then holds the final form.
            return GetHtmlBody(webPanelForSample, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Trims an embedded MainTable before it is imported into the sample. For FormSections
        /// layouts it first descends to the real content node: the first row, then that row's first
        /// cell, then that cell's first child of any name. For example, table &gt; row &gt; cell
        /// &gt; div leaves the reference on the div. Reassigning the parameter moves only the local
        /// reference; the removal below still edits the same tree.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            if (layoutType == LayoutType_Enum.FormSections)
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

            //When an error viewer is present, the row holding the content is removed.
            if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row"
                && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
            {
                // The parent here is webComponentXml itself, so exactly one node, its first child
                // row, is removed.
                webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

        /// <summary>
        /// Creates a new web panel that copies the sample's module, name, variables and form, plus
        /// a pattern instance whose root holds a dummy transaction and entity manager. It then
        /// fills in the part matching the sample's layout type and lets that layout's preview
        /// helper generate the form. The generated content, or an error body when the design system
        /// export lacks the object, is both stored in the out panel and returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetSampleContent(object sampleObject, IEnumerable<(string controlName, WebPanel webPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            webPanel = new WebPanel((KBModel)model);
            webPanel.Module = ((KBObject)sampleObject).Module;
            // The design system lookups below use this panel's QualifiedNameString and Type, so
            // they resolve to the sample's export through the module and name copied here.
            webPanel.Name = ((KBObject)sampleObject).Name;

            LanviRa.Utils.Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
            // This copied form is what the preview helpers start from; it is overwritten with the
            // generated content at the end.
            webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

            var layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

            var es = new PatternInstance((KBModel)model, Jalnora.SELDAZO.Common.SELDAZOPattern.EntityServices.Guid);
            // The instance name is the panel name with "Preview" appended; for example, a panel
            // named Customer gives CustomerPreview.
            es.Name = webPanel.Name + "Preview";
            es.Parent = webPanel;

            var rootNode = new GarroTixInstance(es);
            var transaction = rootNode.AddTransaction();
            transaction.Transaction = new Transaction((KBModel)model);
            transaction.Transaction.Name = "DummyPreviewTransaction";
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;

            // Building this list calls GetTmpDomain for seven domain types on every call, whatever
            // the layout. So all seven temporary domains are created or reused each time, even
            // though only the FormSections branch reads the list.
            var attributes = new List<(string name, string description, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum elementRelativePosition, Domain domain, string themeClass)>()
            {
                ("CustomerId", "Id", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                ("CustomerFirstName", "First Name", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                ("CustomerLastName", "Last Name", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                ("CustomerBirthDate", "BirthDate", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                ("CustomerAddedDate", "Added", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                ("CustomerIsLocal", "Is Local", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                ("CustomerComments", "Comments", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
            };

            var entityManager = transaction.AddEntityManager();
            entityManager.CaptionValue = "\"Valor\"";
            entityManager.ComponentsUIGeneration = "DefinedInComponents";
            entityManager.Components.ComponentDistribution = "Cards";

            // componentsElement is the same object as entityManager.Components, so general headers
            // added through it later end up inside the entity manager.
            var componentsElement = entityManager.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";

            string content;
            switch (layoutType)
            {
                // NotSet is previewed as a work-with grid built from the sample's design system
                // export.
                case LayoutType_Enum.NotSet:
                    //GridWorkWith
                    WorkWithElement wwPreviewWindow = transaction.AddWorkWith();
                    wwPreviewWindow.Description = "Object description";
                    wwPreviewWindow.NoResultsLabel = "There are no objects to show.";
                    // The page count is taken from the pattern instance's grid settings, not fixed
                    // here.
                    wwPreviewWindow.PageCount = wwPreviewWindow.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    WebPanel wwPreviewObject = new WebPanel((KBModel)model);
                    var componentXmlWW = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    // When the export has no such object, the error is logged and the error markup
                    // becomes the content. That markup is stored and returned exactly like a
                    // generated form.
                    if (componentXmlWW == null)
                    {
                        LanviRa.Utils.SELDAZOOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
                        content = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
                        break;
                    }
                    // The exported XML fills a fresh panel, and that panel becomes the layout
                    // object the grid preview is drawn against.
                    LanviRa.Utils.ImportExport.ImportInObject(componentXmlWW.OuterXml, wwPreviewObject);
                    wwPreviewWindow.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(wwPreviewObject);

                    wwPreviewWindow.Attributes = new AttributesElement((KBModel)model);
                    AddGridElements(webPanel, rootNode, wwPreviewWindow);

                    var wwPreviewKBObject = new WorkWithObject((KBModel)model, wwPreviewWindow);
                    var wwPreviewHelper = new WorkWithPreviewHelper(webPanel);
                    content = wwPreviewHelper.ApplyWebFormTransformations(wwPreviewKBObject, rootNode);
                    break;
                // SDPanel is previewed as a sub work-with grid attached to the dummy entity
                // manager.
                case LayoutType_Enum.SDPanel:
                    //Grid as SDPanel
                    var subWW = AddSubWorkWithHeader(entityManager, model);
                    WebPanel subWWPreviewObject = new WebPanel((KBModel)model);

                    var componentXmlSubWW = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    if (componentXmlSubWW == null)
                    {
                        LanviRa.Utils.SELDAZOOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
                        content = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
                        break;
                    }
                    LanviRa.Utils.ImportExport.ImportInObject(componentXmlSubWW.OuterXml, subWWPreviewObject);
                    subWW.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(subWWPreviewObject);

                    subWW.Attributes = new AttributesElement();
                    // The imported layout's variables are added to the sample panel before
                    // AddGridElements adds the grid's own variables to it.
                    LanviRa.Utils.Variables.Copy(subWWPreviewObject.Variables, webPanel.Variables);
                    AddGridElements(webPanel, rootNode, subWW);

                    // All variables are renumbered from 100 in collection order. For example,
                    // three variables receive ids 100, 101 and 102, replacing whatever ids they
                    // had after the copies.
                    int numericVariableID = 100;
                    foreach (var variable in webPanel.Variables.Variables)
                    {
                        variable.Id = numericVariableID++;
                    }

                    var subWWPreviewKBObject = new SubWorkWithObject((KBModel)model, subWW);
                    var subWWPreviewHelper = new SubWorkWithPreviewHelper(webPanel);
                    content = subWWPreviewHelper.ApplyWebFormTransformations(subWWPreviewKBObject, rootNode);
                    break;
                // FormSections is previewed as a general form whose seven sample attributes come
                // from the list built above.
                case LayoutType_Enum.FormSections:
                    //General
                    GeneralElement generalElement = AddGeneralHeader(componentsElement);
                    generalElement.Modes.Update = true;
                    generalElement.Modes.Delete = true;

                    // Standard actions are added only after Update and Delete modes are enabled on
                    // the element.
                    rootNode.AddStandardActions(generalElement, true);

                    generalElement.ContentInDisplayMode = "Attributes";
                    generalElement.ContentInEditModes = "Attributes";
                    generalElement.Attributes = new AttributesInFormSectionElement();

                    foreach (var attribute in attributes)
                    {
                        var attributeGrid = generalElement.Attributes.AddVariableInFormSection(attribute.name);
                        attributeGrid.Description = attribute.description;
                        attributeGrid.BasedOn = attribute.domain;
                        attributeGrid.ElementRelativePosition = attribute.elementRelativePosition;
                        attributeGrid.ThemeClass = attribute.themeClass;

                        // A null setting leaves each attribute's ReadOnly at its default. True or
                        // false is applied to all seven attributes alike.
                        if (readOnlyVariableInGeneral.HasValue)
                        {
                            attributeGrid.ReadOnly = readOnlyVariableInGeneral.Value;
                        }

                        // A panel variable is also created or fetched for each attribute, with the
                        // same domain, next to the form section entry.
                        var attrVar = LanviRa.Utils.Variables.GetOrCreate(attribute.name, webPanel.Variables);
                        attrVar.DomainBasedOn = attribute.domain;
                    }
                    // The default responsive sizes are computed from the attributes just added, so
                    // this must run after the loop. The value goes through its string form into
                    // the converter.
                    generalElement.Attributes.ResponsiveSizes = (GarmeLin.SELDAZO.Common.CommonElements.K2BESResponsiveSizes)new GarmeLin.GarroTix.Code.K2BESResponsiveSizesConverter().ConvertFrom(TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (KBModel)model).ToString());

                    var generalKBObject = new GeneralObject((KBModel)model, generalElement);
                    var generalHelper = new GeneralPreviewHelper(webPanel);
                    content = generalHelper.ApplyWebFormTransformations(generalKBObject, rootNode);
                    break;
                // EntityManager previews the entity manager itself. A sub work-with header is
                // added only when the sample components include one coded "SubWW", and the helper
                // is told whether it was added.
                case LayoutType_Enum.EntityManager:
                    //Entity Manager
                    (string, WebPanel) subWWComponent = default;
                    var hasSubWW = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWWComponent);
                    if (hasSubWW)
                    {
                        AddSubWorkWithHeader(entityManager, model);
                    }
                    generalElement = AddGeneralHeader(componentsElement);

                    var emHelper = new EntityManagerPreviewHelper(webPanel, hasSubWW);
                    var emPreviewKBObject = new EntityManagerObject((KBModel)model, entityManager);

                    content = emHelper.ApplyWebFormTransformations(emPreviewKBObject, rootNode);
                    break;
                default:
                    // Any layout value without a case here stops generation with an exception.
                    throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
            }

            // Storing the content on the panel lets the caller work on the out panel directly, as
            // GetSampleHtml does when merging components.
            webPanel.WebForm.EditableContent = content;
            return content;
        }

        /// <summary>
        /// Adds a general element coded "General" to the given components and gives it three
        /// bottom-placed actions: Primary, Secondary and Tertiary, in that order. They differ only
        /// in caption and button class, so the preview shows the main, standard and minimal button
        /// styles side by side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
        {
            var generalElement = componentsElement.AddGeneral("Preview");
            generalElement.Code = "General";
            generalElement.Description = "Form";
            generalElement.Actions = new ActionsElement();

            var actionElement = new ActionElement("Primary");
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
        /// Adds a sub work-with grid to the entity manager's components, backed by a dummy related
        /// transaction. Its code "SubWW" is the same code the EntityManager branch looks for among
        /// the sample components. The page count comes from the instance's grid settings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, object model)
        {
            var subWW = entityManagerElement.Components.AddSubWorkWith();
            subWW.Description = "Grid";
            subWW.NoResultsLabel = "There are no objects to show.";
            subWW.PageCount = subWW.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

            subWW.RelatedTransaction = new Transaction((KBModel)model);
            subWW.RelatedTransaction.Name = "DummyRelatedTransaction";

            subWW.Code = "SubWW";
            return subWW;
        }

        /// <summary>
        /// Fills a grid element with sample content: one action per name in availableActions, two
        /// in-grid overflow actions, five columns, a selection checkbox, paging options and two
        /// filters. Each of these also gets a matching variable in the web panel. The element must
        /// implement IK2BESComponent and IGarroTixInstanceElement, or the casts below throw
        /// InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
        {
            var gridComponent = (IK2BESComponent)gridElement;
            var gridInstance = ((IGarroTixInstanceElement)gridElement).Instance;

            gridComponent.Actions = new ActionsElement();
            // Actions follow the shared set's enumeration order. "Insert" gets a character
            // variable; every other name, including any added through AddAction, gets a bitmap
            // variable.
            foreach (var availableAction in availableActions)
            {
                var action = (ActionElement)gridComponent.Actions.AddAction(availableAction);
                esInstance.CopyPropertiesFromSettings(action, gridElement);

                var availableActionVar = LanviRa.Utils.Variables.GetOrCreate(availableAction, webPanel.Variables);
                if (availableAction == "Insert")
                {
                    availableActionVar.Type = Jalnora.Elderen.Common.eDBType.CHARACTER;
                }
                else
                {
                    availableActionVar.Type = Jalnora.Elderen.Common.eDBType.BITMAP;
                }
            }

            // Action1 and Action2 are character-typed actions placed in the grid and always moved
            // to the overflow menu.
            var actionVar = LanviRa.Utils.Variables.GetOrCreate("Action1", webPanel.Variables);
            actionVar.Type = Jalnora.Elderen.Common.eDBType.CHARACTER;
            var actionElement = gridComponent.Actions.AddAction(actionVar.Name);
            actionElement.Layout = "InGrid";
            actionElement.MoveToOverflowMenu = "Always";

            actionVar = LanviRa.Utils.Variables.GetOrCreate("Action2", webPanel.Variables);
            actionVar.Type = Jalnora.Elderen.Common.eDBType.CHARACTER;
            actionElement = gridComponent.Actions.AddAction(actionVar.Name);
            actionElement.Layout = "InGrid";
            actionElement.MoveToOverflowMenu = "Always";

            var columns = new[]
            {
                    ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                    ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                    ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                    ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                    ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
                };
            // Each column becomes a grid variable that is used in the work-with, can be chosen at
            // runtime, and is based on a temporary domain. It also gets a boolean is-visible
            // variable whose name comes from CommonVariable.
            foreach (var column in columns)
            {
                var attributeBasedOn = gridElement.Attributes.AddVariable(column.Item1);
                attributeBasedOn.Description = column.Item2;
                attributeBasedOn.UseInWorkWith = true;
                attributeBasedOn.BasedOn = column.Item3;
                attributeBasedOn.AllowRuntimeColumnSelection = true;

                actionVar = LanviRa.Utils.Variables.GetOrCreate(column.Item1, webPanel.Variables);
                actionVar.DomainBasedOn = column.Item3;

                var isVisibleVariableName = GarmeLin.SELDAZO.Common.CommonElements.CommonVariable.GetIsVisibleVariableNameForVariable(column.Item1);
                actionVar = LanviRa.Utils.Variables.GetOrCreate(isVisibleVariableName, webPanel.Variables);
                actionVar.Type = Jalnora.Elderen.Common.eDBType.BOOLEAN;
            }

            // Selected is a boolean shown as a checkbox.
            actionVar = LanviRa.Utils.Variables.GetOrCreate("Selected", webPanel.Variables);
            actionVar.Type = Jalnora.Elderen.Common.eDBType.BOOLEAN;
            actionVar.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

            var gridSettings = gridInstance.Settings.Grid;
            gridElement.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            gridElement.Attributes.PageOptions = gridSettings.PageDefaultOptions;
            gridElement.Attributes.Page = gridSettings.WorkWithGrid.Page;
            // The rows-per-page combo variable is created only when the grid settings define
            // non-blank page options. Its values are derived from those options.
            if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                actionVar = LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
                actionVar.Type = Jalnora.Elderen.Common.eDBType.NUMERIC;
                actionVar.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                actionVar.SetPropertyValue("ControlValues", GarmeLin.SELDAZO.Common.CommonElements.CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }

            //Add Filters
            gridElement.Filter = new FilterElement();
            gridElement.Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.IncludeGenericFilter;

            // The Name filter is a standard character filter, and its description is the
            // camel-case split of its name.
            var filter = gridElement.Filter.AddFilterAttribute("Name");
            filter.BasedOn = GetTmpDomain(DomainTypes.Character);
            filter.Description = LanviRa.Utils.Strings.SplitCamelCase(filter.Name);
            filter.FilterType = "Standard";
            filter.Condition = "&FirstColumn like '%';";
            filter.ElementRelativePosition = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical;

            var filterVariable = LanviRa.Utils.Variables.GetOrCreate(filter.Name, webPanel.Variables);
            filterVariable.DomainBasedOn = filter.BasedOn as Domain;

            filter = gridElement.Filter.AddFilterAttribute("Age");
            filter.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filter.Description = LanviRa.Utils.Strings.SplitCamelCase(filter.Name);
            filter.FilterType = "NumericRange";
            // string.Contains is ordinal and case-sensitive. An instance named "GridVertical" gets
            // a vertical Age filter, while "gridvertical" gets a horizontal one.
            filter.ElementRelativePosition = gridInstance.Name.Contains("Vertical")
                ? Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical
                : Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal;

            // A numeric range filter needs two variables, a from value and a to value. Both take
            // their names from the Conditions helpers and share the filter's domain.
            filterVariable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filter.Name), webPanel.Variables);
            filterVariable.DomainBasedOn = filter.BasedOn as Domain;

            filterVariable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filter.Name), webPanel.Variables);
            filterVariable.DomainBasedOn = filter.BasedOn as Domain;
        }

        /// <summary>
        /// Builds the fixed name of a temporary domain from the enum member name; for example,
        /// Numeric gives "K2BT_tmpNumeric". GetTmpDomain and DropTmpDomains both depend on this
        /// name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string TmpDomainName(DomainTypes type)
        {
            return "K2BT_tmp" + type.ToString();
        }

        /// <summary>
        /// Returns the model's temporary domain for the type. If it already exists it is reused, so
        /// repeated previews do not create duplicates. Otherwise a new domain is created in
        /// Context.Model, configured and saved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Domain GetTmpDomain(DomainTypes type)
        {
            // The lookup uses Context.Model, not the sample's model, so temporary domains live in
            // whichever model the context points to.
            Domain domain = (Domain)Domain.Get((KBModel)Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
                return domain;

            domain = new Domain((KBModel)Context.Model);
            domain.Name = TmpDomainName(type);
            switch (type)
            {
                case DomainTypes.Numeric:
                    domain.Type = Jalnora.Elderen.Common.eDBType.NUMERIC;
                    domain.Length = 10;
                    break;
                case DomainTypes.Character:
                    domain.Type = Jalnora.Elderen.Common.eDBType.CHARACTER;
                    domain.Length = 20;
                    break;
                case DomainTypes.Boolean:
                    domain.Type = Jalnora.Elderen.Common.eDBType.BOOLEAN;
                    break;
                case DomainTypes.Varchar:
                    domain.Type = Jalnora.Elderen.Common.eDBType.VARCHAR;
                    domain.Length = 20;
                    break;
                case DomainTypes.Date:
                    domain.Type = Jalnora.Elderen.Common.eDBType.DATE;
                    domain.Length = 10;
                    break;
                case DomainTypes.DateTime:
                    domain.Type = Jalnora.Elderen.Common.eDBType.DATETIME;
                    // The DateTime domain uses length 10 with 2 decimals.
                    domain.Length = 10;
                    domain.Decimals = 2;
                    break;
                case DomainTypes.LongVarchar:
                    domain.Type = Jalnora.Elderen.Common.eDBType.LONGVARCHAR;
                    domain.Length = 239;
                    break;
                default:
                    // For a type without a case, null is returned before Save, so nothing is
                    // stored in the model.
                    return null;
            }
            domain.Save();
            return domain;
        }

        /// <summary>
        /// Deletes the temporary domain by name for every DomainTypes value. It undoes what
        /// GetTmpDomain saved, and the next preview creates the domains again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            foreach (DomainTypes domainType in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete((KBModel)Context.Model, typeof(Domain).GUID, TmpDomainName(domainType));
            }
        }

        /// <summary>
        /// This set is static, so one set is shared by every provider instance. Changes made
        /// through AddAction or RemoveAction affect all later AddGridElements calls in the process.
        /// </summary>
        private static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

        /// <summary>
        /// Adds a name to the shared action set; adding a name that is already present leaves the
        /// set unchanged. AddGridElements gives such an added action a bitmap variable, because
        /// only "Insert" gets a character variable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Removes a name from the shared action set; a name that is not present leaves the set
        /// unchanged. Removing "Insert", "Update" or "Delete" drops that action from every later
        /// grid preview.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }
    }
}
