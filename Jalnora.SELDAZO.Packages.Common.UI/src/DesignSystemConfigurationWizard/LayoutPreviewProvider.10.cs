/*
 * Builds the preview HTML for a sample layout object. It fills scratch web panels from the sample,
 * attaches a pattern instance with a dummy transaction, and configures a WorkWith, EntityManager
 * or General element according to the sample's "LanviRa_LayoutType" property. It then runs the
 * matching preview helper's web form transformations. GetSampleHtml renders the main sample. When
 * SampleComponent is set, it also renders that component and splices its first content node in
 * place of the "General" web component. Sample columns use temporary domains that GetTmpDomain
 * creates and saves on first use and DropTmpDomains deletes. The action list is a static set
 * shared by every provider instance; AddAction and RemoveAction edit it, and the WorkWith preview
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        #region Methods
        /// <summary>
        /// The result is GetHtmlBody over previewWebPanel, whose form holds the sample's
        /// transformed markup, with the component's content spliced in when a component is set and
        /// its placeholder is found.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            KBModel model = sampleObject.Model;

            // A new WebPanel in the sample's model is the scratch target; GetSampleContent gives
            // it the sample's name, variables and form before transforming it.
            WebPanel previewWebPanel = new WebPanel(model);
            string html = GetSampleContent(sampleObject, model, previewWebPanel);

            if (SampleComponent != null)
            {
                // Render the sample component and place it inside the general component of the sample object
                WebPanel componentWebPanel = new WebPanel(model);
                // The component is rendered into its own panel so its variables stay separate
                // until they are copied across below.
                string componentHtml = GetSampleContent(SampleComponent, model, componentWebPanel);

                XmlDocument doc = new XmlDocument();
                // LoadXml throws an XmlException if the component markup is not well-formed XML.
                doc.LoadXml(componentHtml);

                XmlNode rootNode = doc.SelectSingleNode("//table[@controlName='MainTable']");

                if (rootNode != null)
                {
                    // Descends table, then first row, then first cell, then first child. For
                    // table/row/cell/div the div becomes rootNode. For an empty MainTable,
                    // rootNode stays the table itself.
                    if (rootNode.ChildNodes.Count > 0 && rootNode.ChildNodes[0].Name == "row")
                        rootNode = rootNode.ChildNodes[0];

                    if (rootNode.ChildNodes.Count > 0 && rootNode.ChildNodes[0].Name == "cell")
                        rootNode = rootNode.ChildNodes[0];

                    if (rootNode.ChildNodes.Count > 0)
                        rootNode = rootNode.ChildNodes[0];

                    // Reloading the same XmlDocument keeps rootNode owned by doc even though it is
                    // no longer attached. ReplaceChild needs this, because it throws for a node
                    // created by a different document.
                    doc.LoadXml(html);

                    // The control name is built from the same "General" code that GetSampleContent
                    // gives to the GeneralElement it adds.
                    XmlNode generalComponentHtmlNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent("General") + "']");

                    if (generalComponentHtmlNode != null)
                    {
                        XmlNode generalComponentHtmlParentNode = generalComponentHtmlNode.ParentNode;
                        generalComponentHtmlParentNode.ReplaceChild(rootNode, generalComponentHtmlNode);

                        html = doc.InnerXml;
                        // Component variables are copied only when the splice happens, so the main
                        // panel declares the variables used by the inserted markup. If either
                        // lookup fails, the main HTML is used unchanged and nothing is copied.
                        LanviRa.Utils.Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), previewWebPanel.Variables);
                    }
                }
            }

            // The final markup replaces the form content that GetSampleContent had copied from the
            // sample.
            previewWebPanel.WebForm.EditableContent = html;
            return GetHtmlBody(previewWebPanel, theme, themeName, null);
        }

        /// <summary>
        /// The arguments are typed object and cast immediately, so a wrong type throws
        /// InvalidCastException. It returns the string produced by the preview helper chosen by
        /// layout type.
        /// </summary>
        private static string GetSampleContent(object sampleObject, object model, object webPanel)
        {
            KBObject sample = (KBObject)sampleObject;
            KBModel kbModel = (KBModel)model;
            WebPanel currentWebPanel = (WebPanel)webPanel;
            GarroTixInstance ees;
            TransactionElement transaction;
            EntityManagerElement entityManager;
            LayoutType_Enum layoutType;
            string html;

            // The panel takes the sample's name, a copy of its variables and its form content; the
            // helper transformations work on this panel.
            currentWebPanel.Name = sample.Name;
            LanviRa.Utils.Variables.Copy(sample.Parts.Get<VariablesPart>(), currentWebPanel.Variables);
            currentWebPanel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;

            // The pattern instance is named after the panel plus "Preview" and parented to it. It
            // is wrapped in a GarroTixInstance that holds one transaction named
            // "DummyPreviewTransaction".
            PatternInstance patternInstance = new PatternInstance(kbModel, SELDAZOPattern.EntityServices.Guid);
            patternInstance.Name = currentWebPanel.Name + "Preview";
            patternInstance.Parent = currentWebPanel;
            ees = new GarroTixInstance(patternInstance);

            transaction = ees.AddTransaction();
            transaction.Transaction = new Transaction(kbModel);
            transaction.Transaction.Name = "DummyPreviewTransaction";
            transaction.AllowEventSubscription = true;
            transaction.AllowUserComments = true;

            // The layout type read here selects the switch branch; any value other than the three
            // handled ones reaches the default and throws.
            layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
            // An entity manager is added for every layout type, but only the EntityManager and
            // General branches configure it.
            entityManager = transaction.AddEntityManager();

            switch (layoutType)
            {
                case LayoutType_Enum.WorkWith:
                {
                    WorkWithElement workWith = transaction.AddWorkWith();
                    workWith.Description = "Object description";
                    workWith.Caption = "This is the caption";
                    workWith.NoResultsLabel = "There are no objects to show.";
                    workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

                    WebPanel layoutWebPanel = new WebPanel(kbModel);
                    // The sample's XML is fetched from the DesignSystemCfg Xpz by qualified name
                    // and type and imported into a separate panel, which becomes the work-with's
                    // preview layout object.
                    ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sample.QualifiedName.ToString(), sample.Type).OuterXml, layoutWebPanel);
                    workWith.PreviewLayoutObject = new LayoutObject(layoutWebPanel);

                    // A boolean "Selected" variable shown as a check box.
                    Variable selectedVariable = currentWebPanel.Variables.Add("Selected");
                    selectedVariable.Type = eDBType.Boolean;
                    selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

                    //Actions
                    workWith.Actions = new ActionsElement();
                    // Each action in the shared set gets an ActionElement with properties copied
                    // from settings. All except "Insert" also get a bitmap variable with the
                    // action's name; with the initial set, that adds "Update" and "Delete".
                    // HashSet iteration order is not specified by its contract.
                    foreach (string availableAction in availableActions)
                    {
                        ActionElement actionElement = workWith.Actions.AddAction(availableAction);
                        ees.CopyPropertiesFromSettings(actionElement, workWith);

                        if (availableAction != "Insert")
                            currentWebPanel.Variables.Add(availableAction).Type = eDBType.BITMAP;
                    }

                    // This domain is looked up by qualified name and used as BasedOn for both
                    // filter attributes below.
                    Domain domain = (Domain)Domain.Get(kbModel, new QualifiedName("GeneXus.Phone"));

                    //Variables
                    workWith.Attributes = new AttributesElement(kbModel);
                    workWith.Attributes.AllowRuntimeColumnSelection = workWith.Instance.Settings.Grid.AllowRuntimeColumnSelection;
                    workWith.Attributes.PageOptions = workWith.Instance.Settings.Grid.PageDefaultOptions;
                    workWith.Attributes.Page = workWith.Instance.Settings.Grid.WorkWithGrid.Page;

                    // The rows-per-page combo variable is added only when PageDefaultOptions is
                    // not blank; its values come from those options.
                    if (!string.IsNullOrWhiteSpace(workWith.Instance.Settings.Grid.PageDefaultOptions))
                    {
                        Variable rowsPerPageVariable = currentWebPanel.Variables.Add("GridSettingsRowsPerPageVariable");
                        rowsPerPageVariable.Type = eDBType.NUMERIC;
                        rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.WebCombo);
                        rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWith.Instance.Settings.Grid.PageDefaultOptions));
                    }

                    VariableElement varElement;

                    // Five sample columns. Each adds a work-with variable element, a panel
                    // variable of the same name on its temporary domain, and a boolean visibility
                    // variable.
                    foreach (
                        (string Name, string Description, Domain Domain) t1 in
                        new List<(string Name, string Description, Domain Domain)>()
                        {
                            ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                            ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                            ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                            ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                            ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
                        })
                    {
                        varElement = workWith.Attributes.AddVariable(t1.Name);
                        varElement.Description = t1.Description;
                        varElement.UseInWorkWith = true;
                        varElement.BasedOn = t1.Domain;
                        varElement.AllowRuntimeColumnSelection = true;

                        currentWebPanel.Variables.Add(t1.Name).DomainBasedOn = t1.Domain;
                        // The first character of the name returned by
                        // GetIsVisibleVariableNameForVariable is dropped before the variable is
                        // added.
                        currentWebPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(t1.Name).Substring(1)).Type = eDBType.Boolean;
                    }

                    //Filter
                    workWith.Filter = new FilterElement();
                    workWith.Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

                    FilterAttributeElement att;
                    // "Name" is a standard filter with a fixed like-condition on FirstColumn and
                    // is skippable (NoSkip false); its panel variable is a character type.
                    att = workWith.Filter.AddFilterAttribute("Name");
                    att.BasedOn = domain;
                    att.Description = Strings.SplitCamelCase(att.Name);
                    att.FilterType = "Standard";
                    att.Condition = "&FirstColumn like '%';";
                    att.NoSkip = false;
                    currentWebPanel.Variables.Add(att.Name).Type = eDBType.CHARACTER;

                    // "Age" is a numeric range filter that cannot be skipped; it needs a from and
                    // a to variable, both numeric, named by Conditions.
                    att = workWith.Filter.AddFilterAttribute("Age");
                    att.BasedOn = domain;
                    att.Description = Strings.SplitCamelCase(att.Name);
                    att.FilterType = "NumericRange";
                    att.NoSkip = true;
                    currentWebPanel.Variables.Add(Conditions.GetFromVariable(att.Name)).Type = eDBType.NUMERIC;
                    currentWebPanel.Variables.Add(Conditions.GetToVariable(att.Name)).Type = eDBType.NUMERIC;

                    WorkWithObject workWithObject = new WorkWithObject(kbModel, workWith);
                    // ApplyWebFormTransformations' result is cast to string; a non-string result
                    // throws InvalidCastException.
                    html = (string)new LayoutPreviewHelper(currentWebPanel).ApplyWebFormTransformations(workWithObject, ees);

                    break;
                }
                case LayoutType_Enum.EntityManager:
                {
                    // The caption value keeps its surrounding double quotes as part of the string.
                    entityManager.CaptionValue = "\"Valor\"";
                    entityManager.ComponentsUIGeneration = "DefinedInComponents";

                    // The component code "General" is what GetSampleHtml looks for when it splices
                    // a sample component into this markup.
                    GeneralElement generalElement = entityManager.Components.AddComponents().AddGeneral("Preview");
                    generalElement.Code = "General";
                    generalElement.TitleValue = "Component title";

                    html = (string)new EntityManagerPreviewHelper(currentWebPanel).ApplyWebFormTransformations(new EntityManagerObject(kbModel, entityManager), ees);

                    break;
                }
                case LayoutType_Enum.General:
                {
                    // Components are laid out as a table. The General element allows update and
                    // delete and gets standard actions, and both display and edit modes show
                    // attributes.
                    ComponentsElement components = entityManager.Components.AddComponents();
                    components.ComponentDistribution = "Table";

                    GeneralElement generalElement = components.AddGeneral("Preview");
                    generalElement.Code = "General";
                    generalElement.TitleValue = "Component title";
                    generalElement.Modes.Update = true;
                    generalElement.Modes.Delete = true;
                    ees.AddStandardActions(generalElement, true);
                    generalElement.ContentInDisplayMode = "Attributes";
                    generalElement.ContentInEditModes = "Attributes";

                    generalElement.Attributes = new AttributesInFormSectionElement();

                    // Seven sample attributes. Each is added to the form section and declared as a
                    // panel variable of the same name based on its temporary domain.
                    foreach ((string Name, string Description, Domain Domain) t3 in new List<(string Name, string Description, Domain Domain)>()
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
                        VariableInFormSectionElement currentVariable = generalElement.Attributes.AddVariableInFormSection(t3.Name);
                        currentVariable.Description = t3.Description;
                        currentVariable.BasedOn = t3.Domain;

                        currentWebPanel.Variables.Add(t3.Name).DomainBasedOn = t3.Domain;
                    }

                    html = (string)new GeneralPreviewHelper(currentWebPanel).ApplyWebFormTransformations(new GeneralObject(kbModel, generalElement), ees);

                    break;
                }
                default:
                    // Unhandled layout types end preview generation with a plain Exception.
                    throw new Exception("Hay macana!!");
            }

            return html;
        }

        /// <summary>
        /// Deletes one domain per DomainTypes value from Context.Model, using the same name
        /// TmpDomainName gives GetTmpDomain. Types that were never created are still passed to
        /// KBObjectUtils.Delete.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes domainType in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(domainType));
            }
        }

        /// <summary>
        /// Adds the name only if absent. Because the set is static, the change affects previews
        /// from every provider instance.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Names not in the set are ignored; removing "Insert", for example, drops it from later
        /// WorkWith previews.
        /// </summary>
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
            {
                availableActions.Remove(actionName);
            }
        }

        /// <summary>
        /// Returns an existing domain with the temporary name if the model has one. Otherwise it
        /// creates, types and saves a new one; for example, Varchar gives VARCHAR with length 20. A
        /// type without a case returns null and nothing is saved.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain currentDomain = (Domain)Domain.Get((KBModel)Context.Model, new QualifiedName(TmpDomainName(type)));

            if (currentDomain != null)
                return currentDomain;

            currentDomain = new Domain((KBModel)Context.Model);
            currentDomain.Name = TmpDomainName(type);

            switch (type)
            {
                case DomainTypes.Varchar:
                    currentDomain.Type = eDBType.VARCHAR;
                    currentDomain.Length = 20;
                    break;
                case DomainTypes.Character:
                    currentDomain.Type = eDBType.CHARACTER;
                    currentDomain.Length = 20;
                    break;
                case DomainTypes.DateTime:
                    currentDomain.Type = eDBType.DATETIME;
                    currentDomain.Length = 10;
                    currentDomain.Decimals = 2;
                    break;
                case DomainTypes.Numeric:
                    currentDomain.Type = eDBType.NUMERIC;
                    currentDomain.Length = 10;
                    break;
                case DomainTypes.LongVarchar:
                    currentDomain.Type = eDBType.LONGVARCHAR;
                    currentDomain.Length = 239;
                    break;
                case DomainTypes.Boolean:
                    currentDomain.Type = eDBType.Boolean;
                    break;
                case DomainTypes.Date:
                    currentDomain.Type = eDBType.DATE;
                    currentDomain.Length = 10;
                    break;
                default:
                    return null;
            }

            currentDomain.Save();
            return currentDomain;
        }

        // ---------- HELPERS ------------------------------

        private static string TmpDomainName(DomainTypes type)
        {
            // The name is the fixed prefix plus the enum member's name, so Date gives
            // "K2BT_tmpDate".
            return "K2BT_tmp" + type;
        }

        /// <summary>
        /// Static, so one set is shared by all instances; it starts with "Insert", "Update" and
        /// "Delete".
        /// </summary>
        private static readonly HashSet<string> availableActions = new HashSet<string>{"Insert","Update","Delete"};

        #endregion
    }
}
