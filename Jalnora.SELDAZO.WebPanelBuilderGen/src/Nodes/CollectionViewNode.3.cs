/*
 * Builds a collection-view node for the web panel designer. Its main output is an abstract web
 * form and its event code. GetAbstractWebForm takes the layout object's GlobalGridTable and runs
 * these steps in order: rename its controls, rewrite event references, fill in filters, fill in
 * the view switcher, fill in the content placeholder and fill in actions. It then wraps the table
 * in a card component when a title is set. Dynamic methods and their bodies come from the layout's
 * event source, with control names mapped by GetMainLayoutControlMap. When more than one content
 * view exists, the SelectedContentView variable chooses which child's code runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UI.PropertiesDesigner.UITypeEditors;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Names in these definitions are templates, so an InternalName of "Orders" turns
	/// "{InternalName}_Container" into "Orders_Container".
	/// </summary>
	[NodeDefinition("CollectionView", true, "AdvancedFilters", InternalNameDescription = "Control Name", Description = "Collection view", CaptionProperties = "InternalName")]
	[MethodDef("RefreshContents", MethodType_Enum.Private, MethodVisibilityType_Enum.NotDeclared, "'RefreshContents({InternalName})'", true)]
	[MethodDef("GridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.NotDeclared, "'Search({InternalName})'", true)]
	[VariableDef("SelectedContentView", VariableVisibilityType_Enum.Private, "SelectedContentView_{InternalName}", true)]
	[ControlDef("ContentsContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.NotDeclared, "{InternalName}_ContentsContainer", true)]
	[ControlDef("Container", ControlType_Enum.Container, ControlVisibilityType_Enum.NotDeclared, "{InternalName}_Container", true)]
	[ControlDef("ViewSwitchToolbar", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotDeclared, "{InternalName}_ViewSwitchToolbar", true)]
	internal class CollectionViewNode : BaseDesignerNode, Jalnora.SELDAZO.Common.IFilterContext, ICardComponent, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IActionsWithLayoutContainer, IDynamicControlsGenerator, Jalnora.SELDAZO.Common.ICollectionView
	{
	public override string InternalCaption { get { return InternalName; } }

	/// <summary>
	/// Title, icon and collapse settings are not stored in fields. Each is read and written through
	/// its property-definition instance on this node's Attributes.
	/// </summary>
	public string Title
	{
		get { return CollectionView.TitleProperty.Instance.GetValue(Attributes); }
		set { CollectionView.TitleProperty.Instance.SetValue(Attributes, value); }
		
	}

	public Jalnora.Architecture.Common.Objects.KBObjectReference IconImage
	{
		get { return CollectionView.IconProperty.Instance.GetValue(Attributes); }
		set { CollectionView.IconProperty.Instance.SetValue(Attributes, value); }
		
	}

	public bool Collapsible
	{
		get { return CollectionView.CollapsibleProperty.Instance.GetValue(Attributes); }
		set { CollectionView.CollapsibleProperty.Instance.SetValue(Attributes, value); }
		
	}

	public bool StartCollapsed
	{
		get { return CollectionView.StartCollapsedProperty.Instance.GetValue(Attributes); }
		set { CollectionView.StartCollapsedProperty.Instance.SetValue(Attributes, value); }
		
	}

	public Jalnora.Architecture.Common.Objects.KBObjectReference LayoutObject
	{
		// The getter reads through a cast to Property<SELDAZOObjectReference>, while the setter
		// calls the instance directly.
		get { return ((Property<LanviRa.Utils.PropertiesDefinition.SELDAZOObjectReference>)Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView.LayoutReferenceProperty.Instance).GetValue(this.Attributes); }
		set { Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView.LayoutReferenceProperty.Instance.SetValue(this.Attributes, value); }
		
	}

	public LayoutObject GetLayoutObject()
	{
		// With no layout reference set, a null key goes to the cache. Most generation methods here
		// call GetLayoutObject again instead of keeping the result.
		Jalnora.Architecture.Common.Objects.KBObjectReference layoutReference = LayoutObject;
		return LayoutObjectCache.GetLayoutObject(layoutReference == null ? null : layoutReference.EntityKey, Model);
	}

	public void AppendForceRefreshAfterFilterValueChange(StringBuilder sb)
	{
		// Appends a call to the generated RefreshContents subroutine, so a changed filter value
		// reloads the contents.
		sb.AppendLine("Do " + GetEventNameFromId("RefreshContents"));
	}
	
	public bool ShowBorders { get { return true; } }
	
	public string GetSearchEventName()
	{
		return GetEventNameFromId("GridSearch");
	}
	

	public bool ShouldGeneratePreviousValueFilters()
	{
		return false;
	}
	public bool NeedsAutomaticRefreshEmulation()
	{
		// This is true only when the form object's AUTO_REFRESH property is exactly "VARS_CHANGE".
		return FormDesignerPart.KBObject.GetPropertyValue<string>("AUTO_REFRESH") == "VARS_CHANGE";
	}

	/// <summary>
	/// Builds the RefreshContents subroutine: grid refresh setup and the filter summary update come
	/// first, then each content child's active-view code. With alternate views, say children coded
	/// "Grid" and "Cards", the children's code is wrapped in Do Case, with one Case comparing the
	/// selector variable to "Grid" and one to "Cards", closed by EndCase.
	/// </summary>
	[BaseDesignerNodeMethodImplementer("RefreshContents")]
	public string GenerateRefreshContentsSubroutine()
	{
		StringBuilder sb = new StringBuilder();
		// GetFiltersNode returns a new FiltersNode each time no filters child exists, so the two
		// calls may act on separate instances.
		GetFiltersNode().AppendGridRefreshEventInitializationCode(sb);
		GetFiltersNode().AppendUpdateFilterSummaryInvokation(sb);
		var hasAlternateContentViews = (this as ICollectionView).HasAlternateContentViews();
		if (hasAlternateContentViews)
		{
			sb.AppendLine("Do Case");
		}
		foreach (IGridElementContent content in Children.OfType<IGridElementContent>())
		{
			if (hasAlternateContentViews)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("SelectedContentView") + " = \"" + content.GetCode() + "\"");
			}
			content.AppendOnActiveViewCode(sb);
		}
		if (hasAlternateContentViews)
		{
			sb.AppendLine("EndCase");
		}
		return sb.ToString();

	}


	
	
	public bool ShowConditionProperties()
	{ return true; }

	public AttributeReferenceList GetConditionAttributesDefaultList()
	{
		// Flattens the default attribute lists of every child that provides them, and keeps only
		// KBObjectReference entries.
		return new AttributeReferenceList(Children.OfType<ICollectionViewDefaultGenericdFilterAttributesProvider>()
							.SelectMany(cv => cv.GetConditionAttributesDefaultList()).OfType<KBObjectReference>().ToList<KBObjectReference>());
	}

	/// <summary>
	/// Filter conditions always come from GetFiltersNode, including its fallback node when no
	/// filters child exists.
	/// </summary>
	IEnumerable<string> Jalnora.SELDAZO.Common.IFilterContext.AllContextConditions { get { return ((Jalnora.SELDAZO.Common.IFiltersComponent)GetFiltersNode()).GetFilterConditions();}}
	

	
	protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
	{
		WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;

		// The form check comes first: a root that is not a WebFormNode, or a generator other than
		// GeneXus17, stops validation with a warning before the content check.
		if ((webForm == null) || (webForm.WebFormGenerator != WebFormInterface.WebFormVersion.GeneXus17))
		{
			output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.CollectionViewOnlyAvailableInRWD, Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
			return false;
		}

		// A node with no IGridElementContent children is rejected here. The base validation runs
		// only after both checks pass.
		if (this.GetAvailableContentViewOptions().IsEmpty())
		{
			output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.CollectionViewMustContainContentViews, Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
			return false;
		}

		return base.InternalValidateData(output);
	}

	public IEnumerable<ControlDefAttribute> GetDynamicControls()
	{
		// Declares one container control per action region of the layout, named
		// "Actions_{InternalName}_" plus the region made safe for control names.
		return GetLayoutObject().AvailableActionsRegions.Select(region => new ControlDefAttribute(ActionsNode.GetInternalNameForActionRegion(region), ControlType_Enum.Container, ControlVisibilityType_Enum.NotDeclared, "Actions_{InternalName}_" + Jalnora.SELDAZO.Common.BasicLayout.ActionLayoutHelper.GetControlNameSafeString(region), true));
	}

	public string GetAbstractWebForm(WebFormPart webFormPart)
	{
		var layoutObject = LayoutObjectCache.GetLayoutObject(LayoutObject == null ? null : LayoutObject.EntityKey, FormDesignerPart.Model);
		XmlNode gridLayoutDoc = layoutObject.WebFormContent.SelectSingleNode("//table[@controlName=\"GlobalGridTable\"]");
		// Control names are replaced first. ContentPlaceholder and ContentViewToolbar are on the
		// exclusion list, so the later XPath lookups can still find them by their layout names.
		ReplaceControlNames(gridLayoutDoc);
		UpdateEventReferences(gridLayoutDoc);
		GetFiltersNode().UpdateFiltersAbstractWebForm(gridLayoutDoc, webFormPart);
		UpdateContentViewSwitch(gridLayoutDoc);
		UpdateContentView(webFormPart, gridLayoutDoc);
		GetActionsNode().UpdateActionsAbstractWebForm(webFormPart, gridLayoutDoc, layoutObject);

		// A null or empty Title returns the bare table XML, and any other title has the helper
		// wrap the table in a card component.
		return (string.IsNullOrEmpty(Title)) ? gridLayoutDoc.OuterXml :
			CardComponentGeneratorHelper.WrapGridInComponent(gridLayoutDoc, this, Model);
	}

	private ActionsNode GetActionsNode()
	{
		// If no ActionsNode child exists, a new one is created for this node and form part, and it
		// is not kept.
		return GetChildByType<ActionsNode>() ?? new ActionsNode(this, FormDesignerPart);
	}

	public FiltersNode GetFiltersNode()
	{
		FiltersNode flt = GetChildByType<FiltersNode>();
		if (flt == null)
		{
			// The fallback filters node turns off the generic filter. A FiltersNode found among
			// the children keeps its own setting.
			flt = new FiltersNode(this);
			flt.IncludeGenericFilter = false;
		}
		return flt;
	}

	Jalnora.SELDAZO.Common.IFiltersComponent Jalnora.SELDAZO.Common.IFilterContext.Filters
	{
		get { return GetFiltersNode(); }
	}



	private void UpdateContentView(WebFormPart webFormPart, XmlNode gridLayoutDoc)
	{
		// The contents are built in the grid's own owner document, so the returned node can
		// replace the section without being imported.
		XmlNode node = (this as ICollectionView).GetCollectionViewContentsAbstractWebForm(null, gridLayoutDoc.OwnerDocument);
		XPathExpression compiledExpression = XPathExpression.Compile("//section[@controlName='ContentPlaceholder']");

		WebFormNode.ReplaceNode(compiledExpression, node, gridLayoutDoc);
		
	}
	
	private void UpdateContentViewSwitch(XmlNode gridLayoutDoc)
	{
		var xpath = "//textblock[@controlName=\"ContentViewToolbar\"]";

		// Returns early if the layout has no view-switch toolbar textblock.
		if (gridLayoutDoc.SelectSingleNode(xpath) == null) { return; }

		XPathExpression compiledExpression = XPathExpression.Compile(xpath);

		String html = ((ICollectionView)this).GenerateViewSwitchToolbarHtml();
		
		// An empty or null toolbar HTML removes the placeholder textblock instead of leaving it in
		// the form.
		if (String.IsNullOrEmpty(html))
		{
			WebFormNode.RemoveNode(compiledExpression, gridLayoutDoc);
			return;
		}
		XmlDocument viewSwithcerToolbarDocument = new XmlDocument();
		// LoadXml parses the HTML as XML, so the generated markup must be well-formed or an
		// XmlException is thrown.
		viewSwithcerToolbarDocument.LoadXml(html);

		// The node comes from a separate XmlDocument, so it is imported into the grid's owner
		// document before the replace.
		WebFormNode.ReplaceNode(compiledExpression, gridLayoutDoc.OwnerDocument.ImportNode(viewSwithcerToolbarDocument.DocumentElement, true), gridLayoutDoc); // View Switcher
	}

	private void ReplaceControlNames(XmlNode gridLayoutDoc)
	{
		// These names are left out of the rename with InternalName, so the built-in placeholders
		// that later steps and helpers look for keep their layout names.
		var builtInControlNamesWrongMatchingExclusionList = new List<string>
		{
			"ContentPlaceholder", "FiltersContainer", "ContentViewToolbar", "ActionsContainer", "ActionsRightContainer", "FiltersContainer_OnlyDetailed", "FiltersContainer_Combined", "GridActionsLeft", "GridActionsRight", "BottomActionsContainer", "LeftActionsContainer", "TopActionsContainer", "RightActionsContainer", "GridActionsRightContainer", "GridActionsLeftContainer", "DownloadsActionsSectionContainer", "BottomActions", "LeftActions", "TopActions", "RightActions", "DownloadsActionsSection", "CustomActions_", "CustomActionsContainer_" };
		
		WebFormHelper.ReplaceControlNames(gridLayoutDoc, builtInControlNamesWrongMatchingExclusionList, InternalName);
	}


	private void UpdateEventReferences(XmlNode gridLayoutDoc)
	{
		// Change onclickevent to webcomponent rendered onclickevent name in all nodes and child nodes.

		foreach (string methodName in GetDynamicMethods().Select(m => m.InternalId))
		{
			// Each onClickEvent that exactly equals a dynamic method's internal id is pointed at
			// that method's generated event name.
			foreach (XmlNode node in gridLayoutDoc.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", methodName)))
			{
				node.SetProperty("onClickEvent", GetEventNameFromId(methodName));
			}

			// The XPath comparison with "" matches only nodes that carry this attribute with a
			// non-empty value. The value is changed by plain substring replacement of the method
			// id.
			foreach (XmlNode node in gridLayoutDoc.SelectNodes("//*[@PATTERN_ELEMENT_CUSTOM_PROPERTIES!=\"\"]"))
			{
				XmlNode attrib = node.Attributes.GetNamedItem("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
				string value = attrib?.Value.Replace(methodName, GetEventNameFromId(methodName));
				node.SetProperty("PATTERN_ELEMENT_CUSTOM_PROPERTIES", value);
			}
		}
	}

	/* IWebPattern */

	public bool ContainsEditableForm
	{
		get { return false; }
	}

	/* IWebFormComponent */
	public string ControlResponsiveTable_ContainerNode()
	{
		// The responsive table's container is the control declared with id "Container".
		return GetControlNameFromId("Container");
	}

	#region Pre/Post event generation
	internal void AppendInitializationCodeStartEvent(StringBuilder sbStart)
	{
		// Card initialization comes first. The view-switch code follows only when there are
		// alternate views, and it passes the first IGridElementContent child along with the full
		// option list.
		CardComponentGeneratorHelper.AppendInitializationCode(sbStart, this, FormDesignerPart);
		if ((this as ICollectionView).HasAlternateContentViews())
		{
			Jalnora.SELDAZO.Common.ICollectionViewExtensions.AddSwitchGridViewCode(Children.First(c => c is IGridElementContent) as IGridElementContent, ViewSelectorVariableName(), GetAvailableContentViewOptions(), sbStart);
		}
		
	}

	internal void AppendInitializationCodeRefreshEvent(StringBuilder sb)
	{
		sb.AppendLine("Do " + GetEventNameFromId("RefreshContents"));
	}

	#endregion

	/* IDynamicMethodsGenerator */

	public ICollection<MethodDefAttribute> GetDynamicMethods()
	{
		// Returns an empty list when there is no layout, when the layout has no events code, or
		// when its event source is only whitespace.
		ICollection<MethodDefAttribute> list = new BaseCollection<MethodDefAttribute>();

		LayoutObject layout = this.GetLayoutObject();

		if (layout?.HasEventsCode ?? false)
		{
			// Collection of methods from layout events:
			string layoutEventSource = GetLayoutObject().EventSource;
			if (!string.IsNullOrEmpty(layoutEventSource.Trim()))
			{
				Dictionary<string, string> mainlayoutControlMap = GetMainLayoutControlMap();

				// Methods from filter slots
				foreach (string layoutSlot in GetChildByType<FiltersNode>()?.GetBasicLayoutSlotsToBeProcessed() ?? System.Linq.Enumerable.Empty<string>())
				{
					Jalnora.SELDAZO.Common.BasicLayout.LayoutObjectEventsHelper.AddMethodsFromLayoutSource(
						LAYOUT_INTERNALNAME_PREFIX,
						Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.GetSlotContent(layoutSlot, layoutEventSource),
						mainlayoutControlMap,
						list);
				}

				// Methods from actions section
				GetChildByType<ActionsNode>()?.AddMethodsFromLayoutSource(
					list,
					LAYOUT_INTERNALNAME_PREFIX,
					layoutEventSource,
					mainlayoutControlMap						
				);
			}
		}


		return list;
	}

	/// <summary>
	/// For layout objects support, as the prefix works as control naming within 
	/// the new layout content this method creates a basic mapping using every control with controlName personalized attribute.
	/// </summary>
	/// <returns>A dictionary containing the source layout controlName as key and  the layout defined name for controls as value.</returns>
	private Dictionary<string, string> GetMainLayoutControlMap()
	{
		XmlDocument layoutDoc = this.GetLayoutObject().WebFormContent;
		// FiltersContainer starts in the seen list, so it never gets a mapping.
		List<string> checkNames = new List<string>() { "FiltersContainer" };
		Dictionary<string, string> map = new Dictionary<string, string>();
		bool firstInS = true;
		// Each pass takes the first element whose controlName is not found inside the concatenated
		// seen names, maps it, and adds its name to the list. The loop ends after the first pass
		// that finds nothing.
		while (firstInS)
		{
			firstInS = false;
			// The check is a substring test on one joined string, so a name that occurs inside it,
			// such as "Filters" inside "FiltersContainer", counts as already seen.
			string xpath = string.Format("//*[@controlName and not(contains('{0}', @controlName))]", string.Join("", checkNames.ToArray()));
			XmlNode node = layoutDoc.SelectSingleNode(xpath);
			if (node != null)
			{
				firstInS = true;
				string name = node.Attributes["controlName"].Value;
				// With InternalName "Orders", a layout control "Grid1" maps to
				// "LayoutDefined_Grid1_Orders".
				map[name] = "LayoutDefined_" + name + "_" + this.InternalName;
				checkNames.Add(name);
			}
		}

		// We have a special case for layouts that support multiple actions regions:
		// We have to add here the mapping from the regionX:ContainerControlName of layout 
		// to the region control name in the GX DOM object:
		foreach (string region in this.GetLayoutObject().AvailableActionsRegions)
		{
			map[Jalnora.SELDAZO.Common.BasicLayout.ActionLayoutHelper.GetLayoutControlNameForRegion(region)] =
				this.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion(region));
		}

		return map;
	}
  

	/* IMethodsGenerator */

	public string GetMethodParameters(MethodDefAttribute method)
	{
		// No generated method gets parameters from this node, and user parameters are never kept.
		return null;
	}

	public bool KeepUserParameters(MethodDefAttribute method)
	{
		return false;
	}

	internal void AppendGridEventCodeFromLayout(StringBuilder sb, string methodId)
	{
		// Nothing is appended when the layout has no events code or has no event whose name equals
		// methodId.
		if (!this.GetLayoutObject().HasEventsCode)
		{
			return;
		}

		MethodCode eventCode = CodeFragment.GetParsedEventLines(this.GetLayoutObject().Layout
			.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>()
			.Source).OfType<MethodCode>()
			.FirstOrDefault(f => f.Name == methodId && f.Type == MethodType_Enum.Event);
		if (eventCode == null)
		{
			return;
		}

		Dictionary<string, string> mainlayoutControlMap = GetMainLayoutControlMap();

		// The filters' part of the event is appended only when a filters child exists. Unlike the
		// filters step, the actions step below uses the fallback ActionsNode.
		FiltersNode filtersNode = GetChildByType<FiltersNode>();
		if (filtersNode != null)
		{
			filtersNode.AppendFilterEventCodeFromLayout(sb, eventCode, mainlayoutControlMap);
		}

		ActionsNode actionsNode = GetActionsNode();
		foreach (string region in this.GetLayoutObject().AvailableActionsRegions)
		{
			// We have to check the layout's logic for actions with position "layout"
			if (actionsNode.GetActionsWithPosition(region).Any())
			{
				string slotId = Jalnora.SELDAZO.Common.BasicLayout.ActionLayoutHelper.GetSlotNameForRegion(region);
				string layoutCode = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.GetSlotContent(slotId, eventCode.ToString());
				sb.AppendLine(Jalnora.SELDAZO.Common.LayoutObject.GetMappedSourceFromLayout(layoutCode, mainlayoutControlMap));
			}
		}
	}
	public override string GetMethod(MethodDefAttribute method)
	{
		// Region visibility methods are matched first: the first region that has a container and
		// whose visibility method name equals the method's internal id gets its method generated.
		string options = GetLayoutObject().LayoutRegionsWithContainer.FirstOrDefault(
			r => ActionsNode.GetRegionVisibilityUpdateMethodInternalName(r) == method.InternalId);
		if (options != null)
		{
			return this.GetActionsNode().GenerateRegionVisibilityMethod(options, GetMainLayoutControlMap());
		}

		// An internal id such as "<prefix>:Refresh" looks up the layout event named "Refresh". Any
		// text after a second colon is ignored, and ids that match neither case return null.
		if (method.InternalId.Split(':')[0] == LAYOUT_INTERNALNAME_PREFIX)
		{
			// Search the event code from the layout:
			MethodCode eventCode = CodeFragment.GetParsedEventLines(this.GetLayoutObject().Layout
				.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>()
				.Source).FirstOrDefault(m => m is MethodCode && (m as MethodCode).Name == method.InternalId.Split(':')[1]) as MethodCode;
			// If no event has that name, a null source is passed to the mapper.
			return Jalnora.SELDAZO.Common.LayoutObject.GetMappedSourceFromLayout(
				eventCode?.Source,
				GetMainLayoutControlMap());
		}
		return null;

	}
	#region IVariablesDefinitionGenerator
	public IEnumerable<VariableDefinition> GetVariables()
	{
		// This node adds no variable definitions of its own.
		return System.Linq.Enumerable.Empty<VariableDefinition>();
	}

	#endregion

	#region IVariablesGenerator
	public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
	{
		// Yields the SelectedContentView variable only when there are alternate content views, as
		// VARCHAR(100). The iterator runs this check only when enumerated.
		if (this.HasAlternateContentViews())
		{
			Jalnora.Genexus.Common.Variable viewSwitchVariable = new Jalnora.Genexus.Common.Variable(varPart).SetDefaultDescription();
			viewSwitchVariable.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
			viewSwitchVariable.Length = 100;

			yield return new FormVariable(viewSwitchVariable, "SelectedContentView");
		}
	}
	#endregion

	#region IActionsLayoutCapable and IActionsWithLayoutContainer implementation
	public string GetControlNameForActionRegion(string region)
	{
		// This name matches the container control declared in GetDynamicControls for the same
		// region.
		return GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion(region));
	}
	#endregion
	#region IFilterLayoutCapable implementation
	public string GetContentsContainerControlName()
	{
		return GetControlNameFromId("ContentsContainer");
	}

	#endregion
	
	#region ICollectionView implementation

	string ICollectionView.GetViewSwitchToolbarControlName()
	{
		// Resolves the control declared with id "ViewSwitchToolbar".
		return GetControlNameFromId("ViewSwitchToolbar");
	}

	public string ViewSelectorVariableName()
	{
		// This is the same variable that the refresh subroutine compares in its Case lines.
		return GetVariableNameFromId("SelectedContentView");
	}

	public IEnumerable<IGridElementContent> GetAvailableContentViewOptions()
	{
		// Every IGridElementContent child counts as a content view option, in child order.
		return this.Children.OfType<IGridElementContent>();
	}
	#endregion


	public override int GetHelpPageId()
	{
		return 22534;
	}
	}
}
