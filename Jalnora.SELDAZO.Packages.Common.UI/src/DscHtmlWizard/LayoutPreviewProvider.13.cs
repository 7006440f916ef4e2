/*
 * Builds an HTML preview of a layout sample object by making a temporary web panel, running it
 * through the entity-services pattern model and a preview helper chosen by layout type, and
 * rendering the resulting form. GetSampleHtml first generates the sample's own form. Then, for
 * each listed component that has a web panel, it generates that panel's form too and splices its
 * MainTable into the matching component placeholder of the sample form. GetSampleContent picks the
 * pattern element to build from the sample's LanviRa_LayoutType property and fills it with fixed
 * demo fields, grid columns, actions and filters. Typed demo domains are looked up or created and
 * saved in the model on demand, and DropTmpDomains deletes them by the same names.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix.Code;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml;
using GarmeLin.GarroTix;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : BasePreviewProvider
	{
		/// <summary>
		/// Actions added to every generated grid. The field is static, so AddAction and
		/// RemoveAction on any instance change it for every later preview. In AddGridElements,
		/// Insert gets a character variable and every other action gets a bitmap variable.
		/// </summary>
		internal static readonly HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
		
		/// <summary>
		/// Produces the preview HTML for the sample. The sample form is generated once. Then each
		/// component whose web panel is set gets its own generated form, whose MainTable replaces
		/// the matching placeholder in the sample XML. That component's variables are also copied
		/// into the sample panel, which is the one rendered. A component with no matching
		/// placeholder, or whose form has no MainTable, is skipped. If the written XML fails when
		/// read back, an inline red error body is returned instead of the preview.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName, string colorVariant)
		{
			XmlDocument sampleComponentsDoc;

			KBModel model = (KBModel)sampleObject.Model;
			sampleComponentsDoc = new XmlDocument();
			// Passing SampleComponents lets the single-section layout check for a SubWW component.
			// webPanel comes back holding the generated form and is the panel rendered at the end.
			sampleComponentsDoc.LoadXml(GetSampleContent(sampleObject, SampleComponents, model, ReadOnlyVariableInGeneral, out Jalnora.Genexus.Common.Objects.WebPanel webPanel));

			foreach (var wrappedComponent in SampleComponents)
			{
				// Components without a web panel are ignored.
				if (wrappedComponent.Item2 == null)
				{
					continue;
				}

				// Finds the placeholder: a component element whose controlName is the name
				// ControlNames.ComponentWebComponent builds from the component code in Item1.
				var wrappedComponentXmlElement = sampleComponentsDoc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(wrappedComponent.Item1) + "']");
				if (wrappedComponentXmlElement != null)
				{
					XmlDocument doc = new XmlDocument();
					Jalnora.Genexus.Common.Objects.WebPanel wrappedComponentWebPanel;
					// Wrapped components are generated with no component list of their own, and
					// only this loop splices, so splicing goes one level deep.
					var sampleWrapperContent = GetSampleContent(wrappedComponent.Item2, null, model, ReadOnlyVariableInGeneral, out wrappedComponentWebPanel);
					doc.LoadXml(sampleWrapperContent);

					XmlNode wrappedTableXml = doc.SelectSingleNode("//table[@controlName='MainTable']"); 
					if (wrappedTableXml != null)
					{
						// The table is trimmed before ImportNode, because ImportNode makes a deep
						// copy and later edits to the original would not reach the sample
						// document.
						FixWebComponentXml(wrappedComponent.Item2.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), wrappedTableXml);

						// A node from another XmlDocument can't be inserted directly, so it is
						// imported first and then replaces the placeholder in place.
						wrappedComponentXmlElement.ParentNode.ReplaceChild(sampleComponentsDoc.ImportNode(wrappedTableXml, true), wrappedComponentXmlElement);
						Variables.Copy(((KBObject)wrappedComponentWebPanel).Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>(), webPanel.Variables);
						// The whole accumulated sample XML is written back on each pass, so after
						// the loop the panel holds every splice made so far.
						webPanel.WebForm.EditableContent = sampleComponentsDoc.InnerXml;
						try
						{
							// Reading the content back is what raises an error for XML the form
							// cannot take. The value read is not used.
							string resultForm = webPanel.WebForm.EditableContent;
						}
						catch(Exception ex)
						{
							// Escape stops characters in the message from breaking the returned
							// markup.
							return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + System.Security.SecurityElement.Escape(ex.Message) + "</div></body>";
						}
					}
				}
			}

			// When nothing was spliced, this renders the form GetSampleContent produced for the
			// sample alone.
			return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
		}

		/// <summary>
		/// Removes a leading row that holds an error viewer from a component's table before it is
		/// spliced. For subgroup layouts the content sits deeper, so the method first walks down
		/// through a first-child row, then a cell, then whatever first child is there. Other
		/// layouts check the table itself. Only the local reference moves; the one change made to
		/// the document is the removal.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LayoutType_Enum.LanviRaLayoutSubGroup)
			{
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
				{
					webComponentXml = webComponentXml.ChildNodes[0]; // Row
				}

				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
				{
					webComponentXml = webComponentXml.ChildNodes[0]; // Cell
				}

				if (webComponentXml.ChildNodes.Count > 0)
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
			}

			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
			{
				// The .// path searches the whole row subtree, so a viewer nested inside its cells
				// also causes the row to be removed.
				if (webComponentXml.ChildNodes[0].SelectSingleNode(".//errorviewer") != null)
				{
					// Error viewer should not be included
					webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
				}
			}
		}

		/// <summary>
		/// Builds the form content for one object. A new web panel copies the object's module,
		/// name, variables and form. Then a throwaway entity-services pattern instance with a dummy
		/// transaction is filled according to the object's layout type and run through the matching
		/// preview helper. The result is stored in webPanel's form and also returned. If the
		/// wrapper object is missing from the design system export, the Transaction and
		/// MultipleSection cases yield an error body as the content. A layout type with no case
		/// throws.
		/// </summary>
		private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, Jalnora.Architecture.Common.Objects.KBModel model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
		{
			webPanel = new Jalnora.Genexus.Common.Objects.WebPanel(model);
			webPanel.Module = sampleObject.Module;
			webPanel.Name = sampleObject.Name;
			Variables.Copy(((KBObject)sampleObject).Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;
			LayoutType_Enum sampleLayoutType = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
			Jalnora.Packages.Patterns.Objects.PatternInstance esInstance = new Jalnora.Packages.Patterns.Objects.PatternInstance(model, K2BPattern.EntityServices.Guid);
			esInstance.Name = webPanel.Name + "Preview";
			esInstance.Parent = webPanel;
			GarroTixInstance esObject = new GarroTixInstance(esInstance);
			GarmeLin.GarroTix.TransactionElement transaction = esObject.AddTransaction();
			transaction.Transaction = new Jalnora.Genexus.Common.Objects.Transaction(model);
			transaction.Transaction.Name = "DummyPreviewTransaction";
			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;

			string newWebFormContent = null;

			// Demo fields for the subgroup (general form) preview: identifier, caption, label
			// position, temporary domain and theme class.
			IEnumerable<(string identifier, string description, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum elementRelativePosition, Jalnora.Genexus.Common.Objects.Domain type, string themeClass)> attributes
				= new List<(string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string)>()
				{
					("CustomerId", "Id", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
					("CustomerFirstName", "First Name", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
					("CustomerLastName", "Last Name", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
					("CustomerBirthDate", "BirthDate", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
					("CustomerAddedDate", "Added", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
					("CustomerIsLocal", "Is Local", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
					("CustomerComments", "Comments", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn"),
				};

			// The entity manager is the root that the general and sub-work-with components are
			// added under.
			var rootElement = transaction.AddEntityManager();
			// Caption includes quotation marks to be considered as a literal.
			rootElement.CaptionValue = "\"Valor\""; 
			rootElement.ComponentsUIGeneration = "DefinedInComponents";
			rootElement.Components.ComponentDistribution = "Cards";
			var componentsElement = rootElement.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Cards";

			switch (sampleLayoutType)
			{
				case LayoutType_Enum.LanviRaLayoutTransaction:
					GarmeLin.GarroTix.WorkWithElement wwElement = transaction.AddWorkWith();
					wwElement.Description = "Object description";
					wwElement.NoResultsLabel = "There are no objects to show.";
					// The page count comes from the pattern's grid settings.
					wwElement.PageCount = wwElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					Jalnora.Genexus.Common.Objects.WebPanel wpForWorkWithWrapper = new Jalnora.Genexus.Common.Objects.WebPanel(model);
					// The wrapper layout is read from the design system export by the sample's
					// qualified name and type. It is imported into a separate panel, which the
					// element then uses as its preview layout.
					XmlNode wrapperXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (wrapperXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						newWebFormContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						// Breaking out here makes the error body the content that is stored and
						// returned.
						break;
					}
					ImportExport.ImportInObject(wrapperXml.OuterXml, wpForWorkWithWrapper);
					wwElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(wpForWorkWithWrapper);

					wwElement.Attributes = new AttributesElement(model);

					AddGridElements(webPanel, esObject, wwElement);
					GarmeLin.GarroTix.WorkWithObject workWithObject = new GarmeLin.GarroTix.WorkWithObject(model, wwElement);
					WorkWithPreviewHelper workWithPreviewHelper = new WorkWithPreviewHelper(webPanel);

					newWebFormContent = workWithPreviewHelper.ApplyWebFormTransformations(workWithObject, esObject);

					break;
				case LayoutType_Enum.LanviRaLayoutMultipleSection:

					GarmeLin.GarroTix.SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(rootElement, model);

					Jalnora.Genexus.Common.Objects.WebPanel wpForSubWorkWithWrapper = new Jalnora.Genexus.Common.Objects.WebPanel(model);
					XmlNode wrapperXml2 = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (wrapperXml2 == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						newWebFormContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
					}
					else
					{
						ImportExport.ImportInObject(wrapperXml2.OuterXml, wpForSubWorkWithWrapper);
						subWorkWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(wpForSubWorkWithWrapper);

						subWorkWithElement.Attributes = new AttributesElement();
						// Wrapper variables are merged into the sample panel before the grid
						// variables are added.
						Variables.Copy(wpForSubWorkWithWrapper.Variables, webPanel.Variables);

						AddGridElements(webPanel, esObject, subWorkWithElement);


						// Renumbers every panel variable in sequence after the merge, so the ids
						// are distinct; three variables get 100, 101 and 102.
						int currentId = 100;
						foreach (Jalnora.Genexus.Common.Variable variable in webPanel.Variables.Variables)
						{
							variable.Id = currentId++;
						}

						SubWorkWithPreviewHelper subWorkWithPreviewHelper = new SubWorkWithPreviewHelper(webPanel);

						newWebFormContent = subWorkWithPreviewHelper.ApplyWebFormTransformations(new GarmeLin.GarroTix.SubWorkWithObject(model, subWorkWithElement), esObject);
					}
					break;
				case LayoutType_Enum.LanviRaLayoutSubGroup:
					var generalComponentElement = AddGeneralHeader(componentsElement);

					// Update and Delete modes are switched on before AddStandardActions runs on
					// this element.
					generalComponentElement.Modes.Update = true;
					generalComponentElement.Modes.Delete = true;
					// Include standard transactional actions
					esObject.AddStandardActions(generalComponentElement, true);
					generalComponentElement.ContentInDisplayMode = "Attributes";
					generalComponentElement.ContentInEditModes = "Attributes";
					generalComponentElement.Attributes = new AttributesInFormSectionElement();
					foreach (var attribute in attributes)
					{
						var attributeElement = generalComponentElement.Attributes.AddVariableInFormSection(attribute.identifier);
						attributeElement.Description = attribute.description;
						attributeElement.BasedOn = attribute.type;
						attributeElement.ElementRelativePosition = attribute.elementRelativePosition;

						attributeElement.ThemeClass = attribute.themeClass;
						// A null flag leaves each field's ReadOnly at its default; true or false
						// sets it explicitly.
						if (readOnlyVariableInGeneral.HasValue)
						{
							attributeElement.ReadOnly = readOnlyVariableInGeneral.Value;
						}
						// Each field also gets a panel variable of the same name, typed by the
						// same domain.
						Variables.GetOrCreate(attribute.identifier, webPanel.Variables).DomainBasedOn = attribute.type;
					}

					// Default responsive sizes are derived from the fields just added, then turned
					// into the typed value through its string form by the converter.
					string defaultResponsiveSizes = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalComponentElement.Attributes.Items, model).ToString();
					generalComponentElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(defaultResponsiveSizes);

					GeneralPreviewHelper generalPreviewHelper = new GeneralPreviewHelper(webPanel);

					GeneralObject generalIWebFormObject = new GarmeLin.GarroTix.GeneralObject(model, generalComponentElement);

					newWebFormContent = generalPreviewHelper.ApplyWebFormTransformations(generalIWebFormObject, esObject);
					break;
				case LayoutType_Enum.LanviRaLayoutSingleSection:

					(string, WebPanel) subWWComponent = default;
					// Whether the sample list has a SubWW component decides if a grid section is
					// added, and the helper is told the result.
					bool wasFound = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWWComponent);

					if (wasFound)
					{
						// The returned element isn't used; adding it under the entity manager is
						// enough.
						AddSubWorkWithHeader(rootElement, model);
					}

					var generalComponentElement2 = AddGeneralHeader(componentsElement);

					EntityManagerPreviewHelper eMPreviewHelper = new EntityManagerPreviewHelper(webPanel, wasFound);

					EntityManagerObject eMObject = new EntityManagerObject(model, rootElement);

					newWebFormContent = eMPreviewHelper.ApplyWebFormTransformations(eMObject, esObject);
					break;
				default:
					// A layout type with no case stops the preview with an exception.
					throw new Exception(string.Format("Unexpected component layout object type '{0}'.", sampleLayoutType));
			}

			webPanel.WebForm.EditableContent = newWebFormContent;

			return newWebFormContent;
		}

		/// <summary>
		/// Adds the general form component with three bottom buttons, one for each button class, so
		/// the preview shows the main, standard and minimal action styles. The parameter is cast to
		/// ComponentsElement, so any other object type throws InvalidCastException.
		/// </summary>
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			var item = ((ComponentsElement)componentsElement).AddGeneral("Preview");
			item.Code = "General";
			item.Description = "Form";
			item.Actions = new ActionsElement();
			ActionElement actionElement = new ActionElement("Primary");
			actionElement.Caption = "Primary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "LanviRaButton_MainAction";
			item.Actions.Add(actionElement);
			actionElement = new ActionElement("Secondary");
			actionElement.Caption = "Secondary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "Button_Standard";
			item.Actions.Add(actionElement);
			actionElement = new ActionElement("Tertiary");
			actionElement.Caption = "Tertiary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "LanviRaButton_MinimalAction";
			item.Actions.Add(actionElement);

			return item;
		}

		/// <summary>
		/// Adds a grid component with code SubWW under the entity manager, linked to a dummy
		/// related transaction. Both parameters are cast, so they must be an EntityManagerElement
		/// and a KBModel.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			SubWorkWithElement subWorkWithElement = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWorkWithElement.Description = "Grid";
			subWorkWithElement.NoResultsLabel = "There are no objects to show.";
			subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWithElement.RelatedTransaction = new Jalnora.Genexus.Common.Objects.Transaction((KBModel)model);
			subWorkWithElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWorkWithElement.Code = "SubWW";
			return subWorkWithElement;
		}

		/// <summary>
		/// Fills a grid element with demo actions, columns, a selection checkbox, paging and two
		/// filters, and creates in webPanel the variables those controls refer to. Each column also
		/// gets a boolean visibility variable, whose name comes from CommonVariable.
		/// </summary>
		private static void AddGridElements(Jalnora.Genexus.Common.Objects.WebPanel webPanel, GarroTixInstance esInstance, GarmeLin.GarroTix.IGridElement gridElement)
		{
			Jalnora.Genexus.Common.Variable variable;

			// Add the actions
			gridElement.Actions = new ActionsElement();
			foreach (string availableAction in availableActions)
			{
				ActionElement gridAction = gridElement.Actions.AddAction(availableAction);
				// Each action's properties start from the pattern settings for this grid.
				esInstance.CopyPropertiesFromSettings(gridAction, gridElement);
				variable = Variables.GetOrCreate(availableAction, webPanel.Variables);
				if (availableAction == "Insert")
				{
					variable.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				}
				else
				{
					variable.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
				}
			}

			// Two more actions are placed in the grid row and always moved to the overflow menu.
			variable = Variables.GetOrCreate("Action1", webPanel.Variables);
			variable.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
			ActionElement actionElement = gridElement.Actions.AddAction(variable.Name);
			actionElement.Layout = "InGrid";
			actionElement.MoveToOverflowMenu = "Always";

			variable = Variables.GetOrCreate("Action2", webPanel.Variables);
			variable.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
			actionElement = gridElement.Actions.AddAction(variable.Name);
			actionElement.Layout = "InGrid";
			actionElement.MoveToOverflowMenu = "Always";

			foreach((string name, string description, Jalnora.Genexus.Common.Objects.Domain basedOn) in new List<(string, string, Jalnora.Genexus.Common.Objects.Domain)>()
			{
				("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)),
			})
			{
				GarmeLin.GarroTix.VariableElement attributesVariable = gridElement.Attributes.AddVariable(name);
				attributesVariable.Description = description;
				attributesVariable.UseInWorkWith = true;
				attributesVariable.BasedOn = basedOn;
				attributesVariable.AllowRuntimeColumnSelection = true; // To display the option

				variable = Variables.GetOrCreate(name, webPanel.Variables);
				variable.DomainBasedOn = basedOn;

				variable = Variables.GetOrCreate(GarmeLin.K2B.Common.CommonElements.CommonVariable.GetIsVisibleVariableNameForVariable(name), webPanel.Variables);
				variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
			}

			variable = Variables.GetOrCreate("Selected", webPanel.Variables);
			variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
			variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

			// Column selection, page options and page size take their default values from the grid
			// settings.
			gridElement.Attributes.AllowRuntimeColumnSelection = gridElement.Instance.Settings.Grid.AllowRuntimeColumnSelection; // Set prop. value to default value (from settings)
			gridElement.Attributes.PageOptions = gridElement.Instance.Settings.Grid.PageDefaultOptions;
			gridElement.Attributes.Page = gridElement.Instance.Settings.Grid.WorkWithGrid.Page; // Set prop. value to default value (from settings)

			// The rows-per-page combo is created only when the settings define page options, and
			// its values are built from those options.
			if (!string.IsNullOrWhiteSpace(gridElement.Instance.Settings.Grid.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
				// The value is based on the PageDefaultOptions Property
				variable.SetPropertyValue("ControlValues", GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridElement.Instance.Settings.Grid.PageDefaultOptions));
			}

			gridElement.Filter = new FilterElement();
			gridElement.Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement filterAttribute = gridElement.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			// The condition refers to the FirstColumn variable, which ties this filter to the
			// first grid column.
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.ElementRelativePosition = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical;
			variable = Variables.GetOrCreate(filterAttribute.Name, webPanel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Jalnora.Genexus.Common.Objects.Domain;

			filterAttribute = gridElement.Filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			// The label position depends on a case-sensitive check for Vertical in the pattern
			// instance name.
			filterAttribute.ElementRelativePosition = gridElement.Instance.Name.Contains("Vertical") ? Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical : Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal;

			// A numeric range filter needs a from variable and a to variable, both named from the
			// filter name by the Conditions helper.
			var fromConditionsVariable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttribute.Name), webPanel.Variables);
			fromConditionsVariable.DomainBasedOn = filterAttribute.BasedOn as Jalnora.Genexus.Common.Objects.Domain;

			var toConditionsVariable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttribute.Name), webPanel.Variables);
			toConditionsVariable.DomainBasedOn = filterAttribute.BasedOn as Jalnora.Genexus.Common.Objects.Domain;
		}

		/// <summary>
		/// Name of the temporary domain for a type; for example, DomainTypes.Numeric gives
		/// K2BT_tmpNumeric. DropTmpDomains deletes domains by the same names.
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Returns the saved temporary domain for a type. It reuses one already in the model with
		/// that name; otherwise it creates, sizes and saves a new one, so repeated previews share
		/// one domain per type. A type with no case returns null and nothing is saved.
		/// </summary>
		private static Jalnora.Genexus.Common.Objects.Domain GetTmpDomain(DomainTypes type)
		{
			Jalnora.Genexus.Common.Objects.Domain domain;

			var tmpDomain = Jalnora.Genexus.Common.Objects.Domain.Get(Context.Model, new Jalnora.Architecture.Common.Objects.QualifiedName(TmpDomainName(type)));
			if (tmpDomain != null)
			{
				return tmpDomain;
			}

			domain = new Jalnora.Genexus.Common.Objects.Domain(Context.Model);
			domain.Name = TmpDomainName(type);

			switch (type)
			{
				case DomainTypes.Character:
					domain.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
					domain.Length = 20;
					break;
				case DomainTypes.Date:
					domain.Type = Jalnora.Genexus.Common.eDBType.DATE;
					domain.Length = 10;
					break;
				case DomainTypes.Boolean:
					domain.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
					break;
				case DomainTypes.Varchar:
					domain.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
					domain.Length = 20;
					break;
				case DomainTypes.Numeric:
					domain.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
					domain.Length = 10;
					break;
				case DomainTypes.DateTime:
					domain.Type = Jalnora.Genexus.Common.eDBType.DATETIME;
					domain.Length = 10;
					domain.Decimals = 2;
					break;
				case DomainTypes.LongVarchar:
					domain.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				default:
					return null;
			}

			domain.Save();

			return domain;
		}

		/// <summary>
		/// Deletes, by name, the temporary domain for every DomainTypes value.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Jalnora.Genexus.Common.Objects.Domain).GUID, TmpDomainName(type));
			}
		}

		/// <summary>
		/// Adds a grid action for all later previews on every instance. A name already present is
		/// ignored.
		/// </summary>
		public void AddAction(string actionName)
		{
			if(!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removes a grid action for all later previews on every instance. A name not present is
		/// ignored.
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
