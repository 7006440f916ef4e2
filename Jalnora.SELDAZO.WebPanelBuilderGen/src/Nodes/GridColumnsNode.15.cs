/*
 * Holds a grid's column list in the form designer. It exposes paging, scrolling, column selection
 * and reorder, frozen-title and conditional row class settings, and answers their default values
 * and visibility, passing the four paging keys on to ContentPagePropertiesBasicFunctions. It
 * limits which child node types may be added, builds children from candidate attributes, and
 * produces web form text by joining its children's output in order. Many members cast Parent to
 * GridNode or BaseGridNode, so the node is expected to sit directly under a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects.Actions;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent
	{

		#region Properties

		/// <summary>
		/// The value is read and written through the node's property bag under the key "Page";
		/// GetDefaultValue and IsVisibleProperty both list this key in their switches.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeVisibleResolverAttribute("Page")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[BaseDesignerNodeVisibleResolverAttribute("PagingMode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[NodePropertyDefinition]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// Unlike the bag-backed properties above, this one reads and writes through a shared
		/// property definition instance against this.Attributes, and casts the untyped result back
		/// to the enum.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.AllowRuntimeColumnReorderProperty))]
		public Common.PropertyDefinitions.RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get { return (Common.PropertyDefinitions.RuntimeColumnReorderValue)(PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance).GetValue(this.Attributes); }
			set { (PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance).SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return (FreezeColumnTitlesEnum)(PropertyDefinitions.FreezeColumnTitlesProperty.Instance).GetValue(this.Attributes); }
			set { (PropertyDefinitions.FreezeColumnTitlesProperty.Instance).SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get { return (HorizontalScrollEnum)(HorizontalScrollProperty.Instance).GetValue(this.Attributes); }
			set { (HorizontalScrollProperty.Instance).SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		public Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}


		#endregion

		/// <summary>
		/// Because of the as cast, this returns null when the parent is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return (Parent) as BaseGridNode;
		}

		#region AttributesOnDefaultValue

		/// <summary>
		/// The four paging keys take both the value and the result from
		/// ContentPagePropertiesBasicFunctions. AllowRuntimeColumnSelection takes the model-wide
		/// WebPanelDesignerSettings value and reports true. Any other name leaves value null and
		/// returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "AllowRuntimeColumnSelection":
					value = WebPanelDesignerSettings.Get(((Jalnora.Architecture.Common.Objects.KBObjectPart)(this.FormDesignerPart)).Model).AllowRuntimeColumnSelection;
					return true;
			}
			return (value != null);
		}
		#endregion
		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Unlike GetDefaultValue, an unlisted name throws WebPanelDesignerException instead of
		/// returning false, so any property that asks for visibility must be added to this switch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					// The property is visible whenever the parent grid generates grid settings.
					// Otherwise it is visible only when the root WebFormNode uses the Alternative
					// generator. The parent must be a BaseGridNode here, because a null parent
					// grid would fail on this access.
					if (GetParentBaseGridNode().GenerateGridSettings)
						return true;
					else
						return (((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator) == WebFormGenerators_Enum.Alternative); 
				case "Page":
				case "ScrollBar":
				case "PagingMode":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		/// <summary>
		/// Enabled only when both hold. For example, InfiniteScrolling with ScrollBar.Grid gives
		/// false whatever generator the form uses.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty() 
		{
			return !(HasInfiniteScrollInGrid()) && (((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator) == WebFormGenerators_Enum.Standard);
		}

		/// <summary>
		/// Both conditions are required: InfiniteScrolling with any other ScrollBar value returns
		/// false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return PagingMode == PagingMode.InfiniteScrolling && ScrollBar == ScrollBar.Grid;
		}

		#region IGetAvailableConditionalColumnClasses
		/// <summary>
		/// Splits the comma-separated designer setting and trims each entry. For example, "Red,
		/// Green ,Blue" becomes ["Red", "Green", "Blue"].
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses).Split(',').Select(s => s.Trim()).ToArray();
		}
		#endregion
		/// <summary>
		/// Uses a direct cast, so it throws InvalidCastException when the parent is not a GridNode.
		/// The IGridElementContent members below depend on it.
		/// </summary>
		private GridNode GridNode { get { return (GridNode) Parent; } }
		/// <summary>
		/// Under a multiple-selection grid, only actions, action groups and variables are allowed.
		/// Otherwise the first allowed type is SDTVariableNode when the grid is based on an SDT, or
		/// AttributeNode when it is not, followed by variables, actions and action groups.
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
		/// A null or empty list adds nothing. Otherwise each attribute is added in list order.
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
		/// Chooses the child kind in this order. An SDT-based grid always gets an SDTVariableNode
		/// bound to the field. Otherwise, when useAttributes is false, a VariableNode is created;
		/// both load flags can end up set if the grid has a transaction and a data provider.
		/// Otherwise only attributes based on an Attribute become AttributeNodes, and any other
		/// candidate is skipped without a child being added.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtNode = new SDTVariableNode(this, (FormDesignerPart)this.FormDesignerPart);
				sdtNode.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtNode.CandidateInternalName = att.CandidateInternalName;
				sdtNode.Field = att.Field;
				AddNewChild(sdtNode);
			}
			else if (!useAttributes)
			{
				VariableNode varNode = new VariableNode(this, (FormDesignerPart)this.FormDesignerPart);
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				varNode.CandidateInternalName = att.Name;
				if ((this.Parent as BaseGridNode).BaseTrn != null)
					varNode.LoadFromAttribute = true;
				if ((this.Parent as BaseGridNode).DataProvider != null)
					varNode.LoadFromDataProvider = true;
				AddNewChild(varNode);
			}
			else if (att.BasedOn.BasedOn == Types.BasedOnType.Attribute)
			{
				AttributeNode attNode = new AttributeNode(this, (FormDesignerPart)this.FormDesignerPart);
				attNode.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				AddNewChild(attNode);
			}
		}

		#region IWebFormGenerator Members

		/// <summary>
		/// Joins the children's output in Children order. The foreach casts each child, so a child
		/// that does not implement IWebFormGenerator throws InvalidCastException.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IWebFormGenerator webFormGenerator in Children)
			{
				sb.Append(webFormGenerator.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Same joining as GetWebForm, using each child's abstract form; every child must implement
		/// IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IAbstractWebFormGenerator gen in Children)
			{
				sb.Append(gen.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#endregion

		#region IGridElementContent Members

		/// <summary>
		/// The grid view has no security, so the condition below is null and AppendOnActiveViewCode
		/// writes nothing.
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
		/// The parent grid's internal name serves as the code and is also the base for the
		/// container name below.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return this.GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return Common.Entities.GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Names are yielded lazily in this order: paging container, settings container, then the
		/// left and right grid-associated action regions, each only when its condition holds. The
		/// region checks run only when the grid has an actions container, which
		/// HasActionWithPosition needs.
		/// </summary>
		System.Collections.Generic.IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
				yield return Common.IGridExtensions.PagingControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Common.IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.IWebFormActionsContainer != null)
			{
				if (HasActionWithPosition("Grid-Associated (Left)"))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				if (HasActionWithPosition("Grid-Associated (Right)"))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
			}
		}

		/// <summary>
		/// True when the actions container holds an action at the region, or when any export
		/// generator that should be generated is positioned there. The container is cast to
		/// ActionsNode, so callers check that it is not null first.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			return ((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region) ||
				this.GridNode.ExportGenerators.List.Where(g => g.ShouldBeGenerated).Where(x => x.Position == region).FirstOrDefault() != null;
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{

		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Columns contribute no form variables of their own.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region IStandardGridContent Members

		/// <summary>
		/// Casts each child lazily, so a child that is not an IStandardGridColumn throws only when
		/// enumeration reaches it.
		/// </summary>
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			get
			{
				return Children.Cast<IStandardGridColumn>();
			}
		}

		#endregion

		#region IContentPageProperties Members

		/// <summary>
		/// Exposes the inherited part cast to the concrete FormDesignerPart type.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return (FormDesignerPart) FormDesignerPart; }
		}

		#endregion
	}
}
