/*
 * Builds the HTML preview the Design System shows for a sample layout web panel, for the WorkWith,
 * Prompt, General and EntityManager layout types. GetSampleHtml asks GetSampleContent for the main
 * form, then builds each sample component's form the same way and splices that form into the main
 * one in place of its placeholder. GetSampleContent copies the sample into a temporary WebPanel
 * and wraps it in an in-memory Entity Services pattern instance with a dummy transaction. It fills
 * the element tree the layout type needs, using AddGeneralHeader, AddSubWorkWithHeader and
 * AddGridElements, and lets a preview helper turn it into form XML. GetTmpDomain saves the sample
 * domains in the model, and DropTmpDomains deletes them again by the same names.
 */
namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.Common.Extensions;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Preview;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Jalnora.SELDAZO.Functionalities;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using Artech.Packages.Patterns;
    using Artech.Packages.Patterns.Objects;
    using GarmeLin.K2B.Common;
    using GarmeLin.K2B.Common.CommonElements;
    using GarmeLin.K2B.Common.Helpers.Form;
    using GarmeLin.K2B.Common.Helpers.ObjectLayout;
    using GarmeLin.GarroTix;
    using GarmeLin.GarroTix.Code;
    using LanviRa.Utils;
    using LanviRa.Utils.Constants;
    using LanviRa.Utils.DesignSystemCfg;
    using LanviRa.Utils.Helpers;
    using LanviRa.Utils.Preview;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;

    public partial class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// Static, so one set is shared by every provider instance. AddAction and RemoveAction
        /// change it, and AddGridElements reads it each time it builds a grid, so a change affects
        /// all later previews.
        /// </summary>
        private static readonly HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };

        /// <summary>
        /// Gets the sample HTML used by the Design System. This sample HTML includes references to the selected style.
        /// </summary>
        /// <param name="sampleWebPanel">Sample web panel used by the preview provider.</param>
        /// <param name="style">Reference to StyleObject object selected in the Design System window.</param>
        /// <param name="styleName">Name of the style that is being previewed.</param>
        /// <param name="colorVariant">Name of the color variant that is being previewed.</param>
        /// <returns>Sample HTML to be used by the Design System.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            // The model is taken from the sample object and passed on to every panel, domain and
            // pattern object built below.
            KBModel model = (KBModel)sampleWebPanel.Model;
            XmlDocument previewWebFormDocument = new XmlDocument();
            // Builds the main form with all sample components passed in, so the EntityManager case
            // can check whether a SubWW component exists. The out parameter returns the temporary
            // panel that collects variables and is rendered at the end.
            previewWebFormDocument.LoadXml(GetSampleContent(sampleWebPanel, base.SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel previewWebPanel));

            // Each item pairs a component code (Item1) with its web panel (Item2). Items without a
            // panel are skipped and keep their placeholder.
            foreach (var sampleComponent in base.SampleComponents)
            {
                if (sampleComponent.Item2 != null)
                {
                    // Looks up the placeholder whose controlName is derived from the component
                    // code. If no such node exists, that component is left out of the preview.
                    XmlNode webEntityNode = previewWebFormDocument.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(sampleComponent.Item1) + "']");
                    if (webEntityNode != null)
                    {
                        XmlDocument webComponentDocument = new XmlDocument();
                        // Components are built with no nested components (null), so they are
                        // expanded one level only.
                        var sampleContent = GetSampleContent(sampleComponent.Item2, null, model, ReadOnlyVariableInGeneral, out WebPanel webComponent);
                        webComponentDocument.LoadXml(sampleContent);

                        // Only the component's MainTable is kept. If it is missing, the
                        // placeholder is left untouched.
                        XmlNode webComponentContentNode = webComponentDocument.SelectSingleNode("//table[@controlName='MainTable']");
                        if (webComponentContentNode != null)
                        {
                            // The component's own layout type decides how much wrapping
                            // FixWebComponentXml strips before the table is copied in.
                            FixWebComponentXml(sampleComponent.Item2.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), webComponentContentNode);

                            // ImportNode with deep = true copies the node and its subtree into the
                            // main document, because a node from another XmlDocument cannot be
                            // inserted directly. The copy then replaces the placeholder in its
                            // parent.
                            webEntityNode.ParentNode.ReplaceChild(previewWebFormDocument.ImportNode(webComponentContentNode, true), webEntityNode);

                            // The component's variables are merged into the preview panel, so the
                            // controls spliced in above reference variables that the panel
                            // declares.
                            LanviRa.Utils.Variables.Copy(webComponent.Parts.Get<VariablesPart>(), previewWebPanel.Variables);

                            // The panel's form is refreshed after every splice, so the final
                            // content holds all the components replaced so far.
                            previewWebPanel.WebForm.EditableContent = previewWebFormDocument.InnerXml;

                            try
                            {
                                // The content is read back inside a try, so any exception raised
                                // while reading it becomes an error page rather than escaping to
                                // the caller.
                                _ = previewWebPanel.WebForm.EditableContent;
                            }
                            catch (Exception e)
                            {
                                // SecurityElement.Escape replaces the XML special characters in
                                // the message, so the text can sit inside the returned markup.
                                return $"<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {System.Security.SecurityElement.Escape(e.Message)}</div></body>";
                            }
                        }
                    }
                }
            }

            // Reached after all components are processed, or at once when there are none. The base
            // class renders the panel with the chosen style and color variant.
            return base.GetHtmlBody(previewWebPanel, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Works only by mutating the tree. Reassigning the parameter just moves a local cursor,
        /// and only RemoveChild changes the nodes the caller imports afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            // For General layouts the cursor walks down through a leading row, then a leading
            // cell, then one more first child. For example, table > row > cell > X ends at X. If a
            // level is missing, its step is skipped.
            if (layoutType == LayoutType_Enum.General)
            {
                if (webComponentXml.ChildNodes.Count > 0)
                {
                    if (webComponentXml.ChildNodes[0].Name == "row")
                    {
                        webComponentXml = webComponentXml.ChildNodes[0];
                    }
                }

                if (webComponentXml.ChildNodes.Count > 0)
                {
                    if (webComponentXml.ChildNodes[0].Name == "cell")
                    {
                        webComponentXml = webComponentXml.ChildNodes[0];
                    }
                }

                // This third step runs whatever the first child's name is, as long as the node has
                // any child.
                if (webComponentXml.ChildNodes.Count > 0)
                {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }
            }

            // For every layout type, the first child of the node reached is removed when it is a
            // row and the XPath query finds an errorviewer element.
            if (webComponentXml.ChildNodes.Count > 0)
            {
                if (webComponentXml.ChildNodes[0].Name == "row")
                {
                    if (webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
                    {
                        webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the sample content.
        /// </summary>
        /// <param name="sampleObject">The sample object.</param>
        /// <param name="sampleComponents">The components included in the sample.</param>
        /// <param name="model">The model.</param>
        /// <param name="readOnlyVariableInGeneral">Determines whether the variable in general forms will be readonly or not</param>
        /// <param name="webPanel">The web panel built for the preview.</param>
        /// <returns>The web form content of the preview.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral,
            out WebPanel webPanel)
        {
            // The temporary panel takes the sample's module and name, so the qualified name used
            // for the Xpz lookup below matches the sample object.
            WebPanel tmpWebPanel = new WebPanel(model) { Module = sampleObject.Module };
            tmpWebPanel.Name = sampleObject.Name;
            // The out parameter is assigned before any branch can throw or return.
            webPanel = tmpWebPanel;

            LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            // The form starts as a copy of the sample's content. The switch result overwrites it
            // at the end.
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            // The layout type is read from the sample's LanviRa_LayoutType property and selects
            // the case below.
            LayoutType_Enum layoutType = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            PatternInstance esPattInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
            // The instance name is derived from the panel name. For example, a panel named
            // Customer yields CustomerPreview.
            esPattInstance.Name = webPanel.Name + "Preview";
            esPattInstance.Parent = webPanel;

            GarroTixInstance esInstance = new GarroTixInstance(esPattInstance);
            TransactionElement esTransaction = esInstance.AddTransaction();
            // An unsaved transaction only gives the pattern elements a transaction to hang from.
            esTransaction.Transaction = new Transaction(model) { Name = "DummyPreviewTransaction" };
            esTransaction.AllowEventSubscription = true;
            esTransaction.AllowUserComments = true;

            string result;
            // Sample fields for the General form, each with a caption, relative position,
            // temporary domain and theme class. Building this list calls GetTmpDomain for seven
            // domain types, which creates and saves any domain that is still missing, whatever
            // layout type is being previewed.
            IEnumerable<(string name, string caption, ElementRelativePositionEnum pos, Domain domain, string themeClass)> variables =
                new List<(string name, string caption, ElementRelativePositionEnum pos, Domain domain, string themeClass)>
                {
                    ("CustomerId", "Id", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                    ("CustomerFirstName", "First Name", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                    ("CustomerLastName", "Last Name", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                    ("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                    ("CustomerAddedDate", "Added", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                    ("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                    ("CustomerComments", "Comments", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn"),
                };

            // Every case builds on this entity manager. The components are set to Cards
            // distribution, both through the manager and through the local reference.
            EntityManagerElement entityManagerElement = esTransaction.AddEntityManager();
            entityManagerElement.CaptionValue = "\"Valor\"";
            entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
            entityManagerElement.Components.ComponentDistribution = "Cards";
            ComponentsElement componentsElement = entityManagerElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";

            // Each case fills a different part of the pattern tree and hands it to its own preview
            // helper. The helper returns the form XML as a string.
            switch (layoutType)
            {
                case LayoutType_Enum.WorkWith:
                    WorkWithElement workWithElement = esTransaction.AddWorkWith();
                    workWithElement.Description = "Object description";
                    workWithElement.NoResultsLabel = "There are no objects to show.";
                    workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    workWithElement.GenerateGridSettings = K2BGeneralSettings.Instance.GenerateGridSettings;

#pragma warning disable S1854
                    WebPanel tmpPanel = new WebPanel(model);
#pragma warning restore S1854
                    // The layout of the object is read from the configured Xpz by qualified name
                    // and type. A null result means the object is not in that file.
                    XmlNode xml = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);

                    if (xml != null)
                    {
                        // The exported XML is imported into a separate panel, so the pattern reads
                        // the layout from that copy.
                        ImportExport.ImportInObject(xml.OuterXml, tmpPanel);
                        workWithElement.PreviewLayoutObject = new LayoutObject(tmpPanel);
                        workWithElement.Attributes = new AttributesElement(model);

                        AddGridElements(webPanel, esInstance, workWithElement);

                        WorkWithObject workWithPattObject = new WorkWithObject(model, workWithElement);

                        WorkWithPreviewHelper helper = new WorkWithPreviewHelper(webPanel);
                        result = helper.ApplyWebFormTransformations(workWithPattObject, esInstance);
                    }
                    else
                    {
                        // When the object is missing, the result is an error HTML body instead of
                        // form XML.
                        result = ObjectNotFoundInXpz(webPanel);
                    }
                    break;

                case LayoutType_Enum.Prompt:
                    // Prompts are previewed as a SubWorkWith grid hung under the entity manager's
                    // components.
                    SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);

#pragma warning disable S1854
                    WebPanel tmpPanelPrompt = new WebPanel(model);
#pragma warning restore S1854
                    XmlNode xmlPrompt = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);

                    if (xmlPrompt != null)
                    {
                        ImportExport.ImportInObject(xmlPrompt.OuterXml, tmpPanelPrompt);
                        subWorkWithElement.PreviewLayoutObject = new LayoutObject(tmpPanelPrompt);
                        subWorkWithElement.Attributes = new AttributesElement();
                        // Variables of the imported layout are copied into the preview panel
                        // before the grid adds its own variables.
                        Variables.Copy(tmpPanelPrompt.Variables, webPanel.Variables);

                        AddGridElements(webPanel, esInstance, subWorkWithElement);

                        // After all the copies and additions, each variable gets a sequential Id
                        // starting at 100. For example, three variables get 100, 101 and 102.
                        int id = 100;
                        foreach (var webPanelVariable in webPanel.Variables.Variables)
                        {
                            webPanelVariable.Id = id++;
                        }

                        SubWorkWithPreviewHelper helper = new SubWorkWithPreviewHelper(webPanel);
                        result = helper.ApplyWebFormTransformations(new SubWorkWithObject(model, subWorkWithElement), esInstance);
                    }
                    else
                    {
                        result = ObjectNotFoundInXpz(webPanel);
                    }
                    break;

                case LayoutType_Enum.General:
                    GeneralElement generalElement = AddGeneralHeader(componentsElement);
                    // Update and Delete modes are turned on before AddStandardActions, so it adds
                    // actions for these modes.
                    generalElement.Modes.Update = true;
                    generalElement.Modes.Delete = true;

                    esInstance.AddStandardActions(generalElement, true);

                    generalElement.ContentInDisplayMode = K2BESComponentContent.Attributes.ToString();
                    generalElement.ContentInEditModes = K2BESComponentContent.Attributes.ToString();
                    generalElement.Attributes = new AttributesInFormSectionElement();

                    // Each sample field becomes a form-section variable. GetOrCreate also makes
                    // sure the panel has a variable with the same name and domain for the
                    // generated controls to bind to.
                    foreach (var variable in variables)
                    {
                        VariableInFormSectionElement attVariable = generalElement.Attributes.AddVariableInFormSection(variable.name);
                        attVariable.Description = variable.caption;
                        attVariable.BasedOn = variable.domain;
                        attVariable.ElementRelativePosition = variable.pos;
                        attVariable.ThemeClass = variable.themeClass;

                        // A null setting leaves ReadOnly at its default. Only a non-null value
                        // overrides it.
                        if (null != readOnlyVariableInGeneral)
                        {
                            attVariable.ReadOnly = (bool)readOnlyVariableInGeneral;
                        }

                        var webPanelVar = LanviRa.Utils.Variables.GetOrCreate(variable.name, webPanel.Variables);
                        webPanelVar.DomainBasedOn = variable.domain;
                    }

                    // The default responsive sizes are computed from the items added above, so
                    // this must come after the loop. The value is then round-tripped through its
                    // string form by the type converter.
                    string responsiveSizesValue = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, model).ToString();
                    generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(responsiveSizesValue);

                    GeneralPreviewHelper generalhelper = new GeneralPreviewHelper(webPanel);
                    result = generalhelper.ApplyWebFormTransformations(new GeneralObject(model, generalElement), esInstance);
                    break;

                case LayoutType_Enum.EntityManager:
                    (string, WebPanel) subWWComponent = default;
                    // Looks for a sample component with code SubWW, the code AddSubWorkWithHeader
                    // assigns. The SubWW grid header is added only when such a component exists,
                    // and the helper is told whether it does.
                    bool subWWExists = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWWComponent);
                    if (subWWExists)
                    {
                        AddSubWorkWithHeader(entityManagerElement, model);
                    }

                    // The General header is always added for entity managers, with or without a
                    // SubWW component.
                    AddGeneralHeader(componentsElement);

                    EntityManagerPreviewHelper entityManagerPreviewHelper = new EntityManagerPreviewHelper(webPanel, subWWExists);
                    result = entityManagerPreviewHelper.ApplyWebFormTransformations(new EntityManagerObject(model, entityManagerElement), esInstance);
                    break;

                default:
                    // Any other layout type ends the preview with an exception.
                    throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
            }

            // The result is stored as the panel's form as well as returned. GetSampleHtml loads
            // the returned string as XML and edits the stored form.
            webPanel.WebForm.EditableContent = result;
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ObjectNotFoundInXpz(WebPanel webPanel)
        {
            // The message names the missing object and the full path of the Xpz file that was
            // searched.
            string errorMessage = $"Object {webPanel.QualifiedNameString} not found in '{DesignSystemCfg.Xpz.FullXpzFileName}'.";
            // The message is reported through K2BOutput and also returned as a red-bordered HTML
            // body, which the caller uses in place of form XML.
            K2BOutput.InternalError(errorMessage);
            return $"<body><div style=\"color:red; border: red 1px solid\">{errorMessage}</div></body>";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
        {
            // The component is added under the Preview component type name, then given the General
            // code and the Form description.
            GeneralElement generalElement = componentsElement.AddGeneral(K2BESComponentType.Preview.ToString());
            generalElement.Code = K2BESComponentType.General.ToString();
            generalElement.Description = K2BESComponentContent.Form.ToString();

            // Three bottom-placed sample buttons, one for each button class of the preview: main
            // action, standard and minimal action.
            generalElement.Actions = new ActionsElement();
            ActionElement primaryActionElement = new ActionElement("Primary") { Caption = "Primary button" };
            primaryActionElement.Layout = ActionLayout.Bottom.ToString();
            primaryActionElement.ButtonClass = "LanviRaButton_MainAction";
            generalElement.Actions.Add(primaryActionElement);

            ActionElement secondaryActionElement = new ActionElement("Secondary") { Caption = "Secondary button" };
            secondaryActionElement.Layout = ActionLayout.Bottom.ToString();
            secondaryActionElement.ButtonClass = "Button_Standard";
            generalElement.Actions.Add(secondaryActionElement);

            ActionElement tertiaryActionElement = new ActionElement("Tertiary") { Caption = "Tertiary button" };
            tertiaryActionElement.Layout = ActionLayout.Bottom.ToString();
            tertiaryActionElement.ButtonClass = "LanviRaButton_MinimalAction";
            generalElement.Actions.Add(tertiaryActionElement);

            return generalElement;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
        {
            SubWorkWithElement subWoWithElement = entityManagerElement.Components.AddSubWorkWith();
            subWoWithElement.Description = "Grid";
            subWoWithElement.NoResultsLabel = "There are no objects to show.";
            subWoWithElement.PageCount = subWoWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            // An unsaved dummy transaction serves as the related transaction, so the grid can be
            // generated without a real one.
            subWoWithElement.RelatedTransaction = new Transaction(model) { Name = "DummyRelatedTransaction" };

            // The code SubWW is the value GetSampleContent looks for with HasComponentByCode in
            // the EntityManager case.
            subWoWithElement.Code = "SubWW";
            return subWoWithElement;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
        {
            Variable varVariable;
            FilterAttributeElement filterAttributeElement;

            gridElement.Actions = new ActionsElement();

            // Standard actions and their variables
            foreach (string actionName in availableActions)
            {
                ActionElement action = (ActionElement)gridElement.Actions.AddAction(actionName);
                esInstance.CopyPropertiesFromSettings(action, gridElement);

                varVariable = LanviRa.Utils.Variables.GetOrCreate(actionName, webPanel.Variables);
                // The Insert action's variable is character typed. Every other action, including
                // any added through AddAction, gets a bitmap variable.
                if (actionName == "Insert")
                {
                    varVariable.Type = eDBType.CHARACTER;
                }
                else
                {
                    varVariable.Type = eDBType.BITMAP;
                }
            }

            // Action variables shown in the grid
            varVariable = LanviRa.Utils.Variables.GetOrCreate("Action1", webPanel.Variables);
            varVariable.Type = eDBType.CHARACTER;
            ActionElement gridAction = (ActionElement)gridElement.Actions.AddAction(varVariable.Name);
            gridAction.Layout = "InGrid";
            gridAction.MoveToOverflowMenu = "Always";

            varVariable = LanviRa.Utils.Variables.GetOrCreate("Action2", webPanel.Variables);
            varVariable.Type = eDBType.CHARACTER;
            gridAction = (ActionElement)gridElement.Actions.AddAction(varVariable.Name);
            gridAction.Layout = "InGrid";
            gridAction.MoveToOverflowMenu = "Always";

            // Grid columns
            IEnumerable<(string name, string caption, Domain domain)> variables =
                new List<(string name, string caption, Domain domain)>
                {
                    ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                    ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                    ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                    ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                    ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
                };

            // Each column is added as a grid variable with a caption, a temporary domain and
            // runtime column selection. The panel also gets a boolean visibility variable for it,
            // named by CommonVariable.
            foreach (var variable in variables)
            {
                VariableElement variableElement = (VariableElement)gridElement.Attributes.AddVariable(variable.name);
                variableElement.Description = variable.caption;
                variableElement.UseInWorkWith = true;
                variableElement.BasedOn = variable.domain;
                variableElement.AllowRuntimeColumnSelection = true;

                varVariable = LanviRa.Utils.Variables.GetOrCreate(variable.name, webPanel.Variables);
                varVariable.DomainBasedOn = variable.domain;

                varVariable = LanviRa.Utils.Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(variable.name), webPanel.Variables);
                varVariable.Type = eDBType.BOOLEAN;
            }

            // Selection variable
            varVariable = LanviRa.Utils.Variables.GetOrCreate("Selected", webPanel.Variables);
            varVariable.Type = eDBType.BOOLEAN;
            varVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

            // Paging and column selection on the grid follow the instance's grid settings.
            gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;
            gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;

            // Rows per page variable
            if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                varVariable = LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
                varVariable.Type = eDBType.NUMERIC;
                varVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
                varVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
            }

            // Filters
            gridElement.Filter = new FilterElement { IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter };

            filterAttributeElement = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Name");
            filterAttributeElement.BasedOn = GetTmpDomain(DomainTypes.Character);
            // SplitCamelCase builds the caption from the filter name. For a single word such as
            // Name, the caption is the name itself.
            filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
            filterAttributeElement.FilterType = "Standard";
            // The condition refers to the FirstColumn grid variable created above.
            filterAttributeElement.Condition = "&FirstColumn like '%';";
            filterAttributeElement.ElementRelativePosition = ElementRelativePositionEnum.Vertical;
            varVariable = LanviRa.Utils.Variables.GetOrCreate(filterAttributeElement.Name, webPanel.Variables);
            varVariable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;

            filterAttributeElement = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Age");
            filterAttributeElement.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
            filterAttributeElement.FilterType = "NumericRange";
            // The Age range filter is vertical only when the pattern instance name contains
            // Vertical, and horizontal otherwise.
            filterAttributeElement.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Vertical : ElementRelativePositionEnum.Horizontal;
            // A NumericRange filter is backed by two variables, a From and a To, whose names
            // ConditionsHelper derives from the filter name. Both get the numeric domain.
            varVariable = LanviRa.Utils.Variables.GetOrCreate(ConditionsHelper.GetFromVariable(filterAttributeElement.Name), webPanel.Variables);
            varVariable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
            varVariable = LanviRa.Utils.Variables.GetOrCreate(ConditionsHelper.GetToVariable(filterAttributeElement.Name), webPanel.Variables);
            varVariable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string TmpDomainName(DomainTypes type) => $"K2BT_tmp{type}";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Domain GetTmpDomain(DomainTypes type)
        {
            // An existing domain with the temporary name is reused as it is, so repeated previews
            // do not create duplicates.
            Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null) return domain;

            // A new domain is created only on first use of a type. It is configured below and
            // saved in Context.Model.
            domain = new Domain(Context.Model);
            domain.Name = TmpDomainName(type);

            switch (type)
            {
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

                case DomainTypes.Numeric:
                    domain.Type = eDBType.NUMERIC;
                    domain.Length = 10;
                    break;

                case DomainTypes.Date:
                    domain.Type = eDBType.DATE;
                    domain.Length = 10;
                    break;

                case DomainTypes.DateTime:
                    domain.Type = eDBType.DATETIME;
                    domain.Length = 10;
                    // DateTime is the only type that also sets decimals.
                    domain.Decimals = 2;
                    break;

                case DomainTypes.Boolean:
                    // Boolean sets no length.
                    domain.Type = eDBType.BOOLEAN;
                    break;

                default:
                    // An unhandled type returns null before Save, so no domain is stored for it.
                    return null;
            }

            domain.Save();

            return domain;
        }

        /// <summary>
        /// Removes the domains created on the fly to use as sample.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            // Attempts to delete one domain for every DomainTypes value, whether or not a preview
            // created it. This removes the domains that GetTmpDomain saved under the same names.
            foreach (DomainTypes eachType in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(eachType));
            }
        }

        /// <summary>
        /// Adds an action to the grid
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            // Adds the name to the static set shared by all instances. Later AddGridElements calls
            // add the action with a bitmap variable, unless the name is Insert.
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Removes an action from the grid
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            // Removes the name from the shared set, including the built-in Insert, Update and
            // Delete, so later grids omit that action.
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }
    }
}
