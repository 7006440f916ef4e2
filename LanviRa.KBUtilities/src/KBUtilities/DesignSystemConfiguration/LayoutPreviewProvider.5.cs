/*
 * Builds HTML previews of design-system layout samples: a sample web panel is copied into a fresh
 * panel and wrapped in a throwaway pattern instance with a dummy transaction, and a preview helper
 * turns that instance into the web form XML. GetSampleHtml renders the main sample first. It then
 * renders each associated component the same way and grafts the component's main table into the
 * main form in place of that component's control, carrying the component's variables across.
 * GetSampleContent, AddGridElements and the header helpers share temporary domains that
 * GetTmpDomain creates and saves in Context.Model on first use and DropTmpDomains deletes. The
 * static availableActions set is shared by every instance, so AddAction and RemoveAction change
 * the grid actions of every later preview.
 */
using System;
using System.Xml;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.GarroTix.Code;
using GarmeLin.K2B.Common.CommonElements;
using LanviRa.Utils.Constants;
using ElementRelativePosition = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum;
using ComponentLayout = GarmeLin.K2B.Common.Helpers.ObjectLayout;
using ControlType = Artech.Genexus.Common.Properties.ATT.ControlType_Enum;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
	public partial class LayoutPreviewProvider : BasePreviewProvider
	{
		/// <summary>
		/// Result comes from GetHtmlBody on the panel built for the main sample, after its
		/// component placeholders have been replaced; if reading the updated form back throws, a
		/// red error div with the escaped exception message is returned instead and remaining
		/// components are not processed.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
		{
			KBModel model = sampleWebPanel.Model;
			XmlDocument xmlHtmlBody = new XmlDocument();
			// SampleComponents is passed so the EntityManager case can check for a sub-work-with
			// component; the out panel already holds this same XML as its form.
			xmlHtmlBody.LoadXml(GetSampleContent(sampleWebPanel, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanel));

			foreach ((string name, WebPanel sampleAssociated) in SampleComponents)
			{
				// A component without a sample panel is skipped, leaving its placeholder control
				// in the form.
				if (sampleAssociated == null)
					continue;

				// The placeholder is found by the control name ComponentWebComponent derives from
				// the component name; when none matches, nothing is replaced for this component.
				XmlNode controlToReplace = xmlHtmlBody.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(name) + "']");
				if (controlToReplace != null)
				{
					XmlDocument xmlHtmlBody2 = new XmlDocument();
					// Components are rendered with no components of their own, so only one level
					// of nesting is expanded.
					string temp = GetSampleContent(sampleAssociated, null, model, ReadOnlyVariableInGeneral, out WebPanel sampleAssociatedWebPanel);
					xmlHtmlBody2.LoadXml(temp);
					// Only the component's MainTable is grafted; if it is missing the placeholder
					// stays.
					XmlNode tableElement = xmlHtmlBody2.SelectSingleNode("//table[@controlName='MainTable']");
					if (tableElement != null)
					{
						// Trimming must happen before ImportNode below, because the import copies
						// the subtree and later edits to tableElement would not reach xmlHtmlBody.
						FixWebComponentXml(sampleAssociated.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), tableElement);
						XmlNode parentNode = controlToReplace.ParentNode;
						// The node belongs to xmlHtmlBody2, so it is deep-imported into
						// xmlHtmlBody first; ReplaceChild with a node owned by another document
						// throws.
						parentNode.ReplaceChild(xmlHtmlBody.ImportNode(tableElement, true), controlToReplace);

						// The grafted controls refer to the component's variables, so those are
						// copied into the main panel that GetHtmlBody renders.
						Variables.Copy(sampleAssociatedWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);

						// Reassigned after every replacement, so the form always reflects all
						// components grafted so far.
						webPanel.WebForm.EditableContent = xmlHtmlBody.InnerXml;

						try
						{
							// Reading the property back acts as the validation step: any exception
							// raised here is turned into the error HTML below.
							string _ = webPanel.WebForm.EditableContent;
						}
						catch (Exception ex)
						{
							return
								"<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " +
								System.Security.SecurityElement.Escape(ex.Message) + "</div></body>";
						}
					}
				}
			}

			return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
		}

		/// <summary>
		/// For Form layouts the node is walked down: into a leading row, then a leading cell, then
		/// unconditionally into the first child; e.g. MainTable &gt; row &gt; cell &gt; table ends
		/// on the inner table. Then, on whichever node was reached, a leading row containing an
		/// errorviewer is removed. Other layouts only get the error-viewer step on MainTable
		/// itself.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LayoutType_Enum.Form)
			{
				if (webComponentXml.ChildNodes.Count > 0 &&
					webComponentXml.ChildNodes[0].Name == "row")
					webComponentXml = webComponentXml.ChildNodes[0];

				if (webComponentXml.ChildNodes.Count > 0 &&
					webComponentXml.ChildNodes[0].Name == "cell")
					webComponentXml = webComponentXml.ChildNodes[0];

				if (webComponentXml.ChildNodes.Count > 0)
					webComponentXml = webComponentXml.ChildNodes[0];
			}

			// Remove the row that holds the error viewer
			if (webComponentXml.ChildNodes.Count > 0 &&
				webComponentXml.ChildNodes[0].Name == "row" &&
				webComponentXml.ChildNodes[0].SelectSingleNode(".//errorviewer") != null)
				webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
		}

		/// <summary>
		/// Copies the sample's variables and editable form into a new panel with the same module
		/// and name, builds a pattern instance parented to it with a dummy transaction and entity
		/// manager, then, depending on the sample's layout type, adds a work-with, sub-work-with,
		/// general or entity-manager element and lets the matching preview helper produce the form.
		/// The result is both stored in the out panel's form and returned. The object parameters
		/// are cast, so a non-KBObject sample throws.
		/// </summary>
		private static string GetSampleContent(object sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
		{
			webPanel = new WebPanel((KBModel) model);
			webPanel.Module = ((KBObject) sampleObject).Module;
			// Keeping the sample's name matters: the Xpz lookups below search by this panel's
			// qualified name.
			webPanel.Name = ((KBObject) sampleObject).Name;

			Variables.Copy((((KBObject) sampleObject).Parts).Get<Jalnora.Genexus.Common.Parts.VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = (((KBObject) sampleObject).Parts).Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;
			// The LanviRa_LayoutType property selects the switch case below; a value with no case
			// throws.
			var layoutType = ((Jalnora.Common.Properties.PropertiesObject) sampleObject).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");

			PatternInstance patternInstance = new PatternInstance((KBModel) model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;

			GarroTixInstance esInstance = new GarroTixInstance(patternInstance);

			TransactionElement esTransaction = esInstance.AddTransaction();
			esTransaction.Transaction = new Jalnora.Genexus.Common.Objects.Transaction((KBModel) model);
			esTransaction.Transaction.Name = "DummyPreviewTransaction";
			esTransaction.AllowEventSubscription = true;
			esTransaction.AllowUserComments = true;

			// Read only by the Form case, where each tuple becomes both a form-section variable
			// and a panel variable.
			IEnumerable<(string attribute, string description, ElementRelativePosition subordinated, Domain domainBasedOn, string themeClass)> attributesList = new List<(string, string, ElementRelativePosition, Domain, string)>()
			{
				("CustomerId", "Id", ElementRelativePosition.Vertical, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
				("CustomerFirstName", "First Name", ElementRelativePosition.Horizontal, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
				("CustomerLastName", "Last Name", ElementRelativePosition.Vertical, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
				("CustomerBirthDate", "BirthDate", ElementRelativePosition.Vertical, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
				("CustomerAddedDate", "Added", ElementRelativePosition.Vertical, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
				("CustomerIsLocal", "Is Local", ElementRelativePosition.Horizontal, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
				("CustomerComments", "Comments", ElementRelativePosition.Vertical, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
			};

			EntityManagerElement entityManagerElement = esTransaction.AddEntityManager();
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Cards";
			ComponentsElement componentsElement = entityManagerElement.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Cards";

			// Every case below either assigns this, replaces it with the not-found message, or
			// throws.
			string xpzLayoutContent = null;

			switch (layoutType)
			{
				case LanviRa.Utils.Constants.LayoutType_Enum.WorkWith:
					WorkWithElement workWith = esTransaction.AddWorkWith();
					workWith.Description = "Object description";
					workWith.NoResultsLabel = "There are no objects to show.";
					workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					workWith.GenerateGridSettings = K2BGeneralSettings.Instance.GenerateGridSettings;

					WebPanel gridPreviewHTMLBody = new WebPanel((KBModel) model);
					// The stored copy of the sample is looked up in the configured Xpz; null leads
					// to the not-found message instead of a rendered grid.
					XmlNode xmlPanelPreviewBody = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);

					if (xmlPanelPreviewBody != null)
					{
						// The stored copy goes into a separate panel that serves as the preview
						// layout object, while webPanel receives the transformed form.
						ImportExport.ImportInObject(xmlPanelPreviewBody.OuterXml, gridPreviewHTMLBody);

						workWith.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(gridPreviewHTMLBody);

						// A fresh attributes element is set here because AddGridElements adds its
						// columns into gridElement.Attributes.
						workWith.Attributes = new AttributesElement((KBModel) model);

						AddGridElements(webPanel, esInstance, workWith);
						GarmeLin.GarroTix.WorkWithObject workWithObject = new GarmeLin.GarroTix.WorkWithObject((KBModel) model, workWith);

						WorkWithPreviewHelper workWithPreviewHelper = new WorkWithPreviewHelper(webPanel);
						xpzLayoutContent = workWithPreviewHelper.ApplyWebFormTransformations(workWithObject, esInstance);
					}
					else
					{
						xpzLayoutContent = ObjectNotFoundInXpz(webPanel);
					}
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.SubWorkWith:
					SubWorkWithElement subWorkWith = AddSubWorkWithHeader(entityManagerElement, model);

					WebPanel subGridPreviewHTMLBody = new WebPanel((KBModel) model);
					XmlNode subXmlPanelPreviewBody = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(webPanel.QualifiedNameString), webPanel.Type);

					if (subXmlPanelPreviewBody != null)
					{
						ImportExport.ImportInObject(subXmlPanelPreviewBody.OuterXml, subGridPreviewHTMLBody);

						subWorkWith.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(subGridPreviewHTMLBody);

						subWorkWith.Attributes = new AttributesElement();

						// Unlike the WorkWith case, the imported panel's variables are also copied
						// into webPanel before AddGridElements adds more.
						Variables.Copy(subGridPreviewHTMLBody.Variables, webPanel.Variables);

						AddGridElements(webPanel, esInstance, subWorkWith);

						// Ids are reassigned after copying and GetOrCreate so every variable in
						// webPanel gets a distinct id in collection order; e.g. three variables
						// receive 100, 101 and 102.
						var index = 100;
						foreach (Variable variable in webPanel.Variables.Variables)
						{
							variable.Id = index++;
						}

						GarmeLin.GarroTix.SubWorkWithObject subWorkWithObject = new GarmeLin.GarroTix.SubWorkWithObject((KBModel) model, subWorkWith);

						SubWorkWithPreviewHelper subWorkWithPreviewHelper = new SubWorkWithPreviewHelper(webPanel);
						xpzLayoutContent = subWorkWithPreviewHelper.ApplyWebFormTransformations(subWorkWithObject, esInstance);
					}
					else
					{
						xpzLayoutContent = ObjectNotFoundInXpz(webPanel);
					}
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.Form:
					GeneralElement generalElement = AddGeneralHeader(componentsElement);

					generalElement.Modes.Update = true;
					generalElement.Modes.Delete = true;
					esInstance.AddStandardActions(generalElement, true);

					generalElement.ContentInDisplayMode = "Attributes";
					generalElement.ContentInEditModes = "Attributes";

					generalElement.Attributes = new AttributesInFormSectionElement();

					// Each tuple gives a form-section variable and a panel variable with the same
					// name and domain, so the generated controls find their variable.
					foreach ((string attribute, string description, ElementRelativePosition subordinated, Domain domainBasedOn, string themeClass)
						attribute in attributesList)
					{
						VariableInFormSectionElement variable = generalElement.Attributes.AddVariableInFormSection(attribute.attribute);
						variable.Description = attribute.description;
						variable.BasedOn = attribute.domainBasedOn;
						variable.ElementRelativePosition = attribute.subordinated;
						variable.ThemeClass = attribute.themeClass;
						// A null flag leaves each variable's ReadOnly setting untouched.
						if (readOnlyVariableInGeneral != null)
							variable.ReadOnly = readOnlyVariableInGeneral.Value;

						Variables.GetOrCreate(attribute.attribute, webPanel.Variables).DomainBasedOn = attribute.domainBasedOn;
					}

					// The default responsive sizes depend on the items just added, so this must
					// follow the loop; the value goes through its string form into the converter.
					string responsiveSizesDefaultValue = global::GarmeLin.K2B.Common.Helpers.Form.TabularWebFormHelper
						.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (KBModel) model).ToString();
					generalElement.Attributes.ResponsiveSizes =
						(K2BESResponsiveSizes) new K2BESResponsiveSizesConverter().ConvertFrom(responsiveSizesDefaultValue);

					GeneralPreviewHelper generalPreviewHelper = new GeneralPreviewHelper(webPanel);
					xpzLayoutContent = generalPreviewHelper.ApplyWebFormTransformations(new GeneralObject((KBModel) model, generalElement), esInstance);
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.EntityManager:
					// The code looked for matches the "SubWW" code AddSubWorkWithHeader assigns;
					// when found, the header is added and the helper is told to expect it.
					bool hasSubWorkWith = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", out (string, WebPanel) _);
					if (hasSubWorkWith)
						AddSubWorkWithHeader(entityManagerElement, model);

					// generalElement is the variable declared in the Form case; switch sections
					// share one scope, and its value here is freshly assigned.
					generalElement = AddGeneralHeader(componentsElement);

					EntityManagerPreviewHelper entityManagerPreviewHelper = new EntityManagerPreviewHelper(webPanel, hasSubWorkWith);
					xpzLayoutContent = entityManagerPreviewHelper.ApplyWebFormTransformations(new EntityManagerObject((KBModel) model, entityManagerElement), esInstance);
					break;
				default:
					throw new Exception($"Unexpected component layout object type '{layoutType}'.");
			}

			webPanel.WebForm.EditableContent = xpzLayoutContent;

			return xpzLayoutContent;
		}

		/// <summary>
		/// Logs the missing-object message as an internal error and returns it as a red div, so the
		/// preview shows the problem instead of failing.
		/// </summary>
		private static string ObjectNotFoundInXpz(WebPanel webPanel)
		{
			string message = "Object " + webPanel.QualifiedNameString + " not found in '" + DesignSystemCfg.Xpz.FullXpzFileName + "'.";
			K2BOutput.InternalError(message);

			return
				"<body><div style=\"color:red; border: red 1px solid\">" + message + "</div></body>";
		}

		/// <summary>
		/// Adds a general component with code "General" to the components element and gives it
		/// three bottom actions, primary, secondary and tertiary, each with its own button class;
		/// the parameter is cast, so it must be a ComponentsElement.
		/// </summary>
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			GeneralElement element = (GeneralElement) ((ComponentsElement) componentsElement).AddGeneral("Preview");
			element.Code = "General";
			element.Description = "Form";
			element.Actions = new ActionsElement();

			ActionElement action = new ActionElement("Primary");
			action.Caption = "Primary button";
			action.Layout = "Bottom";
			action.ButtonClass = "LanviRaButton_MainAction";
			element.Actions.Add(action);

			action = new ActionElement("Secondary");
			action.Caption = "Secondary button";
			action.Layout = "Bottom";
			action.ButtonClass = "Button_Standard";
			element.Actions.Add(action);

			action = new ActionElement("Tertiary");
			action.Caption = "Tertiary button";
			action.Layout = "Bottom";
			action.ButtonClass = "LanviRaButton_MinimalAction";
			element.Actions.Add(action);

			return element;
		}

		/// <summary>
		/// Adds a sub-work-with component with a dummy related transaction; its code "SubWW" is
		/// what the EntityManager case searches for in the sample components.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			SubWorkWithElement subWorkWithElement = (SubWorkWithElement) ((EntityManagerElement) entityManagerElement).Components.AddSubWorkWith();
			subWorkWithElement.Description = "Grid";
			subWorkWithElement.NoResultsLabel = "There are no objects to show.";
			subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWithElement.RelatedTransaction = new Jalnora.Genexus.Common.Objects.Transaction((KBModel) model);
			subWorkWithElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWorkWithElement.Code = "SubWW";
			return subWorkWithElement;
		}

		/// <summary>
		/// Static, so the set is shared by every provider instance and changes made through
		/// AddAction or RemoveAction persist for all later previews.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string> {"Insert", "Update", "Delete"};

		/// <summary>
		/// Fills a grid element for preview: one action per entry of availableActions, two in-grid
		/// actions kept in the overflow menu, five variable columns, a Selected checkbox, paging
		/// settings from the instance and two filters. Each element gets a matching variable in
		/// webPanel through GetOrCreate, so the generated form refers only to variables that exist.
		/// </summary>
		private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			gridElement.Actions = new ActionsElement();
			foreach (string availableAction in availableActions)
			{
				ActionElement actionElement = (ActionElement) gridElement.Actions.AddAction(availableAction);
				esInstance.CopyPropertiesFromSettings(actionElement, gridElement);
				Variable actionVariable = (Variable) Variables.GetOrCreate(availableAction, webPanel.Variables);
				// Insert gets a character variable; every other action, including ones added
				// through AddAction, gets a bitmap variable.
				if (availableAction == "Insert")
					actionVariable.Type = eDBType.CHARACTER;
				else
					actionVariable.Type = eDBType.BITMAP;
			}

			Variable inGridActionVariable = (Variable) Variables.GetOrCreate("Action1", webPanel.Variables);
			inGridActionVariable.Type = eDBType.CHARACTER;
			ActionElement inGridActionElement = (ActionElement) gridElement.Actions.AddAction(inGridActionVariable.Name);
			inGridActionElement.Layout = "InGrid";
			inGridActionElement.MoveToOverflowMenu = "Always";

			inGridActionVariable = (Variable) Variables.GetOrCreate("Action2", webPanel.Variables);
			inGridActionVariable.Type = eDBType.CHARACTER;
			inGridActionElement = (ActionElement) gridElement.Actions.AddAction(inGridActionVariable.Name);
			inGridActionElement.Layout = "InGrid";
			inGridActionElement.MoveToOverflowMenu = "Always";

			List<(string attribute, string description, Domain domain)> attributesList =
				new List<(string, string, Domain)>()
				{
					("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)), ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
					("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)), ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
					("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
				};

			foreach (var item in attributesList)
			{
				VariableElement variableElement = (VariableElement) gridElement.Attributes.AddVariable(item.attribute);
				variableElement.Description = item.description;
				variableElement.UseInWorkWith = true;
				variableElement.BasedOn = item.domain;
				variableElement.AllowRuntimeColumnSelection = true;

				Variable variable = Variables.GetOrCreate(item.attribute, webPanel.Variables);
				variable.DomainBasedOn = item.domain;

				// Each column also gets a boolean visibility variable, named by the CommonVariable
				// helper.
				Variable isVisibleVariable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(item.attribute), webPanel.Variables);
				isVisibleVariable.Type = eDBType.BOOLEAN;
			}

			Variable selectedVariable = Variables.GetOrCreate("Selected", webPanel.Variables);
			selectedVariable.Type = eDBType.BOOLEAN;
			selectedVariable.SetPropertyValue("ControlType", ControlType.CheckBox);

			// Grid settings are read from the instance the element belongs to, which may differ
			// from esInstance.
			GarroTixInstance gridInstance = (GarroTixInstance) ((IGarroTixInstanceElement) gridElement).Instance;

			gridElement.Attributes.AllowRuntimeColumnSelection = gridInstance.Settings.Grid.AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = gridInstance.Settings.Grid.PageDefaultOptions;
			gridElement.Attributes.Page = gridInstance.Settings.Grid.WorkWithGrid.Page;

			// The rows-per-page combo variable is only created when default page options are
			// configured; its values are derived from that same options string.
			if (!string.IsNullOrWhiteSpace(gridInstance.Settings.Grid.PageDefaultOptions))
			{
				Variable rowsPerPageDefaultValuesVariable = (Variable) Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				rowsPerPageDefaultValuesVariable.Type = eDBType.NUMERIC;
				rowsPerPageDefaultValuesVariable.SetPropertyValue("ControlType", ControlType.ComboBox);
				rowsPerPageDefaultValuesVariable.SetPropertyValue("ControlValues",
					CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridInstance.Settings.Grid.PageDefaultOptions));
			}

			FilterElement filter = new FilterElement();
			gridElement.Filter = filter;

			filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement filterAttributeElement = (FilterAttributeElement) filter.AddFilterAttribute("Name");
			filterAttributeElement.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
			filterAttributeElement.FilterType = "Standard";
			filterAttributeElement.Condition = "&FirstColumn like '%';";
			filterAttributeElement.ElementRelativePosition = ElementRelativePosition.Vertical;
			Variable filterVariable = Variables.GetOrCreate(filterAttributeElement.Name, webPanel.Variables);
			filterVariable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;

			filterAttributeElement = (FilterAttributeElement) filter.AddFilterAttribute("Age");
			filterAttributeElement.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
			filterAttributeElement.FilterType = "NumericRange";
			// The range filter sits vertically only when the grid instance's name contains
			// "Vertical"; otherwise it is horizontal.
			filterAttributeElement.ElementRelativePosition = gridInstance.Name.Contains("Vertical") ? ElementRelativePosition.Vertical : ElementRelativePosition.Horizontal;
			// A NumericRange filter is bound to a from-variable and a to-variable, both given the
			// same numeric domain.
			filterVariable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttributeElement.Name), webPanel.Variables);
			filterVariable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
			filterVariable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttributeElement.Name), webPanel.Variables);
			filterVariable.DomainBasedOn = filterAttributeElement.BasedOn as Domain;
		}

		/// <summary>
		/// Enum ToString yields the member name, e.g. DomainTypes.Date gives "K2BT_tmpDate".
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Deletes one domain per DomainTypes value from Context.Model; GetTmpDomain recreates any
		/// of them on its next use.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		/// <summary>
		/// Changes the static set, so the extra action appears in every later grid built by any
		/// instance.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
				availableActions.Add(actionName);
		}

		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
				availableActions.Remove(actionName);
		}

		/// <summary>
		/// Returns the saved domain with the temporary name if it exists; otherwise creates it,
		/// sets type and size by case and saves it, e.g. DateTime gets length 10 and 2 decimals,
		/// Boolean only a type. A type outside the listed cases returns null without saving.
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

			// Saving makes the domain findable by Domain.Get, so later calls reuse it instead of
			// creating duplicates.
			domain.Save();
			return domain;
		}
	}
}
