/*
 * Renders an HTML preview of a layout sample by building a throwaway web panel and pattern
 * instance around it. GetSampleHtml asks GetSampleContent for the sample's form XML. Then, for
 * each sample component that has a web panel, it builds that component's own form the same way,
 * trims it with FixWebComponentXml and splices its MainTable into the placeholder component node.
 * GetSampleContent picks one of four layout branches from the sample's layout type property,
 * filling grids through AddGridElements and headers through AddGeneralHeader or
 * AddSubWorkWithHeader. Temporary domains are created on demand by GetTmpDomain and removed by
 * DropTmpDomains, and AddAction and RemoveAction change the static action set that grids use.
 */
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;

using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : BasePreviewProvider
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static LayoutPreviewProvider()
		{
			// Seeds the static action set with three names. AddGridElements creates one grid
			// action and one variable per entry, so AddAction and RemoveAction change every later
			// preview, whichever instance calls them.
			availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName, string colorVariant)
		{
			// Every GetSampleContent call below receives this model, so the outer panel and the
			// component panels are built in the same model.
			KBModel model = sampleObject.Model;

			XmlDocument webComponentWpXml = new XmlDocument();
			// The outer call passes SampleComponents so the MasterSlave branch can look for a
			// SubWW component. Its out panel is the one whose form and variables collect every
			// spliced component, and it is the panel finally rendered.
			webComponentWpXml.LoadXml(GetSampleContent(sampleObject, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel componentSampleObject));

			foreach ((string, WebPanel) item in SampleComponents)
			{
				// Entries without a web panel are skipped, and their placeholder node stays in the
				// XML unchanged.
				if (item.Item2 != null)
				{
					// The placeholder is found by the control name derived from the component's
					// code; if the outer form has no such node, nothing is spliced for that entry.
					XmlNode wpNode = webComponentWpXml.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent(item.Item1)}']");
					if (wpNode != null)
					{
						XmlDocument wwRelatedXml = new();
						// Passing null components builds this component on its own, with no nested
						// components; relatedWebPanel receives its variables.
						string sampleContent = GetSampleContent(item.Item2, null, model, ReadOnlyVariableInGeneral, out WebPanel relatedWebPanel);

						wwRelatedXml.LoadXml(sampleContent);
						// Only the component form's MainTable is spliced; if it is missing, the
						// placeholder stays.
						var sampleTable = wwRelatedXml.SelectSingleNode("//table[@controlName='MainTable']");
						if (sampleTable != null)
						{
							// Trims the table in place before it is imported, using the component
							// panel's own layout type rather than the outer sample's.
							FixWebComponentXml(item.Item2.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), sampleTable);
							// ImportNode with a deep copy is needed because the table belongs to a
							// different XmlDocument; ReplaceChild then swaps the placeholder for
							// the copy.
							wpNode.ParentNode.ReplaceChild(webComponentWpXml.ImportNode(sampleTable, true), wpNode);

							// The spliced controls reference the component panel's variables, so
							// those variables are copied into the outer panel.
							Variables.Copy(relatedWebPanel.Parts.Get<VariablesPart>(), componentSampleObject.Variables);
							// The whole updated document is written back after each splice, so the
							// form carries every component spliced so far.
							componentSampleObject.WebForm.EditableContent = webComponentWpXml.InnerXml;

							try
							{
								// Reading the content back is what surfaces errors in the written
								// form; the value itself is discarded.
								string tmp = componentSampleObject.WebForm.EditableContent;
							}
							catch (Exception ex)
							{
								// The message is XML-escaped so characters such as < or & cannot
								// break the error markup. The first failure ends the loop and
								// returns this page instead of the preview.
								string message = System.Security.SecurityElement.Escape(ex.Message);
								return $"<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {message}</div></body>";
							}
						}
					}
				}
			}
			// Renders the outer panel, with all spliced components, in the chosen style and color
			// variant.
			return GetHtmlBody(componentSampleObject, style, styleName, colorVariant, null);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			// For form layouts the method walks down past the wrapper: into a first child row,
			// then into a first child cell, then into whatever first child follows. For example,
			// table > row > cell > table ends on the inner table. Reassigning the parameter only
			// moves the inspection point; the nodes still belong to the caller's tree.
			if (layoutType == LayoutType_Enum.FormLayout && webComponentXml.ChildNodes.Count > 0)
			{
				if (webComponentXml.ChildNodes[0].Name == "row")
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
			// Removal needs a first child named row; a node with no children, or with a first
			// child of another name, is left as is.
			if (webComponentXml.ChildNodes.Count <= 0)
			{
				return;
			}
			if (webComponentXml.ChildNodes[0].Name != "row")
			{
				return;
			}
			// The XPath begins with //, so it matches an errorviewer anywhere in the owning
			// document, not only inside this row.
			if (webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") == null)
			{
				return;
			}
			// Drops that first row from the caller's table, which is then imported without it.
			webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
		}
		#region Generate default sampleObject to be used by layout


		/// <summary>
		/// Builds a new web panel with the sample's module, name and copied variables, and returns
		/// its form XML after the helper for the sample's layout type transforms it. Parameters
		/// typed object are cast back to KBObject, Entity, PropertiesObject and KBModel, so
		/// arguments of any other type throw InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetSampleContent(object sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
		{
			// Create web component
			webPanel = new WebPanel((KBModel)model);
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((Entity)sampleObject).Name;
			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);

			// This starts as the sample's own form. Every known layout branch overwrites it,
			// except the general and sub layout branches when their export entry is missing, which
			// replace it with an error page.
			string result = webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

			// The layout type property selects the switch branch; a value outside the four handled
			// cases throws.
			LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			PatternInstance es;
			// The pattern instance is parented to the new panel and named after it plus Preview;
			// for example, Customer gives CustomerPreview.
			es = new PatternInstance((KBModel)model, SELDAZOPattern.EntityServices.Guid);
			es.Name = webPanel.Name + "Preview";
			es.Parent = webPanel;

			GarroTixInstance esInstance = new GarroTixInstance(es);

			TransactionElement transElement;
			// A single transaction element with an unsaved dummy transaction is the root of the
			// work-with, entity manager and general elements built below.
			transElement = esInstance.AddTransaction();

			transElement.Transaction = new Transaction((KBModel)model);
			transElement.Transaction.Name = "DummyPreviewTransaction";
			transElement.AllowEventSubscription = true;
			transElement.AllowUserComments = true;

			// Only the FormLayout branch uses this list; each entry becomes a form-section
			// variable and a panel variable of the same name.
			var attributes = new List<(string attName, string attDesc, ElementRelativePositionEnum elementRelPosition, Domain attBasedOn, string attThemeClass)>
			{
				(attName:"CustomerId", attDesc: "Id", elementRelPosition: ElementRelativePositionEnum.Horizontal, attBasedOn: GetTmpDomain(DomainTypes.Numeric), attThemeClass: "Attribute_Trn"),
				(attName:"CustomerFirstName", attDesc: "First Name", elementRelPosition: ElementRelativePositionEnum.Vertical, attBasedOn: GetTmpDomain(DomainTypes.Character), attThemeClass: "Attribute_Trn"),
				(attName:"CustomerLastName", attDesc: "Last Name", elementRelPosition: ElementRelativePositionEnum.Horizontal, attBasedOn: GetTmpDomain(DomainTypes.Varchar), attThemeClass: "Attribute_Trn"),
				(attName:"CustomerBirthDate", attDesc: "BirthDate", elementRelPosition: ElementRelativePositionEnum.Horizontal, attBasedOn: GetTmpDomain(DomainTypes.Date), attThemeClass: "Attribute_TrnDate"),
				(attName:"CustomerAddedDate", attDesc: "Added", elementRelPosition: ElementRelativePositionEnum.Horizontal, attBasedOn: GetTmpDomain(DomainTypes.DateTime), attThemeClass: "Attribute_TrnDateTime"),
				(attName:"CustomerIsLocal", attDesc: "Is Local", elementRelPosition: ElementRelativePositionEnum.Vertical, attBasedOn: GetTmpDomain(DomainTypes.Boolean), attThemeClass: "Attribute_Trn"),
				(attName:"CustomerComments", attDesc: "Comments", elementRelPosition: ElementRelativePositionEnum.Horizontal, attBasedOn: GetTmpDomain(DomainTypes.LongVarchar), attThemeClass: "Attribute_Trn")
			};
			EntityManagerElement entityManagerElement = transElement.AddEntityManager();
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Cards";

			ComponentsElement componentsElement = entityManagerElement.Components;
			// componentsElement is the entity manager's Components object; the FormLayout and
			// MasterSlaveLayout branches add the general header to it.
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Cards";

			switch (layoutType)
			{
				case LayoutType_Enum.GeneralLayout:
					// WW
					WorkWithElement workWith = transElement.AddWorkWith();
					workWith.Description = "Object description";
					workWith.NoResultsLabel = "There are no objects to show.";
					// The page count comes from the instance's work-with grid settings.
					workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					var component = new WebPanel((KBModel)model);
					//Get Configured w/wp from DSC
					var webPanelRelatedXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (webPanelRelatedXml == null)
					{
						SELDAZOOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
						result = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
						// The break leaves result as the error page, which is still stored in the
						// form and returned.
						break;
					}
					// The export XML is imported into a fresh panel, which becomes the layout
					// object for the work-with element.
					LanviRa.Utils.ImportExport.ImportInObject(webPanelRelatedXml.OuterXml, component);
					workWith.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(component);

					workWith.Attributes = new AttributesElement((KBModel)model);

					// Grid
					AddGridElements(webPanel, esInstance, workWith);

					WorkWithObject wwObj = new WorkWithObject((KBModel)model, workWith);
					var wwHelper = new WorkWithPreviewHelper(webPanel);
					// The helper turns the work-with object into form XML for this panel, and that
					// XML becomes the result.
					result = wwHelper.ApplyWebFormTransformations(wwObj, esInstance);
					break;
				case LayoutType_Enum.SubLayout:
					// SubWW sample object
					SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);

					// Uses the same export lookup as the general branch; here the layout panel's
					// variables are also copied into this panel.
					component = new WebPanel((KBModel)model);
					//Get Configured w/wp from DSC
					webPanelRelatedXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (webPanelRelatedXml == null)
					{
						SELDAZOOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
						result = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
					}
					else
					{
						LanviRa.Utils.ImportExport.ImportInObject(webPanelRelatedXml.OuterXml, component);
						subWorkWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(component);

						// Attributes
						subWorkWithElement.Attributes = new AttributesElement();

						// Variables
						Variables.Copy(component.Variables, webPanel.Variables);

						// Grid
						AddGridElements(webPanel, esInstance, subWorkWithElement);

						// Every panel variable, including copied and grid ones, gets a sequential
						// Id starting at 100; three variables get 100, 101 and 102 in enumeration
						// order.
						var att = 100;
						foreach (var variable in webPanel.Variables.Variables)
						{
							variable.Id = att++;
						}

						var wwSubHelper = new SubWorkWithPreviewHelper(webPanel);
						result = wwSubHelper.ApplyWebFormTransformations(new SubWorkWithObject((KBModel)model, subWorkWithElement), esInstance);
					}
					break;
				case LayoutType_Enum.FormLayout:
					// General sample object
					GeneralElement generalForm;
					generalForm = AddGeneralHeader(componentsElement);
					generalForm.Modes.Update = true;
					generalForm.Modes.Delete = true;
					esInstance.AddStandardActions(generalForm, true);

					generalForm.ContentInDisplayMode = "Attributes";
					generalForm.ContentInEditModes = "Attributes";
					generalForm.Attributes = new AttributesInFormSectionElement();

					foreach (var attribute in attributes)
					{
						var attElement = generalForm.Attributes.AddVariableInFormSection(attribute.attName);
						attElement.Description = attribute.attDesc;
						attElement.BasedOn = attribute.attBasedOn;
						attElement.ElementRelativePosition = attribute.elementRelPosition;
						attElement.ThemeClass = attribute.attThemeClass;
						// A null flag leaves each attribute's ReadOnly at its default; a value
						// applies to all seven attributes.
						if (readOnlyVariableInGeneral != null)
						{
							attElement.ReadOnly = readOnlyVariableInGeneral.Value;
						}
						var variableAttribute = Variables.GetOrCreate(attribute.attName, webPanel.Variables);
						variableAttribute.DomainBasedOn = attribute.attBasedOn;
					}

					// Default responsive sizes are computed from the added attribute items, turned
					// into a string and parsed back through the type converter.
					var responsiveSizesValue = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalForm.Attributes.Items, (KBModel)model).ToString();
					generalForm.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(responsiveSizesValue);

					GeneralObject esInstanceGeneral = new GeneralObject((KBModel)model, generalForm);

					var generalHelper = new GeneralPreviewHelper(webPanel);
					result = generalHelper.ApplyWebFormTransformations(esInstanceGeneral, esInstance);
					break;
				case LayoutType_Enum.MasterSlaveLayout:
					(string, WebPanel) foundComponent = default;
					// The SubWW header is added only when the component list has a SubWW entry,
					// and the same flag goes to the helper. The general header is added in both
					// cases.
					var isPresentInAppComponents = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref foundComponent);
					if (isPresentInAppComponents)
					{
						AddSubWorkWithHeader(entityManagerElement, model);
					}
					AddGeneralHeader(componentsElement);

					var entityManagerObject = new EntityManagerObject((KBModel)model, entityManagerElement);
					var entityManagerHelper = new EntityManagerPreviewHelper(webPanel, isPresentInAppComponents);
					result = entityManagerHelper.ApplyWebFormTransformations(entityManagerObject, esInstance);
					break;
				default:
					throw new Exception($"Unexpected component layout object type '{layoutType}'.");
			}
			// Stores the result, including an error page, in the panel returned through webPanel,
			// so that panel's form matches the returned string.
			webPanel.WebForm.EditableContent = result;
			return result;
		}
		#endregion

		#region SampleObject Helpers
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			// Adds a general element under the components, with code General and three bottom
			// buttons, each with its own button class.
			GeneralElement generalForm = ((ComponentsElement)componentsElement).AddGeneral("Preview");
			generalForm.Code = "General";
			generalForm.Description = "Form";

			// Test actions
			generalForm.Actions = new ActionsElement();
			ActionElement actionElement = new ActionElement("Primary");
			actionElement.Caption = "Primary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "LanviRaButton_MainAction";
			generalForm.Actions.Add(actionElement);

			actionElement = new ActionElement("Secondary");
			actionElement.Caption = "Secondary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "Button_Standard";
			generalForm.Actions.Add(actionElement);

			actionElement = new ActionElement("Tertiary");
			actionElement.Caption = "Tertiary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "LanviRaButton_MinimalAction";
			generalForm.Actions.Add(actionElement);

			return generalForm;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			// The sub work-with gets code SubWW, the code the MasterSlave branch looks for, and an
			// unsaved dummy related transaction.
			var subWorkWithElement = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWorkWithElement.Description = "Grid";
			subWorkWithElement.NoResultsLabel = "There are no objects to show.";
			subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

			subWorkWithElement.RelatedTransaction = new Transaction((KBModel)model);
			subWorkWithElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWorkWithElement.Code = "SubWW";

			return subWorkWithElement;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void AddGridElements(object webPanel, object esInstance, object gridElement)
		{
			#region Attributes and actions
			((IK2BESComponent)gridElement).Actions = new ActionsElement();

			Variable var;
			ActionElement action;

			// Adds one action per entry in the static set, with properties copied from instance
			// settings; HashSet enumeration order is unspecified, so the action order may differ
			// from insertion order. The Insert variable is character and every other action
			// variable is bitmap.
			foreach (string actionName in availableActions)
			{
				action = ((IK2BESComponent)gridElement).Actions.AddAction(actionName);
				((GarroTixInstance)esInstance).CopyPropertiesFromSettings(action, (IGridElement)gridElement);
				var = Variables.GetOrCreate(actionName, ((WebPanel)webPanel).Variables);
				if (actionName == "Insert")
				{
					var.Type = eDBType.CHARACTER;
				}
				else
				{
					var.Type = eDBType.BITMAP;
				}
			}

			// Adds two extra character actions shown in the grid, both always moved to the
			// overflow menu.
			var = Variables.GetOrCreate("Action1", ((WebPanel)webPanel).Variables);
			var.Type = eDBType.CHARACTER;

			action = ((IK2BESComponent)gridElement).Actions.AddAction(var.Name);
			action.Layout = "InGrid";
			action.MoveToOverflowMenu = "Always";

			var = Variables.GetOrCreate("Action2", ((WebPanel)webPanel).Variables);
			var.Type = eDBType.CHARACTER;

			action = ((IK2BESComponent)gridElement).Actions.AddAction(var.Name);
			action.Layout = "InGrid";
			action.MoveToOverflowMenu = "Always";

			List<(string name, string description, Domain basedOn)> columns = new List<(string name, string description, Domain basedOn)>
			{
				("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
			};

			// Each column gets a grid variable with runtime column selection, a panel variable of
			// the column's domain, and a boolean visibility variable named by
			// GetIsVisibleVariableNameForVariable.
			foreach ((string name, string description, Domain basedOn) column in columns)
			{
				VariableElement variableElement = ((IGridElement)gridElement).Attributes.AddVariable(column.name);
				variableElement.Description = column.description;
				variableElement.UseInWorkWith = true;
				variableElement.BasedOn = column.basedOn;
				variableElement.AllowRuntimeColumnSelection = true;

				var = Variables.GetOrCreate(column.name, ((WebPanel)webPanel).Variables);
				var.DomainBasedOn = column.basedOn;

				var = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(column.name), ((WebPanel)webPanel).Variables);
				var.Type = eDBType.BOOLEAN;
			}

			// Selected is a boolean variable shown as a checkbox.
			var = Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
			var.Type = eDBType.BOOLEAN;
			var.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

			((IGridElement)gridElement).Attributes.AllowRuntimeColumnSelection = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.AllowRuntimeColumnSelection;
			((IGridElement)gridElement).Attributes.PageOptions = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions;
			((IGridElement)gridElement).Attributes.Page = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.WorkWithGrid.Page;

			// The rows-per-page combo box is created only when the page options string has
			// non-blank text; its values are derived from that string.
			if (!string.IsNullOrWhiteSpace(((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions))
			{
				var = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
				var.Type = eDBType.NUMERIC;
				var.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
				var.SetPropertyValue("ControlValues", GarmeLin.SELDAZO.Common.CommonElements.CommonGridGenerationHelper.GetRowsPerPageVariableValues(((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions));
			}
			#endregion

			((IGridElement)gridElement).Filter = new FilterElement()
			{
				IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.IncludeGenericFilter
			};

			FilterAttributeElement filterAttribute;

			// The Name filter is a standard character filter whose condition references the
			// FirstColumn variable; its description is the name split on camel case.
			filterAttribute = ((IGridElement)gridElement).Filter.AddFilterAttribute("Name");

			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.ElementRelativePosition = ElementRelativePositionEnum.Horizontal;

			var = Variables.GetOrCreate(filterAttribute.Name, ((WebPanel)webPanel).Variables);
			var.DomainBasedOn = filterAttribute.BasedOn as Domain;

			filterAttribute = ((IGridElement)gridElement).Filter.AddFilterAttribute("Age");

			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			// The Age filter is a numeric range with separate from and to variables. It is placed
			// horizontally when the instance name contains Vertical, otherwise vertically.
			filterAttribute.ElementRelativePosition = ((IGarroTixInstanceElement)gridElement).Instance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Horizontal : ElementRelativePositionEnum.Vertical;

			var = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
			var.DomainBasedOn = filterAttribute.BasedOn as Domain;

			var = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttribute.Name), ((WebPanel)webPanel).Variables);
			var.DomainBasedOn = filterAttribute.BasedOn as Domain;
		}
		#endregion
		/// <summary>
		/// The name encodes the enum member, so Numeric gives K2BT_tmpNumeric; GetTmpDomain and
		/// DropTmpDomains both use it, so lookup and deletion reach the same objects.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string TmpDomainName(DomainTypes type) => $"K2BT_tmp{type.ToString()}";

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Domain GetTmpDomain(DomainTypes type)
		{
			// Uses Context.Model, not the model passed to GetSampleContent.
			var model = Context.Model;
			var ret = Domain.Get(model, new QualifiedName(TmpDomainName(type)));
			// An existing domain with this name is reused as it is, even if its type or length has
			// changed since it was created.
			if (ret != null)
				return ret;

			ret = new Domain(model);
			ret.Name = TmpDomainName(type);
			// Type and size per kind: numeric 10, date 10, datetime 10 with 2 decimals, varchar
			// and character 20, long varchar 239, and no length for boolean.
			switch (type)
			{
				case DomainTypes.Numeric:
					ret.Type = eDBType.NUMERIC;
					ret.Length = 10;
					break;
				case DomainTypes.Date:
					ret.Type = eDBType.DATE;
					ret.Length = 10;
					break;
				case DomainTypes.DateTime:
					ret.Type = eDBType.DATETIME;
					ret.Length = 10;
					ret.Decimals = 2;
					break;
				case DomainTypes.Boolean:
					ret.Type = eDBType.BOOLEAN;
					break;
				case DomainTypes.Varchar:
					ret.Type = eDBType.VARCHAR;
					ret.Length = 20;
					break;
				case DomainTypes.LongVarchar:
					ret.Type = eDBType.LONGVARCHAR;
					ret.Length = 239;
					break;
				case DomainTypes.Character:
					ret.Type = eDBType.CHARACTER;
					ret.Length = 20;
					break;
				default:
					// An unhandled kind returns null before Save, so no domain is stored.
					return null;
			}
			// Saving adds the domain to the model, so the next call finds it instead of creating
			// another.
			ret.Save();

			return ret;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			// Deletes one domain per enum member by its temporary name, including kinds
			// GetTmpDomain never creates; afterwards GetTmpDomain creates them anew.
			foreach (DomainTypes t in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(t));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddAction(string actionName)
		{
			// Changes the static set shared by all instances, so the action appears in grids built
			// after this call; a name already present is ignored.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveAction(string actionName)
		{
			// Removing a name that is not in the set does nothing.
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
	}
}
