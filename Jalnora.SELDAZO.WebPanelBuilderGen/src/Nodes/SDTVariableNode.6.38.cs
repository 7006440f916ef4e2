/*
 * Part of the node that puts a structured-data (SDT) variable on a generated web form: the class
 * attributes declare its controls and generated variables, and the methods here supply those
 * variables, property defaults and a layout decision. GetVariables yields zero to four form
 * variables, each tagged with one of the VariableDef names. Three of them take their type from the
 * referenced SDT item. ShouldBeInsideVariableColumn walks up through nested SDT variable nodes and
 * declines when the node, its grid or its SDT structure is already containerized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Server.Model;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The "{InternalName}" placeholders in the ControlDef and VariableDef patterns build the
	// generated names; the VariableDef names match the tags GetVariables passes to FormVariable.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Generate, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Generate, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Generate, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Generate, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Generate, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Generate, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.Generate, "SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Generate, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generate, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generate, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Generate, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Generate, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Each block is checked on its own, so several variables can be yielded together. For
		// example, a node with GenerateRowSelectionVariable set, under a grid that defines the
		// form's base SDT, yields both RowSelectionVariable and SelectionSummaryVariable.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				var variable = new Variable(varParts);
				// The visibility flag is a plain boolean, unlike the other three, which copy their
				// type from the SDT item.
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "IsVisibleSDTVariable");
			}
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable variable = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "GridKeySDT");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable variable = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "RowSelectionVariable");
			}
			// The grid is null when the node is not inside one, and then no selection summary is
			// produced.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null && grid.GridDefinesSDT() && this.GenerateRowSelectionVariable && this.RepresentsParentSDT())
			{
				Variable variable = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "SelectionSummaryVariable");
			}
		}

		// True when the structure owning the referenced SDT item equals the enclosing web form's
		// base SDT item.
		private bool RepresentsParentSDT()
		{
			WebFormNode wfNode = this.GetParent<WebFormNode>();
			if (this.GetReferenceSDTItem().Parent == wfNode.GetBaseSDTItem())
				return true;
			return false;
		}

		protected override void OnInit()
		{
			base.OnInit();
			// This runs after base.OnInit, so the node starts with grid key generation off.
			this.NeedGenerateGridKey = false;
		}

		// Any property name not listed throws NotImplementedException, so only these seven names
		// have defaults here.
		protected override object OnGetDefaultValue(string propertyName)
		{
			switch (propertyName)
			{
				case "Autoscrollappendpercent":
					return 10;
				case "Enablelazyloading":
					return PropertyCheckOption.Yes;
				case "Height":
					return "100%";
				case "Html":
					return "";
				case "LoadingIconType":
					return "svgloading5";
				case "LoadingText":
					WebPanelDesignerSettings settings = K2BSettingsEntity.GetModuleSettings(UtilEntities.GetKBModelForSettings(), typeof(WebPanelDesignerSettings)) as WebPanelDesignerSettings;
					// The text is the theme, then the symbol, then two spaces; a theme "A" with
					// symbol "*" gives "A*  ".
					return settings.RequiredSymbolTheme + settings.RequiredSymbol + "  ";
				case "Scrollingtype":
					return PropertyScrollingType_Enum.Continuous;
				default:
					throw new NotImplementedException(Messages.PELRETECNoDefaultResolverImplemented);
			}
		}

		// A containerized node never goes in the variable column.
		public Boolean ShouldBeInsideVariableColumn()
		{
			if (this.IsContainerized)
				return false;

			// For a nested SDT variable, the grandparent node decides, so the answer comes from
			// the outermost SDT variable ancestor.
			SDTVariableNode sdtVarNode = this.Parent.Parent as SDTVariableNode;

			if (sdtVarNode != null)
				return sdtVarNode.ShouldBeInsideVariableColumn();

			// Only nodes whose reference item is an SDTItem can go in the variable column.
			if (!(this.ReferenceItem is SDTItem))
				return false;

			List<BaseGridNode> baseGrids = this.Root.GetBaseGrids();
			SDTStructure parentSDTStructure = (this.ReferenceItem as SDTItem).Parent;
			//SDT grid containerized?
			if (baseGrids.Any(p => p.IsContainerized && p.GridDefinesSDT() && this.RepresentsParentSDT()))
				return false;
			//SDT container?
			if (this.Root.BuildVariableContainers.GetSDTVariableContainerResults(parentSDTStructure).Any())
				return false;

			// Reached only when no containerized grid or SDT container applies to this structure.
			return true;
		}
	}
}
