/*
 * Models the columns collection of a grid in the web panel designer and turns its child nodes into
 * web form markup. Paging, scrolling and runtime-column properties are stored in the node's
 * property bag. Defaults and visibility for the four paging properties come from
 * ContentPagePropertiesBasicFunctions, and the column-selection default comes from
 * WebPanelDesignerSettings. Children are created from candidate attributes as SDT variable,
 * attribute or variable nodes, depending on the parent grid. GetWebForm and GetAbstractWebForm
 * then concatenate the children's output in child order, while the grid element members derive
 * control names from the parent GridNode's internal name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[IconDef("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons),
				InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty,
			IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
	{
		#region Properties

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
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
        {
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
        }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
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
		/// Unlike the properties above, these three are read and written through a shared property
		/// definition instance against the node's Attributes bag, not by name through
		/// GetPropertyValue.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get { return PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes as IPropertyBag); }
			set { PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes as IPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return PropertyDefinitions.FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes as IPropertyBag); }
			set { PropertyDefinitions.FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes as IPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get { return Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.GetValue(this.Attributes as IPropertyBag); }
			set { Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.SetValue(this.Attributes as IPropertyBag, value); }
		}

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode; IsVisibleProperty checks for that,
		/// while AddAttribute relies on the parent being a grid.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		#endregion

		#region override

		/// <summary>
		/// Only AllowRuntimeColumnSelection and the four paging properties get defaults here. The
		/// paging ones return the helper's own result, and any other name yields false with a null
		/// value. For AllowRuntimeColumnSelection the result is true whenever the settings value
		/// read from the model is non-null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
			}
			else
			{
				value = null;
				if (propertyName == "PagingMode" || propertyName == "ScrollBar" || propertyName == "PageOptions" || propertyName == "Page")
				{
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				}
			}

			return value != null;
		}

		/// <summary>
		/// Any property name outside the five handled here raises WebPanelDesignerException naming
		/// the property and the node path, so a new property that declares a visible resolver must
		/// also be handled in this method.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "PagingMode" || propertyName == "ScrollBar" || propertyName == "PageOptions" || propertyName == "Page")
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			else if (propertyName == "AllowRuntimeColumnSelection")
			{
				// Shown when the parent grid generates grid settings, or when the form's root uses
				// the Abstract generator even if the parent is not a grid.
				return (GetParentBaseGridNode() != null && GetParentBaseGridNode().GenerateGridSettings)
					|| (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Freezing column titles is offered only with the Normal generator and only when rows do
		/// not scroll infinitely inside the grid itself. InfiniteScrolling with any ScrollBar value
		/// other than Grid still leaves it enabled.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !HasInfiniteScrollInGrid() && ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Normal);
		}

		public bool HasInfiniteScrollInGrid()
        {
			return this.PagingMode == Nodes.PagingMode.InfiniteScrolling && this.ScrollBar == Nodes.ScrollBar.Grid;
		}

		public override string ImageName
		{
			get { return "GridColumns"; }
		}

        /// <summary>
        /// Splits the comma-separated AvailableConditionalClasses setting and trims each entry, so
        /// "Highlight, Warning" yields {"Highlight", "Warning"}.
        /// </summary>
        public string[] GetAvailableClasses()
        {
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}
        #endregion

		/// <summary>
		/// Get the GridNode parent of this node
		/// </summary>
		private GridNode GridNode
        {
			// The cast throws InvalidCastException when the parent is not a GridNode, unlike
			// GetParentBaseGridNode, which returns null.
			get
            {
				return (GridNode)this.Parent;
            }
        }

		/// <summary>
		/// Under a multiple-selection node only actions, action groups and variables are allowed.
		/// Otherwise the first allowed type is SDTVariableNode when the grid is based on an SDT and
		/// AttributeNode when it is not, followed by variables, actions and action groups.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}

			if ((this.Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);

			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

        #region Candidate attributes logic

        /// <summary>
        /// A null or empty list adds nothing; otherwise each candidate becomes one child, in list
        /// order, through AddAttribute.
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
		/// Add a new candidate Attribute to the GridColumnsNode
		/// </summary>
		/// <param name="att">Attribute that will be added to the Node</param>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			BaseGridNode parentGrid = GetParentBaseGridNode();

			// An SDT-based grid takes precedence over useAttributes: every candidate becomes an
			// SDTVariableNode bound to the grid's SDT and the candidate's field.
			if (parentGrid.GridSDT != null)
			{
				SDTVariableNode sdtVarNode = new SDTVariableNode(this, FormDesignerPart);
				sdtVarNode.SDT = parentGrid.GridSDT;
				sdtVarNode.CandidateInternalName = att.CandidateInternalName;
				sdtVarNode.Field = att.Field;
				this.AddNewChild(sdtVarNode);
				return;
			}

			if (useAttributes)
			{
				// With useAttributes set, candidates not based on an attribute are skipped
				// entirely rather than falling back to a variable.
				if (att.BasedOn.BasedOn != BasedOnType.Attribute)
					return;

				AttributeNode attNode = new AttributeNode(this, FormDesignerPart);

				attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				this.AddNewChild(attNode);
				return;
			}

			// Otherwise a variable is created from the candidate's base. Both load flags end up
			// set when the grid has a base transaction and a data provider.
			VariableNode varNode = new VariableNode(this, FormDesignerPart);
			varNode.BasedOn = att.BasedOn;
			varNode.Visible = att.VisibleDefault;
			varNode.CandidateInternalName = att.Name;
			if (parentGrid.BaseTrn != null)
				varNode.LoadFromAttribute = true;
			if (parentGrid.DataProvider != null)
				varNode.LoadFromDataProvider = true;
			this.AddNewChild(varNode);
		}
		#endregion


		public string GetWebForm(WebFormPart webFormPart)
        {
			StringBuilder sb = new StringBuilder();
			// Every child must implement IWebFormGenerator, since the cast throws otherwise; the
			// output follows Children order.
			foreach (BaseDesignerNode node in Children)
				sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
			return sb.ToString();
        }

		public string GetAbstractWebForm(WebFormPart webFormPart)
        {
			StringBuilder sb = new StringBuilder();
			// Unlike GetWebForm, this skips children that do not implement
			// IAbstractWebFormGenerator instead of failing.
			foreach (IAbstractWebFormGenerator node in Children.OfType<IAbstractWebFormGenerator>())
				sb.Append(node.GetAbstractWebForm(webFormPart));
			return sb.ToString();
        }

		public override int GetHelpPageId()
		{
			return 20551;
		}

        /// <summary>
        /// The columns element carries no security check or active-view code of its own; its code
        /// and container table name come from the parent grid's internal name.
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
        /// The iterator is lazy and yields the paging and settings container names first.
        /// Action-region controls are checked only when the grid has an actions container, because
        /// HasActionWithPosition reads that container directly.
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
			if (this.GridNode.IWebFormActionsContainer == null)
			{
				yield break;
			}
			if (this.HasActionWithPosition("Grid-Associated (Left)"))
            {
				yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
            }
			if (this.HasActionWithPosition("Grid-Associated (Right)"))
			{
				yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
			}
		}

		/// <summary>
		/// A region counts as used when the actions container has an action there, or when an
		/// export generator marked ShouldBeGenerated sits at that exact position string. Callers
		/// need a non-null IWebFormActionsContainer on the grid.
		/// </summary>
		public bool HasActionWithPosition(string region)
        {
			if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition(region))
				return true;
			return ((ImportExportGenerators)this.GridNode.ExportGenerators).List.Where(g => g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null;
        }

        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
			// GridColumns does not declare any variables.
			return Enumerable.Empty<FormVariable>();
        }

        /// <summary>
        /// Children are cast lazily during enumeration, so a child that is not an
        /// IStandardGridColumn throws only when it is reached.
        /// </summary>
        IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
        {
			get
            {
				return base.Children.Cast<IStandardGridColumn>();
            }
        }

        /// <summary>
        /// Exposes the inherited FormDesignerPart for IContentPageProperties, which the paging
        /// default and visibility helpers receive through this node.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart => this.FormDesignerPart;
    }
}
