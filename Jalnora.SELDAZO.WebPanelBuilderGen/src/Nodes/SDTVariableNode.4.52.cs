/*
 * Part of a designer node for one SDT variable field. It walks up the ancestor chain to find which
 * grid, attributes or layout node supplies the SDT and level, and it writes generated event code
 * lines into a StringBuilder. Those lines cover hiding the field and wiring its contextual help.
 * Output depends on the generator kind read from the nearest WebFormNode, which is taken as
 * GXWebFormGenerator when there is none. Control type checks prefer a child ControlInfoNode and
 * otherwise read properties of the attribute or domain behind the SDT item.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Errors;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Xml;
using Artech.Core.UI.Controller.Actions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first string of each entry is the key later passed to GetVariableName, such as
	// "Variable" and "ContextHelpImage" below; the third is a name template built around
	// {InternalName}.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Never, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Never, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.ServerControl, ControlVisibilityType_Enum.Never, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ServerControl, ControlVisibilityType_Enum.Never, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Never, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.ServerControl, ControlVisibilityType_Enum.Never, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.ServerControl, ControlVisibilityType_Enum.Never, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.ServerControl, ControlVisibilityType_Enum.Never, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.ServerControl, ControlVisibilityType_Enum.Never, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.ServerControl, ControlVisibilityType_Enum.Never, "SDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Never, "GridKey_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.ServerControl, ControlVisibilityType_Enum.Never, "{InternalName}_var_LeftText", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGridSDTVariableNode, IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses
	{
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT()
		{
			// The search starts at the direct parent; a node with no parent gets a
			// WebPanelDesignerException naming its Field.
			BaseDesignerNode node = this.GetFirstAncestor();
			if (node == null)
				throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ERR_SDTVariableNode1, this.Field));

			return GetVariableSDT(node);
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// A grid bound to a line answers with its own SDT; an unbound grid sends the search on
			// to its parent.
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode grid = baseDesignerNode as BaseGridNode;
				if (grid.IsBoundNodeLine())
					return grid.GetVariableSDT();
				else
					return this.GetVariableSDT(grid.GetFirstAncestor());
			}			
			// An AttributesNode answers only when its LevelSDT is blank; with a level set, the
			// search climbs past it.
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attriutesNode = baseDesignerNode as AttributesNode;
				if (attriutesNode.LevelSDT.IsNullOrWhiteSpace())
					return attriutesNode.GetVariableSDT();
				else
					return this.GetVariableSDT(baseDesignerNode.GetFirstAncestor());
			}
			// A LayoutContentNode answers only when its Layout is set.
			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentManagement = baseDesignerNode as LayoutContentNode;
				if (layoutContentManagement.Layout != null)
					return layoutContentManagement.GetVariableSDT();
			}
			// Any other node type, or a layout node whose Layout is null, ends the search with an
			// empty string rather than climbing further.
			return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		internal Jalnora.Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// At the root there is no parent, so the result is a null reference with an empty
			// level string.
			if (node.GetFirstAncestor() == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			// Inside grid columns, the grid is taken to be the parent of the columns node, and its
			// Level and LevelSDT are returned.
			if (node.GetFirstAncestor() is GridColumnsNode)
			{
				BaseGridNode grid = node.GetFirstAncestor().GetFirstAncestor() as BaseGridNode;
				levelSDT = grid.LevelSDT;
				return grid.Level;
			}
			if (node.GetFirstAncestor() is AttributesNode)
			{
				var attributesNode = node.GetFirstAncestor() as AttributesNode;
				// An AttributesNode with its own Level answers directly, before its own ancestors
				// are examined.
				if (attributesNode.Level != null)
				{
					levelSDT = attributesNode.LevelSDT;
					return attributesNode.Level;
				}

				// When the attributes sit in a free-style section, the grid is taken to be three
				// levels above this node.
				if (node.GetFirstAncestor().GetFirstAncestor() is FreeStyleSectionNode)
				{
					BaseGridNode grid = node.GetFirstAncestor().GetFirstAncestor().GetFirstAncestor() as BaseGridNode;
					levelSDT = grid.LevelSDT;
					return grid.Level;
				}

				if (node.GetFirstAncestor().GetFirstAncestor() is LayoutContentNode)
				{
					LayoutContentNode layoutContentManagement = node.GetFirstAncestor().GetFirstAncestor() as LayoutContentNode;
					// A layout without a Layout defers to the grid three levels up; a layout with
					// one returns it with an empty level string.
					if (layoutContentManagement.Layout == null)
					{
						BaseGridNode grid = node.GetFirstAncestor().GetFirstAncestor().GetFirstAncestor() as BaseGridNode;
						levelSDT = grid.LevelSDT;
						return grid.Level;
					}
					levelSDT = string.Empty;
					return layoutContentManagement.Layout;
				}
			}
			// No pattern matched at this parent, so the same checks repeat one level higher until
			// one matches or the root is reached.
			return GetParentSDTAndLevel(node.GetFirstAncestor(), out levelSDT);
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// The grid type and grid node are not used; only contextual help code is produced
			// here.
			this.AppendContextualHelpLoadEventInitializationCode(sb);
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Load-event help code is produced only for a non-blank help value under the WPB_Beta
			// generator; every other generator gets nothing here.
			if (!ContextualHelpValue.IsNullOrWhiteSpace())
			{					
				WebFormNode webForm = this.GetFirstAncestor<WebFormNode>();
				WebFormGenerators_Enum generatorType = webForm != null ? (WebFormNode.GetWebFormGenerator(webForm)) : WebFormGenerators_Enum.GXWebFormGenerator;
				if (generatorType == WebFormGenerators_Enum.WPB_Beta)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility lines are written before contextual help lines.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes and nodes anywhere under grid columns produce no hiding code.
			if (this.Visible)
				return;
			if (this.GetFirstAncestor<GridColumnsNode>() is GridColumnsNode)
				return;

			WebFormNode webForm = this.GetFirstAncestor<WebFormNode>();
			WebFormGenerators_Enum generatorType = webForm != null ? (WebFormNode.GetWebFormGenerator(webForm)) : WebFormGenerators_Enum.GXWebFormGenerator;
			// With GXWebFormGenerator, an active condition hides just the variable control;
			// otherwise the whole container table is hidden. Other generators always hide the
			// variable control.
			if (generatorType == WebFormGenerators_Enum.GXWebFormGenerator)
			{
				if (base.IsConditionActive())
					sb.AppendLine(this.GetVariableName("Variable") + ".Visible = False");
				else
					sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
			}
			else
			{
				sb.AppendLine(this.GetVariableName("Variable") + ".Visible = False");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			// Fields in grid columns or free-style sections get their help in the load event, so
			// AppendContextualHelpInitializationCode skips them for generators other than
			// GXWebFormGenerator.
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Help code is written only when a help value exists and the field is visible.
			if (ContextualHelpValue.IsNullOrWhiteSpace())
				return;
			if (!this.Visible)
				return;

			WebFormNode webForm = this.GetFirstAncestor<WebFormNode>();
			WebFormGenerators_Enum generatorType = webForm != null ? (WebFormNode.GetWebFormGenerator(webForm)) : WebFormGenerators_Enum.GXWebFormGenerator;
			if (generatorType == WebFormGenerators_Enum.GXWebFormGenerator)
			{
				// In grid columns the help is put into the column title as HTML, with the help
				// value passed through LanviRaEncodeForHtmlAttribute.Udp; outside a grid, it
				// becomes the tooltip of the help image control.
				if (this.GetFirstAncestor<GridColumnsNode>() is GridColumnsNode)
				{
					sb.AppendLine(this.GetVariableName("Variable") + ".TitleFormat = 3");
					sb.AppendLine(this.GetVariableName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.Description + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					sb.AppendLine(this.GetVariableName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
			}
			else
			{
				// For other generators, fields that get their help in the load event are skipped
				// here, and only WPB_Beta writes anything.
				if (ContextHelpIsInitializedInLoadEvent())
				{
					return;
				}
				if (generatorType == WebFormGenerators_Enum.WPB_Beta)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webForm = this.GetFirstAncestor<WebFormNode>();
			// The item and list variable names come from the web form, so every field writes into
			// the same shared list variable.
			string ctxHelpControlItemName = (string)WebPanelActions.GetVariableName(webForm, "ContextualHelpControlsListItem");
			// The emitted lines create one list item, attach it to this field's control, set its
			// HTML to the help value as written, and add it to the list.
			sb.AppendLine("&" + ctxHelpControlItemName + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine("&" + ctxHelpControlItemName + ".AttachedControl = " + this.GetVariableName("Variable") + ".InternalName");
			// Dynamic controls and combo boxes get their help positioned "up".
			if (IsDynamicControlInfo || this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.ComboBox))
			{
				sb.AppendLine("&" + ctxHelpControlItemName + ".Position = \"up\"");
			}
			sb.AppendLine("&" + ctxHelpControlItemName + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + (string)WebPanelActions.GetVariableName(webForm, "ContextualHelpControlsList") + ".Add(&" + ctxHelpControlItemName + ")");
		}

		// True for dynamic combo boxes and dynamic list boxes, and for Edit controls whose input
		// type is Dynamic.
		internal bool IsDynamicControlInfo
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox))
				{
					return true;
				}
				else if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
				{
					return true;
				}
				else if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.Edit))
				{
					// A child ControlInfoNode's InputType takes precedence; the attribute is read
					// only when there is no such child.
					ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
					if (controlInfoNode != null)
					{
						return controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Dynamic;
					}

					SDTItem sdtItem = GetSDTFromReference(this.SDT).GetItemByFullName(this.FieldSpecifier) as SDTItem;
					if ((sdtItem != null) && sdtItem.Attribute != null)
					{
						KBObject h=this.Model.Get(sdtItem.Attribute);
						
						if (h != null)
						{
							// Only an Attribute is checked for InputType here, while IsControlInfo
							// also reads a Domain.
							if (h is Jalnora.Genexus.Common.Objects.Attribute)
							{
								return (h as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Dynamic;
							}					
						}
					}
				}
				return false;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(ControlInfoNode.LanviRaControlType_Enum controlType)
		{
			// A child ControlInfoNode decides the answer by itself when it exists.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				return controlInfoNode.ControlInfoType == controlType;
			}

			// Otherwise the item named by FieldSpecifier is looked up in the SDT referenced by
			// this node, and its attribute reference is resolved through the model.
			SDTItem sdtItem = GetSDTFromReference(this.SDT).GetItemByFullName(this.FieldSpecifier) as SDTItem;
			KBObject attribute = null;
			if ((sdtItem != null) && sdtItem.Attribute != null)
			{
				attribute = this.Model.Get(sdtItem.Attribute);
			}
			if (attribute != null)
			{
				// The stored ControlType property is read as an int and compared with the enum's
				// numeric value. Any other object kind, or a missing item or attribute, yields
				// false.
				if (attribute is Jalnora.Genexus.Common.Objects.Attribute)
				{
					return (attribute as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
				if (attribute is Jalnora.Genexus.Common.Objects.Domain)
				{
					return (attribute as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
			}
			return false;
		}
	}
}
