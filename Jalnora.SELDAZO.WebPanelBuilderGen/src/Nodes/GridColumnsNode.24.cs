/*
 * Represents the Columns node of a grid in the web panel designer. It keeps paging, scrolling,
 * runtime column selection and conditional row class settings in the node's property bag, and it
 * resolves their defaults and visibility. It also decides which child node types a grid may hold,
 * and it can fill the columns from candidate attributes as SDT variable, variable or attribute
 * nodes, depending on the parent grid. Web form and abstract web form text are built by joining
 * each child's own output in child order. For K2BPanel forms that have action groups, it declares
 * two hidden variables that match the class's VariableDef entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Common.Framework.Commands;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Objects;
using Artech.Common.UI;
using Artech.Common.Controls.Design;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts.Layouts;
using Artech.Genexus.Common.CommandSets;
using Artech.Genexus.Common.Controls.Design;
using Artech.Genexus.Common.Commands;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtensionMethods;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Controls.PropertyEditors;

using ControlNames = LanviRa.Utils.ControlNames;
using StringKeyValuePair = Jalnora.SELDAZO.ObjectDesigner.StringKeyValuePair;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two VariableDef entries are hidden variables whose names are built per instance from
	/// InternalName; GetVariables supplies their data types under the same names,
	/// InGridActionGroups and InGridActionGroupsItem.
	/// </summary>
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("InGridActionGroupsItem", VariableVisibilityType_Enum.Hidden, "InGridActionGroupsItem_{InternalName}", true)]
	[VariableDef("InGridActionGroups", VariableVisibilityType_Enum.Hidden, "InGridActionGroups_{InternalName}", true)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator
	{
		/// <summary>
		/// These properties read and write a value in the node's property bag under their own
		/// names; GetDefaultValue and IsVisibleProperty below give defaults and visibility for
		/// Page, PagingMode, ScrollBar, PageOptions and AllowRuntimeColumnSelection.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// FreezeColumnTitles and HorizontalScroll go through shared property definition instances
		/// that read and write this node's Attributes, instead of through the named property
		/// helpers.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
			set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
			set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		/// <summary>
		/// Gets the Parent BaseGridNode
		/// </summary>
		/// <returns></returns>
		public BaseGridNode GetParentBaseGridNode()
		{
			// Uses a safe cast, so it returns null when the parent is not a BaseGridNode; the
			// private GridNode property below casts directly and throws InvalidCastException in
			// that case.
			return this.Parent as BaseGridNode;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The four paging-related properties share their defaults with other content-page
			// nodes, so they are handed off as a group.
			if (propertyName == "ScrollBar" ||
				propertyName == "PagingMode" ||
				propertyName == "PageOptions" ||
				propertyName == "Page")
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			// AllowRuntimeColumnSelection defaults to the model-wide web panel designer setting,
			// and it always reports that a default exists.
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(((FormDesignerPart)FormDesignerPart).Model).AllowRuntimeColumnSelection;
				return true;
			}

			// Any other property has no default here: value is set to null, so the method returns
			// false.
			value = null;
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Page" ||
				propertyName == "PageOptions" ||
				propertyName == "PagingMode" ||
				propertyName == "ScrollBar")
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

			if (propertyName == "AllowRuntimeColumnSelection")
			{
				// Runtime column selection is shown whenever the parent grid generates grid
				// settings; otherwise it is shown only when the root form uses the
				// K2BPanelWithGrid generator.
				if (this.GetParentBaseGridNode().GenerateGridSettings)
					return true;

				return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BPanelWithGrid;
			}

			// A property name not listed above raises an error instead of defaulting to visible,
			// so any new property that relies on this resolver needs its own branch here.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Freeze column titles is enabled only on K2BPanel forms, and not when the grid scrolls
		/// infinitely inside itself; for example, PagingMode InfiniteScrolling with ScrollBar Grid
		/// disables it even on K2BPanel.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return (!this.HasInfiniteScrollInGrid() &&
				(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BPanel);
		}

		/// <summary>
		/// Both conditions must hold; infinite scrolling with any other ScrollBar value returns
		/// false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}

		/// <summary>
		/// Splits the comma-separated AvailableConditionalClasses setting and trims each entry, so
		/// "Red, Green ,Blue" yields Red, Green and Blue; empty entries are kept, so an empty
		/// setting yields one empty string.
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return
					((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.
						Split(',').Select(s => s.Trim()).ToArray();
		}

		private GridNode GridNode
		{
			get
			{
				return (GridNode)this.Parent;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When the grid sits inside a MultipleSelectionNode, only actions, action groups and
			// variables may be added, and no data column type is offered.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}

			// A grid based on an SDT gets SDT variable columns instead of attribute columns; the
			// two are never offered together.
			if ((this.Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);

			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

		/// <summary>
		/// Infers the grid columns from attributes children node.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing; otherwise one column is attempted for each
			// candidate, in list order.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					this.AddAttribute(att, useAttributes);
				}
			}
		}

		/// <summary>
		/// Adds the attribute.
		/// </summary>
		/// <param name="att">The att.</param>
		/// <param name="useAttributes">if set to <c>true</c> creates an attribute node, if false creates a variable node.</param>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{

			// An SDT-based grid takes precedence over useAttributes: every candidate becomes an
			// SDT variable node bound to the grid's SDT and to the candidate's field.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode varNode = new SDTVariableNode(this, (FormDesignerPart)this.FormDesignerPart);
				varNode.SDT = (this.Parent as BaseGridNode).GridSDT;
				varNode.CandidateInternalName = att.CandidateInternalName;
				varNode.Field = att.Field;
				this.AddNewChild(varNode);
				return;
			}

			// With useAttributes false, each candidate becomes a variable based on the same
			// definition and named after the attribute; its two load flags follow the parent
			// grid's base transaction and data provider, and both may be set.
			if (!useAttributes)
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
				return;
			}

			// With useAttributes true, only candidates based directly on an attribute produce a
			// column; any other kind is skipped without notice.
			if (att.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
			{
				AttributeNode attNode = new AttributeNode(this, (FormDesignerPart)this.FormDesignerPart);
				attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				this.AddNewChild(attNode);
			}
		}

		/// <summary>
		/// Each child must implement IWebFormGenerator, because the direct cast throws
		/// InvalidCastException otherwise; column order in the output follows the order of
		/// Children.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();

			foreach (BaseDesignerNode node in this.Children)
			{
				IWebFormGenerator nodeGenerator = (IWebFormGenerator)node;
				sb.Append(nodeGenerator.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Uses the same joining as GetWebForm, but takes each child's abstract web form output.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();

			foreach (BaseDesignerNode node in this.Children)
			{
				IAbstractWebFormGenerator nodeGenerator = (IAbstractWebFormGenerator)node;
				sb.Append(nodeGenerator.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;
		}

		#region IGridElementContent - MembersC

		/// <summary>
		/// The columns view has no security check and no on-active-view condition or code, so these
		/// members return false, null or nothing.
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
		/// Both the view's code and its container table name come from the parent grid's internal
		/// name.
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
			return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}
		/// <summary>
		/// Yields from zero to four control names: first the paging and settings containers when
		/// the grid generates them, then the left and right grid-associated action regions. When
		/// the grid has no actions container, the region checks are skipped entirely.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
				yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(this.GridNode.InternalName);

			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(this.GridNode.InternalName);

			if (this.GridNode.IWebFormActionsContainer == null)
				yield break;

			if (this.HasActionWithPosition("Grid-Associated (Left)"))
				yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

			if (this.HasActionWithPosition("Grid-Associated (Right)"))
				yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
		}
		/// <summary>
		/// A region counts as used if the grid's actions node has an action there, or if any of the
		/// grid's export generators has that position.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			if ((this.GridNode.IWebFormActionsContainer as ActionsNode).HasActionWithPosition(region))
				return true;

			IEnumerable<CollectionProcessingGenerator> generators = this.GridNode.ExportGenerators.List;
			return generators.FirstOrDefault(x => x.Position == region) != null;
		}
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
			return;
		}

		#endregion

		/// <summary>
		/// Variables are declared only for K2BPanel forms that have at least one action group
		/// column; otherwise the sequence is empty.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.K2BPanel)
				yield break;

			if (!this.GetChildrenByType<ActionGroupNode>().Any())
				yield break;

			// A fresh Variable is created for each declaration, typed by parsing
			// "K2BT_GridActionGroups" and then its ".Item" form; the FormVariable names match the
			// class's VariableDef entries.
			Variable var;
			var = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(((FormDesignerPart)this.FormDesignerPart).Model, "K2BT_GridActionGroups", var);
			yield return new FormVariable(var, "InGridActionGroups");

			var = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(((FormDesignerPart)this.FormDesignerPart).Model, "K2BT_GridActionGroups.Item", var);
			yield return new FormVariable(var, "InGridActionGroupsItem");
		}
        /// <summary>
        /// Gives IContentPageProperties callers the base FormDesignerPart, cast to the concrete
        /// FormDesignerPart type.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart => (FormDesignerPart)FormDesignerPart;
	}
}
