/*
 * Builds an HTML preview of a design-system layout. GetSampleHtml turns a sample web panel into
 * form XML through GetSampleContent, splices in the generated MainTable of each sample web
 * component, and renders the merged panel through the base provider. GetSampleContent copies the
 * sample into a fresh WebPanel and builds a throwaway pattern instance shaped by the sample's
 * LanviRa_LayoutType property, using AddGeneralHeader, AddSubWorkWithHeader and AddGridElements
 * before a preview helper produces the form. Placeholder domains come from GetTmpDomain and stay
 * saved in the model until DropTmpDomains deletes them, while grid action names live in one static
 * set that AddAction and RemoveAction change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Preview;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// Static, so it is shared by every provider instance. AddAction and RemoveAction change it
        /// for all later AddGridElements calls, and each name in it becomes both a grid action and
        /// a web panel variable of the same name.
        /// </summary>
        private static readonly HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            // The sample's model is passed down so that every generated object, including the web
            // components' panels, is created in the same model.
            KBModel model = sampleWebPanel.Model;

            XmlDocument sampleComponentXMLDocument = new XmlDocument();
            // The out webPanel is the host panel. Every component's MainTable and variables are
            // merged into it, and it is what the base class finally renders.
            sampleComponentXMLDocument.LoadXml(GetSampleContent(sampleWebPanel, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanel));
            
            // Only entries whose web panel is non-null are expanded. Entries with a null panel
            // keep whatever placeholder GetSampleContent produced for them.
            foreach (var component in SampleComponents)
            {
                if (component.Item2 != null)
                {
                    // Locates the placeholder control that the host form generated for this
                    // component. The control name is derived from the component's code through
                    // ControlNames.ComponentWebComponent.
                    XmlNode componentXML = sampleComponentXMLDocument.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(component.Item1) + "']");
                    if (componentXML != null)
                    {
                        XmlDocument webComponentXmlDocument = new XmlDocument();
                        // The component is generated on its own, with no nested components (null
                        // list). Its own layout type therefore decides which branch of
                        // GetSampleContent runs.
                        string componentContent = GetSampleContent(component.Item2, null, model, ReadOnlyVariableInGeneral, out WebPanel webComponentWebPanel);
                        webComponentXmlDocument.LoadXml(componentContent);

                        // Only the component's MainTable is kept. If the component form has no
                        // such table, the placeholder stays and nothing is merged for it.
                        XmlNode webComponentXml = webComponentXmlDocument.SelectSingleNode("//table[@controlName='MainTable']");
                        if (webComponentXml != null)
                        {
                            // The component's own layout type, not the host's, decides whether
                            // FixWebComponentXml walks into the panel's first row and cell before
                            // checking for an error viewer row.
                            FixWebComponentXml(((PropertiesObject)component.Item2).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), webComponentXml);

                            // ImportNode is required because the table belongs to a different
                            // XmlDocument. A deep import also carries all of its rows and cells
                            // into the host document before it replaces the placeholder.
                            componentXML.ParentNode.ReplaceChild(sampleComponentXMLDocument.ImportNode(webComponentXml, true), componentXML);

                            // Merges the component's variables into the host panel, because the
                            // imported controls come from that component's form and the host is
                            // regenerated from the merged XML.
                            Variables.Copy(webComponentWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
                            // Assigned on every iteration, so after each component the host form
                            // holds everything merged so far. A later failure therefore reports on
                            // the accumulated XML.
                            webPanel.WebForm.EditableContent = sampleComponentXMLDocument.InnerXml;

                            // force a generation to preview errors in component xml
                            try
                            {
                                _ = webPanel.WebForm.EditableContent;
                            }
                            catch (Exception ex)
                            {
                                // The message is escaped so that characters such as < or & in it
                                // cannot break the returned markup. The method returns on the
                                // first failing component, and any components after it are not
                                // merged.
                                var errorMessage = System.Security.SecurityElement.Escape(ex.Message);
                                return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + errorMessage + "</div></body>";
                            }
                        }
                    }
                }
            }

            // Reached when no component failed, including when there are none. The host panel is
            // then rendered with the chosen style, style name and color variant.
            return base.GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Runs for its side effect on the component's XML document. The parameter is only a
        /// cursor, so the caller still imports the whole MainTable and sees just the row removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            // For Panel layouts the cursor descends table → first row → first cell → first child,
            // so the row check below looks one level deeper. Each step is skipped when the
            // expected child is absent.
            if (layoutType == LayoutType_Enum.Panel)
            {
                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
                    webComponentXml = webComponentXml.ChildNodes[0];
                if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
                    webComponentXml = webComponentXml.ChildNodes[0];
                // Unlike the row and cell steps, this descent takes the first child whatever its
                // element name.
                if (webComponentXml.ChildNodes.Count > 0)
                    webComponentXml = webComponentXml.ChildNodes[0];
            }

            // When the cursor's first child is a row and the query finds an errorviewer element,
            // that row is removed. An error viewer is then not carried into the host form.
            if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
            {
                if (webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
                    webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

        /// <summary>
        /// Produces the generated form XML for one sample object. Its out parameter is a fresh
        /// WebPanel that holds the same content, because the method ends by assigning the result to
        /// its form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
        {
            // A new panel is used so that generation never edits the sample object itself. Only
            // its module, name, variables and form are copied in.
            webPanel = new WebPanel(model);

            // Changes to sample webpanel copied (to preserve source user modifications)
            webPanel.Module = sampleObject.Module;
            webPanel.Name = sampleObject.Name;
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            // The cast assumes the sample object exposes properties. The value read here picks one
            // of four branches below, and any other value throws.
            LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

            // The preview pattern instance is named after the panel plus "Preview" (for a panel
            // named Customer, "CustomerPreview") and parented to the new panel, not to the sample.
            PatternInstance previewPattern = new PatternInstance(model, K2BPattern.EntityServices.Guid)
            {
                Name = webPanel.Name + "Preview",
                Parent = webPanel
            };

            GarroTixInstance esInstance = new GarroTixInstance(previewPattern);
            var transactionElement = esInstance.AddTransaction();
            // The transaction is created in memory only, and is never saved here, just to give the
            // pattern's transaction element something to point at.
            transactionElement.Transaction = new Transaction(model)
            {
                Name = "DummyPreviewTransaction"
            };
            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;

            // Sample customer fields, used only by the Panel branch. NewLine on CustomerFirstName
            // and CustomerIsLocal starts a new form line at those two fields.
            List<(string Name, string Description, ElementRelativePositionEnum Position, Domain Domain, string ThemeClass)> variables = new List<(string, string, ElementRelativePositionEnum, Domain, string)>()
            {
                ("CustomerId", "Id", ElementRelativePositionEnum.None, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                ("CustomerFirstName", "First Name", ElementRelativePositionEnum.NewLine, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                ("CustomerLastName", "Last Name", ElementRelativePositionEnum.None, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                ("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.None, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                ("CustomerAddedDate", "Added", ElementRelativePositionEnum.None, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                ("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.NewLine, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                ("CustomerComments", "Comments", ElementRelativePositionEnum.None, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")                
            };

            var entityManager = transactionElement.AddEntityManager();
            entityManager.CaptionValue = "\"Valor\"";
            entityManager.ComponentsUIGeneration = "DefinedInComponents";
            entityManager.Components.ComponentDistribution = "Cards";

            var components = entityManager.Components;
            components.Code = "Components";
            components.ComponentDistribution = "Cards";

            string previewContent;

            if (layoutType == LayoutType_Enum.WorkWithDevices)
            {
                var workWith = transactionElement.AddWorkWith();
                workWith.Description = "Object description";
                workWith.NoResultsLabel = "There are no objects to show.";
                // The page count is taken from the instance's work-with grid settings, so the
                // preview follows the configured display.
                workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

                // Used by Layout Preview. Don't remove.
                WebPanel setupEditorPreviewLayoutWebPanel = new WebPanel(model);
                // The layout template is looked up in the design-system configuration export by
                // the panel's qualified name and type, then imported into a separate panel to
                // serve as the preview layout object.
                XmlNode editorPreviewSetupXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                ImportExport.ImportInObject(editorPreviewSetupXml.OuterXml, setupEditorPreviewLayoutWebPanel);
                LayoutObject layoutObject = new LayoutObject(setupEditorPreviewLayoutWebPanel);
                workWith.PreviewLayoutObject = layoutObject;
                workWith.Attributes = new AttributesElement(model);

                // Fills the work-with grid with actions, columns, filters and their variables
                // before the helper transforms the form.
                AddGridElements(webPanel, esInstance, workWith);
                var ww = new WorkWithObject(model, workWith);
                previewContent = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(ww, esInstance);
            }
            else if (layoutType == LayoutType_Enum.SubWorkWith)
            {
                // Adds the SubWW component that the preview helper renders as a grid.
                var subWorkWith = AddSubWorkWithHeader(entityManager, model);

                // Used by Layout Preview. Don't remove.
                WebPanel setupEditorPreviewLayoutWebPanel = new WebPanel(model);
                XmlNode editorPreviewSetupXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                // When the export has no object for this panel, an internal error is logged. The
                // error markup then becomes the preview content, and that markup is also assigned
                // to the panel's form at the end.
                if (editorPreviewSetupXml == null)
                {
                    K2BOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
                    previewContent = $"<body><div style=\"color:red; border: red 1px solid\">" +
                        $"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file." +
                        $"</div></body>";
                }
                else
                {
                    ImportExport.ImportInObject(editorPreviewSetupXml.OuterXml, setupEditorPreviewLayoutWebPanel);
                    LayoutObject layoutObject = new LayoutObject(setupEditorPreviewLayoutWebPanel);
                    subWorkWith.PreviewLayoutObject = layoutObject;
                    subWorkWith.Attributes = new AttributesElement();

                    // The template's variables are copied into the host panel before the grid
                    // variables are added, so GetOrCreate finds and reuses any that share a name.
                    Variables.Copy(setupEditorPreviewLayoutWebPanel.Variables, webPanel.Variables);
                    AddGridElements(webPanel, esInstance, subWorkWith);
                    // Renumbers every host variable with consecutive ids in enumeration order.
                    // With three variables they get 100, 101 and 102.
                    int id = 100;
                    foreach (var variable in webPanel.Variables.Variables)
                    {
                        variable.Id = id++;
                    }

                    var subWw = new SubWorkWithObject(model, subWorkWith);
                    previewContent = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(subWw, esInstance);
                }
            }
            else if (layoutType == LayoutType_Enum.Panel)
            {
                // The Panel layout previews the general form with Update and Delete modes enabled,
                // in addition to the three buttons added by AddGeneralHeader.
                GeneralElement generalElement = AddGeneralHeader(components);
                generalElement.Modes.Update = true;
                generalElement.Modes.Delete = true;

                esInstance.AddStandardActions(generalElement, true);
                generalElement.ContentInDisplayMode = "Attributes";
                generalElement.ContentInEditModes = "Attributes";
                generalElement.Attributes = new AttributesInFormSectionElement();

                foreach (var variable in variables)
                {
                    var formVariable = generalElement.Attributes.AddVariableInFormSection(variable.Name);
                    formVariable.Description = variable.Description;
                    formVariable.BasedOn = variable.Domain;
                    formVariable.ElementRelativePosition = variable.Position;
                    formVariable.ThemeClass = variable.ThemeClass;
                    // When no value is given, the form variable's default read-only setting is
                    // left unchanged.
                    if (readOnlyVariableInGeneral.HasValue)
                        formVariable.ReadOnly = readOnlyVariableInGeneral.Value;

                    // Each form field also needs a matching panel variable with the same domain.
                    // GetOrCreate reuses one that was already copied from the sample.
                    Variable var = Variables.GetOrCreate(variable.Name, webPanel.Variables);
                    var.DomainBasedOn = variable.Domain;
                }
                // The default responsive sizes are computed from the attributes just added, so
                // this step must run after the loop.
                string tabularWebFormResponsiveSizesDefaultValue = TabularWebFormHelper
                        .GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, model)
                        .ToString();

                generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(tabularWebFormResponsiveSizesDefaultValue);

                var es = new GeneralObject(model, generalElement);

                previewContent = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(es, esInstance);
            }
            else if (layoutType == LayoutType_Enum.EntityManager)
            {
                (string, WebPanel) subWorkWithComponent = default;
                // Looks for a component coded "SubWW", the code AddSubWorkWithHeader assigns. When
                // one is found, a sub work-with is added and the preview helper is told to
                // generate it.
                bool generatesSubWorkWith = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);
                if (generatesSubWorkWith)
                    AddSubWorkWithHeader(entityManager, model);

                GeneralElement generalElement = AddGeneralHeader(components);

                var es = new EntityManagerObject(model, entityManager);
                previewContent = new EntityManagerPreviewHelper(webPanel, generatesSubWorkWith).ApplyWebFormTransformations(es, esInstance);
            }
            else
            {
                // Reached for any layout type other than the four handled above. The exception
                // propagates out of GetSampleHtml.
                throw new Exception($"Unexpected component layout object type '{layoutType}'.");
            }

            webPanel.WebForm.EditableContent = previewContent;
            return previewContent;
        }

        /// <summary>
        /// Adds a general component coded "General" to the given components element. It has three
        /// bottom buttons, and each uses a different button class so every style can be previewed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
        {
            var generalElement = componentsElement.AddGeneral("Preview");
            generalElement.Code = "General";
            generalElement.Description = "Form";

            generalElement.Actions = new ActionsElement();

            generalElement.Actions.Add(new ActionElement("Primary")
            {
                Caption = "Primary button",
                Layout = "Bottom",
                ButtonClass = "LanviRaButton_MainAction"
            });

            generalElement.Actions.Add(new ActionElement("Secondary")
            {
                Caption = "Secondary button",
                Layout = "Bottom",
                ButtonClass = "Button_Standard"
            });

            generalElement.Actions.Add(new ActionElement("Tertiary")
            {
                Caption = "Tertiary button",
                Layout = "Bottom",
                ButtonClass = "LanviRaButton_MinimalAction"
            });

            return generalElement;
        }

        /// <summary>
        /// Adds a sub work-with component coded "SubWW" to the entity manager. It has an unsaved
        /// dummy related transaction and a page count taken from the instance's grid settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
        {
            var subWorkWith = entityManagerElement.Components.AddSubWorkWith();
            subWorkWith.Description = "Grid";
            subWorkWith.NoResultsLabel = "There are no objects to show.";
            subWorkWith.PageCount = subWorkWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWith.RelatedTransaction = new Transaction(model);
            subWorkWith.RelatedTransaction.Name = "DummyRelatedTransaction";
            subWorkWith.Code = "SubWW";
            return subWorkWith;
        }

        /// <summary>
        /// Gives a grid element everything a work-with grid preview shows: standard and in-grid
        /// actions, five columns, a row selection check box, paging settings and two filters. Each
        /// of these also declares the web panel variable it needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
        {
            Variable var;
            FilterAttributeElement item;

            gridElement.Actions = new ActionsElement();

            // Enumerates the shared static set, so any actions added or removed through AddAction
            // and RemoveAction change every later preview.
            foreach (var actionName in availableActions)
            {
                var actionElement = (ActionElement)gridElement.Actions.AddAction(actionName);

                esInstance.CopyPropertiesFromSettings(actionElement, gridElement);

                var actionVariable = Variables.GetOrCreate(actionName, webPanel.Variables);
                // Insert gets a character variable and every other standard action a bitmap
                // variable.
                if (actionName == "Insert")
                    actionVariable.Type = eDBType.CHARACTER;
                else
                    actionVariable.Type = eDBType.BITMAP;
            }

            // Declared as a local function at the end of the method, it captures webPanel and
            // gridElement. It needs the Actions element created above.
            AddInGridAction("Action1");
            AddInGridAction("Action2");

            var gridColumnVariables = new List<(string Name, string Description, Domain Domain)>
            {
                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
            };

            // Each column gets a grid variable, a host variable with the same domain, and a
            // boolean visibility variable whose name is derived from the column name.
            foreach (var variable in gridColumnVariables)
            {
                var element = (VariableElement)((AttributesElement)gridElement.Attributes).AddVariable(variable.Name);
                element.Description = variable.Description;
                element.UseInWorkWith = true;
                element.BasedOn = variable.Domain;
                element.AllowRuntimeColumnSelection = true;

                var = Variables.GetOrCreate(variable.Name, webPanel.Variables);
                var.DomainBasedOn = variable.Domain;

                var = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(variable.Name), webPanel.Variables);
                var.Type = eDBType.BOOLEAN;
            }

            // Boolean variable shown as a check box, presumably for row selection.
            var selectedVariable = Variables.GetOrCreate("Selected", webPanel.Variables);
            selectedVariable.Type = eDBType.BOOLEAN;
            selectedVariable.SetPropertyValue("ControlType", Genexus.Common.Properties.ATT.ControlType_Enum.Check_Box);

            ((AttributesElement)gridElement.Attributes).AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;

            ((AttributesElement)gridElement.Attributes).PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;

            ((AttributesElement)gridElement.Attributes).Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;

            // The rows-per-page combo is declared only when default page options are configured.
            // Its values are derived from that same options string.
            if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
            {
                var rowsPerPageVariable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
                rowsPerPageVariable.Type = eDBType.NUMERIC;
                rowsPerPageVariable.SetPropertyValue("ControlType", Genexus.Common.Properties.ATT.ControlType_Enum.Combo_Box);
                rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
            }

            gridElement.Filter = new FilterElement();
            // Whether the generic filter is included comes from the general settings, not from the
            // instance.
            gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            item = gridElement.Filter.AddFilterAttribute("Name");
            item.BasedOn = GetTmpDomain(DomainTypes.Character);
            item.Description = Strings.SplitCamelCase(item.Name);
            item.FilterType = "Standard";
            // The Name filter condition compares against &FirstColumn, the first grid column
            // declared above.
            item.Condition = "&FirstColumn like '%';";
            item.ElementRelativePosition = ElementRelativePositionEnum.None;
            var = Variables.GetOrCreate(item.Name, webPanel.Variables);
            var.DomainBasedOn = item.BasedOn as Domain;

            item = gridElement.Filter.AddFilterAttribute("Age");
            item.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            item.Description = Strings.SplitCamelCase(item.Name);
            item.FilterType = "NumericRange";
            // Instances whose name contains "Vertical" keep the Age filter on the same line. All
            // others start it on a new line.
            item.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.None : ElementRelativePositionEnum.NewLine;
            // A NumericRange filter needs two variables, a from value and a to value, whose names
            // are derived from the filter name.
            var = Variables.GetOrCreate(Conditions.GetFromVariable(item.Name), webPanel.Variables);
            var.DomainBasedOn = item.BasedOn as Domain;
            var = Variables.GetOrCreate(Conditions.GetToVariable(item.Name), webPanel.Variables);
            var.DomainBasedOn = item.BasedOn as Domain;

            void AddInGridAction(string name)
            {
                var actionVariable = Variables.GetOrCreate(name, webPanel.Variables);
                actionVariable.Type = eDBType.CHARACTER;

                var actionElement = (ActionElement)gridElement.Actions.AddAction(actionVariable.Name);
                actionElement.Layout = "InGrid";
                actionElement.MoveToOverflowMenu = "Always";
            }
        }

        /// <summary>
        /// Builds the temporary domain name from the enum name, so DomainTypes.Date gives
        /// "K2BT_tmpDate".
        /// </summary>
        private static string TmpDomainName(DomainTypes type) => "K2BT_tmp" + type.ToString();

        /// <summary>
        /// Returns the model's temporary domain for a type. The domain is created and saved on
        /// first use and found by name on later calls.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            // The lookup uses Context.Model, not the sample's model passed around elsewhere, so
            // creation and deletion both follow the current context.
            Domain dom = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (dom == null)
            {
                dom = new Domain(Context.Model);
                dom.Name = TmpDomainName(type);
                switch (type)
                {
                    case DomainTypes.Varchar:
                        dom.Type = eDBType.VARCHAR;
                        dom.Length = 20;
                        break;
                    case DomainTypes.Character:
                        dom.Type = eDBType.CHARACTER;
                        dom.Length = 20;
                        break;
                    case DomainTypes.Date:
                        dom.Type = eDBType.DATE;
                        dom.Length = 10;
                        break;
                    case DomainTypes.Numeric:
                        dom.Type = eDBType.NUMERIC;
                        dom.Length = 10;
                        break;
                    case DomainTypes.Boolean:
                        dom.Type = eDBType.BOOLEAN;
                        break;
                    case DomainTypes.LongVarchar:
                        dom.Type = eDBType.LONGVARCHAR;
                        dom.Length = 239;
                        break;
                    case DomainTypes.DateTime:
                        dom.Type = eDBType.DATETIME;
                        dom.Length = 10;
                        dom.Decimals = 2;
                        break;
                    // A type with no case here returns null without saving anything. Callers then
                    // assign a null domain.
                    default:
                        return null;
                }
                // Saving puts the domain in the model, so later calls find it by name until
                // DropTmpDomains deletes it.
                dom.Save();
                return dom;
            }
            else
                return dom;
        }

        /// <summary>
        /// Deletes one temporary domain name for every value of DomainTypes, whether or not that
        /// domain was ever created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
        }

        /// <summary>
        /// Adds a name to the static grid action set shared by all instances. A name already
        /// present is left as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        /// <summary>
        /// Removes a name from the shared static action set. A name that is not present is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
    }
}
