/*
 * Builds an HTML preview of a layout sample object. GetSampleHtml calls GetSampleContent, which
 * copies the sample into a throwaway web panel and attaches a pattern instance holding a dummy
 * transaction. It then picks a preview helper by the sample's layout type to produce the form XML.
 * Each component web panel listed in SampleComponents is rendered the same way, its MainTable is
 * spliced over the matching component placeholder, and its variables are copied into the host
 * panel. Column, filter and form variables are typed by temporary domains that are created on
 * demand in Context.Model and stay there until DropTmpDomains deletes them by name.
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
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class LayoutPreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// Each member gives one temporary domain name (through TmpDomainName) and one type and
        /// length (in GetTmpDomain). DropTmpDomains walks every member, so a new member needs a
        /// matching case in GetTmpDomain; otherwise that method returns null for it.
        /// </summary>
        private enum DomainTypes
        {
            Character,
            DateTime,
            LongVarchar,
            Boolean,
            Varchar,
            Numeric,
            Date,
        }

        /// <summary>
        /// Static, so every provider instance and every later preview share this one set, and
        /// AddAction and RemoveAction change it for all of them. AddGridElements gives "Insert" a
        /// CHARACTER variable and any other name a BITMAP one. HashSet enumeration order is not
        /// guaranteed to follow insertion order.
        /// </summary>
        private static readonly HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

        #region Overrides of LanviRaPreviewProvider

        /// <summary>
        /// Renders the sample, then splices each non-null sample component into that XML. After
        /// each splice the result is written back to the host panel's form and read again, and an
        /// exception on that read returns an inline error body straight away. If no component is
        /// spliced, the host panel keeps the form that GetSampleContent left on it, and that form
        /// is what GetHtmlBody renders.
        /// </summary>
        public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName, bool wwWithFixedData)
        {
            KBModel model = (KBModel)sampleObject.Model;
            XmlDocument xmlDoc = new XmlDocument();
            // GetSampleContent returns the transformed form XML and also hands back the host
            // panel, whose form already holds that same XML.
            xmlDoc.LoadXml(GetSampleContent(sampleObject, wwWithFixedData, model, out WebPanel webPanel));
            foreach ((string controlName, WebPanel sampleWebPanel) in SampleComponents)
            {
                if (sampleWebPanel != null)
                {
                    // The placeholder is found by the name that ControlNames.ComponentWebComponent
                    // builds from the component's control name. If no placeholder matches, the
                    // component is skipped and the XML is left unchanged.
                    XmlNode componentXml = xmlDoc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(controlName) + "']");
                    if (componentXml != null)
                    {
                        XmlDocument componentWebPanelDoc = new XmlDocument();
                        // Components are always rendered with wwWithFixedData false, whatever the
                        // caller passed. From that rendering only the XML and the variables of
                        // componentWebPanel are used.
                        componentWebPanelDoc.LoadXml(GetSampleContent(sampleWebPanel, false, model, out WebPanel componentWebPanel));
                        // Only the table named MainTable is carried over. If the component's
                        // output has none, the placeholder stays in place.
                        XmlNode componentWebPanelTableXml = componentWebPanelDoc.SelectSingleNode("//table[@controlName='MainTable']");
                        if (componentWebPanelTableXml != null)
                        {
                            // The trimming uses the component's own layout type, not the host's,
                            // and it edits this node's subtree before the node is imported.
                            FixWebComponentXml(sampleWebPanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), componentWebPanelTableXml);
                            // ImportNode with deep set to true is needed because the table belongs
                            // to componentWebPanelDoc. ReplaceChild then puts the imported copy
                            // where the placeholder was.
                            componentXml.ParentNode.ReplaceChild(xmlDoc.ImportNode(componentWebPanelTableXml, true), componentXml);
                            // The host panel receives the component's variables, so the controls
                            // in the spliced table refer to variables the host also defines.
                            Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
                            webPanel.WebForm.EditableContent = xmlDoc.InnerXml;
                            // The result of the read is discarded. The read is there so that any
                            // exception raised while the form handles the new content is caught
                            // here and not later, in GetHtmlBody.
                            try
                            {
                                _ = webPanel.WebForm.EditableContent;
                            }
                            catch (Exception e)
                            {
                                // SecurityElement.Escape encodes XML special characters in the
                                // message so it can't break the markup. Returning here means any
                                // components not yet processed are dropped.
                                return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: "
                                    + SecurityElement.Escape(e.Message) + "</div></body>";
                            }
                        }
                    }
                }
            }
            return GetHtmlBody(webPanel, theme, themeName, null, wwWithFixedData);
        }

        #endregion Overrides of LanviRaPreviewProvider

        /// <summary>
        /// Removes a leading row that holds an error viewer from a component's table. Reassigning
        /// the parameter only moves a local cursor; the removal itself changes the original
        /// subtree, which the caller then imports. For a General layout the cursor first steps into
        /// a leading row, then into a leading cell, then into whatever first child is left. For
        /// example, MainTable &gt; row &gt; cell &gt; table &gt; row... ends on that inner table,
        /// and its first row is the one checked.
        /// </summary>
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            if (layoutType == LayoutType_Enum.General)
            {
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

            // The "//" path is evaluated from the document root, so this check passes when an
            // errorviewer exists anywhere in the component document, not only inside that row.
            if (webComponentXml.ChildNodes.Count > 0
                && webComponentXml.ChildNodes[0].Name == "row"
                && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
            {
                webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

        #region Private

        /// <summary>
        /// Enum-to-string gives the member name, so DomainTypes.Date yields "K2BT_tmpDate".
        /// GetTmpDomain and DropTmpDomains both rely on this one naming.
        /// </summary>
        private static string TmpDomainName(DomainTypes type)
            => "K2BT_tmp" + type;

        /// <summary>
        /// Looks in Context.Model, not in the sample's model, and returns an existing domain of
        /// that name, so repeated previews reuse one domain per type. Only on a miss does it build,
        /// configure and save a new one. The default case returns null without saving anything.
        /// </summary>
        private static Domain GetTmpDomain(DomainTypes type)
        {
            Domain domain = (Domain)Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
            if (domain != null)
            {
                return domain;
            }

            domain = new Domain(Context.Model);
            domain.Name = TmpDomainName(type);
            switch (type)
            {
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

                case DomainTypes.Boolean:
                    domain.Type = eDBType.Boolean;
                    break;

                case DomainTypes.Varchar:
                    domain.Type = eDBType.VARCHAR;
                    domain.Length = 20;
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

            // Saving stores the domain in the model, which lets later Domain.Get calls find it and
            // lets DropTmpDomains delete it.
            domain.Save();

            return domain;
        }

        /// <summary>
        /// Deletes one name per DomainTypes member, whether or not that domain was ever created.
        /// Previews that run afterwards create the domains again.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
            {
                KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
            }
        }

        /// <summary>
        /// The object parameters are cast to KBObject and KBModel, so any other type throws
        /// InvalidCastException. The host panel takes the sample's module, name, variables and form
        /// content. The sample's LanviRa_LayoutType property then chooses which component is built
        /// and which preview helper turns it into form XML.
        /// </summary>
        private static string GetSampleContent(object sampleObject, bool wwWithFixedData, object model, out WebPanel webPanel)
        {
            string output;
            KBObject sample = (KBObject)sampleObject;
            webPanel = new WebPanel((KBModel)model);
            webPanel.Module = sample.Module;
            webPanel.Name = sample.Name;
            Variables.Copy(sample.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;
            LayoutType_Enum layoutType = sample.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

            #region Transaction

            // The pattern instance is named after the panel plus "Preview" and has the host panel
            // as its parent. It is built only in memory here; nothing in this method saves it.
            PatternInstance patternInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid);
            patternInstance.Name = webPanel.Name + "Preview";
            patternInstance.Parent = webPanel;

            GarroTixInstance esInstance = new GarroTixInstance(patternInstance);
            TransactionElement transactionElement = esInstance.AddTransaction();
            // The dummy transaction is created in memory and given a name; nothing in this method
            // saves it.
            transactionElement.Transaction = new Transaction((KBModel)model);
            transactionElement.Transaction.Name = "DummyPreviewTransaction";
            transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;
            // Only the General case reads this list. The GetTmpDomain calls still run for every
            // layout type, so any preview creates the Numeric, Character, Varchar, Date, DateTime,
            // Boolean and LongVarchar domains if they are missing.
            List<(string variableName, string propertyName, bool noSkip, Domain domain)> varsDef = new List<(string, string, bool, Domain)>()
            {
                ("CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric)),
                ("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character)),
                ("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar)),
                ("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date)),
                ("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime)),
                ("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar))
            };
            EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
            entityManagerElement.CaptionValue = "\"Valor\"";
            entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
            ((ComponentsElement)entityManagerElement.Components).ComponentDistribution = "Table";
            ComponentsElement componentsElement = (ComponentsElement)entityManagerElement.Components;
            componentsElement.Code = "Components";
            componentsElement.ComponentDistribution = "Table";

            #endregion Transaction

            // Each case sets output. Any layout type that isn't listed throws, and that exception
            // is not caught inside this method.
            switch (layoutType)
            {
                case LayoutType_Enum.WorkWith:
                    WorkWithElement wwElement = transactionElement.AddWorkWith();
                    wwElement.Description = "Object description";
                    wwElement.NoResultsLabel = "There are no objects to show.";
                    // The page count comes from the instance's WorkWith grid settings, not from
                    // the sample.
                    wwElement.PageCount = wwElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
                    WebPanel wwLayoutPanel = new WebPanel((KBModel)model);
                    // The layout comes from the design-system export using the sample's qualified
                    // name. As in the SubWorkWith case, a missing entry yields an inline error
                    // body.
                    XmlNode wwLayoutXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    // On a missing entry an error is reported through K2BOutput, and the inline
                    // error body becomes the output. That error body is also written into the host
                    // panel's form below, so GetSampleHtml loads it like any other form XML.
                    if (wwLayoutXml == null)
                    {
                        K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        output = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        break;
                    }

                    // The exported layout XML is loaded into a separate panel, which is then used
                    // only as the element's preview layout object.
                    ImportExport.ImportInObject(wwLayoutXml.OuterXml, wwLayoutPanel);
                    wwElement.PreviewLayoutObject = new LayoutObject(wwLayoutPanel);
                    wwElement.Attributes = new AttributesElement((KBModel)model);
                    // Adds the shared action set, five columns, two filters and their backing
                    // variables to the element, and defines those variables on the host panel.
                    AddGridElements(webPanel, esInstance, wwElement);
                    output = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new WorkWithObject((KBModel)model, wwElement), esInstance);
                    break;

                case LayoutType_Enum.EntityManager:
                    // With fixed data a SubWorkWith grid is added before the General form. Without
                    // it, only the General form is generated.
                    if (wwWithFixedData)
                    {
                        AddSubWorkWithHeader(entityManagerElement, model);
                    }

                    AddGeneralHeader(componentsElement);
                    output = new EntityManagerPreviewHelper(webPanel, wwWithFixedData).ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, entityManagerElement), esInstance);
                    break;

                // Builds an editable form with update and delete modes and standard actions. Each
                // entry in varsDef becomes a form attribute and also a host-panel variable on the
                // same temporary domain, so the form and the panel agree on types. For example,
                // CustomerBirthDate gets the Date domain, the description "BirthDate" and NoSkip
                // set to true.
                case LayoutType_Enum.General:
                    GeneralElement componentsGeneral = AddGeneralHeader(componentsElement);
                    componentsGeneral.Modes.Update = true;
                    componentsGeneral.Modes.Delete = true;
                    esInstance.AddStandardActions(componentsGeneral, true);
                    componentsGeneral.ContentInDisplayMode = "Attributes";
                    componentsGeneral.ContentInEditModes = "Attributes";
                    componentsGeneral.Attributes = new AttributesInFormSectionElement();
                    foreach ((string variableName, string propertyName, bool noSkip, Domain domain) in varsDef)
                    {
                        VariableInFormSectionElement variableElement = (VariableInFormSectionElement)componentsGeneral.Attributes.AddVariableInFormSection(variableName);
                        variableElement.Description = propertyName;
                        variableElement.BasedOn = domain;
                        variableElement.NoSkip = noSkip;
                        ((Variable)Variables.GetOrCreate(variableName, webPanel.Variables)).DomainBasedOn = domain;
                    }

                    output = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject((KBModel)model, componentsGeneral), esInstance);
                    break;

                #region SubWorkWith

                // Follows the WorkWith path, but the grid hangs under the entity manager's
                // components. The layout panel's own variables are also copied into the host panel
                // before the grid variables are added.
                case LayoutType_Enum.SubWorkWith:
                    SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);
                    WebPanel subWorkWithLayoutPanel = new WebPanel((KBModel)model);
                    XmlNode subWorkWithLayoutXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
                    if (subWorkWithLayoutXml == null)
                    {
                        K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
                        output = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
                        break;
                    }

                    ImportExport.ImportInObject(subWorkWithLayoutXml.OuterXml, subWorkWithLayoutPanel);
                    subWorkWithElement.PreviewLayoutObject = new LayoutObject(subWorkWithLayoutPanel);
                    subWorkWithElement.Attributes = new AttributesElement();
                    Variables.Copy(subWorkWithLayoutPanel.Variables, webPanel.Variables);
                    AddGridElements(webPanel, esInstance, subWorkWithElement);

                    // Renumbers every host-panel variable in enumeration order once copying and
                    // grid setup are done. Three variables get the Ids 100, 101 and 102, whatever
                    // Ids they carried before, so each one ends up distinct.
                    int variableIndex = 100;
                    foreach (Variable var in webPanel.Variables.Variables)
                    {
                        var.Id = variableIndex++;
                    }

                    output = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject((KBModel)model, subWorkWithElement), esInstance);
                    break;

                #endregion SubWorkWith

                default:
                    throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
            }

            // Keeping the output on the host panel's form is what GetHtmlBody renders when
            // GetSampleHtml splices no component.
            webPanel.WebForm.EditableContent = output;
            return output;
        }

        /// <summary>
        /// Adds a General component named "Preview" with code "General". The General case goes on
        /// to configure the returned element; the EntityManager case ignores it.
        /// </summary>
        private static GeneralElement AddGeneralHeader(object componentsElement)
        {
            GeneralElement general = (GeneralElement)((ComponentsElement)componentsElement).AddGeneral("Preview");
            general.Code = "General";
            general.Description = "Form";
            return general;
        }

        /// <summary>
        /// Adds a SubWorkWith grid with code "SubWW". Its related transaction is a new, unsaved
        /// dummy, and its page count comes from the instance's WorkWith grid settings.
        /// </summary>
        private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
        {
            SubWorkWithElement subWorkWithElement = (SubWorkWithElement)((ComponentsElement)((EntityManagerElement)entityManagerElement).Components).AddSubWorkWith();
            subWorkWithElement.Description = "Grid";
            subWorkWithElement.NoResultsLabel = "There are no objects to show.";
            subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
            subWorkWithElement.RelatedTransaction = new Transaction((KBModel)model);
            subWorkWithElement.RelatedTransaction.Name = "DummyRelatedTransaction";
            subWorkWithElement.Code = "SubWW";
            return subWorkWithElement;
        }

        /// <summary>
        /// Fills a grid component in three steps: actions from the static set, five columns each
        /// with a visibility flag, and two filters. Every step also gets or creates the host-panel
        /// variables the grid controls need. The fixed Selected checkbox and, when page options are
        /// set, the rows-per-page variable are added as well.
        /// </summary>
        private static void AddGridElements(object webPanel, object esInstance, object gridElement)
        {
            VariablesPart variables = ((WebPanel)webPanel).Variables;
            IGridElement grid = (IGridElement)gridElement;
            Variable variable;
            FilterAttributeElement filterElement;

            ((IK2BESComponent)gridElement).Actions = new ActionsElement();
            foreach (string actionName in availableActions)
            {
                ActionElement actionElement = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(actionName);
                ((GarroTixInstance)esInstance).CopyPropertiesFromSettings(actionElement, grid);
                variable = (Variable)Variables.GetOrCreate(actionName, variables);
                if (actionName == "Insert")
                {
                    variable.Type = eDBType.CHARACTER;
                }
                else
                {
                    variable.Type = eDBType.BITMAP;
                }
            }

            // Each entry names a column variable, its caption and its domain. CustomerIsLocal and
            // CustomerAddedDate use the same names as entries in varsDef.
            List<(string variableName, string description, Domain domain)> columnsDef = new List<(string, string, Domain)>()
            {
                ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
                ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
                ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
                ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
                ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
            };
            foreach ((string variableName, string description, Domain domain) in columnsDef)
            {
                VariableElement columnElement = (VariableElement)grid.Attributes.AddVariable(variableName);
                columnElement.Description = description;
                columnElement.UseInWorkWith = true;
                columnElement.BasedOn = domain;
                columnElement.AllowRuntimeColumnSelection = true;

                variable = (Variable)Variables.GetOrCreate(variableName, variables);
                variable.DomainBasedOn = domain;

                // Each column also gets a Boolean companion variable, whose name comes from
                // CommonVariable.GetIsVisibleVariableNameForVariable.
                variable = (Variable)Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(variableName), variables);
                variable.Type = eDBType.Boolean;
            }

            variable = (Variable)Variables.GetOrCreate("Selected", variables);
            variable.Type = eDBType.Boolean;
            variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

            // The grid's column selection and paging are copied from the instance-wide grid
            // settings, not set per sample.
            SettingsGridElement gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
            grid.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
            grid.Attributes.PageOptions = gridSettings.PageDefaultOptions;
            grid.Attributes.Page = gridSettings.WorkWithGrid.Page;
            // The rows-per-page variable is created only when PageDefaultOptions contains
            // non-whitespace text. Its control values are derived from those same options.
            if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
            {
                variable = (Variable)Variables.GetOrCreate("GridSettingsRowsPerPageVariable", variables);
                variable.Type = eDBType.NUMERIC;
                variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Edit);
                variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
            }

            grid.Filter = new FilterElement();
            grid.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            // A standard text filter on the Character domain. Its description is derived from its
            // name, and its variable has the same name as the filter.
            filterElement = (FilterAttributeElement)grid.Filter.AddFilterAttribute("Name");
            filterElement.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterElement.Description = Strings.SplitCamelCase(filterElement.Name);
            filterElement.FilterType = "Standard";
            filterElement.Condition = "&FirstColumn like '%';";
            filterElement.NoSkip = false;
            variable = (Variable)Variables.GetOrCreate(filterElement.Name, variables);
            variable.DomainBasedOn = (filterElement.BasedOn as Domain);

            // A numeric range filter creates no variable under its own name. It gets a separate
            // "from" variable and "to" variable, both named through Conditions and both on the
            // Numeric domain.
            filterElement = (FilterAttributeElement)grid.Filter.AddFilterAttribute("Age");
            filterElement.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterElement.Description = Strings.SplitCamelCase(filterElement.Name);
            filterElement.FilterType = "NumericRange";
            filterElement.NoSkip = true;
            variable = (Variable)Variables.GetOrCreate(Conditions.GetFromVariable(filterElement.Name), variables);
            variable.DomainBasedOn = (filterElement.BasedOn as Domain);
            variable = (Variable)Variables.GetOrCreate(Conditions.GetToVariable(filterElement.Name), variables);
            variable.DomainBasedOn = (filterElement.BasedOn as Domain);
        }

        #endregion Private

        /// <summary>
        /// Changes the static set, so the new action appears in the grid previews of every provider
        /// built after this call. Any name other than "Insert" gets a BITMAP variable in
        /// AddGridElements. A name already in the set is left as it is.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Changes the static set shared by all instances, so the action disappears from every
        /// later grid preview. A name that isn't in the set is ignored.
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
