/*
 * Renders HTML previews of layout objects by building throwaway web panels and pattern instances
 * around a sample object. GetSampleHtml asks GetSampleContent for the main object's form XML. For
 * each sample component that has a web panel, it builds that component's form separately, trims
 * its MainTable with FixWebComponentXml and splices it over the matching component placeholder
 * before rendering with GetHtmlBody. GetSampleContent picks one of four layout types and fills a
 * dummy transaction's pattern elements, using AddGeneralHeader, AddSubWorkWithHeader and
 * AddGridElements to add sample actions, columns, filters and the web panel variables they need.
 * Sample attributes are typed through temporary domains that GetTmpDomain saves in the model on
 * first use and DropTmpDomains deletes, while grid actions come from a static set that AddAction
 * and RemoveAction change for every instance.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// Returns an HTML body for the preview, or an error body when reading back the merged form
        /// content throws. The main content is built once, and each component then changes the same
        /// XmlDocument, so later components are looked up in a document that already holds earlier
        /// replacements.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName)
        {
            KBModel model = null;
            var result = new XmlDocument();

            model = sampleObject.Model; //don't dispose model object!
            // The out web panel collects the variables and form of every component merged below,
            // and it is the one finally rendered.
            result.LoadXml(GetSampleContent(sampleObject, SampleComponents, model, out var webPanel));

            foreach (var sampleComponent in SampleComponents)
            {
                // Components without a web panel keep their placeholder node unchanged.
                if (sampleComponent.Item2 != null)
                {
                    // If no component node carries this control name, the component is skipped
                    // without any error.
                    var xpath = "//component[@controlName='" + ControlNames.ComponentWebComponent(sampleComponent.Item1) + "']";
                    var webComponentXml = result.SelectSingleNode(xpath);
                    if (webComponentXml != null)
                    {
                        var webComponentXmlAux = new XmlDocument();
                        // The component is built with null sample components, so splicing goes
                        // only one level deep.
                        var webComponentXmlStr = GetSampleContent(sampleComponent.Item2, null, model, out var webPanelAux);
                        webComponentXmlAux.LoadXml(webComponentXmlStr);
                        // Only the component's MainTable is kept. When the component has none, its
                        // placeholder stays in place.
                        var tableControl = webComponentXmlAux.SelectSingleNode("//table[@controlName='MainTable']");

                        if (tableControl != null)
                        {
                            // Trimming runs on the auxiliary document before ImportNode, so any
                            // row removed here is not copied into the result.
                            FixWebComponentXml(sampleComponent.Item2.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), tableControl);

                            // ImportNode makes a deep copy owned by the result document, which
                            // ReplaceChild needs because nodes cannot move between documents
                            // directly.
                            webComponentXml.ParentNode.ReplaceChild(result.ImportNode(tableControl, true), webComponentXml);

                            // Copies the component's variables into the main panel so the controls
                            // in the spliced table have definitions there.
                            LanviRa.Utils.Variables.Copy(webPanelAux.Parts.Get<VariablesPart>(), webPanel.Variables);
                            // The merged XML is stored after every splice. The getter is then read
                            // inside the try, so a failure on reading it back becomes an error
                            // body, with the exception message XML-escaped, instead of an
                            // exception.
                            webPanel.WebForm.EditableContent = result.InnerXml;
                            try
                            {
                                var editableContent = webPanel.WebForm.EditableContent;
                            }
                            catch (Exception ex)
                            {
                                return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " 
                                    + SecurityElement.Escape(ex.Message) + "</div></body>";
                            }
                        }
                    }
                }
            }

            // Renders whatever form the main web panel holds after all splices.
            return GetHtmlBody(webPanel, style, styleName, null);
        }

        /// <summary>
        /// For Form layouts the cursor is walked down through a leading row, then a leading cell,
        /// then any first child, and each step happens only when that child exists (and, for the
        /// first two, has the expected name). Reassigning the parameter moves only a local cursor;
        /// the XML changes only at RemoveChild, on whichever node was reached.
        /// </summary>
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            if (layoutType == LayoutType_Enum.Form)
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

            // The errorviewer path starts with //, so this test searches the whole owner document
            // rather than only the first row. When it finds one, the first row of the reached node
            // is removed.
            if (webComponentXml.ChildNodes.Count > 0 &&
                webComponentXml.ChildNodes[0].Name == "row" &&
                webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
            {
                webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

        /// <summary>
        /// Builds a fresh web panel that mirrors the sample object's module, name, variables and
        /// form, generates form content for the object's layout type through a preview helper, and
        /// stores that content in the panel. The parameters are typed object and cast, so
        /// sampleObject must be a KBObject that is also a PropertiesObject and model must be a
        /// KBModel, or the casts throw InvalidCastException.
        /// </summary>
        private static string GetSampleContent(object sampleObject, IEnumerable<ValueTuple<string, WebPanel>> sampleComponents, object model, out WebPanel webPanel)
        {
            webPanel = new WebPanel((KBModel)model);
            webPanel.Module = ((KBObject)sampleObject).Module;
            webPanel.Name = ((KBObject)sampleObject).Name;
            LanviRa.Utils.Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

            // The layout type read here selects the switch case below, and any value outside the
            // four handled cases throws.
            LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

            // The pattern instance is named after the web panel plus "Preview" (a panel named Foo
            // gives FooPreview) and is parented to it.
            PatternInstance patternInstance = new PatternInstance((KBModel)model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
            patternInstance.Name = webPanel.Name + "Preview";
            patternInstance.Parent = webPanel;
            var esInstance = new GarroTixInstance(patternInstance);
            // Every layout hangs its elements off this dummy transaction.
            var transaction = esInstance.AddTransaction();
            transaction.Transaction = new Transaction((KBModel)model);
            transaction.Transaction.Name = "DummyPreviewTransaction";
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;

            string webFormContent;
            // Each tuple holds the variable name, the caption, the NoSkip flag, the domain and the
            // theme class, in that order. Only the Form case uses this list, but building it calls
            // GetTmpDomain five distinct types, which may save domains for every layout.
            var columnsInfo = new List<ValueTuple<string, string, Boolean, Domain, string>>
            {
                new ValueTuple<string, string, Boolean, Domain, string>("CustomerId", "Id", false,
                     GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                new ValueTuple<string, string, Boolean, Domain, string>("CustomerFirstName", "First Name", true,
                     GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                new ValueTuple<string, string, Boolean, Domain, string>("CustomerLastName", "Last Name", false,
                     GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                new ValueTuple<string, string, Boolean, Domain, string>("CustomerBirthDate", "BirthDate", true,
                     GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                new ValueTuple<string, string, Boolean, Domain, string>("CustomerAddedDate", "Added", false,
                     GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                new ValueTuple<string, string, Boolean, Domain, string>("CustomerIsLocal", "Is Local", true,
                     GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                new ValueTuple<string, string, Boolean, Domain, string>("CustomerComments", "Comments", false,
                     GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
            };

            // The entity manager serves the SubWorkWith and EntityManager cases, and its
            // components element serves the Form and EntityManager cases.
            var entityManagerElement = transaction.AddEntityManager();
            // The caption is a quoted literal, so the value itself includes the double quotes.
            entityManagerElement.CaptionValue = "\"Valor\"";
            entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
            entityManagerElement.Components.ComponentDistribution = "Cards";
            var componentsElement = entityManagerElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";
            switch (layoutType)
            {
                case LayoutType_Enum.WorkWith:
                    var workWithElement = transaction.AddWorkWith();
                    workWithElement.Description = "Object description";
                    workWithElement.NoResultsLabel = "There are no objects to show.";
                    // The page count is taken from the instance's work-with grid settings rather
                    // than set to a fixed number.
                    workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    //Set preview layout object
                    WebPanel replaceObject = new WebPanel((KBModel)model);
                    // Looks up the layout object in the design system export by the panel's
                    // qualified name and type; the null-conditional yields null when it is absent.
                    string replaceObjectXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type)?.OuterXml;
                    // When the object is missing, the error is logged and the red error body
                    // becomes the form content, which is then stored and returned like normal
                    // content.
                    if (replaceObjectXml == null)
                    {
                        K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        webFormContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        break;
                    }
                    // The export XML is imported into a new panel that serves as the preview
                    // layout object.
                    ImportExport.ImportInObject(replaceObjectXml, replaceObject);
                    workWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(replaceObject);
                    // Attributes must be set before AddGridElements, which casts them to
                    // AttributesElement and adds the sample columns.
                    workWithElement.Attributes = new AttributesElement((KBModel)model);
                    AddGridElements(webPanel, esInstance, workWithElement);
                    var workWithObject = new WorkWithObject((KBModel)model, workWithElement);
                    WorkWithPreviewHelper workWithPreviewHelper = new WorkWithPreviewHelper(webPanel);
                    webFormContent = workWithPreviewHelper.ApplyWebFormTransformations(workWithObject, esInstance);
                    break;
                case LayoutType_Enum.SubWorkWith:
                    // Adds the SubWW sub work-with to the entity manager's components, and the
                    // preview uses that element.
                    var subWorkWithHeader = AddSubWorkWithHeader(entityManagerElement, model);

                    //Set preview layout object
                    replaceObject = new WebPanel((KBModel)model);
                    replaceObjectXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type)?.OuterXml;
                    if (replaceObjectXml == null)
                    {
                        K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        webFormContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        break;
                    }
                    
                    ImportExport.ImportInObject(replaceObjectXml, replaceObject);
                    subWorkWithHeader.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(replaceObject);

                    // Unlike the work-with case, this attributes element is created without a
                    // model.
                    subWorkWithHeader.Attributes = new AttributesElement();
                    // The layout object's variables are merged into the panel before the grid
                    // variables are added, so GetOrCreate reuses any that share a name.
                    LanviRa.Utils.Variables.Copy(replaceObject.Variables, webPanel.Variables);
                    AddGridElements(webPanel, esInstance, subWorkWithHeader);

                    // Variables merged from several sources are renumbered one after another, so
                    // three variables get ids 100, 101 and 102.
                    var nextId = 100;
                    foreach (var variable in webPanel.Variables.Variables)
                    {
                        variable.Id = nextId++;
                    }

                    var subWorkWithObject = new SubWorkWithObject((KBModel)model, subWorkWithHeader);
                    SubWorkWithPreviewHelper subWorkWithPreviewHelper = new SubWorkWithPreviewHelper(webPanel);
                    webFormContent = subWorkWithPreviewHelper.ApplyWebFormTransformations(subWorkWithObject, esInstance);
                    break;
                case LayoutType_Enum.Form:
                    // Adds the General component with its three sample buttons.
                    var formComponentHeader = AddGeneralHeader(componentsElement);

                    formComponentHeader.Modes.Update = true;
                    formComponentHeader.Modes.Delete = true;
                    // Update and Delete modes are enabled first, then standard actions are added
                    // for the header.
                    esInstance.AddStandardActions(formComponentHeader, true);

                    formComponentHeader.ContentInDisplayMode = "Attributes";
                    formComponentHeader.ContentInEditModes = "Attributes";
                    formComponentHeader.Attributes = new AttributesInFormSectionElement();

                    // Each column becomes a form-section variable and also a web panel variable of
                    // the same name with the same domain.
                    foreach (var column in columnsInfo)
                    {
                        VariableInFormSectionElement attribute = formComponentHeader.Attributes.AddVariableInFormSection(column.Item1);
                        attribute.Description = column.Item2;
                        attribute.BasedOn = column.Item4;
                        attribute.NoSkip = column.Item3;
                        attribute.ThemeClass = column.Item5;

                        LanviRa.Utils.Variables.GetOrCreate(column.Item1, webPanel.Variables).DomainBasedOn = column.Item4;
                    }

                    // Default responsive sizes are computed from the items just added, turned into
                    // a string, and parsed back through the converter into the typed value.
                    string defaultResponsiveSizes = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(formComponentHeader.Attributes.Items, (KBModel)model).ToString();
                    formComponentHeader.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(defaultResponsiveSizes);

                    GeneralPreviewHelper generalPreviewHelper = new GeneralPreviewHelper(webPanel);
                    webFormContent = generalPreviewHelper.ApplyWebFormTransformations(new GeneralObject((KBModel)model, formComponentHeader), esInstance);
                    break;
                case LayoutType_Enum.EntityManager:
                    bool subWorkWithAdded = false;
                    // "SubWW" matches the code that AddSubWorkWithHeader assigns, so the sub
                    // work-with is added only when a sample component with that code exists.
                    if (HasComponentByCode(sampleComponents, "SubWW", out _))
                    {
                        AddSubWorkWithHeader(entityManagerElement, model);
                        subWorkWithAdded = true;
                    }

                    // The returned header is not used here; the call matters for its side effect
                    // of adding the General component.
                    formComponentHeader = AddGeneralHeader(componentsElement);

                    // The helper is told whether a sub work-with component was added.
                    EntityManagerPreviewHelper entityManagerPreviewHelper = new EntityManagerPreviewHelper(webPanel, subWorkWithAdded);
                    webFormContent = entityManagerPreviewHelper.ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, entityManagerElement), esInstance);
                    break;

                default:
                    throw new Exception("Unexpected component layout object type '" + layoutType + "'.");
            }

            // Stores the generated content, including an error body from a missing layout object,
            // on the panel that GetSampleHtml renders.
            webPanel.WebForm.EditableContent = webFormContent;
            return webFormContent;
        }

        /// <summary>
        /// Adds a component named Preview with code General and three bottom buttons styled as
        /// primary, secondary and tertiary actions. Assigning a new ActionsElement replaces any
        /// actions the component already had.
        /// </summary>
        private static GeneralElement AddGeneralHeader(object componentsElement)
        {
            var formComponentHeader = ((ComponentsElement)componentsElement).AddGeneral("Preview");
            formComponentHeader.Code = "General";
            formComponentHeader.Description = "Form";

            formComponentHeader.Actions = new ActionsElement();
            var primaryAction = new ActionElement("Primary");
            primaryAction.Caption = "Primary button";
            primaryAction.Layout = "Bottom";
            primaryAction.ButtonClass = "LanviRaButton_MainAction";
            formComponentHeader.Actions.Add(primaryAction);

            var secondaryAction = new ActionElement("Secondary");
            secondaryAction.Caption = "Secondary button";
            secondaryAction.Layout = "Bottom";
            secondaryAction.ButtonClass = "Button_Standard";
            formComponentHeader.Actions.Add(secondaryAction);

            var tertiaryAction = new ActionElement("Tertiary");
            tertiaryAction.Caption = "Tertiary button";
            tertiaryAction.Layout = "Bottom";
            tertiaryAction.ButtonClass = "LanviRaButton_MinimalAction";
            formComponentHeader.Actions.Add(tertiaryAction);

            return formComponentHeader;
        }

        /// <summary>
        /// Adds a sub work-with coded SubWW, backed by a dummy related transaction, with its page
        /// count taken from the grid settings.
        /// </summary>
        private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
        {
            var subWorkWithHeader = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
            subWorkWithHeader.Description = "Grid";
            subWorkWithHeader.NoResultsLabel = "There are no objects to show.";
            subWorkWithHeader.PageCount = subWorkWithHeader.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWithHeader.RelatedTransaction = new Transaction((KBModel)model);
            subWorkWithHeader.RelatedTransaction.Name = "DummyRelatedTransaction";
            subWorkWithHeader.Code = "SubWW";

            return subWorkWithHeader;
        }

        /// <summary>
        /// gridElement must implement IK2BESComponent, IGridElement and IGarroTixInstanceElement,
        /// and its Attributes must already be an AttributesElement. Every variable is made through
        /// GetOrCreate, so names that already exist on the panel are reused and then retyped.
        /// </summary>
        private static void AddGridElements(object webPanel, object esInstance, object gridElement)
        {
            Variable aVariable;
            FilterAttributeElement filterAttribute;

            //Actions
            ((IK2BESComponent)gridElement).Actions = new ActionsElement();
            // Reads the shared static action set, so actions added or removed through AddAction
            // and RemoveAction change every later preview; HashSet gives no guaranteed order.
            foreach (string actionCode in availableActions)
            {
                ActionElement uaActionElement = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(actionCode);
                ((GarroTixInstance)esInstance).CopyPropertiesFromSettings(uaActionElement, (IGridElement)gridElement);
                aVariable = LanviRa.Utils.Variables.GetOrCreate(actionCode, ((WebPanel)webPanel).Variables);
                // The Insert action's variable is typed character, and every other action's
                // variable is typed bitmap.
                if (actionCode == "Insert")
                {
                    aVariable.Type = eDBType.CHARACTER;
                    continue;
                }

                aVariable.Type = eDBType.BITMAP;
            }

            //Columns
            var columnsInfo = new List<ValueTuple<string, string, Domain>>
            {
                new ValueTuple<string, string, Domain>("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                new ValueTuple<string, string, Domain>("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                new ValueTuple<string, string, Domain>("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                new ValueTuple<string, string, Domain>("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                new ValueTuple<string, string, Domain>("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
            };
            // Each of the five columns becomes a work-with variable with runtime column selection,
            // a panel variable with its domain, and a boolean IsVisible companion variable.
            foreach (var column in columnsInfo)
            {
                var attribute = ((AttributesElement)((IGridElement)gridElement).Attributes).AddVariable(column.Item1);
                attribute.Description = column.Item2;
                attribute.UseInWorkWith = true;
                attribute.BasedOn = column.Item3;
                attribute.AllowRuntimeColumnSelection = true;

                aVariable = LanviRa.Utils.Variables.GetOrCreate(column.Item1, ((WebPanel)webPanel).Variables);
                aVariable.DomainBasedOn = column.Item3;

                aVariable = LanviRa.Utils.Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(column.Item1), ((WebPanel)webPanel).Variables);
                aVariable.Type = eDBType.BOOLEAN;
            }

            // The row-selection variable is shown as a checkbox.
            aVariable = LanviRa.Utils.Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
            aVariable.Type = eDBType.BOOLEAN;
            aVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

            //Grid
            var gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
            ((AttributesElement)((IGridElement)gridElement).Attributes).AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            ((AttributesElement)((IGridElement)gridElement).Attributes).PageOptions = gridSettings.PageDefaultOptions;
            ((AttributesElement)((IGridElement)gridElement).Attributes).Page = gridSettings.WorkWithGrid.Page;

            // The rows-per-page combo is created only when the grid's page default options are not
            // blank, and its values are derived from those options.
            if (!String.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                //rows per page variable
                aVariable = LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
                aVariable.Type = eDBType.NUMERIC;
                aVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                aVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }

            //FilterSection
            ((IGridElement)gridElement).Filter = new FilterElement();
            ((IGridElement)gridElement).Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;

            // The Name filter is a standard filter whose condition refers to the FirstColumn
            // variable.
            filterAttribute = (FilterAttributeElement)((IGridElement)gridElement).Filter.AddFilterAttribute("Name");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.NoSkip = false;

            aVariable = LanviRa.Utils.Variables.GetOrCreate(filterAttribute.Name, ((WebPanel)webPanel).Variables);
            aVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            // The Age filter is a numeric range, so it needs separate from and to variables
            // instead of one named after the filter.
            filterAttribute = (FilterAttributeElement)((IGridElement)gridElement).Filter.AddFilterAttribute("Age");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            filterAttribute.NoSkip = true;

            aVariable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
            aVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            aVariable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
            aVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;
        }

        /// <summary>
        /// Builds the temporary domain name from the enum member name, so Date gives
        /// "K2BT_tmpDate".
        /// </summary>
        private static string TmpDomainName(DomainTypes type)
        {
            return "K2BT_tmp" + type.ToString();
        }

        /// <summary>
        /// Uses Context.Model rather than the model passed to the other methods. An existing domain
        /// with the temporary name is returned as is, and a type not listed in the switch returns
        /// null without saving anything.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
            {
                return domain;
            }

            domain = new Domain(Context.Model);
            domain.Name = TmpDomainName(type);

            switch (type)
            {
                case DomainTypes.Boolean:
                    domain.Type = eDBType.BOOLEAN;
                    break;
                case DomainTypes.Character:
                    domain.Type = eDBType.CHARACTER;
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
                case DomainTypes.Numeric:
                    domain.Type = eDBType.NUMERIC;
                    domain.Length = 10;
                    break;
                case DomainTypes.LongVarchar:
                    domain.Type = eDBType.LONGVARCHAR;
                    domain.Length = 239;
                    break;
                case DomainTypes.Varchar:
                    domain.Type = eDBType.VARCHAR;
                    domain.Length = 20;
                    break;
                default:
                    return null;
            }

            // Saving lets later calls find the domain by name instead of creating it again.
            domain.Save();

            return domain;
        }
        
        /// <summary>
        /// Deletes a temporary domain for every DomainTypes value by name, whether or not that
        /// domain was ever created.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes domainType in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(domainType));
            }
        }

        /// <summary>
        /// Seeds the shared action set with Insert, Update and Delete once per process.
        /// </summary>
        static LayoutPreviewProvider()
        {
            availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
        }

        /// <summary>
        /// Changes the static set, so the action appears in grids for all instances from then on;
        /// adding a name that is already present changes nothing.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Removing a name that is not in the set does nothing, and removing Insert means grids no
        /// longer get its character variable.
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
