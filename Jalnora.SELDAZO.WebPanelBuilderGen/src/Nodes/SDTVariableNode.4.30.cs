/*
 * Generates web-form content for a single field of an SDT (structured data type) shown as a
 * variable on a designer form. It resolves the SDT object and item behind the node, and walks up
 * the parent chain to find the variable or grid that holds the field. It then writes two kinds of
 * output: a property dictionary handed to the layout helper for grid columns, and code lines
 * appended to a StringBuilder. Which lines are written depends on the root node's web form
 * generator, on visibility, and on whether the node sits inside grid columns or a free-style
 * section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Engine;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Tools;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Errors;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Reorganization;
using Artech.Core.UI;
using Artech.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.IO.Compression;
using Artech.Common.Properties;
using Artech.Common.Helpers.Search;
using Artech.Architecture.UI.Framework.Packages.Design;
using Artech.Packages.Gx.Types;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.ObjectList;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common.Helpers.WebCommon;
using Artech.Common.Helpers.Logging;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.GenexusPackages;
using Attrs = Artech.Packages.Patterns.Objects.Attribute;
using Jalnora.SELDAZO.Common.ModelUpgradeWebFormgen;
using Jalnora.SELDAZO.ObjectDesigner.CodeEditor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Base;
using Jalnora.SELDAZO.CodeEditor.Resources;
using System.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Base.Objects;
using Jalnora.SELDAZO.Common.Rendering;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Collections;
using Artech.Common.Controls.MultiTextBox;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponents.PropertyEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.PartGenerators;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.Attribute;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.CodeEditor.HtmlBlockCode;
using Artech.Packages.Gx.ObjList;
using LanviRa.Resources;
using LanviRa;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region SchemaDefinition
    // Each ControlDef and VariableDef pattern contains {InternalName}; the code below looks these
    // up through the node's indexer by their first argument, for example this["Variable"] and
    // this["ContextHelpImage"].
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
			typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name",
			CaptionProperties = "SDT:Field"
			)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]

	#endregion //SchemaDefinition
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Starts from the properties and class that GetPropertiesForGridVariable produces, then
		// sets or adds column-specific entries and date-picker flags. The caption gets " *" only
		// for editable required fields: a Description of "Amount" gives "Amount *" when editable
		// and required, and "Amount" when Readonly.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> @properties;
			string @class;
			GetPropertiesForGridVariable(out @properties, out @class);
			// Asks the enclosing GridNode to ensure a column exists for this node, then turns the
			// four ShowIn flags into responsive classes joined by single spaces; this assumes a
			// GridNode ancestor exists.
			@properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().EnsureColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
			@properties["ColVisible"] = Visible;
			// The invite message is only emitted for editable fields and is HTML-attribute
			// encoded, as are the tooltip and alternate text below.
			if(!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				@properties["invitemsg"] = PublicUtil.EncodeForHtmlAttribute(InviteMessage);
			}
			if(!string.IsNullOrEmpty(Tooltip))
			{
				@properties.Add("title", PublicUtil.EncodeForHtmlAttribute(Tooltip));
			}
			if(!string.IsNullOrEmpty(AlternateText))
			{
				@properties["alt"] = PublicUtil.EncodeForHtmlAttribute(AlternateText);
			}
			// Added last, after every other key is set, so the date-picker flags sit alongside the
			// finished property set.
			AppendDatePickerProperties(@properties);
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), @class, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), (Jalnora.Genexus.Common.Helpers.ControlInfo)null, @properties);
		}

		// Looks up the SDT item named by FieldSpecifier. If that item is based on a date-typed
		// definition and DatePicker is off, it adds USE_DATEPICKER=false. In every other case it
		// adds FLAT_DATEPICKER with DisplayFlat. Exactly one key is added per call, and
		// Dictionary.Add throws if the key is already present, so the method runs once per
		// dictionary.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sDTItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			if (sDTItem.BasedOn != null && IsDateVariable(sDTItem.BasedOn, base.FormDesignerPart.Model) && !this.DatePicker)
			{
				if (!base.IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
					return;
				}
				properties.Add("USE_DATEPICKER", false);
				return;
			}
			if (!base.IsInsideParentType<GridColumnsNode>())
			{
				properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
				return;
			}
			properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
		}

		// Copies the properties of the SDT item selected by SDT and FieldSpecifier onto the given
		// variable, so the variable matches the field it displays.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sDTItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			CommonHelpers.CopyVariableProperties(var, sDTItem);
		}

		// Lazy iterator that yields one form variable whose name is "&" plus Description; a
		// Description of "Total" yields "&Total". Nothing is created until the result is
		// enumerated.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			{
				yield return base.CreateFormVariableNode( new FormVariable("&" + Description, null, Procedure, false));
			}
		}

		// True only when the nearest GridNode ancestor is a line grid according to
		// CommonUtils.IsLine and its responsive display is Card. No grid, or any other display
		// format, gives false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = base.GetParent<GridNode>();
			if(grid != null && CommonUtils.IsLine(grid))
			{
				return grid.ResponsiveDisplay == GridNode.DisplayFormat_Enum.Card;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetColumnFiltersSectionControlName()
		{
			return this["ColumnsFilterSection"];
		}

		// Returns the enclosing BaseGridNode only if that grid lists this node in
		// GridSDTVariables. A node nested inside a grid without being registered there yields
		// null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode parentBaseGridNode = base.GetParent<BaseGridNode>();
			if(parentBaseGridNode != null && parentBaseGridNode.GridSDTVariables.Contains(this))
			{
				return parentBaseGridNode;
			}
			return null;
		}

		// Resolves the reference against the designer's model. A null reference, an unresolved
		// object, or an object that is not an SDT each give null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
		{
			if(objref != null)
			{
				Jalnora.Architecture.Common.Objects.KBObject sdtRef = objref.Get(base.FormDesignerPart.Model);
				if(sdtRef != null && sdtRef is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)sdtRef;
				}
			}
			return null;
		}

		// Starts the upward search from the direct parent. A node with no parent throws
		// WebPanelDesignerException carrying the Field value.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT()
		{
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this.Parent;
			if(parent == null)
			{
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(ResourceLoader.GetString("VARIABLE_SDT_NOT_FOUND, Pattern=Variable Id: {0}, Culture={C}"), this.Field));
			}
			return GetVariableSDT(parent);
		}

		// Recursive walk up the tree. A columns grid returns its underlying grid variable name;
		// any other grid defers to its own parent. An AttributesNode without SDTLevel returns its
		// VariableName, and one with a level defers upward. A LayoutContentNode with an SDT
		// returns its VariableName. Anything else ends the walk with an empty string. Example:
		// AttributesNode with level "Items" under a LayoutContentNode with an SDT and variable
		// "Order" gives "Order".
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode baseDesignerNode)
		{
			if(baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
				if(gridNode.IsColumnsGrid)
				{
					return gridNode.UnderlyingGridVariableName;
				}
				else
				{
					return GetVariableSDT((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(gridNode.Parent));
				}
			}
			else if(baseDesignerNode is AttributesNode)
			{
				AttributesNode node = baseDesignerNode as AttributesNode;
				if(string.IsNullOrEmpty(node.SDTLevel))
				{
					return node.VariableName;
				}
				else
				{
					return GetVariableSDT((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(baseDesignerNode.Parent));
				}
			}
			else if(baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutNode = baseDesignerNode as LayoutContentNode;
				if(layoutNode.SDT != null)
				{
					return layoutNode.VariableName;
				}
			}
			return string.Empty;
		}

		// Finds the SDT reference and level that apply to a node. Reaching the root gives null and
		// an empty level. A GridColumnsNode parent takes both values from the grid above it. An
		// AttributesNode with its own SDT supplies its own values. Otherwise the node's position
		// decides: below a free-style section, the grid three levels up; below a layout without an
		// SDT, the grid above it; below a layout with an SDT, that SDT with an empty level. In any
		// other case the search repeats from the parent.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if(node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			if(node.Parent is GridColumnsNode)
			{
				BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
				levelSDT = gridNode.SDTLevel;
				return gridNode.SDT;
			}
			else if(node.Parent is AttributesNode)
			{
				AttributesNode attr = node.Parent as AttributesNode;
				if(attr.SDT != null)
				{
					levelSDT = attr.SDTLevel;
					return attr.SDT;
				}
				if(node.Parent.Parent is FreeStyleSectionNode)
				{
					BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
					levelSDT = gridNode.SDTLevel;
					return gridNode.SDT;
				}
				else if(node.Parent.Parent is LayoutContentNode)
				{
					LayoutContentNode layoutNode = node.Parent.Parent as LayoutContentNode;
					if(layoutNode.SDT == null)
					{
						BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
						levelSDT = gridNode.SDTLevel;
						return gridNode.SDT;
					}
					levelSDT = string.Empty;
					return layoutNode.SDT;
				}
			}
			return GetParentSDTAndLevel((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)node.Parent, out levelSDT);
		}

		// For this node, load-event initialization consists only of the contextual help setup.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		// Emits nothing without a contextual help value. Only the WorkWith generator gets
		// user-control load code from this path.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if(string.IsNullOrEmpty(ContextualHelpValue))
			{
				return;
			}
			if((base.FormDesignerPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWith)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// Visibility lines are written before contextual help lines; help is only written for
		// visible nodes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
		}

		// Writes a hide statement only for hidden nodes that are not direct children of grid
		// columns. With the Abstract generator, a card-displayed line grid hides the variable
		// control itself, and any other placement hides the table container. Other generators
		// always hide the variable control, producing a line such as "<variable control>.Visible =
		// False".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if(this.Visible)
			{
				return;
			}
			if(base.Parent is GridColumnsNode)
			{
				return;
			}
			if((base.FormDesignerPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				if(this.NeedsIsVisibleVariable())
				{
					sb.AppendCodeLine(this["Variable"] + ".Visible = False");
				}
				else
				{
					sb.AppendCodeLine(GetTableContainerControlName() + ".Visible = False");
				}
			}
			else
			{
				sb.AppendCodeLine(this["Variable"] + ".Visible = False");
			}
		}

		// Inside grid columns or a free-style section, WorkWith help is set in the load event,
		// through AppendLoadEventInitializationCode, rather than in plain initialization.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
		}

		// Skips nodes with no help value or that are hidden. With the Abstract generator, a grid
		// column gets its title rewritten to carry the help text, and any other placement sets the
		// context help image tooltip. With WorkWith, only nodes outside grid columns and
		// free-style sections get user-control code here. Any other generator writes nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if(string.IsNullOrEmpty(ContextualHelpValue))
			{
				return;
			}
			if(!this.Visible)
			{
				return;
			}
			Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webFormGenerator = (base.FormDesignerPart.RootNode as WebFormNode).WebFormGenerator;
			if(webFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				if(base.Parent is GridColumnsNode)
				{
					sb.AppendCodeLine(this["Variable"] + ".TitleFormat = 3");
					// The title is built as a string expression in the generated code, so the help
					// value passes through the encoding call when that code runs rather than here.
					sb.AppendCodeLine(this["Variable"] + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					// Sets the tooltip on the generated context-help image control named by the
					// ContextHelpImage definition.
					sb.AppendCodeLine(this["ContextHelpImage"] + ".TooltipText = " + ContextualHelpValue);
				}
			}
			else if(!ContextHelpIsInitializedInLoadEvent() && webFormGenerator == WebFormGenerators_Enum.WorkWith)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}
    }
}
