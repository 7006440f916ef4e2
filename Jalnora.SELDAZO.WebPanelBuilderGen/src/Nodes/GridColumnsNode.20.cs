/*
 * Models the column container of a grid in a web panel designer. It stores the grid's paging,
 * scrolling, column selection and reordering, frozen titles and conditional row class settings,
 * and answers defaults and visibility for some of them. It limits which child nodes may become
 * columns and builds those children from candidate attributes. At generation time it concatenates
 * its children's web form output in child order. Most members reach the owning grid through
 * Parent, so the node is expected to sit directly under a grid node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent

	{
		#region Properties

		/// <summary>
		/// Stored in the node's property bag under "Page"; defaults and visibility for Page,
		/// PagingMode, ScrollBar and PageOptions are routed through GetDefaultValue and
		/// IsVisibleProperty to ContentPagePropertiesBasicFunctions.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[Description("Rows Per Page")]
		[NodePropertyDefinition]
		public int Page
		{
			get { return this.GetPropertyValue<int>("Page"); }
			set { this.SetPropertyValue("Page", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[BaseDesignerNodeVisibleResolverAttribute("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { this.SetPropertyValue("PagingMode", value); }			
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("PagingMode")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { this.SetPropertyValue("ScrollBar", value); }
		}

		

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
		public string PageOptions
		{
			get { return this.GetPropertyValue<string>("PageOptions"); }
			set { this.SetPropertyValue("PageOptions", value); }
		}

		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[NodePropertyDefinition]
		public bool AllowRuntimeColumnSelection
		{
			get { return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// Unlike the bag-backed properties above, this value is read and written through the
		/// shared property definition instance against this node's Attributes.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
			set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
			set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value);  }
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get { return Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
			set { Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { this.SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Yields null when the parent is not a BaseGridNode; callers in this class dereference the
		/// result directly.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Any property name not handled below leaves value null and returns false, meaning no
		/// default is supplied here. The AllowRuntimeColumnSelection default is taken from the
		/// designer settings of the part's model.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(base.FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}
			if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			return false;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// AllowRuntimeColumnSelection is always visible when the grid generates settings;
		/// otherwise it is shown only if the root form uses the MvcComponent generator. Any other
		/// property name throws WebPanelDesignerException with the name and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				if (!this.GetParentBaseGridNode().GenerateGridSettings)
				{
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MvcComponent;
				}
				return true;
			}
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Enabled only when the grid has no in-grid infinite scrolling and the root form's
		/// generator equals the enum's default value.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !this.HasInfiniteScrollInGrid() && (this.FormDesignerPart.RootElement as Jalnora.SELDAZO.ObjectDesigner.WebFormNode).WebFormGenerator == default(Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum);
		}

		/// <summary>
		/// Both conditions must hold: InfiniteScrolling paging with a ScrollBar other than Grid
		/// returns false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return (this.PagingMode == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode.InfiniteScrolling && this.ScrollBar == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ScrollBar.Grid);
		}

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated settings list and trims each entry, so "a, b" gives
			// ["a","b"]; an empty setting yields a single empty entry.
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// A hard cast: if the parent is not a GridNode this throws InvalidCastException, whereas
		/// GetParentBaseGridNode returns null.
		/// </summary>
		private GridNode GridNode
		{
			get { return (GridNode)Parent; }
		}

		#endregion

		#region Children

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When the grid sits inside a multiple selection node, only actions, action groups and
			// variables can be added, never attribute or SDT columns.
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}
			// An SDT-based grid accepts SDT variable columns in place of attribute columns;
			// variables and actions are allowed either way.
			if ((Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

		#endregion

		#region Create Columns Methods

		/// <summary>
		/// A null or empty list adds nothing; otherwise each candidate is offered to AddAttribute
		/// in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
			{
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, useAttributes);
				}
			}
		}

		/// <summary>
		/// Checks run in order: an SDT grid always creates an SDT column whatever useAttributes
		/// says, then useAttributes false creates a variable, and otherwise only ItemAttribute
		/// candidates become attribute columns. Any other candidate adds no child.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			if (this.GetParentBaseGridNode().GridSDT != null)
			{
				SDTVariableNode sdtNode = new SDTVariableNode(this, FormDesignerPart);
				sdtNode.SDT = this.GetParentBaseGridNode().GridSDT;
				sdtNode.CandidateInternalName = att.CandidateInternalName;
				sdtNode.Field = att.Field;
				this.AddNewChild(sdtNode);
			}
			else if (!useAttributes)
			{
				VariableNode varNode = new VariableNode(this, FormDesignerPart);
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				varNode.CandidateInternalName = att.Name;
				// A variable column can get both load flags when the grid has a base transaction
				// and a data provider.
				if (this.GetParentBaseGridNode().BaseTrn != null)
				{
					varNode.LoadFromAttribute = true;
				}
				if (this.GetParentBaseGridNode().DataProvider != null)
				{
					varNode.LoadFromDataProvider = true;
				}
				this.AddNewChild(varNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.ItemAttribute)
			{
				AttributeNode attNode = new AttributeNode(this, FormDesignerPart);
				attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				this.AddNewChild(attNode);
			}
		}

		#endregion

		#region
		/// <summary>
		/// Each child is cast to IWebFormGenerator, so a child without that interface throws; the
		/// result is the plain concatenation of child outputs.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder strWebForm = new StringBuilder();
			foreach (BaseDesignerNode designerNode in this.Children)
			{
				IWebFormGenerator child = (IWebFormGenerator)designerNode;
				strWebForm.Append(child.GetWebForm(webFormPart));
			}
			return strWebForm.ToString();
		}
		#endregion
		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder strWebForm = new StringBuilder();
			// The foreach casts each child to IAbstractWebFormGenerator, with the same requirement
			// as GetWebForm.
			foreach (IAbstractWebFormGenerator child in this.Children)
			{
				strWebForm.Append(child.GetAbstractWebForm(webFormPart));
			}
			return strWebForm.ToString();
		}

		#endregion

		#region Help

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#endregion

		#region IGridElementContent Members

		/// <summary>
		/// The grid view reports no security, so GetOnActiveViewSecurityCondition returns null to
		/// match.
		/// </summary>
		bool IGridElementContent.HasSecurity()
		{
			return false;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		string IGridElementContent.GetCode()
		{
			// The grid view is identified by the parent grid's internal name.
			return this.GridNode.InternalName;
		}

		Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			// The container control name is derived from the parent grid's internal name.
			return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Lazily yields, in order, the paging container, the settings container and the left and
		/// right associated action regions, each only when its condition holds.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			// Grid related containers
			if (GridNode.ShouldGeneratePaging())
			{
				yield return IGridExtensions.PagingControlContainerName(GridNode.InternalName);
			}
			if (GridNode.ShouldGenerateGridSettings())
			{
				yield return IGridExtensions.SettingsControlContainerName(GridNode.InternalName);
			}

			// Associated Actions
			if (GridNode.IWebFormActionsContainer != null)
			{
				if (HasActionWithPosition("Grid-Associated (Left)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}
				if (HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
		}

		/// <summary>
		/// A region counts as used when the actions container has an action there or any export
		/// generator that ShouldBeGenerated is positioned at that region.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition(region))
			{
				return true;
			}
			return this.GridNode.ExportGenerators.List.Where((ImportExportGenerator g) => g.ShouldBeGenerated).FirstOrDefault((ImportExportGenerator x) => x.Position == region) != null;
		}


		/// <summary>
		/// Each child is cast lazily to IStandardGridColumn, so a child lacking that interface
		/// throws only when the sequence is enumerated.
		/// </summary>
		IEnumerable<Jalnora.SELDAZO.Common.IStandardGridColumn> IStandardGridContent.Columns
		{
			get
			{
				return Children.Cast<IStandardGridColumn>();
			}
		}

		/// <summary>
		/// Columns add no code for the active view.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		#endregion
		#region IVariablesGenerator Members

		/// <summary>
		/// The column container declares no variables of its own; an empty sequence is returned.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region IContentPageProperties Members

		/// <summary>
		/// Exposes the inherited FormDesignerPart through the explicit IContentPageProperties
		/// member; this node is handed to the paging default and visibility helpers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return base.FormDesignerPart; }
		}

		#endregion
	}
}
