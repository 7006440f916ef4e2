/*
 * Renders an HTML preview of a layout by building a throwaway web panel from a sample object and
 * filling it through a pattern instance. GetSampleHtml asks GetSampleContent for the main object's
 * form, then for each sample component with a web panel it generates that component's form too. It
 * takes the component's MainTable, trims it with FixWebComponentXml and swaps it in for the
 * component placeholder. GetSampleContent adds sample elements for the layout type, using
 * AddGeneralHeader, AddSubWorkWithHeader and AddGridElements, then lets a preview helper produce
 * the form XML. Grid actions come from the static availableActions set, which AddAction and
 * RemoveAction change for every instance. Sample domains are saved lazily by GetTmpDomain and
 * deleted by DropTmpDomains.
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
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using ElementRelativePositionEnum = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : BasePreviewProvider
	{
		/// <summary>
		/// Only webPanel, the out value from the main object's GetSampleContent call, is rendered
		/// at the end. Components with a null web panel, no matching placeholder or no MainTable
		/// leave the main document unchanged. An exception thrown by GetSampleContent is not caught
		/// here and reaches the caller.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName, string colorVariant)
		{
			KBModel model = sampleObject.Model;

			XmlDocument document = new XmlDocument();
			// SampleComponents is passed so the DataPanel layout can check whether a "SubWW"
			// component is present.
			document.LoadXml(GetSampleContent(sampleObject, this.SampleComponents, model, this.ReadOnlyVariableInGeneral, out WebPanel webPanel));
			foreach ((string, WebPanel) component in this.SampleComponents)
			{
				if (component.Item2 != null)
				{
					// The placeholder is found by the control name built from the component's
					// code, so each code maps to at most one replaced placeholder.
					XmlNode placeHolderElement = document.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent(component.Item1)}']");
					if (placeHolderElement != null)
					{
						XmlDocument componentDocument = new XmlDocument();
						// Null is passed for the components, so a component's own form is
						// generated without looking at nested components. sampleWebPanel receives
						// the component's variables, which are copied into the main panel below.
						string webPanelSampleContent = GetSampleContent(component.Item2, null, model, this.ReadOnlyVariableInGeneral, out WebPanel sampleWebPanel);
						componentDocument.LoadXml(webPanelSampleContent);

						// Here we get the main table (probably other placeholders are not visible in the design)
						XmlNode layoutTable = componentDocument.SelectSingleNode("//table[@controlName='MainTable']");

						if (layoutTable != null)
						{
							// The component's own layout type property decides how far to descend
							// before trimming, not the main object's layout.
							this.FixWebComponentXml(((PropertiesObject)component.Item2).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), layoutTable);

							// The main table is imported and used instead of the placeholder
							placeHolderElement.ParentNode.ReplaceChild(document.ImportNode(layoutTable, true), placeHolderElement);

							// We copy the WebPanel variables and content
							LanviRa.Utils.Variables.Copy(sampleWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
							// The whole document is stored again after every replacement, so
							// webPanel always holds every table imported so far.
							webPanel.WebForm.EditableContent = document.InnerXml;

							try
							{
								string encodedContent = webPanel.WebForm.EditableContent; // This needs to be done to fix encoding.
							}
							catch (Exception x)
							{
								// If reading the content back throws, the whole preview becomes a
								// red error box with the message XML-escaped, and any remaining
								// components are skipped.
								return $"<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {SecurityElement.Escape(x.Message)}</div></body>";
							}
						}
					}
				}
			}

			// webPanel holds either the content set by GetSampleContent or the last merged
			// document set above.
			return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
		}

		/// <summary>
		/// For Tabular layouts it steps down at most three levels: into a first "row" child, then
		/// into a first "cell" child, then into the first child whatever its name. For example,
		/// MainTable &gt; row &gt; cell &gt; table ends at the inner table. Reassigning the
		/// parameter only moves a local cursor, but RemoveChild changes the passed tree in place.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			// In tabular layouts the rows are nested inside a row, a cell and a table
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

			// Nothing is trimmed unless the node reached has a first child named "row".
			if (webComponentXml.ChildNodes.Count <= 0 || webComponentXml.ChildNodes[0].Name != "row")
			{
				return;
			}

			// If there is an error viewer the first row is removed
			if (webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
			{
				webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}
		
		/// <summary>
		/// sampleObject must be usable as KBObject, Entity and PropertiesObject, and model must be
		/// a KBModel, otherwise the casts throw. The source object is not edited: its module, name,
		/// variables and form are copied into a new WebPanel, which is returned through the out
		/// parameter. The generated content is both stored in that panel and returned.
		/// </summary>
		private static string GetSampleContent(object sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
		{
			webPanel = new WebPanel((KBModel)model);
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((Entity)sampleObject).Name;
			LanviRa.Utils.Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			// This copied form is only a starting value, because the content chosen by the switch
			// below always replaces it.
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

			var layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The instance is named after the panel plus "Preview" and parented to the new panel,
			// not to the sample object.
			var esPattern = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid) { Name = webPanel.Name + "Preview" };
			esPattern.Parent = webPanel;

			var esInstance = new GarroTixInstance(esPattern);

			var transactionElement = esInstance.AddTransaction();
			transactionElement.Transaction = new Transaction((KBModel)model){ Name = "DummyPreviewTransaction"};
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;

			// Attributes to be added in TABULAR layouts
			IEnumerable<(string Name, string Description, ElementRelativePositionEnum Position, Domain Domain, string Css)> tabularAttributes = new List<(string Name, string Description, ElementRelativePositionEnum Position, Domain Domain, string Css)>()
			{
				("CustomerId","Id",ElementRelativePositionEnum.Left,GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
				("CustomerFirstName","First Name",ElementRelativePositionEnum.Right,GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
				("CustomerLastName","Last Name",ElementRelativePositionEnum.Left,GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
				("CustomerBirthDate","BirthDate",ElementRelativePositionEnum.Left,GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
				("CustomerAddedDate","Added",ElementRelativePositionEnum.Left,GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
				("CustomerIsLocal","Is Local",ElementRelativePositionEnum.Right,GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
				("CustomerComments","Comments",ElementRelativePositionEnum.Left,GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
			};

			var entitymanagerElement = transactionElement.AddEntityManager();
			// The caption is set with its double quotes included.
			entitymanagerElement.CaptionValue = "\"Valor\"";
			entitymanagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entitymanagerElement.Components.ComponentDistribution = "Cards";

			var componentsElement = entitymanagerElement.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Cards";

			string content;
			// Each handled case assigns content. For WorkWith and Transframe, a missing export
			// entry makes the red error HTML become the panel's content and return value.
			switch (layoutType)
			{
				case LayoutType_Enum.WorkWith:

					var wwElement = transactionElement.AddWorkWith();
					wwElement.Description = "Object description";
					wwElement.NoResultsLabel = "There are no objects to show.";
					// The page count comes from the pattern instance's WorkWith grid settings
					// rather than a fixed number.
					wwElement.PageCount = wwElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

					var ww = new WebPanel((KBModel)model);
					// The export is looked up by the copied panel's qualified name and type, so
					// the sample object must have a counterpart in the Design System Configuration
					// export.
					var webPanelXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (webPanelXml == null)
					{
						K2BOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
						content = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
						break;
					}

					// The exported object is imported into a separate empty web panel, which then
					// serves as the preview layout object.
					ImportExport.ImportInObject(webPanelXml.OuterXml, ww);
					wwElement.PreviewLayoutObject = new LayoutObject(ww);
					wwElement.Attributes = new AttributesElement((KBModel)model);

					AddGridElements(webPanel, esInstance, wwElement);

					var wwObject = new WorkWithObject((KBModel)model, wwElement);
					WorkWithPreviewHelper wwHelper = new WorkWithPreviewHelper(webPanel);
					content = wwHelper.ApplyWebFormTransformations(wwObject, esInstance);
					break;

				case LayoutType_Enum.Transframe:

					// Transframe uses a SubWW component of the entity manager as its grid element
					// instead of a WorkWith element.
					var swwElement = AddSubWorkWithHeader(entitymanagerElement, model);

					var sww = new WebPanel((KBModel)model);
					var webPanelXml2 = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (webPanelXml2 == null)
                    {
						K2BOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
						content = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
						break;
                    }

					ImportExport.ImportInObject(webPanelXml2.OuterXml, sww);

					swwElement.PreviewLayoutObject = new LayoutObject(sww);
					swwElement.Attributes = new AttributesElement();

					// The imported layout's variables are copied before AddGridElements runs, so
					// the grid's GetOrCreate calls can reuse any with the same name.
					LanviRa.Utils.Variables.Copy(sww.Variables, webPanel.Variables);

					AddGridElements(webPanel, esInstance, swwElement);

					// Every variable is renumbered from 100 in enumeration order, so three
					// variables get ids 100, 101 and 102.
					int i = 100;
					foreach(Variable variable in webPanel.Variables.Variables)
                    {
						variable.Id = i++;
                    }

					var swwObject = new SubWorkWithObject((KBModel)model, swwElement);
					var swwHelper = new SubWorkWithPreviewHelper(webPanel);
					content = swwHelper.ApplyWebFormTransformations(swwObject, esInstance);
					break;
				case LayoutType_Enum.Tabular:

					// Transaction Header
					var header = AddGeneralHeader(componentsElement);
					header.Modes.Update = true;
					header.Modes.Delete = true;
					esInstance.AddStandardActions(header, true);
					header.ContentInDisplayMode = "Attributes";
					header.ContentInEditModes = "Attributes";
					header.Attributes = new AttributesInFormSectionElement();

					// Each of the seven sample attributes becomes a form-section variable and a
					// panel variable with the same domain. ReadOnly is only set when a value was
					// supplied; otherwise the attribute keeps its default.
					foreach ((string name, string description, ElementRelativePositionEnum position, Domain domain, string css) in tabularAttributes)
					{
						var attribute = header.Attributes.AddVariableInFormSection(name);
						attribute.Description = description;
						attribute.BasedOn = domain;
						attribute.ElementRelativePosition = position;
						attribute.ThemeClass = css;

						if (readOnlyVariableInGeneral.HasValue)
                        {
							attribute.ReadOnly = readOnlyVariableInGeneral.Value;
						}

						LanviRa.Utils.Variables.GetOrCreate(name, webPanel.Variables).DomainBasedOn = domain;
					}

					// Default responsive sizes are computed from the attributes just added, then
					// turned into the settings type by going through their string form.
					header.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(header.Attributes.Items, (KBModel)model).ToString());

					var tabularObject = new GeneralObject((KBModel)model, header);
					var tabularPreviewHelper = new GeneralPreviewHelper(webPanel);
					content = tabularPreviewHelper.ApplyWebFormTransformations(tabularObject, esInstance);
					break;

				case LayoutType_Enum.DataPanel:

					(string, WebPanel) subWwComponent = default;
					// Only the boolean result is used here. The component filled in through ref is
					// not read afterwards.
					bool addSubWw = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWwComponent);

					if(addSubWw)
                    {
						// The returned element is not kept. It only has to exist in the entity
						// manager, and the helper is told about it through addSubWw.
						AddSubWorkWithHeader(entitymanagerElement, model);
					}

					var headerElement = AddGeneralHeader(componentsElement);

					var holder = new EntityManagerObject((KBModel)model, entitymanagerElement);
					var holderPreviewHelper = new EntityManagerPreviewHelper(webPanel, addSubWw);
					content = holderPreviewHelper.ApplyWebFormTransformations(holder, esInstance);
					break;

				default:
					// Any layout type other than the four handled ones throws.
					throw new Exception($"Unexpected component layout object type '{layoutType}'.");
			}

			// Storing the content keeps the out panel in step with the returned string, including
			// the error HTML cases.
			webPanel.WebForm.EditableContent = content;
			return content;
		}

		/// <summary>
		/// The argument must be a ComponentsElement. Adds a "General" component described as "Form"
		/// with three bottom-placed sample buttons, primary, secondary and tertiary, each with its
		/// own button class.
		/// </summary>
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			var header = (GeneralElement)((ComponentsElement)componentsElement).AddGeneral("Preview");
			header.Code = "General";
			header.Description = "Form";
			header.Actions = new ActionsElement();

			var Action1 = new ActionElement("Primary");
			Action1.Caption = "Primary button";
			Action1.Layout = "Bottom";
			Action1.ButtonClass = "LanviRaButton_MainAction";
			header.Actions.Add(Action1);

			Action1 = new ActionElement("Secondary");
			Action1.Caption = "Secondary button";
			Action1.Layout = "Bottom";
			Action1.ButtonClass = "Button_Standard";
			header.Actions.Add(Action1);

			Action1 = new ActionElement("Tertiary");
			Action1.Caption = "Tertiary button";
			Action1.Layout = "Bottom";
			Action1.ButtonClass = "LanviRaButton_MinimalAction";
			header.Actions.Add(Action1);

			return header;
		}

		/// <summary>
		/// The arguments must be an EntityManagerElement and a KBModel. Adds a "SubWW" component
		/// with a dummy related transaction and the page count from the instance's grid settings.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			var swwElement = (SubWorkWithElement)((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			swwElement.Description = "Grid";
			swwElement.NoResultsLabel = "There are no objects to show.";
			swwElement.PageCount = swwElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			swwElement.RelatedTransaction = new Transaction((KBModel)model);
			swwElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			swwElement.Code = "SubWW";
			return swwElement;
		}

		/// <summary>
		/// gridElement must also implement IK2BESComponent and IGarroTixInstanceElement, because
		/// the casts below throw otherwise. Adds actions, grid columns, a selection check box,
		/// paging and two filters, and creates a panel variable for each so the helper's generated
		/// controls have variables to bind to.
		/// </summary>
		private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			Variable variable;

			var grid = gridElement;
			var component = (IK2BESComponent)gridElement;
			var instance = ((IGarroTixInstanceElement)gridElement).Instance;

			// Add the available actions with their variables
			component.Actions = new ActionsElement();
			// Actions follow the enumeration order of the shared static set, so names added
			// through AddAction also show up here.
			foreach (string action in availableActions)
			{
				var actionElement = component.Actions.AddAction(action);
				esInstance.CopyPropertiesFromSettings(actionElement, grid);
				variable = LanviRa.Utils.Variables.GetOrCreate(action, webPanel.Variables);
				// Only "Insert" gets a character variable. Every other action, including ones
				// added later, gets a bitmap variable.
				if (action.Equals("Insert"))
				{
					variable.Type = eDBType.CHARACTER;
				}
				else
				{
					variable.Type = eDBType.BITMAP;
				}
			}

			// Actions shown in the grid rows
			variable = LanviRa.Utils.Variables.GetOrCreate("Action1", webPanel.Variables);
			variable.Type = eDBType.CHARACTER;
			var rowAction = component.Actions.AddAction(variable.Name);
			rowAction.Layout = "InGrid";
			rowAction.MoveToOverflowMenu = "Always";

			variable = LanviRa.Utils.Variables.GetOrCreate("Action2", webPanel.Variables);
			variable.Type = eDBType.CHARACTER;
			rowAction = component.Actions.AddAction(variable.Name);
			rowAction.Layout = "InGrid";
			rowAction.MoveToOverflowMenu = "Always";

			// Add Grid columns
			var columns = new List<(string Name, string Description, Domain Domain)>()
			{
				("FirstColumn","Id",GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn","Last Name",GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn","BirthDate",GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal","Is Local",GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate","Added",GetTmpDomain(DomainTypes.DateTime))
            };

			// Each of the five columns also gets a boolean variable whose name is derived from the
			// column name by the common helper.
			foreach ((string name, string description, Domain domain) in columns)
			{
				var attribute = grid.Attributes.AddVariable(name);
				attribute.Description = description;
				attribute.UseInWorkWith = true;
				attribute.BasedOn = domain;
				attribute.AllowRuntimeColumnSelection = true;

				variable = LanviRa.Utils.Variables.GetOrCreate(name, webPanel.Variables);
				variable.DomainBasedOn = domain;

				variable = LanviRa.Utils.Variables.GetOrCreate(GarmeLin.K2B.Common.CommonElements.CommonVariable.GetIsVisibleVariableNameForVariable(name), webPanel.Variables);
				variable.Type = eDBType.Boolean;
			}

			// Selection variable shown as a check box
			variable = LanviRa.Utils.Variables.GetOrCreate("Selected", webPanel.Variables);
			variable.Type = eDBType.Boolean;
			variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Check_Box);

			// Grid settings
			grid.Attributes.AllowRuntimeColumnSelection = instance.Settings.Grid.AllowRuntimeColumnSelection;
			grid.Attributes.PageOptions = instance.Settings.Grid.PageDefaultOptions;
			grid.Attributes.Page = instance.Settings.Grid.WorkWithGrid.Page;
			// The rows-per-page combo box is only created when default page options are
			// configured; its values are derived from that same setting.
			if (!string.IsNullOrWhiteSpace(instance.Settings.Grid.PageDefaultOptions))
			{
				// Store rows per page variable
				variable = LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Combo_Box);
				variable.SetPropertyValue("ControlValues", GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper.GetRowsPerPageVariableValues(instance.Settings.Grid.PageDefaultOptions));
			}

			// Add filter attributes
			grid.Filter = new FilterElement();
			var filter = grid.Filter;
			filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			// Simple filter attribute based on the first grid column
			var filterAttribute = filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.Left;
			variable = LanviRa.Utils.Variables.GetOrCreate(filterAttribute.Name, webPanel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

			// Range filter attribute
			filterAttribute = filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterAttribute.Description = LanviRa.Utils.Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			// The range filter goes on the left only when the pattern instance name contains
			// "Vertical"; otherwise it goes on the right.
			filterAttribute.ElementRelativePosition = instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Left : ElementRelativePositionEnum.Right;

			// A range filter needs separate from and to variables, both named from the filter name
			// and sharing its numeric domain.
			var fromVariable = LanviRa.Utils.Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), webPanel.Variables);
			fromVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;
			var toVariable = LanviRa.Utils.Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), webPanel.Variables);
			toVariable.DomainBasedOn = filterAttribute.BasedOn as Domain;
		}

		/// <summary>
		/// Deletes one domain per DomainTypes value, using the same names GetTmpDomain saves, from
		/// the model given by Context.Model.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach(var domainType in (DomainTypes[])Enum.GetValues(typeof(DomainTypes)))
            {
				KBObjectUtils.Delete(LanviRa.Utils.Context.Model, typeof(Domain).GUID, TmpDomainName(domainType));
			}
        }

		/// <summary>
		/// The set is static, so every provider instance and every later preview shares the same
		/// action list.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string>()
        {
			"Insert",
			"Update",
			"Delete"
        };

		/// <summary>
		/// Names already present are ignored, so the set never holds duplicates.
		/// </summary>
		public void AddAction(string actionName)
        {
			if(!availableActions.Contains(actionName))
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
		/// <summary>
		/// For example, DomainTypes.Numeric gives "K2BT_tmpNumeric".
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
        {
			return $"K2BT_tmp{type}";
        }

		/// <summary>
		/// An existing domain with the temporary name is reused, so each type is built and saved at
		/// most once until DropTmpDomains runs. Otherwise a new domain is configured by type; for
		/// example, DateTime gets length 10 and 2 decimals. A type with no case returns null
		/// without saving anything.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
        {
			// This looks in Context.Model, not in the model passed to GetSampleContent.
			Domain domain = Domain.Get(LanviRa.Utils.Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain != null)
			{
				return domain;
			}

			domain = new Domain(LanviRa.Utils.Context.Model);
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
					domain.Type = eDBType.Boolean;
					break;
				case DomainTypes.LongVarchar:
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				default:
					return null;
			}
			// The name is set and the domain saved so the next lookup finds it instead of creating
			// another.
			domain.Name = TmpDomainName(type);
			domain.Save();
			return domain;
		}
	}
}
