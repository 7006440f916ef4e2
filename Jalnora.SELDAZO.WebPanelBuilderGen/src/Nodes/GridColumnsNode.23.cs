/*
 * Models the columns part of a grid in the web panel designer. It holds paging, scrolling,
 * column-selection and row-class properties, decides which child node types the columns may
 * contain, and builds child nodes from candidate attributes. During form generation, GetWebForm
 * and GetAbstractWebForm join the output of every child in order, and GetVariables adds the
 * in-grid action group variables. Most grid-level answers, such as control names, paging, settings
 * and action positions, are read from the parent grid node, so the code expects Parent to be a
 * grid node.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef names match the names GetVariables passes to FormVariable, and their name
	/// templates include the node's internal name.
	/// </summary>
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), ChildrenOrdered = false, InternalNameVisible = true)]
	[VariableDef("InGridActionGroupsItem", VariableVisibilityType_Enum.Visible, "InGridActionGroupsItem_{InternalName}", true)]
	[VariableDef("InGridActionGroups", VariableVisibilityType_Enum.Visible, "InGridActionGroups_{InternalName}", true)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator
	{
		/// <summary>
		/// Stored in the node's property bag. Its default and visibility come from GetDefaultValue
		/// and IsVisibleProperty, which pass this property and the other three paging properties to
		/// the shared content page helper.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Rows Per Page")]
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

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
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

		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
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

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[NodePropertyDefinition]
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

		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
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
		/// Unlike the bag-backed properties above, this and HorizontalScroll read and write
		/// Attributes through their property definition singletons.
		/// </summary>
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
				return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses");
			}
			set
			{
				SetPropertyValue("ConditionalRowClasses", value);
			}
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// AllowRuntimeColumnSelection defaults to the model's designer setting, and the four
		/// paging properties defer to the shared helper. Any other name leaves value null and so
		/// returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = WebPanelDesignerSettings.Get(FormDesignerPart.Model).AllowRuntimeColumnSelection;
				return true;
			}
			if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
			{
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			return value != null;
		}

		/// <summary>
		/// AllowRuntimeColumnSelection is shown when the parent grid generates grid settings, and
		/// otherwise only under the abstract generator. Any unlisted name throws, so each property
		/// carrying a visibility resolver has to be handled here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Page" || propertyName == "PageOptions" || propertyName == "PagingMode" || propertyName == "ScrollBar")
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				if (GetParentBaseGridNode().GenerateGridSettings)
				{
					return true;
				}
				return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Enabled only under the native generator, and never while the grid itself scrolls
		/// infinitely as HasInfiniteScrollInGrid reports.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			if (!HasInfiniteScrollInGrid())
			{
				return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.JalnoraNative;
			}
			return false;
		}

		/// <summary>
		/// True only when infinite scrolling is combined with a scroll bar on the grid. Infinite
		/// scrolling with any other ScrollBar value returns false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			if (PagingMode == PagingMode.InfiniteScrolling)
			{
				return ScrollBar == ScrollBar.Grid;
			}
			return false;
		}

		/// <summary>
		/// Splits the designer setting on commas and trims each entry, so "Red, Green" gives "Red"
		/// and "Green".
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return (from s in ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[1]
			{
				','
			})
				select s.Trim()).ToArray();
		}

		/// <summary>
		/// A direct cast, so it throws if the parent is not a GridNode.
		/// </summary>
		private GridNode GridNode => (GridNode)Parent;

		/// <summary>
		/// Under a multiple selection node, only actions, action groups and variables are allowed.
		/// Elsewhere, an SDT-bound grid takes SDT variable columns in place of attribute columns,
		/// and both kinds also accept variables, actions and action groups.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
			}
			else
			{
				if ((Parent as GridNode).GridSDT != null)
				{
					yield return typeof(SDTVariableNode);
				}
				else
				{
					yield return typeof(AttributeNode);
				}
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
			}
		}

		/// <summary>
		/// Adds at most one child per candidate, in list order. A null or empty list adds nothing.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, useAttributes);
				}
			}
		}

		/// <summary>
		/// An SDT-bound grid gets an SDT variable child whatever useAttributes says. Otherwise,
		/// useAttributes true adds an attribute child only for attribute-based candidates, and
		/// other candidates add no child. useAttributes false adds a variable that copies the
		/// candidate's basis, default visibility and name.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sDTVariableNode = new SDTVariableNode(this, (FormDesignerPart)FormDesignerPart);
				sDTVariableNode.SDT = (Parent as BaseGridNode).GridSDT;
				sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				sDTVariableNode.Field = att.Field;
				AddNewChild(sDTVariableNode);
			}
			else if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attributeNode = new AttributeNode(this, (FormDesignerPart)FormDesignerPart);
					attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attributeNode.Visible = att.VisibleDefault;
					AddNewChild(attributeNode);
				}
			}
			else
			{
				VariableNode variableNode = new VariableNode(this, (FormDesignerPart)FormDesignerPart);
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				variableNode.CandidateInternalName = att.Name;
				// Both load flags end up set when the grid has both a base transaction and a data
				// provider.
				if ((Parent as BaseGridNode).BaseTrn != null)
				{
					variableNode.LoadFromAttribute = true;
				}
				if ((Parent as BaseGridNode).DataProvider != null)
				{
					variableNode.LoadFromDataProvider = true;
				}
				AddNewChild(variableNode);
			}
		}

		/// <summary>
		/// Concatenates the children's markup in child order. Each child must implement
		/// IWebFormGenerator, or the foreach cast throws.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (IWebFormGenerator child in Children)
			{
				stringBuilder.Append(child.GetWebForm(webFormPart));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Same pattern as GetWebForm, but requires every child to implement
		/// IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (IAbstractWebFormGenerator child in Children)
			{
				stringBuilder.Append(child.GetAbstractWebForm(webFormPart));
			}
			return stringBuilder.ToString();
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
		/// The grid's internal name is both this content's code and the key for its main container
		/// name.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return GridNode.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(GridNode.InternalName);
		}

		/// <summary>
		/// Names come in a fixed order: paging container, settings container, then the left and
		/// right grid-associated action regions. The region names appear only when the grid has an
		/// actions container and something is placed in that region.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (GridNode.ShouldGeneratePaging())
			{
				yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(GridNode.InternalName);
			}
			if (GridNode.ShouldGenerateGridSettings())
			{
				yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(GridNode.InternalName);
			}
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
		/// A region counts as used if the grid's actions container has an action there, or if any
		/// export generator's Position equals the region string exactly.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			if (GridNode.IWebFormActionsContainer.HasActionWithPosition(region))
			{
				return true;
			}
			return GridNode.ExportGenerators.List.FirstOrDefault((CollectionProcessingGenerator x) => x.Position == region) != null;
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Produces variables only under the native generator and only when there is at least one
		/// action group child. It yields two variables, the action groups collection type and its
		/// item type, under the names declared by the class-level VariableDef attributes.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.JalnoraNative && GetChildrenByType<ActionGroupNode>().Any())
			{
				Variable variable = new Variable(varPart);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(FormDesignerPart.Model, "K2BT_GridActionGroups", variable);
				yield return new FormVariable(variable, "InGridActionGroups");
				variable = new Variable(varPart);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(FormDesignerPart.Model, "K2BT_GridActionGroups.Item", variable);
				yield return new FormVariable(variable, "InGridActionGroupsItem");
			}
		}

		/// <summary>
		/// Satisfies IContentPageProperties by casting the base designer part, which the paging
		/// helpers receive through this node.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart => (FormDesignerPart)base.FormDesignerPart;
	}
}
