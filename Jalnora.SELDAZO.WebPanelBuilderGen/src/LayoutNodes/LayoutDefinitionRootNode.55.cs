/*
 * Builds and applies the dynamic layout root node of a web panel designer. At design time it
 * produces the layout's editable abstract web form and validates it. At generation time it maps a
 * saved layout onto a concrete panel instance. GetAbstractWebForm wraps the stored user region
 * table and an unused-items section in a multi-form document, copying along the HTML forms the
 * region references. The grid and detail paths reload the user region from the stored web form,
 * build name maps from an ILayoutContent, and then rewrite controls, variables, events and HTML
 * forms in a fixed order. GetMappedSource applies the same maps to event source text, and Grid
 * layouts add a Boolean Selected variable, grid-only method stubs and a grid control the user
 * region must contain.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using System.Text;
using System.Xml;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// Declares the controls, variables and methods the layout exposes, each with a name template
	// holding {InternalName}. The IDs passed to GetControlNameFromId and GetVariableNameFromId
	// below, such as "MainTable", "Grid", "GridTable", "UserRegion" and "Selected", are the first
	// arguments of these attributes. Whether a declared event yields code for a given layout type
	// is decided in GetMethod.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", 
		typeof(LanviRa.Resources.Icons), InternalNameVisible = false, 
		CaptionProperties="Title")]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("Load", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("Start", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]

	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "MainTable_{InternalName}", false)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Local, "Selected_{InternalName}", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Grid", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "UserRegion", true)]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "GridTable", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// An empty or null Title falls back to the base caption.
				return String.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
			}
		}
		
		// Stored in the node's property bag. The DefaultValue attribute names Vulcan, but
		// GetDefaultValue below computes a default from the model's responsive setting, and
		// IsVisibleProperty hides the property from the property grid.
		[Category("Web Form Generation")]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue(WebFormGenerators_Enum.Vulcan)]
		[NodePropertyDefinition]
		public WebFormGenerators_Enum WebFormGenerator
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("WebFormGenerator", value); }
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The base resolver gets the first chance; only properties it leaves unresolved reach
			// the checks below.
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				// Responsive models default to WebFormGenerators_Enum.Vulcan and all others to
				// Classic.
				var isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
				value = isResponsive ? WebFormGenerators_Enum.Vulcan : WebFormGenerators_Enum.Classic;
				return true;
			}

			// Any other property name reaching this point is an error rather than a silent
			// default, so each newly defaulted property needs its own branch above.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Hide the WebFormGenerator in properties
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only WebFormGenerator is hidden; every other property name returns true.
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The checks short-circuit: when the layout has no components, ValidateObjectLocation
			// is not run, so the folder error is never reported on top of the missing-components
			// warning.
			bool valid = true;
			valid = valid && ValidateComponentsPresence(output);
			valid = valid && ValidateObjectLocation(output);
			return valid;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject currentFormKBObject = FormDesignerPart.KBObject;

			Folder designerLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

			if (designerLayoutsFolder == null)
			{
				// Validation does not fail if the 'Designer Layouts' folder is not there
				return true;
			}

			// Look for the 'Designer Layouts' folder among the parents
			KBObject parentFolder = currentFormKBObject;
			// Climbs the Parent chain starting with the object itself, comparing by Key. The loop
			// ends either on the folder or on null after the topmost ancestor, so nesting at any
			// depth below the folder passes.
			while (parentFolder != null && parentFolder.Key != designerLayoutsFolder.Key)
			{
				parentFolder = parentFolder.Parent;
			}

			if (parentFolder == null)
			{
				// The layout is not stored within the 'Designer Layouts' folder
				output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
			}
			// A misplaced layout is reported as an error in output, but the method still returns
			// true, so location never changes InternalValidateData's result.
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode elementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			
			// A missing UI elements node and one with no children are treated alike: a warning is
			// added and false stops the remaining checks.
			if (elementsNode == null || elementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			XmlNode node;
			// The document is a GxMultiForm whose layout form has id 1. The user region goes in
			// the first row of MainTable and the unused-items section in a second row, and the
			// referenced HTML forms follow as sibling Form elements.
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// node receives the stored user region, or null when the form has none yet. Both later
			// steps use it to find the Selected variable and the referenced HTML forms.
			AppendDynamicLayoutContent(sb, webFormPart, out node);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			AppendUnusedControlsContent(sb, webFormPart, node);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");

			// Runs after the layout form is closed, so each copied HTML form becomes a sibling of
			// it inside GxMultiForm.
			AppendLayoutsUsedInUserRegion(sb, node);

			sb.Append("</GxMultiForm>");
			
			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			// Without a stored user region there are no referenced forms to copy.
			if (node == null)
				return;

			// Each html element in the region carries a formId. The Form with that id is looked up
			// anywhere in the source document and copied whole, so a form referenced twice is
			// copied twice.
			foreach (XmlNode formIdNode in node.SelectNodes(".//html"))
			{
				sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={formIdNode.Attributes["formId"].Value}]").OuterXml);
			}
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			// htmlForms holds the Form elements the region references, in reference order; it is
			// empty when contentContainer is null.
			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

			// The Selected variable is added here only for Grid layouts. It is skipped when the
			// designer has already placed it in the user region as a data element or in any
			// referenced HTML form as a gxAttribute, so it is not added where it already appears.
			if (LayoutType == DynamicLayoutTypeEnum.Grid
				&& (contentContainer == null || contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null)
				&& !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> unusedSectionAttributes = new Dictionary<string, object>();
				unusedSectionAttributes["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, unusedSectionAttributes));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Each UI element child implementing IDynamicLayoutDefinitionNode appends its own
			// unused controls, receiving the region node, which may be null, and the referenced
			// forms.
			IEnumerable<BaseDesignerNode> auxiliarDynLayoutContent = GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode);
			foreach (IDynamicLayoutDefinitionNode aux in auxiliarDynLayoutContent)
			{
				aux.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();

			if (contentContainer != null)
			{
				foreach (XmlNode htmlFormRef in contentContainer.SelectNodes(".//html"))
				{
					// The list can hold null entries when a formId names no Form in the document;
					// callers receive it as is.
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{htmlFormRef.Attributes["formId"].Value}\"]"));
				}
			}

			return htmlForms;
		}

		// Matches the Selected variable as placed in the abstract form, where a variable is a data
		// element whose attribute is its name with a leading &. For a variable named Selected_G1,
		// this gives .//data[@attribute="&Selected_G1"].
		public string SelectedVariableXpathSearchExpression => $@".//data[@attribute=""&{GetVariableNameFromId("Selected")}""]";
		// The same variable inside HTML forms, where it is a gxAttribute. In the same example its
		// AttID is &Selected_G1.
		public string SelectedVariableHTMLXpathSearchExpression => $@".//gxAttribute[@AttID=""&{GetVariableNameFromId("Selected")}""]";

		// Finds the user region table by its control name; the leading .// limits the search to
		// descendants of the node it is evaluated on.
		public string UserRegionXpathSearchExpression => $@".//table[@controlName=""{this.GetControlNameFromId("UserRegion")}""]";


		// Locates the grid inside the user region. It is used both to require a grid in Grid
		// layouts and to find that grid for the grid transformations.
		public string GridXpathSearchExpression => $@".//grid[@controlName=""{this.GetControlNameFromId("Grid")}""]";

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			// The region is parsed from the part's current editable content on each call, so the
			// output reflects what was last stored in that part.
			doc.LoadXml(webFormPart.EditableContent);
			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				// A Grid layout whose region no longer holds its grid control cannot be used, so
				// generation stops with an error naming the expected grid control.
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}

				// The stored region, including any designer edits, is copied verbatim.
				sb.Append(node.OuterXml);
			}
			else
			{
				// The layout has no user region yet: an empty one is generated
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				// Grid layouts start with an empty grid holding an empty GridTable with one empty
				// row. This gives new layouts the grid that the check above requires.
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
				{
					sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), null));
					sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("GridTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());
					sb.Append(WebLayoutHelper.EndGrid());
				}

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// This node produces only the abstract form; its concrete web form is empty.
			return string.Empty;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Only Grid layouts add a variable: a Boolean registered under the Selected id, which
			// the grid paths use for row selection.
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "Selected");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			// Unlisted IDs fall through to the base implementation. For non-Grid layouts, the
			// grid-related IDs and Load return null, while Refresh and Start return a placeholder
			// comment for every layout type.
			switch (method.InternalId)
			{
				case "DisplaySingleActions":
				case "DisplayPersistentActions":
				case "DisplayMultipleActions":
				case "HideMultipleActions":
				case "UserPagingFirst":
				case "HideSingleActions":
				case "RefreshGridPanelActions":
				case "UpdatePagingControls":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "SubGridSearch":
				case "UserPagingLast":
				case "UserPagingNext":
				case "UserPagingPrevious":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
					// Grid layouts get a placeholder comment as the event body.
					if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					else
						return null;
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					else
						return null;
				case "Refresh":
				case "Start":
					return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			}
			
			return (string)base.GetMethod(method);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			// Parses the object's Events part source and asks the base for the events it
			// generated. The first entry whose InternalId equals eventId supplies the source, and
			// null means no such generated event exists.
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			MethodDefAttribute method = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);

			return method != null ? generatedEvents[method].Source : null;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No method of this layout declares parameters.
			return null;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// User-edited parameter lists are never preserved for these methods.
			return false;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override List<string> GetCustomizableContentFields()
		{
			List<string> customizableContentFields = new List<string>();

			// Yields one entry per UI element child, in child order, using each child's
			// InternalName.
			foreach (var item in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				customizableContentFields.Add(item.InternalName);
			}

			return customizableContentFields;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Returns the first event node whose MethodName matches exactly, or null. Children of
			// other types are skipped.
			return GetChildByType<LayoutDefinitionEventsNode>().Children.
				FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}		
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();

			// A layout without an events node yields an empty sequence instead of null. The result
			// is lazy and reflects the children at the time it is enumerated.
			if (eventsNode == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		#region Resolver Overrides

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			// Works on a freshly parsed copy of the stored region, so the stored web form is left
			// unchanged. Only the region's XML is returned; the referenced HTML forms reach the
			// output through the processor.
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return node.OuterXml;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
			// The HTML forms are gathered before anything changes, keyed by their original formId,
			// because UpdateHtmlForms later finds each reference by that original id.
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			// The grid lookup on the next statement assumes the content implements a grid. Only
			// then does controlNameMap hold the Grid entry; otherwise the indexer throws
			// KeyNotFoundException.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

			// UpdateHtmlForms hands the HTML forms to the processor as InnerXml text, so every
			// change to them must happen before that call. AddInvisibleAttributes changes only the
			// region and therefore runs after it.
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			// Matches are collected first and removed at the end, so no node list is modified
			// while it is still being walked.
			List<XmlNode> toRemove = new List<XmlNode>();

			// An attribute group is dropped when no content node fills a slot named after it,
			// meaning no LayoutSlotName equals its InternalName. Actions are handled the same way
			// below.
			foreach (var atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
				.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				#region AbstractForm

				foreach (XmlNode attNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					toRemove.Add(attNode);
				}

				#endregion

				#region HTMLForms

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode attNode in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						toRemove.Add(attNode);
					}
				}
				#endregion
			}

			foreach (var acts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
				.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{

				#region AbstractForm

				foreach (XmlNode actNode in node.SelectNodes(acts.GetAbstractFormSearchExpression()))
				{
					toRemove.Add(actNode);
				}
				#endregion

				#region HTMLForms

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode actNode in htmlForm.SelectNodes(acts.GetHTMLFormSearchExpression()))
					{
						toRemove.Add(actNode);
					}
				}
				#endregion
			}

			foreach (var item in toRemove)
			{
				item.ParentNode.RemoveChild(item);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> attributes = content.GetInvisibleAttributes();
			IEnumerable<string> variables = content.GetInvisibleVariables();

			// Nothing is added when both lists are empty.
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(variables))
				return;

			// The section goes into the first grid table in the region; without one, invisible
			// items are left out.
			XmlNode invisiblesSlot = node.SelectSingleNode(".//grid/table");

			if (invisiblesSlot == null)
				return;

			StringBuilder section = new StringBuilder();
			section.Append(WebLayoutHelper.BeginTableRow());
			section.Append(WebLayoutHelper.BeginTableCell());
			// One row and cell hold a section named by the content, with Section_Invisible as the
			// second argument. The section holds one item per invisible attribute, followed by one
			// per invisible variable.
			section.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

			foreach (var att in attributes)
			{
				section.Append(WebLayoutHelper.BeginSectionItem());
				section.Append(WebLayoutHelper.Attribute(att));
				section.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (var att in variables)
			{
				section.Append(WebLayoutHelper.BeginSectionItem());
				section.Append(WebLayoutHelper.Variable(att));
				section.Append(WebLayoutHelper.EndSectionItem());
			}

			section.Append(WebLayoutHelper.EndSection());
			section.Append(WebLayoutHelper.EndTableCell());
			section.Append(WebLayoutHelper.EndTableRow());

			XmlDocument newInvisibleSection = new XmlDocument();
			// The fragment is parsed into its own document, so it must be well-formed on its own.
			// ImportNode then copies it into the region's document, because a node cannot be
			// appended across documents.
			newInvisibleSection.LoadXml(section.ToString());

			invisiblesSlot.AppendChild(invisiblesSlot.OwnerDocument.ImportNode(newInvisibleSection.DocumentElement, true));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			
			#region AbstractForm

			// Each content node first transforms the region. Then, for each HTML form, every
			// content node transforms that form in the same order as for the region.
			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, uiElementsNode);
			}

			#endregion

			#region HTMLForms

			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlForm, uiElementsNode);
				}
			}

			#endregion
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
		{
			#region AbstractForm

			// Searches within the region only. A region without the grid stops generation with an
			// error naming the object and the expected grid control.
			XmlNode gridNode; gridNode = node.SelectSingleNode(GridXpathSearchExpression);

			if (gridNode == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}

			// Renames the grid to the instance's grid control name ahead of the general renaming
			// pass; the grid node must already carry a controlName attribute.
			gridNode.Attributes["controlName"].Value = gridControlName;

			// A null collection leaves the grid's stored collection property as it is.
			if (gridSDTCollection != null)
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

			XmlDocument properties = new XmlDocument();
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string props = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Layout variable names inside the stored custom properties, such as the Selected
				// or auxiliary variables, are replaced with their instance names before parsing,
				// so the properties refer to the generated panel's variables.
				foreach (KeyValuePair<string, string> transform in variableNameMap)
				{
					props = props.Replace(transform.Key, transform.Value);
					// The property string may hold a variable name in its escaped form too. For
					// example, "&Selected_G1" can appear as "&amp;Selected_G1", so both spellings
					// are replaced.
					props = props.Replace(transform.Key.Replace("&", "&amp;"), transform.Value.Replace("&", "&amp;"));
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(props);
				// Each responsive column count is written into the parsed properties and added as
				// a new Property when the layout has none. For example, columnsSmall 2 sets
				// multi_columns_sm to "2".
				SetCustomProperty(doc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(doc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(doc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(doc, "multi_columns_lg", columnsLarge.ToString());

				properties.InnerXml = doc.OuterXml;
			}
			else
			{
				// Without stored custom properties, the grid starts from an empty Properties root.
				properties.InnerXml = "<Properties></Properties>";
			}

			// An empty orders string leaves any existing ControlOrder as stored, while
			// ControlWhere is always written from conditions.
			if (!String.IsNullOrEmpty(orders))
				SetProperty(properties, "ControlOrder", orders);
			SetProperty(properties, "ControlWhere", conditions);
			
			// The properties are written back as one serialized XML attribute, and rows holds
			// maxRows as text, so 10 becomes "10".
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", properties.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());
			
			#endregion

			// Receives the renamed grid node, so the Selected search in the abstract form is
			// limited to the grid's descendants.
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			// Finds a Name element whose text equals propName; the name is placed between single
			// quotes in the XPath.
			XmlNode prop = customPropDoc.SelectSingleNode($@"//Property/Name[text()='{propName}']");

			if (prop == null)
			{
				// A missing property is built as Property with Name and Value children and
				// appended to the first Properties element in the document.
				XmlNode propertyNode = customPropDoc.CreateElement("Property");
				XmlNode nameNode = customPropDoc.CreateElement("Name");
				XmlNode valueNode = customPropDoc.CreateElement("Value");

				nameNode.InnerText = propName;
				valueNode.InnerText = value;

				customPropDoc.SelectSingleNode($@"//Properties").AppendChild(propertyNode);
				propertyNode.AppendChild(nameNode);
				propertyNode.AppendChild(valueNode);
			}
			else
			{
				// An existing property keeps its node; only the sibling Value text changes.
				prop.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The instance name comes from the map entry added by
				// AddControlTransformationsForGrids. For example, with &Selected_G1 mapped to
				// &IsSelected, every match is rewritten to &IsSelected.
				string isSelected = variableNameMap[$"&{GetVariableNameFromId("Selected")}"];

				bool found = false;

				#region AbstractForm

				foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					dataNode.Attributes["attribute"].Value = isSelected;
					found = true;
				}

				#endregion

				#region Html Forms

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode dataNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						dataNode.Attributes["AttID"].Value = isSelected;
						found = true;
					}
				}
				#endregion

				// found is true after any match in the grid or in an HTML form. Row selection was
				// requested but the layout has no Selected variable to carry it, so generation
				// fails.
				if (!found)
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				#region AbstractForm

				// Without row selection, every occurrence of the Selected variable is removed from
				// the grid and from each HTML form.
				foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					dataNode.ParentNode.RemoveChild(dataNode);
				}

				#endregion

				#region HTMLForms

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode varNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						varNode.ParentNode.RemoveChild(varNode);
					}
				}

				#endregion
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode webFormNode)
		{
			// Like the grid path, this works on a fresh copy of the region and returns only its
			// XML. webFormNode is passed as the processor that receives the HTML forms.
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

			return node.OuterXml;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			// Runs the shared steps without the grid settings, element removal or invisible
			// attributes of the grid path. The maps are built the same way.
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(
				content,
				controlNameMap,
				variableNameMap,
				varAsControlNameMap,
				auxiliarVariablesMap);

			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			// Each key and value is a full variable reference with a leading &, as built by
			// AddControlTransformationsForAuxiliaryVariables, so they match the attribute and
			// AttID values directly.
			foreach (KeyValuePair<string, string> auxiliarVariables in auxiliarVariablesMap)
			{
				#region AbstractForm

				foreach (XmlNode dataNode in node.SelectNodes($@".//data[@attribute=""{auxiliarVariables.Key}""]"))
				{
					dataNode.Attributes["attribute"].Value = auxiliarVariables.Value;
				}
				#endregion

				#region HTMLForms

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode dataNode in htmlForm.SelectNodes($@".//gxAttribute[@AttID=""{auxiliarVariables.Key}""]"))
					{
						dataNode.Attributes["AttID"].Value = auxiliarVariables.Value;
					}
				}
				#endregion
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			#region AbstractForm

			// These paths start with //, so each search covers the whole document that owns node,
			// which also holds the HTML Form elements, not only the region. Maps are applied one
			// entry at a time.
			foreach (KeyValuePair<string, string> map in controlNameMap)
			{
				foreach (XmlNode controllNameContainer in node.SelectNodes($@"//*[@controlName=""{map.Key}""]"))
				{
					WebLayoutHelper.SetProperty(controllNameContainer, "controlName", map.Value);
				}
			}

			// Events in the region are referenced through onClickEvent; layoutEventsMap maps each
			// layout event name to its instance name.
			foreach (KeyValuePair<string, string> map in layoutEventsMap)
			{
				foreach (XmlNode eventContainer in node.SelectNodes($@"//*[@onClickEvent=""{map.Key}""]"))
				{
					WebLayoutHelper.SetProperty(eventContainer, "onClickEvent", map.Value);
				}
			}

			#endregion

			#region HTMLForms

			// HTML forms reference the same names differently: events through eventGX or Event,
			// and controls through ControlName or id. All four are rewritten from the two maps.
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> map in layoutEventsMap)
				{
					foreach (XmlNode eventContainer in htmlForm.SelectNodes($@"//*[@eventGX=""{map.Key}""]"))
					{
						WebLayoutHelper.SetProperty(eventContainer, "eventGX", map.Value);
					}

					foreach (XmlNode eventContainer in htmlForm.SelectNodes($@"//*[@Event=""{map.Key}""]"))
					{
						WebLayoutHelper.SetProperty(eventContainer, "Event", map.Value);
					}
				}

				foreach (KeyValuePair<string, string> map in controlNameMap)
				{
					foreach (XmlNode controllNameContainer in htmlForm.SelectNodes($@"//*[@ControlName=""{map.Key}""]"))
					{
						WebLayoutHelper.SetProperty(controllNameContainer, "ControlName", map.Value);
					}
				}

				foreach (KeyValuePair<string, string> map in controlNameMap)
				{
					foreach (XmlNode controllNameContainer in htmlForm.SelectNodes($@"//*[@id=""{map.Key}""]"))
					{
						WebLayoutHelper.SetProperty(controllNameContainer, "id", map.Value);
					}
				}
			}

			#endregion
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> htmlFormNode in htmlFormNodes)
			{
				// The region's html reference is found by the original formId that keys the
				// dictionary. The processor stores the form's inner XML and returns the id it
				// assigned, so a reference with formId 3 becomes 7 when the processor returns 7.
				XmlNode oldFormNode = node.SelectSingleNode($@".//html[@formId=""{htmlFormNode.Key}""]");
				int newFormId = processor.AddHTMLFormSection(htmlFormNode.Value.InnerXml);
				oldFormNode.Attributes["formId"].Value = newFormId.ToString();
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode oldFormNodeRef in node.SelectNodes(".//html"))
			{
				// Maps each referenced formId, as text, to its Form element in the owning
				// document. A formId referenced twice makes Add throw ArgumentException, and an
				// unmatched id maps to null.
				htmlFormNodes.Add(oldFormNodeRef.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{oldFormNodeRef.Attributes["formId"].Value}\"]"));
			}

			return htmlFormNodes;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			// This overload still folds the auxiliary variables into variableNameMap.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			// The method map comes from the content and is applied only to Do calls below.
			var methodNameMap = content.GetMethodNameTransformationMap(this);

			// Every whole word is matched as a name, also at the very start or end of the source
			// and beside another name with one separator.
			string mappedSource = Regex.Replace(layoutSource, @"(?<!\w)(\w+)(?!\w)", new ControlMatchEvaluator(controlNameMap).Evaluator);

			// Rewrites variables used as controls, meaning an & name followed by one of
			// webControlProperties, through varAsControlNameMap, ignoring case.
			mappedSource = Regex.Replace(mappedSource, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			
			// The remaining & variable references then go through variableNameMap. The
			// control-style pass runs first, so those references are handled by
			// varAsControlNameMap before this one.
			mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

			// Matches Do followed by whitespace and a quoted subroutine name. For Do
			// 'U_PagingNext(G1)', the captured group is 'U_PagingNext(G1)' with its quotes, and
			// the greedy .+ reaches the last quote on that text line.
			mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

			// Finally drops the conditional slots the instance does not need.
			mappedSource = RemoveUnneededSlots(mappedSource, content);
			
			return mappedSource;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			// Only grid content has removable slots; other source is returned unchanged.
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			
			return eventSource;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string ret = eventSource;
			// A slot is removed only when its feature is absent: GridHasRowSelection without row
			// selection, and GridHasGridAssociatedActions without actions. Both can be removed in
			// one call.
			if (!content.HasRowSelection())
				ret = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", ret);
			if (!content.HasActions())
				ret = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", ret);

			return ret;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// The auxiliary map is needed here only as a target for the full overload; its entries
			// also end up in variableNameMap.
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			var node = GetChildByType<LayoutDefinitionUIElementsNode>();
	
			// UserRegion is added first with Add, so a map passed in already holding that key
			// makes Add throw.
			controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			// Auxiliary variables are copied with Add, so a key already added by a content node
			// throws ArgumentException instead of being overwritten.
			foreach (var aux in auxiliarVariablesMap)
			{
				variableNameMap.Add(aux.Key, aux.Value);
			}

			// Names found in the stored form are added last and only where no entry exists yet, so
			// mappings from the content, the grid and the children take precedence. The stored
			// form must contain the user region, because a null root cannot be searched.
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				// Maps the layout grid to the instance's grid, and the Selected variable, with its
				// leading &, to the instance's multirow selection variable.
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap[$"&{GetVariableNameFromId("Selected")}"] = $"&{content.GetMultirowIsSelectedVariableName()}";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode item in content.GetContentNodes())
			{
				// Each content node adds the mappings for its own slot.
				item.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (var item in GetAuxiliarVariables())
			{
				// For a variable named Filter, the key is &Filter and the value is & followed by
				// the content's generated name for Filter.
				variableNameMap[$"&{item.Name}"] = $"&{content.GetGeneratedPanelAuxiliarVariableNameFromId(item.Name)}";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// Every element with a non-empty controlName anywhere in the stored document gets a
			// mapping, derived by the content from the layout name.
			foreach (XmlNode controlNode in dynLayoutForm.SelectNodes(@"//*[@controlName][@controlName!=""""]"))
			{
				if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
					controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// Runs once per html reference in the region and not at all when there are none; the
			// inner searches cover the whole stored document. ControlName values are mapped
			// through the content, while id values get the parent's InternalName as a prefix, so
			// id Card under parent WP1 becomes WP1_Card.
			foreach (XmlNode form in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes(@"//*[@ControlName][@ControlName!=""""]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
						controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
				}
				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes(@"//*[@id][@id!=""""]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
						controlNameMap[controlNode.Attributes["id"].Value] = $"{Parent.InternalName}_{controlNode.Attributes["id"].Value}";
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			// Reads the first grid table anywhere in the stored form and splits its class
			// attribute on spaces, dropping empty entries, so "a  b " gives a and b. A missing
			// table or class attribute gives an empty sequence.
			XmlNode rootClassContainer = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (rootClassContainer != null
				&& rootClassContainer.Attributes != null
				&& rootClassContainer.Attributes["class"] != null)
			{
				string rootClasses = rootClassContainer.Attributes["class"].Value;
				if (!String.IsNullOrEmpty(rootClasses))
				{
					return rootClasses.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
				}
			}

			return Enumerable.Empty<string>();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string id;

			// Takes the controlName of the first grid table in the stored form and maps it to its
			// instance name through the full transformation maps.
			XmlNode gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridTable == null)
				id = null;
			else
				id = gridTable.Attributes["controlName"]?.Value;

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();

			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			// A missing grid table or controlName leaves id null, and the indexer then throws
			// ArgumentNullException; a name with no mapping throws KeyNotFoundException.
			return controlNameMap[id];

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = LastGeneratedVariables();
			// Auxiliary variables are the object's non-standard variables that are absent from
			// LastGeneratedVariables. The filter is evaluated lazily against the list taken when
			// this method is called.
			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			// Each call parses a new document from the part's editable content, so callers can
			// edit the returned node without touching the part or each other's copies. Null is
			// returned when there is no user region, and the node's OwnerDocument holds the whole
			// form, which the HTML form lookups rely on.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			XmlNode dynLayoutForm = doc.SelectSingleNode(UserRegionXpathSearchExpression);
			return dynLayoutForm;
		}
		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void SetProperty(object doc, object propName, object propValue)
		{
			//creo los nodos necesarios
			XmlNode property = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
			XmlNode name = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
			XmlNode value = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);

			//me fijo si ya esta definida
			XmlNode node = (XmlNode)((XmlDocument)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", (string)propName));

			if (node != null)
			{
				node.InnerText = ((string)propValue);
			}
			else
			{
				property.AppendChild(name);
				property.AppendChild(value);
				name.InnerText = ((string)propName);
				value.InnerText = ((string)propValue);
				((XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties")).AppendChild(property);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			XmlAttribute attribute;
			// The attribute is created only when missing, so an existing value is overwritten in
			// place.
			if (node.Attributes[name] == null)
			{
				attribute = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attribute);
			}

			node.Attributes[name].Value = value;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId() { return 20787; }
	}
}
