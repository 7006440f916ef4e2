/*
 * Renders an HTML preview of a design-system layout sample. The sample is copied into a throwaway
 * web panel and wrapped in an in-memory EntityServices pattern instance shaped by its layout type,
 * and the transformed form is handed to GetHtmlBody. When SampleComponent is set, the inner
 * content of that component's form replaces the General web component placeholder in the main
 * form. Sample columns use temporary domains that GetTmpDomain finds or creates and saves in
 * Context.Model by a fixed name, and DropTmpDomains deletes them by the same names. A static
 * action set, shared by every provider instance, decides which actions and icon variables the
 * WorkWith preview gets.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {

            // The main panel and, further down, the component panel are built on the sample's own
            // model, so the variables copied between them belong to one model.
            KBModel model = sampleObject.Model;
            WebPanel webPanel = new WebPanel(model);
            string body = GetSampleContent(sampleObject, model, webPanel);

            // Without a component the body goes to the panel unchanged; with one, the splice below
            // only happens when both the component's MainTable and the host's General placeholder
            // are found, otherwise the unmodified body is used.
            if (SampleComponent != null)
            {
                WebPanel componentPanel = new WebPanel(model);
                string componentBody = GetSampleContent(SampleComponent, model, componentPanel);
                XmlDocument xDoc;

                xDoc = new XmlDocument();
                xDoc.LoadXml(componentBody);
                // The descent goes MainTable, then its first child if that is a row, then that
                // node's first child if it is a cell, then whatever first child remains. For
                // MainTable > row > cell > table T, T is spliced in; an empty MainTable is spliced
                // in whole.
                XmlNode xNode = xDoc.SelectSingleNode("//table[@controlName='MainTable']");
                if (xNode != null)
                {
                    if (xNode.ChildNodes.Count > 0 && xNode.ChildNodes[0].Name == "row")
                    {
                        xNode = xNode.ChildNodes[0];
                    }
                    if (xNode.ChildNodes.Count > 0 && xNode.ChildNodes[0].Name == "cell")
                    {
                        xNode = xNode.ChildNodes[0];
                    }
                    if (xNode.ChildNodes.Count > 0)
                    {
                        xNode = xNode.ChildNodes[0];
                    }

                    // Reloading the same XmlDocument keeps xNode owned by xDoc even though it is
                    // now detached, which ReplaceChild requires; a node from a separate
                    // XmlDocument would need importing first.
                    xDoc.LoadXml(body);

                    // The placeholder name comes from the same "General" code that the
                    // EntityManager and Component cases give their General element in
                    // GetSampleContent.
                    XmlNode generalComponent = xDoc.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent("General")}']");

                    if (generalComponent != null)
                    {
                        XmlNode parent = generalComponent.ParentNode;
                        parent.ReplaceChild(xNode, generalComponent);
                        body = xDoc.InnerXml;
                        // The spliced controls refer to the component's variables, so those are
                        // copied into the host panel; this happens only when the splice was made.
                        LanviRa.Utils.Variables.Copy(componentPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
                    }
                }
            }

            webPanel.WebForm.EditableContent = body;
            return GetHtmlBody(webPanel, theme, themeName, null);
        }

        /// <summary>
        /// Fills the panel from the sample, builds an in-memory EntityServices pattern instance
        /// around a dummy transaction, and returns the form XML transformed for the sample's
        /// LanviRa_LayoutType. Any other layout type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSampleContent(object sampleObject, object model, object webPanel)
        {
            KBObject sample = (KBObject)sampleObject;
            KBModel kbModel = (KBModel)model;
            WebPanel panel = (WebPanel)webPanel;
            string body;
            GeneralElement general;

            // The panel takes the sample's name, variables and form first, because the pattern
            // instance's name and the transformations below are built from this panel.
            panel.Name = sample.Name;
            LanviRa.Utils.Variables.Copy(sample.Parts.Get<VariablesPart>(), panel.Variables);
            panel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;

            PatternInstance patternInstance = new PatternInstance(kbModel, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
            patternInstance.Name = panel.Name + "Preview";
            patternInstance.Parent = panel;
            GarroTixInstance instance = new GarroTixInstance(patternInstance);

            // A dummy transaction is needed as the root element under which the entity manager,
            // work-with and component elements hang.
            TransactionElement transaction = instance.AddTransaction();
            transaction.Transaction = new Jalnora.Genexus.Common.Objects.Transaction(kbModel);
            transaction.Transaction.Name = "DummyPreviewTransaction";
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;

            // The sample is cast to the properties object to read the layout type, so a sample
            // that is not that type fails here with an InvalidCastException.
            Constants.LayoutType_Enum layoutType = ((Jalnora.Common.Properties.PropertiesObject)sample).GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType");
            // The entity manager is added before the switch for every layout type; the
            // EntityManager and Component cases both build on it.
            EntityManagerElement entityManager = transaction.AddEntityManager();

            switch (layoutType)
            {
                case Constants.LayoutType_Enum.WorkWith:
                    WorkWithElement workWith = transaction.AddWorkWith();
                    workWith.Description = "Object description";
                    workWith.Caption = "This is the caption";
                    workWith.NoResultsLabel = "There are no objects to show.";
                    // The page count is taken from the instance's own grid settings, so the
                    // preview follows whatever the design-system settings hold.
                    workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

                    WebPanel preview = new WebPanel(kbModel);
                    // The sample's object XML is read from the design-system package by qualified
                    // name and type and imported into a fresh panel, which becomes the layout
                    // object the work-with is previewed against.
                    ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sample.QualifiedName.ToString(), sample.Type).OuterXml, preview);
                    workWith.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(preview);

                    // The Boolean "Selected" variable shown as a checkbox gives the grid a
                    // row-selection column.
                    Variable selectedVariable = panel.Variables.Add("Selected");
                    selectedVariable.Type = eDBType.Boolean;
                    selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

                    workWith.Actions = new ActionsElement();
                    // Order follows the static HashSet, which does not promise insertion order.
                    // With the default set, Insert, Update and Delete become actions, and only
                    // Update and Delete also get a bitmap variable of the same name.
                    foreach (string actionName in availableActions)
                    {
                        ActionElement action = workWith.Actions.AddAction(actionName);
                        instance.CopyPropertiesFromSettings(action, workWith);
                        if (actionName != "Insert")
                        {
                            panel.Variables.Add(actionName).Type = eDBType.BITMAP;
                        }
                    }

                    Domain customerPhoneDomain = Domain.Get(kbModel, new QualifiedName("GeneXus.Phone"));

                    workWith.Attributes = new AttributesElement(kbModel);
                    workWith.Attributes.AllowRuntimeColumnSelection = workWith.Instance.Settings.Grid.AllowRuntimeColumnSelection;
                    workWith.Attributes.PageOptions = workWith.Instance.Settings.Grid.PageDefaultOptions;
                    workWith.Attributes.Page = workWith.Instance.Settings.Grid.WorkWithGrid.Page;
                    // The rows-per-page combo variable is only added when default page options are
                    // set; its values are built from that same options string.
                    if (!string.IsNullOrWhiteSpace(workWith.Instance.Settings.Grid.PageDefaultOptions))
                    {
                        Variable rowsPerPageVariable = panel.Variables.Add("GridSettingsRowsPerPageVariable");
                        rowsPerPageVariable.Type = eDBType.NUMERIC;
                        rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
                        rowsPerPageVariable.SetPropertyValue("ControlValues", GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWith.Instance.Settings.Grid.PageDefaultOptions));
                    }

                    // Each sample column gets three things: a work-with variable attribute on a
                    // temporary domain, a panel variable on the same domain, and a Boolean
                    // visibility variable.
                    foreach ((string Name, string Description, Domain Domain) in new List<(string Name, string Description, Domain Domain)>
                    {
                        ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                        ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                        ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                        ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                        ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
                    })
                    {
                        VariableElement variableAtt = workWith.Attributes.AddVariable(Name);
                        variableAtt.Description = Description;
                        variableAtt.UseInWorkWith = true;
                        variableAtt.BasedOn = Domain;
                        variableAtt.AllowRuntimeColumnSelection = true;
                        panel.Variables.Add(Name).DomainBasedOn = Domain;
                        // The first character of the name returned by the visibility-name helper
                        // is dropped before the variable is added.
                        panel.Variables.Add(GarmeLin.K2B.Common.CommonElements.CommonAttributes.GetIsVisibleVariableNameForVariable(Name).Substring(1)).Type = eDBType.Boolean;
                    }

                    workWith.Filter = new FilterElement();
                    // Whether the generic filter is shown comes from the global general settings
                    // rather than from this instance.
                    workWith.Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;

                    // Both sample filters are based on the phone domain fetched above, and their
                    // descriptions come from the camel-case split of their names.
                    FilterAttributeElement filterAttributeElement = workWith.Filter.AddFilterAttribute("Name");
                    filterAttributeElement.BasedOn = customerPhoneDomain;
                    filterAttributeElement.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttributeElement.Name);
                    filterAttributeElement.FilterType = "Standard";
                    filterAttributeElement.Condition = "&FirstColumn like '%';";
                    filterAttributeElement.NoSkip = false;
                    // A standard filter needs one character variable named after the filter, while
                    // the numeric-range filter below needs separate from and to variables.
                    panel.Variables.Add(filterAttributeElement.Name).Type = eDBType.CHARACTER;

                    filterAttributeElement = workWith.Filter.AddFilterAttribute("Age");
                    filterAttributeElement.BasedOn = customerPhoneDomain;
                    filterAttributeElement.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttributeElement.Name);
                    filterAttributeElement.FilterType = "NumericRange";
                    filterAttributeElement.NoSkip = true;
                    panel.Variables.Add(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttributeElement.Name)).Type = eDBType.NUMERIC;
                    panel.Variables.Add(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttributeElement.Name)).Type = eDBType.NUMERIC;

                    // Each case sets body from its own preview helper, so reaching the return
                    // means one of the three layout cases ran.
                    body = new LayoutPreviewHelper(panel).ApplyWebFormTransformations(new WorkWithObject(kbModel, workWith), instance);
                    break;

                case Constants.LayoutType_Enum.EntityManager:
                    entityManager.CaptionValue = "\"Valor\"";
                    // Components defined in components, plus one General component with code
                    // "General", gives GetSampleHtml the placeholder it splices a sample component
                    // into.
                    entityManager.ComponentsUIGeneration = "DefinedInComponents";
                    general = (GeneralElement)entityManager.Components.AddComponents().AddGeneral("Preview");
                    general.Code = "General";
                    general.TitleValue = "Component title";
                    body = new EntityManagerPreviewHelper(panel).ApplyWebFormTransformations(new EntityManagerObject(kbModel, entityManager), instance);
                    break;

                case Constants.LayoutType_Enum.Component:
                    ComponentsElement components = entityManager.Components.AddComponents();
                    // A table distribution with a single General component lets the component
                    // layout be previewed alone, with update and delete modes and standard actions
                    // enabled.
                    components.ComponentDistribution = "Table";
                    general = (GeneralElement)components.AddGeneral("Preview");
                    general.Code = "General";
                    general.TitleValue = "Component title";
                    general.Modes.Update = true;
                    general.Modes.Delete = true;
                    instance.AddStandardActions(general, true);
                    // Display and edit modes both show attributes, so the seven sample fields
                    // below appear in both.
                    general.ContentInDisplayMode = "Attributes";
                    general.ContentInEditModes = "Attributes";
                    general.Attributes = new AttributesInFormSectionElement();
                    foreach ((string Name, string Description, Domain Domain) in new List<(string Name, string Description, Domain Domain)>
                    {
                        ("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)),
                        ("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)),
                        ("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                        ("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                        ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                        ("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)),
                        ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
                    })
                    {
                        // Each field is added to the form section and also as a panel variable on
                        // the same temporary domain, so the form's controls have variables behind
                        // them.
                        VariableInFormSectionElement variableInFormSection = general.Attributes.AddVariableInFormSection(Name);
                        variableInFormSection.Description = Description;
                        variableInFormSection.BasedOn = Domain;
                        panel.Variables.Add(Name).DomainBasedOn = Domain;
                    }
                    body = new GeneralPreviewHelper(panel).ApplyWebFormTransformations(new GeneralObject(kbModel, general), instance);
                    break;

                default:
                    // Any layout type other than the three handled raises a plain Exception, which
                    // is not caught here or in GetSampleHtml.
                    throw new Exception("Hay macana!!");
            }
            return body;
        }

        //non public domains has to be dropped, this method will drop all domain array
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropTmpDomains()
        {
            // Every DomainTypes value is covered, including any type that GetTmpDomain never
            // created.
            foreach (DomainTypes value in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete((KBModel)Context.Model, typeof(Domain).GUID, TmpDomainName(value));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string TmpDomainName(DomainTypes type)
        {
            // Names are the prefix plus the enum name, so DomainTypes.Numeric gives
            // "K2BT_tmpNumeric"; GetTmpDomain and DropTmpDomains both depend on this single rule.
            return $"K2BT_tmp" + type.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Domain GetTmpDomain(DomainTypes type)
        {
            // An existing domain with the temporary name is reused as is, even if its type or
            // length differ from the values set below.
            Domain domain = (Domain)Domain.Get((KBModel)Context.Model, new QualifiedName($"{TmpDomainName(type)}"));
            if (domain != null)
            {
                return domain;
            }

            domain = new Domain((KBModel)Context.Model);
            domain.Name = $"{TmpDomainName(type)}";
            // Only the seven listed types are configured; any other value returns null before
            // Save, so nothing is stored for it.
            switch (type)
            {
                case DomainTypes.Varchar:
                    domain.Type = eDBType.VARCHAR;
                    domain.Length = 20;
                    break;
                case DomainTypes.Boolean:
                    domain.Type = eDBType.Boolean;
                    break;
                case DomainTypes.Character:
                    domain.Type = eDBType.CHARACTER;
                    domain.Length = 20;
                    break;
                case DomainTypes.DateTime:
                    domain.Type = eDBType.DATETIME;
                    domain.Length = 10;
                    domain.Decimals = 2;
                    break;
                case DomainTypes.LongVarchar:
                    domain.Type = eDBType.LONGVARCHAR;
                    domain.Length = 239;
                    break;
                case DomainTypes.Numeric:
                    domain.Type = eDBType.NUMERIC;
                    domain.Length = 10;
                    break;
                case DomainTypes.Date:
                    domain.Type = eDBType.DATE;
                    domain.Length = 10;
                    break;
                default:
                    return null;
            }

            // Saving stores the domain in the model, so later previews find it by name instead of
            // creating it again, until DropTmpDomains removes it.
            domain.Save();
            return domain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string actionName)
        {
            // The set is static, so adding an action changes the WorkWith preview of every
            // provider instance; adding a name already present leaves the set as it was.
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAction(string actionName)
        {
            // Removing "Insert" drops only its action, while removing another name also drops its
            // bitmap variable from later previews.
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }

        /// <summary>
        /// Starts with Insert, Update and Delete and is shared by all instances for the life of the
        /// process.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> availableActions = new System.Collections.Generic.HashSet<string>()
        {
            "Insert", "Update", "Delete"
        };
    }
}
