/*
 * Produces an HTML preview of a sample web panel styled with a design-system style. GetSampleHtml
 * asks GetSampleContent to rebuild the sample as a fresh in-memory web panel. A layout type
 * property on the sample selects a pattern element (grid, list, card form or entity manager),
 * which is filled with placeholder variables, actions and filters and turned into form XML by a
 * preview helper. Each sample component with its own web panel is built the same way, and its main
 * table replaces its placeholder node in the host form. Placeholder variables are typed through
 * temporary domains that GetTmpDomain creates and saves in the current model and DropTmpDomains
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
	public class LayoutPreviewProvider : BasePreviewProvider
	{
		/// <summary>
		/// Each value maps to one temporary domain name and type in GetTmpDomain, and
		/// DropTmpDomains deletes one domain per value, so a new member also needs a case in
		/// GetTmpDomain.
		/// </summary>
		enum DomainTypes
		{
			Numeric,
			Varchar,
			Date,
			Boolean,
			Character,
			DateTime,
			LongVarchar
		}

		/// <summary>
		/// The host form is built once with every sample component, and then each component's form
		/// is merged into it. The final GetHtmlBody call therefore sees the host panel's variables
		/// and a form with all components inlined. It returns a red error body instead if reading
		/// back a merged form throws.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
		{
			var model = sampleWebPanel.Model;
			XmlDocument doc = new XmlDocument();

			doc.LoadXml(GetSampleContent(sampleWebPanel, this.SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanel));

			foreach (var sampleComponent in SampleComponents)
			{
				// Components without a web panel keep whatever the host build produced for their
				// placeholder.
				if (sampleComponent.Item2 != null)
				{
					// The placeholder is found by the control name that
					// ControlNames.ComponentWebComponent derives from the component's code; if no
					// node matches, nothing is merged for that component.
					XmlNode nodeWebComponent = doc.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent(sampleComponent.Item1)}']");

					if (nodeWebComponent != null)
					{
						XmlDocument errorDocument = new XmlDocument();

						// The component is built on its own, with no nested components, into a
						// separate panel whose variables are copied to the host below.
						errorDocument.LoadXml(GetSampleContent(sampleComponent.Item2, null, model, ReadOnlyVariableInGeneral, out WebPanel tempWebPanel));

						// Only the component's MainTable is carried over; if its form has none,
						// the placeholder stays as it is.
						XmlNode tableWebComponent = errorDocument.SelectSingleNode("//table[@controlName='MainTable']");

						if (tableWebComponent != null)
						{
							// The layout type is read from the component's own object, because
							// card components need their wrapper rows and cells walked before
							// cleanup.
							FixWebComponentXml(sampleComponent.Item2.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), tableWebComponent);
							// ImportNode with a deep copy is needed because the table belongs to
							// another XmlDocument, and ReplaceChild does not accept nodes owned by
							// another document.
							nodeWebComponent.ParentNode.ReplaceChild(doc.ImportNode(tableWebComponent, true), nodeWebComponent);

							// The grafted controls refer to the component's variables, so those
							// variables are added to the host panel alongside the new form.
							Variables.Copy(tempWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
							// The whole host document is written back after each merge, so later
							// components are merged into a form that already holds earlier ones.
							webPanel.WebForm.EditableContent = doc.InnerXml;

							try
							{
								// Reading the property back is what surfaces a problem in the
								// merged form. The value is discarded, and any exception becomes
								// an escaped message in a red-bordered body, which ends the loop
								// early.
								string errorBody = webPanel.WebForm.EditableContent;
							}
							catch (Exception ex)
							{
								return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
							}
						}
					}
				}
			}

			return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
		}

		/// <summary>
		/// For card layouts it descends through a leading row, then a leading cell, then the first
		/// child, so the cleanup applies to the card's inner content. Only the local parameter is
		/// reassigned, so the caller still imports the whole table. A first child row is then
		/// removed when an errorviewer exists; the leading // makes that XPath search the whole
		/// owning document, not just that row.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LayoutType_Enum.Card)
			{
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
					webComponentXml = webComponentXml.ChildNodes[0];

				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
					webComponentXml = webComponentXml.ChildNodes[0];

				// Unlike the two steps above, this step does not check the child's name.
				if (webComponentXml.ChildNodes.Count > 0)
					webComponentXml = webComponentXml.ChildNodes[0];
			}

			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
				webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
		}

		private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
		{
			// The panel is new and unsaved and takes the sample's name and module; the caller
			// reads its variables and final form through the out parameter.
			webPanel = new WebPanel(model);
			webPanel.Module = sampleObject.Module;
			webPanel.Name = sampleObject.Name;

			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

			// This property picks the switch branch below; any value outside the four handled
			// cases throws.
			LayoutType_Enum layoutType = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The pattern instance, its dummy transaction and its entity manager exist only to
			// give the preview helpers an element tree to transform; nothing here saves them.
			PatternInstance patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid)
			{
				Name = webPanel.Name + "Preview",
				Parent = webPanel,
			};
			GarroTixInstance esInstance = new GarroTixInstance(patternInstance);

			TransactionElement esTransaction = esInstance.AddTransaction();
			esTransaction.Transaction = new Transaction(model);
			esTransaction.Transaction.Name = "DummyPreviewTransaction";

			esTransaction.AllowEventSubscription = true;
			esTransaction.AllowUserComments = true;
			string body;

			// Only the Card case reads this list. Building it still calls GetTmpDomain for all
			// seven domain types, which can create and save them in the model.
			var tempDomains = new List<(string name, string caption, ElementRelativePositionEnum layout, Domain domainBasedOn, string themeClass)>() {
				( "CustomerId"         , "Id"        , ElementRelativePositionEnum.normal, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn" ),
				( "CustomerFirstName"  , "First Name", ElementRelativePositionEnum.Break , GetTmpDomain(DomainTypes.Character), "Attribute_Trn" ),
				( "CustomerLastName"   , "Last Name" , ElementRelativePositionEnum.normal, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn" ),
				( "CustomerBirthDate"  , "BirthDate" , ElementRelativePositionEnum.normal, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate" ),
				( "CustomerAddedDate"  , "Added"     , ElementRelativePositionEnum.normal, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime" ),
				( "CustomerIsLocal"    , "Is Local"  , ElementRelativePositionEnum.Break , GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn" ),
				( "CustomerComments"   , "Comments"  , ElementRelativePositionEnum.normal, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn" ),
			};

			EntityManagerElement entityManagerElement = esTransaction.AddEntityManager();
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Cards";
			// This alias is the same Components element whose distribution was set on the line
			// above.
			ComponentsElement esComponents = entityManagerElement.Components;
			esComponents.Code = "Components";
			esComponents.ComponentDistribution = "Cards";

			switch (layoutType)
			{
				case LayoutType_Enum.Grid:
					WorkWithElement wwElement = esTransaction.AddWorkWith();

					wwElement.Description = "Object description";
					wwElement.NoResultsLabel = "There are no objects to show.";

					wwElement.PageCount = wwElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					wwElement.GenerateGridSettings = K2BGeneralSettings.Instance.GenerateGridSettings;

					WebPanel tmpWorkWithWebPanel = new WebPanel(model);

					// The form layout comes from the design system's XPZ, looked up by the panel's
					// qualified name, which comes from the sample's name and module set above.
					XmlNode doc = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);
					if (doc == null)
					{
						body = ObjectNotFoundInXpz(webPanel);
					}
					else
					{
						// The XPZ definition is imported into a throwaway panel that serves only
						// as the preview layout object.
						ImportExport.ImportInObject(doc.OuterXml, tmpWorkWithWebPanel);
						wwElement.PreviewLayoutObject = new LayoutObject(tmpWorkWithWebPanel);
						wwElement.Attributes = new AttributesElement(model);

						AddGridElements(webPanel, esInstance, wwElement);

						body = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new WorkWithObject(model, wwElement), esInstance);
					}
					break;

				case LayoutType_Enum.List:
					// The sub work-with element added here also gets the code SubWW, which the
					// EntityManager case looks for among components.
					SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);

					WebPanel tmpWebPanel = new WebPanel(model);
					XmlNode xmlObject = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);
					if (xmlObject == null)
					{
						body = ObjectNotFoundInXpz(webPanel);
					}
					else
					{
						ImportExport.ImportInObject(xmlObject.OuterXml, tmpWebPanel);
						subWorkWithElement.PreviewLayoutObject = new LayoutObject(tmpWebPanel);
						subWorkWithElement.Attributes = new AttributesElement();
						// Unlike the grid case, the imported panel's variables are copied into the
						// preview panel.
						Variables.Copy(tmpWebPanel.Variables, webPanel.Variables);

						AddGridElements(webPanel, esInstance, subWorkWithElement);

						// Variables are renumbered from 100 in collection order before the
						// transform; three variables, for example, get Ids 100, 101 and 102.
						int idVariable = 100;
						foreach (Variable variable in webPanel.Variables.Variables)
							variable.Id = idVariable++;

						body = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject(model, subWorkWithElement), esInstance);
					}
					break;

				case LayoutType_Enum.Card:
					GeneralElement cardsElement = AddGeneralHeader(esComponents);
					cardsElement.Modes.Update = true;
					cardsElement.Modes.Delete = true;

					// Update and Delete are turned on just above, before the standard actions are
					// added to the card.
					esInstance.AddStandardActions(cardsElement, true);

					cardsElement.ContentInDisplayMode = "Attributes";
					cardsElement.ContentInEditModes = "Attributes";
					cardsElement.Attributes = new AttributesInFormSectionElement();

					foreach (var tempAtribute in tempDomains)
					{
						VariableInFormSectionElement formVariable = cardsElement.Attributes.AddVariableInFormSection(tempAtribute.name);
						formVariable.Description = tempAtribute.caption;
						formVariable.BasedOn = tempAtribute.domainBasedOn;
						formVariable.ElementRelativePosition = tempAtribute.layout;
						formVariable.ThemeClass = tempAtribute.themeClass;
						// When the flag is null, each field keeps its default read-only setting.
						if (readOnlyVariableInGeneral.HasValue)
							formVariable.ReadOnly = readOnlyVariableInGeneral.Value;

						// A matching panel variable is created or reused with the same domain, so
						// each generated field has a variable to bind to.
						Variables.GetOrCreate(tempAtribute.name, webPanel.Variables).DomainBasedOn = tempAtribute.domainBasedOn;
					}

					// Default responsive sizes are computed from the fields just added and
					// converted back from their string form into the typed value.
					string defaultSetting = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(cardsElement.Attributes.Items, model).ToString();
					cardsElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(defaultSetting);

					body = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, cardsElement), esInstance);
					break;

				case LayoutType_Enum.EntityManager:
					(string, WebPanel) subWorkWithComponent = default;
					// The sub work-with header is added only when a sample component has code
					// SubWW; the same flag tells the helper whether to expect it.
					bool hasSubWorkWith = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);
					if (hasSubWorkWith)
						AddSubWorkWithHeader(entityManagerElement, model);

					// The General form header is added in this case whether or not a sub work-with
					// was found.
					AddGeneralHeader(esComponents);

					body = new EntityManagerPreviewHelper(webPanel, hasSubWorkWith).ApplyWebFormTransformations(new EntityManagerObject(model, entityManagerElement), esInstance);
					break;
				default:
					throw new Exception($"Unexpected component layout object type '{layoutType}'.");
			}

			// The body is stored on the panel as well as returned, because GetSampleHtml reads and
			// rewrites webPanel's form; when the XPZ object is missing, the error body is stored
			// too.
			webPanel.WebForm.EditableContent = body;

			return body;
		}

		/// <summary>
		/// Logs the missing object through K2BOutput.InternalError and returns the same message as
		/// a red-bordered HTML body, which takes the place of a transformed form.
		/// </summary>
		private static string ObjectNotFoundInXpz(object webPanel)
		{
			var errorMessage = "Object " + ((KBObject)webPanel).QualifiedNameString + " not found in '" + DesignSystemCfg.Xpz.FullXpzFileName + "'.";

			K2BOutput.InternalError(errorMessage);

			return $"<body><div style=\"color:red; border: red 1px solid\">{errorMessage}</div></body>";
		}

		/// <summary>
		/// Adds a General element coded General to the components, with primary, secondary and
		/// tertiary buttons at the bottom, each with its own button class, so the preview shows all
		/// three button styles.
		/// </summary>
		private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
		{
			GeneralElement cardsElement = (GeneralElement)componentsElement.AddGeneral("Preview");

			cardsElement.Code = "General";
			cardsElement.Description = "Form";
			cardsElement.Actions = new ActionsElement();

			ActionElement action;

			action = new ActionElement("Primary")
			{
				Caption = "Primary button",
				Layout = "Bottom",
				ButtonClass = "LanviRaButton_MainAction"
			};
			cardsElement.Actions.Add(action);

			action = new ActionElement("Secondary")
			{
				Caption = "Secondary button",
				Layout = "Bottom",
				ButtonClass = "Button_Standard"
			};
			cardsElement.Actions.Add(action);

			action = new ActionElement("Tertiary")
			{
				Caption = "Tertiary button",
				Layout = "Bottom",
				ButtonClass = "LanviRaButton_MinimalAction"
			};
			cardsElement.Actions.Add(action);

			return cardsElement;
		}

		/// <summary>
		/// Adds a sub work-with to the entity manager's components, bound to an unsaved dummy
		/// related transaction; its code SubWW is what the EntityManager case matches in the sample
		/// components.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
		{
			SubWorkWithElement wwElement = entityManagerElement.Components.AddSubWorkWith();
			wwElement.Description = "Grid";
			wwElement.NoResultsLabel = "There are no objects to show.";
			wwElement.PageCount = wwElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

			wwElement.RelatedTransaction = new Transaction(model);
			wwElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			wwElement.Code = "SubWW";
			return wwElement;
		}

		/// <summary>
		/// Fills a grid element with actions, five sample columns, a selection checkbox, paging
		/// options and two filters. It also creates or reuses a panel variable for every element,
		/// so the transformed grid form has variables to bind to.
		/// </summary>
		private static void AddGridElements(object webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			Variable variable;

			#region Actions

			gridElement.Actions = new ActionsElement();

			// Actions come from the static availableActions set, so AddAction and RemoveAction on
			// any instance change every later grid preview; a HashSet does not define the order in
			// which they are added.
			foreach (var availableAction in availableActions)
			{
				ActionElement action;
				action = (ActionElement)gridElement.Actions.AddAction(availableAction);

				esInstance.CopyPropertiesFromSettings(action, gridElement);

				variable = Variables.GetOrCreate(availableAction, ((WebPanel)webPanel).Variables);
				// Insert gets a character variable and every other action gets a bitmap variable.
				if (availableAction.Equals("Insert"))
					variable.Type = eDBType.CHARACTER;
				else
					variable.Type = eDBType.BITMAP;
			}

			ActionElement gridAction;

			// Two extra character-typed actions are placed in the grid rows and always moved to
			// the overflow menu.
			variable = Variables.GetOrCreate("Action1", ((WebPanel)webPanel).Variables);
			variable.Type = eDBType.CHARACTER;
			gridAction = (ActionElement)gridElement.Actions.AddAction(variable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			variable = Variables.GetOrCreate("Action2", ((WebPanel)webPanel).Variables);
			variable.Type = eDBType.CHARACTER;
			gridAction = (ActionElement)gridElement.Actions.AddAction(variable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			#endregion

			#region Attributes

			var tempAtributes = new List<(string name, string caption, Domain domainBasedOn)>() {
				( "FirstColumn"         , "Id"        , Numeric() ),
				( "SecondColumn"        , "Last Name" , Varchar() ),
				( "ThirdColumn"         , "BirthDate" , Date3() ),
				( "CustomerIsLocal"     , "Is Local"  , Boolean()),
				( "CustomerAddedDate"   , "Added"     , DateTime())
			};

			foreach (var tempAtribute in tempAtributes)
			{
				// Each sample column can be chosen at runtime and is shown in the work-with grid.
				VariableElement atribute = gridElement.Attributes.AddVariable(tempAtribute.name);
				atribute.Description = tempAtribute.caption;
				atribute.UseInWorkWith = true;
				atribute.BasedOn = tempAtribute.domainBasedOn;
				atribute.AllowRuntimeColumnSelection = true;

				variable = Variables.GetOrCreate(tempAtribute.name, ((WebPanel)webPanel).Variables);
				variable.DomainBasedOn = tempAtribute.domainBasedOn;
				// Each column also gets a boolean variable, named by CommonVariable for that
				// column, that holds its visibility.
				variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(tempAtribute.name), ((WebPanel)webPanel).Variables);
				variable.Type = eDBType.BOOLEAN;
			}

			// The Selected variable is shown as a checkbox.
			variable = Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
			variable.Type = eDBType.BOOLEAN;
			variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);
			// These local functions are declared after the list that calls them, which C# allows;
			// each returns the shared temporary domain of that type.
			Domain Numeric() => GetTmpDomain(DomainTypes.Numeric);
			Domain Varchar() => GetTmpDomain(DomainTypes.Varchar);
			Domain Date3() => GetTmpDomain(DomainTypes.Date);
			Domain Boolean() => GetTmpDomain(DomainTypes.Boolean);
			Domain DateTime() => GetTmpDomain(DomainTypes.DateTime);

			gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;
			gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page;

			// A rows-per-page combo box variable is created only when the settings define
			// non-blank page options, and its values are derived from those options.
			if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
				variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
			}

			#endregion

			#region Filter

			gridElement.Filter = new FilterElement();
			gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement filterElement;
			filterElement = gridElement.Filter.AddFilterAttribute("Name");
			filterElement.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterElement.Description = Strings.SplitCamelCase(filterElement.Name);
			filterElement.FilterType = "Standard";
			// The Name filter gets a fixed condition over the FirstColumn variable.
			filterElement.Condition = "&FirstColumn like '%';";
			filterElement.ElementRelativePosition = ElementRelativePositionEnum.normal;
			variable = Variables.GetOrCreate(filterElement.Name, ((WebPanel)webPanel).Variables);
			variable.DomainBasedOn = filterElement.BasedOn as Domain;

			filterElement = gridElement.Filter.AddFilterAttribute("Age");
			filterElement.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterElement.Description = Strings.SplitCamelCase(filterElement.Name);
			filterElement.FilterType = "NumericRange";
			// The Age filter stays inline when the instance name contains Vertical, and otherwise
			// starts on a new line.
			filterElement.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.normal : ElementRelativePositionEnum.Break;
			// A numeric range filter needs separate from and to variables, both on the numeric
			// temporary domain.
			variable = Variables.GetOrCreate(Conditions.GetFromVariable(filterElement.Name), ((WebPanel)webPanel).Variables);
			variable.DomainBasedOn = filterElement.BasedOn as Domain;
			variable = Variables.GetOrCreate(Conditions.GetToVariable(filterElement.Name), ((WebPanel)webPanel).Variables);
			variable.DomainBasedOn = filterElement.BasedOn as Domain;

			#endregion
		}

		#region UTILS

		/// <summary>
		/// Appends the enum member's name to a fixed prefix, so each type maps to one domain name.
		/// </summary>
		private static string TmpDomainName(DomainTypes type) => "K2BT_tmp" + type;

		/// <summary>
		/// Returns the existing domain of that name in Context.Model if there is one. Otherwise it
		/// creates the domain, sets its type and size, and saves it in the model, so later calls
		/// and DropTmpDomains find the same object.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain != null)
				return domain;

			domain = new Domain(Context.Model);
			domain.Name = TmpDomainName(type);
			// Boolean gets no length, DateTime gets length 10 with 2 decimals, and LongVarchar
			// gets length 239.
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
				case DomainTypes.Date:
					domain.Type = eDBType.DATE;
					domain.Length = 10;
					break;
				case DomainTypes.Boolean:
					domain.Type = eDBType.BOOLEAN;
					break;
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
				// A value outside the seven cases returns null without saving anything.
				default:
					return null;
			}
			domain.Save();

			return domain;
		}

		/// <summary>
		/// Deletes the temporary domain for every DomainTypes value by name; a later GetTmpDomain
		/// call creates and saves it again.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes d in Enum.GetValues(typeof(DomainTypes)))
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(d));
		}
		#endregion

		/// <summary>
		/// Adds to the static set shared by every instance, so the action appears in all grid
		/// previews built afterwards.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
				availableActions.Add(actionName);
		}

		/// <summary>
		/// Also changes the shared static set; removing a name that is not present does nothing.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
				availableActions.Remove(actionName);
		}

		/// <summary>
		/// Static, so all instances and both grid layouts read the same set; each name becomes a
		/// grid action and a panel variable.
		/// </summary>
		static HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
	}
}
