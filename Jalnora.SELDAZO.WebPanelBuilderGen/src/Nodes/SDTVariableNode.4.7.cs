/*
 * Emits generator-language initialization statements for a node bound to one field of an SDT
 * variable, appending each line to a caller-supplied StringBuilder. AppendInitializationCode runs
 * visibility, contextual help and control-info initialization in that order. What gets emitted
 * depends on the web form generator kind (DataView or FreeStyle) and on where the node sits (grid
 * columns, filter or free-style section). IsControlInfo and IsDynamicControlInfo resolve the
 * field's control type, from a child ControlInfoNode first and otherwise from the attribute or
 * domain the SDT item is based on. GetFieldSpecifier turns the dotted FieldSpecifier into an
 * access path through the SDT structure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common.Helpers.Structure;
using LanviRa.Resources.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Errors;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns below contain an {InternalName} placeholder, and the code looks controls
	// up by their first argument, as in GetControlName("Variable") or
	// GetControlName("ContextHelpImage").
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false,
		InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("ContextHelpImage", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "{InternalName}_var_RightText", true)]
	[ControlDef("Variable", ControlType_Enum.CustomNodeExpanded, ControlVisibilityType_Enum.HiddenPlaceHolderBinded, "SDTVar_{InternalName}", true)]

	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]

	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.FullBinded, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.FullBinded, "SelectionSummary_{InternalName}", true)]
	//Dynamic Combo
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.FullBinded, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.FullBinded, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.FullBinded, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.FullBinded, "{InternalName}_SourceDPItem", true)]

    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.FullBinded, "S_{InternalName}", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.FullBinded, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.FullBinded, "{InternalName}_MatchCount", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.FullBinded, "GridKey_{InternalName}", true)]

	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.LOAD, MethodVisibilityType_Enum.FullVisible, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.EVENT, MethodVisibilityType_Enum.FullVisible, "'{InternalName}_SetValues'", true)]

	public partial class SDTVariableNode : BaseDesignerNode, 
		IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
		IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator,
        IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region  Code generation

		// Emits only when a help value exists and the form uses the FreeStyle generator; unlike
		// AppendContextualHelpInitializationCode it checks neither Visible nor placement, so nodes
		// in grid columns or free-style sections, which that method skips outside DataView, are
		// not filtered out here.
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if (String.IsNullOrEmpty(ContextualHelpValue))
			{
				return;
			}

			if ((GetInstance().WebForm as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.FreeStyle)
			{
				return;
			}

			AppendContextHelpUserControlLoadCode(sb);
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "Empty methods are needed by the Generator")]
		internal void AppendInitializationCode(StringBuilder sb)
		{
            AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Emits nothing for visible nodes, and nothing for hidden nodes placed directly under
			// a GridColumnsNode.
			if (!Visible)
			{
				if (Parent is GridColumnsNode)
				{
					return;
				}

				// In a DataView, a node in a filter section hides only its variable control;
				// anywhere else it hides the whole Table_Container control built for the node.
				if ((GetInstance().WebForm as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.DataView)
				{
					if (IsInsideFilterSection())
					{
						sb.AppendLine($"{GetControlName("Variable")}.Visible = False");
						return;
					}

					sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
					return;
				}

				sb.AppendLine($"{GetControlName("Variable")}.Visible = False");
			}
		}

		// True when the node lies inside a grid-columns node or a free-style section; such nodes
		// are skipped by the non-DataView path of AppendContextualHelpInitializationCode.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		[ System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "Empty methods are needed by the Generator")]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Both an empty help value and a hidden node produce no output.
			if(String.IsNullOrEmpty(ContextualHelpValue))
			{
				return;
			}

			if(!Visible)
			{
				return;
			}

			var webform = (GetInstance().WebForm as WebFormNode).GetWebFormGenerator();

			// The DataView branch always returns after emitting, so the load-event placement check
			// below never applies to DataView forms.
			if(webform == WebFormGenerators_Enum.DataView)
			{
				if(Parent is GridColumnsNode)
				{
					// ContextualHelpValue is pasted unquoted, so it acts as an expression in the
					// generated code; for a grid column it is HTML-attribute encoded and
					// concatenated into a title holding the description plus a help div.
					sb.AppendLine($"{GetControlName("Variable")}.TitleFormat = 3");
					sb.AppendLine($"{GetControlName("Variable")}.Title = '<div class=\"LanviRaSection_FloatLeft\">{GetDescriptionValue()}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({ContextualHelpValue}) + '\"/>'");
				}
				else
				{
					// Outside grid columns the help becomes the tooltip of the separate
					// context-help image control.
					sb.AppendLine($"{GetControlName("ContextHelpImage")}.TooltipText = {ContextualHelpValue}");
				}
				return;
			}

			if(ContextHelpIsInitializedInLoadEvent())
			{
				return;
			}

			// Generators other than DataView and FreeStyle get no contextual-help code.
			if(webform == WebFormGenerators_Enum.FreeStyle)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}
		
		// One ControlsListItem variable, named by the web form, is reused for every node; each
		// call re-creates it with new before filling it and adding it to the form's list, so
		// earlier entries are not overwritten.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webForm = GetInstance().WebForm as WebFormNode;

			string controlName = webForm.GetVariableName("ContextualHelpControlsListItem");

			sb.AppendLine($"&{controlName} = new SELDAZOControlsList.ControlsListItem()");

			sb.AppendLine($"&{controlName}.AttachedControl = {GetControlName("Variable")}.InternalName");

			// Dynamic controls and combined grids get the help positioned "up"; all others keep
			// the default position.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.CombinedGrid))
			{
				sb.AppendLine($"&{controlName}.Position = \"up\"");
			}

			sb.AppendLine($"&{controlName}.Html = {ContextualHelpValue}");

			sb.AppendLine($"&{webForm.GetVariableName("ContextualHelpControlsList")}.Add(&{controlName})");
		}

        // A child ControlInfoNode takes precedence; otherwise the SDT item's BasedOn object is
        // looked up and its integer ControlType property compared. No BasedOn, an unresolved
        // object, or an object that is neither Attribute nor Domain all yield false.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();

			if (controlInfo != null)
			{
				return controlInfo.ControlType == controlType;
			}

			SDTItem field = (SDTItem)GetSDTFromReference(SDT).FindItem(FieldSpecifier);

        	if (field.BasedOn == null)
			{
				return false;
			}
			
			KBObject baseType = GetInstance().Model.Objects.Get(field.BasedOn.ObjKey);

			if (baseType == null)
			{
				return false;
			}

			if (baseType is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return ((PropertiesObject)(baseType as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}

			if (baseType is Domain)
			{
				return ((PropertiesObject)(baseType as Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}

			return false;
		}

		// True for MultipleSelectionCombo and Suggest; a DynamicCombo counts only when its input
		// type is Descriptions. Each IsControlInfo call re-resolves the child node or based-on
		// object.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.MultipleSelectionCombo))
				{
					return true;
				}

				if (IsControlInfo(LanviRaControlType_Enum.Suggest))
				{
					return true;
				}

				if (!IsControlInfo(LanviRaControlType_Enum.DynamicCombo))
				{
					return false;
				}

				ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();

				if (controlInfo != null)
				{
					return controlInfo.InputType == ATT.InputType_Enum.Descriptions;
				}

				// Reached only after IsControlInfo returned true for DynamicCombo with no child
				// node, which needs a non-null BasedOn that resolves to an object.
				SDTItem field = (SDTItem)GetSDTFromReference(SDT).FindItem(FieldSpecifier);

				KBObject baseType = GetInstance().Model.Objects.Get(field.BasedOn.ObjKey);

				return ((Jalnora.Common.Properties.PropertiesObject)baseType).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
			}
		}
		
		// Walks FieldSpecifier segment by segment from the structure root, adding Item(0) wherever
		// the level holding a segment is a collection. Example: "Customer.Name" with a
		// non-collection root and a collection Customer level gives "Customer" then
		// ".Item(0).Name", that is "Customer.Item(0).Name".
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();

			string[] splitFieldSpecifier = FieldSpecifier.Split('.');

			var sb = new StringBuilder();

			int lastMatchedIndex = 0;
			ISDTStructureItem structureItem = structurePart.Root;

			for (int i = 0; i < splitFieldSpecifier.Length; i++)
			{
				SDTLevel level = structureItem as SDTLevel;

				// Reaching a leaf item before the segments run out stops the walk;
				// lastMatchedIndex then falls short and null is returned.
				if (level == null)
				{
					break;
				}

				string field = splitFieldSpecifier[i];

				if (i > 0)
				{
					sb.Append(".");
				}

				if (level.IsCollection)
				{
					sb.Append($"Item(0).{field}");
				}
				else
				{
					sb.Append(field);
				}

				// Matching ignores case, and when several items match, the first one is taken.
				IEnumerable<IStructureItem> matchingItems = ((IEnumerable<IStructureItem>)level.Items).Where(itm => String.Compare(itm.ItemName, field, StringComparison.OrdinalIgnoreCase) == 0);

				if (matchingItems.Count() <= 0)
				{
					// An unknown segment is an error, reported with the segment and the SDT name.
					throw new WebPanelDesignerException(String.Format(Resources.InvalidFieldSpecifier, field, sdt.Name));
				}

				structureItem = (ISDTStructureItem)matchingItems.ElementAt(0);
				lastMatchedIndex = i;
			}

			// A path that ends on a level rather than a leaf item yields null.
			if (structureItem is SDTLevel)
			{
				return null;
			}

			// The path is returned only if every segment was matched.
			if (lastMatchedIndex == splitFieldSpecifier.Length - 1)
			{
				return sb.ToString();
			}
					
			return null;
		}

		#endregion

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "Empty methods are needed by the Generator")]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "Empty methods are needed by the Generator")]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		// Same name GetControlName("Variable") yields, which the emitted statements above use to
		// address the variable control.
		public string ControlName
		{
			get
			{
				return GetControlName("Variable");
			}
		}
	}
}
