/*
 * Turns a dynamic layout definition into web form XML and event code for a web panel designer.
 * GetAbstractWebForm wraps the layout's user region, plus a section of controls not placed in it,
 * in a multi-form XML document. The grid and detail transformations take a fresh copy of the user
 * region from GetDynamicLayoutWebFormRoot and rename its controls, variables and events using maps
 * built by GetControlsAndVariablesTransformationMap from an ILayoutContent. They then send its
 * HTML forms to an IHTMLFormProcessor. GetMappedSource applies the same maps to event source text.
 * The class keeps no fields of its own and reparses the stored web form part on each call.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Controls;
using Artech.Common.Diagnostics;
using Artech.Common.Extensions.Controls;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.Extensions.Reflection;
using LanviRa.Resources.Utils;
using LanviRa.UtilsBase;
using LanviRa.Utils.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Common.Extensions;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.ExtendProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// Each MethodDef, ControlDef and VariableDef attribute registers an id as its first argument,
	// with a name pattern built around {InternalName}. These ids are the strings that GetMethod
	// switches on and that this class passes to GetControlNameFromId and GetVariableNameFromId,
	// such as "Grid", "UserRegion" and "Selected".
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'LoadGridState({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'SaveGridState({InternalName})'", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_Search({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Load", true)]
	[ControlDef("MainTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "MainTable_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Grid", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'ProcessSelection({InternalName})'", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Public, "Selected_{InternalName}", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "UnusedItemsSection", true)]
	[ControlDef("GridTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridTable", true)]
	[ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "UserRegion", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'HideMultipleActions({InternalName})'", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("UserPagingNext", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_PagingPrevious({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Uses the Title when it is set; a null or empty Title falls back to the base caption.
		public override string InternalCaption => string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;

		// The DefaultValue attribute says Responsive, but GetDefaultValue computes the real
		// default from the model. IsVisibleProperty hides this property from the property grid.
		[NodePropertyDefinition, DefaultValue(WebFormGenerators_Enum.Responsive), Category("Web Form Generation"), BaseDesignerNodeVisibleResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		// Defers to the base resolver first, and only resolves WebFormGenerator here. Any other
		// property name that the base does not handle throws, so a new property with a default
		// resolver must be added either to the base or to this method.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				// The generator follows the model's web form defaults: Responsive when the model
				// is responsive, Serpa otherwise.
				if (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive((IPropertyBag)FormDesignerPart.Model))
					value = WebFormGenerators_Enum.Responsive;
				else
					value = WebFormGenerators_Enum.Serpa;

				return true;
			}
			
			// The message carries both the property name and this node's Path to locate the
			// unresolved property.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Only WebFormGenerator is hidden; every other property name reports visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
				return false;
			else
				return true;
		}

		// Validation passes only when the layout has at least one UI element.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			// The && short-circuits, so the folder location is not checked when the components
			// check already failed.
			isValid &= ValidateComponentsPresence(output) &&
					   ValidateObjectLocation(output);

			return isValid;
		}

		// Walks up the parent chain of the designer's KB object, looking for the folder named
		// DesignerLayouts. The walk is skipped when the model has no such folder.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject currentObject = FormDesignerPart.KBObject;
			Folder root = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

			if (root != null)
			{
				// Stops either on the folder itself, matched by Key, or at the top of the chain,
				// where Parent yields null.
				while (currentObject != null && currentObject.Key != root.Key)
				{
					currentObject = currentObject.Parent;
				}

				// Reaching null means no ancestor is the DesignerLayouts folder, so an Error-level
				// message naming the object is added.
				if (currentObject == null)
				{
					output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				}
			}

			// Returns true even after adding the error above, so a misplaced object does not
			// change the result of InternalValidateData.
			return true;
		}

		private bool ValidateComponentsPresence(OutputMessages output)
		{
			var uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
			// A missing UI elements child and an empty one are treated alike: both give a Warning
			// and a false result.
			var enough = uiElements != null && uiElements.Children.Count != 0;

			if (!enough)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
			}

			return enough;
		}

		// Builds a GxMultiForm document with one layout Form. Its main table has two rows: the
		// first holds the user region and the second holds the unused-items section. Any HTML Form
		// elements that the user region references are appended after the layout Form, so their
		// formId references still resolve.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Open Form element
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginLayout());
			// The outer responsive table takes the MainTable control name.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			// Out defined content
			AppendDynamicLayoutContent(sb, webFormPart, out XmlNode userRegion);

			// Closes the first row, which holds the user region written by
			// AppendDynamicLayoutContent, and opens the second row for the unused-items section.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			// Receives the userRegion node found above; it is null when the stored form has no
			// user region table.
			AppendUnusedControlsContent(sb, webFormPart, userRegion);

			// Close Form element
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndLayout());
			// The html Forms must come after the layout Form closes, because they are siblings
			// inside GxMultiForm.
			sb.Append("</detail></Form>");

			// Copies HTML Forms from the same parsed document that AppendDynamicLayoutContent
			// loaded.
			AppendLayoutsUsedInUserRegion(sb, userRegion);
			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		// For each html element under the user region, copies the whole Form element whose id
		// equals its formId. A null node, meaning no user region, appends nothing.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={htmlNode.Attributes["formId"].Value}]").OuterXml);
				}
			}
		}

		// Writes a table named by the UnusedItemsSection id, holding one row. The Selected
		// variable may get a cell in it, and then each UI element definition appends the controls
		// it did not place in the user region.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

			// The HTML forms are resolved once and shared by the Selected check and by every
			// child's append call.
			var htmlForms = GetHtmlForms(contentContainer);

			// For grid layouts the Selected variable must appear somewhere. It is added here when
			// there is no user region, or when neither the user region (as a data element) nor any
			// HTML form (as a gxAttribute) already holds it. For example, a grid layout whose user
			// region contains &Selected_X gets no extra cell.
			if (LayoutType == DynamicLayoutTypeEnum.Grid &&
				(contentContainer == null ||
				 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
				  !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> attributes = new Dictionary<string, object>();
				attributes["labelPosition"] = "None";
				// Sets labelPosition to None, so the variable is written without a caption.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, attributes));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			// Only children implementing IDynamicLayoutDefinitionNode contribute; other children
			// of the UI elements node are skipped.
			foreach (var abstractForm in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				(abstractForm as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
		}

		// Maps each html element under the container to the Form element with a matching id,
		// searched across the whole owner document. A null container gives an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
				{
					// The id is quoted in this XPath, unlike in AppendLayoutsUsedInUserRegion.
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{htmlNode.Attributes["formId"].Value}\"]"));
				}
			}

			return htmlForms;
		}

		// Matches a layout data element bound to the Selected variable; the & prefix is part of
		// the attribute value.
		public string SelectedVariableXpathSearchExpression => $@".//data[@attribute=""&{GetVariableNameFromId("Selected")}""]";
		// HTML forms refer to the same variable through gxAttribute AttID, with the same & prefix.
		public string SelectedVariableHTMLXpathSearchExpression => $@".//gxAttribute[@AttID=""&{GetVariableNameFromId("Selected")}""]";
		// Locates the user region table by its controlName; GetDynamicLayoutWebFormRoot and
		// AppendDynamicLayoutContent both use this to find the layout content.
		public string UserRegionXpathSearchExpression => $@".//table[@controlName=""{GetControlNameFromId("UserRegion")}""]";
		// Locates the grid control inside the user region, searching relative to the node it runs
		// on.
		public string GridXpathSearchExpression => $@".//grid[@controlName=""{GetControlNameFromId("Grid")}""]";

		// Parses the web form's editable content and returns its user region table through node.
		// When the user region exists it is copied verbatim. Otherwise an empty one is generated,
		// and node stays null.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			// Throws if EditableContent is not well-formed XML.
			doc.LoadXml(webFormPart.EditableContent);
			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

			var layoutType = LayoutType;

			// An existing user region is kept as the user designed it. The only check is that a
			// grid layout still contains its grid.
			if (node != null)
			{
				// A grid layout whose user region lost the grid control throws instead of
				// producing a form without it.
				if (layoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}

				sb.Append(node.OuterXml);
			}
			else
			{
				// Fallback skeleton: a one-cell user region table.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				// Grid layouts get an empty grid whose item table, GridTable, has a single empty
				// row. This gives users a place to drop grid item content.
				if (layoutType == DynamicLayoutTypeEnum.Grid)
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

		// This generator contributes no concrete web form; the layout is only expressed through
		// GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		// Only grid layouts declare a variable: a Boolean with id "Selected", used for row
		// selection. Other layout types yield nothing.
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if(LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				Variable v = new Jalnora.Genexus.Common.Variable(varPart);
				v.Type = eDBType.Boolean;
				yield return new FormVariable(v, "Selected");
			}
		}

		// Returns the placeholder text for each declared method. A null result means the method is
		// not wanted for this layout type. Ids not listed fall through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				// Refresh and Start always get the placeholder, whatever the layout type.
				case "Refresh":
				case "Start":
					return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";

				// The Load event is only offered for grid layouts.
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
					{
						return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
					}
					else
					{
						return null;
					}

				// All grid helper subroutines, such as paging, selection, grid state and action
				// visibility, get a stub for grid layouts and null for other layout types.
				case "RefreshGridPanelActions":
				case "DisplayPersistentActions":
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "SaveGridState":
				case "UserPagingNext":
				case "UserPagingLast":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "HideSingleActions":
				case "HideMultipleActions":
				case "MultirowItemSelectedSubroutine":
				case "SubGridSearch":
				case "LoadGridState":
				case "SaveGridSettings":
				case "UMultirowItemSelected":
				case "UpdatePagingControls":
					if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
					{
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					else
					{
						return null;
					}
				default:
					return base.GetMethod(method);
			}
		}

		// Parses the current Events part source, finds the generated event whose definition
		// InternalId equals eventId, and returns that event's source. Returns null when no
		// generated event has that id.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			var generatedEvents = this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			var eventDef = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);

			if (eventDef == null)
				return null;

			return generatedEvents[eventDef].Source;
		}

		// Returns null for every method; this layout declares no parameter text for its methods.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-written parameters are never kept for any method.
		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		// One entry per direct child of the UI elements node, using its InternalName in child
		// order.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> result = new List<string>();
			foreach (var uiElementNode in this.GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>().Children)
			{
				result.Add(uiElementNode.InternalName);
			}
			return result;
		}

		// Finds the first event node whose MethodName matches, or null. The events child is
		// dereferenced directly here, so it must exist.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();

			return eventsNode.Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();

			// Unlike GetLayoutDefinitionEventNode, a missing events child gives an empty sequence
			// instead of an exception.
			return eventsNode?.Children.OfType<LayoutDefinitionEventNode>() ?? System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
		}

		// Takes a fresh copy of the user region, rewrites it for the given content and grid
		// settings, and returns its XML. The HTML forms end up registered in the processor under
		// new ids.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			// Created wrapped web form
			XmlNode webFormNode = GetDynamicLayoutWebFormRoot();

			ApplyGridTransformations(
				webFormNode,
				sdtCollection,
				orders,
				conditions,
				maxRows,
				shouldIncludeRowSelection,
				methodNameMap,
				content,
				processor);

			return webFormNode.OuterXml;
		}

		// Rewrites node in place. The order matters: HTML form nodes are collected from the
		// original formIds before anything changes, and UpdateHtmlForms sends each form's InnerXml
		// to the processor as a string. Any edits made to the forms after that call would not
		// reach the processor.
		public void ApplyGridTransformations(
			XmlNode node,
			string gridSDTCollection,
			string orders,
			string conditions,
			int maxRows,
			bool shouldIncludeRowSelection,
			Dictionary<string, string> layoutEventsMap,
			ILayoutContent content,
			IHTMLFormProcessor processor)
		{
			// The keys are the original formId values that UpdateHtmlForms later looks up again.
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			// Determine variable and control name transformations
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			// Fills all four maps in one pass. The "&" + Selected entry and the Grid control entry
			// exist only when content implements a grid, and the grid step below needs both.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			// Apply transformations
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(),
				shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(),
				content.ShouldSetUniqueInGridControl()?content.GetUnique():null);
			// Auxiliary variable references are renamed before the instance transformations run
			// over the same elements.
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			// Runs after the instance transformations, and removes elements for slots that no
			// content node fills.
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			// After this call the html elements in node carry the processor's new form ids.
			UpdateHtmlForms(node, htmlFormNodes, processor);
			// The invisible section is added only to node's grid table, not to HTML forms, so it
			// can run after UpdateHtmlForms.
			AddInvisibleAttributes(node, content);
		}

		// An attributes or action slot is unused when no content node has a LayoutSlotName equal
		// to the slot's InternalName. Its matching elements are removed from the abstract form and
		// from every HTML form.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			var subnodesTorRemove = new List<XmlNode>();
			// All(...) is true when GetContentNodes is empty, so then every attributes slot counts
			// as unused.
			foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode subnode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					subnodesTorRemove.Add(subnode);
				}

				foreach (XmlNode form in htmlFormNodes.Values)
				{
					foreach (XmlNode subnode in form.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						subnodesTorRemove.Add(subnode);
					}
				}
			}

			// Action slots are matched through their own search expressions, using the same unused
			// rule as attributes slots.
			foreach (LayoutDefinitionActionNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode subnode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					subnodesTorRemove.Add(subnode);
				}

				foreach (XmlNode form in htmlFormNodes.Values)
				{
					foreach (XmlNode subnode in form.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						subnodesTorRemove.Add(subnode);
					}
				}
			}

			// Removal is deferred until all matches are collected, so the node lists being
			// iterated above are not changed under them.
			foreach (XmlNode slot in subnodesTorRemove)
			{
				slot.ParentNode.RemoveChild(slot);
			}
		}

		// Adds a hidden section as a new row at the end of the first grid item table. The section
		// lists attributes and variables that the content wants present but invisible. Nothing is
		// added when both lists are empty or no grid table exists.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// The slot names come from the stored layout form rather than from node, which is
			// being transformed.
			var slotsInWebForm = GetVariableSlotsInWebForm();
			var invisibleAttributes = content.GetInvisibleAttributes(slotsInWebForm);
			var invisibleVariables = content.GetInvisibleVariables(slotsInWebForm);

			// Both the attributes list and the variables list must be empty to skip, so either
			// list on its own still produces the section.
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
			{
				return;
			}

			// Find the grid item table
			XmlNode gridTable = node.SelectSingleNode(".//grid/table");
			// Searches only below node, and only the first grid's direct table child counts.
			if (gridTable == null)
			{
				return;
			}

			// The section markup is built as text using the content's section name and the
			// Section_Invisible class. It holds one section item per attribute, then one per
			// variable.
			StringBuilder content_sb = new StringBuilder();
			content_sb.Append(WebLayoutHelper.BeginTableRow());
			content_sb.Append(WebLayoutHelper.BeginTableCell());
			content_sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

			foreach (var attName in invisibleAttributes)
			{
				content_sb.Append(WebLayoutHelper.BeginSectionItem());
				content_sb.Append(WebLayoutHelper.Attribute(attName));
				content_sb.Append(WebLayoutHelper.EndSectionItem());
			}

			foreach(var varName in invisibleVariables)
			{
				content_sb.Append(WebLayoutHelper.BeginSectionItem());
				content_sb.Append(WebLayoutHelper.Variable(varName));
				content_sb.Append(WebLayoutHelper.EndSectionItem());
			}

			content_sb.Append(WebLayoutHelper.EndSection());
			content_sb.Append(WebLayoutHelper.EndTableCell());
			content_sb.Append(WebLayoutHelper.EndTableRow());

			XmlDocument doc = new XmlDocument();
			// The markup is parsed in its own document and then imported, because a node from
			// another document cannot be appended directly.
			doc.LoadXml(content_sb.ToString());

			// Insert the invisible section into the grid item table
			gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

		/// <summary>
		/// Gets the names of the variable slots that are placed in the web form or in one of its HTML forms.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			// Reads a fresh copy of the stored layout form. Being an iterator, this runs only when
			// the result is enumerated.
			XmlNode node = this.GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			foreach (LayoutDefinitionVariableNode slot in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// A variable slot counts when its variable is in the user region or in any HTML
				// form it references.
				if (node.SelectSingleNode(slot.VariableXpathSearchExpression) != null ||
					htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(slot.VariableHTMLXpathSearchExpression) != null))
				{
					yield return slot.InternalName;
				}
			}
		}

		// Every content node transforms the abstract form once, then transforms each HTML form in
		// turn. All of them work against the same UI elements node.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var content in contentNodes)
			{
				// Content nodes run in the order GetContentNodes returns them.
				content.ApplyTransformation(node, uiElementsNode);
			}

			// For example, 2 HTML forms and 3 content nodes make 6 ApplyTransformationToHtmlForm
			// calls.
			foreach (var htmlForm in htmlFormNodes.Values)
			{
				foreach (var content in contentNodes)
				{
					content.ApplyTransformationToHtmlForm(htmlForm, uiElementsNode);
				}
			}
		}

		// Renames the grid and attaches its data source, order, condition, paging, column counts,
		// unique setting, row count and data selector. It does this by rewriting the grid's
		// custom-properties XML and its attributes, then handles the Selected variable.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes,
			string orders, string conditions, int maxRows, string pagingMode, string scrollBar,
			bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
			Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters,UniqueType unique)
		{
			// The grid must exist in the user region; otherwise this throws with the object name
			// and the grid control name.
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

			if (gridNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}

			// The controlName attribute is assumed present on the matched grid, since the search
			// expression selected it by that attribute.
			gridNode.Attributes["controlName"].Value = gridControlName;

			if (gridSDTCollection != null)
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customPropDoc = new XmlDocument();
			// Without stored custom properties, the document starts as an empty Properties root,
			// and the multi_columns values are not written.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				// Update variables references in the grid control properties
				string customProp = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Variable names are replaced as plain text in the serialized properties, before
				// parsing.
				foreach (var kp in variableNameMap)
				{
					customProp = customProp.Replace(kp.Key, kp.Value);
					// References can be stored XML-escaped, so each pair is also applied with & as
					// &amp;. For example, &Selected_X becomes &amp;Selected_X in both the key and
					// the value.
					customProp = customProp.Replace(kp.Key.Replace("&", "&amp;"), kp.Value.Replace("&", "&amp;"));
				}

				// Throws if the stored custom properties are not well-formed XML after
				// replacement.
				customPropDoc.LoadXml(customProp);
				SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

				// Reloads the document from its own serialized text.
				customPropDoc.InnerXml = customPropDoc.OuterXml;
			}
			else
			{
				// Assigning InnerXml to an XmlDocument gives it a new document element,
				// Properties, with no children.
				customPropDoc.InnerXml = "<Properties></Properties>";
			}

			// Order is set only when non-empty. The condition below is written every call, so a
			// previous ControlWhere is always overwritten.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(customPropDoc, "ControlOrder", orders);
			}

			// ControlWhere is set through the same helper, with no check on the conditions value.
			SetProperty(customPropDoc, "ControlWhere", conditions);

			// Adding the paging settings
			if (pagingMode == "InfiniteScrolling")
			{
				// InfiniteScrolling paging stores 1, and ScrollBar becomes 1 only for the Form
				// scroll bar and 0 for anything else.
				SetProperty(customPropDoc, "InfiniteScrolling", 1.ToString());

				if (scrollBar == "Form")
				{
					SetProperty(customPropDoc, "ScrollBar", 1.ToString());
				}
				else
				{
					SetProperty(customPropDoc, "ScrollBar", 0.ToString());
				}
			}
			else
			{
				// Every other paging mode stores 0 and leaves any existing ScrollBar property
				// untouched.
				SetProperty(customPropDoc, "InfiniteScrolling", 0.ToString());
			}
			// A unique setting is written only when content asked for it and it carries data.
			// ApplyGridTransformations passes null otherwise.
			if (unique?.Data!=null)
			{
				SetProperty(customPropDoc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
			}

			// The updated properties go back as an attribute value, created if missing.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			// Parameters are joined with commas, in array order.
			if (dataSelector!=null)
			{
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}

			// Runs last, after the custom properties have already been rewritten using
			// variableNameMap.
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Sets the Value of the Property whose Name text equals propName. If none exists, it
		// appends a new Property with Name and Value under the first Properties element.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			// The match returns the Name element, so the update goes through its parent to reach
			// the sibling Value.
			XmlNode propertyNode = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
			if (propertyNode == null)
			{
				XmlNode nameNode = customPropDoc.CreateElement("Name");
				nameNode.InnerText = propName;
				XmlNode valueNode = customPropDoc.CreateElement("Value");
				valueNode.InnerText = value;
				XmlNode propNode = customPropDoc.CreateElement("Property");
				propNode.AppendChild(nameNode);
				propNode.AppendChild(valueNode);
				// Appends under the first Properties element found anywhere in the document.
				customPropDoc.SelectSingleNode("//Properties").AppendChild(propNode);
			}
			else
			{
				//update value
				propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
		}

		// With row selection, points every Selected reference, in both the abstract form and the
		// HTML forms, at the mapped variable name. It throws if there is no reference at all.
		// Without row selection, it deletes those references.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// Find "Selected" variable
				string variableName = variableNameMap["&" + GetVariableNameFromId("Selected")];

				// The lookup just above it requires the "&" + Selected key that
				// AddControlTransformationsForGrids adds. Without that key the dictionary indexer
				// throws.
				bool fMatch = false;
				foreach (XmlNode varNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					varNode.Attributes["attribute"].Value = variableName;
					fMatch = true;
				}

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode varNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						varNode.Attributes["AttID"].Value = variableName;
						fMatch = true;
					}
				}

				// One match in any form is enough. Zero matches means the layout cannot support
				// item selection.
				if (!fMatch)
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				// These loops remove nodes while enumerating the node list returned by
				// SelectNodes.
				foreach (XmlNode varNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					varNode.ParentNode.RemoveChild(varNode);
				}

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode varNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						varNode.ParentNode.RemoveChild(varNode);
					}
				}
			}
		}

		// Detail counterpart of GetGridAbstractWebForm: a fresh user region copy, transformed and
		// serialized. The WebFormNode serves as the HTML form processor.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			// Created wrapped web form
			XmlNode wrapperWebFormNode = GetDynamicLayoutWebFormRoot();

			// The web form node is passed where ApplyDetailTransformations expects an
			// IHTMLFormProcessor.
			ApplyDetailTransformations(layoutContentNode, webFormNode, wrapperWebFormNode, methodNameMap);

			return wrapperWebFormNode.OuterXml;
		}

		// Same sequence as ApplyGridTransformations, without the grid-specific step, the removal
		// of unused slots and the invisible section.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			// Determine variable and control name transformations
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariables = new Dictionary<string, string>();

			// The maps are built before the HTML forms are collected. Both only read, so their
			// order here does not matter.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariables);

			// Here the HTML form nodes are collected after the maps, still before any edit changes
			// formIds.
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariables);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			// UpdateHtmlForms comes last, for the same reason as in the grid path.
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Renames auxiliary variable references: data attribute values in the abstract form and
		// gxAttribute AttID values in each HTML form. Keys and values include the & prefix.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,
														  Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var kp in auxiliarVariablesMap)
			{
				// The search runs below node only, so data elements elsewhere in the document keep
				// their names.
				foreach (XmlNode varNode in node.SelectNodes($@".//data[@attribute=""{kp.Key}""]"))
				{
					varNode.Attributes["attribute"].Value = kp.Value;
				}
			}

			foreach (var form in htmlFormNodes.Values)
			{
				foreach (var kp in auxiliarVariablesMap)
				{
					foreach (XmlNode varNode in form.SelectNodes($@".//gxAttribute[@AttID=""{kp.Key}""]"))
					{
						varNode.Attributes["AttID"].Value = kp.Value;
					}
				}
			}
		}

		// Replaces layout control names and event names with the names mapped for the generated
		// panel. The abstract form uses controlName and onClickEvent. HTML forms use eventGX,
		// Event, ControlName and id.
		private void AddNamespaceToControlNamesAndEvents(
			XmlNode node,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> layoutEventsMap,
			Dictionary<string, XmlNode> htmlFormNodes)
		{
			// Update control names with namespace
			foreach (var kp in controlNameMap)
			{
				string searchProperty = "controlName";
				// An XPath that starts with // searches the whole owner document, not only below
				// node.
				foreach (XmlNode controlNode in node.SelectNodes($@"//*[@{searchProperty}=""{kp.Key}""]"))
				{
					WebLayoutHelper.SetProperty(controlNode, searchProperty, kp.Value);
				}
			}

			// Update events names with namespace
			foreach (var kp in layoutEventsMap)
			{
				string searchProperty = "onClickEvent";
				foreach (XmlNode controlNode in node.SelectNodes($@"//*[@{searchProperty}=""{kp.Key}""]"))
				{
					WebLayoutHelper.SetProperty(controlNode, searchProperty, kp.Value);
				}
			}

			foreach (var htmlFormNode in htmlFormNodes.Values)
			{
				// Update events that appear on html forms with namespace
				foreach (var kp in layoutEventsMap)
				{
					string searchProperty = "eventGX";
					// These HTML-form loops also use // expressions, so each pass covers the whole
					// document. With several HTML forms, the same replacements are repeated once
					// per form.
					foreach (XmlNode controlNode in htmlFormNode.SelectNodes($@"//*[@{searchProperty}=""{kp.Key}""]"))
					{
						WebLayoutHelper.SetProperty(controlNode, searchProperty, kp.Value);
					}

					searchProperty = "Event";
					foreach (XmlNode controlNode in htmlFormNode.SelectNodes($@"//*[@{searchProperty}=""{kp.Key}""]"))
					{
						WebLayoutHelper.SetProperty(controlNode, searchProperty, kp.Value);
					}
				}

				// Update control names that appear on html form with namespace
				foreach (var kp in controlNameMap)
				{
					string searchProperty = "ControlName";
					foreach (XmlNode controlNode in htmlFormNode.SelectNodes($@"//*[@{searchProperty}=""{kp.Key}""]"))
					{
						WebLayoutHelper.SetProperty(controlNode, searchProperty, kp.Value);
					}
				}

				// Update control ids that appear on html form with namespace
				foreach (var kp in controlNameMap)
				{
					string searchProperty = "id";
					foreach (XmlNode controlNode in htmlFormNode.SelectNodes($@"//*[@{searchProperty}=""{kp.Key}""]"))
					{
						WebLayoutHelper.SetProperty(controlNode, searchProperty, kp.Value);
					}
				}
			}
		}

		// Registers each HTML form's current content with the processor and points the matching
		// html element at the id the processor returns. For example, formId "3" may become "7".
		private void UpdateHtmlForms(
			XmlNode node,
			Dictionary<string, XmlNode> htmlFormNodes,
			IHTMLFormProcessor processor)
		{
			// The dictionary key is the original formId, so this must run before anything else
			// rewrites formId.
			foreach (var htmlFormEntry in htmlFormNodes)
			{
				// The html element is found by its original formId, and its formId attribute is
				// then overwritten.
				XmlNode htmlNode = node.SelectSingleNode($@".//html[@formId=""{htmlFormEntry.Key}""]");
				// Add new section to the abstract form
				int newFormsId = processor.AddHTMLFormSection(htmlFormEntry.Value.InnerXml);

				// Update form id within the html element
				htmlNode.Attributes["formId"].Value = newFormsId.ToString();
			}
		}

		// Maps each html element's formId to the Form element with that id, looked up in the whole
		// owner document. Two html elements with the same formId make Add throw.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> result = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlFormNode in node.SelectNodes(".//html"))
			{
				// A formId with no matching Form is stored with a null value.
				result.Add(
					htmlFormNode.Attributes["formId"].Value,
					node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{htmlFormNode.Attributes["formId"].Value}\"]"));
			}

			return result;
		}

		// Rewrites event source text for the given content with four regex passes, in order:
		// control names, variables used as controls, plain variables, and Do calls to subroutines.
		// Grid-only conditional slots are then dropped.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			// Determine variable and control name transformations
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			// The 4-argument overload also computes auxiliary variable names and adds them to
			// variableNameMap.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			// Method renames come from the content, keyed by this layout.
			Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

			// Each word wrapped in non-word characters on both sides is handed to an evaluator
			// built over the control name map.
			var transformedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

			// Matches &name followed by one character and one of the webControlProperties names,
			// ignoring case. This pass runs before the plain variable pass, which would otherwise
			// rewrite the same &name first.
			transformedSource = Regex.Replace(transformedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

			// Plain &name references, optionally followed by one non-word character, go to the
			// variable map.
			transformedSource = Regex.Replace(transformedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

			// Matches Do, then whitespace, then a name quoted with ' or ". The evaluator is built
			// over the method name map.
			transformedSource = Regex.Replace(transformedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

			// Grid content may lose its row-selection and actions slots; other content is returned
			// unchanged.
			transformedSource = RemoveUnneededSlots(transformedSource, content);
			return transformedSource;
		}

		// Only content that implements a grid has slots to remove.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			return content.ImplementsGrid() ? RemoveUnneddedSlotsForGrids(eventSource, content) : eventSource;
		}

		// Each absent grid feature removes its named conditional slot from the source. For
		// example, content without row selection loses GridHasRowSelection.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			var ret = eventSource;

			// Row selection and grid actions are checked independently, so both slots may be
			// removed.
			if (!content.HasRowSelection())
			{
				ret = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", ret);
			}

			if (!content.HasActions())
			{
				ret = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", ret);
			}

			return ret;
		}

		// Fills the three caller maps and discards the separate auxiliary map. Auxiliary renames
		// still reach variableNameMap through the 5-argument overload.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariables = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariables);
		}

		// Builds the maps in a fixed order: user region, then grid, then each content child, then
		// auxiliary variables. After that, control names found in the stored form that are still
		// unmapped are filled in, so entries from earlier steps take precedence.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			// Add throws if controlNameMap already holds the user region name, so callers must
			// pass an empty map.
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

			// Add throws if a content child already mapped the same variable key.
			foreach (var kp in auxiliarVariablesMap)
			{
				variableNameMap.Add(kp.Key, kp.Value);
			}

			// The fallback names come from the stored layout form, not from the node that callers
			// transform.
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			// Abstract form names are filled before HTML form names, so an abstract form mapping
			// wins when both use the same name.
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// Only grid content maps the Grid control and the "&" + Selected variable. Both keys and
		// values carry the & prefix, for example &Selected_X becoming &IsSelected.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				// Uses the indexer, so an existing Selected entry is overwritten rather than
				// rejected.
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		// Each content node adds its own control, variable and variable-as-control mappings
		// against this layout's UI elements.
		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var child in content.GetContentNodes())
			{
				// Children run in GetContentNodes order; later children can overwrite earlier
				// entries only if their own code does so.
				child.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Maps each auxiliary variable, with its & prefix, to the name the content generates for
		// it, for example &Temp becoming &Gen_Temp.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (var v in GetAuxiliarVariables())
			{
				// The indexer replaces an earlier mapping for the same name.
				variableNameMap["&" + v.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(v.Name);
			}
		}

		// Gives every non-empty controlName in the stored form a generated name, unless it is
		// already mapped.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// The // expression covers the whole owner document, including the HTML Form elements,
			// not only the user region.
			foreach (XmlNode controlNode in dynLayoutForm.SelectNodes($@"//*[@controlName][@controlName!=""""]"))
			{
				if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
				{
					controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
				}
			}
		}

		// For each html element, maps unmapped non-empty ControlName values to generated names.
		// Unmapped non-empty id values get the parent's InternalName and an underscore as a
		// prefix.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes($@".//html"))
			{
				// The inner searches use // and do not depend on htmlNode, so the first pass fills
				// the map. Later passes find the keys already present and change nothing.
				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes($@"//*[@ControlName][@ControlName!=""""]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
					{
						controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
					}
				}

				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes($@"//*[@id][@id!=""""]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
					{
						// For example, a parent named Customer and an id of Btn1 give
						// Customer_Btn1.
						controlNameMap[controlNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + controlNode.Attributes["id"].Value;
					}
				}
			}
		}

		// Returns the CSS classes of the first grid item table in the stored layout form. It
		// returns an empty sequence when there is no such table or no class attribute.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			var webform = this.GetDynamicLayoutWebFormRoot();

			var table = webform.SelectSingleNode("//grid/table");

			if (table != null && table.Attributes != null && table.Attributes["class"] != null)
			{
				string classString = table.Attributes["class"].Value;

				if (!string.IsNullOrEmpty(classString))
				{
					// Splits on single spaces and drops the empty pieces; for example, "  Foo  Bar
					// " yields Foo and Bar.
					return classString.Split(new char[] { ' ' }).Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}

			return System.Linq.Enumerable.Empty<string>();
		}

		// Returns the generated panel name for the first grid item table, looked up in a control
		// map built for the content.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			var webform = this.GetDynamicLayoutWebFormRoot();

			var table = webform.SelectSingleNode("//grid/table");

			string tableControlName = null;
			if (table != null)
			{
				// A table without a controlName attribute leaves the name null.
				tableControlName = table.Attributes["controlName"]?.Value;
			}

			var controlMap = new Dictionary<string, string>();

			// Only the control map is kept; the variable maps are throwaway.
			GetControlsAndVariablesTransformationMap(content, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>());

			// A null name, from no table or no controlName, makes the dictionary lookup throw; so
			// does a name that is not mapped.
			return controlMap[tableControlName];
		}

		// Auxiliary variables are the object's variables that the layout did not generate and that
		// are not standard variables.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = this.LastGeneratedVariables();

			// The filter runs lazily, each time the result is enumerated.
			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables
				.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		// Parses the stored web form on every call and returns its user region table, or null.
		// Each caller gets an independent copy to edit. The returned node's OwnerDocument still
		// holds the HTML Form elements that GetHTMLFormNodes looks up.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			// The editable content is parsed here without any cache, so every call reads the
			// part's current state.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(((FormDesignerPart)this.FormDesignerPart).KBObject.Parts.Get<WebFormPart>().EditableContent);
			return doc.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// Sets the Value of the Property whose Name text equals propName. A new Property is
		// appended under the Properties root element when none matches. The arguments are cast to
		// XmlDocument and string.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			// This selects the Value element directly, unlike SetCustomProperty, which selects the
			// Name element.
			XmlNode propertyNode = ((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (propertyNode == null)
			{
				XmlNode nameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
				nameNode.InnerText = (string)propName;
				XmlNode valueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
				valueNode.InnerText = (string)propValue;
				XmlNode propNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
				propNode.AppendChild(nameNode);
				propNode.AppendChild(valueNode);
				((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(propNode);
			}
			else
			{
				// Replaces any existing value text.
				propertyNode.InnerText = (string)propValue;
			}
		}

		// Creates the attribute when it is missing and then assigns the value, so existing
		// attributes are overwritten.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] == null)
			{
				XmlAttribute prop = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(prop);
			}

			node.Attributes[name].Value = value;
		}

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
