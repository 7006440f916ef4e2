/*
 * Builds the designer node for a collection view in a responsive web form and generates its markup
 * and code. The abstract web form comes from the referenced layout object's web form XML. The node
 * renames its controls, rewires event references and fills in the filters, view-switch toolbar,
 * content views and actions. It generates a refresh-contents subroutine that runs each content
 * view child's code, wrapped in a Do Case on the selected-view variable when
 * HasAlternateContentViews is true. Event code is taken from the layout's events part, with
 * control names remapped through a map built from the layout. Filters and actions come from child
 * nodes, and fresh default nodes stand in when those children are absent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using System.Xml.XPath;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using Messages = LanviRa.Resources.Messages;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the selected-view variable, the search and refresh-contents methods and three fixed
	// controls; every generated name carries the {InternalName} placeholder, which ties it to this
	// node's internal name.
	[VariableDef("SelectedContentView", VariableVisibilityType_Enum.Guid, "SelectedContentView_{InternalName}", true)]
	[MethodDef(CollectionViewNode.EventsInternalId.GridSearch, MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'Search({InternalName})'", true)]
	[MethodDef(CollectionViewNode.EventsInternalId.RefreshContents, MethodType_Enum.ExternalInvocation, MethodVisibilityType_Enum.Private, "'RefreshContents({InternalName})'", true)]
	[ControlDef(CollectionViewNode.ControlsInternalId.ViewSwitchToolbar, ControlType_Enum.Control, ControlVisibilityType_Enum.ProgrammerPermissionsRequestor, "{InternalName}_ViewSwitchToolbar", true)]
	[ControlDef(CollectionViewNode.ControlsInternalId.Container, ControlType_Enum.ResponsiveSubstituteTableColumn, ControlVisibilityType_Enum.ProgrammerPermissionsRequestor, "{InternalName}_Container", true)]
	[ControlDef(CollectionViewNode.ControlsInternalId.ContentsContainer, ControlType_Enum.ResponsiveSubstituteTableColumn, ControlVisibilityType_Enum.ProgrammerPermissionsRequestor, "{InternalName}_ContentsContainer", true)]
	[ChildDefinition(typeof(FiltersNode), false, true)]
	[ChildDefinition(typeof(CalendarViewNode), false, true)]
	[ChildDefinition(typeof(BusinessAnalysisViewNode), false, true)]
	[ChildDefinition(typeof(ActionsNode), false, true)]
	[NodeDefinition(
		CollectionViewNode.Name,
		true,
		"AdvancedFilters",
		CaptionProperties = "InternalName",
		InternalNameDescription = "Control Name",
		Description = CollectionViewNode.DisplayName
	)]
	class CollectionViewNode : BaseDesignerNode, IFilterContext, ICardComponent, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IActionsWithLayoutContainer, IDynamicControlsGenerator, ICollectionView
	{
		public const string Name = "CollectionView";
		public const string DisplayName = "Collection view";
		// Marks method internal ids that stand for layout-defined events: GetMethod splits an id
		// on ':' and, when the first part equals this string, looks up the event named by the
		// second part, so "GRID_LAYOUT_INTERNALNAME_PREFIX:Start" resolves to the layout event
		// Start.
		private readonly string LAYOUT_INTERNALNAME_PREFIX = "GRID_LAYOUT_INTERNALNAME_PREFIX";

		public CollectionViewNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) :
			base(parentNode, formDesignerPart)
		{
		}

		#region Public Properties

		/// <summary>
		/// ToString Method
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		/// <summary>
		/// Title 
		/// </summary>
		[NodePropertyDefinitionAttribute(Definition = typeof(PropertyDefinitions.CollectionView.TitleProperty))]
		public string Title
		{
			get { return PropertyDefinitions.CollectionView.TitleProperty.Instance.GetValue(this.Attributes); }
			set { PropertyDefinitions.CollectionView.TitleProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// IconImage 
		/// </summary>
		[NodePropertyDefinitionAttribute(Definition = typeof(PropertyDefinitions.CollectionView.IconProperty))]
		public KBObjectReference IconImage
		{
			get { return PropertyDefinitions.CollectionView.IconProperty.Instance.GetValue(this.Attributes); }
			set { PropertyDefinitions.CollectionView.IconProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Collapsible 
		/// </summary>
		[NodePropertyDefinitionAttribute(Definition = typeof(PropertyDefinitions.CollectionView.CollapsibleProperty))]
		public bool Collapsible
		{
			get { return PropertyDefinitions.CollectionView.CollapsibleProperty.Instance.GetValue(this.Attributes); }
			set { PropertyDefinitions.CollectionView.CollapsibleProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// StartCollapsed 
		/// </summary>
		[NodePropertyDefinitionAttribute(Definition = typeof(PropertyDefinitions.CollectionView.StartCollapsedProperty))]
		public bool StartCollapsed
		{
			get { return PropertyDefinitions.CollectionView.StartCollapsedProperty.Instance.GetValue(this.Attributes); }
			set { PropertyDefinitions.CollectionView.StartCollapsedProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Do not remove, it is used everywhere
		/// </summary>
		public bool ShowBorders
		{
			// Fixed value with no property definition behind it, so the designer offers no way to
			// change it.
			get { return true; }
		}

		/// <summary>
		/// LayoutObject 
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.CollectionView.LayoutReferenceProperty))]
		public KBObjectReference LayoutObject
		{
			get { return PropertyDefinitions.CollectionView.LayoutReferenceProperty.Instance.GetValue(this.Attributes); }
			set { PropertyDefinitions.CollectionView.LayoutReferenceProperty.Instance.SetValue(this.Attributes, value); }
		}

		public LayoutObject GetLayoutObject()
		{
			// Resolves through the shared cache, keyed by the referenced layout's entity key and
			// this node's model; with no layout reference the key passed is null.
			return LayoutObjectCache.GetLayoutObject(LayoutObject?.EntityKey, this.Model);
		}

		#endregion

		#region Filters Manager

		public void AppendForceRefreshAfterFilterValueChange(StringBuilder sb)
		{
			// A filter value change triggers exactly the same refresh as an explicit refresh
			// request.
			AppendForceRefresh(sb);
		}

		public void AppendForceRefresh(StringBuilder sb)
		{
			// Emits one Do line that invokes the subroutine produced by
			// GenerateRefreshContentsSubroutine, using its generated event name.
			sb.AppendLine("Do " + this.GetEventNameFromId(EventsInternalId.RefreshContents));
		}

		public string GetSearchEventName()
		{
			return this.GetEventNameFromId(EventsInternalId.GridSearch);
		}

		public bool ShouldGeneratePreviousValueFilters()
		{
			// This context never asks the filters to track previous values.
			return false;
		}

		public bool NeedsAutomaticRefreshEmulation()
		{
			// Emulation is on only when the owning object's AUTO_REFRESH property is exactly
			// "VARS_CHANGE"; null or any other value gives false.
			return FormDesignerPart.KBObject.GetPropertyValue<string>("AUTO_REFRESH") == "VARS_CHANGE";
		}

		#endregion

		#region Methods

		// Builds the refresh body in a fixed order: filter refresh initialisation, then the filter
		// summary update, then per-view code. With views A and B it emits Do Case, Case &var =
		// "A", A's code, Case &var = "B", B's code, EndCase; without alternate views each view's
		// code is emitted unwrapped.
		[BaseDesignerNodeMethodImplementer(EventsInternalId.RefreshContents)]
		public string GenerateRefreshContentsSubroutine()
		{
			StringBuilder body = new StringBuilder();

			// GetFiltersNode falls back to a new node, so this works even when no filters child
			// exists.
			GetFiltersNode().AppendGridRefreshEventInitializationCode(body);

			GetFiltersNode().AppendUpdateFilterSummaryInvokation(body);

			bool hasMultipleViews = this.HasAlternateContentViews();
			if(hasMultipleViews)
			{
				body.AppendLine("Do Case");
			}

			// Content views are visited in child order, and each one contributes one Case branch.
			foreach(IGridElementContent gridContent in Children.OfType<IGridElementContent>())
			{
				if(hasMultipleViews)
				{
					// Compares the selected-view variable with the child's code as a quoted string
					// literal, the same code the start event stores when switching views.
					body.AppendLine("Case &" + GetVariableNameFromId("SelectedContentView") + " = \"" + gridContent.GetCode() + "\"");
				}
				gridContent.AppendOnActiveViewCode(body);
			}

			if(hasMultipleViews)
			{
				body.AppendLine("EndCase");
			}
			return body.ToString();
		}
		#endregion

		public bool ShowConditionProperties()
		{
			return true;
		}

		// Gathers default condition attributes from every child that supplies them, flattened into
		// one list that keeps only KBObjectReference entries; the list is empty when no child
		// supplies any.
		public AttributeReferenceList GetConditionAttributesDefaultList()
		{
			return new AttributeReferenceList(
				Children.OfType<ICollectionViewDefaultGenericdFilterAttributesProvider>().SelectMany(
					cv => cv.GetConditionAttributesDefaultList()
				).OfType<KBObjectReference>().ToList()
			);
		}

		IEnumerable<string> IFilterContext.AllContextConditions
		{
			get { return GetFiltersNode().GetFilterConditions(); }
		}

		// The checks stop at the first failure. The root must be a responsive WebFormNode, then at
		// least one content view child must exist, and only then does base validation run.
		protected override bool InternalValidateData(Artech.Common.Diagnostics.OutputMessages output)
		{
			var gridWebForm = FormDesignerPart.RootElement as WebFormNode;
			if(gridWebForm == null || gridWebForm.WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				output.Add(new OutputError(Messages.CollectionViewOnlyAvailableInRWD, MessageLevel.Normal, new FormDesignerPosition(this)));
				return false;
			}

			if (this.GetAvailableContentViewOptions().IsEmpty())
			{
				output.Add(new OutputError(Messages.CollectionViewMustContainContentViews, MessageLevel.Normal, new FormDesignerPosition(this)));
				return false;
			}
			return base.InternalValidateData(output);
		}

		#region IDynamicControlsGenerator Members
		// Adds one container control per action region of the layout, named
		// "Actions_{InternalName}_" plus the region passed through
		// ActionLayoutHelper.GetControlNameSafeString.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			return GetLayoutObject().AvailableActionsRegions.Select(
				region => new ControlDefAttribute(
						ActionsNode.GetInternalNameForActionRegion(region),
						ControlType_Enum.ResponsiveSubstituteTableColumn,
						ControlVisibilityType_Enum.ProgrammerPermissionsRequestor,
						"Actions_{InternalName}_" + ActionLayoutHelper.GetControlNameSafeString(region)
						, true
				));
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		// Works on the layout's GlobalGridTable element. Controls are renamed first, and the names
		// excluded from renaming are the ones later steps locate by XPath (ContentViewToolbar,
		// ContentPlaceholder), so the order matters. A non-empty Title wraps the result in a card
		// component; otherwise the raw table XML is returned.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Uses the form designer part's model here, whereas GetLayoutObject passes this node's
			// Model.
			var layoutObject = LayoutObjectCache.GetLayoutObject(LayoutObject?.EntityKey, FormDesignerPart.Model);
			XmlNode gridLayoutDoc = layoutObject.WebFormContent.SelectSingleNode("//table[@controlName=\"GlobalGridTable\"]");
			this.ReplaceControlNames(gridLayoutDoc);
			this.UpdateEventReferences(gridLayoutDoc);
			this.GetFiltersNode().UpdateFiltersAbstractWebForm(gridLayoutDoc, webFormPart);

			UpdateContentViewSwitch(gridLayoutDoc);
			UpdateContentView(webFormPart, gridLayoutDoc);

			GetActionsNode().UpdateActionsAbstractWebForm(webFormPart, gridLayoutDoc, layoutObject);

			if(string.IsNullOrEmpty(Title))
				return gridLayoutDoc.OuterXml;
			else
				return CardComponentGeneratorHelper.WrapGridInComponent(gridLayoutDoc, this, Model);
		}

		private ActionsNode GetActionsNode()
		{
			// When no actions child exists, a new ActionsNode with this node as parent is
			// returned, so callers always get an instance.
			return base.GetChildByType<ActionsNode>() ?? new ActionsNode(this, FormDesignerPart);
		}

		public FiltersNode GetFiltersNode()
		{
			FiltersNode node = GetChildByType<FiltersNode>();
			if(node == null)
			{
				node = new FiltersNode(this);
				node.IncludeGenericFilter = false;//Grid doesn't have sense
			}
			return node;
		}

		IFiltersComponent IFilterContext.Filters
		{
			get { return this.GetFiltersNode(); }
		}

		private void UpdateContentView(WebFormPart webFormPart, XmlNode gridLayoutDoc)
		{
			// Builds the content views in the grid's own owner document so they can be inserted in
			// place of the ContentPlaceholder section.
			XmlNode contentViews = this.GetCollectionViewContentsAbstractWebForm(null, gridLayoutDoc.OwnerDocument);
			WebFormNode.ReplaceNode(XPathExpression.Compile(@"//section[@controlName='ContentPlaceholder']"), contentViews, gridLayoutDoc);
		}

		private void UpdateContentViewSwitch(XmlNode gridLayoutDoc)
		{
			string toolbarNodeXpath = @"//textblock[@controlName=""ContentViewToolbar""]";
			// Layouts without a toolbar placeholder skip this step entirely.
			if(gridLayoutDoc.SelectSingleNode(toolbarNodeXpath) == null) return;

			XPathExpression xpath = XPathExpression.Compile(toolbarNodeXpath);

			// Empty toolbar markup removes the placeholder. Otherwise the markup is parsed into
			// its own document and imported into the grid's document first, because a node from
			// one XmlDocument cannot be inserted into another.
			var dynamicControlToolbar = this.GenerateViewSwitchToolbarHtml();

			if(!string.IsNullOrEmpty(dynamicControlToolbar))
			{
				var viewSwitchTemplateDoc = new XmlDocument();
				viewSwitchTemplateDoc.LoadXml(dynamicControlToolbar);
				WebFormNode.ReplaceNode(xpath, gridLayoutDoc.OwnerDocument.ImportNode(viewSwitchTemplateDoc.DocumentElement, true), gridLayoutDoc);
			}
			else
			{
				WebFormNode.RemoveNode(xpath, gridLayoutDoc);
			}
		}

		private void ReplaceControlNames(XmlNode gridLayoutDoc)
		{
			// Controls listed here keep their layout names, and every other control is renamed
			// using this node's InternalName. Renaming ContentPlaceholder or ContentViewToolbar
			// would make the XPath lookups in UpdateContentView and UpdateContentViewSwitch find
			// nothing.
			List<string> excludeFromRename = new List<string>(new string[] {
                "ContentPlaceholder",
                "FiltersContainer",
                "ContentViewToolbar",
				"ActionsContainer",
				"ActionsRightContainer",
				"FiltersContainer_OnlyDetailed",
				"FiltersContainer_Combined",
				"GridActionsLeft",
				"GridActionsRight",
                "BottomActionsContainer",
                "LeftActionsContainer",
                "TopActionsContainer",
				"RightActionsContainer",
				"GridActionsRightContainer",
				"GridActionsLeftContainer",
                "DownloadsActionsSectionContainer",
                "BottomActions",
                "LeftActions",
                "TopActions",
                "RightActions",
                "DownloadsActionsSection",
				"CustomActions_",
				"CustomActionsContainer_",
			});

			WebFormHelper.ReplaceControlNames(gridLayoutDoc, excludeFromRename, this.InternalName);
		}

		private void UpdateEventReferences(XmlNode gridLayoutDoc)
		{
			// For each dynamic method id, onClickEvent attributes equal to the id are set to the
			// generated event name. The same id is also replaced inside every custom-properties
			// attribute as a plain substring replacement.
			foreach(string methodName in this.GetDynamicMethods().Select(m => m.InternalId))
			{
				foreach(XmlNode node in gridLayoutDoc.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", methodName)))
				{
					WebLayoutHelper.SetProperty(node, "onClickEvent", GetEventNameFromId(methodName));
				}

				// In XPath, != "" matches only nodes that have the attribute with a non-empty
				// value, so nodes without it are skipped.
				foreach(XmlNode node in gridLayoutDoc.SelectNodes("//*[@PATTERN_ELEMENT_CUSTOM_PROPERTIES!=\"\"]"))
				{
					WebLayoutHelper.SetProperty(node, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"]?.Value.Replace(methodName, GetEventNameFromId(methodName)));
				}
			}
		}

		public bool ContainsEditableForm
		{
			get { return false; }
		}

		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId(CollectionViewNode.ControlsInternalId.Container);
		}
		#endregion

		#region IDynamicMethodsGenerator Members

		internal static class EventsInternalId
		{
			public const string GridSearch = "GridSearch";
			public const string RefreshContents = "RefreshContents";
		}

		// Runs the card component initialisation first. With alternate views it adds switch-view
		// code that starts on the first content view child in child order.
		internal void AppendInitializationCodeStartEvent(StringBuilder sbStart)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sbStart, this, FormDesignerPart);
			if(this.HasAlternateContentViews())
			{
				// First() would throw without a content view child, a case InternalValidateData
				// rejects.
				ICollectionViewExtensions.AddSwitchGridViewCode(this.Children.OfType<IGridElementContent>().First(), ViewSelectorVariableName(), GetAvailableContentViewOptions(), sbStart);
			}
		}

		internal void AppendInitializationCodeRefreshEvent(StringBuilder sb)
		{
			sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.RefreshContents));
		}

		// Returns an empty collection when there is no layout, no events code, or whitespace-only
		// source. Otherwise it collects methods from the filters child's basic-layout slots and
		// then from the actions child, each mapped through the same control map.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
			if(GetLayoutObject()?.HasEventsCode ?? false)
			{
				string source = GetLayoutObject().EventSource;
				if(!string.IsNullOrEmpty(source.Trim()))
				{
					Dictionary<string, string> map = GetMainLayoutControlMap();

					// Without a filters child, no slots are processed.
					foreach(string slot in this.GetChildByType<FiltersNode>()?.GetBasicLayoutSlotsToBeProcessed() ?? System.Linq.Enumerable.Empty<string>())
					{
						LayoutObjectEventsHelper.AddMethodsFromLayoutSource(LAYOUT_INTERNALNAME_PREFIX, LayoutConditionalSlotHelper.GetSlotContent(slot, source), map, methods);
					}

					this.GetChildByType<ActionsNode>()?.AddMethodsFromLayoutSource(methods, LAYOUT_INTERNALNAME_PREFIX, source, map);
				}
			}
			return methods;
		}

		// Maps each layout control name to its per-instance name. Each pass joins the handled
		// names with no separator and picks the first control whose name does not occur anywhere
		// in that string. With FiltersContainer, Table1 and Btn on the layout and internal name
		// Grid1, the map gets Table1 to LayoutDefined_Table1_Grid1 and then Btn to
		// LayoutDefined_Btn_Grid1. The loop ends when a pass finds nothing.
		private Dictionary<string, string> GetMainLayoutControlMap()
		{
			var layout = GetLayoutObject().WebFormContent;

			List<string> panelControls = new List<string>(new string[] { "FiltersContainer" });

			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			bool nodeFound = true;
			while(nodeFound)
			{
				nodeFound = false;
				string mainLayoutNodeExpression = $"//*[@controlName and not(contains('{String.Join("", panelControls.ToArray())}', @controlName))]";
				var node = layout.SelectSingleNode(mainLayoutNodeExpression);
				if(node != null)
				{
					nodeFound = true;
					string controlName = node.Attributes["controlName"].Value;
					controlMap[controlName] = $"LayoutDefined_{controlName}_{this.InternalName}";
					panelControls.Add(controlName);
				}
			}

			// Region layout names are mapped after the loop, so they replace any entry the loop
			// made for the same name.
			foreach(string region in this.GetLayoutObject().AvailableActionsRegions)
			{
				controlMap[ActionLayoutHelper.GetLayoutControlNameForRegion(region)] = this.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion(region));
			}

			return controlMap;
		}

		public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			// No explicit parameters are supplied for generated methods.
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return false;
		}

		// Appends nothing unless the layout's events part has an event handler named methodId.
		// When it does, the filters' code comes first, then the slot content of each action region
		// that has positioned actions, each mapped to this instance's control names.
		internal void AppendGridEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			if(GetLayoutObject().HasEventsCode)
			{
				MethodCode code = CodeFragment.GetParsedEventLines(GetLayoutObject().Layout.Parts.Get<EventsPart>().Source).OfType<MethodCode>().FirstOrDefault(codeFragment => codeFragment.Name == methodId && codeFragment.Type == MethodType_Enum.EventHandler);
				if(code != null)
				{
					var map = GetMainLayoutControlMap();

					this.GetChildByType<FiltersNode>()?.AppendFilterEventCodeFromLayout(sb, code, map);

					var node = GetActionsNode();
					foreach(var region in GetLayoutObject().AvailableActionsRegions
											.Where(r => node.GetActionsWithPosition(r).Any()))
					{
						string slotContent = LayoutConditionalSlotHelper.GetSlotContent(ActionLayoutHelper.GetSlotNameForRegion(region), code.ToString());
						sb.AppendLine(Jalnora.SELDAZO.Common.LayoutObject.GetMappedSourceFromLayout(slotContent, map));
					}
				}
			}
		}

		// Resolution order: region-visibility methods first, then layout-prefixed ids, then null.
		// A layout event is looked up by name only, regardless of its type, and a missing event
		// passes a null source to the mapping.
		public override string GetMethod(MethodDefAttribute method)
		{
			string regionName = this.GetLayoutObject().LayoutRegionsWithContainer.FirstOrDefault(r => ActionsNode.GetRegionVisibilityUpdateMethodInternalName(r) == method.InternalId);
			if(regionName != null)
			{
				return GetActionsNode().GenerateRegionVisibilityMethod(regionName, GetMainLayoutControlMap());
			}
			else if(method.InternalId.Split(':')[0] == LAYOUT_INTERNALNAME_PREFIX)
			{
				MethodCode eventCode = CodeFragment.GetParsedEventLines(GetLayoutObject().Layout.Parts.Get<EventsPart>().Source).OfType<MethodCode>().FirstOrDefault(m => m.Name == method.InternalId.Split(':')[1]);
				return Jalnora.SELDAZO.Common.LayoutObject.GetMappedSourceFromLayout(eventCode?.Source, GetMainLayoutControlMap());
			}
			return null;
		}
		#endregion

		#region IVariablesDefinitionGenerator Members

		public IEnumerable<VariableDefinition> GetVariables()
		{
			// No static variable definitions; the selected-view variable comes from
			// GetVariables(VariablesPart).
			return System.Linq.Enumerable.Empty<VariableDefinition>();
		}

		#endregion

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if(this.HasAlternateContentViews())
			{
				// The variable is VARCHAR(100) and holds the view code that the refresh
				// subroutine's Case lines compare against.
				var svar = new Variable(varPart).SetDefaultDescription();
				svar.Type = eDBType.VARCHAR;
				svar.Length = 100;
				yield return new FormVariable(svar, "SelectedContentView");
			}
		}

		#endregion

		#region ICollectionView Members

		public string GetControlNameForActionRegion(string region)
		{
			return this.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion(region));
		}

		public string GetContentsContainerControlName()
		{
			return this.GetControlNameFromId(CollectionViewNode.ControlsInternalId.ContentsContainer);
		}

		string ICollectionView.GetViewSwitchToolbarControlName()
		{
			return this.GetControlNameFromId(CollectionViewNode.ControlsInternalId.ViewSwitchToolbar);
		}

		public string ViewSelectorVariableName()
		{
			return this.GetVariableNameFromId("SelectedContentView");
		}

		public IEnumerable<IGridElementContent> GetAvailableContentViewOptions()
		{
			// Every IGridElementContent child, in child order; validation, refresh generation and
			// start-event switching all read this set.
			return this.Children.OfType<IGridElementContent>();
		}

		bool IFilterContext.HasSaveFilterState()
		{
			// Filter state saving is not offered in this context.
			return false;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 22534;
		}

		/// <summary>
		/// Internal Ids of controls that only use for internal purposes.
		/// </summary>
		internal static class ControlsInternalId
		{
			public const string Container = "Container";
			public const string ContentsContainer = "ContentsContainer";
			public const string ViewSwitchToolbar = "ViewSwitchToolbar";
		}
	}
}
