/*
 * Defines a designer node that sits under a grid node and holds its column children, exposing
 * paging, scrolling and column-behaviour properties to the designer. Defaults and visibility for
 * the paging group are delegated to ContentPagePropertiesBasicFunctions, while the
 * runtime-column-selection default is read from the model's web panel designer settings. When
 * columns are inferred from attributes, each candidate becomes an SDT variable, attribute or
 * variable child, depending on the parent grid's SDT and the useAttributes flag. Form generation
 * concatenates each child's output in Children order. The grid-element members report the parent
 * grid's code, containers, paging and settings controls, and action regions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, @"LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent
    {
		#region properties

		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
        [NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

        [NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

        [NodePropertyDefinition(Definition=typeof(AllowRuntimeColumnReorderProperty))]
        public RuntimeColumnReorderValue AllowRuntimeColumnReorder
        {
            // Unlike the property-bag accessors above, these three read and write Attributes
            // through a singleton property definition rather than by property name.
            get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
            set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
        }

		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
        public FreezeColumnTitlesEnum FreezeColumnTitles
        {
            get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
            set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
        }

		[NodePropertyDefinition(Definition=typeof(HorizontalScrollProperty))]
        public HorizontalScrollEnum HorizontalScroll
        {
            get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
            set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
        }

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		#endregion

		#region Accesors

		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true with a value only for the listed names; for any other name, value is set to
		/// null, so the final comparison always yields false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "AllowRuntimeColumnSelection":
					// Read from the model's settings on every call, so the default tracks the
					// current settings rather than a cached copy.
					value = Settings.WebPanelDesignerSettings.Get(FormDesignerPart.Model).AllowRuntimeColumnSelection;
					return true;
			}
            value = null;
            return value != null;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Unlike GetDefaultValue, an unlisted name throws instead of returning false, so any new
		/// property whose visibility resolves here must be added to this switch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "PagingMode":
				case "ScrollBar":
				case "Page":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "AllowRuntimeColumnSelection":
					// Requires the parent to be a BaseGridNode. When grid settings are generated
					// the property is always shown; otherwise it is shown only when the root form
					// uses the AbstractLayout generator.
					if (GetParentBaseGridNode().GenerateGridSettings)
						return true;
					else
						return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			// Enabled only under the LayoutGrid generator and without grid-level infinite
			// scrolling; for example, PagingMode InfiniteScrolling with ScrollBar Grid disables it
			// even under LayoutGrid.
			return !HasInfiniteScrollInGrid() && ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LayoutGrid);
		}

		public bool HasInfiniteScrollInGrid()
		{
			// Both conditions must hold: infinite scrolling with a ScrollBar other than Grid
			// returns false.
			return (this.PagingMode == PagingMode.InfiniteScrolling) && (this.ScrollBar == ScrollBar.Grid);
		}
		#region IGetAvailableConditionalColumnClasses Members

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry, so "a, b" becomes the two
			// classes "a" and "b".
			return ((FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses).Split(new Char[] { ',' })).Select(s => s.Trim()).ToArray();
		}

		#endregion

		#endregion

		#region Helpers

		private GridNode GridNode
		{
			// A direct cast, so it throws InvalidCastException if the parent is not a GridNode,
			// whereas GetParentBaseGridNode returns null in that case.
			get { return (GridNode)this.Parent; }
		}

		#endregion

		#region Base import/export sdts

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection grandparent, only actions, action groups and variables
			// are offered; attribute and SDT variable columns are not.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// Otherwise the grid's SDT selects the data column type: SDT variables when an SDT
				// is set, attributes when it is not. Variables, actions and action groups are
				// allowed in both cases.
				if ((this.Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
			}
		}

		/// <summary>
		/// A null or empty list adds nothing; otherwise children are added in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, useAttributes);
			}
		}

		void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// The SDT check runs first, so when the grid has an SDT the useAttributes flag is
			// ignored and each candidate becomes an SDT variable bound to its field.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode newSDTVariable = new SDTVariableNode(this, FormDesignerPart);

				newSDTVariable.SDT = (this.Parent as BaseGridNode).GridSDT;
				newSDTVariable.CandidateInternalName = att.CandidateInternalName;
				newSDTVariable.Field = att.Field;
				AddNewChild(newSDTVariable);

				return;
			}

			// With useAttributes set, only candidates based on an attribute produce a child; all
			// other candidates return without adding anything, rather than falling through to the
			// variable branch.
			if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode newAttribute = new AttributeNode(this, FormDesignerPart);

					newAttribute.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
					newAttribute.Visible = att.VisibleDefault;
					AddNewChild(newAttribute);
				}

				return;
			}

			VariableNode newVariable = new VariableNode(this, FormDesignerPart);

			newVariable.BasedOn = att.BasedOn;
			newVariable.Visible = att.VisibleDefault;
			newVariable.CandidateInternalName = att.Name;

			// These two flags are independent, so a variable can be marked to load from both the
			// transaction and the data provider.
			if ((this.Parent as BaseGridNode).BaseTrn != null)
				newVariable.LoadFromAttribute = true;
			if ((this.Parent as BaseGridNode).DataProvider != null)
				newVariable.LoadFromDataProvider = true;

			AddNewChild(newVariable);
		}
		#endregion
		
		/// <summary>
		/// Each child is cast to IWebFormGenerator by the foreach, and a child that does not
		/// implement it throws. The result is the children's output concatenated in child order.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (IWebFormGenerator wfg in Children)
				sb.Append(wfg.GetWebForm(webFormPart));

			return sb.ToString();
		}
		/// <summary>
		/// Same pattern as GetWebForm, but it requires every child to implement
		/// IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (IAbstractWebFormGenerator wfg in Children)
				sb.Append(wfg.GetAbstractWebForm(webFormPart));

			return sb.ToString();
		}
		public override int GetHelpPageId()
		{
			return 20551;
		}

		#region IGridElementContent Members

		/// <summary>
		/// The columns view reports no security, so the condition below is null.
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
		/// The code identifies the view by the parent grid's internal name, not by this node's
		/// name.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return this.GridNode.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			// Names are yielded in a fixed order: the paging container, then the settings
			// container, then the left and right action regions.
			if (this.GridNode.ShouldGeneratePaging())
				yield return IGridExtensions.PagingControlContainerName(this.GridNode.InternalName);

			if (this.GridNode.ShouldGenerateGridSettings())
				yield return IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName);

			// Action regions are checked only when the grid has an actions container; each
			// region's control name is derived from the grid's internal name for that region.
			if (this.GridNode.IWebFormActionsContainer != null)
			{
				String region;

				region = "Grid-Associated (Left)";
				if (this.HasActionWithPosition(region))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion(region));

				region = "Grid-Associated (Right)";
				if (HasActionWithPosition(region))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion(region));
			}
		}

		public bool HasActionWithPosition(String region)
		{
			// True if the actions container has an action in the region, or if any export
			// generator that should be generated is positioned there. Requires the container to be
			// an ActionsNode.
			if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
				return true;

			return ((ImportExportGenerators)this.GridNode.ExportGenerators).List.Where(g => g.ShouldBeGenerated).Where(x => x.Position == region).FirstOrDefault() != null;
		}
		/// <summary>
		/// Contributes no code when the view becomes active.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		#endregion

		/// <summary>
		/// The columns node declares no form variables of its own.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// The cast is lazy, so a child that does not implement IStandardGridColumn throws only
		/// when the sequence is enumerated.
		/// </summary>
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns => Children.Cast<IStandardGridColumn>();

		FormDesignerPart IContentPageProperties.FormDesignerPart => FormDesignerPart;
	}
}
