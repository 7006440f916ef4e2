/*
 * A designer node that holds a grid's columns in a web panel designer. It stores paging,
 * scrolling, column selection, reordering, frozen-title, conditional-row-class and row-detail web
 * component settings as node properties. It decides which child node kinds may be added under the
 * parent grid and can fill itself with column nodes inferred from attributes. During generation,
 * its web form and abstract web form are built by joining each generator child's output in child
 * order. It also emits event code for switching to the grid view and expanding a row detail.
 * Control and variable names come from the ids declared in its class attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.GridRowDetailComponent;
using Artech.Genexus.Common;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using Messages = LanviRa.Resources.Messages;
using FreezeColumnTitlesProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.FreezeColumnTitlesProperty;
using AllowRuntimeColumnReorderProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.AllowRuntimeColumnReorderProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// These declare the design-time controls, the two events and the expand variable by id; later
	/// code resolves names from those ids through GetControlNameFromId and GetVariableNameFromId.
	/// Each name pattern embeds {InternalName}, so the generated names follow this node's internal
	/// name.
	/// </summary>
	[ControlDef("RowDetailSection", ControlType_Enum.Table, ControlVisibilityType_Enum.DesignTime, "{InternalName}_RowDetailSection", false)]
	[ControlDef("RowDetailWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.DesignTime, "{InternalName}_RowDetailWebComponent", false)]
	[MethodDef("RowDetailExpand", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&K2BT_RowDetailExpand_{InternalName}.Click", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("K2BT_RowDetailExpand", VariableVisibilityType_Enum.Private, "K2BT_RowDetailExpand_{InternalName}", true)]
	[IconDef("GridColumns")]
	[ChildDefinition(typeof(VariableNode), true, true), ChildDefinition(typeof(SDTVariableNode), true, true), ChildDefinition(typeof(AttributeNode), true, true), ChildDefinition(typeof(ActionNode), true, true), ChildDefinition(typeof(ActionGroupNode), true, true)]
	[NodeDefinition("Columns", false, "GridColumns", InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty,
			IGetAvailableConditionalColumnClasses, IVariablesDefinitionGenerator, IVariablesGenerator, IMethodsGenerator,
			IStandardGridContent, IGridElementContent, IRowDetailWebComponentContainer
	{
		/// <summary>
		/// Convenience constructor that reuses the parent node's FormDesignerPart.
		/// </summary>
		public GridColumnsNode(BaseDesignerNode parentNode) :
			this(parentNode, parentNode.FormDesignerPart)
		{
		}

		public GridColumnsNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}

		/// <summary>
		/// Its default comes from GetDefaultValue and its visibility from IsVisibleProperty; both
		/// delegate the four paging properties (Page, PagingMode, ScrollBar, PageOptions) to
		/// ContentPagePropertiesBasicFunctions.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver(""), NodePropertyDefinition, Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("Page"), NodePropertyDefinition]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("PagingMode"), NodePropertyDefinition]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("Page:PagingMode"), NodePropertyDefinition]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}
		[BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// This property and the next three that use definition singletons read and write the
		/// node's Attributes directly. GetDefaultValue has no case for them, so their defaults come
		/// from those definition classes.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
			set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
		}
		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public   FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes) ;}
			set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
		}


		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
			set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value) ;}
		}
		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		[NodePropertyDefinition(Definition=typeof(RowDetailWebComponentProperty))]
		public KBObjectReference DetailWebComponent
		{
			get { return RowDetailWebComponentProperty.Instance.GetValue(Attributes); }
			set { RowDetailWebComponentProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(RowDetailWebComponentParametersProperty))]
		public ObjectParametersType DetailWebComponentParameters
		{
			get { return RowDetailWebComponentParametersProperty.Instance.GetValue(Attributes); }
			set { RowDetailWebComponentParametersProperty.Instance.SetValue(Attributes, value); }
		}
		/// <summary>
		/// Yields null when the parent is not a BaseGridNode. IsVisibleProperty dereferences the
		/// result, so it requires a grid parent.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}

		/// <summary>
		/// Returns true only when it supplied a default. AllowRuntimeColumnSelection takes the
		/// model-wide designer setting, and the four paging properties are delegated. Any other
		/// name reaches the default branch with value still null, so it returns false and the
		/// caller keeps its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
					return true;
				case nameof(Page):
				case nameof(PageOptions):
				case nameof(PagingMode):
				case nameof(ScrollBar):
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					return value != null;
			}
		}

		/// <summary>
		/// Each property above that carries a visible resolver has a case here; any other name
		/// throws. A new property with a visible resolver therefore needs its own case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(Page):
				case nameof(PageOptions):
				case nameof(PagingMode):
				case nameof(ScrollBar):
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case nameof(AllowRuntimeColumnSelection):
					// Column selection is shown when the parent grid generates grid settings, or
					// when the root form uses the Bootstrap generator. The root element is assumed
					// to be a WebFormNode.
					return (GetParentBaseGridNode().GenerateGridSettings) 
									|| (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator) == WebFormGenerators_Enum.Bootstrap);
				default:
					throw new WebPanelDesignerException(string.Format (Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Enabled only when the grid is not infinite-scrolling inside its own scroll bar and the
		/// root form uses the Original generator. For example, InfiniteScrolling with
		/// ScrollBar.Grid gives false whatever the generator is.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty() {
			return !HasInfiniteScrollInGrid() && 
				((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Original);
		}

		/// <summary>
		/// Both conditions must hold: InfiniteScrolling with any ScrollBar value other than Grid
		/// returns false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}

		public override string ImageName
		{
			get { return "GridColumns"; }
		}

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry. For example, "Red, Green
			// ,Blue" gives Red, Green and Blue; a trailing comma leaves an empty entry.
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		public IFilterContext GetFilterContext()
		{
			// Null when the parent grid does not implement IFilterContext.
			return this.Parent as IFilterContext;
		}

		/// <summary>
		/// This narrows the child kinds listed in the ChildDefinition attributes. Under a
		/// MultipleSelectionNode grandparent, only actions, action groups and variables may be
		/// added. Otherwise the column kind depends on the parent grid: SDT variable nodes when it
		/// has an SDT or BC, attribute nodes when it does not, followed by variables and actions.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if ((Parent.Parent != null) && (Parent.Parent is MultipleSelectionNode))
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// In this branch the parent must be a GridNode; the `as` cast is dereferenced
				// without a check.
				if ((Parent as GridNode).SdtOrBC != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);

				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
			}
		}

		// Internal Methods
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, GridFieldsType fieldsType)
		{
			// A null or empty list adds nothing. Otherwise each candidate is handled in list
			// order, though attribute mode can skip some.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (var att in candidateAttributes)
				{
					AddAttribute(att, fieldsType);
				}
			}
		}

		/// <summary>
		/// The fields type picks the node kind. A variable node copies the candidate's BasedOn. An
		/// SDT variable node is bound to the struct field named like the candidate. An attribute
		/// node references the candidate's object key. Visibility comes from the candidate's
		/// VisibleDefault in all three cases.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, GridFieldsType fieldsType)
		{
			if (fieldsType == GridFieldsType.Variable)
			{
				VariableNode varNode = new VariableNode(this, this.FormDesignerPart);
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				varNode.CandidateInternalName = att.Name;
				// These two flags are set independently, so a grid with both a base transaction
				// and a data provider gets both set.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					varNode.LoadFromAttribute = true;
				}
				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					varNode.LoadFromDataProvider = true;
				}
				AddNewChild(varNode);
			}
			else if (fieldsType == GridFieldsType.StructItem)
			{
				SDTVariableNode sdtVar = new SDTVariableNode(this, this.FormDesignerPart);
				sdtVar.Field = att.Name;
				sdtVar.Visible = att.VisibleDefault;
				sdtVar.CandidateInternalName = att.Name;
				AddNewChild(sdtVar);
			}
			else
			{
				// Candidates not based on an attribute are dropped without error in this mode.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					AddNewChild(attNode);
				}
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder code = new StringBuilder();

			// Children that do not implement IWebFormGenerator add nothing; with no such children
			// the result is an empty string.
			foreach (IWebFormGenerator iter in Children.OfType<IWebFormGenerator>())
			{
				code.Append(iter.GetWebForm(webFormPart));
			}

			return code.ToString();
		}

		#region IAbstractWebFormGenerator implementation
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder code = new StringBuilder();

			// Mirrors GetWebForm over the abstract-generator children, in the same child order.
			foreach (var child in this.Children.OfType<IAbstractWebFormGenerator>())
			{
				code.Append(child.GetAbstractWebForm(webFormPart));
			}

			return code.ToString();
		}
		#endregion

		#region IMethodsGenerator implementation
		/// <summary>
		/// GetMethodParameters returns null and KeepUserParameters returns false for every method,
		/// whichever event is asked about.
		/// </summary>
		string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		/// <summary>
		/// These values must match the MethodDef ids in the class attributes. The
		/// method-implementer attributes below use them to bind each generator method to its event.
		/// </summary>
		internal static class EventsInternalId
		{
			public const string SwitchToGridView = "SwitchToGridView";
			public const string RowDetailExpand = "RowDetailExpand";
		}

		[BaseDesignerNodeMethodImplementer(EventsInternalId.SwitchToGridView)]
		public string GenerateSwitchGridViewCode()
		{
			// Returns null, so no event code is produced, when the enclosing collection view
			// offers no alternate content views.
			if (!GetParentOfType<ICollectionView>(this).HasAlternateContentViews())
				return null;

			StringBuilder sb = new StringBuilder();

			// The selector variable name is derived from this node's internal name, so each grid
			// gets its own selector.
			ICollectionViewExtensions.AddSwitchGridViewCode(this, IGridExtensions.ViewSelectorVariableName(this.InternalName), GetParentOfType<ICollectionView>(this).GetAvailableContentViewOptions(), sb);

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer(EventsInternalId.RowDetailExpand)]
		public string GenerateRowDetailExpandEventCode()
		{
			// The expand event body is produced only when a row detail web component should be
			// generated; otherwise null is returned.
			if (this.ShouldGenerateRowDetailComponent())
			{
				StringBuilder sb = new StringBuilder();
				this.AppendExpandActionEventContents(sb, this.Model);
				return sb.ToString();
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

        #region IGridElementContent Implementation

        /// <summary>
        /// The grid view carries no security: this is false and the condition below is null.
        /// </summary>
        bool IGridElementContent.HasSecurity => false;

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        string IGridElementContent.GetCode()
        {
            // The node's internal name is the code that identifies this content view.
            return this.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GetGridViewImage(Model);
        }

        /// <summary>
        /// The container is the parent's control whose id is MainGridResponsiveTable.
        /// </summary>
        string IGridElementContent.GetContainerControlName() => this.Parent.GetControlNameFromId("MainGridResponsiveTable");

        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // Yields the grid view's related controls in this order: paging container, settings
            // container, left action region, right action region. Each is yielded only when the
            // enclosing grid has it.
            BaseGridNode bgn = this.GetParent<BaseGridNode>();
            if (bgn.ShouldGeneratePaging())
                yield return IGridExtensions.PagingControlContainerName(bgn.InternalName);

            if (bgn.ShouldGenerateGridSettings())
                yield return IGridExtensions.SettingsControlContainerName(bgn.InternalName);

            if (bgn.HasActionWithPosition("Grid-Associated (Left)"))
                yield return bgn.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

            if (bgn.HasActionWithPosition("Grid-Associated (Right)"))
                yield return bgn.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
        }
        #endregion

        /// <summary>
        /// The grid view adds no extra code when it becomes active.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		// The columns are drawn by the grid's own web form (it needs the web form part), so this
		// content kind has no abstract web form of its own, like the free-style and layout contents.
		string IGridElementContent.GetAbstractWebForm() => throw new NotSupportedException();

		#region IVariablesDefinitionGenerator implementation

		public IEnumerable<VariableDefinition> GetVariables()
		{
			// The only definitions are those the row detail web component needs, taken from the
			// related-variables helper.
			return this.GetRowDetailWebComponentRelatedVariables();
		}
		#endregion

		#region IVariablesGenerator implementation

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Adds no form variables to the variables part.
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region IStandardGridContent implementation

		/// <summary>
		/// Uses Cast rather than OfType, so every child must implement IStandardGridColumn or
		/// enumeration throws.
		/// </summary>
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns => this.Children.Cast<IStandardGridColumn>();
		#endregion

		#region IRowDetailWebComponentContainer implementation

		/// <summary>
		/// This must match the VariableDef id in the class attributes; the next property resolves
		/// the name from it.
		/// </summary>
		string IRowDetailWebComponentContainer.ExpandActionVariableId => "K2BT_RowDetailExpand";

		string IRowDetailWebComponentContainer.ExpandActionVariableName => GetVariableNameFromId("K2BT_RowDetailExpand");

		string IRowDetailWebComponentContainer.WebComponentName => GetControlNameFromId("RowDetailWebComponent");

		string IRowDetailWebComponentContainer.RowDetailSectionName => GetControlNameFromId("RowDetailSection");

		/// <summary>
		/// The extended grid control is resolved on the enclosing GridNode, not on this node.
		/// </summary>
		string IRowDetailWebComponentContainer.ExtendedGridUCControlName => GetParent<GridNode>().GetControlNameFromId("ExtendedGridUC");
		#endregion

		/// <summary>
		/// Exposes the inherited FormDesignerPart through IContentPageProperties.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart => FormDesignerPart;
	}
}
