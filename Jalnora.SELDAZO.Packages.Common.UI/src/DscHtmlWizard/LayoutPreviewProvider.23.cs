/*
 * Builds an HTML preview of a layout sample object by rebuilding it as a temporary web panel. A
 * throwaway entity-services pattern instance with a dummy transaction, attributes, actions and
 * filters is attached, and the preview helper matching the object's LanviRa_LayoutType transforms
 * the web form. GetSampleHtml renders the main sample through GetSampleContent, then renders each
 * sample component the same way and splices its MainTable into the matching placeholder, after
 * FixWebComponentXml trims wrapper nodes and the error-viewer row. AddGridElements fills
 * grid-based layouts, and GetTmpDomain creates and saves temporary domains on first use, which
 * DropTmpDomains deletes. The action set is static, so AddAction and RemoveAction change it for
 * every instance.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Action names that every grid preview receives. The set is static, so it is shared by all
		/// providers and changed by AddAction and RemoveAction. For each name, AddGridElements adds
		/// an action and a panel variable.
		/// </summary>
		private static readonly HashSet<string> availableActions = new HashSet<string>()
		{
			"Insert",
			"Update",
			"Delete"
		};

		/// <summary>
		/// Returns an HTML body for the sample, or a red error block if a spliced-in component
		/// leaves the form unreadable. The main sample is rendered first, and its XML becomes the
		/// document into which each component's table is merged.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName, bool wwWithFixedData)
		{
			KBModel model = sampleObject.Model;
			XmlDocument xmlDoc = new XmlDocument();
			WebPanel sampleWebPanel;

			// sampleWebPanel receives the temporary panel whose variables and form later absorb
			// each component; GetHtmlBody renders it at the end.
			xmlDoc.LoadXml(GetSampleContent(sampleObject, wwWithFixedData, model, out sampleWebPanel));

			foreach (var component in SampleComponents)
			{
                // Components with no object are skipped, and their placeholder stays in the form
                // unchanged.
                if(component.Item2 != null)
                {
				    // If the rendered main form has no component control with this generated name,
				    // this component is ignored.
				    XmlNode node = xmlDoc.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent(component.Item1)}']");

				    if (node != null)
				    {
					    XmlDocument tableDoc = new XmlDocument();
                        WebPanel componentWebPanel;

					    // Components are always rendered with wwWithFixedData false, whatever the
					    // caller passed for the main sample.
					    tableDoc.LoadXml(GetSampleContent(component.Item2, false, model, out componentWebPanel));
					    XmlNode tableXml = tableDoc.SelectSingleNode($"//table[@controlName='MainTable']");

					    if (tableXml != null)
					    {
                            // The component's own layout type decides how FixWebComponentXml trims
                            // its table, independent of the main sample's type.
                            LayoutType_Enum layoutType = component.Item2.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
                            FixWebComponentXml(layoutType, tableXml);

                            // ImportNode is required because tableXml belongs to tableDoc;
                            // ReplaceChild with a node owned by another XmlDocument throws.
                            node.ParentNode.ReplaceChild(xmlDoc.ImportNode(tableXml, true), node);

                            // The component's variables are copied into the main panel so the
                            // merged table's controls have their variables there. The panel's form
                            // is then refreshed with the whole merged XML after each splice.
                            Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), sampleWebPanel.Variables);
                            sampleWebPanel.WebForm.EditableContent = xmlDoc.InnerXml;

                            // Reading EditableContent back acts as the check. If it throws, the
                            // method returns the error block at once and skips the remaining
                            // components. SecurityElement.Escape makes characters such as < and &
                            // in the message show as text.
                            try
                            {
                                string editableContent = sampleWebPanel.WebForm.EditableContent;
                            }
                            catch (Exception ex)
                            {
                                return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
                            }
                        }
				    }
                }
			}

			return GetHtmlBody(sampleWebPanel, theme, themeName, null, wwWithFixedData);
		}

        /// <summary>
        /// Trims a component's MainTable in place before it is spliced. For Form layouts it steps
        /// down to the first row, then the first cell, then whatever first child remains,
        /// descending only where each level exists; for example, table&gt;row&gt;cell&gt;table
        /// stops at that inner table. At the node reached, a leading row that contains an
        /// errorviewer anywhere inside is removed. Reassigning the parameter only moves the
        /// starting point, while RemoveChild edits the tree the caller then imports.
        /// </summary>
        private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
        {
            if(layoutType == LayoutType_Enum.Form)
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

            // The ".//" path makes SelectSingleNode search only within this row, not the whole
            // owner document.
            if(webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode(".//errorviewer") != null)
            {
                webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
            }
        }

		/// <summary>
		/// Builds the temporary panel and the form content for one sample object. The panel copies
		/// module, name, variables and form from the sample. A pattern instance named after the
		/// panel plus "Preview" and parented to it carries a dummy transaction whose entity manager
		/// holds the components the layout type needs. The chosen helper's output is both stored as
		/// the panel's form and returned.
		/// </summary>
		private static string GetSampleContent(KBObject sampleObject, bool wwWithFixedData, KBModel model, out WebPanel webPanel)
		{
            webPanel = new WebPanel(model);
            webPanel.Module = sampleObject.Module;
            webPanel.Name = sampleObject.Name;
            Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
            webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

            // The cast throws if the sample object is not a PropertiesObject.
            var layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			var esInstance = new GarroTixInstance(new PatternInstance(model, K2BPattern.EntityServices.Guid)
			{
				Name = webPanel.Name + "Preview",
				Parent = webPanel
			});

			var transactionElement = esInstance.AddTransaction();
			transactionElement.Transaction = new Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
            transactionElement.AllowUserComments = true;

			// Sample fields used only by the Form case, where each entry becomes both a
			// form-section variable and a panel variable of the same name and domain.
			var attributes = new[] {
                    new { Name = "CustomerId", Description = "Id", NoSkip = false, BasedOn = GetTmpDomain(DomainTypes.Numeric)},
                    new { Name = "CustomerFirstName", Description = "First Name", NoSkip = true, BasedOn = GetTmpDomain(DomainTypes.Character)},
                    new { Name = "CustomerLastName", Description = "Last Name", NoSkip = false, BasedOn = GetTmpDomain(DomainTypes.Varchar)},
                    new { Name = "CustomerBirthDate", Description = "BirthDate", NoSkip = true, BasedOn = GetTmpDomain(DomainTypes.Date)},
                    new { Name = "CustomerAddedDate", Description = "Added", NoSkip = false, BasedOn = GetTmpDomain(DomainTypes.DateTime)},
                    new { Name = "CustomerIsLocal", Description = "Is Local", NoSkip = true, BasedOn = GetTmpDomain(DomainTypes.Boolean)},
                    new { Name = "CustomerComments", Description = "Comments", NoSkip = false, BasedOn = GetTmpDomain(DomainTypes.LongVarchar)}
            };

			var entityManager = transactionElement.AddEntityManager();
			entityManager.CaptionValue = @"""Valor""";
            entityManager.ComponentsUIGeneration = "DefinedInComponents";
			entityManager.Components.ComponentDistribution = "Table";
			var components = entityManager.Components;
			components.Code = "Components";
			components.ComponentDistribution = "Table";

			string content;
			GeneralElement formHeader;

			switch (layoutType)
			{
				// WorkWith and Grid both load a layout from the Design System configuration export
				// by the panel's qualified name and type. If it is missing, content becomes the
				// red not-found block, which is still stored as the form and returned.
				case LayoutType_Enum.WorkWith:
					var wwHeader = transactionElement.AddWorkWith();
					wwHeader.Description = "Object description";
					wwHeader.NoResultsLabel = "There are no objects to show.";
					wwHeader.PageCount = wwHeader.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

					var workWithLayout = new WebPanel(model);
					XmlNode workWithXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);

					if (workWithXml == null)
					{
						content = ObjectNotFoundContent(webPanel);
						break;
					}

					ImportExport.ImportInObject(workWithXml.OuterXml, workWithLayout);
					wwHeader.PreviewLayoutObject = new LayoutObject(workWithLayout);
                    wwHeader.Attributes = new AttributesElement(model);

					// Relies on wwHeader.Attributes being set just above, since AddGridElements
					// adds its columns there.
					AddGridElements(webPanel, esInstance, wwHeader);

					content = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new WorkWithObject(model, wwHeader), esInstance);
					break;
				case LayoutType_Enum.EntityManager:
					// With fixed data, a grid component is added to the same components collection
					// as the general form before the entity-manager helper runs.
					if (wwWithFixedData)
					{
						AddSubWorkWithHeader(entityManager, model);
					}

					formHeader = AddGeneralHeader(components);

					content = new EntityManagerPreviewHelper(webPanel, wwWithFixedData).ApplyWebFormTransformations(new EntityManagerObject(model, entityManager), esInstance);
					break;
				case LayoutType_Enum.Form:
					formHeader = AddGeneralHeader(components);
					formHeader.Modes.Update = true;
					formHeader.Modes.Delete = true;
					esInstance.AddStandardActions(formHeader, true);
					formHeader.ContentInDisplayMode = "Attributes";
					formHeader.ContentInEditModes = "Attributes";
					formHeader.Attributes = new AttributesInFormSectionElement();

                    foreach(var attribute in attributes)
                    {
                        VariableInFormSectionElement element = formHeader.Attributes.AddVariableInFormSection(attribute.Name);
                        element.Description = attribute.Description;
                        element.BasedOn = attribute.BasedOn;
                        element.NoSkip = attribute.NoSkip;

                        // GetOrCreate reuses a panel variable with this name if the sample already
                        // had one, and only its domain is overwritten.
                        Variables.GetOrCreate(attribute.Name, webPanel.Variables).DomainBasedOn = attribute.BasedOn;
                    }

					content = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, formHeader), esInstance);
					break;
				case LayoutType_Enum.Grid:
					var wwFilterHeader = AddSubWorkWithHeader(entityManager, model);

					var gridLayout = new WebPanel(model);
					XmlNode gridXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);

					if (gridXml == null)
					{
						content = ObjectNotFoundContent(webPanel);
						break;
					}

					ImportExport.ImportInObject(gridXml.OuterXml, gridLayout);
					wwFilterHeader.PreviewLayoutObject = new LayoutObject(gridLayout);
					wwFilterHeader.Attributes = new AttributesElement();

					// Variables from the loaded layout are copied into the panel before the grid
					// variables are added, so GetOrCreate reuses any that share a name.
					Variables.Copy(gridLayout.Variables, webPanel.Variables);

					AddGridElements(webPanel, esInstance, wwFilterHeader);

					// Every variable gets a distinct consecutive Id starting at 100. For example,
					// three variables become 100, 101 and 102, replacing whatever Ids the sample
					// object or the loaded layout gave them.
					int variableId = 100;
					foreach (Variable variable in webPanel.Variables.Variables)
					{
						variable.Id = variableId++;
					}

					content = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject(model, wwFilterHeader), esInstance);
					break;
				default:
					throw new Exception(String.Format("Unexpected component layout object type '{0}'.", layoutType));
			}

            webPanel.WebForm.EditableContent = content;
            return content;
		}

		/// <summary>
		/// Logs an internal error and returns the same message as a red HTML block, which callers
		/// use as form content when the layout is missing from the export.
		/// </summary>
		private static string ObjectNotFoundContent(WebPanel webPanel)
		{
			K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
			return "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
		}

		/// <summary>
		/// Adds a general component coded "General" to the components element and returns it, so
		/// each case can configure it further.
		/// </summary>
		private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
		{
			var formHeader = componentsElement.AddGeneral("Preview");
			formHeader.Code = "General";
			formHeader.Description = "Form";
			return formHeader;
		}

		/// <summary>
		/// Adds a sub work-with component coded "SubWW" that has a dummy related transaction. Its
		/// page count comes from the instance's work-with grid settings.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
		{
			var wwFilterHeader = entityManagerElement.Components.AddSubWorkWith();
			wwFilterHeader.Description = "Grid";
			wwFilterHeader.NoResultsLabel = "There are no objects to show.";
			wwFilterHeader.PageCount = wwFilterHeader.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			wwFilterHeader.RelatedTransaction = new Transaction(model);
			wwFilterHeader.RelatedTransaction.Name = "DummyRelatedTransaction";
			wwFilterHeader.Code = "SubWW";

			return wwFilterHeader;
		}

		/// <summary>
		/// Fills a work-with or sub work-with element with actions, five sample columns, a Selected
		/// checkbox, paging settings and two filters. It creates matching panel variables through
		/// GetOrCreate, so existing names are reused. The element's Attributes must already be
		/// assigned, because columns are added to it.
		/// </summary>
		private static void AddGridElements<TGrid>(WebPanel webPanel, GarroTixInstance esInstance, TGrid gridElement)
			where TGrid : IGridElement, IK2BESComponent, IGarroTixInstanceElement
		{
			Variable variable;

			gridElement.Actions = new ActionsElement();

            // Insert gets a character variable, and every other action, such as Update and Delete,
            // gets a bitmap variable.
            foreach (string actionName in availableActions)
            {
                var action = gridElement.Actions.AddAction(actionName);
                esInstance.CopyPropertiesFromSettings(action, gridElement);
                variable = Variables.GetOrCreate(actionName, webPanel.Variables);
                switch (actionName)
                {
                    case "Insert":
                        variable.Type = eDBType.CHARACTER;
                        break;
                    default:
                        variable.Type = eDBType.BITMAP;
                        break;
                }
            }

			var attributes = new[] {
                            new { Name = "FirstColumn", Description = "Id", BasedOn = GetTmpDomain(DomainTypes.Numeric)},
                            new { Name = "SecondColumn", Description = "Last Name", BasedOn = GetTmpDomain(DomainTypes.Varchar)},
                            new { Name = "ThirdColumn", Description = "BirthDate", BasedOn = GetTmpDomain(DomainTypes.Date)},
                            new { Name = "CustomerIsLocal", Description = "Is Local", BasedOn = GetTmpDomain(DomainTypes.Boolean)},
                            new { Name = "CustomerAddedDate", Description = "Added", BasedOn = GetTmpDomain(DomainTypes.DateTime)}
                        };
			foreach (var attribute in attributes)
			{
				VariableElement attrElement = gridElement.Attributes.AddVariable(attribute.Name);
				attrElement.Description = attribute.Description;
				attrElement.UseInWorkWith = true;
				attrElement.BasedOn = attribute.BasedOn;
				attrElement.AllowRuntimeColumnSelection = true;
                variable = Variables.GetOrCreate(attribute.Name, webPanel.Variables);
				variable.DomainBasedOn = attribute.BasedOn;
				// Each column also gets a boolean visibility variable whose name CommonVariable
				// derives from the column name.
				variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(attribute.Name), webPanel.Variables);
				variable.Type = eDBType.BOOLEAN;
            }
			variable = Variables.GetOrCreate("Selected", webPanel.Variables);
            variable.Type = eDBType.BOOLEAN;
            variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

			// Column selection and paging settings on the grid come from the instance's grid
			// settings, not from the sample object.
			gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;
			gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;

			// The rows-per-page variable is created only when the default page options are not
			// blank, and its control values are derived from those options.
			if (!String.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Edit);
				variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
			}

            gridElement.Filter = new FilterElement();
            gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

            var filterAttribute = gridElement.Filter.AddFilterAttribute("Name");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "Standard";
            // A standard text filter with a fixed condition on &FirstColumn.
            filterAttribute.Condition = "&FirstColumn like '%';";
            filterAttribute.NoSkip = false;
            variable = Variables.GetOrCreate(filterAttribute.Name, webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

            filterAttribute = gridElement.Filter.AddFilterAttribute("Age");
            filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
            filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
            filterAttribute.FilterType = "NumericRange";
            filterAttribute.NoSkip = true;
            // A numeric range filter needs two variables, the from and to names that Conditions
            // derives from "Age", both on the numeric temporary domain.
            variable = Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
            variable = Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), webPanel.Variables);
            variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
		}

		/// <summary>
		/// Kinds of temporary domain. Their names come from the member names, so renaming a member
		/// changes which domain GetTmpDomain finds and DropTmpDomains deletes.
		/// </summary>
		private enum DomainTypes
		{
			Numeric,
			Character,
			Varchar,
			Date,
			DateTime,
			Boolean,
			LongVarchar
		}

		/// <summary>
		/// For example, DomainTypes.Date gives "K2BT_tmpDate".
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Returns the temporary domain from Context.Model, not from the sample's model, and
		/// creates and saves it on first use. An existing domain with that name is returned as it
		/// is, without checking its type or length. The default branch returns null only for values
		/// outside the enum.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain d = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));

			if (d == null)
			{
				d = new Domain(Context.Model);
				d.Name = TmpDomainName(type);

				switch (type)
				{
					case DomainTypes.Numeric:
						d.Type = eDBType.NUMERIC;
						d.Length = 10;
						break;
					case DomainTypes.Character:
						d.Type = eDBType.CHARACTER;
						d.Length = 20;
						break;
					case DomainTypes.Varchar:
						d.Type = eDBType.VARCHAR;
						d.Length = 20;
						break;
					case DomainTypes.DateTime:
						d.Type = eDBType.DATETIME;
						d.Length = 10;
						d.Decimals = 2;
						break;
					case DomainTypes.Date:
						d.Type = eDBType.DATE;
						d.Length = 10;
						break;
					case DomainTypes.Boolean:
						d.Type = eDBType.BOOLEAN;
						break;
					case DomainTypes.LongVarchar:
						d.Type = eDBType.LONGVARCHAR;
						d.Length = 239;
						break;
					default:
						return null;
				}

                // Saving keeps the domain in the model, so later calls find it by name until
                // DropTmpDomains deletes it.
                d.Save();
            }

			return d;
        }

        /// <summary>
        /// Deletes each temporary domain by name from Context.Model; the next GetTmpDomain call for
        /// a type creates it again.
        /// </summary>
        public void DropTmpDomains()
        {
            foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
            {
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
            }
        }

        /// <summary>
        /// Adds to the static action set, which affects every later grid preview from any instance;
        /// a name already present stays once.
        /// </summary>
        public void AddAction(string actionName)
        {
            if (!availableActions.Contains(actionName))
            {
                availableActions.Add(actionName);
            }
        }

        /// <summary>
        /// Removes from the static action set for all instances; a name that is not present leaves
        /// the set unchanged.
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
