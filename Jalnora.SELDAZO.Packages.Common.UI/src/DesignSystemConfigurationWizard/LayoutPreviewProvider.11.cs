/*
 * Builds the HTML preview of a design-system layout sample. GetSampleHtml copies the sample into a
 * fresh web panel through GetSampleContent. That method builds a throwaway pattern instance with a
 * dummy transaction and, depending on the sample's layout-type property, fills in a work-with, an
 * entity-manager or a table-of-attributes component, then lets a preview helper transform the
 * form. When SampleComponent is set, its rendered main table is grafted in place of the layout's
 * placeholder component. Sample columns are typed with temporary domains that are created on
 * demand and saved in the context model, and DropTmpDomains removes them. The static action set,
 * shared by every instance, decides which actions the work-with preview shows.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.LayoutCustomizationHelper;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using CommonGridGenerationHelper = GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper;
using CommonAttributes = GarmeLin.K2B.Common.CommonElements.CommonAttributes;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        static LayoutPreviewProvider()
        {
            // The set is static, so AddAction and RemoveAction on any instance change what every
            // later work-with preview shows.
            availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };
        }

        /// <summary>
        /// Returns the themed HTML body of a panel whose form is the sample's transformed layout,
        /// optionally with the component sample merged in.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
        {
            KBModel model = (KBModel)sampleObject.Model;
            WebPanel layout = new WebPanel(model);
            string layoutCode = GetSampleContent(sampleObject, model, layout);

            // Without a component sample, the layout is rendered as produced, placeholder
            // included.
            if (SampleComponent != null)
            {
                WebPanel generalHtmlExtractor = new WebPanel(model);
                // The component sample goes through the same pipeline on its own panel, so its
                // variables end up in generalHtmlExtractor and can be copied across below.
                string cellContent = GetSampleContent(SampleComponent, model, generalHtmlExtractor);

                XmlDocument controlValues = new XmlDocument();
                controlValues.LoadXml(cellContent);
                // If the component has no MainTable, nothing is grafted and the plain layout is
                // rendered.
                XmlNode tableNode = controlValues.SelectSingleNode("//table[@controlName='MainTable']");
                if (tableNode != null)
                {
                    // These three steps descend one level at a time: from table to its first row,
                    // then to that row's first cell, then to the cell's first child. Each step is
                    // taken only if that child exists, so for table/row/cell/X the node ends at X.
                    // If the first child is not a row, the cell check still looks at the table's
                    // first child.
                    if (tableNode.ChildNodes.Count > 0 && tableNode.ChildNodes[0].Name == "row")
                        tableNode = tableNode.ChildNodes[0];
                    if (tableNode.ChildNodes.Count > 0 && tableNode.ChildNodes[0].Name == "cell")
                        tableNode = tableNode.ChildNodes[0];
                    if (tableNode.ChildNodes.Count > 0)
                        tableNode = tableNode.ChildNodes[0];

                    // Reloading the same XmlDocument, rather than a new one, keeps tableNode owned
                    // by the document being edited, so ReplaceChild below accepts it without an
                    // import step.
                    controlValues.LoadXml(layoutCode);
                    // Looks for the component whose control name ControlNames builds from
                    // "General", the same code the entity-manager branch gives its component.
                    XmlNode componentNode = controlValues.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent("General") + "']");
                    if (componentNode != null)
                    {
                        componentNode.ParentNode.ReplaceChild(tableNode, componentNode);
                        layoutCode = controlValues.InnerXml;
                        // The grafted controls refer to the component's variables, so those are
                        // copied into the layout panel; this happens only when the graft happened.
                        LanviRa.Utils.Variables.Copy(generalHtmlExtractor.Parts.Get<VariablesPart>(), layout.Variables);
                    }
                }
            }

            layout.WebForm.EditableContent = layoutCode;
            return GetHtmlBody(layout, theme, themeName, null);
        }

        /// <summary>
        /// The parameters are typed object and cast on entry, so a sample that is not a KBObject,
        /// or that is not also the properties object read below, fails with an
        /// InvalidCastException.
        /// </summary>
        private static string GetSampleContent(object sampleObject, object model, object webPanel)
        {
            KBObject sample = (KBObject)sampleObject;
            WebPanel panel = (WebPanel)webPanel;
            KBModel kbModel = (KBModel)model;

            // The pattern instance below is named from this, e.g. a sample "Customer" gives
            // "CustomerPreview".
            panel.Name = sample.Name;
            LanviRa.Utils.Variables.Copy(sample.Parts.Get<VariablesPart>(), panel.Variables);
            panel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;

            Jalnora.Packages.Patterns.Objects.PatternInstance patternInstance = new Jalnora.Packages.Patterns.Objects.PatternInstance(kbModel, K2BPattern.EntityServices.Guid);
            patternInstance.Name = panel.Name + "Preview";
            patternInstance.Parent = panel;
            GarroTixInstance ki = new GarroTixInstance(patternInstance);

            TransactionElement te = (TransactionElement)ki.AddTransaction();
            te.Transaction = new Transaction(kbModel);
            te.Transaction.Name = "DummyPreviewTransaction";
            te.AllowEventSubscription = true;
            te.AllowUserComments = true;

            // The sample's layout-type property chooses which switch branch builds the preview.
            Constants.LayoutType_Enum layoutType = ((Jalnora.Common.Properties.PropertiesObject)sampleObject).GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType");
            // The entity manager is added for every layout type. The entity-manager and table
            // branches configure it, and the work-with branch leaves it as added.
            EntityManagerElement emim = (EntityManagerElement)te.AddEntityManager();

            switch (layoutType)
            {
                case Constants.LayoutType_Enum.WorkWith:
                    {
                        WorkWithElement workWithElement = (WorkWithElement)te.AddWorkWith();
                        workWithElement.Description = "Object description";
                        workWithElement.Caption = "This is the caption";
                        workWithElement.NoResultsLabel = "There are no objects to show.";

                        // Grid settings come from the instance's settings, so the preview follows
                        // the configured page count, page options and column selection.
                        SettingsGridElement gridSettings = ((GarroTixInstance)workWithElement.Instance).Settings.Grid;
                        SettingsWWGridElement wwGridElement = (SettingsWWGridElement)gridSettings.WorkWithGrid;
                        workWithElement.PageCount = wwGridElement.DisplayPageCount;

                        WebPanel layoutObject = new WebPanel(kbModel);
                        // The sample's exported XML is imported into a separate panel that serves
                        // as the work-with's preview layout object, apart from the panel built
                        // above.
                        LanviRa.Utils.ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sample.QualifiedName.ToString(), sample.Type).OuterXml, layoutObject);
                        workWithElement.PreviewLayoutObject = new LayoutObject(layoutObject);

                        // Each grid row has a boolean selection variable shown as a checkbox-style
                        // control.
                        Variable selected = panel.Variables.Add("Selected");
                        selected.Type = eDBType.BOOLEAN;
                        selected.SetPropertyValue("ControlType", Properties.ATT.ControlType_Enum.BOOLEAN);

                        workWithElement.Actions = new ActionsElement();
                        // One action element is made per name in the shared set. "Insert" gets no
                        // variable, and every other action gets a bitmap variable, e.g. "Update"
                        // and "Delete" with the default set.
                        foreach (string actionName in availableActions)
                        {
                            ActionElement actionElement = (ActionElement)workWithElement.Actions.AddAction(actionName);
                            ki.CopyPropertiesFromSettings(actionElement, workWithElement);
                            if (actionName != "Insert")
                                panel.Variables.Add(actionName).Type = eDBType.BITMAP;
                        }

                        Domain phoneDomain = Domain.Get(kbModel, new QualifiedName("GeneXus.Phone"));

                        workWithElement.Attributes = new AttributesElement(kbModel);
                        workWithElement.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
                        workWithElement.Attributes.PageOptions = gridSettings.PageDefaultOptions;
                        workWithElement.Attributes.Page = wwGridElement.Page;

                        // The rows-per-page combo exists only when default page options are set.
                        // Its values come from CommonGridGenerationHelper, so a blank option
                        // string leaves the grid without that variable.
                        if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
                        {
                            Variable gridSettingsRowsPerPageVariable = panel.Variables.Add("GridSettingsRowsPerPageVariable");
                            gridSettingsRowsPerPageVariable.Type = eDBType.NUMERIC;
                            gridSettingsRowsPerPageVariable.SetPropertyValue("ControlType", Properties.ATT.ControlType_Enum.COMBO);
                            gridSettingsRowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
                        }

                        // Each tuple is variable name, description and temporary domain. Every
                        // column is declared both on the work-with attributes and as a panel
                        // variable with the same domain, so generated controls find their bound
                        // variable.
                        foreach ((string, string, Domain) variable in new List<(string, string, Domain)>
                                 {
                                     ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                                     ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                                     ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                                     ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                                     ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
                                 })
                        {
                            VariableElement variableElement = (VariableElement)workWithElement.Attributes.AddVariable(variable.Item1);
                            variableElement.Description = variable.Item2;
                            variableElement.UseInWorkWith = true;
                            variableElement.BasedOn = variable.Item3;
                            variableElement.AllowRuntimeColumnSelection = true;

                            Variable boundVariable = panel.Variables.Add(variable.Item1);
                            boundVariable.DomainBasedOn = variable.Item3;

                            // Each column also gets a boolean visibility variable named by
                            // CommonAttributes. The helper's name loses its first character before
                            // it is added to the panel.
                            boundVariable = panel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(variable.Item1).Substring(1));
                            boundVariable.Type = eDBType.BOOLEAN;
                        }

                        workWithElement.Filter = new FilterElement();
                        workWithElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

                        // Two sample filters are built: a standard one named "Name" bound to a
                        // character variable, and a numeric-range one named "Age".
                        FilterAttributeElement filterAttribute = (FilterAttributeElement)workWithElement.Filter.AddFilterAttribute("Name");
                        filterAttribute.BasedOn = phoneDomain;
                        filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
                        filterAttribute.FilterType = "Standard";
                        // The condition refers to the first grid column's variable.
                        filterAttribute.Condition = "&FirstColumn like '%';";
                        filterAttribute.NoSkip = false;
                        panel.Variables.Add(filterAttribute.Name).Type = eDBType.CHARACTER;

                        filterAttribute = (FilterAttributeElement)workWithElement.Filter.AddFilterAttribute("Age");
                        filterAttribute.BasedOn = phoneDomain;
                        filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
                        filterAttribute.FilterType = "NumericRange";
                        filterAttribute.NoSkip = true;
                        // A numeric range needs two variables, with names Conditions derives from
                        // the filter name for the lower and upper bound.
                        panel.Variables.Add(Conditions.GetFromVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;
                        panel.Variables.Add(Conditions.GetToVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;

                        GarmeLin.GarroTix.WorkWithObject wo = new GarmeLin.GarroTix.WorkWithObject(kbModel, workWithElement);
                        // The returned string is the web-form content that GetSampleHtml stores
                        // and parses as XML.
                        return new LayoutPreviewHelper(panel).ApplyWebFormTransformations(wo, ki);
                    }
                case Constants.LayoutType_Enum.EntityManager:
                    {
                        // The value carries its own quotation marks inside the string.
                        emim.CaptionValue = "\"Valor\"";
                        emim.ComponentsUIGeneration = "DefinedInComponents";

                        // A single component with code "General" is added. This is the code
                        // GetSampleHtml uses to find the placeholder it replaces.
                        ComponentsElement components = emim.Components.AddComponents();
                        GeneralElement preview = components.AddGeneral("Preview");
                        preview.Code = "General";
                        preview.TitleValue = "Component title";

                        GarmeLin.GarroTix.EntityManagerObject emo = new GarmeLin.GarroTix.EntityManagerObject(kbModel, emim);
                        return new EntityManagerPreviewHelper(panel).ApplyWebFormTransformations(emo, ki);
                    }
                // Builds one component laid out as a table, with update and delete modes, standard
                // actions, and attribute content in display and edit modes.
                case Constants.LayoutType_Enum.Table:
                    {
                        ComponentsElement compot = emim.Components.AddComponents();
                        compot.ComponentDistribution = "Table";
                        GeneralElement generalot = compot.AddGeneral("Preview");
                        generalot.Code = "General";
                        generalot.TitleValue = "Component title";
                        generalot.Modes.Update = true;
                        generalot.Modes.Delete = true;

                        ki.AddStandardActions(generalot, true);

                        generalot.ContentInDisplayMode = "Attributes";
                        generalot.ContentInEditModes = "Attributes";
                        generalot.Attributes = new AttributesInFormSectionElement();

                        // Seven sample fields, each declared on the form section and as a
                        // same-named panel variable with the same temporary domain.
                        foreach ((string, string, Domain) variable in new List<(string, string, Domain)>()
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
                            VariableInFormSectionElement attributeElement = (VariableInFormSectionElement)generalot.Attributes.AddVariableInFormSection(variable.Item1);
                            attributeElement.Description = variable.Item2;
                            attributeElement.BasedOn = variable.Item3;

                            Variable boundVariable = panel.Variables.Add(variable.Item1);
                            boundVariable.DomainBasedOn = variable.Item3;
                        }

                        GarmeLin.GarroTix.GeneralObject go = new GarmeLin.GarroTix.GeneralObject(kbModel, generalot);
                        return new GeneralPreviewHelper(panel).ApplyWebFormTransformations(go, ki);
                    }
                // Any layout type without a branch throws, so a sample whose property holds
                // another value cannot be previewed.
                default:
                    throw new Exception("Hay macana!!");
            }
        }

        /// <summary>
        /// The enum member name is appended to a fixed prefix, e.g. DomainTypes.Date gives
        /// "K2BT_tmpDate".
        /// </summary>
        private static string TmpDomainName(DomainTypes type)
        {
            return "K2BT_tmp" + type;
        }

        /// <summary>
        /// Domains are looked up and created in Context.Model, not in the model passed to
        /// GetSampleContent. The first call for a type creates and saves the domain, and later
        /// calls find the saved one.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain toret = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (toret == null)
            {
                toret = new Domain(Context.Model);
                toret.Name = TmpDomainName(type);
                // Numeric gives NUMERIC length 10, Varchar and Character length 20, LongVarchar
                // length 239, Date length 10, DateTime length 10 with 2 decimals, and Boolean sets
                // no length.
                switch (type)
                {
                    case DomainTypes.Numeric:
                        toret.Type = eDBType.NUMERIC;
                        toret.Length = 10;
                        break;
                    case DomainTypes.Varchar:
                        toret.Type = eDBType.VARCHAR;
                        toret.Length = 20;
                        break;
                    case DomainTypes.Boolean:
                        toret.Type = eDBType.BOOLEAN;
                        break;
                    case DomainTypes.LongVarchar:
                        toret.Type = eDBType.LONGVARCHAR;
                        toret.Length = 239;
                        break;
                    case DomainTypes.Character:
                        toret.Type = eDBType.CHARACTER;
                        toret.Length = 20;
                        break;
                    case DomainTypes.DateTime:
                        toret.Type = eDBType.DATETIME;
                        toret.Length = 10;
                        toret.Decimals = 2;
                        break;
                    case DomainTypes.Date:
                        toret.Type = eDBType.DATE;
                        toret.Length = 10;
                        break;
                    default:
                        // A type with no case returns null before Save, so nothing is stored and
                        // callers get a null domain.
                        return null;
                }
                // Saving makes the domain findable by name on the next call and deletable by
                // DropTmpDomains.
                toret.Save();
            }

            return toret;
        }

        /// <summary>
        /// Deletes the temporary domain name for every DomainTypes value, whether or not
        /// GetTmpDomain ever created it.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (object type in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName((DomainTypes)type));
            }
        }

        /// <summary>
        /// Adds to the static set shared by all instances; a name already present is left as is.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
                availableActions.Add(actionName);
        }

        /// <summary>
        /// Removing a name from the shared set drops that action from every later work-with
        /// preview; an absent name changes nothing.
        /// </summary>
        public void RemoveAction(string actionName)
        {
            if (availableActions.Contains(actionName))
                availableActions.Remove(actionName);
        }
    }
}
