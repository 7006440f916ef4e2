/*
 * Generates web-form markup and generated-code text for a designer node that binds to one field of
 * an SDT variable, whether it sits in a grid column or a plain form. Grid output is built by
 * filling a property dictionary and passing it with the owning variable's name to
 * WebLayoutHelper.SimpleGridVariable. The owning variable and the SDT level are found by climbing
 * the designer-node parent chain, and each stage either returns on a matching node type or
 * recurses one level up. The initialization methods write lines of generated code into a caller's
 * StringBuilder: visibility first, then contextual help, with the load-event path handling help
 * for nodes inside grid columns or free-style sections.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

using LanviRa.Utils;

using Artech.Common.Helpers;
using Artech.Common.Objects.Properties;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Common.Options;
using Artech.Common.Properties.ExtenderProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Validator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Artech.Udm.Framework;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Diff;
using Artech.Architecture.Common.CustomData;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Layout;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Validation;
using Artech.Architecture.Common.Search;
using Artech.Architecture.Common.Folders;
using Artech.Architecture.Common.References;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Common;
using Artech.Genexus.Common.Diff;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Search;
using Artech.Genexus.Common.Search.Filters;
using Artech.Genexus.Common.Helpers.Layout;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Clipboard;
using Artech.Genexus.Common.Clipboard.Data;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using SELDAZO.Packages.Editors;
using System.Security.Cryptography;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key with a name pattern built around {InternalName};
	// keys such as "Variable", "ContextHelpImage" and "ColumnsFilterSection" are the ones looked
	// up through GetControlNameValue below.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties = "SDT:Field")]
	[ControlDef ("RequiredTextBlock"  , ControlType_Enum.LABEL    , ControlVisibilityType_Enum.Relative, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef ("RunTimeSelectorTextBlock"  , ControlType_Enum.LABEL    , ControlVisibilityType_Enum.Relative, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef ("TableContainer"	   , ControlType_Enum.LABEL    , ControlVisibilityType_Enum.Relative, "Table_Container_{InternalName}", true)]
	[ControlDef ("Label", ControlType_Enum.LABEL, ControlVisibilityType_Enum.Relative, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.LABEL, ControlVisibilityType_Enum.Relative, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.LABEL, ControlVisibilityType_Enum.Relative, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.LABEL, ControlVisibilityType_Enum.Relative, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.LABEL, ControlVisibilityType_Enum.Relative, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Relative, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Relative, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.LABEL, ControlVisibilityType_Enum.Relative, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Relative, "SelectionSummary_{InternalName}", true)]	
	[ControlDef("ColumnsFilterSection", ControlType_Enum.LABEL, ControlVisibilityType_Enum.Relative, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Relative, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		

		// Starts from the properties and column visibility supplied by
		// GetPropertiesForGridVariable, overrides or adds display keys, and then hands everything
		// to SimpleGridVariable under the variable name from GetVariableSDT.
		private string GetAbstractWebFormForGrid()
		{
			string columnVisible;
			Dictionary<string, object> properties;
			GetPropertiesForGridVariable(out properties, out columnVisible);
			// Responsive classes come from the enclosing GridNode's client platform and the four
			// breakpoint flags, and they are stored with a leading space; a GridNode ancestor is
			// required here.
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ComputeClientPlatfom(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			properties["ColVisible"] = Visible;

			// Add rather than the indexer, so a "title" key already supplied by
			// GetPropertiesForGridVariable would raise an ArgumentException.
			if (!Tooltip.IsNullOrEmpty())
				properties.Add("title", Tooltip);
			if (!AlternateText.IsNullOrEmpty())
				properties["alt"] = AlternateText;
			// The invite message is kept only for editable, required fields, the same condition
			// that appends " *" to the column description below.
			if (!Readonly && Required)
			{
				if (!InviteMessage.IsNullOrEmpty())
				{
					properties["invitemsg"] = InviteMessage;
				}
			}
			// Adds exactly one date picker key; see AppendDatePickerProperties.
			AppendDatePickerProperties(properties);
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), columnVisible, Description + ((!Readonly && Required) ? " *" : ""), null, properties);
		}

		// For a field based on a date type whose DatePicker option is off, adds USE_DATEPICKER =
		// false; in every other case adds FLAT_DATEPICKER = DisplayFlat. Both branches of each
		// GridColumnsNode test add the same entry, so the result does not depend on being inside
		// grid columns.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			// The field item is resolved from the SDT that GetSDTFromReference finds for the SDT
			// reference, using FieldSpecifier as the path.
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, base.FormDesignerPart.Model) && !DatePicker)
			{
				if (base.IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
					return;
				}
				else
				{
					properties.Add("USE_DATEPICKER", false);
					return;
				}
			}
			if (base.IsInsideParentType<GridColumnsNode>())
			{
				properties.Add("FLAT_DATEPICKER", DisplayFlat);
				return;
			}
			else
			{
				properties.Add("FLAT_DATEPICKER", DisplayFlat);
				return;
			}
		}


		// The cast throws InvalidCastException when FieldSpecifier resolves to something that is
		// not an SDTItem.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).ToSDTItem(FieldSpecifier);
			DefineVariable(var, sdtItem);
		}

		// Yields at most one logical variable, named FieldSpecifier and based on the item's
		// BasedOn type; yields nothing when Definition is not an SDTItem.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (Definition is SDTItem)
				yield return new FormVariable(varParts.AddLogicalVariable(FieldSpecifier, ((SDTItem)Definition).BasedOn), true);
		}


		// Climbs GridNode ancestors until one lists this node in GridSDTVariables and delegates to
		// that grid; returns false when no ancestor owns the node.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = this.GetParent<GridNode>();
			while (gridNode != null && !gridNode.GridSDTVariables.Contains(this))			
				gridNode = gridNode.GetParent<GridNode>();
			return gridNode != null && gridNode.NeedsIsVisibleVariable();		
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameValue("ColumnsFilterSection");
		}

		// Same climb as NeedsIsVisibleVariable but over BaseGridNode; returns the owning grid or
		// null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			while (parentGrid != null && !parentGrid.GridSDTVariables.Contains(this))
				parentGrid = parentGrid.GetParent<BaseGridNode>();
			return parentGrid;
		}

		// Walks from the given reference up through ParentFullName until the resolved object's
		// type is SDT or a base of SDT, or the reference stops being valid, then returns that
		// object as an SDT, or null when it is not one.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject objLevelSDT;
			if (objref == null)
				return null;
			while (objref.IsValid && !objref.Get(FindMode.Model, this.KBCategoryLanguage()).GetType().IsAssignableFrom(typeof(SDT)))
				objref = objref.Get(FindMode.Model, this.KBCategoryLanguage()).ParentFullName;
			objLevelSDT = objref.Get(FindMode.Model, this.KBCategoryLanguage());
			return objLevelSDT as SDT;

		}

		// Throws WebPanelDesignerException when the node has no designer parent, instead of
		// returning the empty string the overload gives for null.
		public string GetVariableSDT()
		{
			BaseDesignerNode parent = this.GetParent<BaseDesignerNode>();
			if(parent == null)
				throw new WebPanelDesignerException(Messages.SDTVariableNodeErrorCantGetParentForPattern(Field));
			return GetVariableSDT(parent);
		}

		// Resolves the name of the variable that holds this field by checking nodes upward. A
		// layout content node with a valid ParentFullName gives the name of Vpt.GetKBObject(); an
		// attributes node without an injector gives its prefix; grid number 1 gives its
		// WebPanelGridName. Other nodes, including other grid numbers, recurse to their parent,
		// and running out of parents gives string.Empty. For example, a field in grid 2 nested in
		// grid 1 returns grid 1's name.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode == null)
				return string.Empty;
			//Is SDT variable in a layout/user control		
			LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
			AttributesNode attributesNode = baseDesignerNode as AttributesNode;
			if(layoutContentNode != null && layoutContentNode.ParentFullName.IsValid)
				return Vpt.GetKBObject().Name;			
			if (attributesNode != null && attributesNode.InjectedObject.Injector == null)
				return attributesNode.InjectedObject.Prefix;
			if (!(baseDesignerNode is BaseGridNode))
				return GetVariableSDT(baseDesignerNode.GetParent<BaseDesignerNode>());				
			//Is SDT variable in a grid
			BaseGridNode grid = ((BaseGridNode)baseDesignerNode);
			if (grid.GridNumber == 1)
				return grid.WebPanelGridName;
			return GetVariableSDT(grid.GetParent<BaseDesignerNode>());			
		}

		// Returns the reference to the SDT that holds the node and, through levelSDT, the prefix
		// of its level; reaching the top of the tree gives null and an empty level.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{		
			if (node == null || node.GetParent<BaseDesignerNode>() == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			// Under grid columns, an AttributesNode parent without an injector wins; otherwise the
			// grid is looked for three levels up, then four, and its KB object's ParentReference
			// is returned with its WebPanelGridName as the level.
			if (node.GetParent<BaseDesignerNode>() is GridColumnsNode)
			{
				AttributesNode parentAttributes = node.GetParent<BaseDesignerNode>() as AttributesNode;
				if (parentAttributes != null && parentAttributes.InjectedObject.Injector == null)
				{
					levelSDT = parentAttributes.InjectedObject.Prefix;
					return parentAttributes.InjectedObject.ObjRef;
				}
				BaseGridNode gridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
				if (gridNode == null)
				{
					BaseGridNode additionalGrid = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
					if (additionalGrid != null)
						levelSDT = additionalGrid.WebPanelGridName;
					else
						levelSDT = string.Empty;
					return additionalGrid != null ? additionalGrid.GetKBObject().ParentReference : null;
				}
				levelSDT = gridNode.WebPanelGridName;
				return gridNode.GetKBObject().ParentReference;
			}
			else if (node.GetParent<BaseDesignerNode>() is AttributesNode)
			{
				AttributesNode attributesNode = node.GetParent<BaseDesignerNode>() as AttributesNode;
				levelSDT = attributesNode.InjectedObject.Prefix;
				return attributesNode.InjectedObject.ObjRef;		
			}
			else if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is FreeStyleSectionNode)
			{
				LayoutContentNode layoutContentNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as LayoutContentNode;
				if (layoutContentNode.ParentFullName.IsValid)
				{
					levelSDT = string.Empty;
					return layoutContentNode.ParentFullName;
				}

			}
			return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
		}


		// Writes only the contextual help load code; the grid type and grid node are not read.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);						         
		}

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Help load code is emitted only when help text exists and the parent web form uses
            // the EWPC generator.
            if (!ContextualHelpValue.IsNullOrEmpty() && GetParentWebFormIfExists().WebFormGenerator == WebFormGenerators_Enum.EWPC)           
                AppendContextHelpUserControlLoadCode(sb);                    
        }

		// Visibility lines are written before help lines, so the hide statement comes first in the
		// generated block.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		// Writes nothing for visible nodes or direct grid-column children. Non-Responsive forms
		// hide the Variable control; Responsive forms hide the table container when one is used
		// and otherwise the Variable control.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible)
				return;
			if (this.GetParent<BaseDesignerNode>() is GridColumnsNode) return;
			if (GetParentWebFormIfExists().WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				sb.AppendLine(GetControlNameValue("Variable") + ".Visible = False");
				return;
			}
			if (UseTableContainerControl())
			{
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
				return;
			}
			sb.AppendLine(GetControlNameValue("Variable") + ".Visible = False");
		}

        // True when any ancestor is a grid-columns or free-style section node, so the
        // non-Responsive branch of AppendContextualHelpInitializationCode leaves those nodes to
        // the load-event path.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

		// Hidden nodes and nodes without help text produce no code. ContextualHelpValue is spliced
		// unquoted into the generated lines, so it must already be an expression valid in the
		// generated code.
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (ContextualHelpValue.IsNullOrEmpty())
				return;
			if (!Visible)
				return;
			WebFormGenerators_Enum generator = GetParentWebFormIfExists().WebFormGenerator;
			if (generator == WebFormGenerators_Enum.Responsive)
			{
				if (this.GetParent<BaseDesignerNode>() is GridColumnsNode)
				{
					// In a responsive grid column, the help is shown through the column title:
					// TitleFormat 3 is set, and the title combines the description with a help div
					// whose title attribute is encoded at run time by
					// LanviRaEncodeForHtmlAttribute.Udp.
					sb.AppendLine(GetControlNameValue("Variable") + ".TitleFormat = 3");
					sb.AppendLine(GetControlNameValue("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div>" + "<div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
					sb.AppendLine(GetControlNameValue("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				return;
			}
			// Non-Responsive generators only reach the EWPC user control code here for nodes
			// outside grid columns and free-style sections; any other generator gets nothing.
			if (ContextHelpIsInitializedInLoadEvent())
				return;
			if (generator == WebFormGenerators_Enum.EWPC)	            
				AppendContextHelpUserControlLoadCode(sb);			    
		}
	}
}
