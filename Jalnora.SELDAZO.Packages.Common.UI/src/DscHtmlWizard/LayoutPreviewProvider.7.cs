/*
 * Renders an HTML preview of a sample layout object by building a temporary web panel and a
 * pattern instance around a dummy transaction, then letting a preview helper chosen by layout type
 * transform the web form. GetSampleHtml renders the sample once through GetSampleContent and then
 * once more for each embedded component. It splices each component's MainTable into the host form
 * in place of its placeholder node and merges the component's variables into the host panel before
 * calling GetHtmlBody. GetSampleContent fills the element tree with fixed demonstration actions,
 * columns and filters through AddGeneralHeader, AddSubWorkWithHeader and AddGridElements. Their
 * types come from temporary domains that GetTmpDomain reuses or saves in the current model and
 * that DropTmpDomains deletes by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Architecture.Common.Objects;
using System.Xml;
using System.Xml.Linq;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Artech.Udm.Framework;
using System.Security;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using System.Runtime.CompilerServices;
using GarmeLin.GarroTix;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common;
using Artech.Genexus.Common.Properties;
using G = Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : BasePreviewProvider
	{
		#region Implementation of IPreviewProvider

		/// <summary>
		/// Returns the rendered body, or an error body if reading back a spliced form throws; that
		/// error ends both the loop and the method.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName, string colorVariant)
		{
			KBModel model = sampleObject.Model;
			XmlDocument webFormXml = new XmlDocument();
			WebPanel webPanel;
			// The out parameter hands back the host panel, which accumulates the spliced form and
			// merged variables and is what GetHtmlBody finally renders.
			webFormXml.LoadXml(GetSampleContent(sampleObject, SampleComponents, model, ReadOnlyVariableInGeneral, out webPanel));
			// Pairs with a null component are skipped, as are components whose placeholder node is
			// not found in the host form, so those placeholders stay as they are.
			foreach (var (controlName, component) in SampleComponents)
			{
				if (component != null)
				{
					var layoutNode = webFormXml.SelectSingleNode(string.Format("//component[@controlName='{0}']", ControlNames.ComponentWebComponent(controlName)));
					if (layoutNode != null)
					{
						XmlDocument comp = new XmlDocument();
						// A component is rendered with no sample components of its own, so
						// splicing goes one level deep only.
						string comp1 = GetSampleContent(component, null, model, ReadOnlyVariableInGeneral, out WebPanel compPanel);
						comp.LoadXml(comp1);
						// Only the component's MainTable is kept; if the component form has none,
						// nothing is spliced for it.
						XmlNode mainTable = comp.SelectSingleNode("//table[@controlName='MainTable']");
						if (mainTable != null)
						{
							FixWebComponentXml(component.GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType"), mainTable);
							// ImportNode makes a deep copy owned by webFormXml, because a node
							// from one XmlDocument cannot be inserted into another.
							layoutNode.ParentNode.ReplaceChild(webFormXml.ImportNode(mainTable, true), layoutNode);
							// The spliced table's controls refer to the component's variables, so
							// they are copied into the host panel's variables.
							LanviRa.Utils.Variables.Copy(compPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
							// The host form is rewritten after every splice. The read inside the
							// try only checks that the panel accepts the new content; if it
							// throws, the message is escaped and shown in a red box.
							webPanel.WebForm.EditableContent = webFormXml.InnerXml;
							try
							{
								var tmpEditableContent = webPanel.WebForm.EditableContent;
							}
							catch (Exception e)
							{
								return String.Format("<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {0}</div></body>", SecurityElement.Escape(e.Message));
							}
						}
					}
				}
			}
			return GetHtmlBody(webPanel, style, styleName, colorVariant, null);
		}

		/// <summary>
		/// Trims a component's MainTable before splicing. For VerticalCondensed it first descends
		/// table → first row → first cell → first child, e.g. table/row/cell/X ends on X, and the
		/// removal test then applies to X rather than the table.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixWebComponentXml(Constants.LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == Constants.LayoutType_Enum.VerticalCondensed)
			{
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
					webComponentXml = webComponentXml.ChildNodes[0];		// get the row
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
					webComponentXml = webComponentXml.ChildNodes[0];		// get the cell
				if (webComponentXml.ChildNodes.Count > 0)
					webComponentXml = webComponentXml.ChildNodes[0];
			}
			// The leading "//" in the XPath searches from the document root, so the test holds
			// when any errorviewer exists in the component document and the node's first child is
			// a row; that first row is then removed.
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
				webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);	// remove the current row
		}

		#endregion

		/// <summary>
		/// Builds a throwaway web panel plus an Entity Services instance around a dummy
		/// transaction, renders the layout chosen by the sample's LanviRa_LayoutType and returns
		/// the form XML; webPanel receives the panel that holds it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string controlName, WebPanel component)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
		{
			// The new panel takes the sample's module and name, so its QualifiedNameString is the
			// key later used to look up the sample in the Design System Configuration export.
			webPanel = new WebPanel(model);
			webPanel.Module = sampleObject.Module;
			webPanel.Name = sampleObject.Name;
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

			// The cast throws InvalidCastException if the sample is not a PropertiesObject.
			Jalnora.Common.Properties.PropertiesObject propObj = (Jalnora.Common.Properties.PropertiesObject)sampleObject;
			Constants.LayoutType_Enum layoutType = propObj.GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType");
			// The pattern instance is parented to the temporary panel and named after it, e.g. a
			// sample called Form gives "FormPreview".
			PatternInstance esPatternInstance = new PatternInstance(model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
			esPatternInstance.Name = webPanel.Name + "Preview";
			esPatternInstance.Parent = webPanel;
			GarroTixInstance esInstance = new GarroTixInstance(esPatternInstance);
			TransactionElement transaction = esInstance.AddTransaction();
			transaction.Transaction = new Transaction(model);
			transaction.Transaction.Name = "DummyPreviewTransaction";
			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;
			string result;
			// Demonstration attributes, used only by the VerticalCondensed branch: variable name,
			// caption, relative position, domain and theme class. The GetTmpDomain calls still run
			// on every call, creating and saving any missing temporary domains whatever the
			// layout.
			var att = new List<(string Name, string Description, ElementRelativePositionEnum rPos, Domain domain, string themeClass)>()
			{
				("CustomerId","Id", ElementRelativePositionEnum.Stacked, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
				("CustomerFirstName", "First Name", ElementRelativePositionEnum.SideBySide, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
				("CustomerLastName","Last Name", ElementRelativePositionEnum.Stacked, GetTmpDomain(DomainTypes.Varchar),"Attribute_Trn"),
				("CustomerBirthDate","BirthDate", ElementRelativePositionEnum.Stacked, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
				("CustomerAddedDate","Added", ElementRelativePositionEnum.Stacked, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
				("CustomerIsLocal","Is Local", ElementRelativePositionEnum.SideBySide, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
				("CustomerComments","Comments", ElementRelativePositionEnum.Stacked, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
			};
			EntityManagerElement entityManagerElement = transaction.AddEntityManager();
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Cards";

			ComponentsElement componentsElement = entityManagerElement.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Cards";
			// Every case either sets result or throws, so result is assigned before it is stored
			// below; layout types not listed fall to the exception.
			switch (layoutType)
			{
				case Constants.LayoutType_Enum.VerticalS1:
					WorkWithElement workWithElement = transaction.AddWorkWith();
					workWithElement.Description = "Object description";
					workWithElement.NoResultsLabel = "There are no objects to show.";
					workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					WebPanel webPanelPreview = new WebPanel(model);
					// The layout template is the sample's own entry in the Design System
					// Configuration export, found by qualified name and type. A missing entry is
					// logged, and the error body becomes result and is also written into the
					// panel's form below.
					XmlNode exportToWebPanelString = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (exportToWebPanelString == null)
					{
						K2BOutput.InternalError(String.Format("Object {0} not found in Design System Configuration export file.", webPanel.QualifiedNameString));
						result = String.Format("<body><div style=\"color:red; border: red 1px solid\">Object {0} not found in Design System Configuration export file.</div></body>", webPanel.QualifiedNameString);
						break;
					}
					// The exported object is imported into a fresh panel, which then serves as the
					// work-with's preview layout object.
					ImportExport.ImportInObject(exportToWebPanelString.OuterXml, webPanelPreview);
					workWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(webPanelPreview);
					workWithElement.Attributes = new AttributesElement(model);
					// Adds actions, columns and filters and creates each matching variable in
					// webPanel, so the transformed form can bind its controls.
					AddGridElements(webPanel, esInstance, workWithElement);
					WorkWithObject workWithObject = new WorkWithObject(model, workWithElement);
					WorkWithPreviewHelper workWithPreviewHelper = new WorkWithPreviewHelper(webPanel);
					result = workWithPreviewHelper.ApplyWebFormTransformations(workWithObject, esInstance);
					break;
				case Constants.LayoutType_Enum.VerticalS2:
					SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);
					WebPanel webPanelPreviewSubWorkWith = new WebPanel(model);
					XmlNode exportToWebPanelStringSubWorkWith = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					// As in VerticalS1, this branch checks for a missing export and returns an
					// error body instead of failing on null.
					if (exportToWebPanelStringSubWorkWith == null)
					{
						K2BOutput.InternalError(String.Format("Object {0} not found in Design System Configuration export file.", webPanel.QualifiedNameString));
						result = String.Format("<body><div style=\"color:red; border: red 1px solid\">Object {0} not found in Design System Configuration export file.</div></body>", webPanel.QualifiedNameString);
					}
					else
					{
						ImportExport.ImportInObject(exportToWebPanelStringSubWorkWith.OuterXml, webPanelPreviewSubWorkWith);
						subWorkWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(webPanelPreviewSubWorkWith);
						subWorkWithElement.Attributes = new AttributesElement();
						// Template variables are copied in before AddGridElements runs, so
						// GetOrCreate reuses any template variable with the same name instead of
						// adding a second one.
						LanviRa.Utils.Variables.Copy(webPanelPreviewSubWorkWith.Variables, webPanel.Variables);
						AddGridElements(webPanel, esInstance, subWorkWithElement);
						// Every variable of the host panel gets a fresh Id counting up from 100 in
						// collection order; with three variables they become 100, 101 and 102.
						int id = 100;
						foreach (G.Variable gVariable in webPanel.Variables.Variables)
							gVariable.Id = id++;
						result = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject(model, subWorkWithElement), esInstance);
					}
					break;
				case Constants.LayoutType_Enum.VerticalCondensed:
					// Builds a general component in update and delete modes, with standard actions
					// and attribute content in both display and edit modes.
					GeneralElement generalElement = AddGeneralHeader(componentsElement);
					generalElement.Modes.Update = true;
					generalElement.Modes.Delete = true;
					esInstance.AddStandardActions(generalElement, true);
					generalElement.ContentInDisplayMode = "Attributes";
					generalElement.ContentInEditModes = "Attributes";
					generalElement.Attributes = new AttributesInFormSectionElement();
					// Each demonstration entry becomes a form-section variable and a panel
					// variable sharing its domain. ReadOnly is set only when
					// readOnlyVariableInGeneral has a value; otherwise the element keeps its
					// default.
					foreach (var a in att)
					{
						var attInSection = generalElement.Attributes.AddVariableInFormSection(a.Name);
						attInSection.Description = a.Description;
						attInSection.BasedOn = a.domain;
						attInSection.ElementRelativePosition = a.rPos;
						attInSection.ThemeClass = a.themeClass;
						if (readOnlyVariableInGeneral != null)
							attInSection.ReadOnly = readOnlyVariableInGeneral.Value;
						LanviRa.Utils.Variables.GetOrCreate(a.Name, webPanel.Variables).DomainBasedOn = a.domain;
					}
					// Default responsive sizes are computed from the section items, turned into a
					// string and parsed back by the converter into the typed property.
					string tmpSizes = (TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, model)).ToString();
					generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new GarmeLin.GarroTix.Code.K2BESResponsiveSizesConverter().ConvertFrom(tmpSizes);
					result = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, generalElement), esInstance);
					break;
				case Constants.LayoutType_Enum.Vertical:
					(string, WebPanel) subWorkWithComponent = default;
					// "SubWW" is the code AddSubWorkWithHeader assigns. When a sample component
					// carries it, a sub-work-with is added before the general component and the
					// helper is told so.
					bool isSubWorkWith = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);
					if (isSubWorkWith)
					{
						AddSubWorkWithHeader(entityManagerElement, model);
					}
					generalElement = AddGeneralHeader(componentsElement);
					result = new EntityManagerPreviewHelper(webPanel, isSubWorkWith).ApplyWebFormTransformations(new EntityManagerObject(model, entityManagerElement), esInstance);
					break;
				default:
					throw new Exception(String.Format("Unexpected component layout object type '{0}'.", layoutType));
			}
			// Stored on the panel as well, so the caller's out panel holds the transformed form,
			// or the error body from the export lookup.
			webPanel.WebForm.EditableContent = result;
			return result;
		}

		/// <summary>
		/// Adds a general component named "Preview" with three bottom-laid actions, Primary,
		/// Secondary and Tertiary, each with its own button class; any existing Actions collection
		/// on it is replaced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
		{
			var componentsElement2 = componentsElement.AddGeneral("Preview");
			componentsElement2.Code = "General";
			componentsElement2.Description = "Form";
			componentsElement2.Actions = new ActionsElement();
			ActionElement action = new ActionElement("Primary");
			action.Caption = "Primary button";
			action.Layout = "Bottom";
			action.ButtonClass = "LanviRaButton_MainAction";
			componentsElement2.Actions.Add(action);
			action = new ActionElement("Secondary");
			action.Caption = "Secondary button";
			action.Layout = "Bottom";
			action.ButtonClass = "Button_Standard";
			componentsElement2.Actions.Add(action);
			action = new ActionElement("Tertiary");
			action.Caption = "Tertiary button";
			action.Layout = "Bottom";
			action.ButtonClass = "LanviRaButton_MinimalAction";
			componentsElement2.Actions.Add(action);
			return componentsElement2;
		}

		/// <summary>
		/// Adds a sub-work-with component coded "SubWW", tied to a new unsaved dummy transaction,
		/// with the page count taken from the instance's work-with grid settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
		{
			var subWorkWithElement = entityManagerElement.Components.AddSubWorkWith();
			subWorkWithElement.Description = "Grid";
			subWorkWithElement.NoResultsLabel = "There are no objects to show.";
			subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWithElement.RelatedTransaction = new Transaction(model);
			subWorkWithElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWorkWithElement.Code = "SubWW";
			return subWorkWithElement;
		}

		/// <summary>
		/// Fills a grid element with actions, columns, a selection checkbox, paging and two
		/// filters, creating or reusing each bound variable in webPanel. The element must implement
		/// both IK2BESComponent and IGarroTixInstanceElement, or the casts throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			G.Variable gridVariable;
			FilterAttributeElement filterAtt;
			IK2BESComponent gridComponent = (IK2BESComponent)gridElement;
			GarroTixInstance gridInstance = (GarroTixInstance)((IGarroTixInstanceElement)gridElement).Instance;

			// Replaces the element's actions, then adds one per entry of availableActions; HashSet
			// gives no guaranteed order, so action order may vary.
			gridComponent.Actions = new ActionsElement();
			foreach (string actionName in availableActions)
			{
				ActionElement esAction = gridComponent.Actions.AddAction(actionName);
				esInstance.CopyPropertiesFromSettings(esAction, gridElement);
				gridVariable = LanviRa.Utils.Variables.GetOrCreate(actionName, webPanel.Variables);
				// Insert gets a character variable; every other action, including names added
				// through AddAction, gets a bitmap variable.
				if (actionName == "Insert")
					gridVariable.Type = G.eDBType.CHARACTER;
				else
					gridVariable.Type = G.eDBType.BITMAP;
			}

			// Two extra in-grid actions that always sit in the overflow menu, each bound to a
			// character variable.
			gridVariable = LanviRa.Utils.Variables.GetOrCreate("Action1", webPanel.Variables);
			gridVariable.Type = G.eDBType.CHARACTER;
			ActionElement gridAction = gridComponent.Actions.AddAction(gridVariable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			gridVariable = LanviRa.Utils.Variables.GetOrCreate("Action2", webPanel.Variables);
			gridVariable.Type = G.eDBType.CHARACTER;
			gridAction = gridComponent.Actions.AddAction(gridVariable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";

			// Five demonstration columns. Each gets a variable with the column's domain plus a
			// boolean visibility variable named by
			// CommonVariable.GetIsVisibleVariableNameForVariable.
			foreach ((string Name, string Description, Domain domain) at in new List<(string Name, string Description, Domain domain)>()
			{
				("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn","Last Name", GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn","BirthDate", GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal","Is Local", GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate","Added", GetTmpDomain(DomainTypes.DateTime))
			})
			{
				var gridColumn = gridElement.Attributes.AddVariable(at.Name);
				gridColumn.Description = at.Description;
				gridColumn.UseInWorkWith = true;
				gridColumn.BasedOn = at.domain;
				gridColumn.AllowRuntimeColumnSelection = true;
				gridVariable = LanviRa.Utils.Variables.GetOrCreate(at.Name, webPanel.Variables);
				gridVariable.DomainBasedOn = at.domain;
				gridVariable = LanviRa.Utils.Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(at.Name), webPanel.Variables);
				gridVariable.Type = G.eDBType.BOOLEAN;
			}

			gridVariable = LanviRa.Utils.Variables.GetOrCreate("Selected", webPanel.Variables);
			gridVariable.Type = G.eDBType.BOOLEAN;
			gridVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

			// Column selection and paging follow the grid instance's settings rather than the
			// esInstance used to copy action properties.
			gridElement.Attributes.AllowRuntimeColumnSelection = gridInstance.Settings.Grid.AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = gridInstance.Settings.Grid.PageDefaultOptions;
			gridElement.Attributes.Page = gridInstance.Settings.Grid.WorkWithGrid.Page;
			// The rows-per-page combo variable is created only when default page options are set;
			// a null or blank value leaves it out.
			if (!string.IsNullOrWhiteSpace(gridInstance.Settings.Grid.PageDefaultOptions))
			{
				gridVariable = LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				gridVariable.Type = G.eDBType.NUMERIC;
				gridVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
				gridVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridInstance.Settings.Grid.PageDefaultOptions));
			}

			gridElement.Filter = new FilterElement();
			gridElement.Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;

			// A standard text filter whose caption comes from splitting its camel-case name and
			// whose condition refers to the &FirstColumn variable.
			filterAtt = gridElement.Filter.AddFilterAttribute("Name");
			filterAtt.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAtt.Description = Strings.SplitCamelCase(filterAtt.Name);
			filterAtt.FilterType = "Standard";
			filterAtt.Condition = "&FirstColumn like '%';";
			filterAtt.ElementRelativePosition = ElementRelativePositionEnum.Stacked;
			gridVariable = LanviRa.Utils.Variables.GetOrCreate(filterAtt.Name, webPanel.Variables);
			gridVariable.DomainBasedOn = filterAtt.BasedOn as Domain;

			filterAtt = gridElement.Filter.AddFilterAttribute("Age");
			filterAtt.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterAtt.Description = Strings.SplitCamelCase(filterAtt.Name);
			filterAtt.FilterType = "NumericRange";
			// A numeric range filter with from and to variables built from its name. It is stacked
			// when the grid instance's name contains "Vertical" and placed side by side otherwise.
			filterAtt.ElementRelativePosition = gridInstance.Name.Contains("Vertical") ? ElementRelativePositionEnum.Stacked : ElementRelativePositionEnum.SideBySide;
			gridVariable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAtt.Name), webPanel.Variables);
			gridVariable.DomainBasedOn = filterAtt.BasedOn as Domain;
			gridVariable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAtt.Name), webPanel.Variables);
			gridVariable.DomainBasedOn = filterAtt.BasedOn as Domain;
		}

		#region TemporalDomains
		/// <summary>
		/// Builds the shared domain name, e.g. Numeric gives "K2BT_tmpNumeric"; GetTmpDomain and
		/// DropTmpDomains must agree on it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Uses Context.Model, not the sample's model. An existing domain with the name is returned
		/// unchanged, whatever its settings; otherwise one is created, typed, saved and returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Domain GetTmpDomain(DomainTypes type)
		{
			KBModel model = Context.Model;

			Domain tmpDomain = Domain.Get(model, new QualifiedName(TmpDomainName(type)));
			if (tmpDomain != null)
				return tmpDomain;

			tmpDomain = new Domain(model);
			tmpDomain.Name = TmpDomainName(type);

			// Length settings per type: numeric 10, character and varchar 20, date 10, datetime 10
			// with 2 decimals, long varchar 239; boolean gets no length.
			switch (type)
			{
				case DomainTypes.Numeric:
					tmpDomain.Type = G.eDBType.NUMERIC;
					tmpDomain.Length = 10;
					break;
				case DomainTypes.Character:
					tmpDomain.Type = G.eDBType.CHARACTER;
					tmpDomain.Length = 20;
					break;
				case DomainTypes.Varchar:
					tmpDomain.Type = G.eDBType.VARCHAR;
					tmpDomain.Length = 20;
					break;
				case DomainTypes.Date:
					tmpDomain.Type = G.eDBType.DATE;
					tmpDomain.Length = 10;
					break;
				case DomainTypes.DateTime:
					tmpDomain.Type = G.eDBType.DATE_TIME;
					tmpDomain.Length = 10;
					tmpDomain.Decimals = 2;
					break;
				case DomainTypes.LongVarchar:
					tmpDomain.Type = G.eDBType.LONGVARCHAR;
					tmpDomain.Length = 239;
					break;
				case DomainTypes.Boolean:
					tmpDomain.Type = G.eDBType.BOOLEAN;
					break;
				// Types not listed here return null without saving anything, and callers then use
				// a null domain.
				default:
					return null;
			}

			tmpDomain.Save();

			return tmpDomain;
		}

		/// <summary>
		/// Deletes the temporary domain of every DomainTypes value by name from the context model,
		/// including any a preview never created.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			foreach (DomainTypes domain in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(domain));
			}
		}

		#endregion TemporalDomains

		/// <summary>
		/// Static, so every provider instance shares it, and AddAction or RemoveAction changes the
		/// actions of all later previews.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
				availableActions.Add(actionName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
				availableActions.Remove(actionName);
		}
	}
}
