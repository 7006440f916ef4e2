/*
 * Builds and transforms the web form of a dynamic layout that the web panel designer uses as a
 * reusable template. At design time it checks that the layout has UI elements. It also produces an
 * abstract form: the user region, an unused-items section and any HTML forms the region points to.
 * For a generated panel, it rewrites a fresh copy of the stored user region into a grid or a
 * detail form. To do that it first builds name maps from an ILayoutContent, then renames controls,
 * variables and events, and hands each HTML form to an IHTMLFormProcessor.
 * GetDynamicLayoutWebFormRoot re-parses the WebFormPart's EditableContent on every call, so each
 * transformation changes its own document and never the stored one. For grid free-style layouts it
 * also supplies a Boolean Selected variable and method stubs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using TResources = LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The ids declared in these attributes (UserRegion, Grid, GridTable, MainTable,
	// UnusedItemsSection, Selected and the method ids) are the ones this class passes to
	// GetControlNameFromId, GetVariableNameFromId and GetMethod, so renaming one here means
	// changing those calls too.
	[MethodDef("Load", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "Load", true)]
	[ControlDef("UserRegion", ControlType_Enum.Undefined, ControlVisibilityType_Enum.UndefinedUIVisible, "UserRegion", true)]
	[MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "Start", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Undefined, ControlVisibilityType_Enum.UndefinedUIVisible, "UnusedItemsSection", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'U_PagingFirst({InternalName})'", true)]
	[ControlDef("Grid", ControlType_Enum.Undefined, ControlVisibilityType_Enum.UndefinedUIVisible, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Undefined, ControlVisibilityType_Enum.UndefinedUIVisible, "GridTable", true)]
	[ControlDef("MainTable", ControlType_Enum.Undefined, ControlVisibilityType_Enum.UserInvisible, "MainTable_{InternalName}", false)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'ProcessSelection({InternalName})'", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.ControlLinked, "Selected_{InternalName}", true)]
	[MethodDef("LoadGridState", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'LoadGridState({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'SaveGridState({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'U_Search({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.MultirowItemMethod, MethodVisibilityType_Enum.ControlLinked, "'DisplayPersistentActions({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		#region Properties

		// A null or empty Title makes the caption fall back to the base caption; otherwise the
		// Title itself is shown.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
					return base.InternalCaption;
				else
					return Title;
			}
		}

		// Stored in the node's property bag. IsVisibleProperty always hides it, and its effective
		// default comes from GetDefaultValue, which depends on whether the form is responsive.
		[DefaultValue(WebFormGenerators_Enum.GenexusGenerator)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Web Form Generation")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		#endregion

		#region Default Properties
		// The base resolver is asked first, and only names it does not resolve reach the branch
		// below. WebFormGenerator is the only name handled here, and every other unresolved name
		// throws, so each new property without a base default needs its own branch. Example: a
		// responsive form defaults to GenexusGenerator, while a non-responsive one gets
		// ColumnsAndFields.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;
			else if (propertyName == "WebFormGenerator")
			{
				// Reads responsiveness from the form designer model viewed as a property bag, so
				// the default follows the form settings at the moment it is asked for.
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model as IPropertyBag);
				value = isResponsive ? WebFormGenerators_Enum.GenexusGenerator : WebFormGenerators_Enum.ColumnsAndFields;
				return true;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}


		// Only WebFormGenerator is hidden; every other property name, including unknown ones, is
		// reported as visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
				return false;

			return true;
		}
		#endregion

		#region Validation

		// The && short-circuit skips the location check once the components check has failed, so a
		// layout with no UI elements gets only the components warning.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			isValid = isValid && ValidateComponentsPresence(output);
			isValid = isValid && ValidateObjectLocation(output);

			return isValid;
		}

		// All Dynamic Layouts must be inside the DesignerLayouts folder
		private bool ValidateObjectLocation(OutputMessages output)
		{
			// Without a DesignerLayouts folder in the model there is nothing to compare against,
			// so the location is not checked at all.
			Folder designerLayoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			KBObject dynLayout = FormDesignerPart.KBObject;

			if (designerLayoutsFolder == null)
				return true;

			// Walks up the parent chain from the layout object. Reaching the folder's key ends the
			// walk without a message. Reaching an object with no parent first adds an error naming
			// the layout. Example: layout → FolderA → root adds the error when the root is
			// reached.
			while (dynLayout != null)
			{
				if (dynLayout.Key == designerLayoutsFolder.Key)
					break;
				else if (dynLayout.Parent == null)
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
					break;
				}

				dynLayout = dynLayout.Parent;
			}
			return true;
		}

		// All Dynamic Layouts must have one child of the its components
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			// A missing UI elements container and an empty one are treated alike: both add a
			// warning and make validation fail.
			LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			if (uiElements == null || uiElements.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			return true;

		}

		#endregion

		#region AbstractWebForm

		// The result is one GxMultiForm whose form 1 holds a main table of two rows. The first row
		// holds the user region, and the second holds the unused-items section. Forms referenced
		// by HTML placeholders in the user region follow as sibling Form elements.
		// AppendDynamicLayoutContent must run first, because the node it outputs is what the
		// unused-items step and the referenced-forms step search.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginLayout());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			XmlNode node;
			// node stays null when the stored form has no user region table. In that case a
			// default region is generated, and the later steps treat null as "nothing referenced".
			AppendDynamicLayoutContent(sb, webFormPart, out node);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			AppendUnusedControlsContent(sb, webFormPart, node);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");

			// Placed after the closing detail and Form tags so that each referenced HTML form
			// becomes a separate Form under GxMultiForm rather than nested content.
			AppendLayoutsUsedInUserRegion(sb, node);

			sb.Append("</GxMultiForm>");
			return sb.ToString();
		}

		#region Process UserRegions
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			// With no stored user region there are no HTML placeholders whose forms could be
			// copied.
			if (node == null)
				return;

			// Each placeholder's formId is looked up as a Form element anywhere in the stored
			// document, and that form's full XML is copied unchanged.
			foreach (XmlNode htmlElement in node.SelectNodes(".//html"))
			{
				string formId = htmlElement.Attributes["formId"].Value;
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + formId + "]").OuterXml);
			}
		}

		#endregion

		#region Process Layout Content & Data Selector
		// Emits a one-row table named after UnusedItemsSection. Each UI element node that
		// implements IDynamicLayoutDefinitionNode adds its own cells to it. Each such node
		// receives the stored user region and its HTML forms so it can decide what the layout does
		// not use.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

			if (LayoutType == DynamicLayoutTypeEnum.GridFreeStyle)
			{
				// add hidden variable to take into account if it is not used.
				if (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)))
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> invisibleVarProps = new Dictionary<string, object>();
					// labelPosition "None" renders the hidden Selected variable without a label.
					invisibleVarProps["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, invisibleVarProps));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}

			// Children that do not implement IDynamicLayoutDefinitionNode contribute nothing to
			// the unused-items section.
			foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				(node as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}
		#endregion

		#region Data Selector
		// Returns one entry per html placeholder in the container, in document order, each being
		// the Form element whose id matches the placeholder's formId. A null container gives an
		// empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
				}
			}
			return htmlForms;
		}

		// Matches abstract-form data elements bound to the Selected variable. Example: if
		// GetVariableNameFromId("Selected") gives "Selected_Main", the expression is
		// .//data[@attribute="&Selected_Main"].
		public string SelectedVariableXpathSearchExpression { get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]"; } }
		// Counterpart for HTML forms, where the same variable appears as a gxAttribute whose AttID
		// holds the "&"-prefixed name.
		public string SelectedVariableHTMLXpathSearchExpression { get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]"; } }

		#endregion

		#region Dynamic Layout
		// Both expressions are relative to their context node. The grid expression is applied to
		// the user region, so a grid outside that table is not found.
		public string UserRegionXpathSearchExpression => ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
		public string GridXpathSearchExpression => ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";

		// Parses the stored editable form and copies the user region table verbatim when it
		// exists. Otherwise it writes a default region: an empty one-cell table, which for grid
		// free-style layouts holds a grid named Grid wrapping an empty GridTable. The found region
		// is also returned through node so callers can search it again without re-parsing.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument editableDoc = new XmlDocument();
			editableDoc.LoadXml(webFormPart.EditableContent);

			node = (XmlNode)editableDoc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				// A grid free-style layout whose stored region lacks the Grid control is rejected
				// here, because the grid transformations later require that grid node.
				if (LayoutType == DynamicLayoutTypeEnum.GridFreeStyle && node.SelectNodes(GridXpathSearchExpression).Count == 0) // The grid Xpath Search Expression has to be contained in the user body
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));

				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				if (LayoutType == DynamicLayoutTypeEnum.GridFreeStyle)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());
				}

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}
		}

		#endregion
		#endregion

		#region Methods

		// This generator contributes no direct web form; its form is produced through
		// GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		#endregion

		#region Variables

		// Iterator method, so LayoutType is read only when the result is enumerated. Grid
		// free-style layouts yield the single Boolean variable with id Selected, and other layout
		// types yield nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType == DynamicLayoutTypeEnum.GridFreeStyle)
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.Boolean }, "Selected");
		}

		#endregion

		#region Method Stubs

		// The returned text is the stub body for a method id. Null means "no stub" for this layout
		// type, and ids not listed are resolved by the base class. Start and Refresh always get
		// the editable-code comment with the method type inserted through {0}, while Load gets it
		// only for grid free-style layouts. The grid helper methods get the placeholder stub only
		// for grid free-style layouts.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch ((string)method.InternalId)
			{
				case "Load":
					if (LayoutType == DynamicLayoutTypeEnum.GridFreeStyle)
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					else
						return null;
				case "Start":
				case "Refresh":
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "HideMultipleActions":
				case "HideSingleActions":
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
				case "UserPagingNext":
				case "UserPagingLast":
				case "UserPagingPrevious":
				case "UserPagingFirst":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "UpdatePagingControls":
				case "LoadGridState":
				case "RefreshGridPanelActions":
				case "SaveGridState":
				case "SaveGridSettings":
				case "SubGridSearch":
					if (LayoutType == DynamicLayoutTypeEnum.GridFreeStyle)
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					else
						return null;
				default:
					return base.GetMethod(method);
			}

		}

		// Parses the KB object's events source into code fragments and groups them into generated
		// events keyed by method definition. It returns the source of the first event whose
		// InternalId equals eventId, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment> parsedCode = Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source);
			Dictionary<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute, Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> events = this.GetEventsPartGeneratedEvents(parsedCode);
			var def = events.Keys.FirstOrDefault(key => key.InternalId == eventId);

			if (def != null)
				return events[def].Source;
			else
				return null;
		}

		// No method receives generated parameters from this node.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-written parameters are never kept for any method of this node.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// One entry per UI element child, using its InternalName, in child order.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> customizableContentFields = new List<string>();
			foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				customizableContentFields.Add(node.InternalName);
			}

			return customizableContentFields;
		}

		// Returns the first event node whose MethodName matches, or null when none does. Unlike
		// GetLayoutDefinitionEventNodes it does not check for a missing events container.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// A layout without an events container yields an empty sequence. Otherwise the filtering
		// is lazy and reflects the children at enumeration time.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode layoutDefEvents = this.GetChildByType<LayoutDefinitionEventsNode>();
			if (layoutDefEvents is null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();

			return layoutDefEvents.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}
		#endregion

		#region Grid

		// Starts from a fresh parse of the stored user region, so the transformations below change
		// only this copy before it is serialized.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return node.OuterXml;
		}

		// Order matters throughout. HTML forms are collected before any edit, keyed by their
		// original formId. The name maps are built before anything is renamed. The grid step looks
		// up the Grid entry that AddControlTransformationsForGrids adds when the content
		// implements a grid. UpdateHtmlForms replaces the formIds, so every step that searches the
		// HTML forms runs before it.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableMap, varAsControlMap, auxiliarVariablesMap);

			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")],
				gridSDTCollection,
				htmlFormNodes,
				orders, conditions, maxRows,
				content.GetPagingMode(),
				content.GetScrollBar(), shouldIncludeRowSelection,
				content.GetColumnsExtraSmall(),
				content.GetColumnsSmall(),
				content.GetColumnsMedium(),
				content.GetColumnsLarge(),
				variableMap,
				content.GetDataSelector(), content.GetDataSelectorParameters());

			// Auxiliary variables are renamed before the content nodes apply their own
			// transformations, so those nodes see the generated-panel variable names.
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			// Drops markup for attribute-group and action slots that no content node fills.
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			// Hands each transformed HTML form to the processor and points its placeholder at the
			// index the processor returns. Invisible attributes are added afterwards, inside the
			// grid table of the abstract form.
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		// A slot is unfilled when no content node's LayoutSlotName equals the slot's InternalName.
		// Example: slots Atts1 and Atts2 with content only for Atts1 remove every Atts2 table from
		// the abstract form and from each HTML form. Matches are collected first and removed
		// afterwards, so no node list is walked while the document changes.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();


			foreach (LayoutDefinitionAttributesNode attsNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attNodeToRemove in node.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(attNodeToRemove);
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeToRemove in htmlFormNode.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(nodeToRemove);
					}
				}
			}

			foreach (LayoutDefinitionActionNode actionNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attNodeToRemove in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(attNodeToRemove);
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeToRemove in htmlFormNode.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(nodeToRemove);
					}
				}
			}

			foreach (XmlNode nodeToRemove in nodesToRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
		}

		// Asks the content which attributes and variables must exist but stay invisible, given the
		// variable slots the stored form shows. It then wraps them in one section row appended as
		// the last row of the first grid's table. Nothing is added when both lists are empty or
		// when no grid table exists.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// Computed from the stored form rather than the transformed node, so slots removed
			// earlier in this pass still count as present.
			IEnumerable<string> slotInDynLayout = GetVariableSlotsInWebForm();

			IEnumerable<string> invisibleAtts = content.GetInvisibleAttributes(slotInDynLayout);
			IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(slotInDynLayout);

			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAtts) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
				return;

			XmlNode sectionNode = (XmlNode)node.SelectSingleNode(".//grid/table");

			if (sectionNode == null)
				return;

			StringBuilder attributesSB = new StringBuilder();

			attributesSB.Append(WebLayoutHelper.BeginTableRow());
			attributesSB.Append(WebLayoutHelper.BeginTableCell());
			attributesSB.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (string invisibleAtt in invisibleAtts)
			{
				attributesSB.Append(WebLayoutHelper.BeginSectionItem());
				attributesSB.Append(WebLayoutHelper.Attribute(invisibleAtt));
				attributesSB.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (string invisibleVar in invisibleVariables)
			{
				attributesSB.Append(WebLayoutHelper.BeginSectionItem());
				attributesSB.Append(WebLayoutHelper.Variable(invisibleVar));
				attributesSB.Append(WebLayoutHelper.EndSectionItem());
			}
			attributesSB.Append(WebLayoutHelper.EndSection());
			attributesSB.Append(WebLayoutHelper.EndTableCell());
			attributesSB.Append(WebLayoutHelper.EndTableRow());

			// The row is built as text by the helpers, parsed into its own document, then
			// deep-imported, because a node can only be appended to the document that owns it.
			XmlDocument attributesSectionNode = new XmlDocument();
			attributesSectionNode.LoadXml(attributesSB.ToString());

			sectionNode.AppendChild(sectionNode.OwnerDocument.ImportNode(attributesSectionNode.DocumentElement, true));

		}

		// Iterator method: the stored form is parsed only when the result is enumerated, and again
		// on each enumeration. A variable slot is reported when its variable appears in the
		// abstract form or in any of its HTML forms.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> dict = GetHTMLFormNodes(webFormRoot);

			foreach (LayoutDefinitionVariableNode variableNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
					|| dict.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return variableNode.InternalName;
				}
			}
		}

		// Every content node transforms the abstract form first. After that, each HTML form is
		// passed to every content node in turn.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, uiElementsNode);
			}

			foreach (XmlNode formNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(formNode, uiElementsNode);
				}
			}
		}
		// Sets the grid's name and optional SDT collection. It then rebuilds the custom
		// properties: variable names are substituted, the four column counts are written, and
		// order, condition and paging settings are set before the result is stored back as an
		// attribute. Rows and the optional data selector follow. The Selected variable is either
		// renamed or removed.
		private void ApplyGridSpecificTransformations(XmlNode node, string
			gridControlName,
			string gridSDTCollection,
			Dictionary<string, XmlNode> htmlFormNodes,
			string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection,
			int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
			Dictionary<string, string> variableNameMap,
			DataSelector dataSelector, string[] dataSelectorParameters)
		{


			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

			// The grid must sit inside the user region; a layout whose region lost it cannot be
			// turned into a grid form.
			if (gridNode == null)
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));

			gridNode.Attributes["controlName"].Value = gridControlName;

			// A null collection leaves any collection already stored on the grid untouched.
			if (gridSDTCollection != null)
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

			XmlDocument propertiesDoc = new XmlDocument();

			// Without stored custom properties the document starts as an empty Properties element,
			// and the column counts are not written.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{

				string customPropertiesSource = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> control in variableNameMap)
				{
					customPropertiesSource = customPropertiesSource.Replace(control.Key, control.Value);
					// Each key is replaced both raw and with "&" escaped as "&amp;", because the
					// custom properties are stored as XML text inside an attribute and a variable
					// reference such as "&Selected_x" may appear in either form.
					customPropertiesSource = customPropertiesSource.Replace(control.Key.Replace("&", "&amp;"), control.Value.Replace("&", "&amp;"));
				}

				XmlDocument customPropDoc = new XmlDocument();
				customPropDoc.LoadXml(customPropertiesSource);

				// Column counts come from the content. Example: columnsSmall 2 sets the
				// multi_columns_sm Value to "2", adding the property if absent.
				this.SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				this.SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
				this.SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
				this.SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

				propertiesDoc.InnerXml = customPropDoc.OuterXml;
			}
			else
			{
				propertiesDoc.InnerXml = "<Properties></Properties>";
			}

			// An empty order leaves any stored ControlOrder in place, whereas ControlWhere is
			// always overwritten, even with an empty condition.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(propertiesDoc, "ControlOrder", orders);
			}
			SetProperty(propertiesDoc, "ControlWhere", conditions);

			// Example: paging "InfiniteScrolling" with scrollBar "Form" gives InfiniteScrolling 1
			// and ScrollBar 1, and any other scrollBar gives ScrollBar 0. Any other paging mode
			// sets InfiniteScrolling 0 and leaves ScrollBar as stored.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(propertiesDoc, "InfiniteScrolling", 1.ToString());
				if (scrollBar == "Form")
				{
					SetProperty(propertiesDoc, "ScrollBar", 1.ToString());
				}
				else
				{
					SetProperty(propertiesDoc, "ScrollBar", 0.ToString());
				}
			}
			else
			{
				SetProperty(propertiesDoc, "InfiniteScrolling", 0.ToString());
			}

			// The whole properties document is serialized into a single attribute value, so the
			// XML escapes its markup inside the attribute.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", propertiesDoc.OuterXml);

			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			if (dataSelector != null)
			{
				// Parameters are joined with commas. Example: ["&A", "&B"] becomes "&A,&B".
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(gridNode, "dataSelectorParameters", String.Join(",", dataSelectorParameters));
			}

			// Update SelectedVariable 
			// Selected Variable is used as a FormGenerator + GridPattern property. If shouldIncludeRowSelection, we replace the naming. Otherwise, we delete it
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Finds a Property by its Name text anywhere in the document and sets its Value. When none
		// exists, it appends a new Property with Name and Value to the first Properties element.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{

			XmlNode propNode = (XmlNode)customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (propNode == null)
			{
				XmlNode newPropNode = (XmlNode)customPropDoc.CreateElement("Property");

				XmlNode newNameNode = (XmlNode)customPropDoc.CreateElement("Name");
				XmlNode newValueNode = (XmlNode)customPropDoc.CreateElement("Value");
				newNameNode.InnerText = propName;
				newValueNode.InnerText = value;
				newPropNode.AppendChild(newNameNode);
				newPropNode.AppendChild(newValueNode);

				XmlNode parentPropNode = (XmlNode)customPropDoc.SelectSingleNode("//Properties");
				parentPropNode.AppendChild(newPropNode);
			}
			else
			{
				XmlNode valueNode = (XmlNode)propNode.ParentNode.SelectSingleNode("./Value");
				valueNode.InnerText = value;
			}
		}

		// With row selection on, every reference to the Selected variable is renamed to the mapped
		// generated-panel name, found under the "&"-prefixed key that
		// AddControlTransformationsForGrids adds. A layout with no such reference in the grid or
		// any HTML form throws. With selection off, every reference is removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				string selectedVariableNameInGeneratedPanel = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool replaced = false;

				foreach (XmlNode selectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVariableNode.Attributes["attribute"].Value = selectedVariableNameInGeneratedPanel;
					replaced = true;
				}

				foreach (XmlNode formNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableNode in formNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableNode.Attributes["AttID"].Value = selectedVariableNameInGeneratedPanel;
						replaced = true;
					}
				}
				if (!replaced)
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode selectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVariableNode.ParentNode.RemoveChild(selectedVariableNode);
				}

				foreach (XmlNode formNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableNode in formNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableNode.ParentNode.RemoveChild(selectedVariableNode);
					}
				}
			}
		}

		#endregion

		#region Detail

		// The WebFormNode serves as the HTML form processor, so the HTML forms end up registered
		// with it.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			return node.OuterXml;
		}

		// Same flow as the grid path without the grid-specific, slot-removal and
		// invisible-attribute steps. The maps are built first, the HTML forms are captured before
		// edits, and UpdateHtmlForms runs last because it replaces formIds.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableMap, varAsControlMap, auxiliarVariablesMap);

			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);


			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			UpdateHtmlForms(node, htmlFormNodes, processor);


		}
		#endregion

		#region Auxiliary Functions
		// Keys are full "&"-prefixed names matched exactly. Data elements in the abstract form
		// have their attribute value replaced, and gxAttribute elements in each HTML form have
		// their AttID replaced.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> auxiliarVariable in auxiliarVariablesMap)
			{
				foreach (XmlNode dataNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", auxiliarVariable.Key)))
				{
					dataNode.Attributes["attribute"].Value = auxiliarVariable.Value;
				}
			}
			foreach (XmlNode formNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> auxiliarVariable in auxiliarVariablesMap)
				{
					foreach (XmlNode gxAttributeNode in formNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", auxiliarVariable.Key)))
					{
						gxAttributeNode.Attributes["AttID"].Value = auxiliarVariable.Value;
					}
				}
			}
		}

		// The searches start with "//", so they cover the whole owner document rather than only
		// the passed node. Abstract-form controls are renamed through controlName, and their click
		// events through onClickEvent. In HTML forms, events are renamed through eventGX and
		// Event, and controls through ControlName and id.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (var controlNameEntry in controlNameMap)
			{
				foreach (XmlNode controlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", controlNameEntry.Key)))
				{
					WebLayoutHelper.SetProperty(controlNode, "controlName", controlNameEntry.Value);
				}
			}

			foreach (var eventNameEntry in layoutEventsMap)
			{
				foreach (XmlNode controlNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNameEntry.Key)))
				{
					WebLayoutHelper.SetProperty(controlNode, "onClickEvent", eventNameEntry.Value);
				}
			}

			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (var eventNameEntry in layoutEventsMap)
				{
					foreach (XmlNode controlNode in htmlForm.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", eventNameEntry.Key)))
					{
						WebLayoutHelper.SetProperty(controlNode, "eventGX", eventNameEntry.Value);
					}
					foreach (XmlNode controlNode in htmlForm.SelectNodes(string.Format("//*[@Event=\"{0}\"]", eventNameEntry.Key)))
					{
						WebLayoutHelper.SetProperty(controlNode, "Event", eventNameEntry.Value);
					}
				}
				foreach (var controlNameEntry in controlNameMap)
				{
					foreach (XmlNode gxAttributeNode in htmlForm.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", controlNameEntry.Key)))
					{
						WebLayoutHelper.SetProperty(gxAttributeNode, "ControlName", controlNameEntry.Value);
					}
				}
				foreach (var controlNameEntry in controlNameMap)
				{
					foreach (XmlNode gxAttributeNode in htmlForm.SelectNodes(string.Format("//*[@id=\"{0}\"]", controlNameEntry.Key)))
					{
						WebLayoutHelper.SetProperty(gxAttributeNode, "id", controlNameEntry.Value);
					}
				}
			}
		}

		// Each placeholder is found by the original formId key, so this must run after every step
		// that needs those ids. The form's inner XML is registered with the processor. Example:
		// the processor returns 3, so the placeholder's formId becomes "3".
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var formToReplace in htmlFormNodes)
			{
				XmlNode htmlPlaceHolder = node.SelectSingleNode(".//html[@formId=\"" + formToReplace.Key + "\"]");

				int replacedIndex = processor.AddHTMLFormSection(formToReplace.Value.InnerXml);
				htmlPlaceHolder.Attributes["formId"].Value = replacedIndex.ToString();
			}
		}

		// Maps each placeholder's formId to the matching Form element. A formId repeated across
		// placeholders makes Dictionary.Add throw.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

			foreach (XmlNode controlNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(controlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + controlNode.Attributes["formId"].Value + "\"]"));
			}

			return htmlFormNodes;
		}

		// Rewrites event source text in four regex passes. Words enclosed by non-word characters
		// go through the control map. "&var" followed by a name from webControlProperties goes
		// through the variable-as-control map, case-insensitively. Remaining "&var" references go
		// through the variable map. Do followed by a quoted subroutine name goes through the
		// method map. Finally, conditional slots the content does not need are removed.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableMap, varAsControlMap);

			Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

			string layoutSourceMapped = layoutSource;

			layoutSourceMapped = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

			// Match controls with properties.
			layoutSourceMapped = Regex.Replace(layoutSourceMapped,
												   @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlMap).Evaluator, RegexOptions.IgnoreCase);

			layoutSourceMapped = Regex.Replace(layoutSourceMapped, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator);

			// Remap method/subroutine names.
			layoutSourceMapped = Regex.Replace(layoutSourceMapped, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

			// Slot removal runs after renaming, on the fully mapped text.
			layoutSourceMapped = RemoveUnneededSlots(layoutSourceMapped, content);

			return layoutSourceMapped;
		}

		// Only content that implements a grid has conditional slots removed; other source passes
		// through unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			else
				return eventSource;
		}

		// The two checks are independent. Example: content with actions but no row selection loses
		// only the GridHasRowSelection slot, while content with neither loses both slots.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string content2 = eventSource;
			if (!content.HasRowSelection())
			{
				content2 = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", content2);
			}
			if (!content.HasActions())
			{
				content2 = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", content2);
			}
			return content2;
		}

		// Convenience overload for callers that do not need the auxiliary map. Auxiliary variables
		// are still merged into variableNameMap.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// The maps are filled in a fixed order: user region, grid, content nodes, auxiliary
		// variables, then every remaining named control in the stored form. The later steps add
		// only keys not yet present, so earlier entries win. Callers pass empty dictionaries,
		// since Add throws on a key that already exists.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

			foreach (var auxiliarVariableMap in auxiliarVariablesMap)
			{
				// Auxiliary names also go into the variable map so that GetMappedSource renames
				// them in event code.
				variableNameMap.Add(auxiliarVariableMap.Key, auxiliarVariableMap.Value);
			}

			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// Content without a grid adds neither the Grid control entry nor the Selected variable
		// entry. Both names of the Selected entry carry the "&" prefix used in the forms.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (!content.ImplementsGrid())
			{
				return;
			}
			controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
			variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode childNode in content.GetContentNodes())
			{
				childNode.AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Example: auxiliary variable Aux maps "&Aux" to "&" plus the name the content generates
		// for Aux.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			// Add auxiliar variables to the map
			foreach (Variable var in GetAuxiliarVariables())
			{
				variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
			}
		}

		// Any element in the stored document with a non-empty controlName that is not yet mapped
		// gets the name the content derives from its layout name.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
					controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
			}
		}

		// Runs only when the stored region has at least one html placeholder; the inner searches
		// then cover the whole document. Unmapped ControlName values are named by the content.
		// Unmapped id values get the parent's InternalName plus "_". Example: parent Detail and id
		// btn give Detail_btn.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
						controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
				}
				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
						controlNameMap[controlNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + controlNode.Attributes["id"].Value;
				}
			}
		}

		// Splits the first grid table's class attribute on spaces and drops empty pieces. Example:
		// "a  b" gives a and b. A missing grid table, attribute or value gives an empty sequence.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridTable != null && gridTable.Attributes != null && gridTable.Attributes["class"] != null)
			{
				string rootClasses = gridTable.Attributes["class"].Value;

				if (!string.IsNullOrEmpty(rootClasses))
				{
					return rootClasses.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}

			return Enumerable.Empty<string>();
		}


		// Builds the full control map, then looks up the controlName of the first grid table,
		// which AddControlTransformationsForAbstractForms has mapped.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string gridControlName;
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableMap, varAsControlMap);
			gridControlName = controlNameMap[(string)GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table")?.Attributes["controlName"]?.Value];
			return gridControlName;
		}

		// Variables of the KB object that neither the layout last generated nor belong to the
		// standard set. These are renamed per panel through the auxiliary variable map.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = this.LastGeneratedVariables();

			return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(variable => !layoutGeneratedVariables.Contains(variable.Name) && !variable.IsStandard);
		}

		// Each call parses the stored form anew and returns its user region table, or null when
		// the form has none.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument editableDoc = new XmlDocument();
			editableDoc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);

			return (XmlNode)editableDoc.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// Sets the Value of the Property whose Name matches. When absent, it appends a new
		// Property under the root element, which must be named Properties for the lookup to find a
		// parent.
		private static void SetProperty(XmlDocument doc, string propName, string propValue)
		{
			XmlNode propNode = (XmlNode)doc.SelectSingleNode($"//Name[text() = '{propName}']/parent::Property/Value");
			if (propNode == null)
			{
				XmlNode newPropNode = doc.CreateNode(XmlNodeType.Element, "Property", null);

				XmlNode parentPropNode = (XmlNode)doc.SelectSingleNode("/Properties");
				parentPropNode.AppendChild(newPropNode);

				XmlNode newNameNode = doc.CreateNode(XmlNodeType.Element, "Name", null);
				newNameNode.InnerText = propName;
				newPropNode.AppendChild(newNameNode);

				XmlNode newValueNode = doc.CreateNode(XmlNodeType.Element, "Value", null);
				newValueNode.InnerText = propValue;
				newPropNode.AppendChild(newValueNode);
			}
			else
			{
				propNode.InnerText = propValue;
			}
		}

		// Creates the attribute when missing, so callers can set grid attributes without checking
		// for them first.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] == null)
			{
				XmlAttribute xmlAttribute = (XmlAttribute)node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(xmlAttribute);
			}

			node.Attributes[name].Value = value;
		}
		#endregion
		#region Help

		public override int GetHelpPageId()
		{
			return 20787;
		}
		#endregion
	}


}
