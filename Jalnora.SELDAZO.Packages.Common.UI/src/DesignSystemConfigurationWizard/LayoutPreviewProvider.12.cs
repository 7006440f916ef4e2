/*
 * Renders an HTML preview of a layout sample object. The sample is wrapped in a throwaway web
 * panel, a pattern instance is built for the kind named by the sample's layout type property, and
 * the result is rendered with a theme. GetSampleHtml renders the sample this way. When
 * SampleComponent is set, it renders that too and splices the innermost content of the component's
 * main table into the sample's General component placeholder. GetSampleContent fills a dummy
 * transaction with fixed captions, columns, filters and actions, typed by temporary domains that
 * GetTmpDomain saves in the model on first use and DropTmpDomains deletes by name. The action set
 * is static, so AddAction and RemoveAction change it for every provider instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using System.Xml;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.K2B.Common.CommonElements;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils.Constants;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Returns the themed HTML body of wp once its editable content holds the final XML, either
		/// the sample alone or the sample with the component spliced in.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;
			WebPanel wp = new WebPanel(model);
			// Besides returning the transformed XML, this fills wp with the sample's name and
			// variables plus every variable the preview adds.
			string innerXml = GetSampleContent(sampleObject, model, wp);

			if (SampleComponent != null)
			{
				WebPanel componentWebPanel = new WebPanel(model);
				string toApply = GetSampleContent(SampleComponent, model, componentWebPanel);
				XmlDocument htmlBody = new XmlDocument();
				htmlBody.LoadXml(toApply);

				// Descends from the main table to its first row, then to that row's first cell,
				// then to the cell's first child. The row and cell steps happen only when the
				// first child has that name. The last step takes any first child. For
				// table/row/cell/div this ends at the div; a childless table stays as the table
				// itself.
				XmlNode mainTable = htmlBody.SelectSingleNode("//table[@controlName='MainTable']");
				if (mainTable != null)
				{
					if (mainTable.ChildNodes.Count > 0 && mainTable.ChildNodes[0].Name == "row")
					{
						mainTable = mainTable.ChildNodes[0];
					}
					if (mainTable.ChildNodes.Count > 0 && mainTable.ChildNodes[0].Name == "cell")
					{
						mainTable = mainTable.ChildNodes[0];
					}
					if (mainTable.ChildNodes.Count > 0)
					{
						mainTable = mainTable.ChildNodes[0];
					}

					// Reloading the same XmlDocument instance with the sample XML keeps
					// mainTable's owner document equal to the target's, so ReplaceChild can insert
					// it without importing it first.
					htmlBody.LoadXml(innerXml);
					// The placeholder name comes from the component code "General", the same code
					// GetSampleContent assigns to its General elements.
					XmlNode canvas = htmlBody.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent("General") + "']");
					// Without a placeholder the component is dropped: innerXml is unchanged and no
					// component variables are copied.
					if (canvas != null)
					{
						canvas.ParentNode.ReplaceChild(mainTable, canvas);
						innerXml = htmlBody.InnerXml;
						// The spliced markup came from the component's web panel, so its variables
						// are copied into wp as well.
						Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), wp.Variables);
					}
				}
			}

			wp.WebForm.EditableContent = innerXml;
			return GetHtmlBody(wp, theme, themeName, null);
		}

		/// <summary>
		/// The arguments are typed object and cast, so anything other than a KBObject, a KBModel
		/// and a WebPanel throws InvalidCastException. The method mutates webPanel and returns the
		/// XML produced by the layout-specific preview helper.
		/// </summary>
		private static string GetSampleContent(object sampleObject, object model, object webPanel)
		{
			string result = null;
			KBObject sample = (KBObject)sampleObject;
			WebPanel previewWebPanel = (WebPanel)webPanel;
			List<Tuple<string, string, Domain>> vars = null;
			GeneralElement general = null;

			previewWebPanel.Name = sample.Name;
			Variables.Copy(sample.Parts.Get<VariablesPart>(), previewWebPanel.Variables);
			previewWebPanel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;

			PatternInstance patternInstance = new PatternInstance((KBModel)model,
																	Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
			// A sample named Customer yields a pattern instance named CustomerPreview, parented to
			// the preview web panel.
			patternInstance.Name = previewWebPanel.Name + "Preview";
			patternInstance.Parent = previewWebPanel;
			var main = new GarroTixInstance(patternInstance);

			TransactionElement transaction = main.AddTransaction();
			transaction.Transaction = new Transaction((KBModel)model);
			transaction.Transaction.Name = "DummyPreviewTransaction";
			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;

			// sampleObject must also be a PropertiesObject; its LanviRa_LayoutType value selects
			// one of the three branches below.
			var layoutType = ((Jalnora.Common.Properties.PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
			// The entity manager is added for every layout type, but only the EntityManager and
			// General branches configure it.
			EntityManagerElement entityManager = transaction.AddEntityManager();

			switch (layoutType)
			{
				case LayoutType_Enum.WorkWith:
					WorkWithElement workWithElement = transaction.AddWorkWith();
					workWithElement.Description = "Object description";
					workWithElement.Caption = "This is the caption";
					workWithElement.NoResultsLabel = "There are no objects to show.";
					// Paging values are taken from the instance's grid settings rather than fixed
					// here.
					workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

					WebPanel layoutWebPanel = new WebPanel((KBModel)model);
					// The layout web panel is imported from the design system's stored XML by the
					// sample's qualified name and type, so it is a separate object from the
					// sample.
					ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(sample.QualifiedName.ToString(), sample.Type).OuterXml, layoutWebPanel);
					workWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);

					// Boolean checkbox variable named Selected.
					Variable desourceType = previewWebPanel.Variables.Add("Selected");
					desourceType.Type = eDBType.BOOLEAN;
					desourceType.SetPropertyValue(Jalnora.Genexus.Common.Properties.ATT.ControlType, Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

					workWithElement.Actions = new ActionsElement();
					// Enumerates the shared static set, so actions added or removed through
					// AddAction and RemoveAction appear here. Only Insert also gets a bitmap
					// variable of the same name.
					foreach (string availableAction in availableActions)
					{
						ActionElement action = workWithElement.Actions.AddAction(availableAction);
						main.CopyPropertiesFromSettings(action, workWithElement);

						if (availableAction == "Insert")
						{
							previewWebPanel.Variables.Add(availableAction).Type = eDBType.BITMAP;
						}
					}

					Domain phoneDomain = Domain.Get((KBModel)model, new QualifiedName("GeneXus.Phone"));

					AttributesElement attributes = workWithElement.Attributes = new AttributesElement((KBModel)model);
					attributes.AllowRuntimeColumnSelection = workWithElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
					attributes.PageOptions = workWithElement.Instance.Settings.Grid.PageDefaultOptions;
					attributes.Page = workWithElement.Instance.Settings.Grid.WorkWithGrid.Page;

					// The rows-per-page combo variable exists only when the grid's page default
					// options are non-blank, and its values derive from those options.
					if (!string.IsNullOrWhiteSpace(workWithElement.Instance.Settings.Grid.PageDefaultOptions))
					{
						Variable var1 = previewWebPanel.Variables.Add("GridSettingsRowsPerPageVariable");
						var1.Type = eDBType.NUMERIC;
						var1.SetPropertyValue(Jalnora.Genexus.Common.Properties.ATT.ControlType, Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Combo);
						var1.SetPropertyValue(Jalnora.Genexus.Common.Properties.ATT.ControlValues, CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWithElement.Instance.Settings.Grid.PageDefaultOptions));
					}

					vars = new List<Tuple<string, string, Domain>>()
												{
													new Tuple<string, string, Domain>("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
													new Tuple<string, string, Domain>("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
													new Tuple<string, string, Domain>("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
													new Tuple<string, string, Domain>("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
													new Tuple<string, string, Domain>("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
												};

					// Each column produces a grid variable, a web panel variable with the same
					// domain, and a boolean visibility variable. That last variable is named by
					// GetIsVisibleVariableNameForVariable with its first character removed.
					foreach (var var in vars)
					{
						GarmeLin.GarroTix.VariableElement element = attributes.AddVariable(var.Item1);
						element.Description = var.Item2;
						element.UseInWorkWith = true;
						element.BasedOn = var.Item3;
						element.AllowRuntimeColumnSelection = true;

						var lVariables = previewWebPanel.Variables;
						lVariables.Add(var.Item1).DomainBasedOn = var.Item3;
						lVariables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(var.Item1).Substring(1)).Type = eDBType.BOOLEAN;
					}

					// Adds two filters, both based on the GeneXus.Phone domain. Name is a standard
					// filter with a character variable. Age is a numeric range backed by from and
					// to numeric variables.
					FilterElement filter = workWithElement.Filter = new FilterElement();
					filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;
					FilterAttributeElement filterAttribute = filter.AddFilterAttribute("Name");
					filterAttribute.BasedOn = phoneDomain;
					filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
					filterAttribute.FilterType = "Standard";
					filterAttribute.Condition = "&FirstColumn like '%';";
					filterAttribute.NoSkip = false;
					previewWebPanel.Variables.Add(filterAttribute.Name).Type = eDBType.CHARACTER;
					filterAttribute = filter.AddFilterAttribute("Age");
					filterAttribute.BasedOn = phoneDomain;
					filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
					filterAttribute.FilterType = "NumericRange";
					filterAttribute.NoSkip = true;
					previewWebPanel.Variables.Add(Conditions.GetFromVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;
					previewWebPanel.Variables.Add(Conditions.GetToVariable(filterAttribute.Name)).Type = eDBType.NUMERIC;

					WorkWithObject ocontent = new WorkWithObject((KBModel)model, workWithElement);
					result = new LayoutPreviewHelper(previewWebPanel).ApplyWebFormTransformations(ocontent, main);
					break;

				case LayoutType_Enum.EntityManager:
					// The caption value is a quoted string literal, not plain text.
					entityManager.CaptionValue = "\"Valor\"";
					entityManager.ComponentsUIGeneration = "DefinedInComponents";

					general = entityManager.Components.AddComponents().AddGeneral("Preview");
					general.Code = "General";
					general.TitleValue = "Component title";

					result = new EntityManagerPreviewHelper(previewWebPanel).ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, entityManager), main);
					break;

				case LayoutType_Enum.General:
					// The General preview lays components out as a table, enables update and
					// delete modes with standard actions, and shows the same attributes in display
					// and edit modes.
					var components = entityManager.Components.AddComponents();
					components.ComponentDistribution = "Table";
					general = components.AddGeneral("Preview");
					general.Code = "General";
					general.TitleValue = "Component title";
					general.Modes.Update = true;
					general.Modes.Delete = true;
					main.AddStandardActions(general, true);
					general.ContentInDisplayMode = "Attributes";
					general.ContentInEditModes = "Attributes";
					general.Attributes = new AttributesInFormSectionElement();

					vars = new List<Tuple<string, string, Domain>>()
												{
													new Tuple<string, string, Domain>("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)),
													new Tuple<string, string, Domain>("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)),
													new Tuple<string, string, Domain>("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
													new Tuple<string, string, Domain>("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)),
													new Tuple<string, string, Domain>("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
													new Tuple<string, string, Domain>("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)),
													new Tuple<string, string, Domain>("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
												};

					// Each form attribute gets a matching web panel variable with the same
					// temporary domain.
					foreach (var var in vars)
					{
						VariableInFormSectionElement element = general.Attributes.AddVariableInFormSection(var.Item1);
						element.Description = var.Item2;
						element.BasedOn = var.Item3;

						previewWebPanel.Variables.Add(var.Item1).DomainBasedOn = var.Item3;
					}

					result = new GeneralPreviewHelper(previewWebPanel).ApplyWebFormTransformations(new GeneralObject((KBModel)model, general), main);
					break;

				// Any other layout type aborts the preview with an exception.
				default:
					throw new System.Exception("Hay macana!!");
			}

			return result;
		}

		/// <summary>
		/// Static and shared by every provider instance; the WorkWith preview builds one action per
		/// entry.
		/// </summary>
		private static readonly HashSet<string> availableActions = new HashSet<string>() { "Insert", 
																						   "Update", 
																						   "Delete" };

		/// <summary>
		/// For example, DomainTypes.Numeric gives "K2BT_tmpNumeric".
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Looks the domain up by name in Context.Model, not in the model passed to
		/// GetSampleContent, and returns it if found. Otherwise it creates, types and saves a new
		/// one. Lengths are 20 for Character and Varchar, 239 for LongVarchar, and 10 for Numeric
		/// and Date. Boolean and DateTime get no length. Unlisted types return null without saving.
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
				case DomainTypes.Boolean:
					domain.Type = eDBType.BOOLEAN;
					break;
				case DomainTypes.Character:
					domain.Type = eDBType.CHARACTER;
					domain.Length = 20;
					break;
				case DomainTypes.Varchar:
					domain.Type = eDBType.VARCHAR;
					domain.Length = 20;
					break;
				case DomainTypes.LongVarchar:
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				case DomainTypes.Numeric:
					domain.Type = eDBType.NUMERIC;
					domain.Length = 10;
					break;
				case DomainTypes.DateTime:
					domain.Type = eDBType.DATE_TIME;
					break;
				case DomainTypes.Date:
					domain.Type = eDBType.DATE;
					domain.Length = 10;
					break;
				default:
					return null;
			}

			domain.Save();
			return domain;
		}

		/// <summary>
		/// Issues a delete by name for every DomainTypes value, including any that GetTmpDomain
		/// never creates.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		/// <summary>
		/// Changes the static set, so later WorkWith previews from all providers include the
		/// action. Adding a name already present has no effect.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removing Insert also stops the preview from adding the Insert bitmap variable.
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
