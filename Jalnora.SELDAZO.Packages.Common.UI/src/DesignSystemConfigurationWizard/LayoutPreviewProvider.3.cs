/*
 * Renders HTML previews of design-system layouts by building throwaway web panels, a pattern
 * instance and a dummy transaction in the knowledge base model. GetSampleHtml turns the sample
 * into form XML through GetSampleContent. When a sample component is set, it grafts the
 * component's main-table content into the slot of the general web component before rendering.
 * GetSampleContent picks one of three layout kinds from the sample's layout type and fills the
 * transaction with fixed captions, actions, filters and columns typed by temporary domains.
 * GetTmpDomain saves those domains into the model on first use and reuses them afterwards, and
 * DropTmpDomains deletes them by the same names.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.Packages.Patterns.Objects;
    using GarmeLin.SELDAZO.Common;
    using GarmeLin.SELDAZO.Common.CommonElements;
    using GarmeLin.GarroTix;
    using LanviRa.Utils;
    using LanviRa.Utils.Preview;

    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// Static, so every provider instance shares it, and AddAction or RemoveAction change it
        /// for all later work-with previews. Each entry becomes an action of the work-with preview,
        /// and every entry except Insert also gets a bitmap variable of the same name.
        /// </summary>
        private static readonly HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

        /// <summary>
        /// Both the sample and the optional component are turned into form XML on their own panels,
        /// so their variables stay apart until a merge succeeds. The resulting XML becomes the form
        /// of webPanel, and GetHtmlBody renders that panel with the given theme.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            KBModel model = sampleObject.Model;
            WebPanel webPanel = new WebPanel(model);
            string newContent = GetSampleContent(sampleObject, model, webPanel);

            // Without a component, the sample's own generated layout is rendered unchanged.
            if (this.SampleComponent != null)
            {
                WebPanel componentPanel = new WebPanel(model);
                string originalContent = GetSampleContent(this.SampleComponent, model, componentPanel);

                XmlDocument xmlLayout = new XmlDocument();
                xmlLayout.LoadXml(originalContent);
                XmlNode mainTable = xmlLayout.SelectSingleNode("//table[@controlName='MainTable']");
                if (mainTable != null)
                {
                    // Descends at most three levels from MainTable: the first child if it is a
                    // row, then the first child if it is a cell, then the first child of whatever
                    // was reached. For example, table>row>cell>X yields X, a table whose first
                    // child is some other element Y yields Y, and an empty table yields the table
                    // itself.
                    XmlNode rowToChange = mainTable;
                    if (rowToChange.ChildNodes.Count > 0 && rowToChange.ChildNodes[0].Name == "row")
                    {
                        rowToChange = rowToChange.ChildNodes[0];
                    }

                    if (rowToChange.ChildNodes.Count > 0 && rowToChange.ChildNodes[0].Name == "cell")
                    {
                        rowToChange = rowToChange.ChildNodes[0];
                    }

                    if (rowToChange.ChildNodes.Count > 0)
                    {
                        rowToChange = rowToChange.ChildNodes[0];
                    }

                    // Reloading the same XmlDocument keeps it as the owner document of
                    // rowToChange, so ReplaceChild below can insert that node without importing it
                    // into another document.
                    xmlLayout.LoadXml(newContent);
                    // If the sample layout has no web component with this control name, newContent
                    // keeps the sample's layout and no component variables are copied.
                    XmlNode component = xmlLayout.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent("General")}']");
                    if (component != null)
                    {
                        // The whole component element is swapped for the extracted node. The
                        // component panel's variables are then copied in, so the controls in the
                        // grafted layout have variables defined on the rendered panel.
                        component.ParentNode.ReplaceChild(rowToChange, component);
                        newContent = xmlLayout.InnerXml;
                        LanviRa.Utils.Variables.Copy(componentPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
                    }
                }
            }

            // Holds either the merged XML or the sample's unmodified generated XML.
            webPanel.WebForm.EditableContent = newContent;

            return this.GetHtmlBody(webPanel, theme, themeName, null);
        }

        /// <summary>
        /// Builds the same names as GetTmpDomain for every DomainTypes value, so the domains that
        /// previews saved into the model are removed, and the next preview recreates them.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes dt in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(dt));
            }
        }

        /// <summary>
        /// Builds a throwaway pattern instance with a dummy transaction around a copy of the
        /// sample's variables and form. It returns the transformed form XML for the layout type
        /// stored in the sample's "LanviRa_LayoutType" property. Any other layout type
        /// throws.
        /// </summary>
        private static string GetSampleContent(KBObject sampleObject, KBModel model, WebPanel webPanel)
        {
            // Copying the variables and the form onto the caller's panel matters: GetSampleHtml
            // later reads the variables from this panel, and the preview helpers transform this
            // form.
            webPanel.Name = sampleObject.Name;
            LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            // The pattern instance exists only for the preview; the "Preview" suffix on its name
            // and its parent link tie it to the panel.
            PatternInstance patternInstance = new PatternInstance(model, SELDAZOPattern.EntityServices.Guid);
            patternInstance.Name = webPanel.Name + "Preview";
            patternInstance.Parent = webPanel;
            GarroTixInstance seldaZoInstance = new GarroTixInstance(patternInstance);

            TransactionElement transElement = seldaZoInstance.AddTransaction();
            transElement.Transaction = new Transaction(model);
            transElement.Transaction.Name = "DummyPreviewTransaction";
            transElement.AllowEventSubscription = true;
            transElement.AllowUserComments = true;

            // Read from the sample's properties and used to choose the branch below; a value
            // outside the three handled cases reaches the throwing default.
            LanviRa.Utils.Constants.LayoutType_Enum layoutType = sampleObject.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");
            EntityManagerElement emElement = transElement.AddEntityManager();

            switch (layoutType)
            {
                case LanviRa.Utils.Constants.LayoutType_Enum.WorkWith:
                    {
                        WorkWithElement workWithElement = transElement.AddWorkWith();
                        workWithElement.Description = "Object description";
                        workWithElement.Caption = "This is the caption";
                        workWithElement.NoResultsLabel = "There are no objects to show.";
                        // Paging, grid and filter options are copied from the instance's grid
                        // settings, so the preview follows the configured design system instead of
                        // fixed values.
                        workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

                        WebPanel layoutPanel = new WebPanel(model);
                        // The sample's stored XML is imported into a fresh panel, which becomes
                        // the layout object the work-with transformation uses.
                        ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutPanel);
                        workWithElement.PreviewLayoutObject = new LayoutObject(layoutPanel);

                        // The form's checkbox control needs a Boolean variable named Selected on
                        // the panel.
                        var selectedVar = webPanel.Variables.Add("Selected");
                        selectedVar.Type = eDBType.BOOLEAN;
                        selectedVar.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

                        workWithElement.Actions = new ActionsElement();
                        foreach (string a in availableActions)
                        {
                            ActionElement action = workWithElement.Actions.AddAction(a);
                            // Each action takes its properties from the instance settings, in the
                            // context of this work-with element.
                            seldaZoInstance.CopyPropertiesFromSettings(action, workWithElement);
                            if (a != "Insert")
                                webPanel.Variables.Add(a).Type = eDBType.BITMAP;
                        }

                        Domain phoneDomain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

                        workWithElement.Attributes = new AttributesElement(model);
                        workWithElement.Attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
                        workWithElement.Attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
                        workWithElement.Attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;

                        // The rows-per-page combo variable is added only when default page options
                        // are set. Its control values come from those options through the grid
                        // generation helper.
                        if (!String.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
                        {
                            var viewSettingsVar = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
                            viewSettingsVar.Type = eDBType.NUMERIC;
                            viewSettingsVar.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                            viewSettingsVar.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
                        }

                        // Five sample grid columns. Each one is added both as a work-with variable
                        // based on a temporary domain and as a panel variable. It also gets a
                        // Boolean visibility variable, whose name drops the first character of the
                        // name the helper returns.
                        foreach ((string Name, string Title, Domain Domain) in new (string, string, Domain)[] {
                            ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                            ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                            ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                            ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                            ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)) })
                        {
                            VariableElement variableElement = workWithElement.Attributes.AddVariable(Name);
                            variableElement.Description = Title;
                            variableElement.UseInWorkWith = true;
                            variableElement.BasedOn = Domain;
                            variableElement.AllowRuntimeColumnSelection = true;
                            webPanel.Variables.Add(Name).DomainBasedOn = Domain;
                            webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(Name).Substring(1)).Type = eDBType.BOOLEAN;
                        }

                        workWithElement.Filter = new FilterElement();
                        FilterElement filterElement = workWithElement.Filter;
                        filterElement.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.IncludeGenericFilter;

                        // A standard filter that uses a fixed condition text and is backed by a
                        // character variable named Name.
                        FilterAttributeElement filterAttributeElement = filterElement.AddFilterAttribute("Name");
                        filterAttributeElement.BasedOn = phoneDomain;
                        filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
                        filterAttributeElement.FilterType = "Standard";
                        filterAttributeElement.Condition = "&FirstColumn like '%';";
                        filterAttributeElement.NoSkip = false;
                        webPanel.Variables.Add(filterAttributeElement.Name).Type = eDBType.CHARACTER;

                        // A numeric range filter, which needs two numeric panel variables, one for
                        // the lower bound and one for the upper bound, named by the Conditions
                        // helpers.
                        FilterAttributeElement filter = filterElement.AddFilterAttribute("Age");
                        filter.BasedOn = phoneDomain;
                        filter.Description = Strings.SplitCamelCase(filter.Name);
                        filter.FilterType = "NumericRange";
                        filter.NoSkip = true;
                        webPanel.Variables.Add(Conditions.GetFromVariable(filter.Name)).Type = eDBType.NUMERIC;
                        webPanel.Variables.Add(Conditions.GetToVariable(filter.Name)).Type = eDBType.NUMERIC;

                        WorkWithObject workWithObject = new WorkWithObject(model, workWithElement);
                        LayoutPreviewHelper layoutHelper = new LayoutPreviewHelper(webPanel);

                        // Returns the form XML produced from the work-with object, with webPanel's
                        // variables available to the helper.
                        return layoutHelper.ApplyWebFormTransformations(workWithObject, seldaZoInstance);
                    }

                case LanviRa.Utils.Constants.LayoutType_Enum.EntityManager:
                    {
                        // The caption is stored as a quoted string literal rather than as plain
                        // text.
                        emElement.CaptionValue = "\"Valor\"";
                        emElement.ComponentsUIGeneration = "DefinedInComponents";

                        // In this branch the form comes from a single general component, because
                        // UI generation is set to be defined in components.
                        GeneralElement modeElement = emElement.Components.AddComponents().AddGeneral("Preview");
                        modeElement.Code = "General";
                        modeElement.TitleValue = "Component title";

                        EntityManagerPreviewHelper helper = new EntityManagerPreviewHelper(webPanel);

                        return helper.ApplyWebFormTransformations(new EntityManagerObject(model, emElement), seldaZoInstance);
                    }

                case LanviRa.Utils.Constants.LayoutType_Enum.General:
                    {
                        // In the General layout, a general component with a table distribution
                        // shows seven attribute variables, one for each sample domain type. It
                        // enables the Update and Delete modes, and its standard actions come from
                        // the instance.
                        ComponentsElement cElement = emElement.Components.AddComponents();
                        cElement.ComponentDistribution = "Table";
                        GeneralElement modeElement = cElement.AddGeneral("Preview");

                        modeElement.Code = "General";
                        modeElement.TitleValue = "Component title";
                        modeElement.Modes.Update = true;
                        modeElement.Modes.Delete = true;
                        seldaZoInstance.AddStandardActions(modeElement, true);
                        modeElement.ContentInDisplayMode = "Attributes";
                        modeElement.ContentInEditModes = "Attributes";

                        modeElement.Attributes = new AttributesInFormSectionElement();

                        foreach ((string Name, string Title, Domain Domain) in new (string, string, Domain)[] {
                        ("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)),
                        ("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)),
                        ("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                        ("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                        ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                        ("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)),
                        ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)) })
                        {
                            // Each variable is added both to the form section and to the panel,
                            // with the same domain.
                            VariableInFormSectionElement variable = modeElement.Attributes.AddVariableInFormSection(Name);
                            variable.Description = Title;
                            variable.BasedOn = Domain;
                            webPanel.Variables.Add(Name).DomainBasedOn = Domain;
                        }

                        GeneralPreviewHelper generalHelper = new GeneralPreviewHelper(webPanel);

                        return generalHelper.ApplyWebFormTransformations(new GeneralObject(model, modeElement), seldaZoInstance);
                    }

                default:
                    // Any layout type other than WorkWith, EntityManager or General throws.
                    throw new Exception("Hay macana!!");
            }
        }

        /// <summary>
        /// Joins a fixed prefix with the enum member's name, so DomainTypes.Date gives
        /// "K2BT_tmpDate".
        /// </summary>
        private static string TmpDomainName(DomainTypes type) => "K2BT_tmp" + type.ToString();

        /// <summary>
        /// Works on Context.Model rather than on the sample's model. A domain that already exists
        /// under the temporary name is returned without changing its type or length.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
            {
                return domain;
            }

            // Sets the type, and where needed the length and decimals, for each kind; DateTime,
            // for example, gets length 10 and 2 decimals. Boolean sets only the type.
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
                    domain.Type = eDBType.BOOLEAN;

                    break;
                case DomainTypes.LongVarchar:
                    domain.Type = eDBType.LONGVARCHAR;
                    domain.Length = 239;
                    break;
                default:
                    // An unhandled DomainTypes value returns null without saving anything, and
                    // callers then pass null on as the BasedOn domain.
                    return null;
            }

            // Saving puts the domain in the model, so later calls find it by name and
            // DropTmpDomains can delete it.
            domain.Save();
            return domain;
        }

        /// <summary>
        /// Adds the name to the shared static set; a name already in the set leaves the set
        /// unchanged. The new action then appears in every later work-with preview, with a bitmap
        /// variable unless the name is Insert.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Removes the name from the shared static set, so later work-with previews of every
        /// instance omit that action; an absent name is ignored.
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
