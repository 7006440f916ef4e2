/*
 * Generates GeneXus event code for a web panel node that shows one field of an SDT variable:
 * hiding the control when it is not visible, attaching contextual help, and resolving the field's
 * access path. The emitted lines depend on the web form's generator. With the HTML generator,
 * properties are set directly on the variable or on its container controls. With the Abstract
 * generator, contextual help goes into a controls-list item declared by the web form. Control-type
 * checks first read a child ControlInfoNode and otherwise fall back to the attribute or domain
 * that the SDT item is based on.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declaration pairs a role key with a name template; for a node whose InternalName is
	// Price, the templates read SDTVar_Price, S_Price and Table_Container_Price.
	[ControlDefAttribute("Variable", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "SDTVar_{InternalName}", true)]
	[VariableDefAttribute("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.FreeVariableName, "{InternalName}_SourceDPItem", true)]
	[VariableDefAttribute("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.FreeVariableName, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.FreeVariableName, "SelectionSummary_{InternalName}", true)]
	[ControlDefAttribute("Label", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "{InternalName}_var_LeftText", true)]
	[VariableDefAttribute("K2BDynamicComboValues", VariableVisibilityType_Enum.FreeVariableName, "{InternalName}_DynamicComboValues", true)]
	[MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.FreeMethodName, "&{InternalName}.CreateItem", true)]
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.FreeVariableName, "GridKey_{InternalName}", true)]
	[MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.FreeMethodName, "'{InternalName}_SetValues'", true)]
	[VariableDefAttribute("K2BDynamicComboValue", VariableVisibilityType_Enum.FreeVariableName, "{InternalName}_DynamicComboValue", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.FreeVariableName, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.FreeVariableName, "S_{InternalName}", true)]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDefAttribute("RightText", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "{InternalName}_var_RightText", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Content, ControlVisibilityType_Enum.PublicVariable, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
									IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Private Methods
		// Emits nothing when the node is visible or sits directly under GridColumnsNode. Otherwise
		// one Visible = False line is written: on the variable for non-HTML generators and for
		// grid-level HTML, or on the table container control for other HTML layouts.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible || Parent is GridColumnsNode)
			{
				return;
			}
			WebFormGenerators_Enum webFormGenerator = ObjectDesignerUtils.GetWebFormGenerator(ObjectDesignerUtils.GetWebForm(this) as WebFormNode);
			if (webFormGenerator != WebFormGenerators_Enum.Html)
			{
				sb.AppendLine(VariableName + ".Visible = False");
			}
			else if (IsOnGridLevel())
			{
				sb.AppendLine(VariableName + ".Visible = False");
			}
			else
			{
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
		}
		
		// Inside grid columns or a free-style section, contextual help is set up during the Load
		// event, so AppendContextualHelpInitializationCode skips the Abstract path there.
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ContextHelpIsInitializedInLoadEvent()
		{
			return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
		}
		
		// Writes nothing for empty help text or a hidden node. Generators other than HTML and
		// Abstract also get nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
			{
				return;
			}
			WebFormGenerators_Enum webFormGenerator = ObjectDesignerUtils.GetWebFormGenerator(ObjectDesignerUtils.GetWebForm(this) as WebFormNode);
			if (webFormGenerator == WebFormGenerators_Enum.Html)
			{
				// In a grid column there is no separate help image, so the help is placed in the
				// column title as HTML.
				if (Parent is GridColumnsNode)
				{
					sb.AppendLine(VariableName + ".TitleFormat = 3");
					// The help expression is wrapped in an encoding call before it is concatenated
					// into the title attribute at run time.
					string contextualHelpSecurityCode = "LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ")";
					sb.AppendLine(VariableName + ".Title = " +
												"'<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div>" +
												"<div class=\"K2BContextHelp\" title=\"' + " + contextualHelpSecurityCode + " + '\"/>'");
				}
				else
				{
					// Outside grids the help becomes the tooltip of the ContextHelpImage control
					// declared on this node.
					sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
			}
			else if (!ContextHelpIsInitializedInLoadEvent() && webFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// The web form's properties supply both variable names, so the web form must define
		// ContextualHelpControlsListItem and ContextualHelpControlsList. The item is created
		// first, then filled, then added to the list; adding it earlier would leave it without
		// Html.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webForm = ObjectDesignerUtils.GetWebForm(this) as WebFormNode;
			string contextualHelpControlsListItemName = (string)webForm.GetPropertyValue("ContextualHelpControlsListItem");
			sb.AppendLine("&" + contextualHelpControlsListItemName + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine("&" + contextualHelpControlsListItemName + ".AttachedControl = " + this.VariableName + ".InternalName");
			// Dynamic-style controls get the help positioned "up"; every other control keeps the
			// item's default position.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Dynamic))
			{
				sb.AppendLine("&" + contextualHelpControlsListItemName + ".Position = \"up\"");
			}
			sb.AppendLine("&" + contextualHelpControlsListItemName + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + (string)webForm.GetPropertyValue("ContextualHelpControlsList") + ".Add(&" + contextualHelpControlsListItemName + ")");
		}

		// True for SDTInput and PlainTextBlock controls. It is also true for Image controls whose
		// InputType is Descriptions, read from the ControlInfoNode if one exists, otherwise from
		// the object the SDT item is based on.
		internal bool IsDynamicControlInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.SDTInput))
				{
					return true;
				}
				if (IsControlInfo(LanviRaControlType_Enum.PlainTextBlock))
				{
					return true;
				}
				if (IsControlInfo(LanviRaControlType_Enum.Image))
				{
					ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
					if (controlInfo != null)
					{
						return controlInfo.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
					}
					SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetTerminalStructureItemFromSpecifier(FieldSpecifier);
					return KBModel.Objects.Get(sdtItem.BasedOn.Key).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
				}
				return false;
			}
		}

		// A child ControlInfoNode overrides everything else. Without one, the SDT field's BasedOn
		// object decides, and only an Attribute or Domain with a matching ControlType yields true.
		// A missing BasedOn, an unknown object or any other object kind yields false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				return (LanviRaControlType_Enum)controlInfo.GetPropertyValue<int>("Type") == controlType;
			}
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetTerminalStructureItemFromSpecifier(FieldSpecifier);
			if (sdtItem.BasedOn == null)
			{
				return false;
			}
			KBObject basedOnObject = KBModel.Objects.Get(sdtItem.BasedOn.Key);
			if (basedOnObject != null)
			{
				if (basedOnObject is Jalnora.Genexus.Common.Objects.Attribute)
				{
					return ((Jalnora.Genexus.Common.Objects.Attribute)basedOnObject).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
				if (basedOnObject is Domain)
				{
					return ((Domain)basedOnObject).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
			}
			return false;
		}

		// Walks FieldSpecifier segment by segment through the SDT structure levels and rebuilds
		// the path. Whenever a level has a culture item, "Item(0)." is inserted before the
		// segment. For example, "Address.City" where only the Address level has a culture item
		// becomes "Address.Item(0).City".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdtObject = GetSDTFromReference(SDT);
			SDTStructurePart structure = sdtObject.Parts.Get<SDTStructurePart>();
			string[] specifiers = FieldSpecifier.Split('.');

			StringBuilder sb = new StringBuilder();
			int lastFieldIndex = 0;
			ISDTStructureItem parentItem = structure.Root;

			// The loop stops early if a segment resolves to a leaf item before the specifier is
			// exhausted.
			for (int field = 0; field < specifiers.Length && parentItem is SDTLevel; field++)
			{
				SDTLevel parentLevel = parentItem as SDTLevel;
				string culturalField = specifiers[field];

				if (field > 0)
					sb.Append(".");
				if (HasCultureItem(parentLevel))
					sb.Append("Item(0)." + culturalField);
				else
					sb.Append(culturalField);

				IEnumerable<IStructureItem> filterItems = parentLevel.Items.Where(item => item.Name == culturalField);
				// An unknown segment name is reported as an invalid variable of this SDT rather
				// than silently skipped.
				if (filterItems.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Resources.InvalidVariable, culturalField, sdtObject.Name));
				}

				// With duplicate names, the first matching item is used.
				parentItem = (ISDTStructureItem)filterItems.ElementAt(0);
				lastFieldIndex = field;
			}

			// A path that ends on a level instead of a leaf is not a usable field, so null is
			// returned.
			if (parentItem is SDTLevel)
				return null;
			// Only when every segment was consumed is the path valid. "City.Extra", where City is
			// a leaf, stops at index 0 of 1 and returns null.
			if (lastFieldIndex == specifiers.Length - 1)
				return sb.ToString();
			return null;
		}

		#endregion

		#region Public Methods
		// Exposes the SelectedKey property through the grid interfaces.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		// Returns the help expression as is; callers embed it directly in generated code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}
		#endregion
	}
}
