/*
 * Designer node for a grid's column container. It stores paging, scrolling and runtime column
 * options on the node, supplies their defaults and visibility, limits which child node types may
 * be added, and builds child column nodes from candidate attributes. Web form output is the
 * children's output joined in child order. Grid-element queries derive container and related
 * control names from the parent grid's internal name, so most members assume the node sits
 * directly under a grid node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using ControlNames = LanviRa.Utils.ControlNames;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridWizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tables;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, @"LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[IconDef("GridColumns", @"LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons))]
	public partial class GridColumnsNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, Jalnora.SELDAZO.Common.IStandardGridContent, Jalnora.SELDAZO.Common.IGridElementContent
	{
		#region Constructors

		/// <summary>
		/// Chains to the two-argument constructor using the parent's FormDesignerPart, so
		/// parentNode must not be null.
		/// </summary>
		public GridColumnsNode(BaseDesignerNode parentNode)
			: this(parentNode, parentNode.FormDesignerPart)
		{

		}
		#endregion

		#region properties


		/// <summary>
		/// Stored in the node's property bag under "Page". GetDefaultValue and IsVisibleProperty
		/// hand this name, like PagingMode, PageOptions and ScrollBar, to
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
		
		
		/// <summary>
		/// Used with ScrollBar by HasInfiniteScrollInGrid, which in turn decides whether freezing
		/// column titles is enabled.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}


		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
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

		/// <summary>
		/// The default comes from the model's WebPanelDesignerSettings rather than a fixed value.
		/// The property is visible when the parent grid generates grid settings, or otherwise only
		/// for the smart-devices generator.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// Unlike the properties above, this one and the next two read and write this.Attributes
		/// through singleton property definitions instead of the property bag.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
			set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public Jalnora.SELDAZO.Common.FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
			set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.HorizontalScrollProperty))]
		public Jalnora.SELDAZO.Common.HorizontalScrollEnum HorizontalScroll
		{
			get { return Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
			set { Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}
		#endregion

		#region Methods
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Returns true only when a default was produced. For AllowRuntimeColumnSelection it
		/// returns true even when the setting is false, because the boxed bool is never null. Names
		/// not handled here yield null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(((Jalnora.Architecture.Common.Objects.KBObjectPart)(this.FormDesignerPart)).Model).AllowRuntimeColumnSelection;
				return true;
			}
			else if (propertyName == "Page" || propertyName == "PagingMode" || propertyName == "PageOptions" || propertyName == "ScrollBar")
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			else
				value = null;
			// Reached only by the final else branch, where value is null, so the result is false
			// there.
			return (value != null);
		}

		/// <summary>
		/// Any name outside the five handled here throws. Paging names are delegated.
		/// AllowRuntimeColumnSelection returns true at once when the parent grid generates
		/// settings, and otherwise falls through to the generator check below.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Page" || propertyName == "PagingMode" || propertyName == "PageOptions" || propertyName == "ScrollBar")
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			else if(propertyName == "AllowRuntimeColumnSelection")
			{
				if (GetParentBaseGridNode().GenerateGridSettings)
					return true;
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			// Only reached for AllowRuntimeColumnSelection when GenerateGridSettings is false:
			// visible then only if the root web form targets SmartDevices.
			return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmartDevices;
		}

		/// <summary>
		/// Enabled only for the V1 generator, and only when the grid does not use infinite
		/// scrolling with a grid scroll bar.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !HasInfiniteScrollInGrid() && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.V1;
		}

		/// <summary>
		/// Both conditions are required. InfiniteScrolling with any scroll bar other than Grid
		/// gives false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}

		#endregion
		public override string ImageName
		{
			get
			{
				return "GridColumns";
			}
		}


		/// <summary>
		/// Splits the comma-separated setting and trims each entry, for example "Red, Blue" becomes
		/// "Red" and "Blue".
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()
				.AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// Direct cast, so a parent that is not a GridNode throws InvalidCastException. The
		/// IGridElementContent members below rely on it.
		/// </summary>
		GridNode GridNode
		{
			get
			{
				return (GridNode)this.Parent;
			}
		}
		/// <summary>
		/// Under a MultipleSelectionNode grandparent, only actions, action groups and variables are
		/// allowed. Otherwise an SDT-bound grid takes SDT variable columns in place of attribute
		/// columns, then variables, actions and action groups.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
			}
			else
			{
				if ((Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
			}
		}

		/// <summary>
		/// A null or empty list adds nothing. Otherwise one column is attempted per attribute, in
		/// list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, useAttributes);
			}
		}

		/// <summary>
		/// An SDT-bound grid takes precedence over useAttributes. With useAttributes set,
		/// attributes not based on a KB attribute add no column at all. Otherwise a variable column
		/// is built, and it may be flagged to load from both the base transaction and the data
		/// provider.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			VariableNode variableNode;
			AttributeNode attributeNode = null;
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode node = new SDTVariableNode(this, FormDesignerPart);
				node.SDT = (this.Parent as BaseGridNode).GridSDT;
				node.CandidateInternalName = att.CandidateInternalName;
				node.Field = att.Field;
				this.AddNewChild(node);
			}
			else if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attributeNode = new AttributeNode(this, FormDesignerPart);
					attributeNode.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
					attributeNode.Visible = att.VisibleDefault;
					this.AddNewChild(attributeNode);
				}
			}
			else
			{
				variableNode = new VariableNode(this, FormDesignerPart);
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				variableNode.CandidateInternalName = att.Name;
				if ((this.Parent as BaseGridNode).BaseTrn != null)
					variableNode.LoadFromAttribute = true;
				if ((this.Parent as BaseGridNode).DataProvider != null)
					variableNode.LoadFromDataProvider = true;
				this.AddNewChild(variableNode);
			}
		}


        /// <summary>
        /// The foreach casts every child to IWebFormGenerator, so a child lacking it throws;
        /// GetAbstractWebForm instead filters with OfType and skips such children.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IWebFormGenerator node in this.Children)
				sb.Append(node.GetWebForm(webFormPart));
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IAbstractWebFormGenerator node in this.Children.OfType<IAbstractWebFormGenerator>())
				sb.Append(node.GetAbstractWebForm(webFormPart));
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}



		#region IGridElementContent Members

		/// <summary>
		/// The columns container has no security of its own, so no active-view condition is
		/// returned either.
		/// </summary>
		bool Jalnora.SELDAZO.Common.IGridElementContent.HasSecurity()
		{
			return false;
		}

		string Jalnora.SELDAZO.Common.IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		/// <summary>
		/// The code is the parent grid's internal name, not this node's.
		/// </summary>
		string Jalnora.SELDAZO.Common.IGridElementContent.GetCode()
		{
			return GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image Jalnora.SELDAZO.Common.IGridElementContent.GetButtonImage()
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetGridViewImage(this.Model);
		}

		string Jalnora.SELDAZO.Common.IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(GridNode.InternalName);
		}

		/// <summary>
		/// Names are yielded in a fixed order: paging container, settings container, then left and
		/// right action regions. The regions are checked only when the grid has an actions
		/// container.
		/// </summary>
		IEnumerable<string> Jalnora.SELDAZO.Common.IGridElementContent.GetControlsRelatedToGridView()
		{
			if (GridNode.ShouldGeneratePaging())
				yield return Jalnora.SELDAZO.Common.IGridExtensions.PagingControlContainerName(GridNode.InternalName);

			if (GridNode.ShouldGenerateGridSettings())
				yield return Jalnora.SELDAZO.Common.IGridExtensions.SettingsControlContainerName(GridNode.InternalName);

			if (GridNode.IWebFormActionsContainer != null)
			{
				if (this.HasActionWithPosition("Grid-Associated (Left)"))
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

				if (this.HasActionWithPosition("Grid-Associated (Right)"))
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
			}
		}

        /// <summary>
        /// True if the actions container holds an action at the region, or if any export generator
        /// marked to be generated has that position. The container is cast to ActionsNode, and
        /// within this class it is only called after a null check on it.
        /// </summary>
        public bool HasActionWithPosition(string region)
        {
            if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
                return true;
            return this.GridNode.ExportGenerators.List.Where(g => g.ShouldBeGenerated).
                                      FirstOrDefault(g => g.Position == region) != null;
        }

        /// <summary>
        /// Columns contribute no extra active-view code.
        /// </summary>
        void Jalnora.SELDAZO.Common.IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
		#endregion

		/// <summary>
		/// Contributes no form variables; the child nodes own their variables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// Cast is lazy, so a child that is not a standard grid column fails only when the sequence
		/// is enumerated.
		/// </summary>
		IEnumerable<Jalnora.SELDAZO.Common.IStandardGridColumn> Jalnora.SELDAZO.Common.IStandardGridContent.Columns
		{
			get { return this.Children.Cast<Jalnora.SELDAZO.Common.IStandardGridColumn>(); }
		}


		/// <summary>
		/// Explicit interface implementation that returns the node's own FormDesignerPart to the
		/// shared content-page property helpers.
		/// </summary>
		SELDAZO.ObjectDesigner.FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get
			{
				return this.FormDesignerPart;
			}
		}

	}
}
