/*
 * Builds the root node of a dynamic layout definition in the panel designer. It checks that the
 * layout has components and sits under a layouts folder. It also wraps the user's "UserRegion"
 * table or section into an abstract multi-form, and rewrites that region for each concrete panel.
 * To build a panel, GetControlsAndVariablesTransformationMap first fills old-to-new name maps from
 * an ILayoutContent. ApplyGridTransformations or ApplyDetailTransformations then apply those maps
 * to a copy of the stored layout that is parsed again on each call, and hand every referenced HTML
 * form to an IHTMLFormProcessor. GetMappedSource applies the same maps to event source text with
 * regular expressions.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Instrumentation;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Components;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Messages = LanviRa.Resources.Messages;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The first argument of each ControlDef, VariableDef and MethodDef here is the id that the
	// code below passes to GetControlNameFromId, GetVariableNameFromId or matches against
	// MethodDefAttribute.InternalId ("MainTable", "Grid", "UserRegion", "Selected", "Load" and so
	// on).
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("UnusedItemsSection", ControlType_Enum.PatternElement, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
	[ControlDef("MainTable", ControlType_Enum.PatternElement, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.PatternElement, ControlVisibilityType_Enum.Public, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.PatternElement, ControlVisibilityType_Enum.Public, "GridTable", true)]
	[ControlDef("UserRegion", ControlType_Enum.PatternElement, ControlVisibilityType_Enum.Public, "UserRegion", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("Load", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Component, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]

	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Shows the Title when one is set; a null or empty Title falls back to the base caption.
		public override string InternalCaption
		{
			get { return String.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
		}

		// Stored in the node's property bag under the key "WebFormGenerator". Its runtime default
		// comes from GetDefaultValue, not the attribute. IsVisibleProperty keeps it hidden from
		// the property grid.
		[NodePropertyDefinition]
		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.GAM)]
		[BaseDesignerNodeVisibleResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get
			{
				return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
			}
			set
			{
				SetPropertyValue("WebFormGenerator", value);
			}
		}

		// The base resolver is tried first; only if it declines is WebFormGenerator handled here.
		// That property defaults to GAM when the model's web form defaults are responsive and to
		// BackwardsCompatible otherwise. Any other property left unresolved by the base throws
		// WebPanelDesignerException, so a new property without a default needs its own branch
		// here.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				value = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model) ? WebFormGenerators_Enum.GAM : WebFormGenerators_Enum.BackwardsCompatible;
				return true;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Hides only WebFormGenerator; every other property name, including unknown ones, is
		// reported visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
				return false;

			return true;
		}

		// The && short-circuits, so the location check runs only when the components check passed.
		// Because ValidateObjectLocation always returns true, the overall result depends only on
		// the components check.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			isValid = isValid && ValidateComponentsPresence(output);
			isValid = isValid && ValidateObjectLocation(output);
			return isValid;
		}

		// Walks up the parent chain of the owning KB object looking for either layouts folder, and
		// adds only a warning when none is an ancestor. If neither folder exists in the model, the
		// check is skipped entirely. The method never fails validation.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject obj = this.FormDesignerPart.KBObject;
			Folder generalLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("DesignerLayouts"));
			Folder designSystemLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("LanviRa.DesignSystems.Common.DesignerLayouts"));

			if (generalLayoutsFolder == null && designSystemLayoutsFolder == null)
				return true;

			// When one folder is missing, its ?.Key is null, so only the other folder's key can
			// stop the loop. obj ends as null when the walk passes the top of the chain without a
			// match.
			while (obj != null && obj.Key != generalLayoutsFolder?.Key && obj.Key != designSystemLayoutsFolder?.Key)
			{
				obj = obj.Parent;
			}

			if (obj == null)
			{
				output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
			}

			return true;
		}

		// Requires a UI elements child with at least one child element. A missing child and an
		// empty one both give the same error, and the error makes InternalValidateData return
		// false.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
			if( uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		#region IWebFormGenerator Members

		// Produces the abstract multi-form text. Form 1 holds a main table with two rows: the user
		// region content first, then the unused-items section. AppendDynamicLayoutContent must run
		// first because its out node feeds both the second row and the appended HTML forms.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder html = new StringBuilder();

			// rootId names Form 1 as the root. Forms used inside the user region are appended
			// later as sibling Form elements, not nested ones.
			html.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginLayout());
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));

			// Stays null when the stored web form has no UserRegion. The unused-items row then
			// cannot find the Selected variable or any HTML forms, and no extra forms are
			// appended.
			XmlNode tableContents = null;
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			AppendDynamicLayoutContent(html, webFormPart, out tableContents);
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(html, webFormPart, tableContents);
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndLayout());
			html.Append("</detail></Form>");

			// Placed after "</detail></Form>" so that every referenced HTML form is closed into
			// its own Form element beside Form 1.
			AppendLayoutsUsedInUserRegion(html, tableContents);

			html.Append("</GxMultiForm>");

			return html.ToString();
		}

		// For each html element inside the copied user region, finds the Form with that formId in
		// the same parsed document and appends its whole XML. Nothing is appended when node is
		// null or holds no html elements.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode html in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		// Emits a section table with a single row of cells. For grid layouts, that row gets a
		// hidden-label Selected variable when the layout does not place it, so the multi-row
		// selection variable is always present in the form. Then every UI element child that
		// implements IDynamicLayoutDefinitionNode appends its own unused-control cells, in child
		// order.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

			// Empty list when contentContainer is null, so dependent nodes still receive a
			// non-null list.
			List<XmlNode> htmlFormNodes = GetHtmlForms(contentContainer);

			//Includes the variable used for multiple row item selection when the layout does not use it
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				bool selectedVariableIsUsed = false;
				if (contentContainer != null)
				{
					// Searches the abstract layout first; the HTML forms are searched only when
					// the layout itself does not use the variable.
					selectedVariableIsUsed = contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) != null;
					if (!selectedVariableIsUsed)
					{
						selectedVariableIsUsed = htmlFormNodes.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null);
					}
				}

				if (!selectedVariableIsUsed)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					// Include an empty variable so that no warnings are shown when generating the final web panel.
					var varProperties = new Dictionary<string, object>();
					// With no label, the filler variable takes no visible space in the
					// unused-items section.
					varProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, varProperties));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
			}

			// Children that do not implement IDynamicLayoutDefinitionNode are skipped. This line
			// expects the UI elements child to exist, and ValidateComponentsPresence reports an
			// error when it is missing.
			var dependentNodes = base.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode);
			foreach (IDynamicLayoutDefinitionNode node in dependentNodes)
			{
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlFormNodes);
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
		}

		// Returns one entry per html element, in document order, each being the Form element whose
		// id equals the html element's formId. The lookup uses the owning document, so it reaches
		// Forms outside contentContainer.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> result = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
				{
					result.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));
				}
			}

			return result;
		}

		// If GetVariableNameFromId("Selected") gives V, this matches data elements with
		// attribute="&V" anywhere below the context node.
		public string SelectedVariableXpathSearchExpression
		{
			get { return ".//data[@attribute=\"&"+this.GetVariableNameFromId("Selected")+"\"]"; }
		}

		// Same match as SelectedVariableXpathSearchExpression but in HTML form markup, where a
		// variable appears as a gxAttribute whose AttID is "&V".
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get { return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; }
		}

		// The user region may be stored either as a table or as a section, so both element kinds
		// are matched by their controlName.
		public string UserRegionXpathSearchExpression
		{
			get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"] | .//section[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; }
		}

		public string GridXpathSearchExpression
		{
			get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
		}

		// Parses the object's editable web form and copies the UserRegion element when present. A
		// grid layout whose region lacks the grid throws, because later grid transformations
		// depend on it. Without a UserRegion, a placeholder table with that name is emitted,
		// holding an empty grid and grid table for grid layouts. The out node belongs to the
		// document parsed here, and callers use its OwnerDocument to reach the Form elements.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			// EditableContent must be well-formed XML, since LoadXml throws XmlException
			// otherwise.
			doc.LoadXml(webFormPart.EditableContent);
			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}
				// OuterXml keeps the element itself with its controlName, so the copy is still
				// found by UserRegionXpathSearchExpression.
				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					// An empty row gives the placeholder grid table a body without any cells.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());
				}

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}
		}



		// Returns an empty string, so no concrete web form markup comes from this node.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		#endregion

		#region IVariablesGenerator Members

		// Grid layouts yield exactly one Boolean variable with id "Selected"; other layouts yield
		// nothing. Being an iterator, the Variable is created only when the sequence is
		// enumerated, and again on each enumeration.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				var var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "Selected");
			}
		}

		#endregion

		#region IMethodsGenerator Members

		// Grid helper subroutines get only a stub comment, and only for grid layouts; other
		// layouts get null for them. Refresh and Start always get a placeholder comment naming the
		// method type. Load gets that comment only for grid layouts. Every other id is resolved by
		// the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			string id = method.InternalId;
			switch (id)
			{
				case "SubGridSearch":
				case "SaveGridSettings":
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "HideSingleActions":
				case "DisplayPersistentActions":
				case "HideMultipleActions":
				case "LoadGridState":
				case "SaveGridState":
				case "RefreshGridPanelActions":
				case "UMultirowItemSelected":
				case "UpdatePagingControls":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "MultirowItemSelectedSubroutine":
					{
						if (LayoutType == DynamicLayoutTypeEnum.Grid)
						{
							return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
						}
						else
						{
							return null;
						}
					}
				case "Refresh":
				case "Start":
					return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "Load":
					{
						if (LayoutType == DynamicLayoutTypeEnum.Grid)
						{
							return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
						}
						else
						{
							return null;
						}
					}
				default:
					return base.GetMethod(method);
			}
		}

		// Parses the source of the owning object's Events part into fragments and lets the base
		// class find the events it generated. It returns the source of the first one whose
		// InternalId equals eventId, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			BaseCollection<CodeFragment> eventLines = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = base.GetEventsPartGeneratedEvents(eventLines);
			MethodDefAttribute eventDefinition = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (eventDefinition != null)
			{
				return generatedEvents[eventDefinition].Source;
			}
			return null;
		}

		// Always null: no parameter list is supplied for any method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Always false, so user-edited parameters are never kept.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Lists the internal name of each UI element child in child order, one entry per child,
		// duplicates included.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> list = new List<string>();
			foreach (BaseDesignerNode child in base.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				list.Add(child.InternalName);
			}
			return list;
		}

		#endregion

		// Returns the first event node whose MethodName equals methodName, or null. Unlike
		// GetLayoutDefinitionEventNodes, this expects the events child to exist.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return base.GetChildByType<LayoutDefinitionEventsNode>().Children.OfType<LayoutDefinitionEventNode>().FirstOrDefault(eventNode => eventNode.MethodName == methodName);
		}

		// Yields an empty sequence instead of null when the events child is missing.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = base.GetChildByType<LayoutDefinitionEventsNode>();
			return eventsNode?.Children.OfType<LayoutDefinitionEventNode>() ?? System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
		}

		#region IAbstractWebFormGenerator Members

		// Works on a newly parsed copy of the stored user region, so the stored part is not
		// changed. It returns only that region's XML after the grid transformations.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode rootNode = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(rootNode, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return rootNode.OuterXml;
		}

		// The step order matters. HTML form nodes are captured first under their original formIds.
		// Slot content and removals run before AddNamespaceToControlNamesAndEvents renames what
		// remains. UpdateHtmlForms copies each form's text to the processor, so it must follow
		// every edit to the forms. Invisible attributes are added last, to the grid table that
		// already has its final names.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions,
			int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			//We should apply the content and event name transformations
			var htmlFormNodes = this.GetHTMLFormNodes(node);
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxVarMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxVarMap);
			// The Grid key exists in controlNameMap only when content.ImplementsGrid() added it in
			// AddControlTransformationsForGrids; otherwise the indexer throws
			// KeyNotFoundException. The unique value is passed only when the content asks for it
			// on the grid control.
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxVarMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		// Attribute and action slots whose internal name matches no content node's LayoutSlotName
		// are unused in this instance. Their elements are dropped from the layout and from every
		// HTML form. Example: slots "Attributes1" and "Actions1" with content nodes naming only
		// "Attributes1" removes the "Actions1" elements. With no content nodes at all, All is true
		// for every slot, so all attribute and action slots are removed.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> elementsToBeRemoved = new List<XmlNode>();
			foreach (LayoutDefinitionAttributesNode attributesNode in (from atts in base.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
															  where content.GetContentNodes().All((IDynamicLayoutContentNode cn) => cn.LayoutSlotName != atts.InternalName)
															  select atts))
			{
				foreach (XmlNode item in node.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
				{
					elementsToBeRemoved.Add(item);
				}
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					XmlNodeList htmlFormElements = htmlForm.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression);
					foreach (XmlNode item2 in htmlFormElements)
					{
						elementsToBeRemoved.Add(item2);
					}
				}
			}
			foreach (LayoutDefinitionActionNode actionNode in (from atts in base.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
														  where content.GetContentNodes().All((IDynamicLayoutContentNode cn) => cn.LayoutSlotName != atts.InternalName)
														  select atts))
			{
				foreach (XmlNode item3 in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
				{
					elementsToBeRemoved.Add(item3);
				}
				foreach (XmlNode htmlForm2 in htmlFormNodes.Values)
				{
					XmlNodeList htmlFormElements = htmlForm2.SelectNodes(actionNode.GetHTMLFormSearchExpression());
					foreach (XmlNode item4 in htmlFormElements)
					{
						elementsToBeRemoved.Add(item4);
					}
				}
			}
			
			// Removal waits until every search has finished, so no XPath search runs over a tree
			// that is being changed.
			foreach (XmlNode currentNode in elementsToBeRemoved)
			{
				currentNode.ParentNode.RemoveChild(currentNode);
			}
		}

		// Asks the content which attributes and variables are invisible, given the variable slots
		// present in the stored form. If there are any, it builds one extra row holding a section
		// with one item per name. That row is appended to the first grid table under node. Nothing
		// is added when both lists are empty or node has no grid table.
		private void AddInvisibleAttributes(System.Xml.XmlNode node, ILayoutContent content)
		{
			// GetVariableSlotsInWebForm reads a newly parsed copy of the stored form, so the slots
			// reflect the stored layout, not the edits already made to node.
			IEnumerable<string> variableSlots = this.GetVariableSlotsInWebForm();
			IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
			IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);
			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
			{
				XmlNode tableNode = node.SelectSingleNode(".//grid/table");
				if (tableNode != null)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
					foreach (string item in invisibleAttributes)
					{
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(item));
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
					}
					foreach (string item2 in invisibleVariables)
					{
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(item2));
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
					}
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					XmlDocument invisibleRowDocument = new XmlDocument();
					// The built markup has a single root element, the table row, which LoadXml
					// requires.
					invisibleRowDocument.LoadXml(sb.ToString());
					// A node from another XmlDocument cannot be appended directly, so it is
					// imported (deep, with all descendants) into the target document first.
					tableNode.AppendChild(tableNode.OwnerDocument.ImportNode(invisibleRowDocument.DocumentElement, deep: true));
				}
			}
		}

		// Lazily yields the internal name of each variable node placed either in the stored
		// abstract layout or in any of its HTML forms. A variable found in both places is yielded
		// once.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = this.GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(webFormRoot);
			foreach (LayoutDefinitionVariableNode variableNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
					|| htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return variableNode.InternalName;
				}
			}
		}

		// Each content node transforms the abstract layout first. Then every HTML form is passed
		// through all content nodes in the same order. contentNodes is enumerated once per form
		// plus once for the layout, so it must be safe to enumerate repeatedly.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, uiElements);
			}
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlForm, uiElements);
				}
			}
		}

		// Throws when the layout has no grid, since every later step writes to the grid node. The
		// grid's custom properties start from its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute,
		// with variable names remapped and column counts set. When that attribute is absent, they
		// start from an empty Properties element. Order, where, paging, unique, rows and data
		// selector values are then written onto the grid.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions,
			int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap,
			Jalnora.Genexus.Common.Objects.DataSelector dataSelector, string[] dataSelectorParameters, Jalnora.Genexus.Common.CustomTypes.UniqueType unique)
		{
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));

			//Update Grid SDT Collection
			gridNode.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			//Properties
			XmlDocument doc = new XmlDocument();
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> pair in variableNameMap)
				{
					customProperties = customProperties.Replace(pair.Key, pair.Value);
					// Each mapping is applied twice, once raw and once with & escaped as &amp;,
					// because the custom properties are stored as XML text where variable names
					// may appear escaped. Example: "&Selected_X" is also replaced as
					// "&amp;Selected_X".
					customProperties = customProperties.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}

				XmlDocument docCustomProperties = new XmlDocument();
				docCustomProperties.LoadXml(customProperties);
				this.SetCustomProperty(docCustomProperties, "multi_columns_xs", columnsExtraSmall.ToString());
				this.SetCustomProperty(docCustomProperties, "multi_columns_sm", columnsSmall.ToString());
				this.SetCustomProperty(docCustomProperties, "multi_columns_md", columnsMedium.ToString());
				this.SetCustomProperty(docCustomProperties, "multi_columns_lg", columnsLarge.ToString());
				// Assigning InnerXml copies the edited properties into doc, so every later
				// SetProperty call works on one document whose root is Properties.
				doc.InnerXml = docCustomProperties.OuterXml;
			}
			else
			{
				doc.InnerXml = "<Properties></Properties>";
			}

			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(doc, "ControlOrder", orders);
			}
			// ControlWhere is written unconditionally, so an empty condition overwrites any stored
			// value. ControlOrder keeps its stored value when orders is null or empty.
			SetProperty(doc, "ControlWhere", conditions);

			// Only the "InfiniteScrolling" mode sets InfiniteScrolling to "1", with ScrollBar "1"
			// for "Form" and "0" otherwise. Any other paging mode gives "0" and leaves ScrollBar
			// as stored.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(doc, "InfiniteScrolling", "1");
				if (scrollBar == "Form")
					SetProperty(doc, "ScrollBar", "1");
				else
					SetProperty(doc, "ScrollBar", "0");
			}
			else
			{
				SetProperty(doc, "InfiniteScrolling", "0");
			}

			// A unique value without Data is treated like no unique value.
			if (unique != null && unique.Data != null)
				SetProperty(doc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
			
			// SetXmlProperty creates the attribute when missing, so the grid always ends with the
			// custom properties and rows attributes.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", doc.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			if (dataSelector != null)
			{
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				// dataSelectorParameters must be non-null whenever dataSelector is set, since
				// String.Join throws ArgumentNullException on a null array. An empty array gives
				// an empty string.
				SetXmlProperty(gridNode, "dataSelectorParameters", String.Join(",", dataSelectorParameters));
			}

			//Update Multirow Selected Variable
			this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Finds a Property whose Name text equals propName and replaces its Value text, or appends
		// a new Name/Value Property under the first Properties element. An existing Property must
		// have a Value child. propName is placed inside single quotes in the XPath, so it must not
		// contain a quote.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode namePropertyNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (namePropertyNode == null)
			{
				XmlNode propertyNode = customPropDoc.CreateElement("Property");
				XmlNode nameNode = customPropDoc.CreateElement("Name");
				XmlNode valueNode = customPropDoc.CreateElement("Value");

				nameNode.InnerText = propName;
				valueNode.InnerText = value;
				propertyNode.AppendChild(nameNode);
				propertyNode.AppendChild(valueNode);
				customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
			}
			else
			{
				namePropertyNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
		}

		// With row selection, every Selected reference in the grid and in every HTML form is
		// renamed to the content's variable. It throws when there is none, because selection needs
		// that variable on screen. Without row selection, those same elements are removed. In the
		// layout the search is limited to the grid node passed in, while each HTML form is
		// searched as a whole.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				//Set proper variable name for multirow select to instance attribute.
				string multirowSelectVariableName = variableNameMap["&"+this.GetVariableNameFromId("Selected")];
				bool founddVariableInUI = false;
				foreach (XmlNode dataNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					dataNode.Attributes["attribute"].Value = multirowSelectVariableName;
					founddVariableInUI = true;
				}
				foreach (XmlNode hfNode in htmlFormNodes.Values)
				{
					foreach (XmlNode dataNode in hfNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						dataNode.Attributes["AttID"].Value = multirowSelectVariableName;
						founddVariableInUI = true;
					}
				}

				if (!founddVariableInUI)
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				//If variable shouldn't be included, remove it wherever it is found.
				foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					dataNode.ParentNode.RemoveChild(dataNode);
				}
				foreach (XmlNode hfNode in htmlFormNodes.Values)
				{
					foreach (XmlNode dataNode in hfNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						dataNode.ParentNode.RemoveChild(dataNode);
					}
				}
			}
		}

		// The WebFormNode is the IHTMLFormProcessor that receives the HTML forms. The result is
		// the transformed user region of a newly parsed copy.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode rootNode = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, rootNode, methodNameMap);
			return rootNode.OuterXml;
		}

		// Shorter than ApplyGridTransformations: no grid properties, no removal of unused slots
		// and no invisible section. HTML forms are captured before any rename, under their
		// original formIds.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxVarMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxVarMap);
			Dictionary<string, XmlNode> hfNodes = this.GetHTMLFormNodes(node);
			this.ApplyAuxiliarVariableTransformations(node, hfNodes, auxVarMap);
			this.ApplyInstanceTransformations(node, hfNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, hfNodes);
			UpdateHtmlForms(node, hfNodes, processor);
		}

		// Renames auxiliary variables by exact match. data attribute values are matched in the
		// layout and gxAttribute AttID values in each HTML form. The keys include the "&" prefix.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var aux in auxiliarVariablesMap)
			{
				foreach (XmlNode dataNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", aux.Key)))
				{
					dataNode.Attributes["attribute"].Value = aux.Value;
				}
			}
			foreach (XmlNode hfNode in htmlFormNodes.Values)
			{
				foreach (var aux in auxiliarVariablesMap)
				{
					foreach (XmlNode dataNode in hfNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", aux.Key)))
					{
						dataNode.Attributes["AttID"].Value = aux.Value;
					}
				}
			}
		}

		// Every mapping is an exact value match on controlName and onClickEvent in the layout. In
		// the HTML forms it matches eventGX, Event, ControlName and id. XPath expressions starting
		// with "//" are absolute, so each search covers the whole document that owns node and the
		// forms.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (var item in controlNameMap)
			{
				foreach (XmlNode attributeNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", item.Key)))
				{
					WebLayoutHelper.SetProperty(attributeNode, "controlName", item.Value);
				}
			}
			foreach (var item in layoutEventsMap)
			{
				foreach (XmlNode attributeNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", item.Key)))
				{
					WebLayoutHelper.SetProperty(attributeNode, "onClickEvent", item.Value);
				}
			}
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (var item in layoutEventsMap)
				{
					foreach (XmlNode attributeNode in htmlForm.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", item.Key)))
					{
						WebLayoutHelper.SetProperty(attributeNode, "eventGX", item.Value);
					}
					foreach (XmlNode attributeNode in htmlForm.SelectNodes(String.Format("//*[@Event=\"{0}\"]", item.Key)))
					{
						WebLayoutHelper.SetProperty(attributeNode, "Event", item.Value);
					}
				}
				foreach (var item in controlNameMap)
				{
					foreach (XmlNode attributeNode in htmlForm.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", item.Key)))
					{
						WebLayoutHelper.SetProperty(attributeNode, "ControlName", item.Value);
					}
				}
				foreach (var item in controlNameMap)
				{
					foreach (XmlNode attributeNode in htmlForm.SelectNodes(String.Format("//*[@id=\"{0}\"]", item.Key)))
					{
						WebLayoutHelper.SetProperty(attributeNode, "id", item.Value);
					}
				}
			}
		}

		// For each original formId, passes the form's inner XML (its children, not the Form
		// element) to the processor. The html element that referenced it is then pointed at the id
		// the processor returns. Example: a form kept as "2" and added as 5 turns formId="2" into
		// formId="5".
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var item in htmlFormNodes)
			{
				//Appends the new HTMLForm
				XmlNode referenceNode = node.SelectSingleNode(".//html[@formId=\"" + item.Key + "\"]");
				int formId = processor.AddHTMLFormSection(item.Value.InnerXml);
				referenceNode.Attributes["formId"].Value = formId.ToString();
			}
		}

		// Keys each referenced Form by the html element's formId. Dictionary.Add throws
		// ArgumentException when two html elements reference the same formId.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			var nodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlForm in node.SelectNodes(".//html"))
			{
				nodes.Add(htmlForm.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlForm.Attributes["formId"].Value + "\"]"));
			}
			return nodes;
		}
		#endregion

		// Builds the name maps, then rewrites the source in four regex passes. The passes handle,
		// in order, bare words between non-word characters with the control map, and
		// "&var.property" for names in webControlProperties (case-insensitive) with the
		// variable-as-control map. They then handle "&var" with the variable map and "Do 'name'"
		// calls with the method map. Conditional slots the content cannot use are removed last.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap, variableMap, varAsControlNameMap, methodNameMap;
			//Transforming layout content and events
			this.GetControlsAndVariablesTransformationMap(content, controlNameMap = new Dictionary<string, string>(), variableMap = new Dictionary<string, string>(), varAsControlNameMap = new Dictionary<string, string>());

			//Transforming method names
			methodNameMap = content.GetMethodNameTransformationMap(this);
			string res = layoutSource;

			res = Regex.Replace(res, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			res = Regex.Replace(res, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			res = Regex.Replace(res, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableMap).Evaluator);
			res = Regex.Replace(res, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

			//Remove unneded slots
			res = this.RemoveUnneededSlots(res, content);

			return res;
		}

		/// <summary>
		/// Removes slots that are not supported by some generated output.
		///   For grids, the row selection slot is removed when the content has no row selection and
		///   the grid actions slot is removed when the content has no actions.
		/// </summary>
		string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if(content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			else
			{
				return eventSource;
			}
		}

		// The two removals are independent. Content with actions but no row selection loses only
		// the GridHasRowSelection slot, and content with neither loses both.
		string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string transformedSource = eventSource;
			if (!content.HasRowSelection())
			{
				transformedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", transformedSource);
			}
			if(!content.HasActions())
			{
				transformedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", transformedSource);
			}
			return transformedSource;
		}
		
		#region Methods
		// Convenience overload for callers that do not need the auxiliary variables separately;
		// they still reach variableNameMap.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// Fills the maps in a fixed order. The UserRegion and Grid entries use Add, so
		// controlNameMap must not already hold them. Children add their own entries next, and
		// auxiliary variables are merged with Add, which throws if a child already mapped the same
		// name. The abstract-form and HTML-form passes only fill keys still missing, so every
		// earlier, more specific mapping wins.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			//Add grid control name and grid table control name and controls
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

			//Add controls from children
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

			//Add auxiliary variables
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (var aux in auxiliarVariablesMap)
			{
				variableNameMap.Add(aux.Key, aux.Value);
			}
			
			//Add controls from abstract forms and HTMLForms
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// The Selected mapping uses the indexer, so it replaces any existing entry; the Grid entry
		// uses Add and throws on a duplicate.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
			{
				contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Maps "&name" to "&" plus the content's name for that variable, for each variable
		// returned by GetAuxiliarVariables.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (var v in this.GetAuxiliarVariables())
			{
				variableNameMap["&" + v.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(v.Name);
			}
		}

		// Every element in the layout's document with a non-empty controlName that is still
		// unmapped gets the name the content derives from it. Each distinct name is looked up
		// once.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlForm in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				//Add controls from layout definition part abstract form
				if (!controlNameMap.ContainsKey(htmlForm.Attributes["controlName"].Value))
				{
					controlNameMap[htmlForm.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(htmlForm.Attributes["controlName"].Value);
				}
			}
		}
		// Unmapped ControlName values get the content's derived name. Unmapped id values get the
		// parent's internal name plus "_" plus the id: parent "P" and id "B1" give "P_B1". Nothing
		// is added when the layout has no html elements.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode htmlForm in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					//Add controls from layout definition part htmlForm
					if (!controlNameMap.ContainsKey(htmlForm.Attributes["ControlName"].Value))
					{
						controlNameMap[htmlForm.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(htmlForm.Attributes["ControlName"].Value);
					}
				}
				foreach (XmlNode htmlForm in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(htmlForm.Attributes["id"].Value))
					{
						controlNameMap[htmlForm.Attributes["id"].Value] = this.Parent.InternalName + "_" + htmlForm.Attributes["id"].Value;
					}
				}
			}
		}


		// Splits the class attribute of the first grid table on spaces, trims each part and drops
		// empty ones. For example "a  b" yields "a" and "b". It returns an empty sequence when
		// there is no grid table or no class.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			var rootNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (rootNode != null && rootNode.Attributes != null && rootNode.Attributes["class"] != null)
			{
				var originalClasses = rootNode.Attributes["class"].Value;
				if (!String.IsNullOrEmpty(originalClasses))
				{
					return originalClasses.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
				}
			}

			return System.Linq.Enumerable.Empty<string>();
		}

		// Builds the full control map for the content and looks up the grid table's controlName. A
		// missing table or controlName leaves nodeName null, and the indexer then throws
		// ArgumentNullException; a name not in the map throws KeyNotFoundException.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			var rootNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			string nodeName = null;
			if (rootNode != null)
				nodeName = rootNode.Attributes["controlName"]?.Value;

			Dictionary<string, string> controlNames = new Dictionary<string, string>(),
									   varAsControlNames = new Dictionary<string, string>(),
									   variables = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNames, variables, varAsControlNames);

			return controlNames[nodeName];
		}

		// Auxiliary variables are the object's variables that are neither standard nor among the
		// names returned by LastGeneratedVariables. The Where is lazy, so it is re-evaluated each
		// time the result is enumerated.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = this.LastGeneratedVariables();
			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables
				.Where((Variable var) => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		// Each call parses the stored web form again, so callers edit a private copy and always
		// start from the stored state. It returns null when the form has no UserRegion.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return doc.SelectSingleNode(UserRegionXpathSearchExpression);
		}
		// Replaces the Value text of the Property named propName, or appends a new Property. New
		// entries go under "/Properties", which must be the document element; SetCustomProperty
		// instead accepts a Properties element anywhere.
		private static void SetProperty(XmlDocument doc, string propName, string propValue)
		{
			XmlNode valueNode = doc.SelectSingleNode("//Name[text() = '" + propName + "']/parent::Property/Value");
			if (valueNode == null)
			{
				XmlNode propertyNode = doc.CreateNode(XmlNodeType.Element, "Property", null);
				XmlNode nodeName = doc.CreateNode(XmlNodeType.Element, "Name", null);
				XmlNode nodeValue = doc.CreateNode(XmlNodeType.Element, "Value", null);
				nodeName.InnerText = propName;
				nodeValue.InnerText = propValue;
				propertyNode.AppendChild(nodeName);
				propertyNode.AppendChild(nodeValue);
				doc.SelectSingleNode("/Properties").AppendChild(propertyNode);
			}
			else
				valueNode.InnerText = propValue;
		}
		// Creates the attribute when absent, then sets it, so the value is always written whether
		// or not the attribute existed.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] == null)
			{
				XmlAttribute attributeNode = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attributeNode);
			}
			node.Attributes[name].Value = value;
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}

}
