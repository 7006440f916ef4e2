/*
 * Builds HTML previews of layout samples for a design system configuration wizard. GetSampleHtml
 * copies the sample into a fresh web panel, and GetSampleContent generates that panel's form. It
 * does so by wrapping the sample in a pattern instance with a dummy transaction, then filling in
 * fixed demo columns, filters, actions or attributes according to the sample's layout type. The
 * demo variables use temporary domains that GetTmpDomain creates and saves in the model on first
 * use and DropTmpDomains deletes. The static availableActions set decides which grid actions the
 * work-with preview shows, and AddAction and RemoveAction change it for every provider.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Controls;
using Artech.Common.Helpers.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.FileSystem;
using Jalnora.SELDAZO.Common.Helpers.ObjectLayout;
using Jalnora.SELDAZO.Common.ObjectLayout;
using Jalnora.SELDAZO.ObjectDesigner.Modeler.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio.Generator.ObjectLayout;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Seeds the shared action set once, before first use of the class; later AddAction or
		/// RemoveAction calls change this same set for every instance.
		/// </summary>
		static LayoutPreviewProvider()
		{
			availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
		}

		/// <summary>
		/// The sample's own content is generated first; if a SampleComponent is set, its generated
		/// content is grafted into the result before the panel is rendered with the given theme.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;
			WebPanel webPanel = new WebPanel(model);
			string newValue = GetSampleContent(sampleObject, model, webPanel);
			if (SampleComponent != null)
			{
				WebPanel componentPanel = new WebPanel(model);
				string componentContent = GetSampleContent(SampleComponent, model, componentPanel);
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(componentContent);
				// Descends from MainTable past an optional row and cell to its first child, e.g.
				// table > row > cell > X yields X; if MainTable has no children the table node
				// itself is used.
				XmlNode xmlNode = xmlDocument.SelectSingleNode("//table[@controlName='MainTable']");
				if (xmlNode != null)
				{
					if (xmlNode.ChildNodes.Count > 0 && xmlNode.ChildNodes[0].Name == "row")
					{
						xmlNode = xmlNode.ChildNodes[0];
					}
					if (xmlNode.ChildNodes.Count > 0 && xmlNode.ChildNodes[0].Name == "cell")
					{
						xmlNode = xmlNode.ChildNodes[0];
					}
					if (xmlNode.ChildNodes.Count > 0)
					{
						xmlNode = xmlNode.ChildNodes[0];
					}
					// Reusing the same XmlDocument keeps xmlNode's owner document unchanged, so it
					// can be passed to ReplaceChild without importing it.
					xmlDocument.LoadXml(newValue);
					// The placeholder is the component control named for the "General" web
					// component; if it is absent, newValue keeps the unmerged main content.
					XmlNode xmlNode2 = xmlDocument.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent("General") + "']");
					if (xmlNode2 != null)
					{
						XmlNode parentNode = xmlNode2.ParentNode;
						parentNode.ReplaceChild(xmlNode, xmlNode2);
						newValue = xmlDocument.InnerXml;
						// The component's variables are copied only when the graft happened, so
						// the grafted controls have matching variable definitions in the main
						// panel.
						LanviRa.Utils.Variables.Copy(componentPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
					}
				}
			}
			webPanel.WebForm.EditableContent = newValue;
			return GetHtmlBody(webPanel, theme, themeName, null);
		}

		/// <summary>
		/// Builds the fixed name used to find a temporary domain again, e.g. DomainTypes.Date gives
		/// "K2BT_tmpDate".
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Reuses a domain already saved under the temporary name; otherwise creates one,
		/// configures it for the type and saves it. Types without a case return null without saving
		/// anything.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain domain = null;
			domain = Domain.Get(LanviRa.Utils.Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain != null)
			{
				return domain;
			}
			domain = new Domain(LanviRa.Utils.Context.Model);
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
			default:
				return null;
			}
			// Saving into the model lets the next call find this domain through Domain.Get instead
			// of creating another one.
			domain.Save();
			return domain;
		}

		/// <summary>
		/// Deletes by name for every DomainTypes value, including any that GetTmpDomain does not
		/// create.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes item in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(LanviRa.Utils.Context.Model, typeof(Domain).GUID, TmpDomainName(item));
			}
		}

		/// <summary>
		/// Changes the static set, so the action appears in later work-with previews built by any
		/// provider; an existing name is left as is.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removing a name that is not present leaves the set unchanged.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}

		/// <summary>
		/// The arguments are cast to KBObject, KBModel and WebPanel, so other types raise
		/// InvalidCastException. The panel receives the sample's name, variables and form, and the
		/// chosen preview helper's output is returned.
		/// </summary>
		private static string GetSampleContent(object sampleObject, object model, object webPanel)
		{
			KBObject sample = (KBObject)sampleObject;
			WebPanel panel = (WebPanel)webPanel;
			string result;
			panel.Name = sample.Name;
			LanviRa.Utils.Variables.Copy(sample.Parts.Get<VariablesPart>(), panel.Variables);
			panel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;
			// The pattern instance is named after the panel plus "Preview" and parented to it; its
			// transaction exists only in memory to host the preview elements.
			PatternInstance patternInstance = new PatternInstance((KBModel)model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
			patternInstance.Name = panel.Name + "Preview";
			patternInstance.Parent = panel;
			GarroTixInstance garroTixInstance = new GarroTixInstance(patternInstance);
			TransactionElement transactionElement = garroTixInstance.AddTransaction();
			transactionElement.Transaction = new Transaction((KBModel)model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;
			// The layout type property selects the branch. The entity manager element is created
			// before the switch, but only the EntityManager and General branches use it.
			LayoutType_Enum layoutType = sample.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
			EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
			switch (layoutType)
			{
			case LayoutType_Enum.WorkWith:
			{
				WorkWithElement workWithElement = transactionElement.AddWorkWith();
				workWithElement.Description = "Object description";
				workWithElement.Caption = "This is the caption";
				workWithElement.NoResultsLabel = "There are no objects to show.";
				workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
				WebPanel previewPanel = new WebPanel((KBModel)model);
				// The sample's XML from the design system package is imported into a separate
				// panel, which becomes the work-with's preview layout object.
				ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sample.QualifiedName.ToString(), sample.Type).OuterXml, previewPanel);
				workWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(previewPanel);
				Variable selectedVariable = panel.Variables.Add("Selected");
				selectedVariable.Type = eDBType.Boolean;
				selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);
				workWithElement.Actions = new ActionsElement();
				// Each action takes its properties from the instance settings; every action except
				// Insert also gets a bitmap variable with the action's name on the panel.
				foreach (string action in availableActions)
				{
					ActionElement actionElement = workWithElement.Actions.AddAction(action);
					garroTixInstance.CopyPropertiesFromSettings(actionElement, workWithElement);
					if (action != "Insert")
					{
						panel.Variables.Add(action).Type = eDBType.BITMAP;
					}
				}
				Domain phoneDomain = Domain.Get((KBModel)model, new QualifiedName("GeneXus.Phone"));
				workWithElement.Attributes = new AttributesElement((KBModel)model);
				workWithElement.Attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
				workWithElement.Attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
				workWithElement.Attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;
				// The rows-per-page combo variable is added only when page options are set, with
				// its values built from those options.
				if (!string.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
				{
					Variable rowsPerPageVariable = panel.Variables.Add("GridSettingsRowsPerPageVariable");
					rowsPerPageVariable.Type = eDBType.NUMERIC;
					rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
					rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
				}
				// Each tuple holds the variable name, its description and the temporary domain it
				// is based on.
				List<(string, string, Domain)> columns = new List<(string, string, Domain)>
				{
					("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
					("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
					("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
					("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
					("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
				};
				foreach ((string, string, Domain) column in columns)
				{
					VariableElement variableElement = workWithElement.Attributes.AddVariable(column.Item1);
					variableElement.Description = column.Item2;
					variableElement.UseInWorkWith = true;
					variableElement.BasedOn = column.Item3;
					variableElement.AllowRuntimeColumnSelection = true;
					panel.Variables.Add(column.Item1).DomainBasedOn = column.Item3;
					// The name returned for the visibility variable has its first character
					// dropped before a Boolean variable is added under it.
					panel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(column.Item1).Substring(1)).Type = eDBType.Boolean;
				}
				// Two demo filters are added. Name is a standard filter with a fixed condition and
				// a character variable. Age is a numeric range with separate numeric From and To
				// variables.
				workWithElement.Filter = new FilterElement();
				workWithElement.Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;
				FilterAttributeElement filterAttributeElement = workWithElement.Filter.AddFilterAttribute("Name");
				filterAttributeElement.BasedOn = phoneDomain;
				filterAttributeElement.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttributeElement.Name);
				filterAttributeElement.FilterType = "Standard";
				filterAttributeElement.Condition = "&FirstColumn like '%';";
				filterAttributeElement.NoSkip = false;
				panel.Variables.Add(filterAttributeElement.Name).Type = eDBType.CHARACTER;
				filterAttributeElement = workWithElement.Filter.AddFilterAttribute("Age");
				filterAttributeElement.BasedOn = phoneDomain;
				filterAttributeElement.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttributeElement.Name);
				filterAttributeElement.FilterType = "NumericRange";
				filterAttributeElement.NoSkip = true;
				panel.Variables.Add(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttributeElement.Name)).Type = eDBType.NUMERIC;
				panel.Variables.Add(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttributeElement.Name)).Type = eDBType.NUMERIC;
				WorkWithObject workWithObject = new WorkWithObject((KBModel)model, workWithElement);
				result = new LayoutPreviewHelper(panel).ApplyWebFormTransformations(workWithObject, garroTixInstance);
				return result;
			}
			case LayoutType_Enum.EntityManager:
			{
				// The caption value holds a quoted literal.
				entityManagerElement.CaptionValue = "\"Valor\"";
				entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
				GeneralElement generalElement = entityManagerElement.Components.AddComponents().AddGeneral("Preview");
				generalElement.Code = "General";
				generalElement.TitleValue = "Component title";
				result = new EntityManagerPreviewHelper(panel).ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, entityManagerElement), garroTixInstance);
				return result;
			}
			case LayoutType_Enum.General:
			{
				// The General layout shows one component in a table distribution with update and
				// delete modes and standard actions, and displays the attributes below in both
				// display and edit modes.
				ComponentsElement componentsElement = entityManagerElement.Components.AddComponents();
				componentsElement.ComponentDistribution = "Table";
				GeneralElement generalElement = componentsElement.AddGeneral("Preview");
				generalElement.Code = "General";
				generalElement.TitleValue = "Component title";
				generalElement.Modes.Update = true;
				generalElement.Modes.Delete = true;
				garroTixInstance.AddStandardActions(generalElement, true);
				generalElement.ContentInDisplayMode = "Attributes";
				generalElement.ContentInEditModes = "Attributes";
				generalElement.Attributes = new AttributesInFormSectionElement();
				List<(string, string, Domain)> attributes = new List<(string, string, Domain)>
				{
					("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)),
					("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)),
					("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
					("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)),
					("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
					("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)),
					("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
				};
				foreach ((string, string, Domain) attribute in attributes)
				{
					VariableInFormSectionElement variableInFormSectionElement = generalElement.Attributes.AddVariableInFormSection(attribute.Item1);
					variableInFormSectionElement.Description = attribute.Item2;
					variableInFormSectionElement.BasedOn = attribute.Item3;
					panel.Variables.Add(attribute.Item1).DomainBasedOn = attribute.Item3;
				}
				result = new GeneralPreviewHelper(panel).ApplyWebFormTransformations(new GeneralObject((KBModel)model, (ITabularElement)generalElement), garroTixInstance);
				return result;
			}
			// Any other layout type ends the preview with a generic Exception.
			default:
				throw new Exception("Hay macana!!");
			}
		}
	}
}
