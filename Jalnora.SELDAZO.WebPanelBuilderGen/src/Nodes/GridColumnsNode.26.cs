/*
 * Designer node for the column area of a grid. It keeps paging, scrolling, freeze,
 * horizontal-scroll, runtime-column-selection and conditional-row-class settings in the node's
 * property storage, and answers defaults and visibility for some of them in GetDefaultValue and
 * IsVisibleProperty. The four paging properties are delegated to
 * ContentPagePropertiesBasicFunctions. Children are built from candidate attributes as SDT fields,
 * variables or attributes, depending on the parent grid and the useAttributes flag. Web form
 * output is the concatenation of the children's output, and the IGridElementContent members report
 * the parent grid's code and related control names.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Interop;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Artech.Genexus.Common;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebForms;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Grid;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PropertyFunctions;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Providers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using SELDAZO.Packages.Editors.UI.Base;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SingleGridActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.AMK;

using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two VariableDef names match the FormVariable names yielded by GetVariables, which are
	/// produced only for the Cards generator when the node has an action group.
	/// </summary>
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons),
		InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("InGridActionGroupsItem", VariableVisibilityType_Enum.VisibleVariable, "InGridActionGroupsItem_{InternalName}", true)]
	[VariableDef("InGridActionGroups", VariableVisibilityType_Enum.VisibleVariable, "InGridActionGroups_{InternalName}", true)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent,  INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator
	{
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Rows Per Page")]
		[NodePropertyDefinition]
		public	int Page
		{
			get { return base.GetPropertyValue<int>("Page"); }
			set { this.SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		public	PagingMode PagingMode
		{
			get { return base.GetPropertyValue<PagingMode>("PagingMode"); }
			set { this.SetPropertyValue("PagingMode", value); }
		}

		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public	ScrollBar ScrollBar
		{
			get { return base.GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { this.SetPropertyValue("ScrollBar", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[NodePropertyDefinition]
		public	string PageOptions
		{
			get { return base.GetPropertyValue<string>("PageOptions"); }
			set { this.SetPropertyValue("PageOptions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public	bool AllowRuntimeColumnSelection
		{
			get { return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// Unlike the properties above, this value is read and written through the
		/// FreezeColumnTitlesProperty instance over Attributes, not through
		/// GetPropertyValue/SetPropertyValue.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public Jalnora.SELDAZO.Common.FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return (Jalnora.SELDAZO.Common.FreezeColumnTitlesEnum)FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
			set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public Jalnora.SELDAZO.Common.HorizontalScrollEnum HorizontalScroll
		{
			get { return (Jalnora.SELDAZO.Common.HorizontalScrollEnum)HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
			set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get { return base.GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { this.SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode; the callers below dereference the
		/// result directly.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}



		/// <summary>
		/// Returns true only when a default is supplied in value. For AllowRuntimeColumnSelection
		/// the default comes from the model's WebPanelDesignerSettings, and the four paging
		/// properties are delegated. Any other name yields value null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection": {
					value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
					return true;
				}
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions": {
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				}
				default: {
					value = null;
					break;
				}
			}

			return value != null;
		}

		/// <summary>
		/// AllowRuntimeColumnSelection is visible whenever the parent grid generates grid settings,
		/// and otherwise only under the Classic generator. Paging properties are delegated, and an
		/// unhandled property name throws instead of returning false.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection": {
					if (this.GetParentBaseGridNode().GenerateGridSettings)
						return true;

					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;
				}
				case "PageOptions":
				case "PagingMode":
				case "Page":
				case "ScrollBar": {
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				}
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Enabled only under the Cards generator and not with infinite scroll inside the grid. For
		/// example, PagingMode InfiniteScrolling with ScrollBar Grid gives false even under Cards.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !HasInfiniteScrollInGrid() && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Cards;
		}

		/// <summary>
		/// Both conditions are needed: infinite scrolling with a non-Grid scroll bar gives false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}

		/// <summary>
		/// Splits the settings' comma-separated list and trims each entry, so "Red, Blue" becomes
		/// ["Red", "Blue"].
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}

		/// <summary>
		/// A direct cast, so it throws InvalidCastException when the parent is not a GridNode,
		/// unlike GetParentBaseGridNode.
		/// </summary>
		private GridNode GridNode
		{
			get { return (GridNode)this.Parent; }
		}

		/// <summary>
		/// When the grandparent is a MultipleSelectionNode, only actions, action groups and
		/// variables are allowed. Otherwise an SDT-based grid accepts SDTVariableNode children in
		/// place of AttributeNode children, plus variables, actions and action groups.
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


		/// <summary>
		/// A null or empty list adds nothing. Otherwise each attribute is added in list order
		/// through AddAttribute.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					this.AddAttribute(att, useAttributes);
				}
			}
		}

		/// <summary>
		/// Chooses one child kind per candidate. A grid with an SDT always gets an SDT field node,
		/// whatever useAttributes says. Without an SDT, useAttributes false gives a variable node,
		/// and true gives an attribute node.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode SDTVariableNode;
			VariableNode VariableNode;
			AttributeNode AttributeNode;

			// This check comes first, so SDT grids ignore useAttributes entirely.
			if (this.GetParentBaseGridNode().GridSDT != null)
			{
				SDTVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
				SDTVariableNode.SDT = this.GetParentBaseGridNode().GridSDT;
				SDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				SDTVariableNode.Field = att.Field;
				this.AddNewChild(SDTVariableNode);
				return;
			}

			if (!useAttributes)
			{
				VariableNode = new VariableNode(this, this.FormDesignerPart);
				VariableNode.BasedOn = att.BasedOn;
				VariableNode.Visible = att.VisibleDefault;
				VariableNode.CandidateInternalName = att.Name;
				// Both load flags can end up set when the grid has a base transaction and a data
				// provider.
				if (this.GetParentBaseGridNode().BaseTrn != null)
					VariableNode.LoadFromAttribute = true;

				if (this.GetParentBaseGridNode().DataProvider != null)
					VariableNode.LoadFromDataProvider = true;

				this.AddNewChild(VariableNode);
				return;
			}

			// When attributes are requested, candidates not based on an attribute are skipped with
			// no child added.
			if (att.BasedOn.BasedOn != BasedOnType.Attribute)
				return;

			AttributeNode = new AttributeNode(this, this.FormDesignerPart);
			AttributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
			AttributeNode.Visible = att.VisibleDefault;
			this.AddNewChild(AttributeNode);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();

			// The foreach casts each child to IWebFormGenerator, so every child must implement it
			// or an InvalidCastException is thrown. Output follows child order.
			foreach (IWebFormGenerator iWebFormGenerator in this.Children)
			{
				sb.Append(iWebFormGenerator.GetWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();

			// Same rule as GetWebForm: every child must implement IAbstractWebFormGenerator.
			foreach (IAbstractWebFormGenerator iAbstractWebFormGenerator in this.Children)
			{
				sb.Append(iAbstractWebFormGenerator.GetAbstractWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

		bool IGridElementContent.HasSecurity()
		{
			return false;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}


		/// <summary>
		/// The grid element is identified by the parent grid's internal name, and the container
		/// table name below is derived from the same name.
		/// </summary>
		string IGridElementContent.GetCode()
		{

			return GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(GridNode.InternalName);
		}


		/// <summary>
		/// Names are yielded in a fixed order: paging container, settings container, then the left
		/// and right grid-associated action regions. The region names are checked only when the
		/// grid has an actions container, which HasActionWithPosition dereferences.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
			{
				yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(this.GridNode.InternalName);
			}

			if (this.GridNode.ShouldGenerateGridSettings())
			{
				yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(this.GridNode.InternalName);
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


			yield break;

		}

		/// <summary>
		/// A region counts as used when the grid's actions container has an action there or any
		/// export generator has that exact Position string. The actions container must be non-null.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			return this.GridNode.IWebFormActionsContainer.HasActionWithPosition(region) || (((ExportGenerators)this.GridNode.ExportGenerators).List.FirstOrDefault(x => x.Position == region) != null);
		}

		/// <summary>
		/// Adds no code to the builder.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{

		}

		/// <summary>
		/// Yields nothing unless the generator is Cards and at least one ActionGroupNode child
		/// exists. In that case it yields the collection variable first, then its item variable,
		/// each typed by parsing a type name against the model.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Cards && this.GetChildrenByType<ActionGroupNode>().Any())
			{
				Variable varInGridActionGroups = new Variable(varPart);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(this.FormDesignerPart.Model, "K2BT_GridActionGroups", varInGridActionGroups);
				yield return new FormVariable(varInGridActionGroups, "InGridActionGroups");

				Variable varInGridActionGroupsItem = new Variable(varPart);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(this.FormDesignerPart.Model, "K2BT_GridActionGroups.Item", varInGridActionGroupsItem);
				yield return new FormVariable(varInGridActionGroupsItem, "InGridActionGroupsItem");
			}

			yield break;

		}
		/// <summary>
		/// Explicit implementation that forwards to the node's own FormDesignerPart.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}

	}
}
