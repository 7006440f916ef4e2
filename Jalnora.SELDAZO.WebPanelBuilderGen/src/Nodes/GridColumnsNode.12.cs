/*
 * Represents the column list of a web panel grid in the designer and generates its form content.
 * Paging, scroll and column-selection settings live in the node's property bag, and their defaults
 * and visibility are resolved by GetDefaultValue and IsVisibleProperty. The column reorder,
 * freeze-titles and horizontal-scroll settings go through property-definition singletons over
 * Attributes instead. Which child types are allowed depends on the parent grid and the node above
 * it, and InferGridContentFromAttributes builds those children from candidate attributes. Form
 * generation joins the children's output in child order, while the grid-element members report
 * names and controls taken from the parent GridNode.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Attributes.Common;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

using LanviRa.Temp;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.IDE;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("Columns", false,
		"LanviRa.Resources.Icons, GridColumns",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, ChildrenOrdered=false)]

	[IconDefAttribute("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons))]

	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
	{
		#region Properties

		/// <summary>
		/// Stored in the property bag under "Page"; GetDefaultValue and IsVisibleProperty send this
		/// name to ContentPagePropertiesBasicFunctions.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get
			{
				return GetPropertyValue<int>("Page");
			}
			set
			{
				SetPropertyValue("Page", value);
			}
		}

		/// <summary>
		/// Read together with ScrollBar by HasInfiniteScrollInGrid; its default and visibility are
		/// resolved the same way as Page.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get
			{
				return GetPropertyValue<PagingMode>("PagingMode");
			}
			set
			{
				SetPropertyValue("PagingMode", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get
			{
				return GetPropertyValue<ScrollBar>("ScrollBar");
			}
			set
			{
				SetPropertyValue("ScrollBar", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get
			{
				return GetPropertyValue<string>("PageOptions");
			}
			set
			{
				SetPropertyValue("PageOptions", value);
			}
		}

		/// <summary>
		/// Default comes from the model's WebPanelDesignerSettings, and visibility depends on the
		/// parent grid and the root form's generator (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				return GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			set
			{
				SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		/// <summary>
		/// Unlike the bag-backed properties above, the value is read and written by the property
		/// definition's singleton against this node's Attributes.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get
			{
				return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		/// <summary>
		/// ISEnabledFreezeColumnTitlesProperty below combines paging, scroll bar and generator to
		/// give the enabled state that goes with this setting.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get
			{
				return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get
			{
				return HorizontalScrollProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				HorizontalScrollProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses");
			}
			set
			{
				SetPropertyValue("ConditionalRowClasses", value);
			}
		}

		#endregion

        /// <summary>
        /// Uses "as", so the result is null when the parent is not a BaseGridNode.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

		#region INodeGetDefaultValue Members
        /// <summary>
        /// Direct cast, so reading this throws InvalidCastException when the parent is not a
        /// GridNode.
        /// </summary>
        private GridNode GridNode
        {
            get
            {
                return (GridNode)Parent;
            }
        }
		/// <summary>
		/// Returns true only when a default was produced. AllowRuntimeColumnSelection always yields
		/// a settings value, and the four paging names defer to the shared helper. Any other name
		/// leaves value null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
            {
                value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
                return true;
            }
            else if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
            {
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            }
			return (value != null);
		}

		/// <summary>
		/// Handles only the four paging names and AllowRuntimeColumnSelection; any other name
		/// throws WebPanelDesignerException with the name and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Page" || propertyName == "PagingMode" || propertyName == "PageOptions" || propertyName == "ScrollBar")
			{
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
            else if (propertyName == "AllowRuntimeColumnSelection")
            {
                // When the parent grid generates grid settings the option is shown; otherwise it
                // is shown only if the root WebFormNode uses the abstract generator.
                if (this.GetParentBaseGridNode().GenerateGridSettings)
                    return true;
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractGenerator;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(
					LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, 
					propertyName, this.Path));
            }
		}
		#endregion

        public bool ISEnabledFreezeColumnTitlesProperty()
        {
            // Example: PagingMode InfiniteScrolling with ScrollBar Grid gives false whatever the
            // generator; any other combination gives true only under the standard generator.
            return !HasInfiniteScrollInGrid() && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.StandardGenerator;
        }

        public bool HasInfiniteScrollInGrid()
        {
            // Both conditions are needed; infinite scrolling with a scroll bar other than Grid
            // returns false.
            return (this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid);
        }

        #region IWebFormGenerator members

		public override string ImageName
		{
			get { return "GridColumns"; }
		}
        #endregion

        #region IGetAvailableConditionalColumnClasses members
        public string[] GetAvailableClasses()
        {
            // The comma-separated list comes from the part's WebPanelDesignerSettings.
            string classesString = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses;

            // Example: "A, B ,C" becomes ["A","B","C"]; an empty string yields one empty entry,
            // not an empty array.
            return classesString.Split(',').Select(s => s.Trim()).ToArray();
        }
        #endregion

        #region GetVariables
        /// <summary>
        /// Under a MultipleSelectionNode grandparent, only actions, action groups and variables may
        /// be added, with no attribute or SDT columns. Otherwise the first allowed type is
        /// SDTVariableNode when the grid is SDT-based and AttributeNode when it is not.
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
        #endregion

        #region InferContent members
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing; otherwise children are added in list order.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, useAttributes);
                }
            }
        }
        /// <summary>
        /// Chooses the kind of column to create. An SDT on the parent grid takes precedence over
        /// useAttributes, so SDT grids always get SDTVariableNode children.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            SDTVariableNode node;
            VariableNode child;
            AttributeNode columnAttribute;
            if (this.GetParentBaseGridNode().GridSDT != null)
            {
                node = new SDTVariableNode(this, this.FormDesignerPart);
                node.SDT = this.GetParentBaseGridNode().GridSDT;
                node.CandidateInternalName = att.CandidateInternalName;
                node.Field = att.Field;
                this.AddNewChild(node);
            }
            else if (useAttributes)
            {
                // In attribute mode a candidate whose BasedOn is not an attribute is skipped and
                // no column is added for it.
                if (att.BasedOn.BasedOn != BasedOnType.Attribute)
                    return;

                columnAttribute = new AttributeNode(this, this.FormDesignerPart);
                columnAttribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                columnAttribute.Visible = att.VisibleDefault;
                this.AddNewChild(columnAttribute);
            }
            else
            {
                // Variable columns keep the candidate's BasedOn, default visibility and name as
                // the internal-name candidate.
                child = new VariableNode(this, this.FormDesignerPart);
                child.BasedOn = att.BasedOn;
                child.Visible = att.VisibleDefault;
                child.CandidateInternalName = att.Name;
                // Both load flags can be set when the grid has a base transaction and a data
                // provider.
                if (this.GetParentBaseGridNode().BaseTrn != null)
                    child.LoadFromAttribute = true;
                if (this.GetParentBaseGridNode().DataProvider != null)
                    child.LoadFromDataProvider = true;
                this.AddNewChild(child);
            }
        }
        #endregion

        #region IWebFormGenerator members
        /// <summary>
        /// Joins the children's generated markup in Children order, with no separator.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            foreach (BaseDesignerNode node in this.Children)
            {
                IWebFormGenerator wNode = node as IWebFormGenerator;
                sb.Append(wNode.GetWebForm(webFormPart));
            }
            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator members
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // OfType skips children that do not implement IAbstractWebFormGenerator, so they add
            // nothing to the output.
            foreach (IAbstractWebFormGenerator node in this.Children.OfType<IAbstractWebFormGenerator>())
            {
                sb.Append(node.GetAbstractWebForm(webFormPart));
            }
            return sb.ToString();
        }
        #endregion

        #region Help members
        public override int GetHelpPageId()
        {
            return 20551;
        }
        #endregion

        #region IGridElementContent members
        /// <summary>
        /// Grid column content carries no security condition, so no condition text is returned.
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
            // The code is the parent grid's internal name, not this node's.
            return this.GridNode.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
        }

        string IGridElementContent.GetContainerTableName()
        {
            return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
        }

        /// <summary>
        /// Yields names in a fixed order: paging container, settings container, then the left and
        /// right action regions. With no actions container, only the first two can be produced.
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
        /// True if the grid's ActionsNode has an action at the region, or if an export generator
        /// that should be generated has that Position. Both checks require an actions container,
        /// because the first cast is done on it.
        /// </summary>
        public bool HasActionWithPosition(string region)
        {
            if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
                return true;
            Func<ImportExportGenerator, bool> predicate = x => x.Position == region;
            return GridNode.ExportGenerators.List.Where(g => g.ShouldBeGenerated).FirstOrDefault(predicate) != null;
        }

        /// <summary>
        /// Grid columns add no on-active-view code.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }
        #endregion

        #region IVariablesGenerator members

        /// <summary>
        /// The node declares no form variables of its own.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion

        #region IStandardGridContent Members

        IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
        {
            get
            {
                // Cast is lazy, so a child that does not implement IStandardGridColumn raises
                // InvalidCastException only when enumeration reaches it.
                return this.Children.Cast<IStandardGridColumn>();
            }
        }

        #endregion

        /// <summary>
        /// Explicit implementation exposing the inherited FormDesignerPart to
        /// IContentPageProperties callers.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get
            {
                return this.FormDesignerPart;
            }
        }
    }
}
