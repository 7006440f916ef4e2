/*
 * Renders HTML previews of design-system layout objects by wrapping each sample in a scratch
 * WebPanel and building an in-memory entity-services pattern instance that matches the sample's
 * layout type. GetSampleContent selects a work-with, entity-manager or component configuration,
 * fills it with placeholder captions, columns, filters and variables, and passes it to a preview
 * helper. GetSampleHtml can splice the rendered SampleComponent into the sample's "General"
 * component slot before producing the final body. Placeholder variables use shared "K2BT_tmp"
 * domains created on demand in Context.Model and removed by DropTmpDomains.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix;
using Jalnora.Packages.Patterns.Objects;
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
		/// Seeds the static action set that every Header preview iterates; AddAction and
		/// RemoveAction change this same set for all instances.
		/// </summary>
		static LayoutPreviewProvider()
		{
			availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
		}

		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;
			WebPanel webPanel = new WebPanel(model);
			string html = GetSampleContent(sampleObject, model, webPanel);
			// Without a SampleComponent, the sample's own rendering is used as is.
			if (SampleComponent != null)
			{
				WebPanel componentPanel = new WebPanel(model);
				string componentHtml = GetSampleContent(SampleComponent, model, componentPanel);
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(componentHtml);
				// Descends from MainTable through a leading row and cell to the first real child,
				// so only the component's content is spliced in, not its outer table. For
				// MainTable > row > cell > X the result is X; if the table has no children, the
				// whole table is used.
				XmlNode sampleObjectNode = xml.SelectSingleNode("//table[@controlName='MainTable']");
				if (sampleObjectNode != null)
				{
					if (sampleObjectNode.ChildNodes.Count > 0 && sampleObjectNode.ChildNodes[0].Name == "row")
					{
						sampleObjectNode = sampleObjectNode.ChildNodes[0];
					}
					if (sampleObjectNode.ChildNodes.Count > 0 && sampleObjectNode.ChildNodes[0].Name == "cell")
					{
						sampleObjectNode = sampleObjectNode.ChildNodes[0];
					}
					if (sampleObjectNode.ChildNodes.Count > 0)
					{
						sampleObjectNode = sampleObjectNode.ChildNodes[0];
					}
					// Reuses the same XmlDocument, so the extracted node stays owned by it and
					// ReplaceChild accepts it without an import.
					xml.LoadXml(html);
					XmlNode componentNode = xml.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent("General") + "']");
					if (componentNode != null)
					{
						componentNode.ParentNode.ReplaceChild(sampleObjectNode, componentNode);
						html = xml.InnerXml;
						// Copies the component's variables so the controls in the spliced fragment
						// have matching definitions in the host panel.
						Variables.Copy(componentPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
					}
				}
			}
			webPanel.WebForm.EditableContent = html;
			return GetHtmlBody(webPanel, theme, themeName, null);
		}

		/// <summary>
		/// The sample's variables and web form are copied into webPanel first, because the preview
		/// helpers transform that panel. The pattern instance, entity service and transaction exist
		/// only in memory and exist only to give the helpers a context.
		/// </summary>
		private static string GetSampleContent(KBObject sampleObject, KBModel model, WebPanel webPanel)
		{
			string html = null;
			webPanel.Name = sampleObject.Name;
			Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
			PatternInstance patternInstance = new PatternInstance(model, SELDAZOPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			GarroTixInstance entityService = new GarroTixInstance(patternInstance);
			TransactionElement transactionElement = entityService.AddTransaction();
			transactionElement.Transaction = new Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;
			// The LanviRa_LayoutType property selects which kind of pattern element is previewed.
			LayoutType_Enum type = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
			EntityManagerElement entityManager = transactionElement.AddEntityManager();
			switch (type)
			{
				case LayoutType_Enum.Header:
					{
						WorkWithElement workWith = transactionElement.AddWorkWith();
						workWith.Description = "Object description";
						workWith.Caption = "This is the caption";
						workWith.NoResultsLabel = "There are no objects to show.";
						workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
						WebPanel layoutPanel = new WebPanel(model);
						// Imports the sample object's exported XML into a separate panel, which is
						// used as the work-with's layout object.
						ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutPanel);
						workWith.PreviewLayoutObject = new LayoutObject(layoutPanel);
						Variable selected = webPanel.Variables.Add("Selected");
						selected.Type = eDBType.BOOLEAN;
						selected.SetPropertyValue("ControlType", ATT.ControlType_Enum.Check_Box);
						workWith.Actions = new ActionsElement();
						// HashSet gives no ordering guarantee, so actions appear in its
						// enumeration order. Each action except Insert also gets a bitmap variable
						// on the panel.
						foreach (string actionName in availableActions)
						{
							ActionElement action = workWith.Actions.AddAction(actionName);
							entityService.CopyPropertiesFromSettings(action, workWith);
							if (actionName == "Insert")
							{
								continue;
							}
							webPanel.Variables.Add(actionName).Type = eDBType.BITMAP;
						}
						Domain phoneDomain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));
						workWith.Attributes = new AttributesElement(model);
						workWith.Attributes.AllowRuntimeColumnSelection = workWith.Instance.Settings.Grid.AllowRuntimeColumnSelection;
						workWith.Attributes.PageOptions = workWith.Instance.Settings.Grid.PageDefaultOptions;
						workWith.Attributes.Page = workWith.Instance.Settings.Grid.WorkWithGrid.Page;
						// The rows-per-page combo variable is added only when the grid settings
						// define page options.
						if (!string.IsNullOrWhiteSpace(workWith.Instance.Settings.Grid.PageDefaultOptions))
						{
							Variable grid = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
							grid.Type = eDBType.NUMERIC;
							grid.SetPropertyValue("ControlType", ATT.ControlType_Enum.Combo_Box);
							grid.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWith.Instance.Settings.Grid.PageDefaultOptions));
						}
						// Each placeholder column gets a work-with variable, a panel variable and
						// a boolean visibility variable. The visibility name drops the first
						// character of the name returned by GetIsVisibleVariableNameForVariable.
						List<(string name, string description, Domain domain)> variables = new List<(string name, string description, Domain domain)>()
						{
							("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
							("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
							("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
							("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
							("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
						};
						foreach ((string name, string description, Domain domain) in variables)
						{
							VariableElement variableElement = workWith.Attributes.AddVariable(name);
							variableElement.Description = description;
							variableElement.UseInWorkWith = true;
							variableElement.BasedOn = domain;
							variableElement.AllowRuntimeColumnSelection = true;
							webPanel.Variables.Add(name).DomainBasedOn = domain;
							webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(name).Substring(1)).Type = eDBType.BOOLEAN;
						}
						workWith.Filter = new FilterElement();
						workWith.Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.IncludeGenericFilter;
						// Both filters reuse the phone domain. Name is a standard filter backed by
						// a character variable, and Age is a numeric range backed by separate from
						// and to numeric variables.
						FilterAttributeElement filterAttribute = workWith.Filter.AddFilterAttribute("Name");
						filterAttribute.BasedOn = phoneDomain;
						filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
						filterAttribute.FilterType = "Standard";
						filterAttribute.Condition = "&FirstColumn like '%';";
						filterAttribute.NoSkip = false;
						webPanel.Variables.Add(filterAttribute.Name).Type = eDBType.CHARACTER;
						filterAttribute = workWith.Filter.AddFilterAttribute("Age");
						filterAttribute.BasedOn = phoneDomain;
						filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
						filterAttribute.FilterType = "NumericRange";
						filterAttribute.NoSkip = true;
						webPanel.Variables.Add(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;
						webPanel.Variables.Add(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;
						WorkWithObject workWithObject = new WorkWithObject(model, workWith);
						html = new LayoutPreviewHelper(webPanel).ApplyWebFormTransformations(workWithObject, entityService);
						break;
					}
				case LayoutType_Enum.StandardForm:
					{
						entityManager.CaptionValue = "\"Valor\"";
						entityManager.ComponentsUIGeneration = "DefinedInComponents";
						// Code "General" is the same code GetSampleHtml passes to
						// ControlNames.ComponentWebComponent when it looks for the slot that
						// receives SampleComponent.
						GeneralElement generic = entityManager.Components.AddComponents().AddGeneral("Preview");
						generic.Code = "General";
						generic.TitleValue = "Component title";
						html = new EntityManagerPreviewHelper(webPanel).ApplyWebFormTransformations(new EntityManagerObject(model, entityManager), entityService);
						break;
					}
				case LayoutType_Enum.Component:
					{
						ComponentsElement components = entityManager.Components.AddComponents();
						components.ComponentDistribution = "Table";
						GeneralElement generic = components.AddGeneral("Preview");
						generic.Code = "General";
						generic.TitleValue = "Component title";
						// Enabling update and delete modes before AddStandardActions lets the
						// standard actions reflect those modes. Content is attributes in both
						// display and edit modes.
						generic.Modes.Update = true;
						generic.Modes.Delete = true;
						entityService.AddStandardActions(generic, true);
						generic.ContentInDisplayMode = "Attributes";
						generic.ContentInEditModes = "Attributes";
						generic.Attributes = new AttributesInFormSectionElement();
						// Seven placeholder fields cover each temporary domain type, and each is
						// added both to the form section and as a panel variable.
						List<(string name, string description, Domain domain)> variables = new List<(string name, string description, Domain domain)>()
						{
							("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)),
							("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)),
							("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
							("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)),
							("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
							("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)),
							("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
						};
						foreach ((string name, string description, Domain domain) in variables)
						{
							VariableInFormSectionElement variableElement = generic.Attributes.AddVariableInFormSection(name);
							variableElement.Description = description;
							variableElement.BasedOn = domain;
							webPanel.Variables.Add(name).DomainBasedOn = domain;
						}
						html = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, generic), entityService);
						break;
					}
				// Any other layout type throws, so only the three cases above can be previewed.
				default:
					throw new Exception("Hay macana!!");
			}
			return html;
		}

		#region Tmp Domains

		/// <summary>
		/// Gives each domain type a stable name, for example DomainTypes.Date becomes
		/// "K2BT_tmpDate", so lookups, creation and deletion all refer to the same object.
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return $"K2BT_tmp{type.ToString()}";
		}

		/// <summary>
		/// Looks up Context.Model, not the model of the sample being previewed, and returns an
		/// existing domain unchanged. Otherwise it creates and saves one with a type-specific data
		/// type and size, for example Numeric with length 10 or DateTime with length 10 and 2
		/// decimals. Types without a case return null and save nothing.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain != null)
			{
				return domain;
			}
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
					return null;
			}
			domain.Save();
			return domain;
		}

		/// <summary>
		/// Deletes by name for every DomainTypes value, whether or not GetTmpDomain ever created
		/// that domain.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		#endregion

		/// <summary>
		/// Changes the static set, so later Header previews from any provider instance include the
		/// new action. A name that is already present is left as is.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removing an action also removes it from Header previews in every instance. Removing a
		/// name that is not present does nothing.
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
