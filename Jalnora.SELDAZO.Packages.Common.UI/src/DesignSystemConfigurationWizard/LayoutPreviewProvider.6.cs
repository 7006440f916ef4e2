/*
 * Renders a layout preview. It builds an in-memory web panel from a sample object and wraps it in
 * a throwaway pattern instance. That instance is filled with demo actions, columns, filters or
 * form attributes according to the sample's layout type, and a preview helper transforms its web
 * form XML. GetSampleHtml can run the same build for SampleComponent and splice that component's
 * main-table content into the page's general web component placeholder before producing HTML. Demo
 * fields use temporary domains that GetTmpDomain saves into the model on first use and
 * DropTmpDomains deletes. The action set is static, so AddAction and RemoveAction change every
 * later WorkWith preview from any instance.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// Returns the preview HTML for sampleObject. Without a SampleComponent, the page's own
        /// transformed web form is rendered as is.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            KBModel model = sampleObject.Model;

            WebPanel webPanel = new WebPanel(model);
            // webPanel collects the variables that GetSampleContent adds, and GetHtmlBody later
            // renders it. It must be the same panel whose content is set at the end.
            string sampleContent = GetSampleContent(sampleObject, model, webPanel);
            if (SampleComponent != null)
            {
                WebPanel componentWebPanel = new WebPanel(model);
                // The component gets its own panel, so its demo variables stay separate until the
                // splice succeeds.
                string componentContent = GetSampleContent(SampleComponent, model, componentWebPanel);

                XmlDocument document = new XmlDocument();
                // LoadXml throws if the generated content is not well-formed XML.
                document.LoadXml(componentContent);
                XmlNode componentNode = document.SelectSingleNode("//table[@controlName='MainTable']");
                if (componentNode != null)
                {
                    // The three steps walk down table, first row, first cell, first child, and
                    // skip any level that is missing. For example, table > row > cell > X yields
                    // X. A table whose first child is not a row keeps the table and then takes
                    // that first child.
                    if (componentNode.ChildNodes.Count > 0 && componentNode.ChildNodes[0].Name == "row")
                    {
                        componentNode = componentNode.ChildNodes[0];
                    }
                    if (componentNode.ChildNodes.Count > 0 && componentNode.ChildNodes[0].Name == "cell")
                    {
                        componentNode = componentNode.ChildNodes[0];
                    }
                    if (componentNode.ChildNodes.Count > 0)
                    {
                        componentNode = componentNode.ChildNodes[0];
                    }

                    // Reloading the same XmlDocument keeps componentNode owned by it. ReplaceChild
                    // needs the new node and the tree to share an owner document, so this avoids
                    // an ImportNode call.
                    document.LoadXml(sampleContent);
                    XmlNode placeholderNode = document.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent("General") + "']");
                    // If the page has no general component placeholder, or the component has no
                    // MainTable, the page content is left unchanged and none of the component's
                    // variables are copied.
                    if (placeholderNode != null)
                    {
                        placeholderNode.ParentNode.ReplaceChild(componentNode, placeholderNode);
                        sampleContent = document.InnerXml;
                        // The spliced controls refer to the component's variables, so those
                        // variables are copied into the page panel that gets rendered.
                        Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
                    }
                }
            }

            // This runs after any splice, so the rendered form includes the component content.
            webPanel.WebForm.EditableContent = sampleContent;
            return GetHtmlBody(webPanel, theme, themeName, null);
        }

        /// <summary>
        /// Builds a throwaway EntityServices pattern instance around a dummy transaction, fills it
        /// with demo data for the sample's LanviRa_LayoutType, and returns the transformed web
        /// form XML. Demo variables are added to webPanel so the generated controls resolve.
        /// </summary>
        private static string GetSampleContent(KBObject sampleObject, KBModel model, WebPanel webPanel)
        {
            // The panel takes the sample's name, variables and form first. The pattern instance
            // name below is built from this name, with "Preview" appended.
            webPanel.Name = sampleObject.Name;
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            PatternInstance patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
            patternInstance.Name = webPanel.Name + "Preview";
            patternInstance.Parent = webPanel;
            GarroTixInstance instance = new GarroTixInstance(patternInstance);

            // A new, unsaved transaction with a fixed name gives the pattern the transaction it
            // needs to hang elements on.
            TransactionElement transactionElement = instance.AddTransaction();
            transactionElement.Transaction = new Transaction(model);
            transactionElement.Transaction.Name = "DummyPreviewTransaction";
            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;

            // The layout type property picks which demo structure is built. Any value the switch
            // does not handle throws.
            LayoutType_Enum layoutType = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            // The entity manager is created for every layout type, although only the EntityManager
            // and General branches configure it further.
            EntityManagerElement entityManager = transactionElement.AddEntityManager();

            switch (layoutType)
            {
                case LayoutType_Enum.WorkWith:
                    {
                        WorkWithElement workWith = transactionElement.AddWorkWith();
                        workWith.Description = "Object description";
                        workWith.Caption = "This is the caption";
                        workWith.NoResultsLabel = "There are no objects to show.";
                        workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

                        WebPanel layoutWebPanel = new WebPanel(model);
                        // The sample's own object XML is taken from the design-system package and
                        // imported into a separate panel. That panel becomes the layout object the
                        // WorkWith preview is drawn with.
                        ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutWebPanel);
                        workWith.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(layoutWebPanel);

                        // This is a boolean check-box variable for the grid's row selection
                        // control.
                        Variable selectedVariable = webPanel.Variables.Add("Selected");
                        selectedVariable.Type = eDBType.Boolean;
                        selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Check_Box);

                        workWith.Actions = new ActionsElement();
                        // Each name in the shared static set becomes an action, with properties
                        // copied from settings. Every action except Insert also gets a bitmap
                        // variable of the same name for its control.
                        foreach (string actionName in availableActions)
                        {
                            ActionElement action = workWith.Actions.AddAction(actionName);
                            instance.CopyPropertiesFromSettings(action, workWith);
                            if (actionName != "Insert")
                            {
                                webPanel.Variables.Add(actionName).Type = eDBType.BITMAP;
                            }
                        }

                        // This phone domain is looked up by qualified name and only used as the
                        // base of both demo filters.
                        Domain mobileDomain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

                        workWith.Attributes = new AttributesElement(model);
                        workWith.Attributes.AllowRuntimeColumnSelection = workWith.Instance.Settings.Grid.AllowRuntimeColumnSelection;
                        workWith.Attributes.PageOptions = workWith.Instance.Settings.Grid.PageDefaultOptions;
                        workWith.Attributes.Page = workWith.Instance.Settings.Grid.WorkWithGrid.Page;

                        // The rows-per-page combo variable is only added when default page options
                        // are configured. Its values are built from that same options string.
                        if (!string.IsNullOrWhiteSpace(workWith.Instance.Settings.Grid.PageDefaultOptions))
                        {
                            Variable rowsPerPageVariable = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
                            rowsPerPageVariable.Type = eDBType.NUMERIC;
                            rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Combo_Box);
                            rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWith.Instance.Settings.Grid.PageDefaultOptions));
                        }

                        // These are five demo grid columns. Each becomes a WorkWith variable and
                        // also a panel variable with the same name and domain, so the generated
                        // grid controls resolve.
                        foreach ((string attributeName, string description, Domain domain) in new List<(string attributeName, string description, Domain domain)> {
                                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
                            })
                        {
                            VariableElement variableElement = workWith.Attributes.AddVariable(attributeName);
                            variableElement.Description = description;
                            variableElement.UseInWorkWith = true;
                            variableElement.BasedOn = domain;
                            variableElement.AllowRuntimeColumnSelection = true;
                            webPanel.Variables.Add(attributeName).DomainBasedOn = domain;
                            // This adds a boolean visibility flag per column. The name comes from
                            // the visibility helper with its first character dropped.
                            webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(attributeName).Substring(1)).Type = eDBType.Boolean;
                        }

                        workWith.Filter = new FilterElement();
                        workWith.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

                        // Name is a standard text filter. Its condition refers to the FirstColumn
                        // demo variable, and its description comes from splitting the camel-case
                        // name.
                        FilterAttributeElement nameFilterElement = workWith.Filter.AddFilterAttribute("Name");
                        nameFilterElement.BasedOn = mobileDomain;
                        nameFilterElement.Description = Strings.SplitCamelCase(nameFilterElement.Name);
                        nameFilterElement.FilterType = "Standard";
                        nameFilterElement.Condition = "&FirstColumn like '%';";
                        nameFilterElement.NoSkip = false;
                        webPanel.Variables.Add(nameFilterElement.Name).Type = eDBType.CHARACTER;

                        // Age is a numeric range filter, so it needs two numeric panel variables,
                        // a from and a to, rather than one.
                        FilterAttributeElement ordinalFilterElement = workWith.Filter.AddFilterAttribute("Age");
                        ordinalFilterElement.BasedOn = mobileDomain;
                        ordinalFilterElement.Description = Strings.SplitCamelCase(ordinalFilterElement.Name);
                        ordinalFilterElement.FilterType = "NumericRange";
                        ordinalFilterElement.NoSkip = true;
                        webPanel.Variables.Add(Conditions.GetFromVariable(ordinalFilterElement.Name)).Type = eDBType.NUMERIC;
                        webPanel.Variables.Add(Conditions.GetToVariable(ordinalFilterElement.Name)).Type = eDBType.NUMERIC;

                        WorkWithObject workWithObject = new WorkWithObject(model, workWith);
                        return new LayoutPreviewHelper(webPanel).ApplyWebFormTransformations(workWithObject, instance);
                    }
                case LayoutType_Enum.EntityManager:
                    {
                        // The caption value is the string with its double quotes included in the
                        // literal.
                        entityManager.CaptionValue = "\"Valor\"";
                        entityManager.ComponentsUIGeneration = "DefinedInComponents";

                        // A single general component coded "General" is added. The generated form
                        // therefore holds the general web component placeholder that GetSampleHtml
                        // looks for.
                        GeneralElement entityManagerGeneral = entityManager.Components.AddComponents().AddGeneral("Preview");
                        entityManagerGeneral.Code = "General";
                        entityManagerGeneral.TitleValue = "Component title";

                        return new EntityManagerPreviewHelper(webPanel).ApplyWebFormTransformations(new EntityManagerObject(model, entityManager), instance);
                    }
                case LayoutType_Enum.General:
                    {
                        // The General layout shows one general component, distributed as a table,
                        // with update and delete modes and standard actions. Both display and edit
                        // modes show attributes.
                        ComponentsElement componentsElement = entityManager.Components.AddComponents();
                        componentsElement.ComponentDistribution = "Table";
                        GeneralElement previewGeneral = componentsElement.AddGeneral("Preview");
                        previewGeneral.Code = "General";
                        previewGeneral.TitleValue = "Component title";
                        previewGeneral.Modes.Update = true;
                        previewGeneral.Modes.Delete = true;
                        instance.AddStandardActions(previewGeneral, true);
                        previewGeneral.ContentInDisplayMode = "Attributes";
                        previewGeneral.ContentInEditModes = "Attributes";
                        previewGeneral.Attributes = new AttributesInFormSectionElement();

                        // These are seven demo form fields covering each temporary domain type.
                        // Each also gets a matching panel variable so the form controls resolve.
                        foreach ((string attributeName, string description, Domain domain) in new List<(string attributeName, string description, Domain domain)> {
                                ("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)),
                                ("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)),
                                ("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                                ("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                                ("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)),
                                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
                            })
                        {
                            VariableInFormSectionElement element = previewGeneral.Attributes.AddVariableInFormSection(attributeName);
                            element.Description = description;
                            element.BasedOn = domain;
                            webPanel.Variables.Add(attributeName).DomainBasedOn = domain;
                        }

                        return new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, previewGeneral), instance);
                    }
                default:
                    // This is reached for any layout type other than WorkWith, EntityManager or
                    // General.
                    throw new Exception("Hay macana!!");
            }
        }

        /// <summary>
        /// The name is a fixed prefix with the enum member name appended. For example, Numeric
        /// gives the prefix followed by "Numeric". GetTmpDomain and DropTmpDomains both rely on
        /// this name to find the same domain.
        /// </summary>
        private static string TmpDomainName(DomainTypes type)
        {
            return "K2BT_tmp" + type.ToString();
        }

        /// <summary>
        /// This works against Context.Model rather than the sample's model. An existing domain with
        /// the temporary name is reused as is, even if its type differs from what this method would
        /// set.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
            {
                return domain;
            }

            // A missing domain is created, given a type-specific type and size, and saved, so it
            // stays in the model until DropTmpDomains removes it.
            domain = new Domain(Context.Model);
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
                    domain.Type = eDBType.Boolean;
                    break;
                case DomainTypes.LongVarchar:
                    domain.Type = eDBType.LONGVARCHAR;
                    domain.Length = 239;
                    break;
                // An enum value with no case here returns null without saving anything. The caller
                // then bases the field on a null domain.
                default:
                    return null;
            }
            domain.Save();
            return domain;
        }

        /// <summary>
        /// This deletes one temporary domain for every DomainTypes value, using the same naming
        /// rule. That includes values GetTmpDomain never creates.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
            }
        }

        public void AddAction(string actionName)
        {
            // The set is static, so an added action appears in every later WorkWith preview built
            // by any provider.
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// This also removes a default action such as Insert from every later preview.
        /// </summary>
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }

        /// <summary>
        /// The shared action set starts with Insert, Update and Delete.
        /// </summary>
        static LayoutPreviewProvider()
        {
            availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
        }
    }
}
