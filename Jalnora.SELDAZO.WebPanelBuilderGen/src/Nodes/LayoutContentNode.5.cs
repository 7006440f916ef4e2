/*
 * Derives the names, invisible-item lists and grid settings that generation needs for a layout
 * content node. Most control and variable names join an internal name with a fixed suffix.
 * Grid-related names and settings use the parent node, so those members expect the parent to be a
 * BaseGridNode. Child LayoutVariableNode entries are checked against the slot names already placed
 * in the web form, to find the attributes and variables that must be handled as invisible.
 */
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities.Partitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Functions;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false,
		CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]

	[ControlDef("InvisibleControlsSection", ControlType_Enum.WebUserControl,
			ControlVisibilityType_Enum.ExternalParent,
			"{InternalName}_InvisibleControlsSection",
			true
		)]
	[MethodDef("SwitchToGridView", MethodType_Enum.InternalMethod, MethodVisibilityType_Enum.External, "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.External,
				  "{InternalName}_SDT",
				  true)]
	public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
	{
		/// <summary>
		/// Follows DynamicLayout to its web panel, then to that panel's FormDesignerPart and root
		/// element. It returns null when any link in that chain is missing, and otherwise returns
		/// the root's child of type LayoutDefinitionUIElementsNode.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			FormDesignerPart part = null;
			LayoutDefinitionRootNode root = null;

			WebPanel webPanel = (WebPanel)DynamicLayout?.GetKBObject(FormDesignerPart.Model);
			part = webPanel?.Parts.Get<FormDesignerPart>();

			if (part != null)
				root = (LayoutDefinitionRootNode)part.RootElement;

			if (root != null)
			{
				return root.GetChildByType<LayoutDefinitionUIElementsNode>();
			}
			else
			{
				return null;
			}
		}

		public string GetGridControlName()
		{
			// Uses the parent's name, not this node's, so all content nodes under one grid resolve
			// to the same grid control.
			return this.Parent.InternalName + "_Grid";
		}

		public string GetUserRegionControlName()
		{
			return InternalName + "_UserRegion";
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			// For example, InternalName "Content1" and id "3" give "Content1_AV3".
			return InternalName + "_AV" + id;
		}

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// Inside a grid the parent's name is the prefix: parent "Grid1" and layoutName "Title"
			// give "Grid1_Title". Outside a grid this node's own name is used.
			string panelInternalName = this.Parent is BaseGridNode ? ((BaseGridNode)this.Parent).InternalName : this.InternalName;
			return panelInternalName + "_" + layoutName;
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Keeps only children whose IsVisible is false, so visible content nodes are left out.
			return Children.Cast<BaseDesignerNode>().Where(c => c is IDynamicLayoutContentNode && ((IDynamicLayoutContentNode)c as IDynamicLayoutContentNode).IsVisible == false).Cast<IDynamicLayoutContentNode>();
		}

		public string GetMultirowIsSelectedVariableName()
		{
			return this.Parent.InternalName + "_ItemSelected";
		}

		public bool ImplementsGrid()
		{
			return this.Parent is BaseGridNode;
		}

		public string GetInvisibleControlsSectionName()
		{
			// Produces the same name as the "{InternalName}_InvisibleControlsSection" pattern in
			// the ControlDef attribute on this class.
			return this.InternalName + "_" + "InvisibleControlsSection";
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			// Yields the concept names of child layout variables that have no slot in the web form
			// and are based on an attribute. Null or empty names are dropped.
			return GetChildrenByType<LayoutVariableNode>()
				.Where(lv => !slotsInWebForm.Contains(lv.InternalName))
				.Where(lv => lv.KonceptPK?.BasedOn?.Type == Jalnora.Genexus.Common.ObjClass.Attribute)
				.Select(lv => lv.KonceptPK.InternalName)
				.Where(n => !string.IsNullOrEmpty(n));
		}

		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// Unlike GetInvisibleAttributes, this selects unplaced layout variables that have no
			// Konceptkey and whose component type is Attribute_InferredFromPosition.
			return GetChildrenByType<LayoutVariableNode>()
				.Where(lv => !slotsInWebForm.Contains(lv.InternalName))
				.Where(lv => lv.Konceptkey == default(Guid?)
					&& lv.ComponentType == LayoutComponentType.Attribute_InferredFromPosition
				)
				.Select(lv => lv.KonceptPK.InternalName)
				.Where(n => !string.IsNullOrEmpty(n))
				;
		}

		public bool HasRowSelection()
		{
			return (this.Parent as BaseGridNode).HasRowSelection();
		}

		public bool HasActions()
		{
			return !((this.Parent as BaseGridNode).GetAllActions().IsEmpty());
		}


		public int GetColumnsExtraSmall() => ColumnsExtraSmall;

		public int GetColumnsSmall() => ColumnsSmall;

		public int GetColumnsMedium() => ColumnsMedium;

		public int GetColumnsLarge() => ColumnsLarge;

		public Jalnora.Genexus.Common.Objects.DataSelector GetDataSelector()
		{
			return null;
		}

		public bool ShouldSetUniqueInGridControl()
		{
			var unique = GetUnique();
			// When unique is null, the && short-circuits, so the parent's grid type is never read.
			// It returns true only for a grid with a base table.
			return unique?.ToString() != null && (this.Parent as BaseGridNode).GridType == BaseGridNode.GridType_Enum.WithBaseTable;
		}

		public Jalnora.Genexus.Common.CustomTypes.UniqueType GetUnique()
		{
			return ImplementsGrid() ? (this.Parent as BaseGridNode).GetUnique() : null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// The IGridElementContent members give fixed answers: no security, no button image, no
		/// view condition, no related controls and no extra view code.
		/// </summary>
		bool IGridElementContent.HasSecurity => false;

		string IGridElementContent.GetCode() => this.InternalName;

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return null;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		string IGridElementContent.GetContainerControlName()
		{
			return this.Parent.InternalName + "_MainGridResponsiveTable";
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			yield break;
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		Jalnora.SELDAZO.Common.IFilterContext IGridElementContent.GetFilterContext()
		{
			// Uses GetParentOfType to look for a filter context among this node's ancestors.
			return GetParentOfType<IFilterContext>(this);
		}

		public override int GetHelpPageId()
		{
			return 20896;
		}

		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get
			{
				return FormDesignerPart;
			}
		}

		private bool InferredAttributesFilter(AbstractAttribute pk)
		{
			var fkls = from lv in this.GetChildrenByType<LayoutVariableNode>()
					   where lv.KonceptPK != null
					   select lv.KonceptPK.ObjKey;

			// Returns true when pk's key matches no KonceptPK key among the child layout
			// variables, so attributes already placed as variables are filtered out. pk is
			// expected to be a BasedOnReference.
			return !fkls.Contains((pk as BasedOnReference).ObjKey);
		}
	}
}
