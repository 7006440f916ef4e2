/*
 * Represents the column area of a grid in the web panel designer. Its paging, scrolling and column
 * options are stored on the node, and it resolves defaults and visibility for some of them. It
 * limits which child node types may be added and can create those children from candidate
 * attributes. It builds web form markup by joining its children's output in order. Through the
 * grid-content interfaces it reports its parent grid's code, container name and related control
 * names. Most members reach the parent grid through Parent, so the node is expected to sit
 * directly under a grid node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Factories;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.GenerationHelpers;
using A = Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, 
		IWebFormGenerator, 
		IAbstractWebFormGenerator,
		IGridElementContent,
		INodeGetDefaultValue,
		IContentPageProperties,
		INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator,
		IStandardGridContent
	{
		/// <summary>
		/// The getter and setter look the value up by the string key "Page", so the key must stay
		/// in step with the names tested in GetDefaultValue and IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { ((BaseDesignerNode)this).SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeVisibleResolver("Page")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			// Together with ScrollBar, this value decides HasInfiniteScrollInGrid, which in turn
			// controls whether FreezeColumnTitles is enabled.
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { ((BaseDesignerNode)this).SetPropertyValue("PagingMode", value); }
		}

		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { ((BaseDesignerNode)this).SetPropertyValue("ScrollBar", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { ((BaseDesignerNode)this).SetPropertyValue("PageOptions", value); }
		}

	    [BaseDesignerNodeDefaultValueResolver("")]
	    [BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { ((BaseDesignerNode)this).SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

        /// <summary>
        /// Unlike the keyed properties above, these three hand storage to singleton property
        /// definition objects that read and write the node's Attributes collection directly.
        /// </summary>
        [NodePropertyDefinition(Definition=typeof(AllowRuntimeColumnReorderProperty))]
        public RuntimeColumnReorderValue AllowRuntimeColumnReorder
        {
            get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(base.Attributes); }
            set { AllowRuntimeColumnReorderProperty.Instance.SetValue(base.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
        public FreezeColumnTitlesEnum FreezeColumnTitles
        {
            get { return FreezeColumnTitlesProperty.Instance.GetValue(base.Attributes); }
            set { FreezeColumnTitlesProperty.Instance.SetValue(base.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
        public HorizontalScrollEnum HorizontalScroll
        {
            get { return HorizontalScrollProperty.Instance.GetValue(base.Attributes); }
            set { HorizontalScrollProperty.Instance.SetValue(base.Attributes, value); }
        }

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { ((BaseDesignerNode)this).SetPropertyValue("ConditionalRowClasses", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			return ((BaseDesignerNode)this).Parent as BaseGridNode;
		}

		/// <summary>
		/// Page, ScrollBar, PagingMode and PageOptions get their defaults from the shared
		/// content-page helper. AllowRuntimeColumnSelection takes its default from the model's web
		/// panel designer settings and always reports success. Any other name leaves value null, so
		/// the final branch returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = (object)null;
			if (propertyName == "Page" || propertyName == "ScrollBar" || (propertyName == "PagingMode" || propertyName == "PageOptions"))
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, (IContentPageProperties)this, out value);
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = (object)WebPanelDesignerSettings.Get(((IContentPageProperties)this).FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}
			else
				return value != null;
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The paging properties share their visibility rules with other content-page nodes
			// through the common helper.
			if (propertyName == "Page" || propertyName == "ScrollBar" || (propertyName == "PagingMode" || propertyName == "PageOptions"))
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, (IContentPageProperties)this);
			}
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				// AllowRuntimeColumnSelection is shown when the parent grid generates grid
				// settings. Otherwise it is shown only when the root form uses the DVelop
				// generator.
				if (this.GetParentBaseGridNode().GenerateGridSettings)
					return true;
				return (((IContentPageProperties)this).FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DVelop;
			}

			// Every property whose visibility resolver routes here must be handled above, because
			// any other name throws.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, ((BaseDesignerNode)this).Path));
		}

		public bool ISEnabledFreezeColumnTitlesProperty()
		{
            // Enabled only when the grid has no infinite scrolling of its own and the root form's
            // generator is the enum's default (zero) value.
            return !this.HasInfiniteScrollInGrid() && (((IContentPageProperties)this).FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
		}

		public bool HasInfiniteScrollInGrid()
		{
			// Both conditions are required: InfiniteScrolling with any ScrollBar other than Grid
			// returns false.
			return PagingMode == PagingMode.InfiniteScrolling && ScrollBar == ScrollBar.Grid;
		}

		public String[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry, so "Red, Blue ,Green" gives
			// ["Red", "Blue", "Green"].
			return ((IContentPageProperties)this).FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select<string, string>(s => s.Trim()).ToArray<string>();
		}

		/// <summary>
		/// This is a hard cast, so it throws InvalidCastException when the parent is not a
		/// GridNode. GetParentBaseGridNode returns null in that case instead.
		/// </summary>
		private GridNode GridNode
		{
			get
			{
				return (GridNode)((BaseDesignerNode)this).Parent;
			}
		}

		/// <summary>
		/// The result is an iterator, so the parent chain is checked each time it is enumerated.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection grid, only actions, action groups and variables are
			// allowed. The SDT/attribute choice below is skipped.
			if (((BaseDesignerNode)this).Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof (ActionGroupNode);
				yield return typeof (VariableNode);
				yield break;
			}
			// A grid bound to an SDT takes SDT variable columns in place of attribute columns.
			// Variables and actions are allowed in both cases.
			if ((((BaseDesignerNode)this).Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof (AttributeNode);
			yield return typeof (VariableNode);
			yield return typeof(ActionNode);
			yield return typeof (ActionGroupNode);
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list leaves the children unchanged. Otherwise one child is attempted
			// per attribute, in list order.
			if (candidateAttributes == null || candidateAttributes.Count <= 0)
				return;
            foreach (AbstractAttribute att in candidateAttributes)
				this.AddAttribute(att, useAttributes);
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// An SDT grid always gets an SDT variable column, whatever useAttributes is, copying
			// the candidate's internal name and field.
			if (this.GetParentBaseGridNode().GridSDT != null)
			{
				SDTVariableNode sdtvariableNode = new SDTVariableNode(this, (FormDesignerPart)((BaseDesignerNode)this).FormDesignerPart);
				sdtvariableNode.SDT = this.GetParentBaseGridNode().GridSDT;
				sdtvariableNode.CandidateInternalName = att.CandidateInternalName;
				sdtvariableNode.Field = att.Field;
				this.AddNewChild((BaseDesignerNode)sdtvariableNode);
			}
			else if (!useAttributes)
			{
				VariableNode variableNode = new VariableNode(this, (FormDesignerPart)((BaseDesignerNode)this).FormDesignerPart);
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				variableNode.CandidateInternalName = att.Name;
				// Both load flags can end up true when the parent grid has a base transaction and
				// a data provider.
				if (this.GetParentBaseGridNode().BaseTrn != null)
					variableNode.LoadFromAttribute = true;
				if (this.GetParentBaseGridNode().DataProvider != null)
					variableNode.LoadFromDataProvider = true;
				this.AddNewChild((BaseDesignerNode)variableNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode attributeNode = new AttributeNode(this, (FormDesignerPart)((BaseDesignerNode)this).FormDesignerPart);
				attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attributeNode.Visible = att.VisibleDefault;
				this.AddNewChild((BaseDesignerNode)attributeNode);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Each child must implement IWebFormGenerator or the cast throws. Output order follows
			// the Children order.
			foreach (BaseDesignerNode baseDesignerNode in ((BaseDesignerNode)this).Children)
			{
				IWebFormGenerator webFormGenerator = (IWebFormGenerator)baseDesignerNode;
				stringBuilder.Append(webFormGenerator.GetWebForm(webFormPart));
			}
			return stringBuilder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Same concatenation as GetWebForm, using each child's abstract form.
			foreach (BaseDesignerNode baseDesignerNode in ((BaseDesignerNode)this).Children)
			{
				IAbstractWebFormGenerator formGenerator = (IAbstractWebFormGenerator)baseDesignerNode;
                stringBuilder.Append(formGenerator.GetAbstractWebForm(webFormPart));
			}
			return stringBuilder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

		/// <summary>
		/// This content carries no security. The condition below is null, and
		/// AppendOnActiveViewCode writes nothing.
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
			// The code and the container name both come from the parent grid's internal name.
			return ((BaseDesignerNode)this.GridNode).InternalName;
		}

		A.Objects.Image IGridElementContent.GetButtonImage()
		{
            return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(((BaseDesignerNode)this.GridNode).InternalName);
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
            // Names are yielded lazily in this order: paging container, settings container, then
            // the left and right action-region controls.
            if(this.GridNode.ShouldGeneratePaging())
                yield return IGridExtensions.PagingControlContainerName(this.GridNode.InternalName);
            if (this.GridNode.ShouldGenerateGridSettings())
                yield return IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName);
            // Action regions are checked only when the grid has an actions container, since
            // HasActionWithPosition reads that container.
            if(this.GridNode.IWebFormActionsContainer != null)
            {
                if (this.HasActionWithPosition("Grid-Associated (Left)"))
                    yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                if (this.HasActionWithPosition("Grid-Associated (Right)"))
                    yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
            }
        }

		public bool HasActionWithPosition(String region)
		{
            // A region counts as used if an action is placed there or if any export generator that
            // will be generated sits at that position.
            if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition(region))
                return true;
            return ((ImportExportGenerators)this.GridNode.ExportGenerators).List.Where(g =>
                g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null;
        }

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The column area declares no variables of its own.
			return Enumerable.Empty<FormVariable>();
		}

		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			// Each child is cast to IStandardGridColumn while the sequence is enumerated, so a
			// child of another type fails only at that point.
			get { return Enumerable.Cast<IStandardGridColumn>((System.Collections.IEnumerable)base.Children); }
		}

        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            // Exposes the base part as the concrete FormDesignerPart used by the
            // IContentPageProperties casts throughout this class.
            get { return (FormDesignerPart)FormDesignerPart; }
        }
	}
}
