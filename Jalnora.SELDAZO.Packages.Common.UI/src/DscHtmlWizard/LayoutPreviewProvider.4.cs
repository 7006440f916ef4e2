/*
 * Builds HTML previews of layout samples for a design-system wizard. GetSampleHtml asks
 * GetSampleContent to turn the sample object into a temporary web panel. That panel's form comes
 * from a throwaway pattern instance with a mock transaction, attributes, grid columns, filters and
 * actions, chosen by the sample's LanviRa_LayoutType property. Each sample component that has a
 * web panel is rendered the same way, and its main table is spliced into the host form in place of
 * the matching component control, with its variables merged in. Temporary domains are created on
 * demand in Context.Model and DropTmpDomains deletes them, while grid actions come from a static
 * set that AddAction and RemoveAction change for every instance.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    /// <summary>
    /// The class is not partial, so SampleComponents, ReadOnlyVariableInGeneral and GetHtmlBody,
    /// used below without qualification, come from BasePreviewProvider.
    /// </summary>
    public class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// Renders the sample web panel first, then for each sample component re-renders the
        /// component's web panel and puts its MainTable in place of the host control whose
        /// controlName matches ControlNames.ComponentWebComponent of the component code. Components
        /// with no web panel, no matching control or no MainTable are skipped. The HTML comes from
        /// GetHtmlBody on the host panel produced by the first GetSampleContent call.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            KBModel model = sampleWebPanel.Model;
            XmlDocument componentsSampleDocument = new XmlDocument();
            componentsSampleDocument.LoadXml(GetSampleContent(sampleWebPanel, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanel));
            foreach ((string, WebPanel) tuple in SampleComponents)
            {
                if (tuple.Item2 == null)
                    continue;

                // The component code is concatenated straight into the XPath attribute literal, so
                // the match is an exact string comparison on controlName.
                XmlNode componentSampleControlClone = componentsSampleDocument.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(tuple.Item1) + "']");
                if (componentSampleControlClone == null)
                    continue;

                XmlDocument tmpComponentSampleDocument = new XmlDocument();
                // Null components are passed here, so a component render does not look for
                // sub-components of its own.
                string xmlContent = GetSampleContent(tuple.Item2, null, model, ReadOnlyVariableInGeneral, out WebPanel componentWebPanel);
                tmpComponentSampleDocument.LoadXml(xmlContent);
                XmlNode mainTableNode = tmpComponentSampleDocument.SelectSingleNode("//table[@controlName='MainTable']");
                if (mainTableNode == null)
                    continue;

                // The component's own layout type, not the host's, decides how the table is
                // trimmed before import.
                FixWebComponentXml(tuple.Item2.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), mainTableNode);
                // ImportNode with deep set to true copies the whole subtree into the host
                // document; a node owned by another XmlDocument cannot be inserted directly.
                componentSampleControlClone.ParentNode.ReplaceChild(componentsSampleDocument.ImportNode(mainTableNode, true), componentSampleControlClone);

                // The component's variables are added to the host panel so controls in the spliced
                // table refer to variables that exist there.
                Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);

                // Written after every splice, so the host form always holds the cumulative XML of
                // all components handled so far.
                webPanel.WebForm.EditableContent = componentsSampleDocument.InnerXml;

                try
                {
                    // The getter is read only to surface any exception from processing the content
                    // just assigned. On error the method returns an inline red error body at once,
                    // with the message escaped by SecurityElement.Escape, and later components are
                    // not processed.
                    _ = webPanel.WebForm.EditableContent;
                }
                catch (Exception e)
                {
                    return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(e.Message) + "</div></body>";
                }
            }

            // With no components spliced, the host form is the content GetSampleContent already
            // stored in it.
            return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Works on a component's MainTable. For LayoutWithVue it steps down to the first row, then
        /// that row's first cell, then that cell's first child, so the removal below acts on the
        /// content inside those wrappers; for other layout types it acts on the table itself.
        /// </summary>
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            if (layoutType == LayoutType_Enum.LayoutWithVue)
            {
                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
                    webComponentXml = webComponentXml.ChildNodes[0];

                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
                    webComponentXml = webComponentXml.ChildNodes[0];

                if (webComponentXml.ChildNodes.Count > 0)
                    webComponentXml = webComponentXml.ChildNodes[0];
            }

            // Removes the first child when it is a row and an errorviewer element exists; the
            // XPath starts with //, so the search covers the whole owner document rather than only
            // that row.
            if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
                webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
        }

        /// <summary>
        /// Creates a temporary WebPanel with the sample's module, name, variables and web form,
        /// then builds the preview form for its layout type. The form XML is returned and also
        /// stored in the panel, which the caller receives through the out parameter. The object
        /// parameters are cast, so a sample that is not both a KBObject and a PropertiesObject
        /// throws InvalidCastException.
        /// </summary>
        private static string GetSampleContent(object sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            //generate source for the temporary preview webpanel we will create
            webPanel = new WebPanel((KBModel)model)
            {
                Module = ((KBObject)sampleObject).Module,
                Name = ((KBObject)sampleObject).Name
            };
            Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;

            // Layout types other than the four handled below reach the default case and throw.
            LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            // For a sample named Customer the pattern instance is named CustomerPreview. It is
            // parented to the temporary panel and wrapped in a GarroTixInstance that hosts the
            // dummy transaction.
            Jalnora.Packages.Patterns.Objects.PatternInstance tmpPatternInstance =
                new Jalnora.Packages.Patterns.Objects.PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid)
                {
                    Name = $"{webPanel.Name}Preview",
                    Parent = webPanel
                };
            GarroTixInstance preview = new GarroTixInstance(tmpPatternInstance);
            TransactionElement transactionElement = preview.AddTransaction();
            transactionElement.Transaction = new Transaction((KBModel)model) { Name = "DummyPreviewTransaction" };
            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;

            //to be used in a number of places below
            List<(string, string, ElementRelativePositionEnum, Domain, string)> tmpAttributes = new List<(string, string, ElementRelativePositionEnum, Domain stringTypeDomain, string preDefStringTypeAttribute)>()
            {
                ("CustomerId", "Id", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                ("CustomerFirstName", "First Name", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                ("CustomerLastName", "Last Name", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                ("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                ("CustomerAddedDate", "Added", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                ("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                ("CustomerComments", "Comments", ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
            };

            // The entity manager's components use the Cards distribution; AddGeneralHeader and
            // AddSubWorkWithHeader attach their elements to it.
            EntityManagerElement em = transactionElement.AddEntityManager();
            em.CaptionValue = "\"Valor\"";
            em.ComponentsUIGeneration = "DefinedInComponents";
            em.Components.ComponentDistribution = "Cards";
            ComponentsElement componentsElement = em.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";

            string previewWebForm;
            switch (layoutType)
            {
                // Work-with grid preview; the page count is taken from the instance's grid
                // settings.
                case LayoutType_Enum.LayoutWithNoVue:
                    WorkWithElement ww = transactionElement.AddWorkWith();
                    ww.Description = "Object description";
                    ww.NoResultsLabel = "There are no objects to show.";
                    ww.PageCount = ww.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    WebPanel layoutObject = new WebPanel((KBModel)model);
                    // The layout source comes from the design system configuration export by
                    // qualified name; a missing object becomes an inline error form, as in the
                    // child subform branch.
                    XmlNode layoutObjectSource = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    // After the break this error body becomes the preview form, and no grid
                    // elements are added.
                    if (layoutObjectSource == null)
                    {
                        string errorMessage = "Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.";
                        K2BOutput.InternalError(errorMessage);
                        previewWebForm = "<body><div style=\"color:red; border: red 1px solid\">" + errorMessage + "</div></body>";
                        break;
                    }
                    // The exported XML is imported into a fresh WebPanel, which is wrapped as the
                    // layout object the helper applies.
                    ImportExport.ImportInObject(layoutObjectSource.OuterXml, layoutObject);
                    ww.PreviewLayoutObject = new LayoutObject(layoutObject);
                    ww.Attributes = new AttributesElement((KBModel)model);
                    // Adds actions, columns and filters to the work-with element and their
                    // matching variables to the temporary panel.
                    AddGridElements(webPanel, preview, ww);

                    WorkWithObject wwObj = new WorkWithObject((KBModel)model, ww);
                    WorkWithPreviewHelper wwHelper = new WorkWithPreviewHelper(webPanel);
                    previewWebForm = wwHelper.ApplyWebFormTransformations(wwObj, preview);
                    break;
                case LayoutType_Enum.LayoutForChildSubform:
                    // The sub work-with element is attached to the entity manager's components,
                    // not to a work-with element.
                    SubWorkWithElement subWW = AddSubWorkWithHeader(em, model);

                    layoutObject = new WebPanel((KBModel)model);
                    layoutObjectSource = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    if (layoutObjectSource == null)
                    {
                        string errorMessage = "Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.";
                        K2BOutput.InternalError(errorMessage);
                        previewWebForm = "<body><div style=\"color:red; border: red 1px solid\">" + errorMessage + "</div></body>";
                    }
                    else
                    {
                        ImportExport.ImportInObject(layoutObjectSource.OuterXml, layoutObject);
                        subWW.PreviewLayoutObject = new LayoutObject(layoutObject);
                        subWW.Attributes = new AttributesElement();
                        // The layout object's variables are copied before AddGridElements runs, so
                        // the panel holds both the layout's variables and the grid's.
                        Variables.Copy(layoutObject.Variables, webPanel.Variables);
                        AddGridElements(webPanel, preview, subWW);

                        // Renumbers every variable of the panel in enumeration order: the first
                        // gets 100, the next 101, and so on, giving each a distinct id before the
                        // transformation.
                        int mockPrescriptiveId = 100;
                        foreach (Jalnora.Genexus.Common.Variable var in webPanel.Variables.Variables)
                            var.Id = mockPrescriptiveId++;

                        SubWorkWithPreviewHelper subWWHelper = new SubWorkWithPreviewHelper(webPanel);
                        previewWebForm = subWWHelper.ApplyWebFormTransformations(new SubWorkWithObject((KBModel)model, subWW), preview);
                    }
                    break;
                // Vue layout: a General component with update and delete modes, standard actions,
                // and a form section holding the seven mock attributes.
                case LayoutType_Enum.LayoutWithVue:
                    GeneralElement generalElementHeader = AddGeneralHeader(componentsElement);
                    generalElementHeader.Modes.Update = true;
                    generalElementHeader.Modes.Delete = true;
                    preview.AddStandardActions(generalElementHeader, true);

                    generalElementHeader.ContentInDisplayMode = "Attributes";
                    generalElementHeader.ContentInEditModes = "Attributes";
                    generalElementHeader.Attributes = new AttributesInFormSectionElement();

                    foreach ((string varName, string varDescription, ElementRelativePositionEnum position, Domain attributeOrDomain, string themeClass) tmpVar in tmpAttributes)
                    {
                        VariableInFormSectionElement attribute = generalElementHeader.Attributes.AddVariableInFormSection(tmpVar.varName);
                        attribute.Description = tmpVar.varDescription;
                        attribute.BasedOn = tmpVar.attributeOrDomain;
                        attribute.ElementRelativePosition = tmpVar.position;
                        attribute.ThemeClass = tmpVar.themeClass;

                        // Read-only is set only when the nullable flag has a value; otherwise the
                        // element's default stays.
                        if (readOnlyVariableInGeneral.HasValue)
                            attribute.ReadOnly = readOnlyVariableInGeneral.Value;

                        // Each form-section element gets a panel variable of the same name based
                        // on the same domain.
                        Variables.GetOrCreate(tmpVar.varName, webPanel.Variables).DomainBasedOn = tmpVar.attributeOrDomain;
                    }

                    // The default responsive sizes are computed from the attribute items, turned
                    // into a string, and parsed back by K2BESResponsiveSizesConverter into the
                    // section's ResponsiveSizes.
                    string defaultResponsiveSizesValue = GarmeLin.K2B.Common.Helpers.Form.TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElementHeader.Attributes.Items, (KBModel)model).ToString();
                    generalElementHeader.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(defaultResponsiveSizesValue);

                    GeneralObject generalObject = new GeneralObject((KBModel)model, generalElementHeader);
                    GeneralPreviewHelper generalHelper = new GeneralPreviewHelper(webPanel);
                    previewWebForm = generalHelper.ApplyWebFormTransformations(generalObject, preview);
                    break;
                // Minimal framework layout: a sub work-with is added only when a sample component
                // has the code SubWW, and the helper is told whether it was added.
                case LayoutType_Enum.LayoutWithNoVueAndMinimalFramework:
                    (string, WebPanel) subWWComponent = default;
                    bool hasSubWWComponent = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWWComponent);
                    if (hasSubWWComponent)
                        AddSubWorkWithHeader(em, model);
                    GeneralElement generalElement = AddGeneralHeader(componentsElement);
                    EntityManagerObject emObject = new EntityManagerObject((KBModel)model, em);
                    EntityManagerPreviewHelper entityManagerHelper = new EntityManagerPreviewHelper(webPanel, hasSubWWComponent);
                    previewWebForm = entityManagerHelper.ApplyWebFormTransformations(emObject, preview);
                    break;
                default:
                    throw new Exception($"Unexpected component layout object type '{layoutType}'.");
            }

            // Error bodies from the branches above are stored in the form too, so the caller
            // always gets XML back.
            webPanel.WebForm.EditableContent = previewWebForm;

            return previewWebForm;
        }

        /// <summary>
        /// Adds a General component to the components element. It carries three bottom actions,
        /// Primary, Secondary and Tertiary, each with its own button class. The parameter is cast
        /// to ComponentsElement.
        /// </summary>
        private static GeneralElement AddGeneralHeader(object componentsElement)
        {
            GeneralElement generalElementHeader = ((ComponentsElement)componentsElement).AddGeneral("Preview");
            generalElementHeader.Code = "General";
            generalElementHeader.Description = "Form";

            generalElementHeader.Actions = new ActionsElement();
            ActionElement primaryAction = new ActionElement("Primary");
            primaryAction.Caption = "Primary button";
            primaryAction.Layout = "Bottom";
            primaryAction.ButtonClass = "LanviRaButton_MainAction";
            generalElementHeader.Actions.Add(primaryAction);

            ActionElement secondaryAction = new ActionElement("Secondary");
            secondaryAction.Caption = "Secondary button";
            secondaryAction.Layout = "Bottom";
            secondaryAction.ButtonClass = "Button_Standard";
            generalElementHeader.Actions.Add(secondaryAction);

            ActionElement tertiaryAction = new ActionElement("Tertiary");
            tertiaryAction.Caption = "Tertiary button";
            tertiaryAction.Layout = "Bottom";
            tertiaryAction.ButtonClass = "LanviRaButton_MinimalAction";
            generalElementHeader.Actions.Add(tertiaryAction);

            return generalElementHeader;
        }

        /// <summary>
        /// The element's code is SubWW, the code the minimal framework branch looks for among
        /// sample components. Its related transaction is a new, unsaved dummy named
        /// DummyRelatedTransaction.
        /// </summary>
        private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
        {
            SubWorkWithElement subWW = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
            subWW.Description = "Grid";
            subWW.NoResultsLabel = "There are no objects to show.";
            subWW.PageCount = subWW.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWW.RelatedTransaction = new Transaction((KBModel)model);
            subWW.RelatedTransaction.Name = "DummyRelatedTransaction";
            subWW.Code = "SubWW";

            return subWW;
        }

        /// <summary>
        /// Fills a grid element with actions, five mock columns, a selection checkbox, paging
        /// options and two filters. Each name also gets a panel variable through
        /// Variables.GetOrCreate, so a name already present reuses the existing variable.
        /// </summary>
        private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
        {
            // CustomerIsLocal and CustomerAddedDate reuse names from the form-section attributes;
            // the other three columns have generic names.
            IEnumerator<(string, string, Domain)> mockedAttributes = new List<(string, string, Domain)>()
            {
                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
            }.GetEnumerator();

            IK2BESComponent gridComponent = (IK2BESComponent)gridElement;
            // Grid settings come from the grid element's own instance; esInstance is used only to
            // copy settings into the sampled actions.
            GarroTixInstance gridInstance = (GarroTixInstance)((IGarroTixInstanceElement)gridElement).Instance;

            FilterAttributeElement filterAttribute;
            Jalnora.Genexus.Common.Variable variable;
            ActionElement inGridAction;

            gridComponent.Actions = new ActionsElement();
            // With the default set this adds Insert, Update and Delete; Insert gets a character
            // variable and every other action a bitmap variable.
            foreach (string actionName in availableActions)
            {
                ActionElement sampleAction = (ActionElement)gridComponent.Actions.AddAction(actionName);
                esInstance.CopyPropertiesFromSettings(sampleAction, gridElement);

                Jalnora.Genexus.Common.Variable action = Variables.GetOrCreate(actionName, webPanel.Variables);
                if (actionName == "Insert")
                    action.Type = eDBType.CHARACTER;
                else
                    action.Type = eDBType.BITMAP;
            }

            // Two in-grid actions are always added, independent of the shared set, and both are
            // set to move to the overflow menu.
            variable = Variables.GetOrCreate("Action1", webPanel.Variables);
            variable.Type = eDBType.CHARACTER;
            inGridAction = (ActionElement)gridComponent.Actions.AddAction(variable.Name);
            inGridAction.Layout = "InGrid";
            inGridAction.MoveToOverflowMenu = "Always";

            variable = Variables.GetOrCreate("Action2", webPanel.Variables);
            variable.Type = eDBType.CHARACTER;
            inGridAction = (ActionElement)gridComponent.Actions.AddAction(variable.Name);
            inGridAction.Layout = "InGrid";
            inGridAction.MoveToOverflowMenu = "Always";

            // For each column the grid gets a variable element with runtime column selection
            // allowed. The panel gets a variable on the same domain and a Boolean visibility
            // variable named by CommonVariable.GetIsVisibleVariableNameForVariable.
            while (mockedAttributes.MoveNext())
            {
                string attributeName = mockedAttributes.Current.Item1;

                VariableElement gridAttribute = (VariableElement)gridElement.Attributes.AddVariable(attributeName);
                gridAttribute.Description = mockedAttributes.Current.Item2;
                gridAttribute.UseInWorkWith = true;
                gridAttribute.BasedOn = mockedAttributes.Current.Item3;
                gridAttribute.AllowRuntimeColumnSelection = true;

                Jalnora.Genexus.Common.Variable attribute = Variables.GetOrCreate(attributeName, webPanel.Variables);
                attribute.DomainBasedOn = mockedAttributes.Current.Item3;

                Jalnora.Genexus.Common.Variable tmpVar = Variables.GetOrCreate(GarmeLin.K2B.Common.CommonElements.CommonVariable.GetIsVisibleVariableNameForVariable(attributeName), webPanel.Variables);
                tmpVar.Type = eDBType.Boolean;
            }

            // Selected is a Boolean shown as a checkbox.
            variable = Variables.GetOrCreate("Selected", webPanel.Variables);
            variable.Type = eDBType.Boolean;
            variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CHECKBOX);

            gridElement.Attributes.AllowRuntimeColumnSelection = gridInstance.Settings.Grid.AllowRuntimeColumnSelection;
            gridElement.Attributes.PageOptions = gridInstance.Settings.Grid.PageDefaultOptions;
            gridElement.Attributes.Page = gridInstance.Settings.Grid.WorkWithGrid.Page;

            // The rows-per-page combobox variable is created only when the default page options
            // string is not blank; its values are derived from that string.
            if (!string.IsNullOrWhiteSpace(gridInstance.Settings.Grid.PageDefaultOptions))
            {
                Jalnora.Genexus.Common.Variable perPageVariable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
                perPageVariable.Type = eDBType.NUMERIC;
                perPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.COMBOBOX);
                perPageVariable.SetPropertyValue("ControlValues", GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridInstance.Settings.Grid.PageDefaultOptions));
            }

            // Whether the generic filter appears follows the global K2BGeneralSettings value.
            gridElement.Filter = new FilterElement();
            gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            // Standard Name filter on a character domain, with a condition against the FirstColumn
            // variable.
            filterAttribute = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Name");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.Vertical;
            variable = Variables.GetOrCreate(filterAttribute.Name, webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            // Age is a numeric range filter, vertical only when the grid instance name contains
            // Vertical and otherwise horizontal. It needs the from and to variables created below
            // rather than one variable named Age.
            filterAttribute = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Age");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            filterAttribute.ElementRelativePosition = gridInstance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Vertical : ElementRelativePositionEnum.Horizontal;
            variable = Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
            variable = Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
        }

        /// <summary>
        /// For example DomainTypes.Date gives K2BT_tmpDate.
        /// </summary>
        private static string TmpDomainName(DomainTypes type)
        {
            return "K2BT_tmp" + type.ToString();
        }

        /// <summary>
        /// One temporary domain exists per member, and DropTmpDomains walks all seven.
        /// </summary>
        private enum DomainTypes
        {
            Numeric, Character, Varchar, Date, Boolean, LongVarchar, DateTime
        }

        /// <summary>
        /// Returns the domain of that name from Context.Model if present; otherwise creates,
        /// configures and saves it. Numeric and Date get length 10, DateTime length 10 with 2
        /// decimals, Character and Varchar length 20, LongVarchar length 239, and Boolean only its
        /// type. The default case is reached only by values outside the seven members and returns
        /// null without saving.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain retVal = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));

            if (retVal != null)
                return retVal;

            retVal = new Domain(Context.Model);
            retVal.Name = TmpDomainName(type);

            switch (type)
            {
                case DomainTypes.Numeric:
                    retVal.Type = eDBType.NUMERIC;
                    retVal.Length = 10;
                    break;
                case DomainTypes.Date:
                    retVal.Type = eDBType.DATE;
                    retVal.Length = 10;
                    break;
                case DomainTypes.DateTime:
                    retVal.Type = eDBType.DATETIME;
                    retVal.Length = 10;
                    retVal.Decimals = 2;
                    break;
                case DomainTypes.Boolean:
                    retVal.Type = eDBType.Boolean;
                    break;
                case DomainTypes.Character:
                    retVal.Type = eDBType.CHARACTER;
                    retVal.Length = 20;
                    break;
                case DomainTypes.Varchar:
                    retVal.Type = eDBType.VARCHAR;
                    retVal.Length = 20;
                    break;
                case DomainTypes.LongVarchar:
                    retVal.Type = eDBType.LONGVARCHAR;
                    retVal.Length = 239;
                    break;
                default:
                    return null;
            }

            retVal.Save();

            return retVal;
        }

        /// <summary>
        /// Deletes each temporary domain by its name in Context.Model.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
        }

        /// <summary>
        /// Static, so all instances share one set, and changes through AddAction or RemoveAction
        /// affect every later grid preview. HashSet does not define enumeration order, so the order
        /// in which actions are added to grids is not fixed.
        /// </summary>
        private static readonly HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };
        /// <summary>
        /// A name already in the set is left as is, so duplicates never occur.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        /// <summary>
        /// Removing a name not in the set does nothing.
        /// </summary>
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
    }
}
