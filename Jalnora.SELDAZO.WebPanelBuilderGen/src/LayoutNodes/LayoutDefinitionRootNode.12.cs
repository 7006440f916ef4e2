/*
 * Builds and transforms the web-form XML for a dynamic layout node in the web panel designer.
 * GetAbstractWebForm produces the layout's own multi-form document: the user region that was
 * designed or a default one, a section for controls not yet placed, and copies of any HTML forms
 * the user region uses. GetGridAbstractWebForm and GetDetailAbstractWebForm take the user region
 * from the stored web form and rewrite it for one concrete content. They fill name maps first,
 * then rename controls, variables and events, drop unused slots and hand each HTML form to a
 * processor for a new id. GetMappedSource applies the same maps to event source text with regular
 * expressions. The node also validates itself, declares its Selected variable and supplies stub
 * bodies for its generated methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Clients;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Selection;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Resources.LayoutTemplates;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The attributes declare the methods, the Selected variable and the controls this node
	// contributes. GetMethod switches on the first argument of each MethodDef, and
	// GetControlNameFromId and GetVariableNameFromId are called below with the first argument of a
	// ControlDef or VariableDef, such as "Grid" or "Selected".
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("Load", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Start", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Public, "Selected_{InternalName}", true)]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Grid", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "GridTable", true)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "UserRegion", true)]
	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]

	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		#region Captioning

		public override string InternalCaption
		{
			get
			{
				// A null or empty Title falls back to the base caption, so the node always shows
				// some caption.
				return (string.IsNullOrEmpty(this.Title)) ? base.InternalCaption : this.Title;
			}
		}

		#endregion

		#region Used Layout Properties

		/// <summary>
		/// The value lives in the node's property bag under the key "WebFormGenerator". When no
		/// value is set, GetDefaultValue below supplies one, and IsVisibleProperty hides the
		/// property from the grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.Artech)]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}
		#endregion

		#region INodeGetDefaultValue Members

		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Base resolvers get the first chance; only the properties they do not resolve reach
			// the branches below.
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			else if (propertyName == "WebFormGenerator")
			{
				bool isResponsive = true;
				// A responsive model defaults to the Artech generator, and a model that is not
				// responsive defaults to WebForm.
				isResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive((Jalnora.Common.Properties.IPropertyBag)this.FormDesignerPart.Model);
				value = isResponsive ? WebFormGenerators_Enum.Artech : WebFormGenerators_Enum.WebForm;
				return true;
			}
			else
			{
				// Any property name without a resolver here or in the base class is an error, not
				// a silent null default.
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Only WebFormGenerator is hidden; every other property name reports visible.
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		#endregion

		#region Validation

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool validationResult = true; 
			// The && chain short-circuits, so the location check runs only after the components
			// check has passed, and a layout with no components never gets the folder warning.
			validationResult = validationResult && ValidateComponentsPresence(output);
			validationResult = validationResult && ValidateObjectLocation(output);
			return validationResult;
		}

		/// <summary>
		/// Walks up the Parent chain from the layout's KB object and looks for the
		/// "DesignerLayouts" folder by key. When the model has no such folder, the check is
		/// skipped. A layout outside that folder gets a warning, but the method still returns true,
		/// so the warning does not fail validation.
		/// </summary>
		private bool ValidateObjectLocation(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			KBObject sameLevelFolderLookup = this.FormDesignerPart.KBObject;
			Folder targetFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

			if (targetFolder == null)
			{
				return true;
			}

			// The loop stops either at the folder whose key matches or when Parent runs out at
			// null, which marks the object as outside the folder.
			while (sameLevelFolderLookup != null)
			{
				EntityKey sameLevelFolderLookupKey = sameLevelFolderLookup.Key;
				EntityKey targetFolderKey = targetFolder.Key;

				if (sameLevelFolderLookupKey != targetFolderKey)
				{
					sameLevelFolderLookup = sameLevelFolderLookup.Parent;
				}
				else 
				{
					break;
				}
			}

			if (sameLevelFolderLookup != null)
			{
				return true;
			}
			else
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new IPosition[]{new FormDesignerPosition(this)}));
				return true;
			}
		}

		private bool ValidateComponentsPresence(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// Components are the children of the UI elements node; a missing node counts the same
			// as an empty one.
			LayoutDefinitionUIElementsNode components = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			if ((components == null) || (components.Children.Count == 0))
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new IPosition[]{new FormDesignerPosition(this)}));
				// This is the only case that returns false and so fails InternalValidateData.
				return false;
			}

			return true;
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Builds form 1 of type layout. MainTable has two rows: the user region comes first and
		/// the unused-items section second. After the detail, the HTML Form elements used in the
		/// user region are appended as extra forms. AppendDynamicLayoutContent has to run first
		/// because its out value, the user region node or null, feeds both later steps.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			XmlNode layoutNode;

			// The multi-form wrapper is opened by hand; its closing tags are written near the end,
			// after the layout helper calls.
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");

			sb.Append(WebLayoutHelper.BeginLayout());

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));

			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());

			AppendDynamicLayoutContent(sb, webFormPart, out layoutNode);

			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());

			AppendUnusedControlsContent(sb, webFormPart, layoutNode);

			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndLayout());

			sb.Append("</detail></Form>");

			AppendLayoutsUsedInUserRegion(sb, layoutNode);

			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		/// <summary>
		/// For each html placeholder in the user region, copies the matching Form element of the
		/// same document next to form 1, so the referenced forms travel with the layout. A null
		/// node, meaning the user region was generated by default, adds nothing.
		/// </summary>
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		/// <summary>
		/// Fills the second MainTable row with a table of controls that are not on the designed
		/// layout. The Selected variable goes first when needed, and then each UI element child
		/// adds its own unused controls. It uses the same content container and HTML forms as the
		/// user region.
		/// </summary>
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = null;

			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));

			sb.Append(WebLayoutHelper.BeginTableRow());

			htmlForms = GetHtmlForms(contentContainer);

			// Only layouts of type None get the Selected variable here. They get it when no user
			// region exists, or when the variable is neither in the abstract user region nor in
			// any of its HTML forms. This keeps the variable on the form somewhere.
			if (this.LayoutType == DynamicLayoutTypeEnum.None && ((contentContainer == null) || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null && !htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> properties = new Dictionary<string, object>();
				// The cell holds only the variable, with no label next to it.
				properties["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), (string)null, this.InternalName, (ControlInfo)null, properties));

				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Only children that implement IDynamicLayoutDefinitionNode take part; each decides
			// which of its own controls count as unused, using the container and the HTML forms.
			foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());
		}

		/// <summary>
		/// Returns one entry per html placeholder, in document order: the Form element of the
		/// owning document whose id equals the placeholder's formId. An empty list results when the
		/// container is null.
		/// </summary>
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

		public string SelectedVariableXpathSearchExpression { get { return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; } }
		public string SelectedVariableHTMLXpathSearchExpression { get { return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; } }
		/// <summary>
		/// These two expressions locate the user region table and the grid by the control names
		/// this node declares, before any renaming to a content's names.
		/// </summary>
		public string UserRegionXpathSearchExpression { get { return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]"; } }
		public string GridXpathSearchExpression { get { return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]"; } }

		/// <summary>
		/// Parses the web form part's editable content and looks for the designed user region. When
		/// it exists, the region is copied unchanged, but a None layout must contain the grid or
		/// generation stops with an exception. Otherwise a default user region is written, with an
		/// empty grid and grid table for None layouts and an empty cell for the rest, and node
		/// stays null.
		/// </summary>
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument cNode = new XmlDocument();
			cNode.LoadXml(webFormPart.EditableContent);
			node = cNode.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				// For a None layout the grid is required: the grid transformations later look for
				// it by this same expression.
				if (this.LayoutType == DynamicLayoutTypeEnum.None && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}

				// OuterXml copies the region with all its descendants, including any html
				// placeholders, whose forms AppendLayoutsUsedInUserRegion adds afterwards.
				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));

				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell());

				if (this.LayoutType == DynamicLayoutTypeEnum.None)
				{
					sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), null));

					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GridTable"), null));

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

		#endregion

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			// Not supported Selection gridpanel in WebForm mode
			return String.Empty;
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// A None layout yields one Boolean variable with the id "Selected", the one that the
		/// Selected xpath expressions and the multirow selection rename refer to. Other layout
		/// types yield nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType == DynamicLayoutTypeEnum.None)
			{
				Variable var = new Variable(varPart);

				var.Type = eDBType.Boolean;

				yield return new FormVariable(var, "Selected");
			}
		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// The grid support methods receive a stub body for None layouts and null for other layout
		/// types. Refresh and Start get the placeholder comment for every layout type, and Load
		/// only for None. Ids not listed here are handled by the base class.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string id = (string)method.InternalId;

			switch (id)
			{
				case "RefreshGridPanelActions":
				case "SubGridSearch":
				case "UserPagingLast":
				case "UserPagingFirst":
				case "UserPagingNext":
				case "UserPagingPrevious":
				case "HideSingleActions":
				case "HideMultipleActions":
				case "LoadGridState":
				case "DisplayPersistentActions":
				case "DisplaySingleActions":
				case "SaveGridState":
				case "UpdatePagingControls":
				case "SaveGridSettings":
				case "DisplayMultipleActions":
				case "UMultirowItemSelected":
				case "MultirowItemSelectedSubroutine":
					{
						if (LayoutType != DynamicLayoutTypeEnum.None)
						{
							return null;
						}
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
				case "Refresh":
				case "Start":
					{
						// The comment text names the method's type by formatting method.MethodType
						// into it.
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
				case "Load":
					{
						if (LayoutType != DynamicLayoutTypeEnum.None)
						{
							return null;
						}
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
				default:
					{
						return base.GetMethod(method);
					}
			}
		}

		/// <summary>
		/// Parses the current Events part source into code fragments, lets the base class pick out
		/// the generated events, and returns the source of the one whose InternalId equals eventId.
		/// The result is null when no generated event has that id.
		/// </summary>
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Jalnora.Common.Collections.BaseCollection<CodeFragment> parsedEvents = CodeFragment.GetParsedEventLines(((Genexus.Common.Parts.EventsPart)this.FormDesignerPart.KBObject.Parts.Get<EventsPart>()).Source);
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = base.GetEventsPartGeneratedEvents(parsedEvents);

			var methodDefinition = generatedEvents.Keys.FirstOrDefault(def => (string)def.InternalId == eventId);

			if (methodDefinition != null)
			{
				return generatedEvents[methodDefinition].Source;
			}

			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// no parameters
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// no custom code
			return false;
		}

		#endregion

		#region Layout Method Support

		/// <summary>
		/// Returns the internal name of every UI element child, in child order, and includes
		/// duplicates as they appear.
		/// </summary>
		public override List<String> GetCustomizableContentFields()
		{
			List<string> customizableFieldNames = new List<string>();

			foreach (BaseDesignerNode cn in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				customizableFieldNames.Add(cn.InternalName);
			}

			return customizableFieldNames;
		}

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// The first event child whose MethodName equals methodName is returned, and null if
			// none matches. The events node itself is expected to exist here.
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			// Unlike the method above, this one tolerates a missing events node and returns an
			// empty sequence.
			return this.GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
		}

		#endregion

		#region Layout Transformations

		/// <summary>
		/// GetDynamicLayoutWebFormRoot parses a fresh XmlDocument from the stored web form on each
		/// call, so the transformations work on a private copy and the returned OuterXml is only
		/// the rewritten user region.
		/// </summary>
		public string GetGridAbstractWebForm(ILayoutContent content,
										IHTMLFormProcessor processor,
										string orders,
										string conditions,
										int maxRows,
										string sdtCollection,
										bool shouldIncludeRowSelection,
										Dictionary<string, string> methodNameMap)
		{
			XmlNode node = this.GetDynamicLayoutWebFormRoot();


			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			// Return Result
			return node.OuterXml;
		}

		/// <summary>
		/// Order matters. HTML forms are collected while their formIds are still the originals, and
		/// the name maps are built before anything is renamed. Grid, variable and instance rewrites
		/// still find elements by layout names. Unused slots are removed next, then names and
		/// events get their namespace, and only then are HTML forms registered, so the processor
		/// receives the renamed markup. Invisible fields are added last.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders,
							string conditions, int maxRows, bool shouldIncludeRowSelection,
							Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			var htmlFormNodes = GetHTMLFormNodes(node);
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();
			var auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			// The content must implement a grid: the "Grid" key is only added to controlNameMap
			// when ImplementsGrid is true, and otherwise the indexer throws KeyNotFoundException.
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders,
								conditions, maxRows, content.GetPagingMode(),
								content.GetScrollBar(), shouldIncludeRowSelection,
								content.GetColumnsExtraSmall(),
								content.GetColumnsSmall(),
								content.GetColumnsMedium(),
								content.GetColumnsLarge(),
								variableNameMap,
								content.GetDataSelector(),
								content.GetDataSelectorParameters(),
								content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			UpdateHtmlForms(node, htmlFormNodes, processor);
			
			AddInvisibleAttributes(node, content);
		}

		/// <summary>
		/// For every attributes group and action child whose InternalName matches no content node's
		/// LayoutSlotName, collects its elements from the abstract form and from each HTML form.
		/// Removal happens after all searches so no XmlNodeList is changed while it is being read.
		/// </summary>
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			var layoutUIElements = GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			// All on an empty set is true, so when the content has no nodes every attributes group
			// is removed.
			foreach (var attributeNode in layoutUIElements.GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode n in node.SelectNodes(attributeNode.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(n);	
				}
				
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(attributeNode.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(n);	
					}
				}
			}
			
			foreach (var actionNode in layoutUIElements.GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode n in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(n);
				}
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(n);
					}
				}
			}
			
			foreach (var n in nodesToRemove)
			{
				n.ParentNode.RemoveChild(n);
			}
		}
		
		/// <summary>
		/// Asks the content which attributes and variables must be present but hidden, given the
		/// variable slots already placed on the form. When there are any, a row with a
		/// "Section_Invisible" section holding one item per field is appended to the first
		/// grid/table. Without a grid table nothing is added.
		/// </summary>
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> invisibleAttributes,
								variableSlotsInWebForm,
								invisibleVariables;
			
			variableSlotsInWebForm = GetVariableSlotsInWebForm();
			invisibleAttributes = content.GetInvisibleAttributes(variableSlotsInWebForm);
			invisibleVariables = content.GetInvisibleVariables(variableSlotsInWebForm);
			
			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
			{
				XmlNode gridTableNode = node.SelectSingleNode(".//grid/table");
				
				if (gridTableNode != null)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
					
					foreach (var attribute in invisibleAttributes)
					{
						sb.Append(WebLayoutHelper.BeginSectionItem());
						sb.Append(WebLayoutHelper.Attribute(attribute));
						sb.Append(WebLayoutHelper.EndSectionItem());
					}
					
					foreach (var variable in invisibleVariables)
					{
						sb.Append(WebLayoutHelper.BeginSectionItem());
						sb.Append(WebLayoutHelper.Variable(variable));
						sb.Append(WebLayoutHelper.EndSectionItem());
					}
						
					sb.Append(WebLayoutHelper.EndSection());
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					
					// The built markup is parsed in its own document and imported, because a node
					// from one XmlDocument cannot be appended to another.
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(sb.ToString());
					XmlNode invisibleSection = gridTableNode.OwnerDocument.ImportNode(doc.DocumentElement, true);
					
					gridTableNode.AppendChild(invisibleSection);
				}
			}
		}
		
		/// <summary>
		/// Lazily re-reads the stored web form. It yields the internal name of each variable child
		/// found either in the abstract user region or in one of its HTML forms.
		/// </summary>
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			var webFormRoot = GetDynamicLayoutWebFormRoot();
			var htmlFormNodes = GetHTMLFormNodes(webFormRoot);
			var layoutUIElements = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (var variable in layoutUIElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(variable.VariableXpathSearchExpression) != null || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variable.VariableHTMLXpathSearchExpression) != null))
				{
					yield return variable.InternalName;
				}
			}
		}
		
		/// <summary>
		/// Each content node rewrites the abstract form first. Then every HTML form is passed
		/// through every content node, so each form sees all content nodes.
		/// </summary>
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode layoutUIElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode cn in contentNodes)
			{
				cn.ApplyTransformation(node, layoutUIElements);
			}
			
			foreach (var hfNode in htmlFormNodes.Values)
			{
				foreach (var cn in contentNodes)
				{
					cn.ApplyTransformationToHtmlForm(hfNode, layoutUIElements);
				}
			}
		}

		/// <summary>
		/// Renames the grid and writes its data settings: the collection, custom properties (column
		/// counts per size, order, where, paging, scroll bar, unique), rows and data selector. It
		/// then updates or removes the Selected variable. A missing grid throws.
		/// </summary>
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection,
								   Dictionary<string, XmlNode> htmlFormNodes,
								   string orders, string conditions, int maxRows,
								   string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, 
								   int columnsSmall, int columnsMedium, int columnsLarge, 
								   Dictionary<string, string> variableNameMap,
								   Jalnora.Genexus.Common.Objects.DataSelector dataSelector,
								   string[] dataSelectorParameters,
								   Jalnora.Genexus.Common.CustomTypes.UniqueType unique)
		{
			#region Grid Specific Transformations (Attributes & Conditions & OutMaxRows)

			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
			}

			// The grid is renamed directly here, so later control-name passes over the abstract
			// form no longer match it under its layout name.
			gridNode.Attributes["controlName"].Value = gridControlName;

			#region SDT Grid

			if (gridSDTCollection != null)
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

			#endregion
			
			#region Responsive support

			var doc = new XmlDocument();

			// Existing custom properties keep their content but get the content's variable names
			// and the four multi-column counts; without them the document starts as an empty
			// Properties element.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				var xmlStr = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Variable names are replaced both raw and with "&" escaped as "&amp;", because
				// the custom properties are XML text stored inside an attribute.
				foreach (var pair in variableNameMap)
				{
					xmlStr = xmlStr.Replace(pair.Key, pair.Value);
					xmlStr = xmlStr.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}
				var propDoc = new XmlDocument();
				propDoc.LoadXml(xmlStr);

				
				SetCustomProperty(propDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(propDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(propDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(propDoc, "multi_columns_lg", columnsLarge.ToString());
				
				doc.InnerXml = propDoc.OuterXml;
			}
			else
			{
				doc.InnerXml = "<Properties></Properties>";
			}
			
			#endregion

			#region Order ByField NamesDictionary
			
			// An empty or null order leaves any existing ControlOrder untouched; conditions, by
			// contrast, are written even when empty.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(doc, "ControlOrder", orders);
			}

			#endregion

			#region Where Conditions

			SetProperty(doc, "ControlWhere", conditions);

			#endregion

			#region Paging Controls & Scroll Bar

			// ScrollBar is written only in infinite scrolling: "1" for a Form scroll bar and "0"
			// otherwise. Any other paging mode sets InfiniteScrolling to "0" and leaves ScrollBar
			// as it was.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(doc, "InfiniteScrolling", 1.ToString());
				if (scrollBar == "Form")
					SetProperty(doc, "ScrollBar", 1.ToString());
				else
					SetProperty(doc, "ScrollBar", 0.ToString());
			}
			else
			{
				SetProperty(doc, "InfiniteScrolling", 0.ToString());
			}

			#endregion

			#region Set Unique

			if (unique != null && unique.Data != null)
			{
				SetProperty(doc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
			}
			#endregion

			// The property document is serialized back into the attribute, replacing whatever was
			// there.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", doc.OuterXml);


			#region Rows

			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			#endregion
			
			#region Data Selector
			
			if(dataSelector != null)
			{
				// The selector is stored as a KB object reference string, and its parameters are
				// joined with commas, so ["A","B"] becomes "A,B".
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(gridNode, "dataSelectorParameters", String.Join(",", dataSelectorParameters));
			}
			
			#endregion			

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);

			#endregion

		}
		
		/// <summary>
		/// Updates the Value next to the Name element whose text is propName, or appends a new
		/// Property with Name and Value under Properties. Calling it twice with the same name
		/// leaves one entry holding the last value.
		/// </summary>
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode propNameNode, propValueNode, property, valueNode;
			
			if ((propValueNode = customPropDoc.SelectSingleNode(string.Concat("//Property/Name[text()='", propName, "']"))) != null)
			{
				propValueNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
				return;
			}
			
			property = customPropDoc.CreateElement("Property");
			propNameNode = customPropDoc.CreateElement("Name");
			valueNode = customPropDoc.CreateElement("Value");
			propNameNode.InnerText = propName;
			valueNode.InnerText = value;
			property.AppendChild(propNameNode);
			property.AppendChild(valueNode);
			
			customPropDoc.SelectSingleNode("//Properties").AppendChild(property);
		}

		/// <summary>
		/// With row selection, every Selected reference in the abstract form and the HTML forms is
		/// renamed to the content's variable, and at least one reference must exist or it throws.
		/// Without row selection, those elements are removed. The "&amp;"-prefixed map key exists
		/// only for grid contents.
		/// </summary>
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				var selectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];

				bool anySelected = false;

				foreach (XmlNode selectionNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectionNode.Attributes["attribute"].Value = selectedVariableName;
					anySelected = true;
				}

				foreach (var htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode selectionNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectionNode.Attributes["AttID"].Value = selectedVariableName;
						anySelected = true;
					}
				}

				if (!anySelected)
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode selectionNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectionNode.ParentNode.RemoveChild(selectionNode);
				}

				foreach (var htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode selectionNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectionNode.ParentNode.RemoveChild(selectionNode);

					}
				}
			}
		}

		/// <summary>
		/// The detail variant has no grid step, no removal of unused slots and no invisible
		/// section; otherwise it follows the same order as the grid variant.
		/// </summary>
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = this.GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			// Return Result
			return node.OuterXml;
		}

		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();
			var auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
			var htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var par in auxiliarVariablesMap)
			{
				foreach (XmlNode varNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", par.Key)))
				{
					varNode.Attributes["attribute"].Value = par.Value;
				}
			}
			foreach (var hfNode in htmlFormNodes.Values)
			{
				foreach (var par in auxiliarVariablesMap)
				{
					foreach (XmlNode varNode in hfNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", par.Key)))
					{
						varNode.Attributes["AttID"].Value = par.Value;
					}
				}
			}
		}

		/// <summary>
		/// Applies the maps to attribute values. controlName and onClickEvent are rewritten in the
		/// abstract form; eventGX, Event, ControlName and id are rewritten in each HTML form. Only
		/// exact whole-value matches change; a name inside a longer value is left alone.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			#region Replace Control Names
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				foreach (XmlNode controlNameNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(controlNameNode, "controlName", pair.Value);
				}
			}
			#endregion

			#region Replace Action Events
			foreach (KeyValuePair<string, string> pair in layoutEventsMap)
			{
				foreach (XmlNode actionEventNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(actionEventNode, "onClickEvent", pair.Value);
				}
			}
			#endregion
			#region Replace Html Forms
			foreach (var hfNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in layoutEventsMap)
				{
					foreach (XmlNode actionEventNode in hfNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(actionEventNode, "eventGX", pair.Value);
					}
					foreach (XmlNode actionEventNode in hfNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(actionEventNode, "Event", pair.Value);
					}
				}

				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode controlNameNode in hfNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(controlNameNode, "ControlName", pair.Value);
					}
				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode controlNameNode in hfNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(controlNameNode, "id", pair.Value);
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// For each original formId, finds its html placeholder in the user region and registers
		/// the Form's inner XML with the processor. The id the processor returns replaces formId,
		/// so the placeholder points to the new section.
		/// </summary>
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
			{
				XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");
				int newHFormId = processor.AddHTMLFormSection(pair.Value.InnerXml);
				htmlNode.Attributes["formId"].Value = newHFormId.ToString();
			}
		}

		/// <summary>
		/// Keys are the formId values as they appear. A formId used by two placeholders makes
		/// Dictionary.Add throw ArgumentException.
		/// </summary>
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

			#region Resolve HTML Forms

			// Get HTML Nodes
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}

			#endregion
			return htmlFormNodes;
		}

		/// <summary>
		/// Rewrites layout event code for one content, in four regex passes that each run a
		/// ControlMatchEvaluator over one map. The passes cover words surrounded by non-word
		/// characters for control names, &amp;variable.property for properties, bare
		/// &amp;variables, and Do 'name' calls. The conditional slots this content does not need
		/// are removed last.
		/// </summary>
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();
			Dictionary<string, string> controlsTransformationMap = new Dictionary<string, string>();
			Dictionary<string, string> propertyTransformationMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameTransformationMap = new Dictionary<string, string>();

			// The four-argument overload fills its third map from varAsControlNameMap, which is
			// what the property pass uses.
			GetControlsAndVariablesTransformationMap(content, controlsTransformationMap, variableNameTransformationMap, propertyTransformationMap);

			methodNameTransformationMap = content.GetMethodNameTransformationMap(this);

			string eventSource;

			#region Control Names
			// The lookarounds need a non-word character on both sides, so a word at the very start
			// or end of the text is not matched.
			eventSource = Regex.Replace(layoutSource, @"(?<=\W)(\w+)(?=\W)", new ControlMatchEvaluator(controlsTransformationMap).Evaluator);
			#endregion
			#region Control Properties
			// The property alternation is built from webControlProperties and matched without
			// regard to case; the variable is captured in group 1.
			eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).("+ String.Join("|", webControlProperties) +@")\W?", new ControlMatchEvaluator(propertyTransformationMap).Evaluator, RegexOptions.IgnoreCase);
			#endregion

			#region Variables

			eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameTransformationMap).Evaluator);

			#endregion

			#region Methods

			// \x27 and \x22 are the single and double quote, so both Do 'Name' and Do "Name" are
			// matched.
			eventSource = Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameTransformationMap).Evaluator);

			#endregion

			eventSource = RemoveUnneededSlots(eventSource, content);

			return eventSource;
		}
		
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			// Only grid contents have conditional slots removed; other contents keep the source
			// unchanged.
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			else
			{
				return eventSource;
			}
		}
		
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string retVal;
			retVal = eventSource;
			
			#region Has Row Selection
			// GridHasRowSelection is dropped when there is no row selection, and
			// GridHasGridAssociatedActions when there are no actions; each check is independent.
			if (!content.HasRowSelection())
			{
				retVal = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", retVal);
			}
			#endregion
			
			#region Actions
			if (!content.HasActions())
			{
				retVal = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", retVal);
			}
			#endregion
			
			return retVal;
		}

		/// <summary>
		/// Callers that do not need the auxiliary map still get auxiliary variables, because the
		/// full overload also copies them into variableNameMap.
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var auxiliarVariableMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariableMap);
		}

		/// <summary>
		/// Fills the maps in order: user region, grid and Selected, content nodes, auxiliary
		/// variables, and then names found in the stored form. The two form passes add only names
		/// that are still unmapped, so earlier entries win. UserRegion and Grid use Add, so the
		/// maps must not already contain those keys.
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			#region User Region

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			#endregion

			#region Grid & Actions & Search & Paging & Multiselect

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

			#endregion
			#region Children
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			#endregion
			#region Auxiliary Variables
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			
			foreach (var keyValue in auxiliarVariablesMap)
			{
				// Add throws ArgumentException if a content node already mapped the same variable
				// name.
				variableNameMap.Add(keyValue.Key, keyValue.Value);
			}
			#endregion
			
			var dynLayoutForm = GetDynamicLayoutWebFormRoot();

			#region Abstract Form
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			#endregion

			#region HTML Form

			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);

			#endregion

		}

		/// <summary>
		/// Adds HTML-form names that are still unmapped. ControlName values go through the content,
		/// and id values become the parent node's internal name, an underscore and the id, so
		/// parent "P" and id "btn" give "P_btn". The inner searches run once per html placeholder,
		/// and with none, nothing is added.
		/// </summary>
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode controlNameNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(controlNameNode.Attributes["ControlName"].Value))
					{
						controlNameMap[controlNameNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNameNode.Attributes["ControlName"].Value);
					}
				}

				foreach (XmlNode xmlId in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(xmlId.Attributes["id"].Value))
					{
						controlNameMap[xmlId.Attributes["id"].Value] = this.Parent.InternalName + "_" + xmlId.Attributes["id"].Value;
					}
				}
			}
		}

		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// Only non-empty controlName values are considered; the content decides the generated
			// panel name for each.
			foreach (XmlNode controlNameNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(controlNameNode.Attributes["controlName"].Value))
				{
					controlNameMap[controlNameNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNameNode.Attributes["controlName"].Value);
				}
			}
		}

		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (var var in GetAuxiliarVariables())
			{
				// Both sides get an "&" so the entry matches variable references in form XML and
				// event source; "Tmp" maps to "&" plus the content's name for Tmp.
				variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode layoutUIElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (var cn in content.GetContentNodes())
			{
				cn.AddControlsToTransformationMap(layoutUIElements, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Contents without a grid add neither the Grid control entry nor the Selected variable
			// entry, which the grid transformations rely on.
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());

				#region Selected
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
				#endregion
			}
		}

		/// <summary>
		/// Returns the CSS classes of the first grid/table in the stored form, split on spaces with
		/// empties dropped, so "a  b" gives "a" and "b". Without the element or class, the sequence
		/// is empty.
		/// </summary>
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			var node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (node != null && node.Attributes != null && node.Attributes["class"] != null)
			{
				var classValue = node.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classValue))
				{
					return classValue.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Maps the control name of the first grid/table to its generated name. The table must have
		/// a controlName that the maps contain: a null name makes the indexer throw
		/// ArgumentNullException, and an unmapped one throws KeyNotFoundException.
		/// </summary>
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string controlName;

			var gridLayoutNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			controlName = gridLayoutNode != null && gridLayoutNode.Attributes != null && gridLayoutNode.Attributes["controlName"] != null ? gridLayoutNode.Attributes["controlName"].Value : null;

			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			return controlNameMap[controlName];
		}
		#endregion
		
		#region Auxiliar Variables

		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = LastGeneratedVariables();
			
			// Auxiliary variables are the non-standard variables of the object that are not in the
			// last generated list, so user-added variables count and designer-generated ones do
			// not.
			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}
		
		#endregion

		#region Helpers

		/// <summary>
		/// Each call parses a new document from the web form part, so callers can change the result
		/// freely. The result is null when the user region table is missing.
		/// </summary>
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			var document = new XmlDocument();
			document.LoadXml(((WebFormPart)FormDesignerPart.KBObject.Parts.Get<WebFormPart>()).EditableContent);
			return document.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		/// <summary>
		/// Sets the Value of the Property whose Name text equals propName, or appends a new
		/// Property under the root Properties element. The object parameters must be an XmlDocument
		/// and strings, or the casts throw InvalidCastException.
		/// </summary>
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode nodeName, nodeValue, propNode, remove;

			nodeName = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
			nodeValue = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
			propNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);

			if ((remove = (XmlNode)((XmlDocument)doc).SelectSingleNode("//Name[text() = '" + propName + "']/parent::Property/Value")) != null) ((XmlNode)remove).InnerText = (string)propValue;
			else
			{
				propNode.AppendChild(nodeName);
				propNode.AppendChild(nodeValue);
				nodeName.InnerText = (string)propName;
				nodeValue.InnerText = (string)propValue;

				((XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties")).AppendChild(propNode);
			}
		}

		/// <summary>
		/// Creates the attribute when missing, so the Value assignment below works both for new and
		/// existing attributes.
		/// </summary>
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			XmlAttribute xmlAtt;

			if (node.Attributes[name] == null)
			{
				xmlAtt = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(xmlAtt);
			}

			node.Attributes[name].Value = value;
		}
		
		public override int GetHelpPageId()
		{ return 20787; }

		#endregion
	}
}
