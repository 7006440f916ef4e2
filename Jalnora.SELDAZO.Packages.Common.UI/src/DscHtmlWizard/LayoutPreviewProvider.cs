/*
 * Renders a design-system layout preview as HTML. A sample web panel is copied into a new WebPanel
 * and wrapped in a temporary Entity Services pattern instance with a dummy transaction. Grid,
 * filter, attribute and action elements matching the panel's layout type are added, and a preview
 * helper turns them into web form XML. GetSampleHtml then puts each embedded sample component's
 * rendered main table in place of that component's placeholder in the host form before producing
 * the final HTML body. Sample fields use temporary domains that are saved in the model on first
 * use and reused afterwards. The grid actions come from one static set that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common.Properties;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Artech.Udm.Framework;
using System.Security;
using System.Collections;
using Artech.Common.Helpers;
using GarmeLin.K2B.Common.Helpers.Form;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// The set of actions given by the user for the main actions group.
        /// </summary>
        static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

        /// <summary>
        /// Method to render an object's contents in a webpage
        /// </summary>
        /// <returns>Html content to display.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            // The same model is passed to every GetSampleContent call below, so the host panel and
            // each component panel are built in one model.
            KBModel model = sampleWebPanel.Model;

            XmlDocument completedBody = new XmlDocument();
            // The host panel's form is rendered first and parsed as XML. Its out webPanel later
            // receives the merged form and the component variables, and is the panel finally
            // turned into HTML.
            completedBody.LoadXml(GetSampleContent(sampleWebPanel, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanel));

            // Each entry pairs a control name in the host form with the sample panel to embed
            // there. An entry is skipped when its panel is null or its placeholder is missing from
            // the host XML, and the placeholder then stays as rendered.
            foreach ((string controlName, WebPanel samplePanel) in this.SampleComponents)
            {
                if (samplePanel != null)
                {
                    // The placeholder is found by the controlName attribute that
                    // ControlNames.ComponentWebComponent derives from the entry's name.
                    XmlNode webComponent = completedBody.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(controlName) + "']");
                    if (webComponent != null)
                    {
                        XmlDocument componentDocument = new XmlDocument();
                        // Components are rendered with a null component list, so only one level of
                        // embedding is resolved.
                        string webComponentContent = GetSampleContent(samplePanel, null, model, ReadOnlyVariableInGeneral, out WebPanel componentPanel);
                        componentDocument.LoadXml(webComponentContent);

                        /// Element replacement
                        XmlNode mainTable = componentDocument.SelectSingleNode("//table[@controlName='MainTable']") as XmlNode;
                        // Only the component's MainTable is embedded. A component form without one
                        // leaves the placeholder untouched and adds no variables to the host.
                        if (mainTable != null)
                        {
                            // The trimming uses the component's own layout type, not the host's,
                            // and changes the MainTable subtree in place before it is imported.
                            FixWebComponentXml(samplePanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), mainTable);

                            // A deep ImportNode is required because mainTable belongs to
                            // componentDocument, and ReplaceChild rejects a node owned by another
                            // document.
                            XmlNode replacementNode = completedBody.ImportNode(mainTable, true);
                            webComponent.ParentNode.ReplaceChild(replacementNode, webComponent);

                            // The variables referenced by the embedded table are copied into the
                            // host panel so the merged form can resolve them.
                            Variables.Copy(componentPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
                            // The merged XML is stored after each component, so later iterations
                            // and GetHtmlBody see the form with every replacement made so far.
                            webPanel.WebForm.EditableContent = completedBody.InnerXml;
                            try
                            {
                                // The value read here is discarded; the read only serves to bring
                                // out an exception from the stored form. When one is thrown, the
                                // whole preview becomes an inline error block and the remaining
                                // components are not processed.
                                string content = webPanel.WebForm.EditableContent;
                            }
                            catch (Exception e)
                            {
                                // SecurityElement.Escape turns characters such as < and & in the
                                // message into XML entities before the message is placed in the
                                // markup.
                                return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(e.Message) + "</div></body>";
                            }
                        }
                    }
                }
            }

            // When no component was embedded, webPanel still holds the content that
            // GetSampleContent set.
            return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Removes relevant HTML structural elements from the sample panel GeneXus object.
        /// </summary>
        /// <param name="layoutType">Layout type of the previewed object.</param>
        /// <param name="webComponentXml">Rendered HTML for layout preview.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            // Descend into the inner content of the form.
            if (layoutType == LayoutType_Enum.General)
            {
                // For General layouts a local cursor moves down through an optional leading row,
                // then an optional leading cell. For example, MainTable > row > cell > table ends
                // on the inner table. Reassigning the parameter only moves this cursor, but the
                // removal below still changes the caller's tree.
                if (webComponentXml.ChildNodes.Count > 0 && ((XmlNode)webComponentXml.ChildNodes[0]).Name == "row")
                {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }

                if (webComponentXml.ChildNodes.Count > 0 && ((XmlNode)webComponentXml.ChildNodes[0]).Name == "cell")
                {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }

                // This third step takes the first child without checking its name, whenever there
                // is one.
                if (webComponentXml.ChildNodes.Count > 0)
                {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }
            }

            // Remove error viewer.
            if (webComponentXml.ChildNodes.Count > 0 && ((XmlNode)webComponentXml.ChildNodes[0]).Name == "row")
            {
                // When a search for an errorviewer element from the leading row finds a match,
                // that first row is removed. Because the cursor points into the caller's
                // MainTable, the removal carries over into the imported node.
                if (((XmlNode)webComponentXml.ChildNodes[0]).SelectSingleNode("//errorviewer") != null)
                {
                    webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
                }
            }                       
        }

        /// <summary>
        /// Builds the web form content of a sample object according to its layout type.
        /// </summary>
        /// <returns>The generated web form content.</returns>
        /// <param name="sampleObject">Sample object to preview.</param>
        /// <param name="sampleComponents">Names of components and their corresponding sample web panel objects.</param>
        /// <param name="model">The current KB model.</param>
        /// <param name="readOnlyVariableInGeneral">Whether the output should be read-only in general attributes preview.</param>
        /// <param name="webPanel">Sample panel object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string name, WebPanel panel)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            // A new WebPanel in the given model takes the sample's module, name, variables and
            // form content. The transformations below store their output on this new panel, not on
            // the sample object.
            webPanel = new WebPanel(model);
            webPanel.Module = sampleObject.Module;
            webPanel.Name = sampleObject.Name;
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            // The layout type read from the sample's LanviRa_LayoutType property selects a branch
            // of the switch below. Any value outside the four handled cases throws.
            LayoutType_Enum layoutType = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

            PatternInstance esPattern;
            GarroTixInstance esInstance;

            // A temporary Entity Services pattern instance is named after the panel with a Preview
            // suffix and parented to it. It supplies the settings and standard actions the preview
            // elements draw on, and its dummy transaction is the root the other elements hang
            // from.
            esPattern = new PatternInstance(model, K2BPattern.EntityServices.Guid);
            esPattern.Name = webPanel.Name + @"Preview";
            esPattern.Parent = webPanel;
            esInstance = new GarroTixInstance(esPattern);
            TransactionElement transaction = esInstance.AddTransaction();
            transaction.Transaction = new Transaction(model);
            transaction.Transaction.Name = @"DummyPreviewTransaction";
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;
            
            // Seven sample fields feed the General branch, each with a name, caption, relative
            // position, temporary domain and theme class. The list is built before the switch, so
            // GetTmpDomain is called for every entry on every call, whichever branch runs.
            IEnumerable<(string name, string description, ElementRelativePositionEnum relative, Domain domain, string themeClass)> attributes = new List<(string name, string description, ElementRelativePositionEnum relative, Domain domain, string themeClass)>()
            {
                ( "CustomerId", "Id", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                ( "CustomerFirstName", "First Name", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                ( "CustomerLastName", "Last Name", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                ( "CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                ( "CustomerAddedDate", "Added", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                ( "CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                ( "CustomerComments", "Comments", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn"),
            };
            EntityManagerElement entityManager;
            ComponentsElement components;
            WorkWithElement workWith;
            GeneralElement general;
            WebPanel workWithPanel;

            string workWithContent;
            XmlNode mainLayoutElement;
            WorkWithObject workWithObject;
            SubWorkWithElement header;
            int variableId;

            // The entity manager and its card-distributed components container are created for
            // every layout. WorkWith is the only branch that attaches its element to the
            // transaction instead of under them.
            entityManager = transaction.AddEntityManager();
            entityManager.CaptionValue = @"""Valor""";
            entityManager.ComponentsUIGeneration = "DefinedInComponents";
            entityManager.Components.ComponentDistribution = "Cards";
            components = entityManager.Components;
            components.Code = "Components";
            components.ComponentDistribution = "Cards";

            switch (layoutType)
            {
                case LayoutType_Enum.WorkWith:
                    // WorkWith takes its page count from the pattern instance's work-with grid
                    // settings.
                    workWith = transaction.AddWorkWith();
                    workWith.Description = "Object description";
                    workWith.NoResultsLabel = "There are no objects to show.";
                    workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    
                    workWithPanel = new WebPanel(model);
                    // The sample panel's definition is read from the Design System Configuration
                    // export by qualified name, then imported into a fresh panel that serves as
                    // the preview layout. As in the SubWorkWith branch, a null result returns an
                    // inline error message instead.
                    mainLayoutElement = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    if (mainLayoutElement == null)
                    {
                        K2BOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
                        workWithContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        // Breaking here skips the grid setup. The error block then becomes the
                        // panel's form at the end of the method, and the caller parses it as the
                        // host XML.
                        break;
                    }
                    // The exported definition fills workWithPanel only, which becomes the layout
                    // object for the helper. The generated variables reach webPanel through
                    // AddGridElements.
                    ImportExport.ImportInObject(mainLayoutElement.OuterXml, workWithPanel);
                    workWith.PreviewLayoutObject = new LayoutObject(workWithPanel);
                    workWith.Attributes = new AttributesElement(model);
                    AddGridElements(webPanel, esInstance, workWith);

                    workWithObject = new WorkWithObject(model, workWith);
                    var workWithHelper = new WorkWithPreviewHelper(webPanel);
                    workWithContent = workWithHelper.ApplyWebFormTransformations(workWithObject, esInstance);

                    break;
                case LayoutType_Enum.SubWorkWith:
                    // The SubWorkWith header is a SubWW component under the entity manager, built
                    // by AddSubWorkWithHeader with a dummy related transaction.
                    header = AddSubWorkWithHeader(entityManager, model);
                    workWithPanel = new WebPanel(model);
                    mainLayoutElement = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    if (mainLayoutElement == null)
                    {
                        K2BOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
                        workWithContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                    }
                    else
                    {
                        ImportExport.ImportInObject(mainLayoutElement.OuterXml, workWithPanel);
                        header.PreviewLayoutObject = new LayoutObject(workWithPanel);
                        header.Attributes = new AttributesElement();

                        // The exported layout's variables are merged into webPanel before the grid
                        // variables are added, so both sets end up on the sample panel.
                        Variables.Copy(workWithPanel.Variables, webPanel.Variables);
                        AddGridElements(webPanel, esInstance, header);

                        // After the merge, every variable is renumbered in order from 100; five
                        // variables, for example, get Ids 100 to 104. Variables from the two
                        // sources therefore never share an Id.
                        variableId = 100;
                        foreach (var variable in webPanel.Variables.Variables)
                        {
                            variable.Id = variableId++;
                        }

                        SubWorkWithObject subWorkWithObject = new SubWorkWithObject(model, header);
                        workWithContent = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(subWorkWithObject, esInstance);
                    }
                    break;
                case LayoutType_Enum.General:
                    // General builds a form section with Update and Delete modes and the standard
                    // actions, and shows the seven sample attributes in both display and edit
                    // modes.
                    general = AddGeneralHeader(components);
                    general.Modes.Update = true;
                    general.Modes.Delete = true;
                    esInstance.AddStandardActions(general, true);
                    general.ContentInDisplayMode = "Attributes";
                    general.ContentInEditModes = "Attributes";

                    general.Attributes = new AttributesInFormSectionElement();                    

                    foreach (var item in attributes)
                    {
                        // Each sample field becomes a form-section variable element. A webPanel
                        // variable of the same name is created or reused with the same temporary
                        // domain, so the form can bind to it.
                        VariableInFormSectionElement attribute = general.Attributes.AddVariableInFormSection(item.name);
                        attribute.Description = item.description;
                        attribute.BasedOn = item.domain;
                        attribute.ElementRelativePosition = item.relative;
                        attribute.ThemeClass = item.themeClass;

                        // A null readOnlyVariableInGeneral leaves ReadOnly at the element's
                        // default; true or false sets it explicitly.
                        if (readOnlyVariableInGeneral.HasValue) attribute.ReadOnly = readOnlyVariableInGeneral.Value;

                        Variables.GetOrCreate(item.name, webPanel.Variables).DomainBasedOn = item.domain;
                    }

                    // Default responsive sizes are computed from the attributes just added. They
                    // reach the section by passing through their string form into
                    // K2BESResponsiveSizes via the converter.
                    var itemSizes = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(general.Attributes.Items, model);
                    general.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(itemSizes.ToString());

                    var generalObject = new GeneralObject(model, general);
                    var generalHelper = new GeneralPreviewHelper(webPanel);
                    string content = generalHelper.ApplyWebFormTransformations(generalObject, esInstance);
                    // General and EntityManager store their content and return inside the switch,
                    // so they skip the shared assignment at the end of the method.
                    webPanel.WebForm.EditableContent = content;

                    return content;
                case LayoutType_Enum.EntityManager:
                    // The SubWW grid is added only when HasComponentByCode reports a component
                    // with code SubWW in sampleComponents, the same code AddSubWorkWithHeader
                    // assigns. The same flag tells EntityManagerPreviewHelper whether that grid
                    // exists.
                    var foundSubWorkWith = HasComponentByCode(sampleComponents, @"SubWW", out _);
                    if (foundSubWorkWith)
                    {
                        AddSubWorkWithHeader(entityManager, model);
                    }
                    // A general form is always added after any SubWW grid. Here it gets no
                    // attributes or modes, only the buttons from AddGeneralHeader.
                    general = AddGeneralHeader(components);

                    var emHelper = new EntityManagerPreviewHelper(webPanel, foundSubWorkWith);
                    string emContent = emHelper.ApplyWebFormTransformations(new EntityManagerObject(model, entityManager), esInstance);

                    webPanel.WebForm.EditableContent = emContent;
                    return emContent;
                default:
                    // The message names the unhandled layout value. GetSampleHtml calls this
                    // method outside its try block, so the exception reaches its caller.
                    throw new Exception($"Unexpected component layout object type '{layoutType}'.");
            }

            // Only WorkWith and SubWorkWith reach this line, including their not-found error
            // paths.
            webPanel.WebForm.EditableContent = workWithContent;
            return workWithContent;
        }

        /// <summary>
        /// Creates the general header element necessary to be added to a structural object.
        /// </summary>
        /// <param name="componentsElement">Element to add the general edit header to.</param>
        /// <returns>The created general element.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
        {
            // The element is registered under the name Preview with code General. Replacing
            // Actions with a new collection discards any actions AddGeneral created. The three
            // bottom buttons are added in primary, secondary and tertiary order, and the General
            // branch later adds the standard actions to the same element.
            GeneralElement generalElement = componentsElement.AddGeneral(@"Preview");
            generalElement.Code = @"General";
            generalElement.Description = @"Form";

            generalElement.Actions = new ActionsElement();
            ActionElement button = new ActionElement(@"Primary");
            button.Caption = @"Primary button";
            button.Layout = @"Bottom";
            button.ButtonClass = @"LanviRaButton_MainAction";
            generalElement.Actions.Add(button);

            button = new ActionElement(@"Secondary");
            button.Caption = @"Secondary button";
            button.Layout = @"Bottom";
            button.ButtonClass = @"Button_Standard";
            generalElement.Actions.Add(button);

            button = new ActionElement(@"Tertiary");
            button.Caption = @"Tertiary button";
            button.Layout = @"Bottom";
            button.ButtonClass = @"LanviRaButton_MinimalAction";
            generalElement.Actions.Add(button);

            return generalElement;
        }

        /// <summary>
        /// Creates the header element for the preview.
        /// </summary>
        /// <param name="entityManagerElement">The EM element to append the header to.</param>
        /// <param name="model">KB Model.</param>
        /// <returns>The created header element.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
        {
            // The code SubWW is what the EntityManager branch of GetSampleContent looks for among
            // the sample components. The page count copies the pattern's work-with grid setting.
            // The related transaction is a dummy created here and not saved by this method.
            SubWorkWithElement subWorkWithElement = entityManagerElement.Components.AddSubWorkWith();
            subWorkWithElement.Description = @"Grid";
            subWorkWithElement.NoResultsLabel = @"There are no objects to show.";
            subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWithElement.RelatedTransaction = new Transaction(model);
            subWorkWithElement.RelatedTransaction.Name = @"DummyRelatedTransaction";
            subWorkWithElement.Code = @"SubWW";

            return subWorkWithElement;
        }

        /// <summary>
        /// Initializes the grid element for the preview.
        /// </summary>
        /// <param name="webPanel">Sample Web Panel.</param>
        /// <param name="esInstance">Entity services instance.</param>
        /// <param name="gridElement">Grid element to populate.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
        {
            Variable variable;
            FilterAttributeElement filterAttribute;
            ActionElement gridAction;

            // Existing actions on the grid element are discarded. The new set is built from the
            // static availableActions, so changes made through AddAction and RemoveAction appear
            // in the next preview.
            gridElement.Actions = new ActionsElement();

            foreach (string actionName in availableActions)
            {
                ActionElement action = gridElement.Actions.AddAction(actionName);
                // Each action copies its properties from the instance settings for this grid
                // before its variable is prepared.
                esInstance.CopyPropertiesFromSettings(action, gridElement);

                variable = Variables.GetOrCreate(actionName, webPanel.Variables);
                // Insert gets a character variable. Every other action, including any added
                // through AddAction, gets a bitmap variable.
                if (actionName == @"Insert")
                {
                    variable.Type = eDBType.CHARACTER;
                }
                else
                {
                    variable.Type = eDBType.BITMAP;
                }
            }

            // Two more in-grid actions, named after the character variables Action1 and Action2,
            // are always added and always moved to the overflow menu, whatever availableActions
            // holds.
            variable = Variables.GetOrCreate(@"Action1", webPanel.Variables);
            variable.Type = eDBType.CHARACTER;
            gridAction = gridElement.Actions.AddAction(variable.Name);
            gridAction.Layout = @"InGrid";
            gridAction.MoveToOverflowMenu = @"Always";

            variable = Variables.GetOrCreate(@"Action2", webPanel.Variables);
            variable.Type = eDBType.CHARACTER;
            gridAction = gridElement.Actions.AddAction(variable.Name);
            gridAction.Layout = @"InGrid";
            gridAction.MoveToOverflowMenu = @"Always";

            // Five sample columns are added as variable attributes with runtime column selection.
            // For each one, webPanel gets a variable with the same domain and a boolean visibility
            // variable named by CommonVariable. Names shared with the General list are reused
            // through GetOrCreate.
            foreach ((string name, string description, Domain domain) in new List<(string name, string description, Domain domain)>() 
            {
                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)), 
                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
            })
            {            
                var attribute = gridElement.Attributes.AddVariable(name);
                attribute.Description = description;
                attribute.UseInWorkWith = true;
                attribute.BasedOn = domain;
                attribute.AllowRuntimeColumnSelection = true;

                variable = Variables.GetOrCreate(name, webPanel.Variables);
                variable.DomainBasedOn = domain;

                variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(name), webPanel.Variables);
                variable.Type = eDBType.BOOLEAN;
            }

            // Selected is created as a boolean variable shown as a checkbox.
            variable = Variables.GetOrCreate(@"Selected", webPanel.Variables);
            variable.Type = eDBType.BOOLEAN;
            variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);
            
            // Column selection, page options and page size are taken from the pattern instance's
            // grid settings.
            gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;

            gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;

            // The rows-per-page combo variable exists only when default page options are set. Its
            // values come from that same options string, through CommonGridGenerationHelper.
            if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                variable = Variables.GetOrCreate(@"GridSettingsRowsPerPageVariable", webPanel.Variables);
                variable.Type = eDBType.NUMERIC;
                variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
            }

            // A new filter holds two sample filters, each paired with webPanel variables that
            // carry its domain.
            gridElement.Filter = new FilterElement();
            gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            filterAttribute = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute(@"Name");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            // Name is a standard character filter whose condition refers to the &FirstColumn
            // variable.
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.Vertical;

            variable = Variables.GetOrCreate(filterAttribute.Name, webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            filterAttribute = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute(@"Age");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            // Age is a numeric range filter. It is placed vertically only when the instance name
            // contains Vertical, and horizontally otherwise. A range needs separate from and to
            // variables, which Conditions names from the filter name.
            filterAttribute.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Vertical : ElementRelativePositionEnum.Horizontal;

            variable = Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            variable = Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
        }

        /// <summary>
        /// Names the temporary domain based on the provided type.
        /// </summary>
        /// <param name="type">Variable datatype.</param>
        /// <returns>String representation of the domain name.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string TmpDomainName(DomainTypes type)
        {
            // The name is a fixed prefix plus the enum member's name; DomainTypes.Date, for
            // example, gives K2BT_tmpDate. GetTmpDomain and DropTmpDomains both derive names this
            // way, so they refer to the same objects.
            return @"K2BT_tmp" + type.ToString();
        }

        /// <summary>
        /// Initializes a GeneXus domain of the proper type for usage as temporary domains.
        /// </summary>
        /// <param name="type">Variable datatype.</param>
        /// <returns>The created GeneXus temporary Domain.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Domain GetTmpDomain(DomainTypes type)
        {
            // An existing domain with that name in LanviRa.Utils.Context.Model is returned as it
            // is, without checking its type, length or decimals.
            Domain domain = Domain.Get(LanviRa.Utils.Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
            {
                return domain;
            }

            domain = new Domain(LanviRa.Utils.Context.Model);
            domain.Name = TmpDomainName(type);
            // Each type gets a fixed size: Numeric 10, Character and Varchar 20, Date 10, DateTime
            // 10 with 2 decimals, LongVarchar 239. Boolean sets only the type.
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
                default:
                    // A type with no case here yields null and nothing is saved, so the caller
                    // receives a null domain.
                    domain = null;
                    break;
            }

            if (domain != null)
            {
                // Saving stores the new domain in the model, so later calls find it by name
                // instead of creating another.
                domain.Save();
            }

            return domain;
        }

        /// <summary>
        /// Deletes the previously created temporary domains.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            // Each DomainTypes member's derived name is passed to KBObjectUtils.Delete with
            // typeof(Domain).GUID. A later preview recreates the domains it needs through
            // GetTmpDomain.
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
            {
                LanviRa.Utils.KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
            }
        }

        /// <summary>
        /// Adds action to sample instance.
        /// </summary>
        /// <param name="actionName">New action to add.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            // availableActions is static, so an added action appears in the grids of every later
            // preview from any provider instance. Names are compared case-sensitively, and a name
            // already present leaves the set unchanged.
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Removes an action from the instances actions to preview.
        /// </summary>
        /// <param name="actionName">Action name to remove.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            // Removal also affects all instances, and removing an absent name does nothing.
            // Removing Insert, Update or Delete drops that default from later grids until it is
            // added again.
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }
    }
}
