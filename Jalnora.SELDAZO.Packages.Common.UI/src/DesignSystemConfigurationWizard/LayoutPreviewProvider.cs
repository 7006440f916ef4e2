/*
 * Renders an HTML preview of a design-system layout by building a temporary web panel, wrapping it
 * in a throwaway pattern instance with a dummy transaction, and letting a layout-specific preview
 * helper transform the sample object's web form. GetSampleHtml drives the flow: it calls
 * GetSampleContent for the sample object and, when a sample component is set, again for that
 * component. It then splices the component's markup into the first result's General component
 * placeholder. Sample columns and fields use temporary domains that GetTmpDomain creates and saves
 * on first use and DropTmpDomains deletes. The action list is static, so AddAction and
 * RemoveAction change it for every instance.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Xml;
using ATT = Jalnora.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Actions added to the WorkWith sample grid, in the set's enumeration order, which HashSet
		/// does not define; being static, it is shared by every instance and every later preview.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string>
		{
			"Insert",
			"Update",
			"Delete"
		};
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;
			// The panel whose form becomes the final preview; when a sample component is set, that
			// component's variables are merged into it below.
			WebPanel webPanelPreview = new WebPanel(model);
			string previewContent = GetSampleContent(sampleObject, model, webPanelPreview);

			// Without a sample component, the object's own transformed form is rendered as is.
			if (this.SampleComponent != null)
			{
				WebPanel sampleComponentPreview = new WebPanel(model);
				string sampleComponentWebContent = GetSampleContent(this.SampleComponent, model, sampleComponentPreview);
				XmlDocument sampleDocument = new XmlDocument();
				sampleDocument.LoadXml(sampleComponentWebContent);
				// MainTable is the component's outer layout table; only its inner content is kept,
				// not the table wrapper.
				XmlNode componentContent = sampleDocument.SelectSingleNode("//table[@controlName='MainTable']");

				if (componentContent != null)
				{
					// Descends to the first row, then its first cell, then that cell's first
					// child. Example: MainTable > row > cell > X yields X; a MainTable with no
					// children is used whole, and a first child other than row or cell is reached
					// by the last step alone.
					if (componentContent.ChildNodes.Count > 0 && componentContent.ChildNodes[0].Name == "row")
						componentContent = componentContent.ChildNodes[0];
					if (componentContent.ChildNodes.Count > 0 && componentContent.ChildNodes[0].Name == "cell")
						componentContent = componentContent.ChildNodes[0];
					if (componentContent.ChildNodes.Count > 0)
						componentContent = componentContent.ChildNodes[0];

					// Reloading into the same XmlDocument keeps the extracted node owned by this
					// document, so ReplaceChild below accepts it without an import.
					sampleDocument.LoadXml(previewContent);
					// The placeholder name is built from "General", the Code given to the sample
					// component in the EntityManager and General cases of GetSampleContent; if no
					// such node is found the preview keeps its own markup.
					XmlNode generalComponent = sampleDocument.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent("General")}']");
					if (generalComponent != null)
					{
						generalComponent.ParentNode.ReplaceChild(componentContent, generalComponent);
						previewContent = sampleDocument.InnerXml;
						// Copies the component panel's variables so the controls in the spliced
						// markup have matching variables on the panel that is rendered.
						Variables.Copy(sampleComponentPreview.Parts.Get<VariablesPart>(), webPanelPreview.Variables);
					}
				}
			}
			// The final markup, spliced or not, goes on the panel that GetHtmlBody renders.
			webPanelPreview.WebForm.EditableContent = previewContent;
			return GetHtmlBody(webPanelPreview, theme, themeName, null);
		}

		/// <summary>
		/// Builds a throwaway pattern instance around the web panel, fills in a sample transaction
		/// for the layout type stored in the sample object's LanviRa_LayoutType property, and
		/// returns the transformed web form markup.
		/// </summary>
		private static string GetSampleContent(KBObject sampleObject, KBModel model, WebPanel webPanel)
		{
			string sampleContent;

			// Seeds the panel with the sample object's name, variables and form; the preview
			// helpers transform this form, and the cases below add more variables to the same
			// panel.
			webPanel.Name = sampleObject.Name;
			Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

			// Throwaway pattern instance, named after the panel with a "Preview" suffix and
			// parented to it, from which the GarroTix instance and the elements added below hang.
			PatternInstance previewInstance = new PatternInstance(model, SELDAZOPattern.EntityServices.Guid);
			previewInstance.Name = webPanel.Name + "Preview";
			previewInstance.Parent = webPanel;
			GarroTixInstance serviceInstance = new GarroTixInstance(previewInstance);

			// The sample elements hang off a dummy transaction that is created in memory and is
			// not saved here.
			TransactionElement transaction = (TransactionElement)serviceInstance.AddTransaction();
			transaction.Transaction = new Transaction(model);
			transaction.Transaction.Name = "DummyPreviewTransaction";
			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;

			// A value outside the three handled cases reaches the default branch and throws.
			LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
			// Created before the switch because the EntityManager and General cases build on it;
			// the WorkWith case leaves it unused.
			EntityManagerElement entityManager = transaction.AddEntityManager();

			switch (layoutType)
			{
				case LayoutType_Enum.WorkWith:
					WorkWithElement workWithElement = transaction.AddWorkWith();
					workWithElement.Description = "Object description";
					workWithElement.Caption = "This is the caption";
					workWithElement.NoResultsLabel = "There are no objects to show.";

					SettingsGridElement gridSettings = workWithElement.Instance.Settings.Grid;
					// The instance's grid settings supply the page count here and the column
					// selection and paging options below.
					workWithElement.PageCount = gridSettings.WorkWithGrid.DisplayPageCount;

					// A separate copy of the sample object, imported from the design-system XPZ
					// XML, serves as the WorkWith layout, while webPanel keeps receiving the
					// variables added in this case.
					WebPanel layoutWebPanel = new WebPanel(model);
					ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutWebPanel);
					workWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);

					Variable selectedVariable = webPanel.Variables.Add("Selected");
					selectedVariable.Type = eDBType.BOOLEAN;
					selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Checkbox);

					workWithElement.Actions = new ActionsElement();

					foreach (var action in availableActions)
					{
						// Each action takes its properties from the instance settings; every
						// action except Insert also gets a bitmap variable of the same name, so
						// the default set adds only Update and Delete variables.
						ActionElement actionElement = workWithElement.Actions.AddAction(action);
						serviceInstance.CopyPropertiesFromSettings(actionElement, workWithElement);
						if (action == "Insert")
							continue;

						webPanel.Variables.Add(action).Type = eDBType.BITMAP;
					}

					// Shared BasedOn domain for both sample filters; it is looked up by name, not
					// created.
					Domain phoneDomain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

					workWithElement.Attributes = new AttributesElement(model);
					workWithElement.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
					workWithElement.Attributes.PageOptions = gridSettings.PageDefaultOptions;
					workWithElement.Attributes.Page = gridSettings.WorkWithGrid.Page;

					// A rows-per-page combobox variable is added only when default page options
					// are set; its values come from CommonGridGenerationHelper reading those
					// options.
					if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
					{
						Variable rowsPerPageVariable = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
						rowsPerPageVariable.Type = eDBType.NUMERIC;
						rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Combobox);
						rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
					}

					// Five sample columns, each on a temporary domain that GetTmpDomain creates
					// and saves the first time it is asked for.
					foreach (var (name, description, domain) in new List<(string name, string description, Domain domain)>
					{
						("FirstColumn", "Id", TmpDomain(DomainTypes.Numeric)),
						("SecondColumn", "Last Name", TmpDomain(DomainTypes.Varchar)),
						("ThirdColumn", "BirthDate", TmpDomain(DomainTypes.Date)),
						("CustomerIsLocal", "Is Local", TmpDomain(DomainTypes.Boolean)),
						("CustomerAddedDate", "Added", TmpDomain(DomainTypes.DateTime)),
					})
					{
						var variable = workWithElement.Attributes.AddVariable(name);
						variable.Description = description;
						variable.UseInWorkWith = true;
						variable.BasedOn = domain;
						variable.AllowRuntimeColumnSelection = true;

						webPanel.Variables.Add(name).DomainBasedOn = domain;
						// Each column also gets a Boolean visibility variable, whose helper-built
						// name has its first character dropped.
						webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(name).Substring(1)).Type = eDBType.BOOLEAN;
					}

					workWithElement.Filter = new FilterElement();
					workWithElement.Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

					FilterAttributeElement nameFilter = workWithElement.Filter.AddFilterAttribute("Name");
					nameFilter.BasedOn = phoneDomain;
					nameFilter.Description = Strings.SplitCamelCase(nameFilter.Name);
					nameFilter.FilterType = "Standard";
					nameFilter.Condition = "&FirstColumn like '%';";
					nameFilter.NoSkip = false;
					webPanel.Variables.Add(nameFilter.Name).Type = eDBType.CHARACTER;

					FilterAttributeElement ageFilter = workWithElement.Filter.AddFilterAttribute("Age");
					ageFilter.BasedOn = phoneDomain;
					ageFilter.Description = Strings.SplitCamelCase(ageFilter.Name);
					ageFilter.FilterType = "NumericRange";
					ageFilter.NoSkip = true;
					// A NumericRange filter gets a from and a to variable, named by the Conditions
					// helpers, where the Standard filter above gets one variable named after the
					// filter.
					webPanel.Variables.Add(Conditions.GetFromVariable(ageFilter.Name)).Type = eDBType.NUMERIC;
					webPanel.Variables.Add(Conditions.GetToVariable(ageFilter.Name)).Type = eDBType.NUMERIC;

					// The helper turns the assembled WorkWith model and webPanel's form into the
					// markup returned to GetSampleHtml.
					WorkWithObject workWithObject = new WorkWithObject(model, workWithElement);
					LayoutPreviewHelper layoutPreviewHelper = new LayoutPreviewHelper(webPanel);
					sampleContent = layoutPreviewHelper.ApplyWebFormTransformations(workWithObject, serviceInstance);
					break;

				case LayoutType_Enum.EntityManager:
					// The caption value is written as a quoted literal, double quotes included.
					entityManager.CaptionValue = "\"Valor\"";
					entityManager.ComponentsUIGeneration = "DefinedInComponents";

					// One General component, named Preview with Code "General", is defined so the
					// entity manager has a component to show.
					GeneralElement entityManagerGeneralElement = (GeneralElement)entityManager.Components.AddComponents().AddGeneral("Preview");
					entityManagerGeneralElement.Code = "General";
					entityManagerGeneralElement.TitleValue = "Component title";

					EntityManagerPreviewHelper entityManagerHelper = new EntityManagerPreviewHelper(webPanel);
					sampleContent = entityManagerHelper.ApplyWebFormTransformations(new EntityManagerObject(model, entityManager), serviceInstance);
					break;

				case LayoutType_Enum.General:
					var components = entityManager.Components.AddComponents();
					components.ComponentDistribution = "Table";

					// The General layout previews the same Preview/General component, here with
					// update and delete modes, standard actions and seven attribute fields, each
					// on a temporary domain and mirrored as a webPanel variable.
					GeneralElement preview = (GeneralElement)components.AddGeneral("Preview");
					preview.Code = "General";
					preview.TitleValue = "Component title";
					preview.Modes.Update = true;
					preview.Modes.Delete = true;
					serviceInstance.AddStandardActions(preview, true);
					preview.ContentInDisplayMode = "Attributes";
					preview.ContentInEditModes = "Attributes";
					preview.Attributes = new AttributesInFormSectionElement();

					foreach (var (name, description, domain) in new List<(string name, string description, Domain domain)>
					{
						("CustomerId", "Id", TmpDomain(DomainTypes.Numeric)),
						("CustomerFirstName", "First Name", TmpDomain(DomainTypes.Character)),
						("CustomerLastName", "Last Name", TmpDomain(DomainTypes.Varchar)),
						("CustomerBirthDate", "BirthDate", TmpDomain(DomainTypes.Date)),
						("CustomerIsLocal", "Is Local", TmpDomain(DomainTypes.Boolean)),
						("CustomerComments", "Comments", TmpDomain(DomainTypes.LongVarchar)),
						("CustomerAddedDate", "Added", TmpDomain(DomainTypes.DateTime)),
					})
					{
						var variableInFormSection = preview.Attributes.AddVariableInFormSection(name);
						variableInFormSection.Description = description;
						variableInFormSection.BasedOn = domain;

						webPanel.Variables.Add(name).DomainBasedOn = domain;
					}

					GeneralPreviewHelper generalHelper = new GeneralPreviewHelper(webPanel);
					sampleContent = generalHelper.ApplyWebFormTransformations(new GeneralObject(model, preview), serviceInstance);
					break;

				default:
					// Any layout type other than the three handled ones aborts the preview with a
					// plain Exception.
					throw new Exception("Hay macana!!");
			}
			return sampleContent;
		}

		private static Domain TmpDomain(DomainTypes type) => GetTmpDomain(type);

		#region Tmp of them domains

		enum DomainTypes
		{
			LongVarchar,
			DateTime,
			Boolean,
			Date,
			Character,
			Varchar,
			Numeric
		}

		/// <summary>
		/// Name is the prefix plus the enum member name, e.g. Date gives K2BT_tmpDate, so
		/// GetTmpDomain and DropTmpDomains address the same objects.
		/// </summary>
		private static string TmpDomainName(DomainTypes type) => $"K2BT_tmp{type}";

		/// <summary>
		/// Works on Context.Model, not the model passed to GetSampleContent. Returns an existing
		/// domain of that name; otherwise creates one with a fixed type and size, saves it and
		/// returns it, so later calls reuse it.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain != null)
				return domain;

			domain = new Domain(Context.Model);
			domain.Name = TmpDomainName(type);
			switch (type)
			{
				case DomainTypes.LongVarchar:
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				case DomainTypes.DateTime:
					domain.Type = eDBType.DATETIME;
					domain.Length = 10;
					domain.Decimals = 2;
					break;
				case DomainTypes.Boolean:
					domain.Type = eDBType.BOOLEAN;
					break;
				case DomainTypes.Date:
					domain.Type = eDBType.DATE;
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
				case DomainTypes.Numeric:
					domain.Type = eDBType.NUMERIC;
					domain.Length = 10;
					break;
				// Only values outside the seven members reach this; they get null and nothing is
				// saved.
				default:
					return null;
			}

			domain.Save();
			return domain;
		}

		/// <summary>
		/// Deletes by name, from Context.Model, the domain for each of the seven members; a later
		/// preview recreates any it needs through GetTmpDomain.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
		}
		#endregion

		/// <summary>
		/// Adds to the shared static set, so the action appears in every later WorkWith preview; a
		/// name already present changes nothing.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
				availableActions.Add(actionName);
		}

		/// <summary>
		/// Removes from the shared static set; a name not present is ignored.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
				availableActions.Remove(actionName);
		}
	}
}
