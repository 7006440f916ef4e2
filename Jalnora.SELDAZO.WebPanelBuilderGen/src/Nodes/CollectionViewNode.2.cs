/*
 * Builds the web form, events and variables for a collection view node in a web panel.
 * GetAbstractWebForm takes the "GlobalGridTable" table from the referenced layout object and
 * renames its controls. It then rewires click events and lets the filters, content-view and
 * actions helpers fill their placeholders. The RefreshContents subroutine runs filter refresh code
 * and then each content view's active-view code, and wraps the views in a Do Case on the
 * view-selector variable when HasAlternateContentViews is true. Dynamic methods and controls come
 * from the layout object's event source and action regions. They are renamed through a map built
 * from the layout form by GetMainLayoutControlMap.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Structures;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Organization;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CommonPropertyDefinitions;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Programs;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.DataEditor;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Extensions.Location;
using Artech.Common.Collections;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each MethodDef, VariableDef and ControlDef is the id passed later to
	/// GetEventNameFromId, GetVariableNameFromId and GetControlNameFromId, for example
	/// "RefreshContents" or "Container". The {InternalName} token in each name pattern gives every
	/// node instance its own names.
	/// </summary>
	[NodeDefinition("CollectionView", true, "AdvancedFilters",
		CaptionProperties = "InternalName",
		InternalNameDescription = "Control Name",
		Description = "Collection view")]
	[MethodDef(
		"GridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
		"'Search({InternalName})'", true
	)]
	[VariableDef("SelectedContentView", VariableVisibilityType_Enum.Private, "SelectedContentView_{InternalName}", true)]
	[ControlDef("Container", ControlType_Enum.Canvas, ControlVisibilityType_Enum.Private, "{InternalName}_Container", true)]
	[ControlDef("ViewSwitchToolbar", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_ViewSwitchToolbar", true)]
	[ControlDef("ContentsContainer", ControlType_Enum.Canvas, ControlVisibilityType_Enum.Private, "{InternalName}_ContentsContainer", true)]
	[MethodDef(
		"RefreshContents", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
		"'RefreshContents({InternalName})'", true
	)]

	internal class CollectionViewNode: BaseDesignerNode, IFilterContext,
		ICardComponent, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator,
		IVariablesDefinitionGenerator, IVariablesGenerator, IActionsWithLayoutContainer,
		IDynamicControlsGenerator, ICollectionView
	{
		public override string InternalCaption
		{
			get
			{
				return this.InternalName;
			}
		}

		#region PROPERTY DEFINITIONS

		public string Title
		{
			get
			{
				return PropertyDefinitions.CollectionView.TitleProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.CollectionView.TitleProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		public KBObjectReference IconImage
		{
			get
			{
				return PropertyDefinitions.CollectionView.IconProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.CollectionView.IconProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		public bool Collapsible
		{
			get
			{
				return PropertyDefinitions.CollectionView.CollapsibleProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.CollectionView.CollapsibleProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		public bool StartCollapsed
		{
			get
			{
				return PropertyDefinitions.CollectionView.StartCollapsedProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.CollectionView.StartCollapsedProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		/// <summary>
		/// Fixed at true: unlike the other properties it isn't read from Attributes, so it can't be
		/// switched off per node.
		/// </summary>
		public bool ShowBorders
		{
			get
			{
				return true;
			}
		}

		public KBObjectReference LayoutObject
		{
			get
			{
				return PropertyDefinitions.CollectionView.LayoutReferenceProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.CollectionView.LayoutReferenceProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		#endregion

		#region IActionsWithLayoutContainer members

		/// <summary>
		/// With no layout reference set, the null-conditional passes a null entity key to the
		/// cache.
		/// </summary>
		public LayoutObject GetLayoutObject()
		{
			return LayoutObjectCache.GetLayoutObject(this.LayoutObject?.EntityKey, this.Model);
		}

		#endregion

		#region IFilterContext members

		/// <summary>
		/// Reuses AppendForceRefresh, so a filter value change emits the same "Do
		/// &lt;RefreshContents event&gt;" line as any other forced refresh.
		/// </summary>
		public void AppendForceRefreshAfterFilterValueChange(StringBuilder sb)
		{
			this.AppendForceRefresh(sb);
		}

		public void AppendForceRefresh(StringBuilder sb)
		{
			sb.AppendLine("Do " + this.GetEventNameFromId("RefreshContents"));
		}

		public string GetSearchEventName()
		{
			return this.GetEventNameFromId("GridSearch") as string;
		}

		public bool ShouldGeneratePreviousValueFilters()
		{
			return false;
		}

		public bool NeedsAutomaticRefreshEmulation()
		{
			// True only when the form object's AUTO_REFRESH property equals "VARS_CHANGE"; any
			// other value, including a missing one, gives false.
			return this.FormDesignerPart.KBObject.GetPropertyValue<string>("AUTO_REFRESH") == "VARS_CHANGE";
		}

		/// <summary>
		/// Emits filter initialization and the filter summary update first, then each content
		/// view's code in child order. For example, with views whose codes are "Grid" and "Cards"
		/// and alternate views present, the output is Do Case, Case &amp;&lt;selector&gt; = "Grid",
		/// the grid's code, Case &amp;&lt;selector&gt; = "Cards", the cards' code, and EndCase.
		/// With no alternate views, each view's code is appended without any Case line.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("RefreshContents")]
		public string GenerateRefreshContentsSubroutine()
		{
			StringBuilder sb = new StringBuilder();
			// GetFiltersNode falls back to a new FiltersNode when no filters child exists, so
			// these two lines always emit code.
			GetFiltersNode().AppendGridRefreshEventInitializationCode(sb);
			GetFiltersNode().AppendUpdateFilterSummaryInvokation(sb);
			bool generate = this.HasAlternateContentViews();
			if (generate)
			{
				sb.AppendLine("Do Case");
			}
			foreach (IGridElementContent contentNode in this.Children.OfType<IGridElementContent>())
			{
				if (generate)
				{
					sb.AppendLine("Case &" + this.GetVariableNameFromId("SelectedContentView") + " = \"" + contentNode.GetCode() + "\"");
				}
				contentNode.AppendOnActiveViewCode(sb);
			}
			if (generate)
			{
				sb.AppendLine("EndCase");
			}

			return sb.ToString();
		}

		public bool ShowConditionProperties()
		{
			return true;
		}

		/// <summary>
		/// Merges the default condition attributes of every child that implements the provider
		/// interface and keeps only the KBObjectReference items. With no such children the list is
		/// empty.
		/// </summary>
		public AttributeReferenceList GetConditionAttributesDefaultList()
		{
			return new AttributeReferenceList(
			this.Children
			.OfType<ICollectionViewDefaultGenericdFilterAttributesProvider>()
			.SelectMany((ICollectionViewDefaultGenericdFilterAttributesProvider cv) => cv.GetConditionAttributesDefaultList())
			.OfType<KBObjectReference>()
			.ToList());
		}

		/// <summary>
		/// Filter conditions come only from the filters node, so this is empty when it has none.
		/// </summary>
		IEnumerable<String> IFilterContext.AllContextConditions
		{
			get
			{
				return this.GetFiltersNode().GetFilterConditions();
			}
		}

		#endregion

		#region Validate data

		/// <summary>
		/// The RWD check runs before the content-view check. Each failure adds one error positioned
		/// at this node and returns false without running base validation.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
			if (webForm == null || webForm.WebFormGenerator != WebFormGenerator_Enum.RWD)
			{
				output.Add(new OutputError(Messages.CollectionViewOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			if (this.GetAvailableContentViewOptions().IsEmpty())
			{
				output.Add(new OutputError(Messages.CollectionViewMustContainContentViews, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return base.InternalValidateData(output);
		}

		#endregion

		#region Method Implementators

		/// <summary>
		/// Yields one private Canvas control per action region of the layout, named
		/// "Actions_{InternalName}_" plus the region made safe for control names.
		/// </summary>
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			return GetLayoutObject().AvailableActionsRegions
				.Select(region => new ControlDefAttribute(ActionsNode.GetInternalNameForActionRegion(region), ControlType_Enum.Canvas, ControlVisibilityType_Enum.Private, "Actions_{InternalName}_" + ActionLayoutHelper.GetControlNameSafeString(region), true));
		}

		#region WebForm Generation

		/// <summary>
		/// Step order matters: controls are renamed first, and the placeholders later steps search
		/// for are kept out of the renaming by the whitelist. Event references, filters, the view
		/// toolbar, content views and actions then edit the same node in turn.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(LayoutObject?.EntityKey, FormDesignerPart.Model);
			// The leading "//" searches the whole layout form content, and the first matching
			// table is used.
			XmlNode gridLayoutDoc = layoutObject.WebFormContent.SelectSingleNode("//table[@controlName=\"GlobalGridTable\"]");
			ReplaceControlNames(gridLayoutDoc);
			UpdateEventReferences(gridLayoutDoc);
			GetFiltersNode().UpdateFiltersAbstractWebForm(gridLayoutDoc, webFormPart);
			UpdateContentViewSwitch(gridLayoutDoc);
			UpdateContentView(webFormPart, gridLayoutDoc);
			GetActionsNode().UpdateActionsAbstractWebForm(webFormPart, gridLayoutDoc, layoutObject);

			// A non-empty Title wraps the grid in a card component; otherwise the edited table's
			// XML is returned as is.
			if (!string.IsNullOrEmpty(Title))
			{
				return CardComponentGeneratorHelper.WrapGridInComponent(gridLayoutDoc, this, Model);
			}
			return gridLayoutDoc.OuterXml;
		}

		private ActionsNode GetActionsNode()
		{
			// Falls back to a new ActionsNode, so callers can use the result without a null check
			// even when no actions child exists.
			return GetChildByType<ActionsNode>() ?? new ActionsNode(this, FormDesignerPart);
		}

		/// <summary>
		/// The fallback FiltersNode has IncludeGenericFilter turned off.
		/// </summary>
		public FiltersNode GetFiltersNode()
		{
			FiltersNode child = GetChildByType<FiltersNode>();
			if (child == null)
			{
				child = new FiltersNode(this);
				child.IncludeGenericFilter = false;
			}

			return child;
		}

		IFiltersComponent IFilterContext.Filters
		{
			get
			{
				return GetFiltersNode();
			}
		}

		private void UpdateContentView(WebFormPart webFormPart, XmlNode gridLayoutDoc)
		{
			// The contents are built in the grid's owner document, so ReplaceNode can insert them
			// in place of each ContentPlaceholder section.
			XmlNode contentViewTHs = this.GetCollectionViewContentsAbstractWebForm(null, gridLayoutDoc.OwnerDocument);
			XPathExpression contentPlaceholderNodes = XPathExpression.Compile("//section[@controlName='ContentPlaceholder']");
			WebFormNode.ReplaceNode(contentPlaceholderNodes, contentViewTHs, gridLayoutDoc);
		}

		/// <summary>
		/// Does nothing when the layout has no ContentViewToolbar text block. An empty toolbar HTML
		/// removes the placeholder.
		/// </summary>
		private void UpdateContentViewSwitch(XmlNode gridLayoutDoc)
		{
			string toolbarExp = "//textblock[@controlName=\"ContentViewToolbar\"]";
			if (gridLayoutDoc.SelectSingleNode(toolbarExp) != null)
			{
				XPathExpression toolbarPlaceholderExp = XPathExpression.Compile(toolbarExp);
				string toolbarHTML = this.GenerateViewSwitchToolbarHtml();
				if (string.IsNullOrEmpty(toolbarHTML))
				{
					WebFormNode.RemoveNode(toolbarPlaceholderExp, gridLayoutDoc);
				}
				else
				{
					XmlDocument toolbarDoc = new XmlDocument();
					// LoadXml needs the toolbar HTML to be well-formed XML with one root element.
					toolbarDoc.LoadXml(toolbarHTML);
					// ImportNode is required because a node from another XmlDocument can't be
					// inserted into this document directly.
					WebFormNode.ReplaceNode(toolbarPlaceholderExp, gridLayoutDoc.OwnerDocument.ImportNode(toolbarDoc.DocumentElement, true), gridLayoutDoc);
				}
			}
		}

		private void ReplaceControlNames(XmlNode gridLayoutDoc)
		{
			// Every placeholder that later steps look up by name is in this list, such as
			// ContentPlaceholder, ContentViewToolbar and FiltersContainer. The entries ending in
			// "_" are prefixes of action container names.
			List<String> whitelist = new List<String>()
			{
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
				"CustomActionsContainer_"
			};
			// InternalName is passed so that renamed controls are tied to this node instance.
			WebFormHelper.ReplaceControlNames(gridLayoutDoc, whitelist, this.InternalName);
		}

		/// <summary>
		/// For each dynamic method id, it sets every onClickEvent equal to that id to the node's
		/// event name. It also replaces the id text wherever it occurs inside any non-empty
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES value, including inside longer text.
		/// </summary>
		private void UpdateEventReferences(XmlNode gridLayoutDoc)
		{
			foreach (string fragmentName in GetDynamicMethods().Select(m => m.InternalId))
			{
				foreach (XmlNode refNode in gridLayoutDoc.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", fragmentName)))
				{
					WebLayoutHelper.SetProperty(refNode, "onClickEvent", this.GetEventNameFromId(fragmentName));
				}
				foreach (XmlNode refNode in gridLayoutDoc.SelectNodes("//*[@PATTERN_ELEMENT_CUSTOM_PROPERTIES!=\"\"]"))
				{
					WebLayoutHelper.SetProperty(refNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", refNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"]?.Value.Replace(fragmentName, this.GetEventNameFromId(fragmentName)));
				}
			}
		}

		#endregion

		#region Other IWebFormGenerator methods

		public bool ContainsEditableForm
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region ICardComponent members
		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("Container");
		}

		#endregion

		/// <summary>
		/// The switch code takes the first content-view child. First throws when there is none,
		/// which the content-view check in validation rules out.
		/// </summary>
		internal void AppendInitializationCodeStartEvent(System.Text.StringBuilder sbStart)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sbStart, this, this.FormDesignerPart);
			if (this.HasAlternateContentViews())
			{
				ICollectionViewExtensions.AddSwitchGridViewCode(this.Children.First(c => c is IGridElementContent) as IGridElementContent, this.ViewSelectorVariableName(), this.GetAvailableContentViewOptions(), sbStart);
			}
		}

		/// <summary>
		/// The refresh event only calls the RefreshContents subroutine, so refresh logic stays in
		/// GenerateRefreshContentsSubroutine.
		/// </summary>
		internal void AppendInitializationCodeRefreshEvent(System.Text.StringBuilder sb)
		{
			sb.AppendLine("Do " + this.GetEventNameFromId("RefreshContents"));
		}

		/// <summary>
		/// Returns an empty collection when there is no layout object, it has no events code, or
		/// its event source is blank. Otherwise methods are added from each basic-layout slot the
		/// filters child asks for, then from the actions child. All of them are renamed through the
		/// same control map.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> ret = new BaseCollection<MethodDefAttribute>();
			if (GetLayoutObject()?.HasEventsCode ?? false)
			{
				String mainEventSource = GetLayoutObject().EventSource;
				if (!String.IsNullOrEmpty(mainEventSource.Trim()))
				{
					Dictionary<String, String> controlMap = GetMainLayoutControlMap();
					foreach (String region in GetChildByType<FiltersNode>()?.GetBasicLayoutSlotsToBeProcessed() ?? System.Linq.Enumerable.Empty<String>())
					{
						LayoutObjectEventsHelper.AddMethodsFromLayoutSource(CollectionViewNode.LAYOUT_INTERNALNAME_PREFIX, LayoutConditionalSlotHelper.GetSlotContent(region, mainEventSource), controlMap, ret);
					}
					GetChildByType<ActionsNode>()?.AddMethodsFromLayoutSource(ret, CollectionViewNode.LAYOUT_INTERNALNAME_PREFIX, mainEventSource, controlMap);
				}
			}
			return ret;
		}

		/// <summary>
		/// Each pass selects the first element whose controlName doesn't occur in the joined
		/// excluded names, maps it to "LayoutDefined_&lt;name&gt;_&lt;InternalName&gt;" and
		/// excludes it. For example, with controls Header and Title, pass one maps Header, pass two
		/// maps Title, and pass three finds nothing and stops. Because contains() tests the joined
		/// string, a name that is a substring of it, such as "Filters" inside "FiltersContainer",
		/// is skipped too.
		/// </summary>
		private Dictionary<String, String> GetMainLayoutControlMap()
		{
			XmlDocument mainLayoutDocument = GetLayoutObject().WebFormContent;
			List<String> excludedLayoutRegions = new List<String>() { "FiltersContainer" }; //Never copy the filters container because collection views can have their own copy
			Dictionary<String, String> ret = new Dictionary<String, String>();
			bool keepSearching = true;
			while (keepSearching)
			{
				keepSearching = false;
				String mainLayoutXPath = String.Format("//*[@controlName and not(contains('{0}', @controlName))]", String.Join("", excludedLayoutRegions.ToArray()));
				XmlNode mainLayoutNode = mainLayoutDocument.SelectSingleNode(mainLayoutXPath);
				if (mainLayoutNode != null)
				{
					keepSearching = true;
					String mainLayoutControlName = mainLayoutNode.Attributes["controlName"].Value;
					ret[mainLayoutControlName] = "LayoutDefined_" + mainLayoutControlName + "_" + this.InternalName;
					excludedLayoutRegions.Add(mainLayoutControlName);
				}
			}
			// Action region entries are written last and point at this node's dynamic action
			// canvases, so they win over any same-named entry from the loop.
			foreach (String actionRegion in GetLayoutObject().AvailableActionsRegions)
			{
				ret[ActionLayoutHelper.GetLayoutControlNameForRegion(actionRegion)] = GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion(actionRegion));
			}
			return ret;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Appends nothing when the layout has no events code or no Event method named methodId.
		/// Filter code comes first, then the region slot of that method for each action region that
		/// has positioned actions, renamed through the control map.
		/// </summary>
		internal void AppendGridEventCodeFromLayout(StringBuilder sb, String methodId)
		{
			if (!GetLayoutObject().HasEventsCode)
			{
				return;
			}

			MethodCode layoutMethodCode = (from codeFragment in CodeFragment.GetParsedEventLines(GetLayoutObject().Layout.Parts.Get<EventsPart>().Source).OfType<MethodCode>() where codeFragment.Name == methodId && codeFragment.Type == MethodType_Enum.Event select codeFragment).FirstOrDefault();
			if (layoutMethodCode == null)
			{
				return;
			}

			Dictionary<String, String> controlMap = this.GetMainLayoutControlMap();
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null)
			{
				filtersNode.AppendFilterEventCodeFromLayout(sb, layoutMethodCode, controlMap);
			}

			ActionsNode actionsNode = GetActionsNode();
			foreach (string region in GetLayoutObject().AvailableActionsRegions)
			{
				if (actionsNode.GetActionsWithPosition(region).Any())
				{
					string layoutMethodSource = LayoutConditionalSlotHelper.GetSlotContent(ActionLayoutHelper.GetSlotNameForRegion(region), layoutMethodCode.ToString());
					sb.AppendLine(Jalnora.SELDAZO.Common.LayoutObject.GetMappedSourceFromLayout(layoutMethodSource, controlMap));
				}
			}
		}

		/// <summary>
		/// First checks whether the id is a region visibility method. Otherwise, for an id of the
		/// form "&lt;prefix&gt;:Name" it looks up the layout method named Name and returns its
		/// source mapped to this node's control names. If nothing matches, null is returned.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string targetLayoutRegion = GetLayoutObject().LayoutRegionsWithContainer.FirstOrDefault(r => ActionsNode.GetRegionVisibilityUpdateMethodInternalName(r) == method.InternalId);
			if (targetLayoutRegion != null)
			{
				return this.GetActionsNode().GenerateRegionVisibilityMethod(targetLayoutRegion, this.GetMainLayoutControlMap());
			}

			if (method.InternalId.Split(':')[0] == CollectionViewNode.LAYOUT_INTERNALNAME_PREFIX)
			{
				MethodCode methodCode = CodeFragment.GetParsedEventLines(GetLayoutObject().Layout.Parts.Get<EventsPart>().Source).Where(m => m is MethodCode && (m as MethodCode).Name == method.InternalId.Split(':')[1]).FirstOrDefault() as MethodCode;
				// If no layout method has that name, a null source is passed to the mapping.
				return Jalnora.SELDAZO.Common.LayoutObject.GetMappedSourceFromLayout(methodCode?.Source, this.GetMainLayoutControlMap());
			}

			return null;
		}

		/// <summary>
		/// No variable definitions are declared; the selector variable is produced by the
		/// VariablesPart overload.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			return System.Linq.Enumerable.Empty<VariableDefinition>();
		}

		/// <summary>
		/// Yields the selector variable, a VARCHAR of length 100 under the SelectedContentView id,
		/// only when HasAlternateContentViews is true. Otherwise it yields nothing. Being an
		/// iterator, it runs only when enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.HasAlternateContentViews())
			{
				Variable contentViewSelectorVar = LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				contentViewSelectorVar.Type = eDBType.VARCHAR;
				contentViewSelectorVar.Length = 100;
				yield return new FormVariable(contentViewSelectorVar, "SelectedContentView");
			}
		}

		public string GetControlNameForActionRegion(string region)
		{
			return this.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion(region));
		}

		public string GetContentsContainerControlName()
		{
			return this.GetControlNameFromId("ContentsContainer");
		}

		string ICollectionView.GetViewSwitchToolbarControlName()
		{
			return this.GetControlNameFromId("ViewSwitchToolbar");
		}

		public string ViewSelectorVariableName()
		{
			return this.GetVariableNameFromId("SelectedContentView");
		}

		/// <summary>
		/// Child order is kept, and it also sets the order of the Case branches in RefreshContents.
		/// </summary>
		public IEnumerable<IGridElementContent> GetAvailableContentViewOptions()
		{
			return this.Children.OfType<IGridElementContent>();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 22534;
		}

	}
}
