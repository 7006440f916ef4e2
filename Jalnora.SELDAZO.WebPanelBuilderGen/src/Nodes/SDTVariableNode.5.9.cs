/*
 * Writes initialization lines of generated event code into a StringBuilder for a node bound to one
 * field of an SDT variable, choosing the output by the FormGenerator of the enclosing WebFormNode.
 * AppendInitializationCode runs the visibility, contextual-help and control-info steps in that
 * order. Contextual help becomes a tooltip on the help image, an HTML column title, or an item
 * added to a controls list. The control kind comes from a child ControlInfoNode when present, else
 * from properties of the domain or attribute the SDT item is based on. GetFieldSpecifier turns the
 * dotted field path into an expression that inserts Item(0) after each collection level.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.UDM;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Common.DataTypes;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Variables;
using Artech.Common.Helpers.Structure;
using Artech.Common;
using Artech.Common.Collections;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.Common.BuildEntities;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using Artech.Common.Controls;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Objects;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes pair a key with a name template built
	// around the {InternalName} placeholder; for a node named Amount, for example, the Label
	// template reads TextBlock_var_Amount.
	[ControlDef("ContextHelpImage", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "TextBlock_var_{InternalName}", true)]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.BuiltInNoMerge, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.BuiltInNoMerge, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.BuiltInNoMerge, MethodVisibilityType_Enum.BuiltInNoMerge, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.VariableNameAndSource, MethodVisibilityType_Enum.BuiltInNoMerge, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.BuiltIn, ControlVisibilityType_Enum.BuiltInNoMerge, "SDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.BuiltInNoMerge, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.BuiltInNoMerge, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.BuiltInNoMerge, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Produces output only for K2BControlsWithProperties and non-empty help text. Unlike
		// AppendContextualHelpInitializationCode, it neither checks Visible nor skips nodes inside
		// grid columns or free-style sections.
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue))
				return;

			if ((RetrieveNodeUnderlyingWebFormGenerator(this) as WebFormNode).FormGenerator == WebFormGenerators_Enum.K2BControlsWithProperties)
			{
				AppendContextHelpUserControlLoadCode(sb);
				return;
			}
		}

		// A hidden node gets its visibility line, but the contextual-help step returns at once for
		// it, so only control-info output may follow.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);

			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		// Writes a line only for hidden nodes whose main control is not a GridColumnsNode.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible)
				return;

			if (MainControl is GridColumnsNode)
				return;

			// Under JuiceTrunk a node with a container hides Table_Container_{InternalName} rather
			// than the control itself. Only a node rendered without a container hides its own
			// control.
			if ((RetrieveNodeUnderlyingWebFormGenerator(this) as WebFormNode).FormGenerator == WebFormGenerators_Enum.JuiceTrunk)
			{
				if (IsRenderedWithoutContainer)
				{
					sb.WriteIndentLine(K2BControlName + ".Visible = False");
					return;
				}

				sb.WriteIndentLine(GetTableContainerControlName() + ".Visible = False");
				return;
			}

			sb.WriteIndentLine(K2BControlName + ".Visible = False");
		}

		// Nodes placed inside grid columns or free-style sections are the ones for which
		// AppendContextualHelpInitializationCode returns without output on non-JuiceTrunk
		// generators.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		// Needs non-empty help text and a visible node. JuiceTrunk is handled for every placement,
		// while other generators skip nodes inside grid columns or free-style sections. Generators
		// other than JuiceTrunk and K2BControlsWithProperties get nothing.
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue))
				return;

			if (!Visible)
				return;

			var formGenerator = (RetrieveNodeUnderlyingWebFormGenerator(this) as WebFormNode).FormGenerator;
			
			// Outside a grid column, JuiceTrunk shows the help as the tooltip of the
			// ContextHelpImage control.
			if (formGenerator==WebFormGenerators_Enum.JuiceTrunk && !(MainControl is GridColumnsNode))
			{
				sb.WriteIndentLine(ContextHelpImage.ControlName + ".TooltipText = "+ContextualHelpValue);
				return;
			}

			// Only grid-column nodes reach here under JuiceTrunk. A column has no separate help
			// image, so the help goes into an HTML title.
			if (formGenerator == WebFormGenerators_Enum.JuiceTrunk)
			{
				sb.WriteIndentLine(K2BControlName + ".TitleFormat = 3");
				// ContextualHelpValue is spliced in as an expression, not a literal. With help
				// value &Help the generated title ends in title="' +
				// LanviRaEncodeForHtmlAttribute.Udp(&Help) + '"/>', so the encoding runs in the
				// generated program.
				sb.WriteIndentLine(K2BControlName + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				return;
			}

			if (ContextHelpIsInitializedInLoadEvent())
				return;

			if (formGenerator == WebFormGenerators_Enum.K2BControlsWithProperties)
			{
				AppendContextHelpUserControlLoadCode(sb);
				return;
			}
		}

		// Both the item variable name and the list variable name come from the web form's
		// Evaluate. With names Item and List this writes &Item = new
		// K2BControlsList.ControlsListItem(), the AttachedControl line, an optional Position, the
		// Html line and &List.Add(&Item).
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode node = RetrieveNodeUnderlyingWebFormGenerator(this) as WebFormNode;
			var itemName = (string)node.Evaluate("ContextualHelpControlsListItem");
			
			sb.WriteIndentLine("&" + itemName + " = new K2BControlsList.ControlsListItem()");
			sb.WriteIndentLine("&" + itemName + ".AttachedControl = " + K2BControlName + ".InternalName");

			// Dynamic controls and edit controls get the help positioned "up"; other controls keep
			// the default position.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Edit))
			{
				sb.WriteIndentLine("&" + itemName + ".Position = \"up\"");
			}

			sb.WriteIndentLine("&" + itemName + ".Html = " + ContextualHelpValue);
			sb.WriteIndentLine("&" + (string)node.Evaluate("ContextualHelpControlsList") + ".Add(&" + itemName + ")");
		}

		// ListBox and InputField are always dynamic. A ComboBox counts only when its InputType is
		// Descriptions, read from a child ControlInfoNode if there is one, else from the InputType
		// property of the object the SDT item is based on.
		internal bool IsDynamicControlInfo
		{
			get
			{
			    if (IsControlInfo(LanviRaControlType_Enum.ListBox))
			       return true;

			    if (IsControlInfo(LanviRaControlType_Enum.InputField))
			       return true;

			    if (IsControlInfo(LanviRaControlType_Enum.ComboBox))
			    {
			       var contextualHelpItem = GetChildByType<ControlInfoNode>();
			   
			       if (contextualHelpItem == null)
			       {
			           var sdtItem = (SDTItem)GetSDTFromReference(SDT).GetFieldSpecifierItem(FieldSpecifier);
			           var sdtItemType = Model.Objects.Get(sdtItem.BasedOn.ObjectKey);
			           return sdtItemType.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
			       }
			   
			       return contextualHelpItem.InputType == ATT.InputType_Enum.Descriptions;
			    }

			    return false;
			}
		}

		// A child ControlInfoNode takes precedence. Otherwise the ControlType property of the SDT
		// item's base is compared, and only a Domain or Attribute base can match. A missing base
		// or any other object type yields false.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			var contextualHelpItem = base.GetChildByType<ControlInfoNode>();

			if (contextualHelpItem != null)
				return contextualHelpItem.ControlType == controlType;

			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetFieldSpecifierItem(FieldSpecifier);

			if (sdtItem.BasedOn == null)
				return false;

			var sdtItemType = Model.Objects.Get(sdtItem.BasedOn.ObjectKey);

			if (sdtItemType is Jalnora.Genexus.Common.Objects.Domain || sdtItemType is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return sdtItemType.GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			
			return false;
		}

		// Walks the SDT structure one dotted segment at a time, starting at the root level.
		// Example: if the root is not a collection and Customer is a collection level holding
		// Name, then "Customer.Name" becomes "Customer.Item(0).Name". If the root itself were a
		// collection, the path would start "Item(0).Customer".
		private string GetFieldSpecifier()
		{
			var sdt = GetSDTFromReference(this.SDT);
			// Parts is cast to the generic KBPartCollection so that Get<SDTStructurePart> can
			// fetch the structure part.
			var sdtStructurePart = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>)sdt.Parts).Get<SDTStructurePart>();

			var fieldSpecSplitted = FieldSpecifier.Split('.');

			ISDTStructureItem nextItem = sdtStructurePart.Root;
			
			StringBuilder fieldSpecifierForWpXpa = new StringBuilder();

			int lastIndex = 0;
			
			for (int index = 0; index < fieldSpecSplitted.Length; index++)
			{
				// Reaching a leaf item stops the walk even if segments remain; the lastIndex check
				// below turns that case into null.
				if (nextItem is SDTLevel == false)
					break;
								
				int i = index;
				var level = (nextItem as SDTLevel);
				string field;

				field = fieldSpecSplitted[i];

				if (i > 0)
					fieldSpecifierForWpXpa.Append(".");

				if (level.IsCollection)
					fieldSpecifierForWpXpa.Append("Item(0)." + field);
				else
					fieldSpecifierForWpXpa.Append(field);

				// Only the first item with a matching name is followed. A segment that is absent
				// from the current level throws WebPanelDesignerException naming the field and the
				// SDT.
				var nextItems = level.Items.Where(a => a.Name == field);

				if (nextItems.Count() > 0)
				{
					nextItem = (ISDTStructureItem)nextItems.ElementAt(0);
				}
				else
				{
					throw new WebPanelDesignerException(string.Format(Resources.ErrorNotFoundInSdt, field, sdt.Name));
				}

				lastIndex = index;
			}

			// A path that ends on a level rather than a leaf yields null.
			if (nextItem is SDTLevel)
				return null;

			// For "Name.X", Name is a leaf, so the walk stops with lastIndex 0, not 1, and the
			// method returns null.
			if (lastIndex == fieldSpecSplitted.Length - 1)
				return fieldSpecifierForWpXpa.ToString();

			return null;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		// This is the same K2BControlName used as the control reference in the generated lines
		// above.
		public string ControlName
		{
			get
			{
				return K2BControlName;
			}
		}
	}
}
