/*
 * Designer node for the columns of a grid. Its paging, scrolling and runtime-column settings are
 * kept in the node's property store, and for some of them it supplies defaults and visibility
 * rules. It decides which child node types may be added, based on its parent and grandparent, and
 * builds those children from candidate attributes. Web form output is the joined output of its
 * children in order. For the grid-view interface it reports the names of controls tied to the
 * parent grid: paging, settings and the actions placed beside the grid.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using static Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using System.Linq;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Entities;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ NodeDefinitionAttribute( "Columns", false, "LanviRa.Resources.Icons, Columns" , typeof(Icons ), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode , IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent , INodeGetDefaultValue , IContentPageProperties , INodeIsVisibleProperty , IGetAvailableConditionalColumnClasses , IVariablesGenerator , Jalnora.SELDAZO.Common.IStandardGridContent
	{
		/// <summary>
		/// Stored under the key "Page". Its default and visibility come from GetDefaultValue and
		/// IsVisibleProperty, which pass this name on to ContentPagePropertiesBasicFunctions.
		/// </summary>
		[ BaseDesignerNodeVisibleResolverAttribute("")]
		[ BaseDesignerNodeDefaultValueResolverAttribute("")]
		[ NodePropertyDefinition]
		[ Description("Rows Per Page")]
		public int  Page
		{
			get { return GetPropertyValue<int>("Page"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {SetPropertyValue("Page", value);}
		}

		/// <summary>
		/// HasInfiniteScrollInGrid reads this together with ScrollBar.
		/// </summary>
		[ BaseDesignerNodeVisibleResolverAttribute("Page")]
		[ NodePropertyDefinition]
		[ BaseDesignerNodeDefaultValueResolverAttribute("")]
		public PagingMode  PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {SetPropertyValue("PagingMode", value);}
		}

		[ BaseDesignerNodeVisibleResolverAttribute("PagingMode")]
		[ NodePropertyDefinition]
		[ BaseDesignerNodeDefaultValueResolverAttribute("")]
		public ScrollBar  ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {SetPropertyValue("ScrollBar", value);}
		}

		/// <summary>
		/// Free text kept as a string, with no parsing in this node. Its default and visibility are
		/// resolved like Page's.
		/// </summary>
		[ BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
		[ NodePropertyDefinition]
		[ BaseDesignerNodeDefaultValueResolverAttribute("")]
		public string  PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {SetPropertyValue("PageOptions", value);}
		}

		/// <summary>
		/// The default comes from the model's WebPanelDesignerSettings, not from the node.
		/// </summary>
		[ BaseDesignerNodeVisibleResolverAttribute("")]
		[ NodePropertyDefinition]
		[ BaseDesignerNodeDefaultValueResolverAttribute("")]
		public bool  AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {SetPropertyValue("AllowRuntimeColumnSelection", value);}
		}

		/// <summary>
		/// Unlike the properties above, the value is read and written through the shared property
		/// definition instance against Attributes rather than by key.
		/// </summary>
		[ NodePropertyDefinition(Definition=typeof(AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue  AllowRuntimeColumnReorder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
		}

		[ NodePropertyDefinition(Definition=typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum  FreezeColumnTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[ NodePropertyDefinition(Definition=typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum  HorizontalScroll
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Stored by key like Page, but GetDefaultValue and IsVisibleProperty give it no special
		/// case.
		/// </summary>
		[ NodePropertyDefinition]
		public ConditionalThemeClasses  ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {SetPropertyValue("ConditionalRowClasses", value);}
		}

		/// <summary>
		/// Gives null when the parent is not a BaseGridNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}

		/// <summary>
		/// Returns true with a value for AllowRuntimeColumnSelection. For the four paging names it
		/// returns whatever the shared helper returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}
			if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			// value is still null at this point, so every other property name gets false.
			return value != null;
		}

		/// <summary>
		/// Only five property names are handled. Any other name reaches the throw below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				// When the parent grid generates grid settings, the option is always shown.
				if (GetParentBaseGridNode().GenerateGridSettings)
				{	
					return true;
				}
				// Otherwise it shows only when the root web form uses the Flex generator.
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Flex;
			}
			// The message carries the property name and this node's Path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Example: PagingMode InfiniteScrolling with ScrollBar Grid gives false even under the
		/// Grid generator. Any other pair gives true only under the Grid generator.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !HasInfiniteScrollInGrid() && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid;
		}

		/// <summary>
		/// Both conditions must hold. Infinite scrolling with another scroll bar setting gives
		/// false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasInfiniteScrollInGrid()
		{
			return PagingMode == PagingMode.InfiniteScrolling && ScrollBar == ScrollBar.Grid;
		}

		/// <summary>
		/// Splits the comma list from the designer settings and trims each entry, so "A, B ,C"
		/// gives A, B and C. Empty entries are kept, so "A,,B" gives three items.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// A hard cast, so it throws when the parent is not a GridNode. The grid-view members below
		/// rely on it.
		/// </summary>
		private GridNode GridNode => (GridNode)Parent;

		/// <summary>
		/// The allowed child types depend on where this node sits in the tree.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection grandparent, only actions, action groups and variables
			// are offered, with no attribute or SDT columns.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}
			// A grid bound to an SDT takes SDT field columns instead of attribute columns.
			// Variables and actions are allowed either way.
			if ((this.Parent as GridNode).GridSDT != (KBObjectReference)null)
			{
				yield return typeof(SDTVariableNode);
			}
			else
			{
				yield return typeof(AttributeNode);
			}
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

		/// <summary>
		/// A null or empty list adds nothing. Otherwise each candidate goes through AddAttribute in
		/// list order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute attribute in candidateAttributes)
				{
					AddAttribute(attribute, useAttributes);
				}
			}
		}

		/// <summary>
		/// Picks one child kind per candidate. The checks run in order, and the first match
		/// returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// An SDT-bound grid wins whatever useAttributes says. The column points at the grid's
			// SDT and copies the candidate's field.
			if (((this.Parent as BaseGridNode).GridSDT != null))
			{
				SDTVariableNode sDTVariableNode = new SDTVariableNode(this, (FormDesignerPart)this.FormDesignerPart);
				sDTVariableNode.SDT = (this.Parent as BaseGridNode).GridSDT;
				sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				sDTVariableNode.Field = att.Field;
				AddNewChild(sDTVariableNode);
				return;
			}
			// Without attributes, each candidate becomes a variable column based on the same
			// definition.
			if (!useAttributes)
			{
				VariableNode variableNode = new VariableNode(this, (FormDesignerPart)this.FormDesignerPart);
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				variableNode.CandidateInternalName = att.Name;
				// The two load flags are set on their own, so a grid with both a transaction and a
				// data provider gets both.
				if (((this.Parent as BaseGridNode).BaseTrn != null))
				{
					variableNode.LoadFromAttribute = true;
				}
				if (((this.Parent as BaseGridNode).DataProvider != null))
				{
					variableNode.LoadFromDataProvider = true;
				}
				AddNewChild(variableNode);
				return;
			}
			// Only attribute-based candidates make an attribute column. Any other candidate adds
			// no child.
			if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode attributeNode = new AttributeNode(this, (FormDesignerPart)this.FormDesignerPart);
				attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attributeNode.Visible = att.VisibleDefault;
				AddNewChild(attributeNode);
			}
		}

		/// <summary>
		/// Joins each child's markup in Children order. A child that does not implement
		/// IWebFormGenerator raises InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (BaseDesignerNode child in this.Children)
			{
				IWebFormGenerator webFormGenerator = (IWebFormGenerator)child;
				sb.Append(webFormGenerator.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Same joining as GetWebForm, but through IAbstractWebFormGenerator.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (BaseDesignerNode child in this.Children)
			{
				IAbstractWebFormGenerator webFormGenerator = (IAbstractWebFormGenerator)child;
				sb.Append(webFormGenerator.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20551;
		}

		/// <summary>
		/// The columns container reports no security of its own, and gives a null condition below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IGridElementContent.HasSecurity()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		/// <summary>
		/// Uses the parent grid's internal name, so renaming the grid changes this code.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		string IGridElementContent.GetCode()
		{
			return this.GridNode.InternalName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Yields lazily in a fixed order: paging container, settings container, then the left and
		/// right grid-associated action controls. Each name is yielded only when its condition
		/// holds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
			{
				yield return IGridExtensions.PagingControlContainerName(this.GridNode.InternalName);
			}
			if (this.GridNode.ShouldGenerateGridSettings())
			{
				yield return IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName);
			}
			// The action regions are checked only when the grid has an actions container.
			if (this.GridNode.IWebFormActionsContainer != null)
			{
				if ((this.HasActionWithPosition("Grid-Associated (Left)")))
				{
					string actionName = this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
					yield return actionName;
				}
				if ((this.HasActionWithPosition("Grid-Associated (Right)")))
				{
					string actionName = this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
					yield return actionName;
				}
			}
		}

		/// <summary>
		/// Casts the grid's actions container to ActionsNode. True when that node has an action in
		/// the region, or when any export generator marked for generation sits at that position.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasActionWithPosition(string region)
		{
			if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
			{
				return true;
			}
			return this.GridNode.ExportGenerators.List.Where(g => g.ShouldBeGenerated).FirstOrDefault(g => g.Position == region) != null;
		}

		/// <summary>
		/// Adds no code for this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Declares no form variables of its own.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable>();
		}

		/// <summary>
		/// Casts lazily, so a child that is not a column throws only when the sequence is
		/// enumerated.
		/// </summary>
		IEnumerable<Jalnora.SELDAZO.Common.IStandardGridColumn> Jalnora.SELDAZO.Common.IStandardGridContent.Columns
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.Children.Cast<Jalnora.SELDAZO.Common.IStandardGridColumn>(); }
		}

		/// <summary>
		/// Exposes the part under its concrete FormDesignerPart type for the shared paging helpers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (FormDesignerPart)this.FormDesignerPart; }
		}

	}
}
