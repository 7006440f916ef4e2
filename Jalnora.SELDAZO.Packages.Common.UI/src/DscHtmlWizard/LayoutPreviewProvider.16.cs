/*
 * Renders an HTML preview of a sample layout object by building a throwaway web panel with a
 * pattern instance around it, filling the instance with placeholder transactions, fields, grids,
 * filters and actions, and letting a preview helper produce the web form XML. GetSampleHtml first
 * builds the sample's own form through GetSampleContent. It then builds each listed sample
 * component the same way, splices the component's MainTable into the matching placeholder, and
 * merges the component's variables into the dummy panel. GetSampleContent picks what to build from
 * the object's layout type, sharing AddGridElements, AddGeneralHeader and AddSubWorkWithHeader
 * across branches. Field and filter types come from named temporary domains that GetTmpDomain
 * saves in the model and DropTmpDomains deletes, and grid actions come from a static set shared by
 * every instance.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Artech.Udm.Framework;

using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	/// <summary>
	/// SampleComponents, ReadOnlyVariableInGeneral, HasComponentByCode and GetHtmlBody are used
	/// here without being declared in this class, so they come from the base class.
	/// </summary>
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// One member per temporary domain: GetTmpDomain maps each to a database type and size, and
		/// DropTmpDomains walks every member to delete them by name.
		/// </summary>
		private enum DomainTypes
		{
			Numeric,
			Character,
			Varchar,
			Date,
			DateTime,
			Boolean,
			LongVarchar
		}

		/// <summary>
		/// Action names that AddGridElements puts on every grid preview. The set is static, so
		/// AddAction and RemoveAction called on any instance change the previews of all instances.
		/// </summary>
		private static HashSet<string> availableActions;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName)
		{
			// Parse component xml
			KBModel model = sampleObject.Model;
			XmlDocument webComponentDoc = new XmlDocument();
			// The sample's own form is built first, and the out panel webPanelDummy is the panel
			// that every component's table and variables are merged into.
			webComponentDoc.LoadXml(GetSampleContent(sampleObject, SampleComponents, model, ReadOnlyVariableInGeneral, out WebPanel webPanelDummy));

			foreach (ValueTuple<string, WebPanel> component in SampleComponents)
			{
				// A component without a web panel has nothing to render, so its placeholder stays
				// in the form.
				if (component.Item2 == null)
					continue;

				// The placeholder is the component element whose controlName is built from the
				// tuple's string; a component with no such element in the sample's form is
				// skipped.
				XmlNode placeHolderForComponent = webComponentDoc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(component.Item1) + "']");
				if (placeHolderForComponent != null)
				{
					var webComponentXmlDoc = new XmlDocument();
					// Null is passed for the components so the nested build renders only this
					// component's own layout, and its out panel supplies the variables merged
					// below.
					string content = GetSampleContent(component.Item2, null, model, ReadOnlyVariableInGeneral, out WebPanel webComponent);
					webComponentXmlDoc.LoadXml(content);
					// Only the component's MainTable is moved; if the component's XML has no such
					// table, the placeholder is left unchanged.
					XmlNode firstTableInComponent = webComponentXmlDoc.SelectSingleNode("//table[@controlName='MainTable']");
					if (firstTableInComponent != null)
					{
						var variables = webComponent.Parts.Get<VariablesPart>();
						// The table is trimmed while it is still in the component's own document
						// and before ImportNode deep-copies it, so any row removed here is also
						// missing from the copy.
						FixWebComponentXml(component.Item2.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType"), firstTableInComponent);
						var layoutFixTable = webComponentDoc.ImportNode(firstTableInComponent, true);
						placeHolderForComponent.ParentNode.ReplaceChild(layoutFixTable, placeHolderForComponent);
						// Copied before the merged XML is assigned, so the dummy panel holds this
						// component's variables alongside its own.
						LanviRa.Utils.Variables.Copy(variables, webPanelDummy.Variables);
						webPanelDummy.WebForm.EditableContent = webComponentDoc.InnerXml;
						// The form is read back inside the try so that a failure while processing
						// the merged content returns an inline red error page instead of throwing.
						// SecurityElement.Escape XML-escapes the message, so it cannot break that
						// markup.
						try
						{
							string content2 = webPanelDummy.WebForm.EditableContent;
						}
						catch (Exception ex)
						{
							return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
						}
					}
				}
			}

			// Runs once all components are merged; the base class turns the dummy panel into the
			// final HTML body for the given style.
			return GetHtmlBody(webPanelDummy, style, styleName, null);
		}

		/// <summary>
		/// Trims a component's MainTable before it is spliced into the host form. For a WebForm
		/// layout it first descends to the first child if that is a row, then to that node's first
		/// child if it is a cell, then to the first child of whatever it reached, whatever its
		/// name. For example, table &gt; row &gt; cell &gt; table ends on the inner table. It then
		/// removes the first row of the node reached when the component's document contains any
		/// errorviewer element anywhere.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixWebComponentXml(LanviRa.Utils.Constants.LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LanviRa.Utils.Constants.LayoutType_Enum.WebForm)
			{
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
					webComponentXml = webComponentXml.ChildNodes[0];
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
					webComponentXml = webComponentXml.ChildNodes[0];
				if (webComponentXml.ChildNodes.Count > 0)
					webComponentXml = webComponentXml.ChildNodes[0];
			}
			// Reassigning the parameter only moves the local reference, so this removal still
			// edits the table the caller holds. The // path in the next check searches from the
			// document root, not only inside the row.
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
			{
				if (webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
					webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}

		#region DscPreviewProvider methods
		/// <summary>
		/// Builds the preview XML for one object. A new web panel takes the object's module, name,
		/// variables and form, a pattern instance named after it plus Preview is parented to that
		/// panel, and a dummy transaction is added. The branch chosen by the object's
		/// LanviRa_LayoutType property fills the instance, and a preview helper returns the XML.
		/// sampleObject must be a KBObject and a PropertiesObject, and model a KBModel, or a cast
		/// throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSampleContent(object sampleObject, IEnumerable<ValueTuple<string, WebPanel>> sampleComponents, object model, bool? readOnlyVariableInGeneral, out WebPanel webPanel)
		{
			webPanel = new WebPanel((KBModel)model);
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((KBObject)sampleObject).Name;
			LanviRa.Utils.Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

			var layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");
			PatternInstance patternInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			GarroTixInstance esInstance = new GarroTixInstance(patternInstance);
			var transaction = esInstance.AddTransaction();
			// The transaction is created in memory with only a name set; the helpers get a
			// placeholder transaction, not one from the knowledge base.
			transaction.Transaction = new Transaction((KBModel)model);
			transaction.Transaction.Name = "DummyPreviewTransaction";
			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;
			string html;
			// Seven sample form fields as name, caption, NoSkip, domain and theme class. Only the
			// WebForm branch reads them, but each GetTmpDomain call may create and save a domain,
			// so building the list touches the model for every layout.
			var baseAttributes = new List<ValueTuple<string, string, bool, Domain, string>> {
				new ValueTuple<string, string, bool, Domain, string>("CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
				new ValueTuple<string, string, bool, Domain, string>("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
				new ValueTuple<string, string, bool, Domain, string>("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
				new ValueTuple<string, string, bool, Domain, string>("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
				new ValueTuple<string, string, bool, Domain, string>("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
				new ValueTuple<string, string, bool, Domain, string>("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
				new ValueTuple<string, string, bool, Domain, string>("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn"),
			};
			// Every layout gets an entity manager with card-distributed components; the SubWW,
			// WebForm and EntityManager branches add their components to it.
			EntityManagerElement em = transaction.AddEntityManager();
			em.CaptionValue = "\"Valor\"";
			em.ComponentsUIGeneration = "DefinedInComponents";
			em.Components.ComponentDistribution = "Cards";
			ComponentsElement ces = em.Components;
			ces.Code = "Components";
			ces.ComponentDistribution = "Cards";
			switch (layoutType)
			{
				case LanviRa.Utils.Constants.LayoutType_Enum.Grid:
					WorkWithElement sdpGridElement = transaction.AddWorkWith();
					sdpGridElement.Description = "Object description";
					sdpGridElement.NoResultsLabel = "There are no objects to show.";
					sdpGridElement.PageCount = sdpGridElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					WebPanel wwObjectGrid = new WebPanel((KBModel)model);
					// The preview layout is taken from the Design System Configuration export.
					// As in the SubWW branch, a missing entry is shown as an inline red error.
					XmlNode wwObjectGridXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					// On a missing entry, html holds the error body and the branch ends. That body
					// is still stored on the panel and returned like any other form XML.
					if (wwObjectGridXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						html = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}
					// The exported XML is imported into a fresh web panel, and that panel becomes
					// the layout object the grid preview follows.
					LanviRa.Utils.ImportExport.ImportInObject(wwObjectGridXml.OuterXml, wwObjectGrid);
					sdpGridElement.PreviewLayoutObject = new LayoutObject(wwObjectGrid);
					sdpGridElement.Attributes = new AttributesElement((KBModel)model);
					AddGridElements(webPanel, esInstance, sdpGridElement);
					var sdpGridModel = new WorkWithObject((KBModel)model, sdpGridElement);
					WorkWithPreviewHelper hGrid = new WorkWithPreviewHelper(webPanel);
					html = hGrid.ApplyWebFormTransformations(sdpGridModel, esInstance);
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.SubWW:
					// Unlike Grid, this branch adds its grid as a component of the entity manager
					// instead of a standalone WorkWith element.
					SubWorkWithElement sdpSubWwElement = AddSubWorkWithHeader(em, model);
					WebPanel wwObjectSubWw = new WebPanel((KBModel)model);
					XmlNode wwObjectSubWwXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (wwObjectSubWwXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						html = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}
					else
					{
						LanviRa.Utils.ImportExport.ImportInObject(wwObjectSubWwXml.OuterXml, wwObjectSubWw);
						sdpSubWwElement.PreviewLayoutObject = new LayoutObject(wwObjectSubWw);
						sdpSubWwElement.Attributes = new AttributesElement();
						// The layout object's variables are copied into the preview panel before
						// the grid variables are added.
						LanviRa.Utils.Variables.Copy(wwObjectSubWw.Variables, webPanel.Variables);
						AddGridElements(webPanel, esInstance, sdpSubWwElement);
						
						// Every variable on the panel gets a new consecutive Id starting at 100;
						// for example, five variables get 100 to 104, replacing whatever Ids the
						// copies carried.
						int i = 100;
						foreach (var variable in webPanel.Variables.Variables)
							variable.Id = i++;

						var sdpSubWwModel = new SubWorkWithObject((KBModel)model, sdpSubWwElement);
						SubWorkWithPreviewHelper hSubWw = new SubWorkWithPreviewHelper(webPanel);
						html = hSubWw.ApplyWebFormTransformations(sdpSubWwModel, esInstance);
					}
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.WebForm:
					GeneralElement sdpGeneralElement = AddGeneralHeader(ces);
					sdpGeneralElement.Modes.Update = true;
					sdpGeneralElement.Modes.Delete = true;
					esInstance.AddStandardActions(sdpGeneralElement, true);
					sdpGeneralElement.ContentInDisplayMode = "Attributes";
					sdpGeneralElement.ContentInEditModes = "Attributes";
					sdpGeneralElement.Attributes = new AttributesInFormSectionElement();
					foreach (var attr in baseAttributes)
					{
						VariableInFormSectionElement variableInFormElement = sdpGeneralElement.Attributes.AddVariableInFormSection(attr.Item1);
						variableInFormElement.Description = attr.Item2;
						variableInFormElement.BasedOn = attr.Item4;
						variableInFormElement.NoSkip = attr.Item3;
						variableInFormElement.ThemeClass = attr.Item5;
						// ReadOnly is set only when the caller gives a value; null leaves each
						// field at the element's default.
						if (readOnlyVariableInGeneral.HasValue)
							variableInFormElement.ReadOnly = readOnlyVariableInGeneral.Value;

						// Each form field is backed by a panel variable of the same name on the
						// same domain.
						LanviRa.Utils.Variables.GetOrCreate(attr.Item1, webPanel.Variables).DomainBasedOn = attr.Item4;
					}
					// Responsive sizes are computed from the fields just added, turned into a
					// string, and parsed back through the type converter into the property's type.
					var responsiveSizes = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(sdpGeneralElement.Attributes.Items, (KBModel)model).ToString();
					sdpGeneralElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom((string)responsiveSizes);
					var sdpGeneralModel = new GeneralObject((KBModel)model, sdpGeneralElement);
					GeneralPreviewHelper hGeneral = new GeneralPreviewHelper(webPanel);
					html = hGeneral.ApplyWebFormTransformations(sdpGeneralModel, esInstance);
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.EntityManager:
					ValueTuple<string, WebPanel> subWorkWithComponentEmp = default;
					// A grid component is added only when the sample's components include one with
					// code SubWW, and the helper is told the same through hasSubWorkWith.
					bool hasSubWorkWith = HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponentEmp);
					if (hasSubWorkWith)
						AddSubWorkWithHeader(em, model);
					// The form component is added to the entity manager's components whether or
					// not a grid was added.
					sdpGeneralElement = AddGeneralHeader(ces);
					var sdpEntityManagerModel = new EntityManagerObject((KBModel)model, em);
					EntityManagerPreviewHelper hEntityManager = new EntityManagerPreviewHelper(webPanel, hasSubWorkWith);
					html = hEntityManager.ApplyWebFormTransformations(sdpEntityManagerModel, esInstance);
					break;
				default:
					throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
			}
			// The result is also stored on the out panel, so callers can read it from either
			// place.
			webPanel.WebForm.EditableContent = html;
			return html;
		}

		/// <summary>
		/// Adds a form component named Preview, coded General and captioned Form, to the given
		/// components element. It has three bottom-placed buttons, Primary, Secondary and Tertiary,
		/// which differ only in caption and button class. The argument must be a ComponentsElement.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			var sdpGeneralElement = ((ComponentsElement)componentsElement).AddGeneral("Preview");
			((GeneralElement)sdpGeneralElement).Code = "General";
			((GeneralElement)sdpGeneralElement).Description = "Form";
			((GeneralElement)sdpGeneralElement).Actions = new ActionsElement();
			var mainAction = new ActionElement("Primary");
			((ActionElement)mainAction).Caption = "Primary button";
			((ActionElement)mainAction).Layout = "Bottom";
			((ActionElement)mainAction).ButtonClass = "LanviRaButton_MainAction";
			((GeneralElement)sdpGeneralElement).Actions.Add(mainAction);
			var standardAction = new ActionElement("Secondary");
			((ActionElement)standardAction).Caption = "Secondary button";
			((ActionElement)standardAction).Layout = "Bottom";
			((ActionElement)standardAction).ButtonClass = "Button_Standard";
			((GeneralElement)sdpGeneralElement).Actions.Add(standardAction);
			var minimalAction = new ActionElement("Tertiary");
			((ActionElement)minimalAction).Caption = "Tertiary button";
			((ActionElement)minimalAction).Layout = "Bottom";
			((ActionElement)minimalAction).ButtonClass = "LanviRaButton_MinimalAction";
			((GeneralElement)sdpGeneralElement).Actions.Add(minimalAction);
			return (GeneralElement)sdpGeneralElement;
		}

		/// <summary>
		/// Adds a grid component coded SubWW to the entity manager's components. Its page count
		/// comes from the grid settings, and its related transaction is created in memory and named
		/// DummyRelatedTransaction. The arguments must be an EntityManagerElement and a KBModel, or
		/// a cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			SubWorkWithElement sdpSubWwElement2 = ((ComponentsElement)((EntityManagerElement)entityManagerElement).Components).AddSubWorkWith();
			sdpSubWwElement2.Description = "Grid";
			sdpSubWwElement2.NoResultsLabel = "There are no objects to show.";
			sdpSubWwElement2.PageCount = ((SubWorkWithElement)sdpSubWwElement2).Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			((SubWorkWithElement)sdpSubWwElement2).RelatedTransaction = new Transaction((KBModel)model);
			((Entity)((SubWorkWithElement)sdpSubWwElement2).RelatedTransaction).Name = "DummyRelatedTransaction";
			sdpSubWwElement2.Code = "SubWW";
			return sdpSubWwElement2;
		}

		/// <summary>
		/// Fills a grid component for preview and creates matching variables on the web panel. It
		/// adds one action per entry of availableActions, five sample columns each with a
		/// visibility variable, a Selected checkbox, paging options from the instance's grid
		/// settings, and two filters. gridElement must implement IK2BESComponent, IGridElement and
		/// IGarroTixInstanceElement, or a cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddGridElements(object webPanel, object esInstance, object gridElement)
		{
			Variable variable;

			((IK2BESComponent)gridElement).Actions = new ActionsElement();
			foreach (string availableAction in availableActions)
			{
				ActionElement buttonDisplayElement = ((IK2BESComponent)gridElement).Actions.AddAction(availableAction);
				((GarroTixInstance)esInstance).CopyPropertiesFromSettings(buttonDisplayElement, (IGridElement)gridElement);
				variable = LanviRa.Utils.Variables.GetOrCreate(availableAction, ((WebPanel)webPanel).Variables);
				// The Insert action is backed by a character variable; every other action,
				// including ones added through AddAction, gets a bitmap variable.
				if (availableAction == "Insert")
					variable.Type = eDBType.CHARACTER;
				else
					variable.Type = eDBType.BITMAP;
			}

			// Columns as variable name, caption and domain; each becomes both a grid column and a
			// panel variable on that domain.
			foreach (var column in new List<ValueTuple<string, string, Domain>> { new ValueTuple<string, string, Domain>("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
																				  new ValueTuple<string, string, Domain>("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
																				  new ValueTuple<string, string, Domain>("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
																				  new ValueTuple<string, string, Domain>("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
																				  new ValueTuple<string, string, Domain>("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime)) })
			{
				VariableElement attribute = ((IGridElement)gridElement).Attributes.AddVariable(column.Item1);
				attribute.Description = column.Item2;
				attribute.UseInWorkWith = true;
				attribute.BasedOn = column.Item3;
				attribute.AllowRuntimeColumnSelection = true;

				variable = LanviRa.Utils.Variables.GetOrCreate(column.Item1, ((WebPanel)webPanel).Variables);
				variable.DomainBasedOn = column.Item3;
				// Each column also gets a boolean companion variable whose name CommonVariable
				// derives from the column name.
				variable = LanviRa.Utils.Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(column.Item1), ((WebPanel)webPanel).Variables);
				variable.Type = eDBType.BOOLEAN;
			}
			// A boolean checkbox variable named Selected is added once per grid, not per column.
			variable = LanviRa.Utils.Variables.GetOrCreate("Selected", ((WebPanel)webPanel).Variables);
			variable.Type = eDBType.BOOLEAN;
			variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

			((IGridElement)gridElement).Attributes.AllowRuntimeColumnSelection = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.AllowRuntimeColumnSelection;
			((IGridElement)gridElement).Attributes.PageOptions = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions;
			((IGridElement)gridElement).Attributes.Page = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.WorkWithGrid.Page;
			// The rows-per-page variable exists only when the settings give non-blank default page
			// options, and its allowed values are derived from that same string.
			if (!string.IsNullOrWhiteSpace(((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions))
			{
				variable = LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", ((WebPanel)webPanel).Variables);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Edit);
				variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions));
			}

			((IGridElement)gridElement).Filter = new FilterElement();
			((IGridElement)gridElement).Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;
			// A standard text filter named Name with a like condition on &FirstColumn; its caption
			// is the name split at case changes.
			FilterAttributeElement attributeFilter = ((IGridElement)gridElement).Filter.AddFilterAttribute("Name");
			attributeFilter.BasedOn = GetTmpDomain(DomainTypes.Character);
			attributeFilter.Description = LanviRa.Utils.Strings.SplitCamelCase(attributeFilter.Name);
			attributeFilter.FilterType = "Standard";
			attributeFilter.Condition = "&FirstColumn like '%';";
			attributeFilter.NoSkip = false;
			variable = LanviRa.Utils.Variables.GetOrCreate(attributeFilter.Name, ((WebPanel)webPanel).Variables);
			variable.DomainBasedOn = attributeFilter.BasedOn as Domain;

			// Age is a numeric range filter, so it gets two variables, named by the Conditions
			// helper's from and to rules, both on the numeric domain.
			attributeFilter = ((IGridElement)gridElement).Filter.AddFilterAttribute("Age");
			attributeFilter.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			attributeFilter.Description = LanviRa.Utils.Strings.SplitCamelCase(attributeFilter.Name);
			attributeFilter.FilterType = "NumericRange";
			attributeFilter.NoSkip = true;
			variable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(attributeFilter.Name), ((WebPanel)webPanel).Variables);
			variable.DomainBasedOn = attributeFilter.BasedOn as Domain;
			variable = LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(attributeFilter.Name), ((WebPanel)webPanel).Variables);
			variable.DomainBasedOn = attributeFilter.BasedOn as Domain;
		}

		/// <summary>
		/// For example, DomainTypes.Date gives K2BT_tmpDate; GetTmpDomain and DropTmpDomains find
		/// domains only through this name.
		/// </summary>
		private static string TmpDomainName(DomainTypes type) { return "K2BT_tmp" + type.ToString(); }

		/// <summary>
		/// Returns the temporary domain for a type, creating and saving it on first use. Lookup and
		/// save use LanviRa.Utils.Context.Model, not the model passed to GetSampleContent. An
		/// existing domain with the name is returned unchanged, so a size edited below applies only
		/// after DropTmpDomains removes the old one. For example, Numeric becomes NUMERIC with
		/// length 10, while Boolean gets a type only.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type) 
		{
			Domain tmpDomain = (Domain)Domain.Get(LanviRa.Utils.Context.Model, new QualifiedName(TmpDomainName(type)));
			if (tmpDomain != null)
				return tmpDomain;

			tmpDomain = new Domain(LanviRa.Utils.Context.Model);
			tmpDomain.Name = TmpDomainName(type);
			switch (type)
			{
				case DomainTypes.Numeric:
					tmpDomain.Type = eDBType.NUMERIC;
					tmpDomain.Length = 10;
					break;
				case DomainTypes.Character:
					tmpDomain.Type = eDBType.CHARACTER;
					tmpDomain.Length = 20;
					break;
				case DomainTypes.Varchar:
					tmpDomain.Type = eDBType.VARCHAR;
					tmpDomain.Length = 20;
					break;
				case DomainTypes.Date:
					tmpDomain.Type = eDBType.DATE;
					tmpDomain.Length = 10;
					break;
				case DomainTypes.DateTime:
					tmpDomain.Type = eDBType.DATETIME;
					tmpDomain.Length = 10;
					tmpDomain.Decimals = 2;
					break;
				case DomainTypes.Boolean:
					tmpDomain.Type = eDBType.BOOLEAN;
					break;
				case DomainTypes.LongVarchar:
					tmpDomain.Type = eDBType.LONGVARCHAR;
					tmpDomain.Length = 239;
					break;
				default:
					return null;
			}
			// Saving puts the domain in the model, so later calls find it by name instead of
			// building another.
			tmpDomain.Save();
			return tmpDomain;
		}

		/// <summary>
		/// Deletes the temporary domain of every DomainTypes member by name from the context model;
		/// the next preview recreates any it needs through GetTmpDomain.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
				KBObjectUtils.Delete(LanviRa.Utils.Context.Model, typeof(Domain).GUID, TmpDomainName(type));
		}
		#endregion DscPreviewProvider methods

		#region Available Action methods
		/// <summary>
		/// Adds a name to the shared action set; a name already present leaves the set unchanged.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
				availableActions.Add(actionName);
		}

		/// <summary>
		/// Removes a name from the shared action set; a name not present leaves the set unchanged.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
				availableActions.Remove(actionName);
		}

		/// <summary>
		/// Runs once before the class is first used, so every provider starts with Insert, Update
		/// and Delete until AddAction or RemoveAction changes the shared set.
		/// </summary>
		static LayoutPreviewProvider()
		{
			availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
		}

		#endregion
	}
}
