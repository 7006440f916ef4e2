/*
 * Builds an HTML preview of a sample layout object. It copies the sample's variables and form into
 * a throwaway web panel and attaches a pattern instance with a dummy transaction. The sample's
 * layout type then picks which element gets hard-coded sample variables, actions, columns and
 * filters before a matching preview helper rewrites the panel's form. Each listed sample component
 * is rendered the same way, and its MainTable is spliced into the host form in place of its
 * placeholder. Temporary domains named from DomainTypes are looked up or created and saved on
 * demand, and DropTmpDomains deletes them. The static action set is shared by every instance and
 * read on each grid build, so AddAction and RemoveAction change all later previews.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Preview;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Packages.Patterns.Objects;
using System.Security;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// Static, so every provider instance shares it. AddGridElements creates one grid action
        /// and one same-named host variable per entry, and AddAction and RemoveAction edit the set.
        /// </summary>
        private static HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };

        #region Public Methods

        /// <summary>
        /// Renders the host sample first. Then, for each component that has a web panel and a
        /// placeholder, it renders the component alone and swaps the placeholder for the
        /// component's MainTable. The merged XML becomes the host panel's form, and GetHtmlBody
        /// turns that panel into the final HTML with the chosen style and color variant.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            var model = sampleWebPanel.Model;

            var htmlBody = new XmlDocument();
            // webPanel is the host panel built by GetSampleContent. The loop below copies
            // component variables into it and rewrites its form after each splice.
            htmlBody.LoadXml(GetSampleContent(sampleWebPanel, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanel));

            foreach ((string controlName, WebPanel wp) component in SampleComponents)
            {
                // Entries without a web panel produce no content, so their placeholder stays in
                // the host form untouched.
                if (component.wp == null)
                    continue;

                // The placeholder is matched by the control name that ControlNames derives from
                // the component's control name. If the host form has no such node, the component
                // is skipped.
                var node = htmlBody.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(component.controlName) + "']");

                if (node == null)
                    continue;

                var webComponenthtmlBody = new XmlDocument();
                // Components are rendered with a null component list, so a component nested inside
                // a component is never expanded.
                webComponenthtmlBody.LoadXml(GetSampleContent(component.wp, null, model, ReadOnlyVariableInGeneral, out WebPanel webComponentWP));

                // Only the component's MainTable is carried over. If its generated form has no
                // such table, nothing is replaced.
                var webComponentXML = webComponenthtmlBody.SelectSingleNode("//table[@controlName='MainTable']");

                if (webComponentXML == null)
                    continue;

                // Trimming uses the component's own layout type, read from its property, not the
                // host's.
                FixWebComponentXml(component.wp.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), webComponentXML);

                // A node from another XmlDocument cannot be inserted directly. ImportNode with
                // deep set to true copies the table and all its descendants into the host document
                // first.
                node.ParentNode.ReplaceChild(htmlBody.ImportNode(webComponentXML, true), node);
                // The spliced controls refer to the component's variables, so those must exist on
                // the host panel too.
                Variables.Copy(webComponentWP.Parts.Get<VariablesPart>(), webPanel.Variables);
                // Written after every splice, so the host form always holds the result of the
                // splices done so far.
                webPanel.WebForm.EditableContent = htmlBody.InnerXml;

                // Reading EditableContent back checks the form just written. If it throws, the
                // whole preview becomes a red error box, and the remaining components are not
                // processed.
                try
                {
                    var content = webPanel.WebForm.EditableContent;
                }
                catch (Exception e)
                {
                    // SecurityElement.Escape replaces XML special characters in the message so it
                    // can sit inside the returned markup.
                    return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(e.Message) + "</div></body>";
                }
            }

            return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// For a LayoutPage component it walks down a leading row, then a leading cell, then the
        /// first child; table&gt;row&gt;cell&gt;table ends on the inner table. Reassigning the
        /// parameter only moves a local cursor. The XML changes only when that node's first child
        /// is a row and the errorviewer query finds a match; then that first row is removed.
        /// </summary>
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            if (layoutType == LayoutType_Enum.LayoutPage)
            {
                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
                    webComponentXml = webComponentXml.ChildNodes[0];

                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
                    webComponentXml = webComponentXml.ChildNodes[0];

                if (webComponentXml.ChildNodes.Count > 0)
                    webComponentXml = webComponentXml.ChildNodes[0];
            }

            if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
            {
                var firstRow = webComponentXml.ChildNodes[0];

                if (firstRow.SelectSingleNode("//errorviewer") != null)
                    firstRow.ParentNode.RemoveChild(firstRow);
            }
        }

        /// <summary>
        /// Builds the host web panel from the sample's module, name, variables and form, plus a
        /// pattern instance named after the panel. The sample's layout type picks one of four
        /// element setups, each passed to its preview helper; the helper's output is stored as the
        /// panel's form and returned. Grid and FlexBox return error markup when the export file
        /// lacks the panel. Any other layout type throws.
        /// </summary>
        private static string GetSampleContent(object sampleObject, IEnumerable<(string controlName, WebPanel wp)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            // The parameters are typed object and cast here, so a sample that is not a KBObject or
            // a model that is not a KBModel fails with an InvalidCastException.
            webPanel = new WebPanel((KBModel)model)
            {
                Module = ((KBObject)sampleObject).Module,
                Name = ((KBObject)sampleObject).Name
            };

            Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);

            // Seeds the panel with the sample's form; the helper output replaces it at the end of
            // the method.
            webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

            var layoutType = ((KBObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            // The instance is named from the panel and parented to it, e.g. a sample named
            // CustomerWW gives an instance named CustomerWWPreview.
            var patternInstance = new PatternInstance((KBModel)model, SELDAZOPattern.EntityServices.Guid) { Name = webPanel.Name + "Preview", Parent = webPanel };
            var esInstance = new GarroTixInstance(patternInstance);

# region Add Transaction

            // The transaction is not saved in this code; it only gives the entity manager and
            // work-with elements a parent to hang from.
            var transaction = esInstance.AddTransaction();
            transaction.Transaction = new Transaction((KBModel)model) { Name = "DummyPreviewTransaction" };
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;

# endregion

# region Variables Definition

            // Only the LayoutPage case reads this list. GetTmpDomain still runs for each entry
            // before the switch, so these domains are looked up or created and saved whatever the
            // layout type.
            var variableBlocks = new List<(string name, string description, ElementRelativePositionEnum position, Domain domain, string theme)>
                {
                    ("CustomerId", "Id", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                    ("CustomerFirstName", "First Name", ElementRelativePositionEnum.Right, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                    ("CustomerLastName", "Last Name", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                    ("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                    ("CustomerAddedDate", "Added", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                    ("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Right, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                    ("CustomerComments", "Comments", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
                };

# endregion

# region Components

            // Created for every layout type. The FlexBox, LayoutPage and EntityManager cases
            // attach their elements under it.
            var entityManager = transaction.AddEntityManager();
            entityManager.CaptionValue = "\"Valor\"";
            entityManager.ComponentsUIGeneration = "DefinedInComponents";
            entityManager.Components.ComponentDistribution = "Cards";

            var components = entityManager.Components;
            components.Code = "Components";
            components.ComponentDistribution = "Cards";

            WorkWithElement workWith;
            WebPanel tmpCommonWP;
            XmlNode commonXML;
            WorkWithObject workWithObj;
            string sampleContent;

            switch (layoutType)
            {
# region Grid (WorkWith)

                // Grid builds a work-with element on the transaction and renders it through
                // WorkWithPreviewHelper.
                case LayoutType_Enum.Grid:

                    workWith = transaction.AddWorkWith();
                    workWith.Description = "Object description";
                    workWith.NoResultsLabel = "There are no objects to show.";
                    // The page count is taken from the instance's grid settings rather than set to
                    // a fixed number.
                    workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

                    tmpCommonWP = new WebPanel((KBModel)model);
                    // The panel's qualified name and type are looked up in the design system
                    // configuration export. The XML found there is imported into a fresh panel
                    // that serves as the layout template.
                    commonXML = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);

                    // Missing XML is logged as an internal error. break skips the helper, so the
                    // error markup is still stored as the form below and returned.
                    if (commonXML == null)
                    {
                        SELDAZOOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        sampleContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        break;
                    }

                    ImportExport.ImportInObject(commonXML.OuterXml, tmpCommonWP);

                    workWith.PreviewLayoutObject = new LayoutObject(tmpCommonWP);

                    workWith.Attributes = new AttributesElement((KBModel)model);

                    // Fills both the work-with element and the host panel with actions, columns,
                    // filters and their variables.
                    AddGridElements(webPanel, esInstance, workWith);

                    workWithObj = new WorkWithObject((KBModel)model, workWith);

                    var wwHelper = new WorkWithPreviewHelper(webPanel);

                    sampleContent = wwHelper.ApplyWebFormTransformations(workWithObj, esInstance);
                    break;

# endregion
# region SDT

                // FlexBox builds a sub work-with under the entity manager and renders it through
                // SubWorkWithPreviewHelper.
                case LayoutType_Enum.FlexBox:

                    var subWorkWithElement = AddSubWorkWithHeader(entityManager, model);

                    tmpCommonWP = new WebPanel((KBModel)model);
                    commonXML = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);

                    if (commonXML == null)
                    {
                        SELDAZOOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        sampleContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        break;
                    }

                    ImportExport.ImportInObject(commonXML.OuterXml, tmpCommonWP);

                    subWorkWithElement.PreviewLayoutObject = new LayoutObject(tmpCommonWP);
                    subWorkWithElement.Attributes = new AttributesElement();

                    // Unlike Grid, this case also copies the template panel's variables into the
                    // host panel.
                    Variables.Copy(tmpCommonWP.Variables, webPanel.Variables);

                    AddGridElements(webPanel, esInstance, subWorkWithElement);

                    // By this point variables from the sample, the template and AddGridElements
                    // are merged. Each gets a consecutive Id from 100, so three variables get 100,
                    // 101 and 102.
                    var grids = 100;
                    foreach (Variable variable in webPanel.Variables.Variables)
                    {
                        variable.Id = grids++;
                    }

                    var subWWHelper = new SubWorkWithPreviewHelper(webPanel);

                    sampleContent = subWWHelper.ApplyWebFormTransformations(new SubWorkWithObject((KBModel)model, subWorkWithElement), esInstance);
                    break;

# endregion
# region Form

                // LayoutPage builds a form section of sample variables under a general element.
                case LayoutType_Enum.LayoutPage:

                    var generalElement = AddGeneralHeader(components);
                    // The Update and Delete modes are set before AddStandardActions, which
                    // receives the element with those modes already on.
                    generalElement.Modes.Update = true;
                    generalElement.Modes.Delete = true;
                    esInstance.AddStandardActions(generalElement, true);

                    generalElement.ContentInDisplayMode = "Attributes";
                    generalElement.ContentInEditModes = "Attributes";

                    generalElement.Attributes = new AttributesInFormSectionElement();
                    foreach (var variableBlock in variableBlocks)
                    {
                        var attributeInFormSection = generalElement.Attributes.AddVariableInFormSection(variableBlock.name);
                        attributeInFormSection.Description = variableBlock.description;
                        attributeInFormSection.BasedOn = variableBlock.domain;
                        attributeInFormSection.ElementRelativePosition = variableBlock.position;
                        attributeInFormSection.ThemeClass = variableBlock.theme;
                        // With null, ReadOnly is left at the element's default; only an explicit
                        // true or false is applied.
                        if (readOnlyVariableInGeneral.HasValue)
                            attributeInFormSection.ReadOnly = readOnlyVariableInGeneral.Value;
                        // Gives the host panel a same-named variable on the same domain, so each
                        // form section control is backed by a variable.
                        Variables.GetOrCreate(variableBlock.name, webPanel.Variables).DomainBasedOn = variableBlock.domain;
                    }

                    // Default responsive sizes are computed from the section's items. They are
                    // then turned into a string and converted back through the converter into the
                    // typed property.
                    var defaultResponsiveSizesValue = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection((IEnumerable<IK2BInstanceElement>)generalElement.Attributes.Items, (KBModel)model).ToString();
                    generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(defaultResponsiveSizesValue);

                    var generalHelper = new GeneralPreviewHelper(webPanel);

                    sampleContent = generalHelper.ApplyWebFormTransformations(new GeneralObject((KBModel)model, generalElement), esInstance);
                    break;

# endregion
# region Table

                // EntityManager renders the whole entity manager: a general header, plus a sub
                // work-with when one is requested.
                case LayoutType_Enum.EntityManager:

                    (string, WebPanel) subWorkWithComponent = default;
                    // Looks for a component with code SubWW in the supplied list; only the boolean
                    // result is used. GetSampleHtml passes the sample components, but a nested
                    // component render passes null.
                    bool wwSdt = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);

                    // When true, a sub work-with is added before the general header, and the same
                    // flag is passed to the helper.
                    if (wwSdt)
                        AddSubWorkWithHeader(entityManager, model);

                    // Reuses the generalElement variable declared in the LayoutPage case; in C#,
                    // all sections of one switch share a scope for declarations.
                    generalElement = AddGeneralHeader(components);

                    var emHelper = new EntityManagerPreviewHelper(webPanel, wwSdt);

                    sampleContent = emHelper.ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, entityManager), esInstance);
                    break;

# endregion
                default:
                    // GetSampleHtml does not catch this, so an unknown layout type reaches the
                    // caller as an exception.
                    throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
            }

# endregion

            // The panel keeps the generated content, which GetSampleHtml loads as XML and splices
            // components into.
            webPanel.WebForm.EditableContent = sampleContent;
            return sampleContent;
        }

        /// <summary>
        /// Adds a general element named Preview with code General to the components element. It is
        /// given three bottom-placed buttons, primary, secondary and tertiary, each with its own
        /// button class. The parameter is typed object and cast to ComponentsElement.
        /// </summary>
        private static GeneralElement AddGeneralHeader(object componentsElement)
        {
            var generalElement = (GeneralElement)((ComponentsElement)componentsElement).AddGeneral("Preview");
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

        private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
        {
            // Adds a sub work-with with code SubWW under the entity manager's components. Its
            // related transaction is new and unsaved, and its page count comes from the instance's
            // grid settings.
            var subWorkWith = (SubWorkWithElement)((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
            subWorkWith.Description = "Grid";
            subWorkWith.NoResultsLabel = "There are no objects to show.";
            subWorkWith.PageCount = subWorkWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWith.RelatedTransaction = new Transaction((KBModel)model);
            subWorkWith.RelatedTransaction.Name = "DummyRelatedTransaction";
            subWorkWith.Code = "SubWW";
            return subWorkWith;
        }

        /// <summary>
        /// gridElement is cast to IK2BESComponent, IGridElement and IGarroTixInstanceElement, so it
        /// must implement all three. esInstance must be a GarroTixInstance, and webPanel a
        /// WebPanel. Every element added here also gets a matching host variable.
        /// </summary>
        private static void AddGridElements(object webPanel, object esInstance, object gridElement)
        {
            Variable tmpVariable;
            FilterAttributeElement filterAttribute;
            ActionElement action;

            // Actions
            ((IK2BESComponent)gridElement).Actions = new ActionsElement();

            // Each action takes its properties from the instance settings. Only Insert gets a
            // character variable; every other name, including ones added through AddAction, gets a
            // bitmap variable.
            foreach (var actionName in availableActions)
            {
                action = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(actionName);
                ((GarroTixInstance)esInstance).CopyPropertiesFromSettings(action, gridElement as IGridElement);

                tmpVariable = Variables.GetOrCreate(actionName, ((WebPanel)webPanel).Variables);

                if (actionName.Equals("Insert"))
                    tmpVariable.Type = eDBType.CHARACTER;
                else
                    tmpVariable.Type = eDBType.BITMAP;
            }

            // Two more actions, Action1 and Action2, are added on top of the set. They are placed
            // in the grid, always moved to the overflow menu, and backed by character variables.
            tmpVariable = Variables.GetOrCreate("Action1", ((WebPanel)webPanel).Variables);
            tmpVariable.Type = eDBType.CHARACTER;
            action = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(tmpVariable.Name);
            action.Layout = "InGrid";
            action.MoveToOverflowMenu = "Always";

            tmpVariable = Variables.GetOrCreate("Action2", ((WebPanel)webPanel).Variables);
            tmpVariable.Type = eDBType.CHARACTER;
            action = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(tmpVariable.Name);
            action.Layout = "InGrid";
            action.MoveToOverflowMenu = "Always";

            // Attributes
            var availableAttributesTuple = 
                new List<(string name, string description, Domain domain)>
                {
                    ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                    ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                    ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                    ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                    ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
                };

            // Each column becomes a grid variable element with runtime column selection enabled.
            // The host panel gets a same-named variable on that domain, plus a boolean variable
            // whose name CommonVariable derives for that column's visibility.
            foreach (var (name, description, domain) in availableAttributesTuple)
            {
                var attribute = (VariableElement)((IGridElement)gridElement).Attributes.AddVariable(name);
                attribute.Description = description;
                attribute.UseInWorkWith = true;
                attribute.BasedOn = domain;
                attribute.AllowRuntimeColumnSelection = true;

                tmpVariable = Variables.GetOrCreate(name, ((WebPanel)webPanel).Variables);
                tmpVariable.DomainBasedOn = domain;

                tmpVariable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(name), ((WebPanel)webPanel).Variables);
                tmpVariable.Type = eDBType.Boolean;
            }

            // A boolean host variable shown as a checkbox.
            tmpVariable = Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
            tmpVariable.Type = eDBType.Boolean;
            tmpVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

            // Settings
            var gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;

            ((IGridElement)gridElement).Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            ((IGridElement)gridElement).Attributes.PageOptions = gridSettings.PageDefaultOptions;
            ((IGridElement)gridElement).Attributes.Page = gridSettings.WorkWithGrid.Page;

            // A rows-per-page variable is created only when the page options string is not blank.
            // Its ControlValues are derived from that string by CommonGridGenerationHelper.
            if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                tmpVariable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
                tmpVariable.Type = eDBType.NUMERIC;
                tmpVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit);
                tmpVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }

            // Filters
            ((IGridElement)gridElement).Filter = new FilterElement();
            ((IGridElement)gridElement).Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

            // Name is a standard filter with its caption split from the camel-case name. Its
            // condition is on &FirstColumn, and a same-named host variable holds its value.
            filterAttribute = (FilterAttributeElement)((IGridElement)gridElement).Filter.AddFilterAttribute("Name");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.Left;
            tmpVariable = Variables.GetOrCreate(filterAttribute.Name, ((WebPanel)webPanel).Variables);
            tmpVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            // Age is a numeric range filter stored in two host variables, the from and to names
            // given by Conditions. It sits on the left when the instance name contains Vertical; a
            // sample named FilterVertical gives the instance FilterVerticalPreview and so the left
            // side, otherwise the right.
            filterAttribute = (FilterAttributeElement)((IGridElement)gridElement).Filter.AddFilterAttribute("Age");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            filterAttribute.ElementRelativePosition = ((IGarroTixInstanceElement)gridElement).Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Left : ElementRelativePositionEnum.Right;
            tmpVariable = Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
            tmpVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;
            tmpVariable = Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
            tmpVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;
        }

        /// <summary>
        /// Appends the enum member name to the K2BT_tmp prefix, so Numeric gives K2BT_tmpNumeric.
        /// GetTmpDomain and DropTmpDomains both build names here, so lookup and deletion match.
        /// </summary>
        private static string TmpDomainName(DomainTypes type)
        {
            return "K2BT_tmp" + type;
        }

        /// <summary>
        /// Works against LanviRa.Utils.Context.Model, not the model passed to GetSampleContent. An
        /// existing domain with the derived name is reused. Otherwise a new one is created with a
        /// fixed type and length per DomainTypes value, and an unhandled value returns null without
        /// saving.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {

# region Existing Domain

            var tmpDomain = (Domain)Domain.Get(LanviRa.Utils.Context.Model, new QualifiedName(TmpDomainName(type)));

            if (tmpDomain != null)
                return tmpDomain;

# endregion

# region New Domain

            tmpDomain = new Domain(LanviRa.Utils.Context.Model) { Name = TmpDomainName(type) };

            switch (type)
            {
                case DomainTypes.Numeric:
                    tmpDomain.Type = eDBType.NUMERIC;
                    tmpDomain.Length = 10;
                    break;
                case DomainTypes.Character:
                    tmpDomain.Type = eDBType.CHARACTER;
                    tmpDomain.Length = 20;
                    break;
                case DomainTypes.Varchar:
                    tmpDomain.Type = eDBType.VARCHAR;
                    tmpDomain.Length = 20;
                    break;
                case DomainTypes.Date:
                    tmpDomain.Type = eDBType.DATE;
                    tmpDomain.Length = 10;
                    break;
                case DomainTypes.DateTime:
                    tmpDomain.Type = eDBType.DATETIME;
                    tmpDomain.Length = 10;
                    tmpDomain.Decimals = 2;
                    break;
                case DomainTypes.Boolean:
                    tmpDomain.Type = eDBType.Boolean;
                    break;
                case DomainTypes.LongVarchar:
                    tmpDomain.Type = eDBType.LONGVARCHAR;
                    tmpDomain.Length = 239;
                    break;
                default:
                    return null;
            }

            // Saved to the model, so later calls find it through Domain.Get instead of creating
            // another.
            tmpDomain.Save();
            return tmpDomain;

# endregion

        }

        /// <summary>
        /// Deletes by name the domain for every DomainTypes value, including types that were never
        /// created in this model.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (var type in Enum.GetValues(typeof(DomainTypes)))
                KBObjectUtils.Delete(LanviRa.Utils.Context.Model, typeof(Domain).GUID, TmpDomainName((DomainTypes)type));
        }

        /// <summary>
        /// Adds the name to the static set, so every provider instance shows this action in later
        /// grid previews.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        /// <summary>
        /// Removes the name from the static set, so no provider instance shows this action in later
        /// grid previews.
        /// </summary>
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }

        #endregion

    }
}
