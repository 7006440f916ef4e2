/*
 * Builds HTML previews of layout samples for a design system configuration. Each sample web panel
 * is copied into a fresh WebPanel and given a dummy pattern instance: a transaction, an entity
 * manager, and a work-with, sub-work-with or general component filled with fixed sample data. A
 * preview helper then rewrites that panel's web form. GetSampleHtml builds the host panel this
 * way, builds each embedded component the same way, splices the component's MainTable into the
 * host XML in place of its placeholder and merges its variables, then renders the result through
 * GetHtmlBody. Sample fields are typed by temporary domains that are created and saved in the
 * model on demand and removed by DropTmpDomains. The grid actions come from one static set shared
 * by every instance, which AddAction and RemoveAction change between previews.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using Xpz = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg;
using ControlNames = LanviRa.Utils.ControlNames;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
    public partial class LayoutPreviewProvider : BasePreviewProvider
    {
        /// <summary>
        /// Returns the preview HTML for a sample panel that may host components. If reading the
        /// rebuilt form back throws, it returns a red error body instead of the rendered preview.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleWebPanel, LanviRa.Utils.StyleObject style, string styleName, string colorVariant)
        {
            KBModel model = (KBModel)sampleWebPanel.Model;
            XmlDocument componentWebPanelXml = new XmlDocument();
            // The host panel is generated with the sample component list, so its form can carry
            // component placeholders. The out webPanel is the generated panel that later receives
            // the spliced components and is rendered.
            componentWebPanelXml.LoadXml(GetSampleContent(sampleWebPanel, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanel));

            // Entries with no WebPanel are skipped, as are components whose placeholder is not
            // found in the host XML.
            foreach ((string, WebPanel) item in SampleComponents)
            {
                if (item.Item2 != null)
                {
                    // The placeholder is located by its controlName, which is built from the
                    // component's name through ControlNames.ComponentWebComponent.
                    XmlNode componentXml = componentWebPanelXml.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent(item.Item1)}']");
                    if (componentXml != null)
                    {
                        XmlDocument componentXmlDocument = new XmlDocument();
                        // The component is generated with no component list of its own, so nesting
                        // is only one level deep.
                        string componentWebPanelContent = GetSampleContent(item.Item2, null, model, ReadOnlyVariableInGeneral, out WebPanel componentWebPanel);
                        componentXmlDocument.LoadXml(componentWebPanelContent);

                        // Only the component's MainTable table is spliced in. If the component XML
                        // has no such table, the placeholder stays and nothing is merged for that
                        // component.
                        XmlNode layoutXml = componentXmlDocument.SelectSingleNode("//table[@controlName='MainTable']");
                        if (layoutXml != null)
                        {
                            // FixWebComponentXml edits nodes under layoutXml in place, so this
                            // call must run before the table is imported below.
                            FixWebComponentXml(((PropertiesObject)item.Item2).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), layoutXml);

                            // ImportNode with deep set to true copies the table and all its
                            // descendants into the host document, and that copy takes the
                            // placeholder's place in its parent.
                            componentXml.ParentNode.ReplaceChild(componentWebPanelXml.ImportNode(layoutXml, true), componentXml);
                            // The component's variables are copied into the host panel so that
                            // controls in the spliced table refer to variables the host declares.
                            Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
                            // The host form is rewritten after each component, so later components
                            // are spliced into a document that already holds the earlier ones.
                            webPanel.WebForm.EditableContent = componentWebPanelXml.InnerXml;

                            // The property is read back only to see whether it throws. The
                            // exception message is escaped with SecurityElement.Escape before it
                            // is put into the error HTML.
                            try
                            {
                                _ = webPanel.WebForm.EditableContent;
                            }
                            catch (Exception ex)
                            {
                                return $"<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {SecurityElement.Escape(ex.Message)}</div></body>";
                            }
                        }
                    }
                }
            }
            // The rendering style and color variant are passed straight through to the base class
            // renderer.
            return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
        }

        /// <summary>
        /// Trims the layout of a component before it is embedded. For ESGeneral, it first moves
        /// down to the first row, then that row's first cell, then that cell's first child, and
        /// each step is taken only when such a child exists. On the node it reaches, it drops a
        /// leading row when an errorviewer is found. Reassigning the parameter only moves the
        /// starting point: the removal still changes the caller's tree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            // For example, for table > row > cell > div, the work below is done on the div. If the
            // first child is not a row, the row step is skipped and the cell test is made on the
            // table itself.
            if (layoutType == LayoutType_Enum.ESGeneral)
            {
                if (webComponentXml.ChildNodes.Count > 0 &&
                    webComponentXml.ChildNodes[0].Name == "row")
                {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }
                if (webComponentXml.ChildNodes.Count > 0 &&
                    webComponentXml.ChildNodes[0].Name == "cell")
                {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }
                // This third step takes any first child, whatever its name.
                if (webComponentXml.ChildNodes.Count > 0)
                {
                    webComponentXml = webComponentXml.ChildNodes[0];
                }
            }

            // Because the XPath begins with //, the errorviewer search covers the whole owner
            // document, not only this row.
            if (webComponentXml.ChildNodes.Count > 0 &&
                webComponentXml.ChildNodes[0].Name == "row" &&
                webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
            {
                webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

        /// <summary>
        /// Builds a copy of the sample object as a new WebPanel, attaches a dummy pattern instance
        /// shaped by the object's LanviRa_LayoutType property, and returns the web form produced by
        /// the matching preview helper. That markup is also stored as the copy's editable content
        /// and handed back through webPanel. Any layout type without a case below throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSampleContent(object sampleObject,
                                               IEnumerable<(string, WebPanel)> sampleComponents,
                                               object model,
                                               bool? readOnlyVariableInGeneral,
                                               out WebPanel webPanel)
        {
            // The copy takes the sample's module and name, so its qualified name is the one looked
            // up in the XPZ for the work-with cases.
            webPanel = new WebPanel((KBModel)model)
            {
                Module = ((KBObject)sampleObject).Module,
                Name = ((KBObject)sampleObject).Name
            };
            Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

            // The layout type is read from the sample object itself. For components, GetSampleHtml
            // reads the same property again to choose how to trim the layout.
            LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            // The pattern instance is named after the panel with "Preview" appended and is
            // parented to the copy.
            PatternInstance esInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid)
            {
                Name = webPanel.Name + "Preview",
                Parent = webPanel
            };
            GarroTixInstance garroTixInstance = new GarroTixInstance(esInstance);

            // The transaction is a fresh object named DummyPreviewTransaction.
            TransactionElement transaction = garroTixInstance.AddTransaction();
            transaction.Transaction = new Transaction((KBModel)model);
            transaction.Transaction.Name = "DummyPreviewTransaction";
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;

            string webPanelContent;

            // Each tuple holds a variable name, caption, relative position, domain and theme
            // class, and only the ESGeneral case reads these tuples. The GetTmpDomain calls still
            // run for every layout type, so the temporary domains they look up or create exist
            // after any call.
            IEnumerable<(string, string, ElementRelativePositionEnum, Domain, string)> vars = new List<(string, string, ElementRelativePositionEnum, Domain, string)>()
            {
                ("CustomerId", "Id", ElementRelativePositionEnum.NewLine, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
                ("CustomerFirstName", "First Name", ElementRelativePositionEnum.InTheSameLine, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
                ("CustomerLastName", "Last Name", ElementRelativePositionEnum.NewLine, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
                ("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.NewLine, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
                ("CustomerAddedDate", "Added", ElementRelativePositionEnum.NewLine, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
                ("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.InTheSameLine, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
                ("CustomerComments", "Comments", ElementRelativePositionEnum.NewLine, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn"),
            };

            // The entity manager is added for every layout type, but only the ESEntityManager and
            // ESSubWorkWith cases hang components under it.
            EntityManagerElement entityManagerElement = transaction.AddEntityManager();
            entityManagerElement.CaptionValue = "\"Valor\"";
            entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
            entityManagerElement.Components.ComponentDistribution = "Cards";
            ComponentsElement componentsElement = entityManagerElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Cards";

            // Each case that completes sets webPanelContent, either to the transformed form or to
            // the not-found error body.
            switch (layoutType)
            {
                case LayoutType_Enum.ESWorkWith:
                    {
                        WorkWithElement workWithElement = transaction.AddWorkWith();
                        workWithElement.Description = "Object description";
                        workWithElement.NoResultsLabel = "There are no objects to show.";
                        workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                        workWithElement.GenerateGridSettings = K2BGeneralSettings.Instance.GenerateGridSettings;
                        WebPanel sampleWebPanel = new WebPanel((KBModel)model);
                        // The work-with layout is taken from the object stored under the same
                        // qualified name and type in the configured XPZ, not from the sample panel
                        // passed in.
                        XmlNode componentXml = Xpz.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);
                        if (componentXml != null)
                        {
                            // The XPZ object is imported into a separate panel that serves as the
                            // preview layout, while the grid variables are added to the copy.
                            ImportExport.ImportInObject(componentXml.OuterXml, sampleWebPanel);
                            workWithElement.PreviewLayoutObject = new LayoutObject(sampleWebPanel);
                            workWithElement.Attributes = new AttributesElement((KBModel)model);
                            AddGridElements(webPanel, garroTixInstance, workWithElement);
                            GarmeLin.GarroTix.WorkWithObject workWithObject = new GarmeLin.GarroTix.WorkWithObject((KBModel)model, workWithElement);
                            WorkWithPreviewHelper workWithPreviewHelper = new WorkWithPreviewHelper(webPanel);
                            webPanelContent = workWithPreviewHelper.ApplyWebFormTransformations(workWithObject, garroTixInstance);
                        }
                        else
                        {
                            // The error body is used as the form content, so the caller loads it
                            // as XML in place of a real form.
                            webPanelContent = ObjectNotFoundInXpz(webPanel);
                        }
                    }
                    break;

                case LayoutType_Enum.ESSubWorkWith:
                    {
                        // This adds a sub-work-with component coded SubWW under the entity
                        // manager's components.
                        SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);
                        WebPanel sampleWebPanel = new WebPanel((KBModel)model);
                        XmlNode componentXml = Xpz.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);
                        if (componentXml != null)
                        {
                            ImportExport.ImportInObject(componentXml.OuterXml, sampleWebPanel);
                            subWorkWithElement.PreviewLayoutObject = new LayoutObject(sampleWebPanel);
                            subWorkWithElement.Attributes = new AttributesElement();
                            // Unlike the work-with case, this case copies the variables of the
                            // imported XPZ object into the copy before the grid variables are
                            // added.
                            Variables.Copy(sampleWebPanel.Variables, webPanel.Variables);
                            AddGridElements(webPanel, garroTixInstance, subWorkWithElement);
                            // Every variable, in enumeration order, is given a sequential Id
                            // starting at 100. For example, three variables get 100, 101 and 102,
                            // so Ids stay distinct after two variable sets have been merged.
                            int variableId = 100;
                            foreach (Variable variable in webPanel.Variables.Variables)
                            {
                                variable.Id = variableId++;
                            }
                            webPanelContent = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject((KBModel)model, subWorkWithElement), garroTixInstance);
                        }
                        else
                        {
                            webPanelContent = ObjectNotFoundInXpz(webPanel);
                        }
                    }
                    break;

                case LayoutType_Enum.ESEntityManager:
                    {
                        // A sub-work-with header is added only when the component list contains an
                        // entry coded SubWW, and the same flag is passed to the helper.
                        bool hasSubWW = LanviRa.Utils.Preview.LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", out var subWW);
                        if (hasSubWW)
                        {
                            AddSubWorkWithHeader(entityManagerElement, model);
                        }
                        // The general component is always added to the entity manager's
                        // components.
                        GeneralElement entityManagerGeneral = AddGeneralHeader(componentsElement);
                        webPanelContent = new EntityManagerPreviewHelper(webPanel, hasSubWW).ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, entityManagerElement), garroTixInstance);
                    }
                    break;

                case LayoutType_Enum.ESGeneral:
                    {
                        // The general component is given update and delete modes and standard
                        // actions, and shows attributes in both display and edit modes.
                        GeneralElement generalElement = AddGeneralHeader(componentsElement);
                        generalElement.Modes.Update = true;
                        generalElement.Modes.Delete = true;

                        garroTixInstance.AddStandardActions(generalElement, true);

                        generalElement.ContentInDisplayMode = "Attributes";
                        generalElement.ContentInEditModes = "Attributes";
                        generalElement.Attributes = new AttributesInFormSectionElement();
                        foreach ((string, string, ElementRelativePositionEnum, Domain, string) item in vars)
                        {
                            VariableInFormSectionElement varInFormSection = generalElement.Attributes.AddVariableInFormSection(item.Item1);
                            varInFormSection.Description = item.Item2;
                            varInFormSection.BasedOn = item.Item4;
                            varInFormSection.ElementRelativePosition = item.Item3;
                            varInFormSection.ThemeClass = item.Item5;
                            // When readOnlyVariableInGeneral is null, ReadOnly keeps its default
                            // and is not set.
                            if (readOnlyVariableInGeneral.HasValue)
                            {
                                varInFormSection.ReadOnly = readOnlyVariableInGeneral.Value;
                            }
                            // Each form field also needs a panel variable of the same name and
                            // domain, obtained through Variables.GetOrCreate.
                            Variables.GetOrCreate(item.Item1, webPanel.Variables).DomainBasedOn = item.Item4;
                        }
                        // The default responsive sizes are computed from the fields just added,
                        // then turned into the typed value by converting their string form.
                        string attributesResponsiveSizesValue = GarmeLin.K2B.Common.Helpers.Form.TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (KBModel)model).ToString();
                        generalElement.Attributes.ResponsiveSizes = (GarmeLin.K2B.Common.CommonElements.K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(attributesResponsiveSizesValue);
                        GeneralObject generalObject = new GeneralObject((KBModel)model, generalElement);
                        webPanelContent = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(generalObject, garroTixInstance);
                    }
                    break;

                // Any layout type other than these four is rejected with an exception.
                default:
                    throw new Exception($"Unexpected component layout object type '{layoutType}'.");
            }

            // Storing the output lets callers read or further change the transformed form through
            // the out panel.
            webPanel.WebForm.EditableContent = webPanelContent;

            return webPanelContent;
        }

        /// <summary>
        /// Reports a missing XPZ object through K2BOutput.InternalError and returns the same
        /// message wrapped in a red-bordered body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ObjectNotFoundInXpz(object webPanel)
        {
            string error = $"Object {((KBObject)webPanel).QualifiedNameString} not found in '{Xpz.Xpz.FullXpzFileName}'.";
            K2BOutput.InternalError(error);
            return $"<body><div style=\"color:red; border: red 1px solid\">{error}</div></body>";
        }

        /// <summary>
        /// Adds a general component coded General with caption Form and three bottom buttons:
        /// Primary, Secondary and Tertiary. Each button uses its own class, so the preview shows
        /// each button style.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GeneralElement AddGeneralHeader(object componentsElement)
        {
            object component = ((ComponentsElement)componentsElement).AddGeneral("Preview");
            ((GeneralElement)component).Code = "General";
            ((GeneralElement)component).Description = "Form";
            ((GeneralElement)component).Actions = new ActionsElement();
            ActionElement action;
            action = new ActionElement("Primary");
            action.Caption = "Primary button";
            action.Layout = "Bottom";
            action.ButtonClass = "LanviRaButton_MainAction";
            ((GeneralElement)component).Actions.Add(action);
            action = new ActionElement("Secondary");
            action.Caption = "Secondary button";
            action.Layout = "Bottom";
            action.ButtonClass = "Button_Standard";
            ((GeneralElement)component).Actions.Add(action);
            action = new ActionElement("Tertiary");
            action.Caption = "Tertiary button";
            action.Layout = "Bottom";
            action.ButtonClass = "LanviRaButton_MinimalAction";
            ((GeneralElement)component).Actions.Add(action);
            return (GeneralElement)component;
        }

        /// <summary>
        /// Adds a sub-work-with component coded SubWW whose related transaction is a new dummy
        /// transaction. Its page count comes from the instance's work-with grid settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
        {
            object component = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
            ((SubWorkWithElement)component).Description = "Grid";
            ((SubWorkWithElement)component).NoResultsLabel = "There are no objects to show.";
            ((SubWorkWithElement)component).PageCount = ((SubWorkWithElement)component).Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            ((SubWorkWithElement)component).RelatedTransaction = new Transaction((KBModel)model);
            ((SubWorkWithElement)component).RelatedTransaction.Name = "DummyRelatedTransaction";
            ((SubWorkWithElement)component).Code = "SubWW";
            return (SubWorkWithElement)component;
        }

        /// <summary>
        /// Fills a work-with or sub-work-with element with grid data and creates each variable it
        /// needs in the panel. This covers actions from the shared set, two in-grid overflow
        /// actions, five columns with visibility flags, a Selected check box, page settings, and a
        /// text filter and a numeric range filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddGridElements(object webPanel, object esInstance, object gridElement)
        {
            Variable variable;
            FilterAttributeElement element;
            ActionElement actionElement;

            ((IK2BESComponent)gridElement).Actions = new ActionsElement();
            // Actions follow the enumeration order of the static HashSet. Each action gets a
            // matching panel variable: Insert is typed CHARACTER and every other action BITMAP.
            foreach (string action in availableActions)
            {
                actionElement = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(action);
                ((GarroTixInstance)esInstance).CopyPropertiesFromSettings(actionElement, (IGridElement)gridElement);
                variable = Variables.GetOrCreate(action, ((WebPanel)webPanel).Variables);
                // A name added through AddAction also gets a BITMAP variable, because only Insert
                // is typed CHARACTER.
                variable.Type = action == "Insert" ? eDBType.CHARACTER : eDBType.BITMAP;
            }

            // Action1 and Action2 are added as in-grid actions that always go to the overflow
            // menu.
            variable = Variables.GetOrCreate("Action1", ((WebPanel)webPanel).Variables);
            variable.Type = eDBType.CHARACTER;
            actionElement = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(variable.Name);
            actionElement.Layout = "InGrid";
            actionElement.MoveToOverflowMenu = "Always";

            variable = Variables.GetOrCreate("Action2", ((WebPanel)webPanel).Variables);
            variable.Type = eDBType.CHARACTER;
            actionElement = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(variable.Name);
            actionElement.Layout = "InGrid";
            actionElement.MoveToOverflowMenu = "Always";

            // Each tuple holds a column name, caption and domain. CustomerIsLocal and
            // CustomerAddedDate use the same names as the ESGeneral fields, so GetOrCreate would
            // return one shared variable for each if both were built in one panel.
            IEnumerable<(string, string, Domain)> attList = new List<(string, string, Domain)>()
            {
                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
            };
            foreach ((string, string, Domain) item in attList)
            {
                VariableElement gridAtt = (VariableElement)((AttributesElement)((IGridElement)gridElement).Attributes).AddVariable(item.Item1);
                gridAtt.Description = item.Item2;
                gridAtt.UseInWorkWith = true;
                gridAtt.BasedOn = item.Item3;
                gridAtt.AllowRuntimeColumnSelection = true;

                variable = Variables.GetOrCreate(item.Item1, ((WebPanel)webPanel).Variables);
                variable.DomainBasedOn = item.Item3;

                // Each column also gets a Boolean variable whose name comes from
                // CommonVariable.GetIsVisibleVariableNameForVariable.
                variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(item.Item1), ((WebPanel)webPanel).Variables);
                variable.Type = eDBType.Boolean;
            }

            // The Selected variable is shown as a check box.
            variable = Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
            variable.Type = eDBType.Boolean;
            variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

            // The grid's column selection and paging options are copied from the instance's grid
            // settings.
            SettingsGridElement gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
            ((AttributesElement)((IGridElement)gridElement).Attributes).AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            ((AttributesElement)((IGridElement)gridElement).Attributes).PageOptions = gridSettings.PageDefaultOptions;
            ((AttributesElement)((IGridElement)gridElement).Attributes).Page = gridSettings.WorkWithGrid.Page;

            // The rows-per-page combo box variable is created only when the default page options
            // are not blank. Its values are built from those options.
            if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
                variable.Type = eDBType.NUMERIC;
                variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }

            ((IGridElement)gridElement).Filter = new FilterElement();
            ((FilterElement)((IGridElement)gridElement).Filter).IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            // The Name filter is a standard filter, and its caption comes from SplitCamelCase of
            // its name.
            element = (FilterAttributeElement)((FilterElement)((IGridElement)gridElement).Filter).AddFilterAttribute("Name");
            element.BasedOn = GetTmpDomain(DomainTypes.Character);
            element.Description = Strings.SplitCamelCase(element.Name);
            element.FilterType = "Standard";
            // The condition refers to the FirstColumn variable created above.
            element.Condition = "&FirstColumn like '%';";
            element.ElementRelativePosition = ElementRelativePositionEnum.NewLine;
            variable = Variables.GetOrCreate(element.Name, ((WebPanel)webPanel).Variables);
            variable.DomainBasedOn = element.BasedOn as Domain;

            // The Age filter is a numeric range, so it needs a From variable and a To variable,
            // named by the Conditions helpers, instead of one variable.
            element = (FilterAttributeElement)((FilterElement)((IGridElement)gridElement).Filter).AddFilterAttribute("Age");
            element.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            element.Description = Strings.SplitCamelCase(element.Name);
            element.FilterType = "NumericRange";
            // The Age filter starts a new line only when the instance name contains "Vertical".
            // Otherwise it sits on the same line as the Name filter.
            element.ElementRelativePosition = ((IGarroTixInstanceElement)gridElement).Instance.Name.Contains("Vertical")
                ? ElementRelativePositionEnum.NewLine
                : ElementRelativePositionEnum.InTheSameLine;
            variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(element.Name), ((WebPanel)webPanel).Variables);
            variable.DomainBasedOn = element.BasedOn as Domain;
            variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(element.Name), ((WebPanel)webPanel).Variables);
            variable.DomainBasedOn = element.BasedOn as Domain;
        }

        /// <summary>
        /// Builds the name of a temporary domain from the enum member's name, for example
        /// DomainTypes.Numeric becomes K2BT_tmpNumeric.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string TmpDomainName(DomainTypes type)
        {
            return $"K2BT_tmp{type}";
        }

        /// <summary>
        /// Returns the temporary domain for a type, creating and saving it in Context.Model if it
        /// is missing. Context.Model is used, not the model passed to the callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Domain GetTmpDomain(DomainTypes type)
        {
            // An existing domain is returned as it is, so the type and length set below apply only
            // when the domain is first created.
            Domain tmpDomain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (tmpDomain != null)
            {
                return tmpDomain;
            }

            // For example, Numeric gets NUMERIC with length 10, and DateTime gets DATETIME with
            // length 10 and 2 decimals.
            tmpDomain = new Domain(Context.Model);

            tmpDomain.Name = TmpDomainName(type);
            switch (type)
            {
                case DomainTypes.Numeric: tmpDomain.Type = eDBType.NUMERIC; tmpDomain.Length = 10; break;
                case DomainTypes.Character: tmpDomain.Type = eDBType.CHARACTER; tmpDomain.Length = 20; break;
                case DomainTypes.Varchar: tmpDomain.Type = eDBType.VARCHAR; tmpDomain.Length = 20; break;
                case DomainTypes.Date: tmpDomain.Type = eDBType.DATE; tmpDomain.Length = 10; break;
                case DomainTypes.DateTime: tmpDomain.Type = eDBType.DATETIME; tmpDomain.Length = 10; tmpDomain.Decimals = 2; break;
                case DomainTypes.Boolean: tmpDomain.Type = eDBType.Boolean; break;
                case DomainTypes.LongVarchar: tmpDomain.Type = eDBType.LONGVARCHAR; tmpDomain.Length = 239; break;
                // An enum value without a case returns null before anything is saved.
                default: return null;
            }
            // Saving adds the domain to the model, so the next lookup by name finds it.
            tmpDomain.Save();
            return tmpDomain;
        }

        /// <summary>
        /// Deletes, by name, one temporary domain for every DomainTypes value, using the same names
        /// that GetTmpDomain creates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            foreach (DomainTypes item in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(item));
            }
        }

        /// <summary>
        /// Adds a name to the shared action set, which every provider instance sees at its next
        /// grid build.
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
        /// Removes a name from the shared action set, if present.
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
        /// Static, so every LayoutPreviewProvider shares one set of grid actions, which starts with
        /// Insert, Update and Delete.
        /// </summary>
        private static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };
    }
}
