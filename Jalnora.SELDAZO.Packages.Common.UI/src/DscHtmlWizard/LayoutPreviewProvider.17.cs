/*
 * Builds an HTML preview of a layout. It turns a sample web panel into a temporary web panel whose
 * form is regenerated by pattern preview helpers from a synthetic instance holding a dummy
 * transaction, sample attributes, grids, filters and actions. GetSampleHtml generates the outer
 * form through GetSampleContent. Then, for each sample component whose web panel is set, it
 * generates that component's form the same way, trims it with FixWebComponentXml and splices its
 * MainTable into the outer form. Attribute types come from helper domains that GetTmpDomain
 * creates and saves on first use and DropTmpDomains deletes by the same names, while grid action
 * names come from a static set changed through AddAction and RemoveAction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;
using ControlType_Enum = Artech.Genexus.Common.Properties.ATT.ControlType_Enum;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// Returns the preview body for sampleObject. The webPanel produced for the outer form
        /// collects the variables and form content of every spliced component before GetHtmlBody
        /// renders it, and style and styleName are passed to GetHtmlBody unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName)
        {
            KBModel model = sampleObject.Model;
            XmlDocument xmlDocument = new XmlDocument();
            // GetSampleContent also stores the generated XML in webPanel's form, and that panel is
            // the one rendered at the end. The XML must parse here, or LoadXml throws before any
            // component is handled.
            xmlDocument.LoadXml(GetSampleContent(sampleObject, base.SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanel));
            using (IEnumerator<(string, WebPanel)> enumerator = base.SampleComponents.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    (string, WebPanel) current = enumerator.Current;
                    // Entries whose web panel is null are skipped, so their component nodes stay
                    // in the outer form as generated.
                    if (current.Item2 != null)
                    {
                        // The outer form marks each component slot with a controlName built by
                        // ControlNames.ComponentWebComponent from the component name. A component
                        // with no such node is skipped.
                        XmlNode xmlNode = xmlDocument.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(current.Item1) + "']");
                        if (xmlNode != null)
                        {
                            XmlDocument xmlDocument2 = new XmlDocument();
                            // The nested call passes null for sampleComponents, so components are
                            // expanded one level deep only. Its webPanel2 is a separate temporary
                            // panel whose variables are merged into the outer panel below.
                            string sampleContent = GetSampleContent(current.Item2, null, model, ReadOnlyVariableInGeneral, out WebPanel webPanel2);
                            xmlDocument2.LoadXml(sampleContent);
                            // Only the component's MainTable is spliced. If the component form has
                            // none, the slot is left as it was.
                            XmlNode xmlNode2 = xmlDocument2.SelectSingleNode("//table[@controlName='MainTable']");
                            if (xmlNode2 != null)
                            {
                                // Trimming uses the component's own layout type, not the outer
                                // one, and runs before the import because it edits the node inside
                                // the component's document.
                                FixWebComponentXml(((Jalnora.Common.Properties.PropertiesObject)current.Item2).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), xmlNode2);
                                // ImportNode with deep set to true copies the trimmed table into
                                // the outer document, which is required before it can replace a
                                // node there.
                                xmlNode.ParentNode.ReplaceChild(xmlDocument.ImportNode(xmlNode2, true), xmlNode);
                                // The spliced controls refer to the component's variables, so
                                // those variables are copied into the outer panel along with the
                                // new form content.
                                Variables.Copy(webPanel2.Parts.Get<VariablesPart>(), webPanel.Variables);
                                // The form content is reassigned after every splice, so after the
                                // loop it holds the outer document with each matched component
                                // replaced.
                                webPanel.WebForm.EditableContent = xmlDocument.InnerXml;
                                try
                                {
                                    // The value is read back only to run the getter. If it throws,
                                    // the message is escaped with SecurityElement.Escape and
                                    // returned inside a red error block, which also stops any
                                    // later components from being processed.
                                    _ = webPanel.WebForm.EditableContent;
                                }
                                catch (Exception ex)
                                {
                                    return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no read-back failed. If nothing was spliced, the form still holds what
            // GetSampleContent stored.
            return GetHtmlBody(webPanel, style, styleName, null);
        }

        /// <summary>
        /// Removes a leading row from a component table before it is spliced. For PageWithActions
        /// the target node is found by descending through a first row, then a first cell, then
        /// whatever first child follows; for other layouts the table itself is the target. Only the
        /// local reference moves, so the caller still imports the whole table node, minus the
        /// removed row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            if (layoutType == LayoutType_Enum.PageWithActions)
            {
                // Each step checks only the first child. For MainTable > row > cell > div the
                // target becomes the div, while a table whose first child is not a row skips this
                // step and tests the cell step on the table itself.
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
            // The XPath begins with //, so SelectSingleNode searches the whole owning document for
            // an errorviewer, not only that row. When one exists, the target's first child is
            // removed if it is a row.
            if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
            {
                webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

        /// <summary>
        /// Builds a temporary web panel from sampleObject's module, name, variables and form. A
        /// preview helper then regenerates its form from a synthetic pattern instance chosen by the
        /// LanviRa_LayoutType property, and the result is both stored in webPanel's form and
        /// returned. The object parameters are cast to KBObject, Entity, PropertiesObject and
        /// KBModel, so other types throw InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSampleContent(object sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            // The sample object's parts are only read; the transformations write into this new
            // panel.
            webPanel = new WebPanel((KBModel)model);
            webPanel.Module = ((KBObject)sampleObject).Module;
            ((Entity)webPanel).Name = ((Entity)sampleObject).Name;
            Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
            // The copied form content is the input the helpers transform, and it is overwritten
            // with their output at the end.
            webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;
            LayoutType_Enum layoutType = ((Jalnora.Common.Properties.PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            // The instance is named after the panel with a Preview suffix and parented to the
            // temporary panel.
            PatternInstance patternInstance = new PatternInstance((KBModel)model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
            ((Entity)patternInstance).Name = ((Entity)webPanel).Name + "Preview";
            ((KBObject)patternInstance).Parent = webPanel;
            GarroTixInstance esInstance = new GarroTixInstance(patternInstance);
            // Every layout hangs off this single transaction element, whose Transaction is a new
            // object named DummyPreviewTransaction.
            TransactionElement transactionElement = esInstance.AddTransaction();
            transactionElement.Transaction = new Transaction((KBModel)model);
            ((Entity)transactionElement.Transaction).Name = "DummyPreviewTransaction";
            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;
            // Seven sample attributes, each given as name, label, NoSkip flag, domain and theme
            // class. Only the PageWithActions case reads this list, and each name also becomes a
            // panel variable there.
            IEnumerable<(string PropertyName, string Description, bool NoSkip, Domain DomainBasedOn, string ThemeClass)> enumerable = new List<(string, string, bool, Domain, string)>
            {
                ("CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                ("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                ("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                ("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                ("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                ("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                ("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
            };
            EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
            // The caption is a quoted literal, so the stored value includes the double quotes.
            entityManagerElement.CaptionValue = "\"Valor\"";
            // Components are set to be defined in components and laid out as cards. The
            // distribution is set once through the entity manager and again on the same
            // ComponentsElement.
            entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
            entityManagerElement.Components.ComponentDistribution = "Cards";
            ComponentsElement componentsElement = entityManagerElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";
            string sampleContent;
            // Each case fills sampleContent. A layout type outside these four throws, and
            // GetSampleHtml does not catch it.
            switch (layoutType)
            {
                case LayoutType_Enum.PanelWithActions:
                {
                    // A work-with grid whose layout comes from a reference object in the design
                    // system configuration export. That object is looked up by the temporary
                    // panel's qualified name and type.
                    WorkWithElement workWithElement = transactionElement.AddWorkWith();
                    workWithElement.Description = "Object description";
                    workWithElement.NoResultsLabel = "There are no objects to show.";
                    // The page count comes from the instance's work-with grid settings.
                    workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    WebPanel obj = new WebPanel((KBModel)model);
                    // The reference layout comes from the design system configuration export;
                    // as in the SubWorkWithList case, a missing entry is rendered as an error block.
                    XmlNode objectXml = DesignSystemCfg.Xpz.GetObjectXml(((KBObject)webPanel).QualifiedNameString, ((Entity)webPanel).Type);
                    // The error body then becomes sampleContent and is stored in the form like any
                    // other result.
                    if (objectXml == null)
                    {
                        K2BOutput.InternalError("Object " + ((KBObject)webPanel).QualifiedNameString + " not found in Design System Configuration export file.");
                        sampleContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + ((KBObject)webPanel).QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        break;
                    }
                    // The export XML is imported into a fresh panel that serves only as the
                    // preview layout object.
                    ImportExport.ImportInObject(objectXml.OuterXml, obj);
                    workWithElement.PreviewLayoutObject = new LayoutObject(obj);
                    workWithElement.Attributes = new AttributesElement((KBModel)model);
                    // Grid actions, columns, variables and filters are added after the layout
                    // object is set.
                    AddGridElements(webPanel, esInstance, workWithElement);
                    WorkWithObject replaceObjectLayoutObject3 = new WorkWithObject((KBModel)model, workWithElement);
                    WorkWithPreviewHelper obj4 = new WorkWithPreviewHelper(webPanel);
                    sampleContent = ((BaseObjectLayoutHelper)obj4).ApplyWebFormTransformations((IReplaceObjectLayoutObject)replaceObjectLayoutObject3, esInstance);
                    break;
                }
                // A sub work-with grid built the same way as the work-with case, except that the
                // reference object's variables are also copied into the temporary panel.
                case LayoutType_Enum.SubWorkWithList:
                {
                    SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);
                    WebPanel obj2 = new WebPanel((KBModel)model);
                    XmlNode objectXml2 = DesignSystemCfg.Xpz.GetObjectXml(((KBObject)webPanel).QualifiedNameString, ((Entity)webPanel).Type);
                    if (objectXml2 == null)
                    {
                        K2BOutput.InternalError("Object " + ((KBObject)webPanel).QualifiedNameString + " not found in Design System Configuration export file.");
                        sampleContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + ((KBObject)webPanel).QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        break;
                    }
                    ImportExport.ImportInObject(objectXml2.OuterXml, obj2);
                    subWorkWithElement.PreviewLayoutObject = new LayoutObject(obj2);
                    subWorkWithElement.Attributes = new AttributesElement();
                    Variables.Copy(obj2.Variables, webPanel.Variables);
                    AddGridElements(webPanel, esInstance, subWorkWithElement);
                    // After every copy and creation, all panel variables are renumbered in
                    // enumeration order starting at 100, so five variables get ids 100 to 104.
                    // This must stay after AddGridElements so the grid variables are included.
                    int num = 100;
                    foreach (Variable variable in webPanel.Variables.Variables)
                    {
                        variable.Id = num++;
                    }
                    sampleContent = ((BaseObjectLayoutHelper)new SubWorkWithPreviewHelper(webPanel)).ApplyWebFormTransformations((IReplaceObjectLayoutObject)new SubWorkWithObject((KBModel)model, subWorkWithElement), esInstance);
                    break;
                }
                // A general form section with update and delete modes, standard actions, and one
                // form variable for each sample attribute.
                case LayoutType_Enum.PageWithActions:
                {
                    GeneralElement generalElement = AddGeneralHeader(componentsElement);
                    generalElement.Modes.Update = true;
                    generalElement.Modes.Delete = true;
                    esInstance.AddStandardActions(generalElement, true);
                    generalElement.ContentInDisplayMode = "Attributes";
                    generalElement.ContentInEditModes = "Attributes";
                    generalElement.Attributes = new AttributesInFormSectionElement();
                    foreach (var (text, description, noSkip, basedOn, themeClass) in enumerable)
                    {
                        VariableInFormSectionElement variableInFormSectionElement = generalElement.Attributes.AddVariableInFormSection(text);
                        variableInFormSectionElement.Description = description;
                        variableInFormSectionElement.BasedOn = basedOn;
                        variableInFormSectionElement.NoSkip = noSkip;
                        variableInFormSectionElement.ThemeClass = themeClass;
                        // A null readOnlyVariableInGeneral leaves ReadOnly at the element's
                        // default. A true or false value is applied to every attribute alike.
                        if (readOnlyVariableInGeneral.HasValue)
                        {
                            variableInFormSectionElement.ReadOnly = readOnlyVariableInGeneral.Value;
                        }
                        // Each form variable gets a matching panel variable with the same domain.
                        Variables.GetOrCreate(text, webPanel.Variables).DomainBasedOn = basedOn;
                    }
                    // Responsive sizes are computed from the section's items, turned into a
                    // string, and parsed back through the converter into the property's type.
                    string text2 = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection((System.Collections.Generic.IEnumerable<IK2BInstanceElement>)generalElement.Attributes.Items, (KBModel)model).ToString();
                    generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom((object)text2);
                    GeneralObject replaceObjectLayoutObject = new GeneralObject((KBModel)model, generalElement);
                    GeneralPreviewHelper obj3 = new GeneralPreviewHelper(webPanel);
                    sampleContent = ((BaseObjectLayoutHelper)obj3).ApplyWebFormTransformations((IReplaceObjectLayoutObject)replaceObjectLayoutObject, esInstance);
                    break;
                }
                // Entity-manager layout. A sub work-with component is added only when
                // HasComponentByCode reports a component coded SubWW in sampleComponents, and the
                // helper is told whether one exists.
                case LayoutType_Enum.PageWithSubWorkWithList:
                {
                    bool hasSubWorkWith = HasComponentByCode(sampleComponents, "SubWW", out _);
                    if (hasSubWorkWith)
                    {
                        AddSubWorkWithHeader(entityManagerElement, model);
                    }
                    // The general header is always added to this entity manager's components,
                    // whether or not a sub work-with was added.
                    GeneralElement generalElement2 = AddGeneralHeader(componentsElement);
                    EntityManagerObject replaceObjectLayoutObject2 = new EntityManagerObject((KBModel)model, entityManagerElement);
                    EntityManagerPreviewHelper obj5 = new EntityManagerPreviewHelper(webPanel, hasSubWorkWith);
                    sampleContent = ((BaseObjectLayoutHelper)obj5).ApplyWebFormTransformations((IReplaceObjectLayoutObject)replaceObjectLayoutObject2, esInstance);
                    break;
                }
                default:
                    throw new Exception($"Unexpected component layout object type '{layoutType}'.");
            }
            // Stored so that callers reading webPanel see the transformed form, including an error
            // body produced by the export lookup.
            webPanel.WebForm.EditableContent = sampleContent;
            return sampleContent;
        }

        /// <summary>
        /// Adds a general component coded General with the label Form, and gives it three
        /// bottom-placed buttons added in the order Primary, Secondary, Tertiary, each with its own
        /// button class. Callers set modes and attributes on the returned element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GeneralElement AddGeneralHeader(object componentsElement)
        {
            GeneralElement generalElement = (GeneralElement)((ComponentsElement)componentsElement).AddGeneral("Preview");
            generalElement.Code = "General";
            generalElement.Description = "Form";
            generalElement.Actions = new ActionsElement();
            ActionElement actionElement = new ActionElement("Primary");
            ((ActionElement)actionElement).Caption = "Primary button";
            ((ActionElement)actionElement).Layout = "Bottom";
            ((ActionElement)actionElement).ButtonClass = "LanviRaButton_MainAction";
            generalElement.Actions.Add((IGarroTixInstanceElement)actionElement);
            actionElement = new ActionElement("Secondary");
            ((ActionElement)actionElement).Caption = "Secondary button";
            ((ActionElement)actionElement).Layout = "Bottom";
            ((ActionElement)actionElement).ButtonClass = "Button_Standard";
            generalElement.Actions.Add((IGarroTixInstanceElement)actionElement);
            actionElement = new ActionElement("Tertiary");
            ((ActionElement)actionElement).Caption = "Tertiary button";
            ((ActionElement)actionElement).Layout = "Bottom";
            ((ActionElement)actionElement).ButtonClass = "LanviRaButton_MinimalAction";
            generalElement.Actions.Add((IGarroTixInstanceElement)actionElement);
            return generalElement;
        }

        /// <summary>
        /// Adds a sub work-with component with a dummy related transaction to the entity manager's
        /// components. Its code SubWW is the same literal the PageWithSubWorkWithList case looks
        /// for among the sample components.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
        {
            SubWorkWithElement subWorkWithElement = (SubWorkWithElement)((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
            subWorkWithElement.Description = "Grid";
            subWorkWithElement.NoResultsLabel = "There are no objects to show.";
            // The page count is taken from the instance's work-with grid settings, as in the
            // work-with case.
            subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWithElement.RelatedTransaction = new Transaction((KBModel)model);
            ((Entity)subWorkWithElement.RelatedTransaction).Name = "DummyRelatedTransaction";
            subWorkWithElement.Code = "SubWW";
            return subWorkWithElement;
        }

        /// <summary>
        /// Fills a work-with or sub work-with grid element with actions, five sample columns, a
        /// selection checkbox, paging settings and two filters. It also creates a panel variable
        /// for each control so the generated form can bind it. The object parameters are cast to
        /// WebPanel, GarroTixInstance and the grid interfaces, so a wrong type throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddGridElements(object webPanel, object esInstance, object gridElement)
        {
            VariablesPart variables = ((WebPanel)webPanel).Variables;
            Variable variable;
            ((IK2BESComponent)gridElement).Actions = new ActionsElement();
            // Iterates the static set shared by every instance. HashSet defines no enumeration
            // order, so actions may be added in any order.
            foreach (string actionName in availableActions)
            {
                ActionElement actionElement = (ActionElement)((ActionsElement)((IK2BESComponent)gridElement).Actions).AddAction(actionName);
                ((GarroTixInstance)esInstance).CopyPropertiesFromSettings(actionElement, (IGridElement)gridElement);
                variable = Variables.GetOrCreate(actionName, variables);
                // The Insert action's variable is character typed. Every other action name,
                // including names added through AddAction, gets a bitmap variable.
                if (actionName == "Insert")
                {
                    variable.Type = eDBType.CHARACTER;
                }
                else
                {
                    variable.Type = eDBType.BITMAP;
                }
            }
            // Each column adds a grid variable, a panel variable with the same domain, and a
            // boolean visibility variable whose name CommonVariable derives from the column name.
            foreach (var (name, description, domain) in new List<(string, string, Domain)>
            {
                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
            })
            {
                VariableElement variableElement = (VariableElement)((IGridElement)gridElement).Attributes.AddVariable(name);
                variableElement.Description = description;
                variableElement.UseInWorkWith = true;
                variableElement.BasedOn = domain;
                variableElement.AllowRuntimeColumnSelection = true;
                variable = Variables.GetOrCreate(name, variables);
                variable.DomainBasedOn = domain;
                variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(name), variables);
                variable.Type = eDBType.BOOLEAN;
            }
            // Selected becomes a boolean variable shown as a checkbox.
            variable = Variables.GetOrCreate("Selected", variables);
            variable.Type = eDBType.BOOLEAN;
            variable.SetPropertyValue("ControlType", ControlType_Enum.CheckBox);
            // Column selection and paging values are copied from the instance's grid settings, the
            // same source the actions above copy from.
            SettingsGridElement gridSettings = ((GarroTixInstance)((IGarroTixInstanceElement)gridElement).Instance).Settings.Grid;
            ((IGridElement)gridElement).Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            ((IGridElement)gridElement).Attributes.PageOptions = gridSettings.PageDefaultOptions;
            ((IGridElement)gridElement).Attributes.Page = gridSettings.WorkWithGrid.Page;
            // The rows-per-page combo variable is created only when the default page options are
            // not blank or whitespace. Its values come from CommonGridGenerationHelper applied to
            // those options.
            if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", variables);
                variable.Type = eDBType.NUMERIC;
                variable.SetPropertyValue("ControlType", ControlType_Enum.ComboBox);
                variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }
            ((IGridElement)gridElement).Filter = new FilterElement();
            ((IGridElement)gridElement).Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;
            // Name filter: a standard character filter labelled by SplitCamelCase of its name,
            // with a fixed like condition on FirstColumn and a panel variable named after it.
            FilterAttributeElement filterAttributeElement = (FilterAttributeElement)((IGridElement)gridElement).Filter.AddFilterAttribute("Name");
            filterAttributeElement.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
            filterAttributeElement.FilterType = "Standard";
            filterAttributeElement.Condition = "&FirstColumn like '%';";
            filterAttributeElement.NoSkip = false;
            variable = Variables.GetOrCreate(filterAttributeElement.Name, variables);
            // The as cast yields null if BasedOn holds something other than a Domain, which leaves
            // the variable without a domain.
            variable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
            // Age filter: a numeric range filter. Instead of one variable it gets the from and to
            // variables whose names Conditions derives from the filter name, both with the numeric
            // domain.
            filterAttributeElement = (FilterAttributeElement)((IGridElement)gridElement).Filter.AddFilterAttribute("Age");
            filterAttributeElement.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
            filterAttributeElement.FilterType = "NumericRange";
            filterAttributeElement.NoSkip = true;
            variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttributeElement.Name), variables);
            variable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
            variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttributeElement.Name), variables);
            variable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
        }

        /// <summary>
        /// Builds the shared name of a helper domain; for example, DomainTypes.Date gives
        /// K2BT_tmpDate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string TmpDomainName(DomainTypes type)
        {
            return "K2BT_tmp" + type.ToString();
        }

        /// <summary>
        /// Returns the helper domain for type from Context.Model, which is not necessarily the
        /// model passed into GetSampleContent. An existing domain with that name is returned as it
        /// is, so its type and length are not reset. Otherwise a new domain is created, sized
        /// below, saved and returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain domain = Domain.Get((KBModel)Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
            {
                return domain;
            }
            domain = new Domain((KBModel)Context.Model);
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
                // Any other DomainTypes value returns null without saving, so the caller's BasedOn
                // or DomainBasedOn receives null.
                default:
                    return null;
            }
            // Saving lets the next call find this domain by name instead of creating another.
            domain.Save();
            return domain;
        }

        /// <summary>
        /// Deletes the helper domain for every DomainTypes value from Context.Model, using the same
        /// names GetTmpDomain builds. A later preview creates again the ones it needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            foreach (DomainTypes value in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete((KBModel)Context.Model, typeof(Domain).GUID, TmpDomainName(value));
            }
        }

        /// <summary>
        /// Adds an action name to the static set that AddGridElements reads, so the change affects
        /// every instance and every later preview. A name already present is left as is.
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
        /// Removes an action name from the shared set; a name not in the set is ignored. Without
        /// Insert, every remaining action gets a bitmap variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }

        /// <summary>
        /// Seeds the shared action set with Insert, Update and Delete once for the type, before any
        /// instance or static member is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LayoutPreviewProvider()
        {
            availableActions = new HashSet<string>
            {
                "Insert",
                "Update",
                "Delete"
            };
        }
    }
}
