/*
 * Builds preview markup for a layout sample object. The sample's variables and web form are copied
 * into a scratch WebPanel, which is wrapped in a throwaway pattern instance with a dummy
 * transaction. Depending on the sample's layout-type property, an entity-manager, work-with or
 * tabular element is filled with fixed sample data, and the matching preview helper transforms the
 * form. When SampleComponent is set, its rendered main-table content replaces the sample's
 * web-component placeholder before the HTML body is produced. Sample variables use temporary
 * domains that are created on demand in the current model and removed by DropTmpDomains.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Renders the sample and SampleComponent through GetSampleContent into separate WebPanels.
		/// Only webPanel is rendered, so anything wanted from the component must be moved into it
		/// here.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel kbModel = sampleObject.Model;
			WebPanel webPanel = new WebPanel(kbModel);
			string sampleContent = GetSampleContent(sampleObject, kbModel, webPanel);
			if (SampleComponent != null)
			{
				WebPanel selected = new WebPanel(kbModel);
				string str = GetSampleContent(SampleComponent, kbModel, selected);
				XmlDocument htmlBody = new XmlDocument();
				htmlBody.LoadXml(str);
				// The component's markup is parsed as XML, and the table whose controlName is
				// MainTable is the starting point for the content to keep.
				XmlNode toKeep = htmlBody.SelectSingleNode("//table[@controlName='MainTable']");
				if (toKeep != null)
				{
					// Descends at most three levels: into a first child named row, then into a
					// first child named cell, then into whatever the first child is. For MainTable
					// > row > cell > table, the inner table is kept. For MainTable > div, the row
					// and cell checks fail and the div is kept.
					if (toKeep.ChildNodes.Count > 0 && toKeep.ChildNodes[0].Name == "row")
						toKeep = toKeep.ChildNodes[0];
					if (toKeep.ChildNodes.Count > 0 && toKeep.ChildNodes[0].Name == "cell")
						toKeep = toKeep.ChildNodes[0];
					if (toKeep.ChildNodes.Count > 0)
						toKeep = toKeep.ChildNodes[0];
					// Loading into the same XmlDocument keeps toKeep's owner document, which
					// ReplaceChild requires; a separate document would need ImportNode first.
					htmlBody.LoadXml(sampleContent);
					// The placeholder's controlName is built from the code "General", the same
					// code GetSampleContent gives the component's General element.
					XmlNode component = htmlBody.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent("General") + "']");
					if (component != null)
					{
						component.ParentNode.ReplaceChild(toKeep, component);
						sampleContent = htmlBody.InnerXml;
						// Runs only when the splice happened. It brings the component's variables
						// into the panel that renders the spliced controls.
						LanviRa.Utils.Variables.Copy(selected.Parts.Get<VariablesPart>(), webPanel.Variables);
					}
				}
			}
			// Either the spliced markup or the plain sample content becomes the form that
			// GetHtmlBody renders.
			webPanel.WebForm.EditableContent = sampleContent;
			return this.GetHtmlBody(webPanel, theme, themeName, null);
		}

		/// <summary>
		/// Mutates the given webPanel (name, variables, web form, and added sample variables) and
		/// returns the web form produced by the preview helper for the sample's layout type. Any
		/// layout type other than Normal, WorkWith or Tabular throws.
		/// </summary>
		private static string GetSampleContent(KBObject sampleObject, KBModel model, WebPanel webPanel)
		{
			webPanel.Name = sampleObject.Name;
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;
			// The pattern instance is parented to webPanel and named after it; for example, a
			// sample named Layout1 gives Layout1Preview.
			PatternInstance patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			GarroTixInstance instance = new GarroTixInstance(patternInstance);
			TransactionElement transactionElement = instance.AddTransaction();
			transactionElement.Transaction = new Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;
			LayoutType_Enum propertyValue = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
			EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
			string result;
			// Normal builds an entity manager with an empty General component. WorkWith builds a
			// grid with actions and filters. Tabular builds a General component listing sample
			// attributes.
			if (propertyValue != LayoutType_Enum.Normal)
			{
				if (propertyValue != LayoutType_Enum.WorkWith)
				{
					if (propertyValue != LayoutType_Enum.Tabular)
					{
						throw new Exception("Hay macana!!");
					}
					// Tabular: a table-distributed component whose General element shows
					// attributes in display and edit modes, with Update and Delete enabled.
					ComponentsElement components = entityManagerElement.Components.AddComponents();
					components.ComponentDistribution = "Table";
					GeneralElement generalElement = components.AddGeneral("Preview");
					generalElement.Code = "General";
					generalElement.TitleValue = "Component title";
					generalElement.Modes.Update = true;
					generalElement.Modes.Delete = true;
					instance.AddStandardActions(generalElement, true);
					generalElement.ContentInDisplayMode = "Attributes";
					generalElement.ContentInEditModes = "Attributes";
					generalElement.Attributes = new AttributesInFormSectionElement();
					// Each tuple holds a variable name, a description and a temporary domain. The
					// name is added both to the form section and to webPanel with the same domain.
					// GetTmpDomain may create and save the domain in the model.
					foreach (ValueTuple<string, string, Domain> text2 in new List<ValueTuple<string, string, Domain>>
					{
						new ValueTuple<string, string, Domain>("CustomerId", "Id", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric)),
						new ValueTuple<string, string, Domain>("CustomerFirstName", "First Name", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Character)),
						new ValueTuple<string, string, Domain>("CustomerLastName", "Last Name", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Varchar)),
						new ValueTuple<string, string, Domain>("CustomerBirthDate", "BirthDate", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Date)),
						new ValueTuple<string, string, Domain>("CustomerIsLocal", "Is Local", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Boolean)),
						new ValueTuple<string, string, Domain>("CustomerComments", "Comments", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.LongVarchar)),
						new ValueTuple<string, string, Domain>("CustomerAddedDate", "Added", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.DateTime))
					})
					{
						VariableInFormSectionElement variableInFormSectionElement = generalElement.Attributes.AddVariableInFormSection(text2.Item1);
						variableInFormSectionElement.Description = text2.Item2;
						variableInFormSectionElement.BasedOn = text2.Item3;
						webPanel.Variables.Add(text2.Item1).DomainBasedOn = text2.Item3;
					}
					result = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, (ITabularElement)generalElement), instance);
				}
				else
				{
					// WorkWith: caption, empty-result text and page count come from fixed strings
					// and the instance's grid settings.
					WorkWithElement workWithElement = transactionElement.AddWorkWith();
					workWithElement.Description = "Object description";
					workWithElement.Caption = "This is the caption";
					workWithElement.NoResultsLabel = "There are no objects to show.";
					workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					WebPanel layoutWebPanel = new WebPanel(model);
					// A separate WebPanel is filled from the XML that DesignSystemCfg.Xpz holds
					// for the sample's qualified name and type. It serves as the preview layout
					// object.
					ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutWebPanel);
					workWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
					// Selected is a boolean variable shown as a checkbox.
					Variable selectedVariable = webPanel.Variables.Add("Selected");
					selectedVariable.Type = eDBType.BOOLEAN;
					selectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);
					workWithElement.Actions = new ActionsElement();
					// One action is added for each name in the shared set, with properties copied
					// from settings. Every name except Insert also gets a bitmap variable; with
					// the default set, that gives Update and Delete variables.
					foreach (string text in LayoutPreviewProvider.availableActions)
					{
						ActionElement actionElement = workWithElement.Actions.AddAction(text);
						instance.CopyPropertiesFromSettings(actionElement, workWithElement);
						if (text != "Insert")
						{
							webPanel.Variables.Add(text).Type = eDBType.BITMAP;
						}
					}
					// This domain is used as BasedOn for both filters below.
					Domain domain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));
					workWithElement.Attributes = new AttributesElement(model);
					workWithElement.Attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
					workWithElement.Attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
					workWithElement.Attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;
					// The rows-per-page combo variable is added only when the page default options
					// are not blank. Its values are derived from those options.
					if (!string.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
					{
						Variable rowsPerPageVariable = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
						rowsPerPageVariable.Type = eDBType.NUMERIC;
						rowsPerPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
						rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
					}
					// The grid columns reuse temporary domains; each column is visible in
					// work-with and selectable at runtime.
					List<ValueTuple<string, string, Domain>> list = new List<ValueTuple<string, string, Domain>>();
					list.Add(new ValueTuple<string, string, Domain>("FirstColumn", "Id", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric)));
					list.Add(new ValueTuple<string, string, Domain>("SecondColumn", "Last Name", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Varchar)));
					list.Add(new ValueTuple<string, string, Domain>("ThirdColumn", "BirthDate", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Date)));
					list.Add(new ValueTuple<string, string, Domain>("CustomerIsLocal", "Is Local", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Boolean)));
					list.Add(new ValueTuple<string, string, Domain>("CustomerAddedDate", "Added", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.DateTime)));
					foreach (ValueTuple<string, string, Domain> valueTuple in list)
					{
						VariableElement attributeElement = workWithElement.Attributes.AddVariable(valueTuple.Item1);
						attributeElement.Description = valueTuple.Item2;
						attributeElement.UseInWorkWith = true;
						attributeElement.BasedOn = valueTuple.Item3;
						attributeElement.AllowRuntimeColumnSelection = true;
						webPanel.Variables.Add(valueTuple.Item1).DomainBasedOn = valueTuple.Item3;
						// The visibility variable name comes from CommonAttributes and has its
						// first character dropped before it is added as a boolean.
						webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(valueTuple.Item1).Substring(1)).Type = eDBType.BOOLEAN;
					}
					FilterElement filter = workWithElement.Filter = new FilterElement();
					filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;
					FilterAttributeElement filterAttributeElement = filter.AddFilterAttribute("Name");
					filterAttributeElement.BasedOn = domain;
					filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
					filterAttributeElement.FilterType = "Standard";
					// The condition text refers to the &FirstColumn column variable added above.
					filterAttributeElement.Condition = "&FirstColumn like '%';";
					filterAttributeElement.NoSkip = false;
					webPanel.Variables.Add(filterAttributeElement.Name).Type = eDBType.CHARACTER;
					FilterAttributeElement filterAttributeElement2 = filter.AddFilterAttribute("Age");
					filterAttributeElement2.BasedOn = domain;
					filterAttributeElement2.Description = Strings.SplitCamelCase(filterAttributeElement2.Name);
					filterAttributeElement2.FilterType = "NumericRange";
					filterAttributeElement2.NoSkip = true;
					// The numeric-range filter needs a from and a to variable, both named by the
					// Conditions helpers from the filter name.
					webPanel.Variables.Add(Conditions.GetFromVariable(filterAttributeElement2.Name)).Type = eDBType.NUMERIC;
					webPanel.Variables.Add(Conditions.GetToVariable(filterAttributeElement2.Name)).Type = eDBType.NUMERIC;
					result = new LayoutPreviewHelper(webPanel).ApplyWebFormTransformations(new WorkWithObject(model, workWithElement), instance);
				}
			}
			else
			{
				// Normal: sets only the caption, the UI generation mode and a General component
				// with a title; no attributes are added.
				entityManagerElement.CaptionValue = "\"Valor\"";
				entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
				GeneralElement generalElement = entityManagerElement.Components.AddComponents().AddGeneral("Preview");
				generalElement.Code = "General";
				generalElement.TitleValue = "Component title";
				result = new EntityManagerPreviewHelper(webPanel).ApplyWebFormTransformations(new EntityManagerObject(model, entityManagerElement), instance);
			}
			return result;
		}

		/// <summary>
		/// The name is derived from the enum member name; for example, Numeric gives
		/// K2BT_tmpNumeric. GetTmpDomain and DropTmpDomains both use it, so they stay in step.
		/// </summary>
		private static string TmpDomainName(LayoutPreviewProvider.DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Looks the domain up by name in Context.Model, not in the model passed to
		/// GetSampleContent. An existing domain is reused unchanged; otherwise one is created,
		/// typed, sized and saved. Enum values without a case return null and save nothing.
		/// </summary>
		private static Domain GetTmpDomain(LayoutPreviewProvider.DomainTypes type)
		{
			Domain domain = Domain.Get(Context.Model, new QualifiedName(LayoutPreviewProvider.TmpDomainName(type)));
			if (domain == null)
			{
				domain = new Domain(Context.Model);
				domain.Name = LayoutPreviewProvider.TmpDomainName(type);
				switch (type)
				{
					case LayoutPreviewProvider.DomainTypes.Numeric:
						domain.Type = eDBType.NUMERIC;
						domain.Length = 10;
						break;
					case LayoutPreviewProvider.DomainTypes.Character:
						domain.Type = eDBType.CHARACTER;
						domain.Length = 20;
						break;
					case LayoutPreviewProvider.DomainTypes.Varchar:
						domain.Type = eDBType.VARCHAR;
						domain.Length = 20;
						break;
					case LayoutPreviewProvider.DomainTypes.Date:
						domain.Type = eDBType.DATE;
						domain.Length = 10;
						break;
					case LayoutPreviewProvider.DomainTypes.DateTime:
						domain.Type = eDBType.DATETIME;
						domain.Length = 10;
						domain.Decimals = 2;
						break;
					case LayoutPreviewProvider.DomainTypes.Boolean:
						domain.Type = eDBType.BOOLEAN;
						break;
					case LayoutPreviewProvider.DomainTypes.LongVarchar:
						domain.Type = eDBType.LONGVARCHAR;
						domain.Length = 239;
						break;
					default:
						return null;
				}
				domain.Save();
			}
			return domain;
		}

		/// <summary>
		/// Deletes one domain name for every DomainTypes value, whether or not GetTmpDomain ever
		/// created it.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (object obj in Enum.GetValues(typeof(LayoutPreviewProvider.DomainTypes)))
			{
				LayoutPreviewProvider.DomainTypes type = (LayoutPreviewProvider.DomainTypes)obj;
				KBModel context = LanviRa.Utils.Context.Model;
				Guid type2 = typeof(Domain).GUID;
				string text = TmpDomainName(type);
				KBObjectUtils.Delete(context, type2, text);
			}
		}

		/// <summary>
		/// The set is static, so an action added here appears in every later WorkWith preview from
		/// any provider instance. Names already present are left as they are.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!LayoutPreviewProvider.availableActions.Contains(actionName))
			{
				LayoutPreviewProvider.availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removes the action only if present, so later WorkWith previews no longer add that action
		/// or its bitmap variable.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (LayoutPreviewProvider.availableActions.Contains(actionName))
			{
				LayoutPreviewProvider.availableActions.Remove(actionName);
			}
		}

		/// <summary>
		/// Starts with Insert, Update and Delete. Only Insert is exempt from getting a bitmap
		/// variable in the WorkWith preview.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string>
		{
			"Insert",
			"Update",
			"Delete"
		};
	}
}
