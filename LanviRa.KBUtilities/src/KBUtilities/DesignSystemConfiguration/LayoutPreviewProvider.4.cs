/*
 * Builds HTML previews of sample web panels for a design-system configuration. GetSampleHtml
 * builds the sample through GetSampleContent, which creates a throwaway panel and pattern instance
 * configured by the sample's layout type, then produces form XML through a preview helper. Each
 * component panel is built the same way, and its main table is spliced into its placeholder in the
 * parent form, with its variables merged into the parent panel. Temporary domains are created on
 * demand in the context model and reused by name until DropTmpDomains deletes them. The static
 * action set is shared by all instances and read by AddGridElements whenever a grid is built.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Artech.Udm.Framework;
using LanviRa.KBUtilities;
using LanviRa.Utils;
using static LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
	public partial class LayoutPreviewProvider : BasePreviewProvider
	{
		/// <summary>
		/// Returns GetHtmlBody of tmpPanel, the panel built for the sample itself. If a merged form
		/// raises an exception when read back, the method returns an inline red error body at once,
		/// and any remaining components are not processed.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
		{
			KBModel model = sampleWebPanel.Model;
			XmlDocument previewXml = new XmlDocument();
			WebPanel tmpPanel;
			// tmpPanel receives the built parent panel; every component form and its variables are
			// merged into it, and it is the panel finally rendered.
			previewXml.LoadXml(GetSampleContent(sampleWebPanel, SampleComponents, model, this.ReadOnlyVariableInGeneral, out tmpPanel));

			// An entry is skipped silently if its panel is null, if no matching placeholder exists
			// in the parent form, or if its own form has no MainTable table; the placeholder then
			// stays as generated.
			foreach ((string controlName, WebPanel component) in this.SampleComponents)
			{
				if (component!=null)
				{
					// The placeholder is located by the control name derived from the component's
					// name, so the parent's generated form must use that same naming for the
					// splice to happen.
					XmlNode existingComponentNode = previewXml.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(controlName) + "']");
					if (existingComponentNode != null)
					{
						XmlDocument componentXml = new XmlDocument();
						string componentContent;
						WebPanel componentPanel;

						// Only one level of nesting is spliced: the component is built with null
						// sample components, and its result is not searched for further
						// placeholders.
						componentContent = GetSampleContent(component, null, model, this.ReadOnlyVariableInGeneral, out componentPanel);
						componentXml.LoadXml(componentContent);
						XmlNode componentWebFormNode = componentXml.SelectSingleNode("//table[@controlName='MainTable']");

						if (componentWebFormNode != null)
						{
							// The component's own layout type, not the parent's, decides how far
							// FixWebComponentXml descends before trimming.
							LayoutType_Enum innerLayoutType = component.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
							FixWebComponentXml(innerLayoutType, componentWebFormNode);
							XmlNode componentPlaceholder = existingComponentNode.ParentNode;
							// ImportNode with deep set to true copies the table and all its
							// descendants into previewXml's document; a node taken directly from
							// componentXml belongs to another document and would be rejected by
							// ReplaceChild.
							componentPlaceholder.ReplaceChild(previewXml.ImportNode(componentWebFormNode, true), existingComponentNode);
							// Variables referenced by the component form must exist in the parent
							// panel, so they are copied before the merged XML is written back.
							LanviRa.Utils.Variables.Copy(componentPanel.Parts.Get<VariablesPart>(), tmpPanel.Variables);
							((WebFormPart)tmpPanel.WebForm).EditableContent = previewXml.InnerXml;
							try
							{
								// The content is read back only to surface any exception it
								// raises; the value is discarded, and the message is escaped
								// before it is placed in HTML.
								string editableContent = ((WebFormPart)tmpPanel.WebForm).EditableContent;
							}
							catch (Exception ex)
							{
								return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
							}
						}
					}
				}
			}

			return GetHtmlBody(tmpPanel, style, styleName, colorVariant, null);
		}

		/// <summary>
		/// For tabular layouts, walks down from the MainTable node through a leading row, then a
		/// leading cell, then to the first child whatever its name; each step moves only if its
		/// child exists. For example, a table whose first child is not a row goes straight to the
		/// cell check. Other layouts work on the table node itself.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			// Dig down
			if (layoutType == LayoutType_Enum.Tabular)
			{
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
				{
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

			// Remove error viewer if for some reason it's there
			if (webComponentXml.ChildNodes.Count > 0)
			{
				XmlNode firstChild = webComponentXml.ChildNodes[0];
				// The //errorviewer path searches from the document root, not just inside
				// firstChild, so the first row is removed whenever the document contains any
				// errorviewer node.
				if (firstChild.Name == "row" && firstChild.SelectSingleNode("//errorviewer") != null)
				{
					firstChild.ParentNode.RemoveChild(firstChild);
				}
			}
		}

		/// <summary>
		/// Copies the sample object's name, module, variables and form into a new WebPanel,
		/// attaches a temporary Entity Services instance to it with a dummy transaction, and
		/// produces form content for the layout set in LanviRa_LayoutType. Any other layout
		/// throws. The built panel is returned through webPanel with its form set to the returned
		/// content.
		/// </summary>
		private static string GetSampleContent(object sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
		{
			webPanel = new WebPanel((KBModel)model);

			webPanel.Module = ((KBObject)sampleObject).Module;
			((Entity)webPanel).Name = ((Entity)sampleObject).Name;

			LanviRa.Utils.Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), ((WebPanel)webPanel).Variables);
			((WebFormPart)((WebPanel)webPanel).WebForm).EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

			// The layout is read from the sample object, not from the new panel, and selects which
			// branch below builds the form.
			LayoutType_Enum layout = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The pattern instance is named after the panel with Preview appended and parented to
			// it; for example, a panel named Sample gives SamplePreview.
			PatternInstance entityServicesInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid);
			((Entity)entityServicesInstance).Name = ((Entity)webPanel).Name + "Preview";
			((KBObject)entityServicesInstance).Parent = (KBObject)(WebPanel)webPanel;

			GarroTixInstance esInstance = new GarroTixInstance(entityServicesInstance);

			// Every branch below attaches its view, directly or through the entity manager, to
			// this single dummy transaction element.
			TransactionElement transactionElement = esInstance.AddTransaction();
			transactionElement.Transaction = new Transaction((KBModel)model);
			((Entity)((TransactionElement)transactionElement).Transaction).Name = "DummyPreviewTransaction";
			((TransactionElement)transactionElement).AllowEventSubscription = true;
			((TransactionElement)transactionElement).AllowUserComments = true;

			// Every branch that does not throw assigns newContent, including the not-found paths,
			// before it is written to the panel form.
			string newContent;

			// Domains used by the views and variables.

			IEnumerable<(string attName, string description, ElementRelativePositionEnum position, Domain domain, string themeClass)> availableVariables = new List<(string attName, string description, ElementRelativePositionEnum position, Domain domain, string themeClass)> {
				( "CustomerId", "Id", ElementRelativePositionEnum.SameRow, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn" ), 
				( "CustomerFirstName", "First Name", ElementRelativePositionEnum.NewRow, GetTmpDomain(DomainTypes.Character), "Attribute_Trn" ), 
				( "CustomerLastName", "Last Name", ElementRelativePositionEnum.SameRow, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn" ), 
				( "CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.SameRow, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate" ), 
				( "CustomerAddedDate", "Added", ElementRelativePositionEnum.SameRow, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime" ), 
				( "CustomerIsLocal", "Is Local", ElementRelativePositionEnum.NewRow, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn" ), 
				( "CustomerComments", "Comments", ElementRelativePositionEnum.SameRow, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn" )
			};

			#region Entity Manager
			
			// The entity manager and its components element are created for every layout. Only the
			// SubWW, Tabular and Card branches attach views to them; the WorkWith view goes
			// directly on the transaction element.
			EntityManagerElement emBasicView = transactionElement.AddEntityManager();
			emBasicView.CaptionValue = "\"Valor\"";
			emBasicView.ComponentsUIGeneration = "DefinedInComponents";
			emBasicView.Components.ComponentDistribution = "Cards";

			ComponentsElement componentsElement = emBasicView.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Cards";
			#endregion

			#region WorkWith view
			// The layout object comes from the design-system Xpz entry that has the same qualified
			// name and type as the built panel. That entry is imported into a fresh panel, which
			// becomes the preview layout.
			if (layout == LayoutType_Enum.WorkWithDevices)
			{
				WorkWithElement wwView = transactionElement.AddWorkWith();
				wwView.Description = "Object description";
				wwView.NoResultsLabel = "There are no objects to show.";
				// Page count and grid-settings generation come from the instance settings and the
				// general settings, not from fixed preview values.
				wwView.PageCount = wwView.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
				wwView.GenerateGridSettings = SELDAZOGeneralSettings.Instance.GenerateGridSettings;

				WebPanel tableAsPanel = new WebPanel((KBModel)model);

				XmlNode xmlNode = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(((KBObject)webPanel).QualifiedNameString), ((Entity)webPanel).Type);
				if (xmlNode != null)
				{
					ImportExport.ImportInObject(xmlNode.OuterXml, tableAsPanel);
					wwView.PreviewLayoutObject = new LayoutObject(tableAsPanel);
					wwView.Attributes = new AttributesElement((KBModel)model);

					AddGridElements(webPanel, esInstance, wwView);

					WorkWithObject workWithObject = new WorkWithObject((KBModel)model, wwView);
					newContent = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(workWithObject, esInstance);
				}
				else
				{
					newContent = ObjectNotFoundInXpz(webPanel);
				}
			}
			#endregion

			#region SubWW view
			else if (layout == LayoutType_Enum.SubWorkWithDevices)
			{
				// Here the SubWW view is added under the entity manager's components, the same
				// place the Card branch adds it.
				SubWorkWithElement subWWView = AddSubWorkWithHeader(emBasicView, model);

				WebPanel tableAsPanel = new WebPanel((KBModel)model);

				XmlNode xmlNode = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(((KBObject)webPanel).QualifiedNameString), ((Entity)webPanel).Type);
				if (xmlNode != null)
				{
					ImportExport.ImportInObject(xmlNode.OuterXml, tableAsPanel);
					subWWView.PreviewLayoutObject = new LayoutObject(tableAsPanel);
					subWWView.Attributes = new AttributesElement();

					// Unlike the WorkWith branch, the imported panel's variables are copied into
					// the built panel before the grid variables are added, so the imported
					// layout's variables are present too.
					LanviRa.Utils.Variables.Copy(tableAsPanel.Variables, ((WebPanel)webPanel).Variables);
					AddGridElements(webPanel, esInstance, subWWView);

					// Renumbers every variable of the built panel with consecutive Ids starting at
					// 100; for example, three variables get 100, 101 and 102, replacing the Ids
					// left by copying and creation.
					int varId = 100;
					foreach (Variable variable in ((WebPanel)webPanel).Variables.Variables)
					{
						variable.Id = varId++;
					}

					var helper = new SubWorkWithPreviewHelper(webPanel);
					newContent = helper.ApplyWebFormTransformations(new SubWorkWithObject((KBModel)model, subWWView), esInstance);
				}
				else
				{
					newContent = ObjectNotFoundInXpz(webPanel);
				}
			}
			#endregion

			#region General view
			else if (layout == LayoutType_Enum.Tabular)
			{
				// The general view is filled from the fixed availableVariables list. Each entry
				// becomes a form-section variable and a same-named panel variable on the same
				// temporary domain.
				GeneralElement generalElement = AddGeneralHeader(((ComponentsElement)componentsElement));
				((GeneralElement)generalElement).Modes.Update = true;
				((GeneralElement)generalElement).Modes.Delete = true;

				esInstance.AddStandardActions(generalElement, true);

				generalElement.ContentInDisplayMode = "Attributes";
				generalElement.ContentInEditModes = "Attributes";

				generalElement.Attributes = new AttributesInFormSectionElement();

				foreach (var attribute in availableVariables)
				{
					var variablePreview = generalElement.Attributes.AddVariableInFormSection(attribute.attName);

					variablePreview.Description = attribute.description;
					variablePreview.BasedOn = attribute.domain;
					variablePreview.ElementRelativePosition = attribute.position;
					variablePreview.ThemeClass = attribute.themeClass;
					// When readOnlyVariableInGeneral is null, each variable's ReadOnly stays as
					// AddVariableInFormSection set it.
					if (readOnlyVariableInGeneral.HasValue)
					{
						variablePreview.ReadOnly = readOnlyVariableInGeneral.Value;
					}

					LanviRa.Utils.Variables.GetOrCreate(attribute.attName, webPanel.Variables).DomainBasedOn = attribute.domain;
				}

				// Default responsive sizes are computed from the variables just added, turned into
				// a string and parsed back through the converter into the section's
				// ResponsiveSizes.
				String generalColumns = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (KBModel)model).ToString();

				generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(generalColumns);

				newContent = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject((KBModel)model, generalElement), esInstance);
			}
			#endregion

			#region entity Manager view
			else if (layout == LayoutType_Enum.Card)
			{
				(string, WebPanel) subWorkWithComponent = default;
				// SubWW is the code AddSubWorkWithHeader assigns, so a Card preview gets a grid
				// header only when HasComponentByCode reports it among the supplied components.
				bool hasSubWorkWithObject = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);
				if (hasSubWorkWithObject)
				{
					AddSubWorkWithHeader(emBasicView, model);
				}

				AddGeneralHeader(((ComponentsElement)componentsElement));

				var helper = new EntityManagerPreviewHelper(webPanel, hasSubWorkWithObject);

				newContent = helper.ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, emBasicView), esInstance);
			}
			#endregion
			else
			{
				// Any layout other than the four handled above ends the build with an exception,
				// and GetSampleHtml does not catch it.
				throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layout));
			}

			((WebFormPart)((WebPanel)webPanel).WebForm).EditableContent = newContent;

			return newContent;
		}


		/// <summary>
		/// Logs the missing object as an internal error and returns a red inline body, so the
		/// preview shows the message instead of failing.
		/// </summary>
		private static string ObjectNotFoundInXpz(object webPanel)
		{
			string message = String.Concat("Object ", ((KBObject)webPanel).QualifiedNameString, " not found in '", DesignSystemCfg.Xpz.FullXpzFileName, "'.");

			LanviRa.Utils.SELDAZOOutput.InternalError(message);
			return "<body><div style=\"color:red; border: red 1px solid\">" + message + "</div></body>";
		}

		/// <summary>
		/// Adds the Preview general view with code General and three bottom buttons, each with its
		/// own button class. The Tabular branch then sets its modes and attributes; the Card branch
		/// uses it as created.
		/// </summary>
		private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
		{
			GeneralElement generalView = componentsElement.AddGeneral("Preview");

			generalView.Code = "General";
			generalView.Description = "Form";
			generalView.Actions = new ActionsElement();

			ActionElement action = new ActionElement("Primary");
			action.Caption = "Primary button";
			action.Layout = "Bottom";
			action.ButtonClass = "LanviRaButton_MainAction";
			generalView.Actions.Add(action);

			action = new ActionElement("Secondary");
			action.Caption = "Secondary button";
			action.Layout = "Bottom";
			action.ButtonClass = "Button_Standard";
			generalView.Actions.Add(action);

			action = new ActionElement("Tertiary");
			action.Caption = "Tertiary button";
			action.Layout = "Bottom";
			action.ButtonClass = "LanviRaButton_MinimalAction";
			generalView.Actions.Add(action);

			return generalView;
		}

		/// <summary>
		/// The SubWW code set here is the one the Card branch looks up. The related transaction is
		/// created in memory and given a fixed name.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, object model)
		{
			SubWorkWithElement subWWView = entityManagerElement.Components.AddSubWorkWith();

			subWWView.Description = "Grid";
			subWWView.NoResultsLabel = "There are no objects to show.";
			subWWView.PageCount = subWWView.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWWView.RelatedTransaction = new Transaction((KBModel)model);
			subWWView.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWWView.Code = "SubWW";
			return subWWView;
		}

		/// <summary>
		/// Fills a grid view with actions, columns, a selection checkbox and filters, and creates a
		/// matching panel variable for each element the generated form references. Actions come
		/// from the shared availableActions set, so any change made through AddAction or
		/// RemoveAction affects every grid built afterwards.
		/// </summary>
		private static void AddGridElements(object webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			Variable actionVariable;

			gridElement.Actions = new ActionsElement();
			foreach (string availableAction in availableActions)
			{
				ActionElement metaAction = gridElement.Actions.AddAction(availableAction);
				esInstance.CopyPropertiesFromSettings(metaAction, gridElement);
				actionVariable = LanviRa.Utils.Variables.GetOrCreate(availableAction, ((WebPanel)webPanel).Variables);
				// Insert gets a character variable and every other action a bitmap variable; with
				// the default set, for example, Update and Delete are bitmaps.
				actionVariable.Type = ((availableAction == "Insert") ? eDBType.CHARACTER : eDBType.BITMAP);
			}

			// Two extra actions, Action1 and Action2, are placed in the grid with character
			// variables and are always moved to the overflow menu.
			actionVariable = LanviRa.Utils.Variables.GetOrCreate("Action1", ((WebPanel)webPanel).Variables);
			actionVariable.Type = eDBType.CHARACTER;
			ActionElement gridAction = gridElement.Actions.AddAction(actionVariable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			actionVariable = LanviRa.Utils.Variables.GetOrCreate("Action2", ((WebPanel)webPanel).Variables);
			actionVariable.Type = eDBType.CHARACTER;
			gridAction = gridElement.Actions.AddAction(actionVariable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			IEnumerable<(string varName, string title, Domain type)> availableAttributes = new List<(string varName, string title, Domain type)>
			  {
				("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
				 ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
				 ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)) };
			// Each column gets its variable on a temporary domain plus a boolean visibility
			// variable named by CommonVariable, so the five columns yield ten variables.
			foreach ((string varName, string title, Domain type) valueTuple in availableAttributes)
			{
				var attributeElement = gridElement.Attributes.AddVariable(valueTuple.varName);
				attributeElement.Description = valueTuple.title;
				attributeElement.UseInWorkWith = true;
				attributeElement.BasedOn = valueTuple.type;
				attributeElement.AllowRuntimeColumnSelection = true;
				Variable attributeVariable = LanviRa.Utils.Variables.GetOrCreate(valueTuple.varName, ((WebPanel)webPanel).Variables);
				attributeVariable.DomainBasedOn = valueTuple.type;
				var isVisibleVariableName = CommonVariable.GetIsVisibleVariableNameForVariable(valueTuple.varName);
				Variable isVisibleVariable = LanviRa.Utils.Variables.GetOrCreate(isVisibleVariableName, ((WebPanel)webPanel).Variables);
				isVisibleVariable.Type = eDBType.BOOLEAN;
			}

			Variable selectedVariable = LanviRa.Utils.Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
			selectedVariable.Type = eDBType.BOOLEAN;
			selectedVariable.SetPropertyValue("ControlType", ControlType_Enum.CheckBox);

			// Paging options are copied from the instance's grid settings. The rows-per-page combo
			// variable is created only when the default page options string is not blank, and its
			// values are derived from that string.
			gridElement.Attributes.AllowRuntimeColumnSelection = ((SettingsGridElement)gridElement.Instance.Settings.Grid).AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = ((SettingsGridElement)gridElement.Instance.Settings.Grid).PageDefaultOptions;
			gridElement.Attributes.Page = ((SettingsWWGridElement)gridElement.Instance.Settings.Grid.WorkWithGrid).Page;
			if (!string.IsNullOrWhiteSpace(((SettingsGridElement)gridElement.Instance.Settings.Grid).PageDefaultOptions))
			{
				actionVariable = LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
				actionVariable.Type = eDBType.NUMERIC;
				actionVariable.SetPropertyValue("ControlType", ControlType_Enum.ComboBox);
				actionVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(((SettingsGridElement)gridElement.Instance.Settings.Grid).PageDefaultOptions));
			}

			gridElement.Filter = new FilterElement();
			((FilterElement)gridElement.Filter).IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

			// The Name filter is a standard filter on the character domain, with a fixed condition
			// against the FirstColumn variable.
			FilterAttributeElement filterAttribute = gridElement.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.SameRow;
			actionVariable = LanviRa.Utils.Variables.GetOrCreate(filterAttribute.Name, ((WebPanel)webPanel).Variables);
			actionVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;

			filterAttribute = gridElement.Filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			// The Age range filter stays on the same row only when the instance name contains
			// Vertical. It gets separate from and to variables, both on the numeric domain.
			filterAttribute.ElementRelativePosition = ((gridElement.Instance.Name.Contains("Vertical")) ? ElementRelativePositionEnum.SameRow : ElementRelativePositionEnum.NewRow);
			actionVariable = LanviRa.Utils.Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
			actionVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;
			actionVariable = LanviRa.Utils.Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
			actionVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;
		}

		#region Domains
		/// <summary>
		/// Builds the temporary domain name from the enum member name; for example, Numeric gives
		/// K2BT_tmpNumeric.
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}
		/// <summary>
		/// Returns the existing domain with that name from Context.Model, or creates, configures
		/// and saves one, which later calls then find. An existing domain is returned as found,
		/// even if its type or length differ from the cases below. An unhandled type returns null
		/// without saving anything.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			KBModel model = Context.Model;
			Domain domain = Domain.Get(model, new QualifiedName(TmpDomainName(type)));

			if (domain == null)
			{
				domain = new Domain(model);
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
					case DomainTypes.LongVarchar:
						domain.Type = eDBType.LONGVARCHAR;
						domain.Length = 239;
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
						return null;
				}

				domain.Save();
			}

			return domain;
		}

		/// <summary>
		/// Deletes the temporary domain name for every member of DomainTypes from the context
		/// model, whether or not that domain was ever created.
		/// </summary>
		public void DropTmpDomains()
		{
			KBModel model = Context.Model;

			foreach (DomainTypes type in System.Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(model, typeof(Jalnora.Genexus.Common.Objects.Domain).GUID, TmpDomainName(type));
			}
		}
		#endregion

		/// <summary>
		/// The action set starts with Insert, Update and Delete and is static, so AddAction and
		/// RemoveAction on any instance change it for all instances.
		/// </summary>
		static LayoutPreviewProvider()
		{
			availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
		}

		/// <summary>
		/// Adding a name that is already present does nothing; each action appears in the set once.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removing a name that is not present does nothing.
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
