/*
 * Represents the column set of a grid in a web panel designer tree and turns its child column
 * nodes into grid content. Paging, scroll and column-selection settings live in the node's
 * property bag. Default values and visibility for the paging settings are passed on to
 * ContentPagePropertiesBasicFunctions. The allowed child types and the column nodes built from
 * attributes depend on the parent grid: whether it has an SDT, a base transaction or a data
 * provider. Web form output is the children's output joined in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof (Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent
	{
		/// <summary>
		/// Page, PagingMode, ScrollBar and PageOptions are stored under their own names, and these
		/// strings must match the ones tested in GetDefaultValue and IsVisibleProperty below.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get
			{
				return this.GetPropertyValue<int>("Page");
			}
			set
			{
				this.SetPropertyValue("Page", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get
			{
				return this.GetPropertyValue<PagingMode>("PagingMode");
			}
			set
			{
				this.SetPropertyValue("PagingMode", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get
			{
				return this.GetPropertyValue<ScrollBar>("ScrollBar");
			}
			set
			{
				this.SetPropertyValue("ScrollBar", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get
			{
				return this.GetPropertyValue<string>("PageOptions");
			}
			set
			{
				this.SetPropertyValue("PageOptions", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			set
			{
				this.SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		/// <summary>
		/// These three properties read and write through a property-definition singleton over
		/// Attributes. GetDefaultValue and IsVisibleProperty do not handle them.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get
			{
				return AllowRuntimeColumnReorderProperty.Instance.GetValue(Attributes);
			}
			set
			{
				AllowRuntimeColumnReorderProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get
			{
				return FreezeColumnTitlesProperty.Instance.GetValue(Attributes);
			}
			set
			{
				FreezeColumnTitlesProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get
			{
				return HorizontalScrollProperty.Instance.GetValue(Attributes);
			}
			set
			{
				HorizontalScrollProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses");
			}
			set
			{
				this.SetPropertyValue("ConditionalRowClasses", value);
			}
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}

		/// <summary>
		/// Returns true only when it supplies a value. The four paging settings come from
		/// ContentPagePropertiesBasicFunctions, and AllowRuntimeColumnSelection comes from the
		/// model-wide WebPanelDesignerSettings.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Page" 
				|| propertyName == "PagingMode"
				|| propertyName == "PageOptions"
				|| propertyName == "ScrollBar"
				)
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			
			if(propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}

			// Any other property has no default here, so value is null and the result is false.
			value = null;
			return value != null;
		}

		/// <summary>
		/// AllowRuntimeColumnSelection is shown when the parent grid generates grid settings, or
		/// when the root web form uses the Abstract generator. Any name not listed throws a
		/// WebPanelDesignerException that names the property and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Page" 
				|| propertyName == "PagingMode"
				|| propertyName == "PageOptions"
				|| propertyName == "ScrollBar"
				)
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}

			if (propertyName == "AllowRuntimeColumnSelection")
			{
				return GetParentBaseGridNode().GenerateGridSettings || ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract);
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Enabled only for the Smart generator and only without grid-level infinite scrolling. For
		/// example, PagingMode InfiniteScrolling with ScrollBar Grid gives false even under Smart.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !HasInfiniteScrollInGrid() && ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smart);
		}

		/// <summary>
		/// Both conditions must hold. Infinite scrolling with a ScrollBar other than Grid returns
		/// false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return PagingMode == PagingMode.InfiniteScrolling && ScrollBar == ScrollBar.Grid;
		}

		/// <summary>
		/// Splits the comma-separated setting and trims each entry, so "warn , error,ok" becomes
		/// ["warn", "error", "ok"].
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return ((string)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses).Split(',').Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// This is a hard cast: it throws InvalidCastException when the parent is not a GridNode,
		/// while GetParentBaseGridNode returns null instead.
		/// </summary>
		private GridNode GridNode
		{
			get
			{
				return (GridNode)this.Parent;
			}
		}

		/// <summary>
		/// Under a multiple-selection node, only actions, action groups and variables are allowed.
		/// Otherwise the grid's SDT decides between SDT variable nodes and attribute nodes, and
		/// variables, actions and action groups are always allowed.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof (ActionNode);
				yield return typeof (ActionGroupNode);
				yield return typeof (VariableNode);
				yield break;
			}

			if ((this.Parent as GridNode).GridSDT != null)
				yield return typeof (SDTVariableNode);
			else
				yield return typeof (AttributeNode);
			yield return typeof (VariableNode);
			yield return typeof (ActionNode);
			yield return typeof (ActionGroupNode);
		}
		
		/// <summary>
		/// A null or empty list adds nothing; otherwise each attribute is added in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, useAttributes);
				}
			}
		}

		/// <summary>
		/// The cases are checked in order. An SDT grid always gets SDT variable nodes. If
		/// useAttributes is false, a variable node is added. Otherwise an attribute node is added,
		/// but only for attributes based on an Attribute. Any other attribute is skipped without
		/// notice.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{					
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode childSDT = new SDTVariableNode(this, this.FormDesignerPart) {SDT = (this.Parent as BaseGridNode).GridSDT, CandidateInternalName = att.CandidateInternalName, Field = att.Field};
				this.AddNewChild(childSDT);
				return;
			}
			else if (useAttributes == false)
			{
				VariableNode childVariable = new VariableNode(this, this.FormDesignerPart) {BasedOn = att.BasedOn, Visible = att.VisibleDefault, CandidateInternalName = att.Name};
				// A grid with both a base transaction and a data provider sets both load flags on
				// the same variable.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
					childVariable.LoadFromAttribute = true;
				if ((this.Parent as BaseGridNode).DataProvider != null)
					childVariable.LoadFromDataProvider = true;
				this.AddNewChild(childVariable);
				return;
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode child = new AttributeNode(this, this.FormDesignerPart) {Attribute = new KBObjectReference(att.BasedOn.ObjKey), Visible = att.VisibleDefault};
				this.AddNewChild(child);
				return;
			}
		}

		/// <summary>
		/// Each child must implement IWebFormGenerator, or the foreach cast throws. The output
		/// follows Children order.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();
			
			foreach (IWebFormGenerator g in this.Children)
			{
				result.Append(g.GetWebForm(webFormPart));
			}

			return result.ToString();
		}

		#region Abstract
				
		/// <summary>
		/// Works like GetWebForm but through the abstract generator interface, so every child must
		/// implement IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (IAbstractWebFormGenerator g in Children)
			{
				sb.Append(g.GetAbstractWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#endregion
		#region IGridElementContent Members
	
		bool IGridElementContent.HasSecurity()
		{
			return false;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		/// <summary>
		/// The grid view is identified by the parent grid's internal name, not this node's.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return this.GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Yields, in this order, the paging container, the settings container, and the left and
		/// right grid-associated action regions. Each is yielded only when the grid generates it or
		/// has content for it. The action regions are checked only when the grid has an actions
		/// container.
		/// </summary>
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

			if (this.GridNode.IWebFormActionsContainer != null)
			{
				if (this.HasActionWithPosition("Grid-Associated (Left)"))
				{
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}
			
				if (this.HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
		}
		#endregion
		#region IActionsContainer

		/// <summary>
		/// A region counts as used when the actions container has an action there, or when an
		/// export generator marked to be generated has that position. ExportGenerators is cast to
		/// ImportExportGenerators, so it must be that type.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			return this.GridNode.IWebFormActionsContainer.HasActionWithPosition(region) ||
			       (((WebPanelBuilderGen.Helpers.ImportExportGenerators)this.GridNode.ExportGenerators)
			       .List.Where(g => g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null)
				   ;
		}
		#endregion

		/// <summary>
		/// Adds nothing, so this node contributes no active-view code.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
		#region IVariablesGenerator
		
		/// <summary>
		/// Column nodes declare no form variables of their own through this node.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}
		#endregion

		#region IStandardGridContent
		/// <summary>
		/// Each child is cast lazily, so a child that is not an IStandardGridColumn throws only
		/// when the sequence is enumerated.
		/// </summary>
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			get { return Children.Cast<IStandardGridColumn>(); }
		}
		#endregion

		#region IContentPageProperties
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}
		#endregion
	}
}
