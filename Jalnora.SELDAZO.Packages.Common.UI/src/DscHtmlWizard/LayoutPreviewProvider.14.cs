/*
 * Builds an HTML preview of a layout object by rebuilding it as a throwaway web panel filled with
 * sample data. GetSampleHtml asks GetSampleContent for the sample object's form, then builds each
 * attached component's form the same way and splices that form's main table into the component's
 * placeholder node. GetSampleContent copies the sample object's variables and form into a new
 * panel, wraps it in a pattern instance with a dummy transaction and entity manager, and picks a
 * branch by the object's layout type. The grid branches share AddGridElements, and sample fields
 * use temporary domains that GetTmpDomain saves and DropTmpDomains deletes.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils.Preview;
using LanviRa.Utils.DesignSystemCfg;
using System.ComponentModel;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.K2B.Common.CommonElements;
using System.Security;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard {
    public partial class LayoutPreviewProvider : BasePreviewProvider {
        /// <summary>
        /// The field is static, so every provider instance shares it, and AddAction and
        /// RemoveAction change the grid actions of every later preview. AddGridElements turns each
        /// name here into a grid action and a panel variable.
        /// </summary>
        private static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName, string colorVariant) {
            XmlDocument doc = new XmlDocument();
            WebPanel webPanel;
            // The out panel already holds the returned form. The loop below rewrites that panel's
            // form, and the panel is what gets rendered at the end.
            string html = GetSampleContent(sampleObject, this.SampleComponents, sampleObject.Model, this.ReadOnlyVariableInGeneral, out webPanel);
            doc.LoadXml(html);

            // Entries whose panel is null have nothing to render and are skipped, so their
            // placeholder nodes stay in the form.
            foreach ((string controlName, WebPanel webPanel) tmp in this.SampleComponents) {
                if (tmp.webPanel != null) {
                    // The placeholder is found by the control name that
                    // ControlNames.ComponentWebComponent derives from the entry's name. When no
                    // node matches, the component is skipped.
                    XmlNode componentNode = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(tmp.controlName) + "']");
                    if (componentNode != null) {
                        XmlDocument docComponent = new XmlDocument();
                        WebPanel webPanelComponent;
                        // Null is passed as the component list, so a component's own components
                        // are not expanded.
                        string htmlComponent = GetSampleContent(tmp.webPanel, null, sampleObject.Model, this.ReadOnlyVariableInGeneral, out webPanelComponent);
                        docComponent.LoadXml(htmlComponent);
                        // Only the component's MainTable is spliced in. If the component form has
                        // none, the placeholder is left as it is.
                        XmlNode table = docComponent.SelectSingleNode("//table[@controlName='MainTable']");
                        if (table != null) {
                            this.FixWebComponentXml(tmp.webPanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), table);
                            // ImportNode with deep copy is required because the table belongs to a
                            // different XmlDocument; ReplaceChild would reject a foreign node.
                            componentNode.ParentNode.ReplaceChild(doc.ImportNode(table, true), componentNode);
                            // The component's variables are copied into the main panel so the
                            // controls in the spliced table have matching variables there.
                            LanviRa.Utils.Variables.Copy(webPanelComponent.Parts.Get<VariablesPart>(), webPanel.Variables);
                            // This is written after each replacement, so the panel's form always
                            // holds every component spliced so far.
                            webPanel.WebForm.EditableContent = doc.InnerXml;

                            try {
                                // The value is read back only to see whether reading it throws.
                                // Any exception becomes a red error body, and no later component
                                // is processed. SecurityElement.Escape turns characters such as <
                                // and & in the message into entities so the message cannot break
                                // the HTML.
                                string compile = webPanel.WebForm.EditableContent;
                            } catch (Exception ex) {
                                return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + System.Security.SecurityElement.Escape(ex.Message) + "</div></body>";
                            }
                        }
                    }
                }
            }
            // The body is rendered from the panel, not from doc. When no component was spliced,
            // the panel still holds the form that GetSampleContent stored.
            return this.GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml) {
            // For General layouts, the walk goes down through the wrapper nodes: first a leading
            // row, then a leading cell, then the first child of any name. Given
            // table/row/cell/table, it ends at the inner table. The reassignment is local, but the
            // removal below edits the shared DOM, so the caller's table sees it.
            if (layoutType == LayoutType_Enum.General) {
                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row") {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }
                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell") {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }
                if (webComponentXml.ChildNodes.Count > 0) {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }
            }

            // The first child is removed when it is a row and an errorviewer element exists.
            // Because the path starts with //, that element may be anywhere in the node's
            // document, not only inside that row.
            if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null) {
                XmlNode toRemoveElement = webComponentXml.ChildNodes[0];

                webComponentXml.RemoveChild(toRemoveElement);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string controlName, WebPanel webPanel)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral, out WebPanel webPanel) {
            // A new panel in the given model takes the sample object's module and name, so
            // QualifiedNameString matches the name used to look up design-system XML below.
            webPanel = new WebPanel(model);
            webPanel.Module = sampleObject.Module;
            webPanel.Name = sampleObject.Name;
            LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
            LayoutType_Enum layoutType = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            // The instance is named after the panel plus "Preview" and parented to it. The
            // transaction added next is built in memory with a fixed name.
            PatternInstance patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid) { Name = webPanel.Name + "Preview", Parent = webPanel };
            GarroTixInstance esInstance = new GarroTixInstance(patternInstance);
            TransactionElement transactionElement = esInstance.AddTransaction();
            transactionElement.Transaction = new Transaction(model);
            transactionElement.Transaction.Name = "DummyPreviewTransaction";
            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;
            // These seven sample fields feed only the General branch. Each tuple gives name,
            // caption, label position, temporary domain and theme class.
            IEnumerable<(string name, string description, ElementRelativePositionEnum ElementRelativePosition, Domain basedOn, string themeClass)> attributes = new List<(string name, string description, ElementRelativePositionEnum ElementRelativePosition, Domain basedOn, string themeClass)> {
                ("CustomerId", "Id", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                ("CustomerFirstName", "First Name", ElementRelativePositionEnum.Right, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                ("CustomerLastName", "Last Name", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                ("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                ("CustomerAddedDate", "Added", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                ("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Right, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                ("CustomerComments", "Comments", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
            };

            ////////////////////////
            // Entity Manager
            ////////////////////////
            EntityManagerElement emElement = transactionElement.AddEntityManager();
            // The value contains its own quote marks, so the caption is a quoted string literal.
            emElement.CaptionValue = "\"Valor\"";
            emElement.ComponentsUIGeneration = "DefinedInComponents";
            emElement.Components.ComponentDistribution = "Cards";
            ComponentsElement componentsElement = emElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";

            string previewContent;
            // Every branch sets previewContent or throws. Both the WorkWith and MasterDetail
            // branches can instead set an error body and break out early.
            switch (layoutType) {
                ////////////////////////
                // Work With
                ////////////////////////
                case LayoutType_Enum.WorkWith:
                    WorkWithElement workWwithElement = transactionElement.AddWorkWith();                    
                    workWwithElement.Description = "Object description";
                    workWwithElement.NoResultsLabel = "There are no objects to show.";
                    // The page count comes from the instance's grid settings rather than a fixed
                    // number.
                    workWwithElement.PageCount = workWwithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    WebPanel workWithLayout = new WebPanel(model);
                    // The design-system export is looked up by the panel's qualified name and
                    // type, which come from the sample object.
                    XmlNode workWithXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    if (workWithXml == null) {
                        LanviRa.Utils.K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        previewContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file." + "</div></body>";
                        break;
                    }
                    // The exported XML is imported into a separate panel, which then serves as the
                    // layout object and leaves the sample panel alone.
                    ImportExport.ImportInObject(workWithXml.OuterXml, workWithLayout);
                    workWwithElement.PreviewLayoutObject = new LayoutObject(workWithLayout);
                    workWwithElement.Attributes = new AttributesElement(model);
                    // Grid actions, columns, filters and their variables are added to both the
                    // element and the sample panel before the helper transforms the form.
                    AddGridElements(webPanel, esInstance, workWwithElement);
                    WorkWithObject workWwithObject = new WorkWithObject(model, workWwithElement);
                    WorkWithPreviewHelper workWwithHelper = new WorkWithPreviewHelper(webPanel);
                    // The helper's output replaces the sample panel's form at the end of the
                    // method.
                    previewContent = workWwithHelper.ApplyWebFormTransformations(workWwithObject, esInstance);
                break;
                ////////////////////////
                // Sub Work With
                ////////////////////////
                case LayoutType_Enum.MasterDetail:
                    // The header is added to the entity manager before the XML check, so it is
                    // present even when the error body is returned.
                    SubWorkWithElement sdElement = AddSubWorkWithHeader(emElement, model);
                    WebPanel subWorkWithLayout = new WebPanel(model);
                    XmlNode subWorkWithXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    // If the object is missing from the design-system export, an error body is
                    // returned instead of a layout. The break leaves the switch, so the error body
                    // is still stored as the panel's form below. The WorkWith case makes the same
                    // check before using the XML.
                    if (subWorkWithXml == null) {
                        LanviRa.Utils.K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        previewContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file." + "</div></body>";
                        break;
                    }
                    ImportExport.ImportInObject(subWorkWithXml.OuterXml, subWorkWithLayout);
                    sdElement.PreviewLayoutObject = new LayoutObject(subWorkWithLayout);
                    sdElement.Attributes = new AttributesElement();
                    // The layout panel's variables are merged into the sample panel before the
                    // grid variables are added on top.
                    Variables.Copy(subWorkWithLayout.Variables, webPanel.Variables);
                    AddGridElements(webPanel, esInstance, sdElement);
                    // After the merge, the variables are renumbered with consecutive ids starting
                    // at 100, so each gets a distinct id. Three variables get 100, 101 and 102.
                    int index = 100;
                    foreach (Variable variable in webPanel.Variables.Variables) {
                        variable.Id = index++;
                    }
                    previewContent = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject(model, sdElement), esInstance);
                break;
                ////////////////////////
                // General
                ////////////////////////
                case LayoutType_Enum.General:
                    // Update and Delete modes are turned on before AddStandardActions runs, so the
                    // standard actions are added with those modes in effect.
                    GeneralElement gElement = AddGeneralHeader(componentsElement);
                    gElement.Modes.Update = true;
                    gElement.Modes.Delete = true;
                    esInstance.AddStandardActions(gElement, true);
                    gElement.ContentInDisplayMode = "Attributes";
                    gElement.ContentInEditModes = "Attributes";
                    gElement.Attributes = new AttributesInFormSectionElement();
                    foreach ((string name, string description, ElementRelativePositionEnum ElementRelativePosition, Domain basedOn, string themeClass) attribute in attributes) {
                        VariableInFormSectionElement variable = gElement.Attributes.AddVariableInFormSection(attribute.name);
                        variable.Description = attribute.description;
                        variable.BasedOn = attribute.basedOn;
                        variable.ElementRelativePosition = attribute.ElementRelativePosition;
                        variable.ThemeClass = attribute.themeClass;

                        // A null setting leaves each variable's default read-only state unchanged.
                        // Only a value applies true or false to all seven fields.
                        if (readOnlyVariableInGeneral != null) {
                            variable.ReadOnly = readOnlyVariableInGeneral.Value;
                        }

                        // Each form field needs a panel variable with the same name and domain so
                        // the form controls can bind to it.
                        Variable variableInWebPanel = LanviRa.Utils.Variables.GetOrCreate(attribute.name, webPanel.Variables);
                        variableInWebPanel.DomainBasedOn = attribute.basedOn;
                    }
                    // The default responsive sizes are worked out from the fields just added,
                    // turned into text and parsed back with the converter into the property's
                    // type.
                    string responsiveSizes = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(gElement.Attributes.Items, model).ToString();
                    gElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)(new K2BESResponsiveSizesConverter()).ConvertFrom(responsiveSizes);
                    GeneralPreviewHelper gHelper = new GeneralPreviewHelper(webPanel);
                    previewContent = gHelper.ApplyWebFormTransformations(new GeneralObject(model, gElement), esInstance);
                break;
                ////////////////////////
                // Entity Manager
                ////////////////////////
                case LayoutType_Enum.EntityManager:
                    (string, WebPanel) subWorkWithComponent = default;
                    // The sample components are searched for the code "SubWW", which is the code
                    // AddSubWorkWithHeader assigns.
                    bool hasSubWorkWithComponent = LanviRa.Utils.Preview.LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);

                    // if a SubWW exists it needs to have a header
                    if (hasSubWorkWithComponent) {
                        AddSubWorkWithHeader(emElement, model);
                    }
                    // gElement is the variable declared in the General section; all switch
                    // sections share one scope. The general header is always added here.
                    gElement = AddGeneralHeader(componentsElement);

                    // The helper is told whether a sub work-with exists so it matches the header
                    // added above.
                    previewContent = new EntityManagerPreviewHelper(webPanel, hasSubWorkWithComponent).ApplyWebFormTransformations(new EntityManagerObject(model, emElement), esInstance);
                break;
                default:
                    // Layout types outside these four stop the preview with an exception.
                    throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
            }

            // The result, including an error body, becomes the panel's form before it is returned.
            // The caller then parses the returned string as XML.
            webPanel.WebForm.EditableContent = previewContent;

            return previewContent;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement) {
            // The element is added under the name "Preview" and given the code "General". Its
            // three actions differ only in name, caption and button class.
            GeneralElement gElement = componentsElement.AddGeneral("Preview");
            gElement.Code = "General";
            gElement.Description = "Form";
            gElement.Actions = new ActionsElement();
            ActionElement primary = new ActionElement("Primary");
            primary.Caption = "Primary button";
            primary.Layout = "Bottom";
            primary.ButtonClass = "LanviRaButton_MainAction";
            gElement.Actions.Add(primary);

            ActionElement secondary = new ActionElement("Secondary");
            secondary.Caption = "Secondary button";
            secondary.Layout = "Bottom";
            secondary.ButtonClass = "Button_Standard";
            gElement.Actions.Add(secondary);

            ActionElement tertiary = new ActionElement("Tertiary");
            tertiary.Caption = "Tertiary button";
            tertiary.Layout = "Bottom";
            tertiary.ButtonClass = "LanviRaButton_MinimalAction";
            gElement.Actions.Add(tertiary);
            return gElement;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model) {
            // The related transaction is built in memory with a fixed name. The code "SubWW" is
            // what the EntityManager branch looks for among the sample components.
            SubWorkWithElement sdElement = entityManagerElement.Components.AddSubWorkWith();
            sdElement.Description = "Grid";
            sdElement.NoResultsLabel = "There are no objects to show.";
            sdElement.PageCount = sdElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            sdElement.RelatedTransaction = new Transaction(model);
            sdElement.RelatedTransaction.Name = "DummyRelatedTransaction";
            sdElement.Code = "SubWW";
            return sdElement;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement) {
            Variable variable;
            FilterAttributeElement filterAcrib;
            // Add available actions
            gridElement.Actions = new ActionsElement();
            // The actions follow the set's enumeration order, which HashSet does not specify. Each
            // action copies its properties from the settings into the grid element.
            foreach (string actionName in availableActions) {
                ActionElement action = (ActionElement)gridElement.Actions.AddAction(actionName);
                esInstance.CopyPropertiesFromSettings(action, gridElement);
                variable = LanviRa.Utils.Variables.GetOrCreate(actionName, webPanel.Variables);
                // Insert gets a character variable. Every other action name, including names added
                // through AddAction, gets a bitmap variable.
                if (actionName == "Insert") {
                    variable.Type = eDBType.CHARACTER;
                } else {
                    variable.Type = eDBType.BITMAP;
                }
            }

            // Action1 and Action2 are always added, laid out in the grid and always moved to the
            // overflow menu, whatever the action set holds.
            variable = LanviRa.Utils.Variables.GetOrCreate("Action1", webPanel.Variables);
            variable.Type = eDBType.CHARACTER;
            ActionElement action1 = (ActionElement)gridElement.Actions.AddAction(variable.Name);
            action1.Layout = "InGrid";
            action1.MoveToOverflowMenu = "Always";
            variable = LanviRa.Utils.Variables.GetOrCreate("Action2", webPanel.Variables);
            variable.Type = eDBType.CHARACTER;
            ActionElement action2 = (ActionElement)gridElement.Actions.AddAction(variable.Name);
            action2.Layout = "InGrid";
            action2.MoveToOverflowMenu = "Always";

            // Add columns
            IEnumerable<(string columnName, string description, Domain type)> Columns = new List<(string columnName, string description, Domain type)> {
                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
            };

            // Each column adds a grid variable and a panel variable with the same domain, plus a
            // boolean visibility variable named by CommonVariable.
            foreach ((string columnName, string description, Domain type) in Columns) {
                VariableAttributeElement atr = gridElement.Attributes.AddVariable(columnName); // The variable
                atr.Description = description;
                atr.UseInWorkWith = true;
                atr.BasedOn = type;
                atr.AllowRuntimeColumnSelection = true;
                variable = LanviRa.Utils.Variables.GetOrCreate(columnName, webPanel.Variables);
                variable.DomainBasedOn = type;
                variable = LanviRa.Utils.Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(columnName), webPanel.Variables);
                variable.Type = eDBType.BOOLEAN;
            }

            // Selected is a boolean shown as a checkbox.
            variable = LanviRa.Utils.Variables.GetOrCreate("Selected", webPanel.Variables);
            variable.Type = eDBType.BOOLEAN;
            variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

            // Column selection and the page options come from the instance's grid settings, not
            // from the element.
            gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
            gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;
            gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;

            // The radio-button rows-per-page variable is created only when page options are set.
            // Its control values are derived from that options string.
            if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions)) {
                variable = LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
                variable.Type = eDBType.NUMERIC;
                variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.RadioButton);
                var rowsPerPageVariableValues = CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions);
                variable.SetPropertyValue("ControlValues", rowsPerPageVariableValues);
            }

            // Add filter
            gridElement.Filter = new FilterElement();
            // The generic-filter setting comes from the general settings.
            gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;
            FilterAttributeElement attributeFilter = gridElement.Filter.AddFilterAttribute("Name");
            attributeFilter.BasedOn = GetTmpDomain(DomainTypes.Character);
            attributeFilter.Description = LanviRa.Utils.Strings.SplitCamelCase(attributeFilter.Name);
            attributeFilter.FilterType = "Standard";
            // The Name filter's condition refers to the FirstColumn variable. A panel variable
            // named Name is created for this filter.
            attributeFilter.Condition = "&FirstColumn like '%';";
            attributeFilter.ElementRelativePosition = ElementRelativePositionEnum.Left;
            variable = LanviRa.Utils.Variables.GetOrCreate(attributeFilter.Name, webPanel.Variables);
            variable.DomainBasedOn = attributeFilter.BasedOn as Domain;

            filterAcrib = gridElement.Filter.AddFilterAttribute("Age");
            filterAcrib.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAcrib.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAcrib.Name);
            filterAcrib.FilterType = "NumericRange";
            // The Age filter is a numeric range placed left when the instance name contains
            // "Vertical", and right otherwise. It gets From and To variables rather than one
            // variable.
            filterAcrib.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Left : ElementRelativePositionEnum.Right;

            variable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAcrib.Name), webPanel.Variables);
            variable.DomainBasedOn = filterAcrib.BasedOn as Domain;
            variable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAcrib.Name), webPanel.Variables);
            variable.DomainBasedOn = filterAcrib.BasedOn as Domain;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string TmpDomainName(DomainTypes type) {
            // For example, DomainTypes.Date gives "K2BT_tmpDate". DropTmpDomains deletes by the
            // same names.
            return "K2BT_tmp" + type.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Domain GetTmpDomain(DomainTypes type) {
            // The domain is looked up in the context model, not the model passed to
            // GetSampleContent. An existing domain is returned as it is, without checking its type
            // or length.
            Domain result = Domain.Get(LanviRa.Utils.Context.Model, new QualifiedName($"{TmpDomainName(type)}"));
            if (result != null) {
                return result;
            }

            // Each case sets the type, and length or decimals where they apply. DateTime has
            // length 10 and 2 decimals, LongVarchar has length 239, and Boolean gets only its
            // type.
            result = new Domain(LanviRa.Utils.Context.Model);
            result.Name = $"{TmpDomainName(type)}";
            switch (type) {
                case DomainTypes.Numeric:
                    result.Type = eDBType.NUMERIC;
                    result.Length = 10;
                break;
                case DomainTypes.Character:
                    result.Type = eDBType.CHARACTER;
                    result.Length = 20;
                break;
                case DomainTypes.Varchar:
                    result.Type = eDBType.VARCHAR;
                    result.Length = 20;
                break;
                case DomainTypes.Date:
                    result.Type = eDBType.DATE;
                    result.Length = 10;
                break;
                case DomainTypes.DateTime:
                    result.Type = eDBType.DATETIME;
                    result.Length = 10;
                    result.Decimals = 2;
                break;
                case DomainTypes.LongVarchar:
                    result.Type = eDBType.LONGVARCHAR;
                    result.Length = 239;
                break;
                case DomainTypes.Boolean:
                    result.Type = eDBType.BOOLEAN;
                break;
                default:
                    // An enum value not listed above returns null, and nothing is saved.
                    return null;
            }
            // Saving stores the domain in the model, so later calls find it by name until
            // DropTmpDomains removes it.
            result.Save();
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DropTmpDomains() {
            // A delete is requested for every DomainTypes value, including values GetTmpDomain
            // never creates.
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes))) {
                LanviRa.Utils.KBObjectUtils.Delete(LanviRa.Utils.Context.Model, typeof(Domain).GUID, $"{TmpDomainName(type)}");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddAction(string actionName) {
            // The set is static, so the added action appears in every provider's later grid
            // previews.
            if (!availableActions.Contains(actionName)) {
                availableActions.Add(actionName);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName) {
            // Removing one of the three default names also removes it from every later preview in
            // any instance.
            if (availableActions.Contains(actionName)) {
                availableActions.Remove(actionName);
            }
        }
    }
}
