/*
 * Builds an HTML preview of a sample layout object by turning it into a temporary pattern instance
 * and running the matching preview helper over it. GetSampleHtml renders the main sample first. It
 * then renders each sample component the same way and splices that component's main table into the
 * main form, in place of the matching web component placeholder. GetSampleContent picks a
 * WorkWith, SubWorkWith, General or EntityManager build from the object's LanviRa_LayoutType
 * property. Grid actions come from the static availableActions set, which AddAction and
 * RemoveAction change for every later build. The attributes, columns and filters are typed with
 * K2BT_tmp domains, which are created on first use and removed by DropTmpDomains.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : Jalnora.SELDAZO.Common.Preview.BasePreviewProvider
	{
		/// <summary>
		/// Seeds the shared action set with the default grid actions once per process. Instances
		/// can then change it through AddAction and RemoveAction.
		/// </summary>
		static LayoutPreviewProvider()
		{
			availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
		}

		/// <summary>
		/// Splices every non-null sample component into the main form before rendering it. If the
		/// rebuilt form fails validation, an inline red error body is returned at once and any
		/// remaining components are skipped.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName, string colorVariant)
		{
			KBModel model = (KBModel)sampleObject.Model;

			XmlDocument mainXml = new XmlDocument();
			// The main sample is rendered with the component list, so an EntityManager layout can
			// tell whether a SubWW component is present. mainPreview is the temporary web panel
			// whose form and variables collect the merged result.
			mainXml.LoadXml(GetSampleContent(sampleObject, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel mainPreview));

			// A component whose placeholder is missing from the main form, or whose own render has
			// no MainTable, is skipped silently.
			foreach ((string controlName, var componentObject) in SampleComponents)
			{
				if (componentObject != null)
				{
					// Finds the placeholder node that the main layout emitted for this component's
					// control name. That node is the one later replaced by the component's table.
					XmlNode currentTable = mainXml.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(controlName) + "']");
					if (currentTable != null)
					{
						XmlDocument subXml = new XmlDocument();
						// Components are rendered with a null component list, so each one is built
						// on its own and cannot nest further components.
						var content = GetSampleContent(componentObject, null, model, ReadOnlyVariableInGeneral, out WebPanel componentPreview);
						subXml.LoadXml(content);
						XmlNode webComponentXml = subXml.SelectSingleNode("//table[@controlName='MainTable']");

						if (webComponentXml != null)
						{
							// Trims the component table according to the component's own layout
							// type before it is inserted into the main form.
							FixWebComponentXml(((PropertiesObject)componentObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), webComponentXml);

							XmlNode parent = currentTable.ParentNode;
							// The table belongs to subXml, so it has to be imported deeply into
							// mainXml before ReplaceChild can accept it in place of the
							// placeholder.
							XmlNode importedNode = mainXml.ImportNode(webComponentXml, true);
							parent.ReplaceChild(importedNode, currentTable);

							// The component's variables are merged into the main panel so the
							// spliced controls keep their variable definitions. The form is then
							// reassigned after each component, so it always holds the latest
							// merged XML.
							Variables.Copy(componentPreview.Parts.Get<VariablesPart>(), mainPreview.Variables);
							mainPreview.WebForm.EditableContent = mainXml.InnerXml;
							// Reading the content back makes the form process the XML that was
							// just assigned. An exception from that read is turned into an escaped
							// HTML error message instead of reaching the caller.
							try
							{
								_ = mainPreview.WebForm.EditableContent;
							}
							catch (Exception ex)
							{
								return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
							}
						}
					}
				}
			}

			// When no component was spliced, this renders the main sample's form exactly as
			// GetSampleContent produced it.
			return GetHtmlBody(mainPreview, style, styleName, colorVariant, null);
		}

		/// <summary>
		/// Only the local reference moves while descending, so the caller's node is changed only by
		/// removing a child row.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			// A General form wraps its content in extra levels. The reference steps through a
			// leading row, then a leading cell, then the first child, so the row check below looks
			// at the inner table.
			if (layoutType == LayoutType_Enum.GeneralForm)
			{
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}

				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}

				// Unlike the two checks above, this step takes the first child whatever its name,
				// as long as one exists.
				if (webComponentXml.ChildNodes.Count > 0)
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
			}

			// A leading row is removed only when the errorviewer lookup finds a match. Other
			// leading rows stay in the inserted table.
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
			{
				XmlNode firstRow = webComponentXml.ChildNodes[0];
				if (firstRow.SelectSingleNode("//errorviewer") != null)
				{
					firstRow.ParentNode.RemoveChild(firstRow);
				}
			}
		}

		/// <summary>
		/// Builds a throwaway web panel that copies the sample's module, name, variables and form.
		/// It wraps that panel in an EntityServices pattern instance with a dummy transaction and
		/// applies the preview helper for the layout type. The resulting form XML is stored on the
		/// panel and also returned. When the WorkWith or SubWorkWith layout is not found in the
		/// export, the returned string is an HTML error body rather than form XML. The same happens
		/// for both layout types.
		/// </summary>
		private static string GetSampleContent(object sampleObject,
			IEnumerable<(string controlName, WebPanel componentObject)> sampleComponents,
			KBModel model, bool? readOnlyVariableInGeneral,
			out WebPanel webPanel)
		{
			webPanel = new WebPanel(model);
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((KBObject)sampleObject).Name;
			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;
			// The layout type decides the switch branch below. Any value the switch does not
			// handle throws.
			LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The instance is named after the panel plus "Preview" and parented to it. This ties
			// the generated elements to the temporary panel and not to the sample object.
			var esInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid);
			((Entity)esInstance).Name = ((KBObject)webPanel).Name + "Preview";
			((KBObject)esInstance).Parent = (KBObject)webPanel;
			GarroTixInstance instance = new GarroTixInstance(esInstance);
			TransactionElement transaction = instance.AddTransaction();
			transaction.Transaction = new Transaction((KBModel)model);
			((Entity)transaction.Transaction).Name = "DummyPreviewTransaction";
			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;

			(string Name, string Description, ElementRelativePositionEnum Orientation, Domain TmpDomain, string ThemeClass)[] attributes =
			{
				("CustomerId", "Id", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
				("CustomerFirstName", "First Name", ElementRelativePositionEnum.Right, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
				("CustomerLastName", "Last Name", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
				("CustomerBirthDate", "BirthDate", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
				("CustomerAddedDate", "Added", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
				("CustomerIsLocal", "Is Local", ElementRelativePositionEnum.Right, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
				("CustomerComments", "Comments", ElementRelativePositionEnum.Left, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
			};

			// Every layout gets an entity manager whose components are laid out as cards. The
			// General and SubWorkWith headers are added to this component collection.
			EntityManagerElement entityManager = transaction.AddEntityManager();
			entityManager.CaptionValue = "\"Valor\"";
			entityManager.ComponentsUIGeneration = "DefinedInComponents";
			entityManager.Components.ComponentDistribution = "Cards";
			ComponentsElement comps = entityManager.Components;
			comps.Code = "Components";
			comps.ComponentDistribution = "Cards";

			string webForm;
			switch (layoutType)
			{
				case LayoutType_Enum.WorkWith:
					WorkWithElement workWithElement = transaction.AddWorkWith();
					workWithElement.Description = "Object description";
					workWithElement.NoResultsLabel = "There are no objects to show.";
					// The page count comes from the instance's grid settings, so the preview shows
					// the configured work-with grid size.
					workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

					WebPanel layoutWebPanel = new WebPanel(model);
					// The WorkWith layout itself is loaded from the Design System Configuration
					// export by the panel's qualified name and type. It is imported into a
					// separate web panel that serves as the preview layout object.
					XmlNode layoutWorkWithXml = DesignSystemCfg.Xpz.GetObjectXml(((KBObject)webPanel).QualifiedNameString, ((Entity)webPanel).Type);
					if (layoutWorkWithXml == null)
					{
						K2BOutput.InternalError("Object " + ((KBObject)webPanel).QualifiedNameString + " not found in Design System Configuration export file.");
						webForm = "<body><div style=\"color:red; border: red 1px solid\">Object " + ((KBObject)webPanel).QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}
					ImportExport.ImportInObject(layoutWorkWithXml.OuterXml, layoutWebPanel);
					workWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
					workWithElement.Attributes = new AttributesElement(model);
					// The Attributes collection is assigned just before this call because
					// AddGridElements adds its columns into grid.Attributes.
					AddGridElements(webPanel, instance, workWithElement);

					WorkWithPreviewHelper workWithWi = new WorkWithPreviewHelper(webPanel);
					webForm = workWithWi.ApplyWebFormTransformations(new WorkWithObject(model, workWithElement), instance);
					break;

				case LayoutType_Enum.SubWorkWith:
					var subWorkWithElement = AddSubWorkWithHeader(entityManager, model);
					layoutWebPanel = new WebPanel(model);
					XmlNode layoutXml = DesignSystemCfg.Xpz.GetObjectXml(((KBObject)webPanel).QualifiedNameString, ((Entity)webPanel).Type);
					// When the layout is missing from the export, an HTML error body is returned
					// as the form, in the same way as for a WorkWith layout.
					if (layoutXml == null)
					{
						K2BOutput.InternalError("Object " + ((KBObject)webPanel).QualifiedNameString + " not found in Design System Configuration export file.");
						webForm = "<body><div style=\"color:red; border: red 1px solid\">Object " + ((KBObject)webPanel).QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}
					else
					{
						ImportExport.ImportInObject(layoutXml.OuterXml, layoutWebPanel);
						subWorkWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
						subWorkWithElement.Attributes = new AttributesElement();
						// The layout panel's variables are copied in first, so the controls of the
						// imported layout have matching variables in the preview panel.
						Variables.Copy(layoutWebPanel.Variables, webPanel.Variables);
						AddGridElements(webPanel, instance, subWorkWithElement);

						// The variables are renumbered after the layout and grid variables are
						// merged, so each gets a distinct sequential id from 100. For example,
						// three variables become 100, 101 and 102.
						int varId = 100;
						foreach (Variable newVariable in webPanel.Variables.Variables)
						{
							newVariable.Id = varId++;
						}

						webForm = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject(model, subWorkWithElement), instance);
						break;
					}

				case LayoutType_Enum.GeneralForm:
					GeneralElement mainAction = AddGeneralHeader(comps);
					mainAction.Modes.Update = true;
					mainAction.Modes.Delete = true;
					// Update and Delete are switched on before the standard actions are added, so
					// those modes are present when AddStandardActions runs.
					instance.AddStandardActions(mainAction, true);
					mainAction.ContentInDisplayMode = "Attributes";
					mainAction.ContentInEditModes = "Attributes";
					mainAction.Attributes = new AttributesInFormSectionElement();
					foreach ((string attributeName, string description, ElementRelativePositionEnum relativePosition, Domain basedOn, string themeClass) in attributes)
					{
						VariableInFormSectionElement variable = mainAction.Attributes.AddVariableInFormSection(attributeName);
						variable.Description = description;
						variable.BasedOn = basedOn;
						variable.ElementRelativePosition = relativePosition;
						variable.ThemeClass = themeClass;
						// A null flag leaves each variable's ReadOnly value as it is. A value
						// forces it on every attribute.
						if (readOnlyVariableInGeneral.HasValue)
						{
							variable.ReadOnly = readOnlyVariableInGeneral.Value;
						}
						// Each form attribute also needs a panel variable with the same name and
						// domain for the rendered controls.
						Variables.GetOrCreate(attributeName, webPanel.Variables).DomainBasedOn = basedOn;
					}
					// The default responsive sizes are worked out from the attributes just added.
					// The value goes through its string form and is parsed back by the type
					// converter into K2BESResponsiveSizes.
					string defaultSizesStr = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(mainAction.Attributes.Items, model).ToString();
					mainAction.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(defaultSizesStr);
					webForm = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, mainAction), instance);
					break;

				case LayoutType_Enum.EntityManager:
					(string, WebPanel) subWorkWithComponent = default;
					// HasComponentByCode reports whether the components passed in contain one with
					// code SubWW. This is the code that AddSubWorkWithHeader assigns, and only
					// then is a SubWorkWith component added to the entity manager.
					bool subWorkWithUsed = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);
					if (subWorkWithUsed)
						AddSubWorkWithHeader(entityManager, model);
					// The General component is always added for an entity manager, so its card
					// appears next to the optional grid card.
					GeneralElement generalAction = AddGeneralHeader(comps);
					webForm = new EntityManagerPreviewHelper(webPanel, subWorkWithUsed).ApplyWebFormTransformations(new EntityManagerObject(model, entityManager), instance);
					break;

				default:
					throw new Exception($"Unexpected component layout object type '{layoutType}'.");
			}

			// The panel keeps the produced form, so the caller can merge into it or render it
			// through the out parameter.
			webPanel.WebForm.EditableContent = webForm;
			return webForm;
		}

		/// <summary>
		/// Adds a General component with code "General" and three bottom buttons. The buttons
		/// differ only in caption and button class: main action, standard and minimal. The General
		/// and EntityManager branches both share it.
		/// </summary>
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			var general = ((ComponentsElement)componentsElement).AddGeneral("Preview");
			((GeneralElement)general).Code = "General";
			((GeneralElement)general).Description = "Form";

			((GeneralElement)general).Actions = new ActionsElement();
			var pPrimary = new ActionElement("Primary");
			((ActionElement)pPrimary).Caption = "Primary button";
			((ActionElement)pPrimary).Layout = "Bottom";
			((ActionElement)pPrimary).ButtonClass = "LanviRaButton_MainAction";
			((GeneralElement)general).Actions.Add(pPrimary);

			var pSecondary = new ActionElement("Secondary");
			((ActionElement)pSecondary).Caption = "Secondary button";
			((ActionElement)pSecondary).Layout = "Bottom";
			((ActionElement)pSecondary).ButtonClass = "Button_Standard";
			((GeneralElement)general).Actions.Add(pSecondary);

			var pTertiary = new ActionElement("Tertiary");
			((ActionElement)pTertiary).Caption = "Tertiary button";
			((ActionElement)pTertiary).Layout = "Bottom";
			((ActionElement)pTertiary).ButtonClass = "LanviRaButton_MinimalAction";
			((GeneralElement)general).Actions.Add(pTertiary);

			return ((GeneralElement)general);
		}

		/// <summary>
		/// Adds a SubWorkWith grid component with a dummy related transaction and the code SubWW.
		/// Its page count follows the instance's work-with grid setting.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			var subWorkWith = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWorkWith.Description = "Grid";
			subWorkWith.NoResultsLabel = "There are no objects to show.";
			subWorkWith.PageCount = subWorkWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWith.RelatedTransaction = new Transaction((KBModel)model);
			subWorkWith.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWorkWith.Code = "SubWW";
			return subWorkWith;
		}

		/// <summary>
		/// Fills a grid component with the sample actions, columns, selection box, paging and
		/// filters used by the WorkWith and SubWorkWith previews. Every control gets a matching
		/// variable in the panel. The caller must set gridElement's Attributes beforehand, because
		/// columns are added to it.
		/// </summary>
		private static void AddGridElements(object webPanel, object esInstance, object gridElement)
		{
			VariablesPart variables = ((WebPanel)webPanel).Variables;
			IGridElement grid = (IGridElement)gridElement;
			IK2BESComponent component = (IK2BESComponent)gridElement;
			var gridInstance = ((IGarroTixInstanceElement)gridElement).Instance;

			component.Actions = new ActionsElement();

			Variable variable;
			// One action is added for each name in the shared set, so names added with AddAction
			// show up in every later preview. Insert's variable is character, and every other
			// action's variable is a bitmap.
			foreach (string actionName in availableActions)
			{
				ActionElement action = component.Actions.AddAction(actionName);
				((GarroTixInstance)esInstance).CopyPropertiesFromSettings(action, grid);

				variable = Variables.GetOrCreate(actionName, variables);
				if (actionName == "Insert")
				{
					variable.Type = eDBType.CHARACTER;
				}
				else
				{
					variable.Type = eDBType.BITMAP;
				}
			}

			// Two more in-grid actions are always added, with character variables named Action1
			// and Action2. Both are always moved to the overflow menu.
			variable = Variables.GetOrCreate("Action1", variables);
			variable.Type = eDBType.CHARACTER;
			ActionElement gridAction = component.Actions.AddAction(variable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			variable = Variables.GetOrCreate("Action2", variables);
			variable.Type = eDBType.CHARACTER;
			gridAction = component.Actions.AddAction(variable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			List<(string Name, string Description, Domain Domain)> columns = new List<(string Name, string Description, Domain Domain)>
			{
				("FirstColumn", "Id", (Domain)GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn", "Last Name", (Domain)GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn", "BirthDate", (Domain)GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal", "Is Local", (Domain)GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate", "Added", (Domain)GetTmpDomain(DomainTypes.DateTime))
			};

			// Each column gets a grid attribute allowing runtime column selection, a variable with
			// the same domain, and a boolean is-visible variable named after it.
			foreach (var column in columns)
			{
				VariableElement attribute = grid.Attributes.AddVariable(column.Name);
				attribute.Description = column.Description;
				attribute.UseInWorkWith = true;
				attribute.BasedOn = column.Domain;
				attribute.AllowRuntimeColumnSelection = true;

				variable = Variables.GetOrCreate(column.Name, variables);
				variable.DomainBasedOn = column.Domain;

				variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(column.Name), variables);
				variable.Type = eDBType.BOOLEAN;
			}

			// Selected is a boolean check box variable, separate from the columns.
			variable = Variables.GetOrCreate("Selected", variables);
			variable.Type = eDBType.BOOLEAN;
			variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

			// Paging and runtime column selection follow the instance's grid settings rather than
			// fixed values.
			grid.Attributes.AllowRuntimeColumnSelection = gridInstance.Settings.Grid.AllowRuntimeColumnSelection;
			grid.Attributes.PageOptions = gridInstance.Settings.Grid.PageDefaultOptions;
			grid.Attributes.Page = gridInstance.Settings.Grid.WorkWithGrid.Page;

			// The rows-per-page combo variable is created only when page options are configured.
			// Its values are derived from that options string.
			if (!string.IsNullOrWhiteSpace(gridInstance.Settings.Grid.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", variables);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
				variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridInstance.Settings.Grid.PageDefaultOptions));
			}

			grid.Filter = new FilterElement();
			grid.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			// The Name filter is a standard character filter whose description comes from
			// splitting the camel-case name.
			FilterAttributeElement filterElement = grid.Filter.AddFilterAttribute("Name");
			filterElement.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterElement.Description = Strings.SplitCamelCase(filterElement.Name);
			filterElement.FilterType = "Standard";
			filterElement.Condition = "&FirstColumn like '%';";
			filterElement.ElementRelativePosition = ElementRelativePositionEnum.Left;

			variable = Variables.GetOrCreate(filterElement.Name, variables);
			variable.DomainBasedOn = filterElement.BasedOn as Domain;

			// The Age numeric range filter is placed on the left when the instance name contains
			// "Vertical", and otherwise on the right. A range needs separate from and to
			// variables, created below from the filter name.
			filterElement = grid.Filter.AddFilterAttribute("Age");
			filterElement.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterElement.Description = Strings.SplitCamelCase(filterElement.Name);
			filterElement.FilterType = "NumericRange";
			filterElement.ElementRelativePosition = gridInstance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Left : ElementRelativePositionEnum.Right;

			variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterElement.Name), variables);
			variable.DomainBasedOn = filterElement.BasedOn as Domain;

			variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterElement.Name), variables);
			variable.DomainBasedOn = filterElement.BasedOn as Domain;
		}

		/// <summary>
		/// Builds the shared name of the temporary domain for a type. For example, DomainTypes.Date
		/// gives "K2BT_tmpDate". GetTmpDomain and DropTmpDomains both rely on this name.
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Looks the domain up by name in Context.Model and creates and saves it only when it is
		/// missing, so later calls reuse the saved one. This uses Context.Model, not the model
		/// passed to GetSampleContent.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain == null)
			{
				domain = new Domain((KBModel)Context.Model);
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
					// A type not listed here returns null and saves nothing, so callers get no
					// domain for it.
					default:
						return null;
				}

				domain.Save();
			}

			return domain;
		}

		/// <summary>
		/// Deletes a temporary domain for every DomainTypes value, using the same names that
		/// GetTmpDomain creates, whether or not each one was ever created.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		/// <summary>
		/// Changes the static set, so every instance and every later preview grid gets the action.
		/// A name already present leaves the set unchanged.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removes the action from the shared set for all later previews. A name that is not
		/// present leaves the set unchanged.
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
