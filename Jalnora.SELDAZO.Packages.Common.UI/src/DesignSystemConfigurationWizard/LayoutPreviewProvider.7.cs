/*
 * Builds HTML previews of design-system layouts. It copies a sample object's name, variables and
 * form into a throwaway web panel, attaches a pattern instance with a dummy transaction, and lets
 * a preview helper rewrite the form. The helper is chosen by the object's LanviRa_LayoutType
 * property. GetSampleHtml runs GetSampleContent for the sample object and, when SampleComponent is
 * set, again for the component, then splices the component's main-table content over the "General"
 * web component placeholder. The grid and tabular layouts use domains that GetTmpDomain saves to
 * the model, and DropTmpDomains deletes them by the same names. Grid actions come from a static
 * set shared by all providers.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class LayoutPreviewProvider: LanviRaPreviewProvider
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			// Every throwaway object below is created in the sample object's model, so domains,
			// variables and the rendered panel all resolve against that same model.
			KBModel currentModel = sampleObject.Model;
			WebPanel webPanel = new WebPanel(currentModel);
			// webPanel collects the sample's variables and transformed form and is the object
			// finally rendered by GetHtmlBody.
			string sampleContent = GetSampleContent(sampleObject, currentModel, webPanel);
			if (this.SampleComponent != null)
			{
				// The component gets its own panel, so its variables reach webPanel only after the
				// splice below succeeds.
				WebPanel previewObject = new WebPanel(currentModel);
				string componentContent = GetSampleContent(this.SampleComponent, currentModel, previewObject);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(componentContent);
				XmlNode componentNode = doc.SelectSingleNode("//table[@controlName='MainTable']");
				if (componentNode != null)
				{
					// Each step descends at most one level: first row, then first cell, then the
					// first child of whatever was reached. A missing level keeps the previous
					// node, so a table with no rows falls through to its own first child.
					if (componentNode.ChildNodes.Count > 0 && componentNode.ChildNodes[0].Name == "row")
					{
						componentNode = componentNode.ChildNodes[0];
					}
					if (componentNode.ChildNodes.Count > 0 && componentNode.ChildNodes[0].Name == "cell")
					{
						componentNode = componentNode.ChildNodes[0];
					}
					if (componentNode.ChildNodes.Count > 0)
					{
						componentNode = componentNode.ChildNodes[0];
					}
					// Loading into the same XmlDocument replaces its content, but componentNode
					// keeps this document as its owner, which ReplaceChild requires.
					doc.LoadXml(sampleContent);
					// If no placeholder with the General web component control name exists,
					// sampleContent keeps the sample's own markup and no component variables are
					// copied.
					XmlNode modelsComponentsElement = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent("General") + "']");
					if (modelsComponentsElement != null)
					{
						modelsComponentsElement.ParentNode.ReplaceChild(componentNode, modelsComponentsElement);
						sampleContent = doc.InnerXml;
						// The spliced markup refers to the component's variables, so they are
						// added to the panel that is rendered.
						LanviRa.Utils.Variables.Copy(previewObject.Parts.Get<VariablesPart>(), webPanel.Variables);
					}
				}
			}
			webPanel.WebForm.EditableContent = sampleContent;
			return this.GetHtmlBody(webPanel, theme, themeName, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSampleContent(KBObject sampleObject, KBModel model, WebPanel webPanel)
		{
			string sampleContent;

			webPanel.Name = sampleObject.Name;
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

			// The instance is named after the panel plus "Preview", e.g. "Orders" gives
			// "OrdersPreview", and is parented to the throwaway panel.
			PatternInstance webObject = new PatternInstance(model, K2BPattern.EntityServices.Guid);
			webObject.Name = webPanel.Name + "Preview";
			webObject.Parent = webPanel;

			GarroTixInstance instance = new GarroTixInstance(webObject);

			// The transaction is only created and named in memory; this method never saves it.
			TransactionElement transactionElement = instance.AddTransaction();
			transactionElement.Transaction = new Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;

			// The layout type selects one of three branches; any other value reaches the default
			// case and throws.
			LanviRa.Utils.Constants.LayoutType_Enum type = sampleObject.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");

			// An entity manager is added for every layout type, though only the EntityManager and
			// Tabular branches configure it.
			EntityManagerElement entityManager = transactionElement.AddEntityManager();

			switch (type)
			{
				case LanviRa.Utils.Constants.LayoutType_Enum.Grid:
					{
						WorkWithElement workWithElement = transactionElement.AddWorkWith();
						workWithElement.Description = "Object description";
						workWithElement.Caption = "This is the caption";
						workWithElement.NoResultsLabel = "There are no objects to show.";
						workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

						WebPanel layoutObject = new WebPanel(model);
						// The sample's own definition is read from the design-system package by
						// qualified name and type and imported into a fresh panel that serves as
						// the grid's layout object.
						ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutObject);
						workWithElement.PreviewLayoutObject = new LayoutObject(layoutObject);

						// A boolean check-box variable named Selected is added to the panel for
						// the grid preview.
						Variable variable = webPanel.Variables.Add("Selected");
						variable.Type = eDBType.BOOLEAN;
						variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Check_box);

						workWithElement.Actions = new ActionsElement();
						// Actions come from the shared static set; each one except Insert also
						// gets a bitmap variable named after it, e.g. Update and Delete.
						foreach (string actionName in availableActions)
						{
							ActionElement action = workWithElement.Actions.AddAction(actionName);
							instance.CopyPropertiesFromSettings(action, workWithElement);
							if (actionName != "Insert")
							{
								webPanel.Variables.Add(actionName).Type = eDBType.BITMAP;
							}
						}

						// This domain serves as the BasedOn of both filter attributes below.
						Domain domain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

						workWithElement.Attributes = new AttributesElement(model);
						workWithElement.Attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
						workWithElement.Attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
						workWithElement.Attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;

						// The rows-per-page variable is created only when page options are
						// configured, and its control values are derived from those options.
						if (!string.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
						{
							Variable rowsPerPageVariable = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
							rowsPerPageVariable.Type = eDBType.NUMERIC;
							rowsPerPageVariable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit);
							rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
						}

						// Five sample columns, each based on a temporary domain, so the grid shows
						// numeric, text, date, boolean and date-time cells.
						List<(string Id, string Description, Domain Domain)> availableGridVariables = new List<(string Id, string Description, Domain Domain)>()
						{
							("FirstColumn", "Id", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric)),
							("SecondColumn", "Last Name", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Varchar)),
							("ThirdColumn", "BirthDate", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Date)),
							("CustomerIsLocal", "Is Local", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Boolean)),
							("CustomerAddedDate", "Added", GetTmpDomain(LayoutPreviewProvider.DomainTypes.DateTime))
						};
						foreach (var variableAttribute in availableGridVariables)
						{
							VariableElement attribute = workWithElement.Attributes.AddVariable(variableAttribute.Id);
							attribute.Description = variableAttribute.Description;
							attribute.UseInWorkWith = true;
							attribute.BasedOn = variableAttribute.Domain;
							attribute.AllowRuntimeColumnSelection = true;

							webPanel.Variables.Add(variableAttribute.Id).DomainBasedOn = variableAttribute.Domain;

							// Each column also gets a boolean visibility variable; Substring(1)
							// drops the first character of the name the helper returns.
							Variable columnVariable = webPanel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(variableAttribute.Id).Substring(1));
							columnVariable.Type = eDBType.BOOLEAN;
						}

						workWithElement.Filter = new FilterElement();
						workWithElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

						FilterAttributeElement filterAtt = workWithElement.Filter.AddFilterAttribute("Name");
						filterAtt.BasedOn = domain;
						filterAtt.Description = Strings.SplitCamelCase(filterAtt.Name);
						filterAtt.FilterType = "Standard";
						// The standard Name filter has a condition on &FirstColumn and a character
						// variable named after the filter.
						filterAtt.Condition = "&FirstColumn like '%';";
						filterAtt.NoSkip = false;
						webPanel.Variables.Add(filterAtt.Name).Type = eDBType.CHARACTER;

						filterAtt = workWithElement.Filter.AddFilterAttribute("Age");
						filterAtt.BasedOn = domain;
						filterAtt.Description = Strings.SplitCamelCase(filterAtt.Name);
						filterAtt.FilterType = "NumericRange";
						filterAtt.NoSkip = true;
						// A numeric range filter needs two numeric variables, the From and To
						// names derived from the filter name.
						webPanel.Variables.Add(Conditions.GetFromVariable(filterAtt.Name)).Type = eDBType.NUMERIC;
						webPanel.Variables.Add(Conditions.GetToVariable(filterAtt.Name)).Type = eDBType.NUMERIC;

						// The helper turns the configured work-with element into the form markup
						// returned for the grid case.
						sampleContent = new LayoutPreviewHelper(webPanel).ApplyWebFormTransformations(new WorkWithObject(model, workWithElement), instance);
						break;
					}
				case LanviRa.Utils.Constants.LayoutType_Enum.EntityManager:
					{
						// The caption is given with its quotes included, as a quoted string value.
						entityManager.CaptionValue = "\"Valor\"";
						entityManager.ComponentsUIGeneration = "DefinedInComponents";
						GeneralElement general = entityManager.Components.AddComponents().AddGeneral("Preview");
						general.Code = "General";
						general.TitleValue = "Component title";

						sampleContent = new EntityManagerPreviewHelper(webPanel).ApplyWebFormTransformations(new EntityManagerObject(model, entityManager), instance);
						break;
					}
				case LanviRa.Utils.Constants.LayoutType_Enum.Tabular:
					{
						// Components are distributed as a table, and the General component allows
						// update and delete and gets standard actions, so the tabular form shows
						// its mode controls.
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

						// Seven sample fields cover every temporary domain type, including
						// character and long varchar, which the grid does not use.
						List<(string Id, string Description, Domain Domain)> availableFormVariables = new List<(string Id, string Description, Domain Domain)>()
						{
							("CustomerId", "Id", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric)),
							("CustomerFirstName", "First Name", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Character)),
							("CustomerLastName", "Last Name", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Varchar)),
							("CustomerBirthDate", "BirthDate", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Date)),
							("CustomerIsLocal", "Is Local", GetTmpDomain(LayoutPreviewProvider.DomainTypes.Boolean)),
							("CustomerComments", "Comments", GetTmpDomain(LayoutPreviewProvider.DomainTypes.LongVarchar)),
							("CustomerAddedDate", "Added", GetTmpDomain(LayoutPreviewProvider.DomainTypes.DateTime))
						};
						foreach (var availableFormVariable in availableFormVariables)
						{
							VariableInFormSectionElement customerIdAttribute = general.Attributes.AddVariableInFormSection(availableFormVariable.Id);
							customerIdAttribute.Description = availableFormVariable.Description;
							customerIdAttribute.BasedOn = availableFormVariable.Domain;

							// Each field also needs a panel variable on the same domain, so the
							// generated controls have something to bind to.
							webPanel.Variables.Add(availableFormVariable.Id).DomainBasedOn = availableFormVariable.Domain;
						}

						sampleContent = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, general), instance);
						break;
					}
				default:
					throw new Exception("Hay macana!!");
			}

			return sampleContent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string TmpDomainName(DomainTypes type)
		{
			// The name is a fixed prefix plus the enum member's name, e.g. Numeric gives
			// "K2BT_tmpNumeric"; DropTmpDomains relies on the same mapping.
			return "K2BT_tmp" + type.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Domain GetTmpDomain(LayoutPreviewProvider.DomainTypes type)
		{
			// An existing domain with this name is reused, so repeated previews don't create
			// duplicates.
			Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain != null)
			{
				return domain;
			}

			domain = new Domain(Context.Model);
			domain.Name = TmpDomainName(type);
			// Each type gets a fixed length (and decimals for date-time). A type without a case
			// returns null before Save, leaving the caller's BasedOn null.
			switch (type)
			{
				case DomainTypes.Numeric:
				{
					domain.Type = eDBType.NUMERIC;
					domain.Length = 10;
					break;
				}

				case DomainTypes.Character:
				{
					domain.Type = eDBType.CHARACTER;
					domain.Length = 20;
					break;
				}

				case DomainTypes.Varchar:
				{
					domain.Type = eDBType.VARCHAR;
					domain.Length = 20;
					break;
				}

				case DomainTypes.Date:
				{
					domain.Type = eDBType.DATE;
					domain.Length = 10;
					break;
				}
				case DomainTypes.DateTime:
				{
					domain.Type = eDBType.DATETIME;
					domain.Length = 10;
					domain.Decimals = 2;
					break;
				}
				case DomainTypes.Boolean:
				{
					domain.Type = eDBType.BOOLEAN;
					break;
				}
				case DomainTypes.LongVarchar:
				{
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				}
				default:
				{
					return null;
				}
			}

			// Saving puts the domain in the model, so later calls find it by name and
			// DropTmpDomains can delete it.
			domain.Save();
			return domain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			// Deletion goes by name for every enum member, including ones for which no domain was
			// ever created.
			foreach (LayoutPreviewProvider.DomainTypes domainType in Enum.GetValues(typeof(LayoutPreviewProvider.DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, LayoutPreviewProvider.TmpDomainName(domainType));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddAction(string actionName)
		{
			// The set is static, so adding an action changes grid previews for every provider
			// instance.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}

		/// <summary>
		/// Static and initialised once per process; changes persist until removed and are not
		/// synchronised between threads.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string>()
		{
			"Insert",
			"Update",
			"Delete"
		};
	}
}
