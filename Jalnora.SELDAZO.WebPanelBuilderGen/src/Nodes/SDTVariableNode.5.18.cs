/*
 * Appends lines of generated event code to a StringBuilder for a node bound to a field of an SDT
 * variable. The code hides the node when it is not visible. It also wires contextual help in one
 * of three ways: as a tooltip, as an HTML grid column title, or as an entry in the web form's
 * controls list. It also turns the node's dotted field path into an accessor path through the SDT
 * structure. Control-type checks read a child ControlInfoNode first and fall back to the Attribute
 * or Domain that types the SDT field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Common.Framework.Templates;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Processes;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDT.ControlInfoHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDT.ControlInfoHandlers.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Links;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Assets;
using Artech.Udm.Framework.CodeParser;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
using Artech.Udm.Framework.Structure;
using Artech.Common;
using Jalnora.SELDAZO.Common.Utilities;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.InputHandlersOverrides;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Required Variables

	// The ControlDef, VariableDef and MethodDef attributes declare the controls, variables and
	// routines this node owns, each named from a template built around {InternalName}. The code
	// below reads those names through this.Property, for example "Variable" and
	// "ContextHelpImage".
	[ControlDef("Variable", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "SDTVar_{InternalName}", true)] 
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.DefaultVariableCode, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.DefaultVariableCode, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "TextBlock_var_Required_{InternalName}", true)]

	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DefaultVariableCode, "SelectionSummary_{InternalName}", true)] 
	[ControlDef("Label", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "{InternalName}_var_LeftText", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.DefaultVariableCode, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.CreateItemStatement, MethodVisibilityType_Enum.DefaultVariableCode, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.DefaultVariableCode, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.UserRoutine, MethodVisibilityType_Enum.DefaultVariableCode, @"'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.DefaultVariableCode, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DefaultVariableCode, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DefaultVariableCode, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "{InternalName}_GridSettingsContainer", true)]
	#endregion

    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.RepeatCode, ControlVisibilityType_Enum.DefaultVariableCode, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IStandardGridDataColumn
	{
		// Emits a hiding line only when the node is not visible, and never for a node whose parent
		// is a GridColumnsNode. With LayoutWebAndWeb the table container is hidden, except inside
		// a user control, where the variable control is hidden instead. Every other generator
		// hides the variable control.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible ||
				Parent is GridColumnsNode)
				return;

			if(GetWebFormGenerator() == WebFormGenerators_Enum.LayoutWebAndWeb)
			{
				if(IsInUserControl)
					AppendLine(sb, this.Property("Variable") + ".Visible = False");
				else
					AppendLine(sb, GetTableContainerControlName() + ".Visible = False");
			}
			else
			{
				AppendLine(sb, this.Property("Variable") + ".Visible = False");
			}
		}

		// True when any ancestor is a GridColumnsNode or a FreeStyleSectionNode. For such nodes
		// AppendContextualHelpInitializationCode emits nothing unless the generator is
		// LayoutWebAndWeb.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		// Emits nothing when the help value is empty or the node is hidden. ContextualHelpValue is
		// spliced in unquoted as an expression, so it must already be valid source text in the
		// generated code.
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if(string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
				return;

			WebFormGenerators_Enum webFormGenerator = GetWebFormGenerator();
			if(webFormGenerator == WebFormGenerators_Enum.LayoutWebAndWeb)
			{
				// Directly under a grid column, the code sets TitleFormat to 3 and builds an HTML
				// title. The title floats the description left beside a help div whose title
				// attribute holds the help text, encoded for an HTML attribute at run time.
				if(Parent is GridColumnsNode)
				{
					AppendLine(sb, this.Property("Variable") + ".TitleFormat = 3");
					AppendLine(sb, this.Property("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					AppendLine(sb, this.Property("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
				// LayoutWebAndWeb is fully handled above, so the load-event check and the
				// user-control branch below apply only to other generators.
				return;
			}

			if(ContextHelpIsInitializedInLoadEvent())
			{
				return;
			}

			//If needed add code to initialize the ContextHelp user control 
			if(webFormGenerator == WebFormGenerators_Enum.AbstractLayout)
				AppendContextHelpUserControlLoadCode(sb);
		}

		// Fills the web form's item variable with a new SELDAZOControlsList.ControlsListItem and
		// adds it to the form's list; both variable names come from WebFormNode properties. Every
		// call reuses the same item variable, so the new() line must come first to start a fresh
		// item. ParentObject must be a WebFormNode.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			var webFormNode = this.ParentObject as WebFormNode;
			string contextHelpItemListItem = (string)webFormNode.Property("ContextualHelpControlsListItem");

			AppendLine(sb, "&" + contextHelpItemListItem + " = new SELDAZOControlsList.ControlsListItem()");
			AppendLine(sb, "&" + contextHelpItemListItem + ".AttachedControl = " + this.Property("Variable") + ".InternalName");

			// Dynamic controls and panels get Position "up"; every other control keeps the item's
			// default position.
			if(IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Panel))
			{
				AppendLine(sb, "&" + contextHelpItemListItem + ".Position = \"up\"");
			}

			AppendLine(sb, "&" + contextHelpItemListItem + ".Html = " + ContextualHelpValue);
			AppendLine(sb, "&" + webFormNode.Property("ContextualHelpControlsList") + ".Add(&" + contextHelpItemListItem + ")");
		}

		// True for dynamic combo boxes and tree views, and for Edit controls whose input type is
		// Descriptions. Any other control type gives false. The input type comes from the child
		// ControlInfoNode when one exists, otherwise from the object that types the SDT field.
		internal bool IsDynamicControlInfo
		{
            get
		    {
		        if(IsControlInfo(LanviRaControlType_Enum.DynamicsComboBox) ||
		           IsControlInfo(LanviRaControlType_Enum.TreeView))
		            return true;

		        if(!IsControlInfo(LanviRaControlType_Enum.Edit))
		            return false;

		        var controlInfo = GetChildByType<ControlInfoNode>();
		        if(controlInfo != null)
		        {
		            return controlInfo.InputType == InputType_Enum.Descriptions;
		        }

				SDTItem theField = GetSDTFromReference(SDT)?.Get<SDTItem>(this.FieldSpecifier); 
		        if(theField != null)
		        {
		            // The type object is cast straight to PropertiesObject, so the field's type
		            // must resolve to an existing object of that kind.
		            KBObject currObject = Context.Model.Objects.Get(theField.TypeDescriptor.UnqualifiedNestedSpecifier);
		            return ((PropertiesObject)currObject).GetPropertyValue<int>("InputType") == (int)InputType_Enum.Descriptions;
		        }
		        else
		        {
		            return false;
		        }
            }
		}

		// Compares the node's effective control type with controlType; a child ControlInfoNode
		// overrides the field's own setting. Without one, the field's type is looked up in the
		// model and its ControlType property is read if it is an Attribute or a Domain. Each of
		// these cases gives false: a missing SDT, a missing field, an untyped field, or any other
		// kind of type object.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if(controlInfo != null)
				return controlInfo.ControlType == controlType;

			SDTItem theField = GetSDTFromReference(SDT)?.Get<SDTItem>(this.FieldSpecifier); 
			if(theField?.TypeDescriptor != null)
			{
				KBObject currObject = Context.Model.Objects.Get(theField.TypeDescriptor.UnqualifiedNestedSpecifier);
				if(currObject is Attribute)
					return ((Attribute)currObject).GetPropertyValue<int>("ControlType") == (int)controlType;
				else if(currObject is Domain)
					return ((Domain)currObject).GetPropertyValue<int>("ControlType") == (int)controlType;
				else
					return false;
			}
			else
				return false;
		}

		// Walks the SDT structure from its surrounding level, one FieldSpecifier component per
		// level, building the accessor path as it goes. Every component must name an item at its
		// level, or a WebPanelDesignerException is thrown.
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT theSDT = GetSDTFromReference(SDT);
			SDTStructurePart structure = theSDT.Parts.Get<SDTStructurePart>();

			string[] fieldSpecifierComponents = FieldSpecifier.Split('.');

			StringBuilder strBuilder = new StringBuilder();
			int levelIndex = 0;
			ISDTStructureItem currLevel = structure.SurroundingLevel;
			// The loop stops once the current item is a leaf rather than an SDTLevel, or when the
			// components run out.
			for(int i = 0; i < fieldSpecifierComponents.Length && currLevel is SDTLevel; i++)
			{
				SDTLevel level = currLevel as SDTLevel;
				string fieldName = fieldSpecifierComponents[i];

				if(i > 0)
					strBuilder.Append(".");

				// If the item is a collection then add Item(0) to the SDTVar property as in a flat grid we are referring to the first item of the collection
				if(level.IsCollection)
					strBuilder.Append("Item(0)." + fieldName);
				else
					strBuilder.Append(fieldName);

				IEnumerable<IStructureItem> levelItems = level.Items.Where(item => item.Name == fieldName);
				// Example: for "Customer.Name", where Customer is a collection level, step 0
				// appends "Customer" at the root. Step 1 appends ".Item(0).Name" inside Customer,
				// and the leaf Name ends the loop, giving "Customer.Item(0).Name".
				if(levelItems.Count() <= 0)
					throw new WebPanelDesignerException(String.Format(Messages.CouldNotFindSDTVarAtLevel, fieldName, theSDT.Name));

				currLevel = (ISDTStructureItem)levelItems.ElementAt(0);
				levelIndex = i;
			}

			// A specifier that ends on a level names a group rather than a field, so null is
			// returned.
			if(currLevel is SDTLevel)
				return null;

			// levelIndex holds the last component consumed. If a leaf was reached before the final
			// component, the remaining components were never matched and the result is null.
			if (levelIndex == fieldSpecifierComponents.Length -1)
				return strBuilder.ToString();
			else
				return null;
		}


        // Plain accessors for the SelectedKey and ContextualHelpValue properties.
        public bool IsSelectedKey()
        {
	        return SelectedKey;
        }
        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }
	}
}
