/*
 * Renders an HTML preview of a design-system layout by building a throwaway web panel, pattern
 * instance and dummy transaction in memory and running the pattern's form transformations on them.
 * GetSampleHtml turns the sample object into form XML through GetSampleContent. When a sample
 * component is set, it turns that into XML too and splices the component's first table cell
 * content into the main form's component placeholder. Column and filter variables are typed with
 * temporary domains, which GetTmpDomain creates and saves on first use and DropTmpDomains deletes
 * by the same names. The shared set of action names, seeded by the static constructor and changed
 * by AddAction and RemoveAction, decides which actions a WorkWith preview shows.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Xml;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using static LanviRa.Utils.ControlNames;
using static LanviRa.Utils.Context;
using static GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper;
using static GarmeLin.K2B.Common.CommonElements.CommonAttributes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// Seeds the static action-name set that every instance shares, so AddAction and
        /// RemoveAction on any instance change the actions later WorkWith previews list.
        /// </summary>
        static LayoutPreviewProvider()
        {
            availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };
        }

        /// <summary>
        /// Builds the sample's form XML into a new web panel, optionally merges in the
        /// SampleComponent's form, then renders that panel with the given theme through
        /// GetHtmlBody.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            var model = sampleObject.Model;

            WebPanel webPanel = new WebPanel(model);

            string content = GetSampleContent(sampleObject, model, webPanel);

            if (SampleComponent != null)
            {
                // The component gets its own panel so its variables stay apart from the main
                // sample's until the merge succeeds.
                WebPanel model2 = new WebPanel(model);
                string componentContent = GetSampleContent(SampleComponent, model, model2);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(componentContent);

                // The component's content is taken from its MainTable; if there is no such table,
                // the main content is rendered unchanged.
                XmlNode tableNode = xmlDoc.SelectSingleNode("//table[@controlName='MainTable']");
                if (tableNode != null)
                {
                    // Steps down at most three levels (first row, then first cell, then that
                    // cell's first child), and each step happens only when a child is present, so
                    // a shallow table yields whatever level was reached.
                    if (tableNode.ChildNodes.Count > 0 && tableNode.ChildNodes[0].Name == "row")
                        tableNode = tableNode.ChildNodes[0];

                    if (tableNode.ChildNodes.Count > 0 && tableNode.ChildNodes[0].Name == "cell")
                        tableNode = tableNode.ChildNodes[0];

                    if (tableNode.ChildNodes.Count > 0)
                        tableNode = tableNode.ChildNodes[0];

                    // Reloads the same document with the main content; tableNode is still held
                    // from the component's XML and is inserted below in place of the placeholder.
                    xmlDoc.LoadXml(content);

                    // The placeholder is the web component control whose name
                    // ComponentWebComponent builds from "General", matching the Code given to the
                    // general component in GetSampleContent.
                    XmlNode component = xmlDoc.SelectSingleNode($"//component[@controlName='{ComponentWebComponent("General")}']");
                    if (component != null)
                    {
                        component.ParentNode.ReplaceChild(tableNode, component);
                        content = xmlDoc.InnerXml;
                        // The merged controls refer to the component's variables, so they are
                        // copied into the main panel only when the splice actually happened.
                        Variables.Copy(model2.Parts.Get<VariablesPart>(), webPanel.Variables);
                    }
                }
            }

            webPanel.WebForm.EditableContent = content;
            return GetHtmlBody(webPanel, theme, themeName, null);
        }

        /// <summary>
        /// Creates a transient pattern instance and dummy transaction whose layout comes from the
        /// sample's LanviRa_LayoutType property. It fills the given panel with the variables that
        /// layout refers to and returns the transformed form XML. Throws for any layout type not
        /// handled below.
        /// </summary>
        private static string GetSampleContent(object sampleObject, object model, object webPanel)
        {
            // The parameters arrive as object and are cast here, so a caller passing other types
            // gets an InvalidCastException.
            KBObject sample = (KBObject)sampleObject;
            KBModel kbModel = (KBModel)model;
            WebPanel panel = (WebPanel)webPanel;

            panel.Name = sample.Name;
            // Copying the sample's variables and form first gives the preview helpers the sample's
            // own layout to transform.
            Variables.Copy(sample.Parts.Get<VariablesPart>(), panel.Variables);
            panel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;

            // The pattern instance is parented to the panel and named after it, for example a
            // sample named Customer gives "CustomerPreview".
            PatternInstance patternInstance = new PatternInstance(kbModel, K2BPattern.EntityServices.Guid);
            patternInstance.Name = panel.Name + "Preview";
            patternInstance.Parent = panel;
            GarroTixInstance instance = new GarroTixInstance(patternInstance);

            TransactionElement transaction = instance.AddTransaction();
            transaction.Transaction = new Transaction(kbModel);
            transaction.Transaction.Name = "DummyPreviewTransaction";
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;

            // The layout type is read from the sample's properties and is the only thing that
            // selects which pattern element is built below.
            LanviRa.Utils.Constants.LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");
            // Created for every layout, though only the EntityManager and Tabular branches fill it
            // in.
            EntityManagerElement entityManager = transaction.AddEntityManager();

            switch (layoutType)
            {
                case LanviRa.Utils.Constants.LayoutType_Enum.WorkWith:
                    {
                        WorkWithElement workWith = transaction.AddWorkWith();
                        workWith.Description = "Object description";
                        workWith.Caption = "This is the caption";
                        workWith.NoResultsLabel = "There are no objects to show.";

                        SettingsGridElement gridSettings = workWith.Instance.Settings.Grid;
                        // Page count comes from the grid settings so the preview pages like a
                        // generated WorkWith.
                        workWith.PageCount = gridSettings.WorkWithGrid.DisplayPageCount;

                        WebPanel layoutPanel = new WebPanel(kbModel);
                        // The sample is re-imported from its XPZ XML into a separate panel that
                        // serves as the preview layout object, leaving the working panel free to
                        // receive added variables.
                        ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sample.QualifiedName.ToString(), sample.Type).OuterXml, layoutPanel);
                        workWith.PreviewLayoutObject = new LayoutObject(layoutPanel);

                        // Check-box variable for the grid's row selection control.
                        Variable selected = panel.Variables.Add("Selected");
                        selected.Type = eDBType.BOOLEAN;
                        selected.SetPropertyValue("ControlType", ATT.ControlType_Enum.Check_Box);

                        workWith.Actions = new ActionsElement();
                        // Each configured action name becomes an action with settings-derived
                        // properties; only "Insert" also gets a bitmap variable of the same name.
                        foreach (string actionName in availableActions)
                        {
                            ActionElement action = workWith.Actions.AddAction(actionName);
                            instance.CopyPropertiesFromSettings(action, workWith);
                            if (actionName == "Insert")
                                panel.Variables.Add(actionName).Type = eDBType.BITMAP;
                        }

                        Domain phoneDomain = Domain.Get(kbModel, new QualifiedName("GeneXus.Phone"));

                        workWith.Attributes = new AttributesElement(kbModel);
                        workWith.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
                        workWith.Attributes.PageOptions = gridSettings.PageDefaultOptions;
                        workWith.Attributes.Page = gridSettings.WorkWithGrid.Page;

                        // The rows-per-page combo and its variable exist only when page options
                        // are configured, because its values are built from those options.
                        if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
                        {
                            Variable rowsPerPage = panel.Variables.Add("GridSettingsRowsPerPageVariable");
                            rowsPerPage.Type = eDBType.NUMERIC;
                            rowsPerPage.SetPropertyValue("ControlType", ATT.ControlType_Enum.Combo_Box);
                            rowsPerPage.SetPropertyValue("ControlValues", GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
                        }

                        var columns = new List<(string Name, string Description, Domain Domain)>
                        {
                            ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                            ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                            ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                            ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                            ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
                        };

                        // Each column is both a WorkWith grid attribute and a panel variable, plus
                        // a boolean visibility variable for runtime column selection.
                        foreach (var column in columns)
                        {
                            VariableElement variable = workWith.Attributes.AddVariable(column.Name);
                            variable.Description = column.Description;
                            variable.UseInWorkWith = true;
                            variable.BasedOn = column.Domain;
                            variable.AllowRuntimeColumnSelection = true;

                            panel.Variables.Add(column.Name).DomainBasedOn = column.Domain;
                            // The helper's visibility variable name is added without its first
                            // character.
                            panel.Variables.Add(GetIsVisibleVariableNameForVariable(column.Name).Substring(1)).Type = eDBType.BOOLEAN;
                        }

                        workWith.Filter = new FilterElement();
                        workWith.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

                        // A standard text filter on "Name" whose condition refers to the
                        // FirstColumn variable; its panel variable is a plain character variable.
                        FilterAttributeElement filter = workWith.Filter.AddFilterAttribute("Name");
                        filter.BasedOn = phoneDomain;
                        filter.Description = Strings.SplitCamelCase(filter.Name);
                        filter.FilterType = "Standard";
                        filter.Condition = "&FirstColumn like '%';";
                        filter.NoSkip = false;
                        panel.Variables.Add(filter.Name).Type = eDBType.CHARACTER;

                        // A numeric range filter needs two panel variables, the from and to names
                        // Conditions derives from "Age", instead of one.
                        filter = workWith.Filter.AddFilterAttribute("Age");
                        filter.BasedOn = phoneDomain;
                        filter.Description = Strings.SplitCamelCase(filter.Name);
                        filter.FilterType = "NumericRange";
                        filter.NoSkip = true;
                        panel.Variables.Add(Conditions.GetFromVariable(filter.Name)).Type = eDBType.NUMERIC;
                        panel.Variables.Add(Conditions.GetToVariable(filter.Name)).Type = eDBType.NUMERIC;

                        WorkWithObject entity = new WorkWithObject(kbModel, workWith);
                        return new LayoutPreviewHelper(panel).ApplyWebFormTransformations(entity, instance);
                    }

                case LanviRa.Utils.Constants.LayoutType_Enum.EntityManager:
                    {
                        // The caption value holds a quoted string literal rather than plain text.
                        entityManager.CaptionValue = "\"Valor\"";
                        // Components are generated as defined in the component list, so the single
                        // general component below makes up the preview.
                        entityManager.ComponentsUIGeneration = "DefinedInComponents";

                        GeneralElement general = entityManager.Components.AddComponents().AddGeneral("Preview");
                        general.Code = "General";
                        general.TitleValue = "Component title";

                        var helper = new EntityManagerPreviewHelper(panel);
                        var entityObject = new EntityManagerObject(kbModel, entityManager);
                        return helper.ApplyWebFormTransformations(entityObject, instance);
                    }

                case LanviRa.Utils.Constants.LayoutType_Enum.Tabular:
                    {
                        // Table distribution lays the components out in a table for the tabular
                        // layout.
                        ComponentsElement components = entityManager.Components.AddComponents();
                        components.ComponentDistribution = "Table";

                        GeneralElement general = components.AddGeneral("Preview");
                        general.Code = "General";
                        general.TitleValue = "Component title";
                        // Update and delete modes are switched on before AddStandardActions so the
                        // standard actions can match them.
                        general.Modes.Update = true;
                        general.Modes.Delete = true;
                        instance.AddStandardActions(general, true);
                        // Attributes are shown in both display and edit modes, so the seven
                        // columns below fill the form in every mode.
                        general.ContentInDisplayMode = "Attributes";
                        general.ContentInEditModes = "Attributes";
                        general.Attributes = new AttributesInFormSectionElement();

                        var columns = new List<(string Name, string Description, Domain Domain)>
                        {
                            ("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)),
                            ("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)),
                            ("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                            ("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                            ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                            ("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)),
                            ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
                        };

                        foreach (var column in columns)
                        {
                            // Each column is added to the form section and as a panel variable of
                            // the same name, so the transformed form's controls bind to existing
                            // variables.
                            VariableInFormSectionElement formVariable = general.Attributes.AddVariableInFormSection(column.Name);
                            formVariable.Description = column.Description;
                            formVariable.BasedOn = column.Domain;

                            panel.Variables.Add(column.Name).DomainBasedOn = column.Domain;
                        }

                        GeneralObject entity = new GeneralObject(kbModel, general);
                        return new GeneralPreviewHelper(panel).ApplyWebFormTransformations(entity, instance);
                    }

                default:
                    throw new Exception("Hay macana!!");
            }
        }

        /// <summary>
        /// Builds the fixed name shared by lookup, creation and deletion, for example
        /// DomainTypes.Date gives "K2BT_tmpDate".
        /// </summary>
        private static string TmpDomainName(LayoutPreviewProvider.DomainTypes type)
        {
            return string.Concat("K2BT_tmp", type.ToString());
        }

        /// <summary>
        /// Returns an existing domain with that name from the current context model, otherwise
        /// creates, types and saves one, so repeated previews reuse a single domain per type.
        /// </summary>
        private static Domain GetTmpDomain(LayoutPreviewProvider.DomainTypes type)
        {
            // Looks up in Context.Model rather than the sample's model passed to GetSampleContent.
            Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
                return domain;

            domain = new Domain(Context.Model);
            domain.Name = TmpDomainName(type);

            switch (type)
            {
                case DomainTypes.Varchar:
                    domain.Type = global::Jalnora.Genexus.Common.eDBType.VARCHAR;
                    domain.Length = 20;
                    break;

                case DomainTypes.Date:
                    domain.Type = global::Jalnora.Genexus.Common.eDBType.DATE;
                    domain.Length = 10;
                    break;

                case DomainTypes.DateTime:
                    domain.Type = global::Jalnora.Genexus.Common.eDBType.DATETIME;
                    domain.Length = 10;
                    domain.Decimals = 2;
                    break;

                case DomainTypes.Boolean:
                    domain.Type = global::Jalnora.Genexus.Common.eDBType.BOOLEAN;
                    break;

                case DomainTypes.Character:
                    domain.Type = global::Jalnora.Genexus.Common.eDBType.CHARACTER;
                    domain.Length = 20;
                    break;

                case DomainTypes.Numeric:
                    domain.Type = global::Jalnora.Genexus.Common.eDBType.NUMERIC;
                    domain.Length = 10;
                    break;

                case DomainTypes.LongVarchar:
                    domain.Type = global::Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
                    domain.Length = 0xEF;
                    break;

                // An enum value with no case here returns null before anything is saved, and the
                // caller's variable is then based on null.
                default:
                    return null;
            }

            // Saving is what makes the next lookup by name find this domain instead of creating
            // another.
            domain.Save();
            return domain;
        }

        /// <summary>
        /// Deletes one domain per DomainTypes value by the same generated name, undoing what
        /// GetTmpDomain created.
        /// </summary>
        public void DropTmpDomains()
        {
            var enumerator = Enum.GetValues(typeof(LayoutPreviewProvider.DomainTypes)).GetEnumerator();
            while(enumerator.MoveNext())
            {
                var type = (LayoutPreviewProvider.DomainTypes)enumerator.Current;
                // Deletion goes by the Domain type's GUID plus the generated name, so a type whose
                // domain was never created is still passed to Delete.
                KBObjectUtils.Delete(Context.Model, typeof(global::Jalnora.Genexus.Common.Objects.Domain).GUID, TmpDomainName(type));
            }
        }

        /// <summary>
        /// Changes the static set, so the new action appears in WorkWith previews from every
        /// instance; a name already present leaves the set as it was.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        /// <summary>
        /// Also changes the shared static set; removing a name that is absent does nothing.
        /// </summary>
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
    }
}
