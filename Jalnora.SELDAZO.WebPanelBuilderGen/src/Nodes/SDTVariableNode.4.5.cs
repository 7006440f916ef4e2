/*
 * Generates event-code lines for a field of a structured data type (SDT) shown on a web panel, and
 * answers questions about how that field is rendered. The Append methods write into a shared
 * StringBuilder, and what they write depends on the panel's form type (dynamic or classic) and on
 * whether the node sits inside a grid column or a free-style section. Control-type checks look
 * first for a child ControlInfoNode. Without one, they read the ControlType property of the
 * attribute or domain that the SDT item refers to. GetFieldSpecifier walks the SDT structure along
 * the dotted FieldSpecifier to build an access path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using Artech.Common.Framework.BL;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Engines;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility.UIComponentAPI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Popups;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections.Experimental;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using InputType_Enum = Artech.Genexus.Common.Properties.ATT.InputType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control, variable, method and icon declarations below are name templates keyed on
	// {InternalName}, so every node of this type gets its own set of names.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Required, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "SDTVar_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "{InternalName}_var_RightText", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.Required, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Required, "GridKey_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Required, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Required, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Required, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Required, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Required, "SelectionSummary_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Required, "{InternalName}_SourceDPItem", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Required, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Required, "{InternalName}_MatchCount", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Function, MethodVisibilityType_Enum.Required, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Required, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IVariablesGenerator, IGridSDTVariableNode, IGridItem, ICustomizableColumn, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetAvailableConditionalColumnClasses, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// The load-event path adds only the contextual-help controls-list entry, under the
			// conditions checked in AppendContextualHelpLoadEventInitializationCode.
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Unlike AppendContextualHelpInitializationCode, this check ignores Visible and the
			// parent type. That is how classic-form help reaches nodes in grid columns or
			// free-style sections, which the initialization path skips.
			if(!string.IsNullOrEmpty(this.ContextualHelpValue) &&
				((WebFormNode)this.WebPanel).WebFormType == WebFormGenerators_Enum.ClassicForms)
			{
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			//Visibility configuration
			this.AppendVisibilityInitializationCode(sb);
			//Contextual Help configuration
			this.AppendContextualHelpInitializationCode(sb);
			//Initialization of user control info controls
			this.AppendControlInfoInitialization(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible = False property is needed if IsInsideLayout is false
			if (!this.Visible && !(this.Parent is GridColumnsNode))
			{
				if (((WebFormNode)this.WebPanel).WebFormType == WebFormGenerators_Enum.DynamicFormTypeForms)
				{
					// In dynamic forms, a node that is not inside a layout control hides its table
					// container control rather than the variable control itself.
					if (this.IsInsideLayoutControl())
					{
						sb.AppendLine(DesignObjectUtils.GetControlNameFromNode(this, "Variable") + ".Visible = False");
					}
					else
					{
						sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
					}
				}
				else
				{
					sb.AppendLine(DesignObjectUtils.GetControlNameFromNode(this, "Variable") + ".Visible = False");
				}
			}
		}

		private bool ContextHelpIsInitializedInLoadEvent()
		{
			// True when any ancestor is a grid columns node or a free-style section. In that case
			// classic-form help is emitted from the load event rather than from initialization.
			return (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>());
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			//Only write if the column is visible
			if (string.IsNullOrEmpty(this.ContextualHelpValue) || !this.Visible)
				return;

			WebFormGenerators_Enum webFormType = ((WebFormNode)this.WebPanel).WebFormType;

			if (webFormType == WebFormGenerators_Enum.DynamicFormTypeForms)
			{
				// For dynamic-form grid columns, help goes into the column title. TitleFormat 3 is
				// set, and the title is built from the description plus a div whose title
				// attribute holds the encoded help expression. Every other dynamic-form placement
				// sets the tooltip of the ContextHelpImage control instead.
				if (this.Parent is GridColumnsNode)
				{
					string varControlName = DesignObjectUtils.GetControlNameFromNode(this, "Variable");
					sb.AppendLine(varControlName + ".TitleFormat = 3");
					// ContextualHelpValue is concatenated as an expression, not quoted, so it is
					// evaluated in the generated code before being encoded.
					sb.AppendLine(varControlName + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					sb.AppendLine(DesignObjectUtils.GetControlNameFromNode(this, "ContextHelpImage") + ".TooltipText = " + this.ContextualHelpValue);
				}
			}
			else if (!this.ContextHelpIsInitializedInLoadEvent() && webFormType == WebFormGenerators_Enum.ClassicForms)
			{
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// Creates a new item in the web form's controls-list item variable, attaches it to the
		// InternalName of this node's Variable control, sets its Html to the help expression and
		// adds it to the form's list. If the item variable is named Item, the first line becomes
		// "&Item = new K2BControlsList.ControlsListItem()".
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webForm = (WebFormNode)this.WebPanel;

			string controlsListItem = webForm.ContextualHelpControlsListItem;
			string contextHelpValue = this.ContextualHelpValue;
			sb.AppendLine("&" + controlsListItem + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine("&" + controlsListItem + ".AttachedControl = " + DesignObjectUtils.GetControlNameFromNode(this, "Variable") + ".InternalName");
			// Dynamic combos and combo boxes get their help positioned "up".
			if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.ComboBox))
			{
				sb.AppendLine("&" + controlsListItem + ".Position = \"up\"");
			}
			sb.AppendLine("&" + controlsListItem + ".Html = " + contextHelpValue);
			sb.AppendLine("&" + webForm.ContextualHelpControlsList + ".Add(&" + controlsListItem + ")");
		}

		//Detects if the variable/grid varible has a dynamic combo box
		internal bool IsDynamicControlInfo
		{
			// Auto-complete and grid dynamic combos always count. A plain dynamic combo counts
			// only when its input type is Descriptions, read from the child ControlInfoNode or,
			// failing that, from the InputType property of the referenced attribute or domain.
			get
			{
				if (this.IsControlInfo(LanviRaControlType_Enum.AutoCompleteDynamicComboBox))
				{
					return true;
				}
				else if (this.IsControlInfo(LanviRaControlType_Enum.GridDynamicComboBox))
				{
					return true;
				}
				else if (!this.IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
				{
					return false;
				}
				ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
				if (controlInfo != null)
				{
					return controlInfo.InputType == InputType_Enum.Descriptions;
				}
				SDTItem attribute = (SDTItem)this.GetSDTFromReference(this.SDT).NodeAt(this.FieldSpecifier);
				return ((PropertiesObject)this.KnowledgeBase.ActiveEnvironment.GetReferencedAttributeInitialDescriptor(attribute.Nested.Key).GetObject()).GetPropertyValue<int>("InputType") == (int)InputType_Enum.Descriptions;
			}
		}

		//Detects if a dynamic combo box is defined by a controlInfo node or by the control type defined in the attribute or domain property
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			// A child ControlInfoNode overrides whatever control type the attribute or domain
			// defines.
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if(controlInfo != null)
			{
				return controlInfo.ControlType == controlType;
			}
			else
			{
				//Specific control type for this variable
				SDTItem attribute = (SDTItem)this.GetSDTFromReference(this.SDT).NodeAt(this.FieldSpecifier);
				// A FieldSpecifier that matches no SDT item, or a reference that resolves to
				// neither an Attribute nor a Domain, counts as no match.
				if(attribute != null)
				{
					//Control Type property if the value is Dynamic Combo Box
					KBObject o = this.KnowledgeBase.ActiveEnvironment.GetReferencedAttributeInitialDescriptor(attribute.Nested.Key).GetObject();
					if(o is Attribute)
					{
						return ((PropertiesObject)o as Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
					}
					else if(o is Domain)
					{
						return ((PropertiesObject)o as Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
					}
					return false;
				}
				else
				{
					return false;
				}
			}
		}

		// Builds an access path from the dotted FieldSpecifier, reading each collection level
		// through its first element. Take a non-collection root holding a collection level Lines
		// that holds an item Amount, and the specifier "Lines.Amount". Step 0 appends "Lines".
		// Step 1 sees that Lines is a collection and appends ".Item(0).Amount", giving
		// "Lines.Item(0).Amount". A segment missing from its level throws
		// WebPanelDesignerException.
		private string GetFieldSpecifier()
		{
			SDT sdt = this.GetSDTFromReference(this.SDT);
			SDTStructurePart structureModel = sdt.Parts.Get<SDTStructurePart>();
			ISDTStructureItem o;
			string[] fields;

			fields = this.FieldSpecifier.Split(new char[] { '.' });

			StringBuilder fieldSpecifier = new StringBuilder();
			int lastIndex = 0;

			o = (ISDTStructureItem)structureModel.RootItem;

			for(int i = 0; i < fields.Length; i++)
			{
				// Reaching a leaf item before all segments are consumed stops the walk. lastIndex
				// then stays below the last index, so the method returns null.
				if(!(o is SDTLevel))
					break;
				SDTLevel sdtLevel = (SDTLevel)o;
				string field = fields[i];
				if(i > 0)
					fieldSpecifier.Append(".");
				// The collection check is made on the level that holds the current segment, so the
				// Item(0) index is placed before the name of the child being accessed.
				if(sdtLevel.Collection)
					fieldSpecifier.Append("Item(0)." + field);
				else
					fieldSpecifier.Append(field);
				IEnumerable<IStructureItem> item = sdtLevel.Items.Where(x => x.Name == field);
				if(item.Count() > 0)
					o = (ISDTStructureItem)item.ElementAt(0);
				else
					throw new WebPanelDesignerException(String.Format(CommonStringResources.GetSDTAttributeNotFound(), field, sdt.Name));
				lastIndex = i;
			}
			// A path that ends on a level instead of a leaf item yields null.
			if(o is SDTLevel)
				return null;
			if(lastIndex == fields.Length - 1)
				return fieldSpecifier.ToString();
			return null;
		}

		public bool IsSelectedKey()
		{
			// Exposes the SelectedKey setting to the grid interfaces this node implements.
			return this.SelectedKey;
		}

		public string ControlName
		{
			get
			{
				// Resolves the generated name of the control declared as "Variable" on this node
				// type.
				return DesignObjectUtils.GetControlNameFromNode(this, "Variable");
			}
		}

		public string GetContextualHelpValue()
		{
			// Returns the raw help expression, unencoded, as used by the generators above.
			return this.ContextualHelpValue;
		}

	}
}
