/*
 * Renders an HTML preview of a sample layout object. GetSampleContent builds a throwaway web panel
 * and an in-memory pattern instance with a dummy transaction. It fills them with placeholder
 * attributes, grid columns, filters and actions chosen by the object's LanviRa_LayoutType, then
 * runs the matching preview helper to get form XML. GetSampleHtml does this for the sample,
 * splices each sample component's MainTable into the sample's placeholder node, and renders the
 * merged panel with GetHtmlBody. Placeholder domains are created and saved in the model on first
 * use, and DropTmpDomains deletes them; the static action set is shared by every instance.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Preview;
using Gx = Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Names of the row actions that AddGridElements adds to every preview grid, starting with
		/// three. The set is static, so AddAction and RemoveAction change it for all providers and
		/// for every later preview.
		/// </summary>
		private static readonly HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };

		/// <summary>
		/// Produces the sample's form XML, and with it the web panel that hosts it, then merges in
		/// the components in base.SampleComponents one at a time. Each merge rewrites the host
		/// panel's form content, so the panel always holds the XML merged so far.
		/// </summary>
		public override string GetSampleHtml(KBObject sampleObject, StyleObject style, string styleName)
		{
			KBModel model = sampleObject.Model;
			XmlDocument xmlDocument = new XmlDocument();
			// The out webPanel is the host panel: each component's variables and the merged XML
			// are written into it, and it is what GetHtmlBody finally renders.
			xmlDocument.LoadXml(GetSampleContent(sampleObject, base.SampleComponents, model, ReadOnlyVariableInGeneral, out Gx.Objects.WebPanel webPanel));
			foreach (var (componentCode, componentObject) in base.SampleComponents)
			{
				if (componentObject != null)
				{
					// Finds the placeholder in the sample XML by its controlName attribute, built
					// from the component's code. A component whose placeholder is not in the
					// layout is skipped.
					XmlNode oldChild = (XmlNode)xmlDocument.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(componentCode) + "']");
					if (oldChild != null)
					{
						XmlDocument xmlDocument2 = new XmlDocument();
						// Null is passed as the components here, so a component's own nested
						// components are never expanded; only one level of components is merged.
						string sampleContent = GetSampleContent(componentObject, null, model, ReadOnlyVariableInGeneral, out Gx.Objects.WebPanel webPanel2);
						xmlDocument2.LoadXml(sampleContent);
						// Only the component's MainTable is taken. If the component's XML has no
						// such table, it is left out and its placeholder stays in place.
						XmlNode xmlNode = (XmlNode)xmlDocument2.SelectSingleNode("//table[@controlName='MainTable']");
						if (xmlNode != null)
						{
							// This must run before ImportNode: FixWebComponentXml removes nodes
							// inside the component's own document, and the deep import then copies
							// the trimmed tree.
							FixWebComponentXml(componentObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), xmlNode);
							oldChild.ParentNode.ReplaceChild(xmlDocument.ImportNode(xmlNode, deep: true), oldChild);
							// The component panel's variables are copied into the host panel with
							// the markup, so the host declares the variables the spliced controls
							// use.
							Variables.Copy(((KBPartCollection<KBObject, KBObjectPart>)webPanel2.Parts).Get<VariablesPart>(), webPanel.Variables);
							webPanel.WebForm.EditableContent = xmlDocument.InnerXml;
							try
							{
								// The content is read back inside the try, so any exception its
								// getter raises for the merged XML becomes a red error block
								// instead of failing the preview. SecurityElement.Escape keeps the
								// message from breaking that markup. The method returns at once,
								// so later components are not merged.
								_ = webPanel.WebForm.EditableContent;
							}
							catch (Exception e)
							{
								return string.Format("<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {0}</div></body>", SecurityElement.Escape(e.Message));
							}
						}
					}
				}
			}
			return GetHtmlBody(webPanel, style, styleName, null);
		}

		/// <summary>
		/// Trims the component's MainTable before it is spliced. The parameter is only reassigned
		/// locally; the caller sees nothing but the node removal.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			// For editable forms the removal target sits deeper: MainTable, then its first row,
			// then that row's first cell, then the cell's first child of any name. Each step is
			// taken only when the expected child exists, so a shallower tree stops earlier.
			if (layoutType == LayoutType_Enum.EditableForm)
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
			// The XPath starts with //, so it searches the whole owner document, not just this
			// row. The first row is dropped whenever that document holds any errorviewer element.
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
			{
				XmlNode child = webComponentXml.ChildNodes[0];
				child.ParentNode.RemoveChild(child);
			}
		}

		/// <summary>
		/// Builds a preview web panel for one sample object and returns its generated form XML,
		/// which is also stored in the out panel. The layout type chooses which pattern element is
		/// built and which preview helper transforms it.
		/// </summary>
		private static string GetSampleContent(KBObject sampleObject, IEnumerable<(string Code, Gx.Objects.WebPanel WebPanel)> sampleComponents, KBModel model, bool? readOnlyVariableInGeneral, out Gx.Objects.WebPanel webPanel)
		{
			// The new panel takes the sample's module, name, variables and form content, so
			// helpers start from the sample's own layout.
			webPanel = new Gx.Objects.WebPanel(model);
			webPanel.Module = sampleObject.Module;
			webPanel.Name = sampleObject.Name;
			Variables.Copy(((KBPartCollection<KBObject, KBObjectPart>)sampleObject.Parts).Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((KBPartCollection<KBObject, KBObjectPart>)sampleObject.Parts).Get<WebFormPart>().EditableContent;
			LayoutType_Enum propertyValue = sampleObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
			// The pattern instance is named after the panel plus "Preview" and parented to it;
			// every element below is built inside this instance.
			PatternInstance patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			GarroTixInstance eSInstance = new GarroTixInstance(patternInstance);
			// The dummy transaction exists only in memory for the preview and is not saved here.
			TransactionElement transactionElement = eSInstance.AddTransaction();
			transactionElement.Transaction = new Gx.Objects.Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;
			string layoutContent;
			// These are the seven sample attributes for the EditableForm branch, each with a name,
			// caption, NoSkip flag, placeholder domain and theme class. The temporary domains are
			// created on this line for every layout type.
			IEnumerable<(string Name, string Description, bool NoSkip, Gx.Objects.Domain RelatedAttributesDomain, string ThemeClass)> enumerable = new List<(string, string, bool, Gx.Objects.Domain, string)>
			{
				("CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
				("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
				("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
				("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
				("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
				("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
				("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
			};
			// The entity manager is set up for every layout type, with card distribution. The
			// SubWorkWith and EntityManager branches hang their elements from it.
			EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Cards";
			ComponentsElement componentsElement = entityManagerElement.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Cards";
			switch (propertyValue)
			{
			case LayoutType_Enum.WorkWith:
			{
				WorkWithElement workWithElement = transactionElement.AddWorkWith();
				workWithElement.Description = "Object description";
				workWithElement.NoResultsLabel = "There are no objects to show.";
				workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
				Gx.Objects.WebPanel webPanel2 = new Gx.Objects.WebPanel(model);
				// The layout is looked up in the design system configuration export by the panel's
				// qualified name and type.
				XmlNode xmlNode = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
				// When the layout is missing, an error is logged and an error block becomes
				// layoutContent. That block is stored and returned like real form XML, so the
				// caller shows it instead of failing.
				if (xmlNode == null)
				{
					K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
					layoutContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
					break;
				}
				ImportExport.ImportInObject(xmlNode.OuterXml, webPanel2);
				workWithElement.PreviewLayoutObject = new LayoutObject(webPanel2);
				workWithElement.Attributes = new AttributesElement(model);
				AddGridElements(webPanel, eSInstance, workWithElement);
				WorkWithObject iElement = new WorkWithObject(model, workWithElement);
				WorkWithPreviewHelper workWithPreviewHelper = new WorkWithPreviewHelper(webPanel);
				layoutContent = workWithPreviewHelper.ApplyWebFormTransformations(iElement, eSInstance);
				break;
			}
			case LayoutType_Enum.SubWorkWith:
			{
				SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);
				Gx.Objects.WebPanel webPanel3 = new Gx.Objects.WebPanel(model);
				XmlNode xmlNode = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
				// A layout missing from the configuration export is reported as an error block,
				// as in the WorkWith branch.
				if (xmlNode == null)
				{
					K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
					layoutContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
					break;
				}
				ImportExport.ImportInObject(xmlNode.OuterXml, webPanel3);
				subWorkWithElement.PreviewLayoutObject = new LayoutObject(webPanel3);
				subWorkWithElement.Attributes = new AttributesElement();
				// The imported layout's variables are merged into the preview panel before the
				// grid adds its own.
				Variables.Copy(webPanel3.Variables, webPanel.Variables);
				AddGridElements(webPanel, eSInstance, subWorkWithElement);
				// Gives every variable a distinct sequential Id from 100 in enumeration order,
				// replacing the Ids they had after the copies. For example, four variables become
				// 100, 101, 102 and 103.
				int num = 100;
				foreach (Gx.Variable variable in webPanel.Variables.Variables)
				{
					variable.Id = num++;
				}
				SubWorkWithObject subWorkWithObject = new SubWorkWithObject(model, subWorkWithElement);
				SubWorkWithPreviewHelper subWorkWithPreviewHelper = new SubWorkWithPreviewHelper(webPanel);
				layoutContent = subWorkWithPreviewHelper.ApplyWebFormTransformations(subWorkWithObject, eSInstance);
				break;
			}
			case LayoutType_Enum.EditableForm:
			{
				GeneralElement generalElement = AddGeneralHeader(componentsElement);
				generalElement.Modes.Update = true;
				generalElement.Modes.Delete = true;
				// Update and Delete are switched on before the standard actions are added, so
				// these modes are in place when the actions are added.
				eSInstance.AddStandardActions(generalElement, true);
				generalElement.ContentInDisplayMode = "Attributes";
				generalElement.ContentInEditModes = "Attributes";
				generalElement.Attributes = new AttributesInFormSectionElement();
				foreach (var (text2, description, nolSkip, relatedAttDom, themeClass) in enumerable)
				{
					VariableInFormSectionElement variableInFormSectionElement = generalElement.Attributes.AddVariableInFormSection(text2);
					variableInFormSectionElement.Description = description;
					variableInFormSectionElement.BasedOn = relatedAttDom;
					variableInFormSectionElement.NoSkip = nolSkip;
					variableInFormSectionElement.ThemeClass = themeClass;
					// When readOnlyVariableInGeneral is null, ReadOnly is left at the element's
					// default; only a value given by the caller overrides it.
					if (readOnlyVariableInGeneral.HasValue)
					{
						variableInFormSectionElement.ReadOnly = readOnlyVariableInGeneral.Value;
					}
					// Each attribute also gets a panel variable based on the same placeholder
					// domain.
					Variables.GetOrCreate(text2, webPanel.Variables).DomainBasedOn = relatedAttDom;
				}
				// Default responsive sizes are computed from the seven items, turned into a string
				// and parsed back through the converter into the property's type.
				string obj2 = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, model).ToString();
				generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(obj2);
				layoutContent = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(model, generalElement), eSInstance);
				break;
			}
			case LayoutType_Enum.EntityManager:
			{
				(string, Gx.Objects.WebPanel) subWorkWithComponent = default;
				// Looks for a component with code "SubWW", the code AddSubWorkWithHeader assigns.
				// The grid header is added only if the sample has such a component.
				bool flag = HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);
				if (flag)
				{
					AddSubWorkWithHeader(entityManagerElement, model);
				}
				AddGeneralHeader(componentsElement);
				// The flag tells the helper whether a grid component was added; the general header
				// is always present.
				layoutContent = new EntityManagerPreviewHelper(webPanel, flag).ApplyWebFormTransformations(new EntityManagerObject(model, entityManagerElement), eSInstance);
				break;
			}
			default:
				// Any other layout type throws. GetSampleHtml does not catch this.
				throw new Exception($"Unexpected component layout object type '{propertyValue}'.");
			}
			// The content is also stored in the panel, so the caller gets both the string to load
			// and a panel already holding it.
			webPanel.WebForm.EditableContent = layoutContent;
			return layoutContent;
		}

		/// <summary>
		/// Adds a "Preview" general component with code "General" and three bottom buttons:
		/// primary, secondary and tertiary, each with its own button class. The argument must be a
		/// ComponentsElement or the cast throws.
		/// </summary>
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			GeneralElement generalElement = (GeneralElement)((ComponentsElement)componentsElement).AddGeneral("Preview");
			generalElement.Code = "General";
			generalElement.Description = "Form";
			generalElement.Actions = new ActionsElement();
			ActionElement actionElement = new ActionElement("Primary");
			actionElement.Caption = "Primary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "LanviRaButton_MainAction";
			generalElement.Actions.Add(actionElement);
			actionElement = new ActionElement("Secondary");
			actionElement.Caption = "Secondary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "Button_Standard";
			generalElement.Actions.Add(actionElement);
			actionElement = new ActionElement("Tertiary");
			actionElement.Caption = "Tertiary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "LanviRaButton_MinimalAction";
			generalElement.Actions.Add(actionElement);
			return generalElement;
		}

		/// <summary>
		/// Adds a grid component with code "SubWW", the same code the EntityManager branch searches
		/// for in the sample components. Its related transaction is a dummy that exists only in
		/// memory.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, KBModel model)
		{
			SubWorkWithElement subWorkWithElement = (SubWorkWithElement)((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWorkWithElement.Description = "Grid";
			subWorkWithElement.NoResultsLabel = "There are no objects to show.";
			subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWithElement.RelatedTransaction = new Gx.Objects.Transaction(model);
			((Gx.Objects.Transaction)subWorkWithElement.RelatedTransaction).Name = "DummyRelatedTransaction";
			subWorkWithElement.Code = "SubWW";
			return subWorkWithElement;
		}

		/// <summary>
		/// Fills a grid element with actions, five sample columns, a selection checkbox, paging
		/// settings and two filters. It creates the panel variables each of these refers to,
		/// reusing any that already exist with the same name.
		/// </summary>
		private static void AddGridElements(Gx.Objects.WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			Gx.Variable variable = null;
			SettingsGridElement gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
			((IK2BESComponent)gridElement).Actions = new ActionsElement();
			foreach (string current in availableActions)
			{
				ActionElement actionElement = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(current);
				// Each action takes its defaults from the instance settings before its variable is
				// created.
				esInstance.CopyPropertiesFromSettings(actionElement, gridElement);
				variable = Variables.GetOrCreate(current, webPanel.Variables);
				// The Insert action gets a character variable; every other action, including any
				// added through AddAction, gets a bitmap variable.
				if (current == "Insert")
				{
					variable.Type = Gx.eDBType.CHARACTER;
				}
				else
				{
					variable.Type = Gx.eDBType.BITMAP;
				}
			}
			foreach (var (text, description, domain) in new List<(string, string, Gx.Objects.Domain)>
			{
				("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
			})
			{
				object obj2 = ((AttributesElement)gridElement.Attributes).AddVariable(text);
				((VariableElement)obj2).Description = description;
				((VariableElement)obj2).UseInWorkWith = true;
				((VariableElement)obj2).BasedOn = domain;
				((VariableElement)obj2).AllowRuntimeColumnSelection = true;
				variable = Variables.GetOrCreate(text, webPanel.Variables);
				variable.DomainBasedOn = domain;
				// Each column also gets a boolean visibility variable, named by the common helper,
				// so column visibility can be bound in the preview.
				variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(text), webPanel.Variables);
				variable.Type = Gx.eDBType.BOOLEAN;
			}
			// Selected is a boolean shown as a checkbox.
			variable = Variables.GetOrCreate("Selected", webPanel.Variables);
			variable.Type = Gx.eDBType.BOOLEAN;
			((Jalnora.Common.Properties.PropertiesObject)variable).SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);
			((AttributesElement)gridElement.Attributes).AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			((AttributesElement)gridElement.Attributes).PageOptions = gridSettings.PageDefaultOptions;
			((AttributesElement)gridElement.Attributes).Page = gridSettings.WorkWithGrid.Page;
			// The rows-per-page combo variable is created only when the grid settings list page
			// options. Its allowed values are built from that same option string.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				variable.Type = Gx.eDBType.NUMERIC;
				((Jalnora.Common.Properties.PropertiesObject)variable).SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
				string rowsPerPageVariableValues = CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions);
				((Jalnora.Common.Properties.PropertiesObject)variable).SetPropertyValue("ControlValues", rowsPerPageVariableValues);
			}
			gridElement.Filter = new FilterElement();
			((FilterElement)gridElement.Filter).IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;
			// The Name filter is a standard filter over a character domain, with a sample
			// condition on the first column. Its caption is the split camel-case name.
			object obj = ((FilterElement)gridElement.Filter).AddFilterAttribute("Name");
			((FilterAttributeElement)obj).BasedOn = GetTmpDomain(DomainTypes.Character);
			((FilterAttributeElement)obj).Description = Strings.SplitCamelCase(((FilterAttributeElement)obj).Name);
			((FilterAttributeElement)obj).FilterType = "Standard";
			((FilterAttributeElement)obj).Condition = "&FirstColumn like '%';";
			((FilterAttributeElement)obj).NoSkip = false;
			variable = Variables.GetOrCreate(((FilterAttributeElement)obj).Name, webPanel.Variables);
			variable.DomainBasedOn = ((FilterAttributeElement)obj).BasedOn as Gx.Objects.Domain;
			// The Age filter is a numeric range. It needs a pair of from and to variables, both
			// named by the Conditions helpers and both on the numeric domain.
			obj = ((FilterElement)gridElement.Filter).AddFilterAttribute("Age");
			((FilterAttributeElement)obj).BasedOn = GetTmpDomain(DomainTypes.Numeric);
			((FilterAttributeElement)obj).Description = Strings.SplitCamelCase(((FilterAttributeElement)obj).Name);
			((FilterAttributeElement)obj).FilterType = "NumericRange";
			((FilterAttributeElement)obj).NoSkip = true;
			variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(((FilterAttributeElement)obj).Name), webPanel.Variables);
			variable.DomainBasedOn = ((FilterAttributeElement)obj).BasedOn as Gx.Objects.Domain;
			variable = Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(((FilterAttributeElement)obj).Name), webPanel.Variables);
			variable.DomainBasedOn = ((FilterAttributeElement)obj).BasedOn as Gx.Objects.Domain;
		}

		private static string TmpDomainName(DomainTypes type)
		{
			// The enum name is appended to the prefix, so Numeric gives K2BT_tmpNumeric.
			return "K2BT_tmp" + type;
		}

		private static Gx.Objects.Domain GetTmpDomain(DomainTypes type)
		{
			// Looks in Context.Model, not in the model given to GetSampleContent, and reuses any
			// domain saved there under the same name.
			Gx.Objects.Domain domain = (Gx.Objects.Domain)Gx.Objects.Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain != null)
			{
				return domain;
			}
			domain = new Gx.Objects.Domain(Context.Model);
			domain.Name = TmpDomainName(type);
			switch (type)
			{
			case DomainTypes.Numeric:
				domain.Type = Gx.eDBType.NUMERIC;
				domain.Length = 10;
				break;
			case DomainTypes.Character:
				domain.Type = Gx.eDBType.CHARACTER;
				domain.Length = 20;
				break;
			case DomainTypes.Varchar:
				domain.Type = Gx.eDBType.VARCHAR;
				domain.Length = 20;
				break;
			case DomainTypes.Date:
				domain.Type = Gx.eDBType.DATE;
				domain.Length = 10;
				break;
			case DomainTypes.DateTime:
				domain.Type = Gx.eDBType.DATETIME;
				domain.Length = 10;
				domain.Decimals = 2;
				break;
			case DomainTypes.Boolean:
				domain.Type = Gx.eDBType.BOOLEAN;
				break;
			case DomainTypes.LongVarchar:
				domain.Type = Gx.eDBType.LONGVARCHAR;
				domain.Length = 239;
				break;
			default:
				// An unrecognised type gets no domain: null is returned and nothing is saved.
				return null;
			}
			// Saving puts the domain in the model, so later calls find it by name instead of
			// creating it again.
			domain.Save();
			return domain;
		}

		public void DropTmpDomains()
		{
			// One delete is issued per enum value, whether or not that domain was ever created.
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Gx.Objects.Domain).GUID, TmpDomainName(type));
			}
		}

		public void AddAction(string actionName)
		{
			// The set is static, so an added action appears in the grids of every later preview
			// from any provider.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		public void RemoveAction(string actionName)
		{
			// Removing an action affects all providers, including the three built-in actions.
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
	}
}
