/*
 * Defines the "Columns" child of a web panel grid. Its paging, scrolling, column selection and
 * reordering, frozen-title and conditional-row-class settings are stored on the node, and their
 * defaults and visibility are resolved here. It controls which column node types can be added, and
 * builds column children from candidate attributes. It renders web form and abstract web form
 * output by joining its children's output in order. For the grid view, it reports the grid's code
 * and container name and lists the controls tied to it: paging, settings and grid-associated
 * action regions, all read from the parent grid.
 */
using System;
using System.Collections.Generic;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using System.Text;
using Jalnora.Genexus.Common;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[IconDef("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons))]
	public partial class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
	{
		/// <summary>
		/// Chains to the two-argument constructor with the parent's designer part, so a null parent
		/// throws before that constructor runs.
		/// </summary>
		public GridColumnsNode(BaseDesignerNode parentNode)
			: this(parentNode, parentNode.FormDesignerPart)
		{
		}

		/// <summary>
		/// Default and visibility for Page, PagingMode, ScrollBar and PageOptions come from
		/// GetDefaultValue and IsVisibleProperty, which hand these names to
		/// ContentPagePropertiesBasicFunctions.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// These three values go through singleton property definitions over Attributes. Neither
		/// GetDefaultValue nor IsVisibleProperty lists their names.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public Common.PropertyDefinitions.RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(Attributes); }
			set { AllowRuntimeColumnReorderProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return FreezeColumnTitlesProperty.Instance.GetValue(Attributes); }
			set { FreezeColumnTitlesProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get { return HorizontalScrollProperty.Instance.GetValue(Attributes); }
			set { HorizontalScrollProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode; IsVisibleProperty uses the result
		/// without a null check.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Paging names are delegated. AllowRuntimeColumnSelection takes its default from the
		/// model's web panel designer settings. Any other name yields null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "AllowRuntimeColumnSelection":
					value = ((WebPanelDesignerSettings)WebPanelDesignerSettings.Get(FormDesignerPart.Model)).AllowRuntimeColumnSelection;
					return true;
				default:
					value = null;
					break;
			}

			// Only the default branch reaches this line, with value already null, so it always
			// returns false.
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "PagingMode":
				case "Page":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "AllowRuntimeColumnSelection":
					// Visible when the parent grid generates grid settings, or when the root form
					// uses the abstract layout generator.
					return GetParentBaseGridNode().GenerateGridSettings || ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
			}

			// Any name not listed above throws, and the message includes the property name and
			// this node's path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Enabled only for the WorkWithForWeb generator, and only when the grid does not scroll
		/// infinitely inside itself.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !HasInfiniteScrollInGrid() && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WorkWithForWeb;
		}

		/// <summary>
		/// Both conditions are required; for example, infinite scrolling with a scroll bar other
		/// than Grid returns false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}

		public override string ImageName
		{
			get
			{
				return "GridColumns";
			}
		}

		/// <summary>
		/// Splits the comma-separated setting and trims each entry, so "A, B" gives ["A","B"]. An
		/// empty setting gives a single empty string.
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// Hard cast, so it throws if the parent is a different BaseGridNode type.
		/// </summary>
		GridNode GridNode
		{
			get
			{
				return (GridNode)Parent;
			}
		}

		/// <summary>
		/// Under a multiple selection grandparent, only actions, action groups and variables may be
		/// added. Otherwise the first allowed type depends on whether the grid is based on an SDT.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}

			if ((Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);

			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

		/// <summary>
		/// A null or empty list adds nothing. Children are added in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (var att in candidateAttributes)
				{
					AddAttribute(att, useAttributes);
				}
			}
		}

		/// <summary>
		/// Three outcomes. An SDT grid adds an SDT field node whatever useAttributes says. With
		/// useAttributes, only attribute-based candidates become AttributeNodes and all others are
		/// skipped. Otherwise a VariableNode is added.
		/// </summary>
		void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			if (((BaseGridNode)Parent).GridSDT != null)
			{
				SDTVariableNode sdtVar = new SDTVariableNode(this, FormDesignerPart);
				sdtVar.SDT = ((BaseGridNode)Parent).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				AddNewChild(sdtVar);
				return;
			}

			if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode a = new AttributeNode(this, FormDesignerPart);
					a.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					a.Visible = att.VisibleDefault;
					AddNewChild(a);
				}
				return;
			}

			VariableNode v = new VariableNode(this, FormDesignerPart);
			v.BasedOn = att.BasedOn;
			v.Visible = att.VisibleDefault;
			v.CandidateInternalName = att.Name;

			// The two load flags are independent, so a grid with both a base transaction and a
			// data provider sets both.
			if (((BaseGridNode)Parent).BaseTrn != null)
			{
				v.LoadFromAttribute = true;
			}

			if (((BaseGridNode)Parent).DataProvider != null)
			{
				v.LoadFromDataProvider = true;
			}

			AddNewChild(v);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// The foreach casts every child, so a child that doesn't implement IWebFormGenerator
			// throws InvalidCastException.
			foreach (IWebFormGenerator wfp in Children)
			{
				sb.Append(wfp.GetWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Unlike GetWebForm, OfType skips children that don't implement the interface.
			foreach (IAbstractWebFormGenerator iawfg in Children.OfType<IAbstractWebFormGenerator>())
			{
				sb.Append(iawfg.GetAbstractWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

		/// <summary>
		/// Grid column content carries no security check and no active-view security condition.
		/// </summary>
		bool IGridElementContent.HasSecurity() 
		{
			return false;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition() 
		{
			return null;
		}

		/// <summary>
		/// The view's code is the parent grid's internal name.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GetGridViewImage(Model);
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(GridNode.InternalName);
		}

		/// <summary>
		/// Yields in order: the paging container, the settings container, then the left and right
		/// grid-associated action controls. Without an actions container, the action checks are
		/// skipped.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (GridNode.ShouldGeneratePaging())
				yield return IGridExtensions.PagingControlContainerName(GridNode.InternalName);

			if (GridNode.ShouldGenerateGridSettings())
				yield return IGridExtensions.SettingsControlContainerName(GridNode.InternalName);

			if (GridNode.IWebFormActionsContainer == null)
				yield break;

			if (HasActionWithPosition("Grid-Associated (Left)"))
				yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

			if (HasActionWithPosition("Grid-Associated (Right)"))
				yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
		}

        /// <summary>
        /// True when the actions container has an action in the region, or when any export
        /// generator marked to be generated sits at that position. Callers must make sure the
        /// actions container exists; GetControlsRelatedToGridView checks this before calling.
        /// </summary>
        public bool HasActionWithPosition(string region)
        {
			var actions = (ActionsNode)GridNode.IWebFormActionsContainer;
			if (actions.HasActionWithPosition(region))
				return true;

            var l = ((ImportExportGenerators)GridNode.ExportGenerators).List;
            return l.Where(g => g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null;
		}

        /// <summary>
        /// Adds no code when the view becomes active.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Contributes no variables of its own.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			get
			{
				// Casting is lazy, so a child that is not a grid column throws only when the
				// sequence is enumerated.
				return Children.Cast<IStandardGridColumn>();
			}
		}

		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get
			{
				return FormDesignerPart;
			}
		}
	}
}
