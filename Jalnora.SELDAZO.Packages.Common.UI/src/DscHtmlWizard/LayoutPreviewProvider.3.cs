/*
 * Builds an HTML preview of a sample web panel for a design-system layout. GetSampleHtml asks
 * GetSampleContent to rebuild the sample as a new WebPanel. That panel's form comes from a
 * throwaway pattern instance, shaped by the sample's layout type. For each sample component that
 * has a panel and a matching placeholder, it generates that panel the same way and splices its
 * main table over the placeholder, then renders the result with GetHtmlBody. AddGeneralHeader,
 * AddSubWorkWithHeader and AddGridElements fill the pattern elements with fixed sample actions,
 * columns, filters and matching variables, using temporary domains that GetTmpDomain creates on
 * first use and DropTmpDomains deletes.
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
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class LayoutPreviewProvider : BasePreviewProvider
	{
		/// <summary>
		/// Static, so every provider instance shares this set; AddAction and RemoveAction on any
		/// instance change the actions that later grid previews add in AddGridElements.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

		public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
		{
			string webPanelHtml;

			KBModel previewModel = sampleWebPanel.Model;
			XmlDocument document = new XmlDocument();
			// Generates the host panel's form XML; SampleComponents is passed so an EntityManager
			// layout can check whether a SubWW component is present.
			document.LoadXml(
				GetSampleContent(sampleWebPanel, SampleComponents, previewModel, ReadOnlyVariableInGeneral, out WebPanel webPanel));

			foreach (var component in SampleComponents)
			{
				// Components without a panel have nothing to splice in and are skipped.
				if (component.Item2 == null)
				{
					continue;
				}

				// Finds the placeholder control whose name is derived from the component name;
				// when none exists, the component is silently ignored.
				XmlNode componentNode = document.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(component.Item1) + "']");

				if (componentNode != null)
				{
					XmlDocument componentDoc = new XmlDocument();
					// Each component panel is generated on its own, with no components of its own,
					// against the same model as the host.
					string componentXml = GetSampleContent(component.Item2, null, previewModel, ReadOnlyVariableInGeneral, out WebPanel componentWebPanel);
					componentDoc.LoadXml(componentXml);

					XmlNode mainTable = componentDoc.SelectSingleNode("//table[@controlName='MainTable']");
					if (mainTable != null)
					{
						// Must run before ImportNode, because the import makes a deep copy and
						// later edits to mainTable would not reach the host document.
						FixWebComponentXml(component.Item2.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), mainTable);

						XmlNode parentNode = componentNode.ParentNode;
						var importedNode = document.ImportNode(mainTable, true);
						// The component's main table takes the placeholder's exact position among
						// its siblings.
						parentNode.ReplaceChild(importedNode, componentNode);

						// Brings the component panel's variables into the host panel alongside the
						// imported table.
						Variables.Copy(((KBObject)componentWebPanel).Parts.Get<VariablesPart>(), webPanel.Variables);
						// The form is rewritten after every splice, so with several components the
						// content grows one replacement at a time.
						webPanel.WebForm.EditableContent = document.InnerXml;

						try
						{
							// Reads the content back so that any exception raised while handling
							// the spliced XML is caught here rather than during rendering.
							_ = webPanel.WebForm.EditableContent;
						}
						catch (Exception ex)
						{
							// The message is XML-escaped before being embedded, so characters such
							// as < or & in it cannot break the returned body.
							return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + System.Security.SecurityElement.Escape(ex.Message) + "</div></body>";
						}

					}

				}
			}

			webPanelHtml = GetHtmlBody(webPanel, style, styleName, colorVariant, null);
			return webPanelHtml;
		}

		/// <summary>
		/// Strips wrapper and error-viewer markup from a component's main table before it is
		/// imported into the host form.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			// For general-object components, descends through a leading row, then a leading cell,
			// then the first child, so the following check applies to the inner content rather
			// than the outer table.
			if (layoutType == LayoutType_Enum.GeneralObject)
			{
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
				{
					// Only the local reference moves; the node still belongs to the caller's
					// mainTable, so a removal below still changes it.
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
			// Drops the first child when it is a row and the query finds an errorviewer; the query
			// begins with //, so XPath evaluates it against the whole owning document.
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
			{
				webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}

		/// <summary>
		/// Returns the generated form XML and, through webPanel, a fresh panel holding the sample's
		/// module, name, variables and the same XML. sampleObject and model must be a KBObject that
		/// is also a PropertiesObject, and a KBModel; other types fail at the casts.
		/// </summary>
		private static string GetSampleContent(
			object sampleObject,
			IEnumerable<(string Name, WebPanel Part)> sampleComponents,
			object model,
			bool? readOnlyVariableInGeneral,
			out WebPanel webPanel)
		{
			webPanel = new WebPanel((KBModel)model) { Module = ((KBObject)sampleObject).Module, Name = ((KBObject)sampleObject).Name };
			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			// The original form is copied first, so preview helpers that take webPanel start from
			// the sample's own layout.
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;
			string pageContent;

			// The layout type chooses one of four branches below; any other value throws.
			LayoutType_Enum layout = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// An entity-services pattern instance parented to the new panel, named after it plus
			// "Preview", with a dummy transaction acting as the entity being previewed.
			PatternInstance esInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid);
			esInstance.Name = webPanel.Name + "Preview";
			esInstance.Parent = webPanel;
			GarroTixInstance es = new GarroTixInstance(esInstance);
			TransactionElement transaction = es.AddTransaction();
			transaction.Transaction = new Transaction((KBModel)model) { Name = "DummyPreviewTransaction" };

			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;

			// Sample customer fields for the form section; only the GeneralObject branch reads
			// this list.
			IEnumerable<(string Name, string Description, ElementRelativePositionEnum Position, Domain Domain, string ThemeClass)> attributes =
						new List<(string Name, string Description, ElementRelativePositionEnum Position, Domain Domain, string ThemeClass)>()
						{
							("CustomerId", "Id", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
							("CustomerFirstName", "First Name", ElementRelativePositionEnum.Right, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
							("CustomerLastName", "Last Name", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
							("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
							("CustomerAddedDate", "Added", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
							("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Right, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
							("CustomerComments", "Comments", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn"),
						};

			EntityManagerElement es_element = transaction.AddEntityManager();
			es_element.CaptionValue = "\"Valor\"";
			es_element.ComponentsUIGeneration = "DefinedInComponents";
			es_element.Components.ComponentDistribution = "Cards";
			var components = es_element.Components;
			components.Code = "Components";
			components.ComponentDistribution = "Cards";

			switch (layout)
			{
				case LayoutType_Enum.Grid:

					// Grid layout: a work-with grid whose layout is loaded from the design-system
					// export, filled with sample columns and actions.
					WorkWithElement workWithComponent = transaction.AddWorkWith();
					workWithComponent.Description = "Object description";
					workWithComponent.NoResultsLabel = "There are no objects to show.";
					workWithComponent.PageCount = workWithComponent.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					WebPanel layoutPreview = new WebPanel((KBModel)model);
					// As in the SubGrid branch, a missing export object yields an inline error body
					// instead of an exception.
					XmlNode xml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					// A missing export entry is logged and turned into a red inline error body;
					// the break still leads to that body being written into the web form below.
					if (xml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						pageContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}
					// Loads the exported object into a separate panel used only as the grid's
					// preview layout.
					ImportExport.ImportInObject(xml.OuterXml, layoutPreview);
					workWithComponent.PreviewLayoutObject = new LayoutObject(layoutPreview);

					workWithComponent.Attributes = new AttributesElement((KBModel)model);
					AddGridElements(webPanel, es, workWithComponent);

					WorkWithObject wwObject = new WorkWithObject((KBModel)model, workWithComponent);

					WorkWithPreviewHelper wwPreviewHelper = new WorkWithPreviewHelper(webPanel);
					pageContent = wwPreviewHelper.ApplyWebFormTransformations(wwObject, es);
					break;

				case LayoutType_Enum.SubGrid:
					// SubGrid layout: the same export lookup as Grid, but the grid is a sub
					// work-with component added under the entity manager.
					SubWorkWithElement subWorkWithComponent = AddSubWorkWithHeader(es_element, model);
					WebPanel subLayoutPreview = new WebPanel((KBModel)model);
					XmlNode subXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (subXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						pageContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
					}
					else
					{
						ImportExport.ImportInObject(subXml.OuterXml, subLayoutPreview);
						subWorkWithComponent.PreviewLayoutObject = new LayoutObject(subLayoutPreview);
						subWorkWithComponent.Attributes = new AttributesElement();
						// Unlike the Grid branch, the layout panel's variables are copied into the
						// host panel before the sample grid variables are added.
						Variables.Copy(subLayoutPreview.Variables, webPanel.Variables);
						AddGridElements(webPanel, es, subWorkWithComponent);

						// Renumbers every variable in order from 100, so three variables get Ids
						// 100, 101 and 102.
						int variableId = 100;
						foreach (Variable previewVariable in webPanel.Variables.Variables)
						{
							previewVariable.Id = variableId++;
						}

						SubWorkWithPreviewHelper subWwPreviewHelper = new SubWorkWithPreviewHelper(webPanel);
						pageContent = subWwPreviewHelper.ApplyWebFormTransformations(new SubWorkWithObject((KBModel)model, subWorkWithComponent), es);
					}
					break;

				// GeneralObject layout: a form section with one variable per sample attribute,
				// plus update and delete modes and the standard actions.
				case LayoutType_Enum.GeneralObject:
					GeneralElement generalElement = AddGeneralHeader(components);
					generalElement.Modes.Update = true;
					generalElement.Modes.Delete = true;
					es.AddStandardActions(generalElement, true);
					generalElement.ContentInDisplayMode = "Attributes";
					generalElement.ContentInEditModes = "Attributes";
					generalElement.Attributes = new AttributesInFormSectionElement();
					foreach ((string Name, string Description, ElementRelativePositionEnum Position, Domain Domain, string ThemeClass) attr in attributes)
					{
						VariableInFormSectionElement variableInFormSection = generalElement.Attributes.AddVariableInFormSection(attr.Name);
						variableInFormSection.Description = attr.Description;
						variableInFormSection.BasedOn = attr.Domain;
						variableInFormSection.ElementRelativePosition = attr.Position;
						variableInFormSection.ThemeClass = attr.ThemeClass;
						// A null setting leaves each variable's ReadOnly value as created; true or
						// false is applied to every attribute.
						if (readOnlyVariableInGeneral != null)
						{
							variableInFormSection.ReadOnly = (bool)readOnlyVariableInGeneral;
						}
						// Each form-section variable needs a panel variable of the same name,
						// typed by the same temporary domain.
						Variables.GetOrCreate(attr.Name, webPanel.Variables).DomainBasedOn = attr.Domain;
					}

					// Default responsive sizes are computed from the section items, then passed
					// through their string form so the converter can build the typed value.
					string attributeResponsiveSizes = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (KBModel)model).ToString();
					generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(attributeResponsiveSizes);

					GeneralObject campoGeneral = new GeneralObject((KBModel)model, generalElement);

					GeneralPreviewHelper wwPreviewHelper2 = new GeneralPreviewHelper(webPanel);
					pageContent = wwPreviewHelper2.ApplyWebFormTransformations(campoGeneral, es);
					break;

				case LayoutType_Enum.EntityManager:
					(string, WebPanel) subWorkWithSample = default;
					// Looks for a sample component coded "SubWW"; only the returned flag is used
					// here.
					bool hasSubWorkWith = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithSample);
					if (hasSubWorkWith)
					{
						// When present, the sub work-with is added before the general component,
						// and the preview helper is told about it.
						SubWorkWithElement subWorkWithHeader = AddSubWorkWithHeader(es_element, model);
					}
					GeneralElement generalHeader = AddGeneralHeader(components);

					EntityManagerPreviewHelper ww = new EntityManagerPreviewHelper(webPanel, hasSubWorkWith);
					pageContent = ww.ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, es_element), es);
					break;

				default:
					// Reached for any layout value without a branch; the exception propagates out
					// of GetSampleHtml.
					throw new Exception($"Unexpected component layout object type '{layout}'.");
			}

			// Whatever branch ran, including the export-missing error bodies, its output becomes
			// the panel's form and the return value.
			webPanel.WebForm.EditableContent = pageContent;

			return pageContent;
		}


		/// <summary>
		/// Adds a general component coded "General" with three bottom-placed sample buttons: main,
		/// standard and minimal action styles.
		/// </summary>
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			GeneralElement generalHeader = (GeneralElement)((ComponentsElement)componentsElement).AddGeneral("Preview");
			generalHeader.Code = "General";
			generalHeader.Description = "Form";
			generalHeader.Actions = new ActionsElement();

			ActionElement actionPrimary = new ActionElement("Primary");
			actionPrimary.Caption = "Primary button";
			actionPrimary.Layout = "Bottom";
			actionPrimary.ButtonClass = "LanviRaButton_MainAction";
			generalHeader.Actions.Add(actionPrimary);

			actionPrimary = new ActionElement("Secondary");
			actionPrimary.Caption = "Secondary button";
			actionPrimary.Layout = "Bottom";
			actionPrimary.ButtonClass = "Button_Standard";
			generalHeader.Actions.Add(actionPrimary);

			actionPrimary = new ActionElement("Tertiary");
			actionPrimary.Caption = "Tertiary button";
			actionPrimary.Layout = "Bottom";
			actionPrimary.ButtonClass = "LanviRaButton_MinimalAction";
			generalHeader.Actions.Add(actionPrimary);
			return generalHeader;
		}

		/// <summary>
		/// Adds a sub work-with component whose Code "SubWW" matches the code looked up in the
		/// EntityManager branch, tied to an unsaved dummy related transaction.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			SubWorkWithElement subWorkWithHeader = (SubWorkWithElement)((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWorkWithHeader.Description = "Grid";
			subWorkWithHeader.NoResultsLabel = "There are no objects to show.";
			subWorkWithHeader.PageCount = subWorkWithHeader.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWithHeader.RelatedTransaction = new Transaction((KBModel)model) { Name = "DummyRelatedTransaction" };
			subWorkWithHeader.Code = "SubWW";
			return subWorkWithHeader;
		}

		/// <summary>
		/// Fills a grid element with sample actions, columns, filters and settings, and creates a
		/// panel variable for each control the generated form refers to. gridElement must also
		/// implement IGarroTixInstanceElement and IK2BESComponent, or the casts fail.
		/// </summary>
		private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			GarroTixInstance gridInstance = (GarroTixInstance)((IGarroTixInstanceElement)gridElement).Instance;
			IK2BESComponent gridComponent = (IK2BESComponent)gridElement;
			Variable variable;

			// Replaces any existing actions so repeated calls do not accumulate them.
			gridComponent.Actions = new ActionsElement();

			foreach (var e in availableActions)
			{
				// Each shared action takes its defaults from the pattern settings for this grid.
				var action = (ActionElement)gridComponent.Actions.AddAction(e);
				esInstance.CopyPropertiesFromSettings(action, gridElement);

				variable = Variables.GetOrCreate(e, webPanel.Variables);
				// Insert gets a character variable; every other action, such as Update and Delete,
				// gets a bitmap variable.
				if (e == "Insert")
				{
					variable.Type = eDBType.CHARACTER;
				}
				else
				{
					variable.Type = eDBType.BITMAP;
				}
			}

			// Two extra in-grid actions, both forced into the overflow menu.
			variable = Variables.GetOrCreate("Action1", webPanel.Variables);
			variable.Type = eDBType.CHARACTER;
			ActionElement gridAction = (ActionElement)gridComponent.Actions.AddAction(variable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			variable = Variables.GetOrCreate("Action2", webPanel.Variables);
			variable.Type = eDBType.CHARACTER;
			gridAction = (ActionElement)gridComponent.Actions.AddAction(variable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			// Five sample columns; each gets a grid variable, a panel variable typed by a
			// temporary domain, and a boolean visibility variable named by CommonVariable.
			foreach ((string Name, string Description, Domain Domain) in
				new List<(string Name, string Description, Domain Domain)>()
				{
					("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
					("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
					("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
					("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
					("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
				})
			{
				var element = gridElement.Attributes.AddVariable(Name);
				element.Description = Description;
				element.UseInWorkWith = true;
				element.BasedOn = Domain;
				element.AllowRuntimeColumnSelection = true;

				variable = Variables.GetOrCreate(Name, webPanel.Variables);
				variable.DomainBasedOn = Domain;

				variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(Name), webPanel.Variables);
				variable.Type = eDBType.BOOLEAN;
			}


			// Checkbox variable for row selection.
			variable = Variables.GetOrCreate("Selected", webPanel.Variables);
			variable.Type = eDBType.BOOLEAN;
			variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

			gridElement.Attributes.AllowRuntimeColumnSelection = gridInstance.Settings.Grid.AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = gridInstance.Settings.Grid.PageDefaultOptions;
			gridElement.Attributes.Page = gridInstance.Settings.Grid.WorkWithGrid.Page;

			// The rows-per-page combo box is created only when the settings define page options;
			// blank or whitespace options mean no such variable.
			if (!string.IsNullOrWhiteSpace(gridInstance.Settings.Grid.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
				variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridInstance.Settings.Grid.PageDefaultOptions));
			}

			gridElement.Filter = new FilterElement();
			gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement filterAttribute = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
			// The description is the split camel-case form of the name, so "Name" stays "Name".
			string filterName = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.Description = filterName;
			filterAttribute.FilterType = "Standard";
			// Standard filter with a fixed condition on the first column variable.
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.Left;

			variable = Variables.GetOrCreate(filterAttribute.Name, webPanel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

			filterAttribute = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterName = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.Description = filterName;
			filterAttribute.FilterType = "NumericRange";
			// Range filter placed left when the grid instance name contains "Vertical", otherwise
			// right.
			filterAttribute.ElementRelativePosition = gridInstance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Left : ElementRelativePositionEnum.Right;

			// A range filter needs two variables, named by the Conditions helper from the filter
			// name, both typed by the numeric domain.
			variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttribute.Name), webPanel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

			variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttribute.Name), webPanel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
		}

		/// <summary>
		/// Each value name becomes part of a domain name, so renaming or adding a value changes
		/// which domains GetTmpDomain creates and DropTmpDomains deletes.
		/// </summary>
		private enum DomainTypes { Numeric, Character, Varchar, DateTime, LongVarchar, Date, Boolean }
		private static string TmpDomainName(DomainTypes type) => "K2BT_tmp" + type;

		/// <summary>
		/// Returns the temporary domain for the type, creating and saving it in the current model
		/// only when no domain of that name exists, so later calls reuse it. For Numeric the name
		/// is "K2BT_tmpNumeric" with length 10.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain atributo = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (atributo == null)
			{
				atributo = new Domain(Context.Model);
				atributo.Name = TmpDomainName(type);
				switch (type)
				{
					case DomainTypes.Numeric:
						atributo.Type = eDBType.NUMERIC;
						atributo.Length = 10;
						break;
					case DomainTypes.Character:
						atributo.Type = eDBType.CHARACTER;
						atributo.Length = 20;
						break;
					case DomainTypes.Varchar:
						atributo.Type = eDBType.VARCHAR;
						atributo.Length = 20;
						break;
					case DomainTypes.DateTime:
						atributo.Type = eDBType.DATETIME;
						atributo.Length = 10;
						atributo.Decimals = 2;
						break;
					case DomainTypes.LongVarchar:
						atributo.Type = eDBType.LONGVARCHAR;
						atributo.Length = 239;
						break;
					case DomainTypes.Date:
						atributo.Type = eDBType.DATE;
						atributo.Length = 10;
						break;
					case DomainTypes.Boolean:
						atributo.Type = eDBType.BOOLEAN;
						break;
					// Reached only for a value outside the enum; nothing is created or saved.
					default:
						return null;
				}
				atributo.Save();
			}
			return atributo;
		}

		/// <summary>
		/// Deletes every temporary domain by name, one per enum value, whether or not it was ever
		/// created.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		/// <summary>
		/// Adds to the shared static set, so the action appears in every later grid preview from
		/// any instance; a name already present is ignored.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removes from the shared static set for all instances; an absent name is ignored.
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
