/*
 * Designer-tree node for the columns of a grid. It exposes paging, scroll, runtime column
 * selection and conditional-class properties, and resolves their defaults and visibility from
 * designer settings or shared helpers. The child types it accepts depend on its parent grid, and
 * it can create those children from candidate attributes. When the form is generated it joins the
 * output of its children, reports the control names tied to the grid view, and declares two hidden
 * variables when in-grid action groups exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two VariableDef keys, InGridActionGroups and InGridActionGroupsItem, match the keys that
	/// GetVariables yields. Each generated name has the node's internal name appended.
	/// </summary>
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("InGridActionGroupsItem", VariableVisibilityType_Enum.Hidden, "InGridActionGroupsItem_{InternalName}", true)]
	[VariableDef("InGridActionGroups", VariableVisibilityType_Enum.Hidden, "InGridActionGroups_{InternalName}", true)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator,
		IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator
	{
		#region Properties
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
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

		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// FreezeColumnTitles and HorizontalScroll are read and written through shared property
		/// definition instances on Attributes, not through GetPropertyValue.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ExtendProperties.FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return ExtendProperties.FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
			set { ExtendProperties.FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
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

		#endregion Properties

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode. IsVisibleProperty dereferences the
		/// result directly, so it expects a grid parent.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		#region IContentPageProperties

		/// <summary>
		/// AllowRuntimeColumnSelection defaults to the model's designer setting, and the four
		/// paging properties are passed to the shared helper. For any other name, value stays null
		/// and the method returns false.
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
				return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			return value != null;
		}

		/// <summary>
		/// AllowRuntimeColumnSelection is visible when the parent grid generates grid settings or
		/// the root form uses the Cards generator. The paging-related names go to the shared
		/// helper. An unhandled name throws WebPanelDesignerException, which carries the name and
		/// this node's Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Page")
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			else if (propertyName == "AllowRuntimeColumnSelection")
			{
				return this.GetParentBaseGridNode().GenerateGridSettings ||
					(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Cards;
			}
			else if (propertyName == "PageOptions" || propertyName == "ScrollBar" || propertyName == "PagingMode")
			{
				return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Enabled only for the GeneXus generator and only when the grid does not scroll infinitely
		/// inside itself.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return !HasInfiniteScrollInGrid() &&
			   (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
		}

		/// <summary>
		/// Both conditions must hold. For example, InfiniteScrolling combined with any scroll bar
		/// other than Grid returns false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}
		/// <summary>
		/// Splits the comma-separated setting and trims each entry, so "a, b" yields ["a","b"]. An
		/// empty setting yields a single empty entry.
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}
		

		/// <summary>
		/// This hard cast throws if the parent is not a GridNode, unlike the soft casts used
		/// elsewhere.
		/// </summary>
		private GridNode GridNode
		{
			get
			{
				return (GridNode)Parent;
			}
		}
		#endregion IContentPageProperties


		/// <summary>
		/// When the grid sits inside a MultipleSelectionNode, only actions, action groups and
		/// variables are allowed. Otherwise the first type is SDTVariableNode if the grid is based
		/// on an SDT and AttributeNode if not, followed by variables, actions and action groups.
		/// Grid is dereferenced without a null check.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			GridNode Grid = Parent as GridNode;
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}
			if (Grid.GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

		#region Child Filling
		/// <summary>
		/// A null or empty list adds nothing. Each attribute is otherwise added as a child in list
		/// order.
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
		/// An SDT-based grid always gets an SDTVariableNode bound to the grid's SDT and the
		/// attribute's field, whatever useAttributes says. With useAttributes, only candidates
		/// based on an attribute become AttributeNodes, and the rest are skipped. Without it, each
		/// candidate becomes a VariableNode, flagged to load from the transaction and/or the data
		/// provider when the grid has them. Both flags can be set at once.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode attVarNode;
			VariableNode attVarNode2;
			AttributeNode attNode;

			if ((Parent as BaseGridNode).GridSDT != null)
			{
				attVarNode = new SDTVariableNode(this, FormDesignerPart);
				attVarNode.SDT = (Parent as BaseGridNode).GridSDT;
				attVarNode.CandidateInternalName = att.CandidateInternalName;
				attVarNode.Field = att.Field;
				this.AddNewChild(attVarNode);
			}
			else
			{
				if (useAttributes)
				{
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						attNode = new AttributeNode(this, FormDesignerPart);
						attNode.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
						attNode.Visible = att.VisibleDefault;
						this.AddNewChild(attNode);
					}
				}
				else
				{
					attVarNode2 = new VariableNode(this, FormDesignerPart);
					attVarNode2.BasedOn = att.BasedOn;
					attVarNode2.Visible = att.VisibleDefault;
					attVarNode2.CandidateInternalName = att.Name;
					if ((Parent as BaseGridNode).BaseTrn != null)
						attVarNode2.LoadFromAttribute = true;
					if ((Parent as BaseGridNode).DataProvider != null)
						attVarNode2.LoadFromDataProvider = true;
					this.AddNewChild(attVarNode2);
				}
			}

		}
		#endregion Child Filling

		#region Generators
		/// <summary>
		/// Joins the children's markup in child order. The cast in the foreach throws if a child
		/// does not implement IWebFormGenerator.
		/// </summary>
		public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IWebFormGenerator child in this.Children)
				sb.Append(child.GetWebForm(webFormPart));
			return sb.ToString();
		}

		/// <summary>
		/// Same as GetWebForm, but for the abstract form. Every child must implement
		/// IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IAbstractWebFormGenerator child in this.Children)
				sb.Append(child.GetAbstractWebForm(webFormPart));
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20551;

		}

		#endregion Generators

		#region IGridElementContent Members

		/// <summary>
		/// The columns content has no security of its own, so no active-view security condition is
		/// returned either.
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
		/// The code is the parent grid's internal name, the same name used for the container table
		/// below.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return GridNode.InternalName;
		}

		Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(GridNode.InternalName);
		}

		/// <summary>
		/// The iterator runs lazily and yields names in this order: paging container, settings
		/// container, left action region, right action region. The two action-region names appear
		/// only when the grid has an actions container and something is placed at that position.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			GridNode grid = Parent as GridNode;
			if (grid.ShouldGeneratePaging())
				yield return Grid.PagingControlContainerName(grid.InternalName);

			if (grid.ShouldGenerateGridSettings())
				yield return Grid.SettingsControlContainerName(grid.InternalName);

			if ((grid.IWebFormActionsContainer != null) && HasActionWithPosition("Grid-Associated (Left)"))
				yield return grid.GetControlNameFromId(grid.GetInternalNameForActionRegion("Grid-Associated (Left)"));

			if ((grid.IWebFormActionsContainer != null) && HasActionWithPosition("Grid-Associated (Right)"))
				yield return grid.GetControlNameFromId(grid.GetInternalNameForActionRegion("Grid-Associated (Right)"));
		}

		/// <summary>
		/// True when the actions node has an action at the region, or when any export generator has
		/// that Position. The container is cast to ActionsNode without a null check, so callers
		/// check it first, as the method above does.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region)) return true;

			return (this.GridNode.ExportGenerators.List.FirstOrDefault(x => x.Position == region) != null);
		}

		/// <summary>
		/// Does not own any code.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		#endregion IGridElementContent Members

		#region IVariablesGenerator Members

		/// <summary>
		/// Variables are declared only for the GeneXus generator and only when GetChildrenByType
		/// finds at least one ActionGroupNode. Each one is a new Variable whose data type is parsed
		/// from a type name in the model. The keys match the VariableDef attributes on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			GridColumnsNode action = this;
			if ((action.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus &&
				action.GetChildrenByType<ActionGroupNode>().Any())
			{
				Variable var = new Variable(varPart);
				DataType.ParseInto(action.FormDesignerPart.Model, "K2BT_GridActionGroups", var);
				yield return new FormVariable(var, "InGridActionGroups");

				var = new Variable(varPart);
				DataType.ParseInto(action.FormDesignerPart.Model, "K2BT_GridActionGroups.Item", var);
				yield return new FormVariable(var, "InGridActionGroupsItem");
			}
		}

		#endregion

		#region IContentPageProperties Members

		/// <summary>
		/// The explicit interface member exposes the node's own FormDesignerPart to the shared
		/// content-page helpers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}


		#endregion

	}
}
