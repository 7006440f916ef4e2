/*
 * Builds lines of event code as text for an SDT variable control on a designed web form, and
 * answers questions about which control type the bound SDT field uses. AppendInitializationCode
 * runs its visibility, contextual help and control-info steps in that order, and each step writes
 * into the same StringBuilder. The lines each step emits depend on the root WebFormNode's
 * generator setting and on whether the node sits under a grid column. Control-type checks use a
 * child ControlInfoNode when one exists; otherwise they read the ControlType property of the
 * attribute or domain that the SDT item is based on. GetFieldSpecifier walks the SDT structure
 * along the dotted field path to build an accessor string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// In these templates, {InternalName} is replaced by the node's internal name; a node named
	// Price gets a Variable control SDTVar_Price and a Label TextBlock_var_Price.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
			CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameVisible = false,
			InternalNameDescription = "Name")]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Variable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SubRoutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Visible, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Visible, "{InternalName}_MatchCount", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Visible, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValue", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		public string ControlName
		{
			// This matches the Variable ControlDef template, but other methods here also
			// concatenate "SDTVar_" directly, so a prefix change has to be made in every one of
			// those places.
			get { return "SDTVar_" + InternalName; }
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// The root parent must be a WebFormNode: the "as" cast yields null otherwise, and
			// reading GeneratorSettings then throws. Unlike the initialization path, this checks
			// neither Visible nor a grid or free-style parent.
			if (!string.IsNullOrEmpty(ContextualHelpValue) && (this.GetRootParent() as WebFormNode).GeneratorSettings == WebFormGenerators_Enum.Abstract)
				AppendContextHelpUserControlLoadCode(sb);
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility lines are written first, then help lines, then control info, so the text
			// for one node keeps this order in the output.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes emit nothing, and neither do nodes whose direct parent is a
			// GridColumnsNode, whatever their Visible value.
			if (Visible || ParentNode is GridColumnsNode)
				return;

			if ((this.GetRootParent() as WebFormNode).GeneratorSettings == WebFormGenerators_Enum.SplitScreen)
			{
				// In split screen, a node outside a structure hides its whole table container; a
				// node inside a structure hides only its own variable control.
				if (IsInsideStructure)
					sb.AppendLine("SDTVar_" + InternalName + ".Visible = False");
				else
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
			else
			{
				sb.AppendLine("SDTVar_" + InternalName + ".Visible = False");
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// ContextualHelpValue is spliced in as an expression and is never quoted here, so it
			// must already be valid expression text, such as a quoted string literal.
			if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
				return;

			WebFormGenerators_Enum generator = (this.GetRootParent() as WebFormNode).GeneratorSettings;
			if (generator == WebFormGenerators_Enum.SplitScreen)
			{
				if (ParentNode is GridColumnsNode)
				{
					// For a grid column, the help goes into the column title: the description sits
					// in a left-floated div, followed by a help div whose title attribute is the
					// HTML-encoded help expression.
					sb.AppendLine("SDTVar_" + InternalName + ".TitleFormat = 3");
					sb.AppendLine("SDTVar_" + InternalName + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div>" + "<div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
					sb.AppendLine(InternalName + "_var_ContextHelpImage.TooltipText = " + ContextualHelpValue);
				return;
			}
			// Outside split screen, nodes under a grid column or a free-style section are skipped
			// here, and only the Abstract generator emits the controls-list code.
			if (ContextHelpIsInitializedInLoadEvent())
				return;

			if (generator == WebFormGenerators_Enum.Abstract)
				AppendContextHelpUserControlLoadCode(sb);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			// True when either parent-type check holds.
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			// Both variable names are looked up on the enclosing web form, so every SDT variable
			// with help reuses one list item variable and one list variable.
			WebFormNode parentWebForm = this.GetParentByType<WebFormNode>();
			string contextHelpControlsListItemVarName = (string)parentWebForm.GetVariableName("ContextualHelpControlsListItem");
			// The item is created anew before its fields are set, so each Add call receives a
			// fresh item.
			sb.AppendLine("&" + contextHelpControlsListItemVarName + " = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine("&" + contextHelpControlsListItemVarName + ".AttachedControl = " + "SDTVar_" + InternalName + ".InternalName");
			// Standard-action controls and dynamic controls (check, image checkbox, or combo with
			// descriptions) get their help positioned "up".
			if (IsControlInfo(LanviRaControlType_Enum.StandardAction) || IsDynamicControlInfo)
				sb.AppendLine("&" + contextHelpControlsListItemVarName + ".Position = \"up\"");
			sb.AppendLine("&" + contextHelpControlsListItemVarName + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + (string)parentWebForm.GetVariableName("ContextualHelpControlsList") + ".Add(&" + contextHelpControlsListItemVarName + ")");
		}

		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			// A child ControlInfoNode takes precedence, and its type alone decides the result.
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				return controlInfo.ControlType == controlType;

			// The cast assumes FieldSpecifier resolves to an SDT item.
			Artech.Genexus.Common.Parts.SDT.SDTItem item = (Artech.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).Get(FieldSpecifier);
			// Returns false when the item is not based on anything, when the base object is not
			// found, or when it is neither an attribute nor a domain.
			if (item.BasedOn == null)
				return false;
			KBObject objBase = this.Context.Model.Objects.Get(item.BasedOn.Key);
			if (objBase != null)
			{
				if (objBase is Artech.Genexus.Common.Objects.Attribute)
					return ((Artech.Genexus.Common.Objects.Attribute)objBase).GetPropertyValue<int>("ControlType") == (int)controlType;

				if (objBase is Artech.Genexus.Common.Objects.Domain)
					return ((Artech.Genexus.Common.Objects.Domain)objBase).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			return false;
		}

		/// <summary>
		/// Calculate sub-attribute specifier from "Field" property. For example, when the "Field" property points to AWSProduct.AWSProductName, the FieldSpecifier is "Item(0).AWSProductName", so it can be used in User control
		/// SDTVariable.load, when setting the value of the sub-field. When the "Field" property points to AWSProducts, the FieldSpecifier is AWSProducts, that can be used as is in the control:
		/// SDTVariable.load(&CategoryProduct.AWSProducts).
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			// Worked example: for a non-collection root with a collection level Products
			// containing Name, the path "Products.Name" appends "Products" at i = 0; at i = 1 it
			// appends ".", then "Item(0).", then "Name", giving "Products.Item(0).Name".
			string[] fieldSpecifierParts = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder sb = new StringBuilder();
			Artech.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			Artech.Genexus.Common.Parts.SDTStructurePart structureParts = sdt.Parts.Get<Artech.Genexus.Common.Parts.SDTStructurePart>();
			IEnumerable<Artech.Common.Helpers.Structure.IStructureItem> structItems;
			Artech.Genexus.Common.Parts.SDT.ISDTStructureItem currentItem = (Artech.Genexus.Common.Parts.SDT.ISDTStructureItem)structureParts.Root;
			int lastMatchedIndex = 0;
			for (int i = 0; i < fieldSpecifierParts.Length; i++)
			{
				// Reaching a leaf before the path ends stops the walk, and the index check below
				// then returns null.
				if (!(currentItem is Artech.Genexus.Common.Parts.SDT.SDTLevel))
				{
					break;
				}
				Artech.Genexus.Common.Parts.SDT.SDTLevel level = (Artech.Genexus.Common.Parts.SDT.SDTLevel)currentItem;
				string fieldSpecifier = fieldSpecifierParts[i];
				if (i > 0)
				{
					sb.Append("."); //append separator
				}
				if (level.IsCollection)
					sb.Append("Item(0)."); //collection levels subfields are accessed with Level.Item attribute format
				sb.Append(fieldSpecifier);
				// Fields are matched by their control-name property, and only the first match is
				// used.
				structItems = level.Items.Where(s => ((ISDTStructureItem)s).Properties.GetPropertyValue(Artech.Genexus.Common.Properties.SDTItem.PropertyControlName) == fieldSpecifier);
				// A path segment with no matching field throws and does not return null.
				if (structItems.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(Messages.SDTFieldNotFound, fieldSpecifier, sdt.Name));
				currentItem = (ISDTStructureItem)structItems.ElementAt<IStructureItem>(0);
				lastMatchedIndex = i;
			}
			// A path that ends on a level rather than a leaf field yields null.
			if (currentItem is Artech.Genexus.Common.Parts.SDT.SDTLevel)
				return null;
			if (lastMatchedIndex != fieldSpecifierParts.Length - 1)
				return null;//the attribute is not in the structure.
			return sb.ToString();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		internal bool IsDynamicControlInfo
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				// True for check and image-checkbox controls, and for combos only when they use
				// the descriptions input type.
				if (IsControlInfo(LanviRaControlType_Enum.Check)) return true;
				if (IsControlInfo(LanviRaControlType_Enum.ImageCheckbox)) return true;
				if (IsControlInfo(LanviRaControlType_Enum.Combo))
				{
					ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
					// Without a ControlInfoNode, the combo check above can only have passed
					// through a based-on attribute or domain, so BasedOn and the looked-up object
					// are not null here. The value 1 is compared against that object's InputType
					// property.
					if (controlInfo == null)
					{
						Artech.Genexus.Common.Parts.SDT.SDTItem item = (Artech.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).Get(FieldSpecifier);
						KBObject kbObject = this.Context.Model.Objects.Get(item.BasedOn.Key);
						return kbObject.GetPropertyValue<int>("InputType") == 1;
					}
					else
						return Artech.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions == controlInfo.ControlInputType;
				}
				return false;
			}
		}
	}
}
