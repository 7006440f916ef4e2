/*
 * Builds an HTML preview of a layout sample for the design system configuration wizard.
 * GetSampleHtml hands a throwaway WebPanel to GetSampleContent, which copies the sample's
 * variables and form into it and wraps it in an in-memory pattern instance with a dummy
 * transaction. It then fills in a grid, entity manager or table section according to the sample's
 * layout type, and the matching preview helper rewrites the form. When SampleComponent is set, a
 * second layout is built the same way and its main content is spliced in place of the general
 * component placeholder. Temporary domains behind the sample columns are saved to the model on
 * first use and stay until DropTmpDomains deletes them.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	/// <summary>
	/// Preview provider whose only state is a static action set, plus temporary domains found by
	/// name in Context.Model.
	/// </summary>
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Returns the preview body for sampleObject in the given theme, produced by GetHtmlBody
		/// once the panel's EditableContent holds the final layout.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;
			string layout;
			// GetSampleContent fills this panel, and it later receives the component's variables
			// too, so it must be the same object passed to GetHtmlBody.
			WebPanel webPanel = new WebPanel(model);

			layout = GetSampleContent(sampleObject, model, webPanel);

			//This means we are in the Components Layout. Insert the sample component in the layout
			if (SampleComponent != null)
			{
				// A separate panel keeps the component's variables apart until the splice
				// succeeds.
				WebPanel componentPanel = new WebPanel(model);
				string componentLayout = GetSampleContent(SampleComponent, model, componentPanel);

				XmlDocument layoutXML = new XmlDocument();
				layoutXML.LoadXml(componentLayout);

				var node = layoutXML.SelectSingleNode("//table[@controlName='MainTable']");

				if (node != null)
				{
					// Each step descends one level only if the expected element is there:
					// MainTable to its first row, then that row's first cell, then that cell's
					// first child. A table with no rows yields the table's own first child, and an
					// empty table stays as the table node itself.
					if (node.ChildNodes.Count > 0 && node.ChildNodes[0].Name == "row")
					{
						node = node.ChildNodes[0];
					}

					if (node.ChildNodes.Count > 0 && node.ChildNodes[0].Name == "cell")
					{
						node = node.ChildNodes[0];
					}

					if (node.ChildNodes.Count > 0)
					{
						node = node.ChildNodes[0];
					}

					// The same XmlDocument is reloaded with the main layout so the placeholder
					// named for the General component can be found.
					layoutXML.LoadXml(layout);
					XmlNode component = layoutXML.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent("General") + "']");

					// If MainTable or the placeholder is missing, the main layout is kept
					// unchanged and the component's variables are not copied.
					if (component != null)
					{
						component.ParentNode.ReplaceChild(node, component);
						layout = layoutXML.InnerXml;
						// Variables are copied after the splice so controls in the inserted
						// fragment refer to variables that exist on the preview panel.
						LanviRa.Utils.Variables.Copy(componentPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
					}
				}
			}

			webPanel.WebForm.EditableContent = layout;
			return GetHtmlBody(webPanel, theme, themeName, null);
		}

		/// <summary>
		/// The parameters are typed object and cast at once, so anything other than a KBObject,
		/// KBModel and WebPanel throws InvalidCastException. The method fills panel with the
		/// sample's name, variables and form, then returns the layout from the preview helper
		/// chosen for the layout type. The helpers' variables are added to panel, which the caller
		/// renders.
		/// </summary>
		private static string GetSampleContent(object sampleObject, object model, object webPanel)
		{
			KBObject sample = (KBObject)sampleObject;
			KBModel kbModel = (KBModel)model;
			WebPanel panel = (WebPanel)webPanel;
			string layout;

			panel.Name = sample.Name;
			LanviRa.Utils.Variables.Copy(sample.Parts.Get<VariablesPart>(), panel.Variables);
			panel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;

			GarroTixInstance instance;

			// create instance
			{
				// The pattern instance is parented to the panel and named after it; for example, a
				// sample named "Grid1" gives "Grid1Preview". Nothing here saves it.
				PatternInstance pattern = new PatternInstance(
						kbModel,
						K2BPattern.EntityServices.Guid);

				pattern.Name = panel.Name + "Preview";

				pattern.Parent = panel;
				instance = new GarroTixInstance(pattern);
			}

			// A dummy transaction gives the work with, entity manager and component elements a
			// parent. Event subscription and user comments are switched on so the preview includes
			// those parts.
			TransactionElement transaction = instance.AddTransaction();
			transaction.Transaction = new Jalnora.Genexus.Common.Objects.Transaction(kbModel);
			transaction.Transaction.Name = "DummyPreviewTransaction";
			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;

			// The layout type is read from the sample's LanviRa_LayoutType property. The cast to
			// PropertiesObject assumes every sample object carries properties.
			LanviRa.Utils.Constants.LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");

			// Created before the switch because both the entity manager and table cases build on
			// it.
			EntityManagerElement entityManager = transaction.AddEntityManager();

			switch (layoutType)
			{
				case LanviRa.Utils.Constants.LayoutType_Enum.Grid:
					{
						// Grid case: a work with element with a caption, a no-results label, a
						// page count from settings, actions, five sample columns and two filters.
						// A panel variable is added for each control the helper will reference.
						WorkWithElement ww = transaction.AddWorkWith();
						ww.Description = "Object description";
						ww.Caption = "This is the caption";
						ww.NoResultsLabel = "There are no objects to show.";
						ww.PageCount = ww.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

						// The sample's exported XML is imported into a fresh WebPanel that becomes
						// the work with's preview layout object.
						WebPanel layoutObject = new WebPanel(kbModel);
						LanviRa.Utils.ImportExport.ImportInObject(
							DesignSystemCfg.Xpz.GetObjectXml(
								sample.QualifiedName.ToString(),
								sample.Type).OuterXml,
							layoutObject);
						ww.PreviewLayoutObject = new LayoutObject(layoutObject);

						{
							Variable isSelected = panel.Variables.Add("Selected");
							isSelected.Type = eDBType.BOOLEAN;
							isSelected.SetPropertyValue("ControlType", ATT.ControlType_Enum.Checkbox);
						}

						ww.Actions = new ActionsElement();
						// Every action in the shared set is added. All except Insert also get a
						// bitmap variable named after the action; for example, "Update" adds a
						// BITMAP variable Update.
						foreach (string action in availableActions)
						{
							ActionElement actionElement = ww.Actions.AddAction(action);
							instance.CopyPropertiesFromSettings(actionElement, ww);

							if (action != "Insert")
							{
								panel.Variables.Add(action).Type = eDBType.BITMAP;
							}
						}

						Domain phoneDomain = Domain.Get(kbModel, new QualifiedName("GeneXus.Phone"));

						ww.Attributes = new AttributesElement(kbModel);
						ww.Attributes.AllowRuntimeColumnSelection = ww.Instance.Settings.Grid.AllowRuntimeColumnSelection;
						ww.Attributes.PageOptions = ww.Instance.Settings.Grid.PageDefaultOptions;
						ww.Attributes.Page = ww.Instance.Settings.Grid.WorkWithGrid.Page;

						// The rows per page combo variable is added only when page options are
						// configured, and its values come from those same options.
						if (!string.IsNullOrWhiteSpace(ww.Instance.Settings.Grid.PageDefaultOptions))
						{
							Variable rows_per_page_variable = panel.Variables.Add("GridSettingsRowsPerPageVariable");
							rows_per_page_variable.Type = eDBType.NUMERIC;
							rows_per_page_variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Combo);
							rows_per_page_variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(ww.Instance.Settings.Grid.PageDefaultOptions));
						}

						foreach ((string, string, Domain) item in new List<(string, string, Domain)>()
						{
							{ ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)) },
							{ ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)) },
							{ ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)) },
							{ ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)) },
							{ ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)) }
						})
						{
							VariableElement column = ww.Attributes.AddVariable(item.Item1);
							column.Description = item.Item2;
							column.UseInWorkWith = true;
							column.BasedOn = item.Item3;
							column.AllowRuntimeColumnSelection = true;

							panel.Variables.Add(item.Item1).DomainBasedOn = item.Item3;
							// Each column also gets a Boolean visibility variable, named by
							// dropping the first character of the name CommonAttributes returns.
							panel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(item.Item1).Substring(1)).Type = eDBType.BOOLEAN;
						}

						ww.Filter = new FilterElement();
						ww.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

						// The name filter is a standard filter whose condition references
						// &FirstColumn. The age filter is a numeric range, so it needs separate
						// from and to variables whose names Conditions derives from "Age".
						FilterAttributeElement nameFilter = ww.Filter.AddFilterAttribute("Name");
						nameFilter.BasedOn = phoneDomain;
						nameFilter.Description = LanviRa.Utils.Strings.SplitCamelCase(nameFilter.Name);
						nameFilter.FilterType = "Standard";
						nameFilter.Condition = "&FirstColumn like '%';";
						nameFilter.NoSkip = false;
						panel.Variables.Add(nameFilter.Name).Type = eDBType.CHARACTER;

						FilterAttributeElement ageFilter = ww.Filter.AddFilterAttribute("Age");
						ageFilter.BasedOn = phoneDomain;
						ageFilter.Description = LanviRa.Utils.Strings.SplitCamelCase(ageFilter.Name);
						ageFilter.FilterType = "NumericRange";
						ageFilter.NoSkip = true;
						panel.Variables.Add(Conditions.GetFromVariable(ageFilter.Name)).Type = eDBType.NUMERIC;
						panel.Variables.Add(Conditions.GetToVariable(ageFilter.Name)).Type = eDBType.NUMERIC;

						layout = new LayoutPreviewHelper(panel).ApplyWebFormTransformations(new WorkWithObject(kbModel, ww), instance);
						break;
					}
				case LanviRa.Utils.Constants.LayoutType_Enum.EntityManager:
					{
						// Entity manager case: components are defined in the components section,
						// with one general component whose code "General" matches the placeholder
						// lookup in GetSampleHtml.
						entityManager.CaptionValue = "\"Valor\"";
						entityManager.ComponentsUIGeneration = "DefinedInComponents";

						GeneralElement general = entityManager.Components.AddComponents().AddGeneral("Preview");
						general.Code = "General";
						general.TitleValue = "Component title";

						layout = new EntityManagerPreviewHelper(panel).ApplyWebFormTransformations(new EntityManagerObject(kbModel, entityManager), instance);
						break;
					}
				case LanviRa.Utils.Constants.LayoutType_Enum.Table:
					{
						// Table case: one general component laid out as a table, with update and
						// delete modes and standard actions, showing seven sample attributes in
						// both display and edit modes.
						ComponentsElement components = entityManager.Components.AddComponents();
						components.ComponentDistribution = "Table";

						GeneralElement general = components.AddGeneral("Preview");
						general.Code = "General";
						general.TitleValue = "Component title";
						general.Modes.Update = true;
						general.Modes.Delete = true;
						instance.AddStandardActions(general, true);

						general.ContentInDisplayMode = "Attributes";
						general.ContentInEditModes = "Attributes";
						general.Attributes = new AttributesInFormSectionElement();

						foreach ((string, string, Domain) item in new List<(string, string, Domain)>()
						{
							{ ("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)) },
							{ ("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)) },
							{ ("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)) },
							{ ("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)) },
							{ ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)) },
							{ ("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)) },
							{ ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)) },
						})
						{
							VariableInFormSectionElement variable = general.Attributes.AddVariableInFormSection(item.Item1);
							variable.Description = item.Item2;
							variable.BasedOn = item.Item3;

							panel.Variables.Add(item.Item1).DomainBasedOn = item.Item3;
						}

						layout = new GeneralPreviewHelper(panel).ApplyWebFormTransformations(new GeneralObject(kbModel, general), instance);
						break;
					}
				// Any other layout type throws, so a new enum member needs its own case here.
				default:
					throw new Exception("Hay macana!!");
			}

			return layout;
		}

		/// <summary>
		/// Each member maps to one saved temporary domain, and DropTmpDomains iterates over all
		/// members.
		/// </summary>
		private enum DomainTypes
		{ 
			Numeric,
			Character,
			Varchar,
			LongVarchar,
			Date,
			DateTime,
			Boolean
		}

		/// <summary>
		/// For example, DomainTypes.Date gives "K2BT_tmpDate".
		/// </summary>
		private static string TmpDomainName(DomainTypes type) => "K2BT_tmp" + type.ToString();

		/// <summary>
		/// Looks the domain up by name in Context.Model and returns it if present, so repeated
		/// previews reuse one domain per type. Otherwise it creates the domain with a fixed type
		/// and length and saves it, leaving it in the knowledge base until DropTmpDomains removes
		/// it.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain domain = Jalnora.Genexus.Common.Objects.Domain.Get(
				Context.Model,
				new QualifiedName(TmpDomainName(type)));

			if (domain != null) return domain;

			domain = new Domain(Context.Model);
			domain.Name = TmpDomainName(type);
			switch (type)
			{
				case DomainTypes.Numeric:
					domain.Type = eDBType.NUMERIC;
					domain.Length = 10;
					break;
				case DomainTypes.Varchar:
					domain.Type = eDBType.VARCHAR;
					domain.Length = 20;
					break;
				case DomainTypes.LongVarchar:
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				case DomainTypes.Character:
					domain.Type = eDBType.CHARACTER;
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
				default:
					// Not reached for the declared members; it returns null without saving
					// anything.
					return null;
			}

			domain.Save();

			return domain;
		}

		/// <summary>
		/// Asks KBObjectUtils to delete the temporary domain for each DomainTypes member by its
		/// derived name.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(
					Context.Model, 
					typeof(Domain).GUID, 
					TmpDomainName(type));
			}
		}

		/// <summary>
		/// A duplicate name is ignored. The change is made to the static set, so every provider's
		/// next grid preview sees it.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removing a name that is not in the set does nothing.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}

		/// <summary>
		/// Shared by all instances and starting with Insert, Update and Delete. HashSet enumeration
		/// order is not specified, so the order of actions in the grid preview follows the set.
		/// </summary>
		static HashSet<string> availableActions = new HashSet<string>()
		{
			"Insert", "Update", "Delete"
		};
	}
}
