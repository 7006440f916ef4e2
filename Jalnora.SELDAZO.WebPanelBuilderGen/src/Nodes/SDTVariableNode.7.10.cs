/*
 * Generates script text that sets up an SDT-based variable node on a web form, appending lines to
 * a StringBuilder passed in by the caller. The visibility and contextual-help code depends on two
 * things: the generation provider reported by the root WebFormNode, and whether the node sits
 * under a GridColumnsNode. Control-type checks use a child ControlInfoNode when there is one.
 * Otherwise they fall back to the Attribute or Domain that the SDT field is based on.
 * GetFieldSpecifier walks the SDT structure along the dotted FieldSpecifier path to build an
 * access expression, adding Item(0) at each collection level.
 */
using System;
using System.Data;
using System.Text;
using System.Linq;
using System.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Metadata.ToolsProperties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FilterGeneration;
using Jalnora.SELDAZO.Genexus.Common.Messages;
using Artech.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.GeneratedSourceFiles.WebPanels.FormGeneration.FormConfiguration;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.DynamicPropertiesUtilities;
using Jalnora.SELDAZO.Common.DynamicPropertiesUtilities.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DynamicForms;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.AttributesObjects;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.WinformsConverters;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Actions;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validations;
using Artech.Genexus.Common.ExternalFunctions;
using Jalnora.SELDAZO.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Generation Configuration
	// Declares the controls, variables and methods this node generates, each with a name pattern
	// containing {InternalName}; keys such as "Variable", "ContextHelpImage" and "TableContainer"
	// are the ones read through this[...] below.
	[ControlDef("Label", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "Table_Container_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "SDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.COME, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ALWAYS, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_SourceDPItem", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ALWAYS, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ALWAYS, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ALWAYS, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.INITIALIZATION, MethodVisibilityType_Enum.ALWAYS, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.ALWAYS, "'{InternalName}_SetValues'", true)]
	[NodeDefinition("SDTVariable", false, @"LanviRa.Resources.Icons, SDT",
		typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	#endregion
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Emits a hiding line only for a node that is not Visible and whose direct parent is not a
		// GridColumnsNode; otherwise nothing is appended.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible)
				return;
			if (ParentNode is GridColumnsNode)
				return;

			WebFormNode wfNode = Instance.RootNode as WebFormNode;
			// Under WEBFORMS the whole table container is hidden unless IsNonRreloadGridColumn
			// holds, in which case only the variable control is hidden; every other provider hides
			// the variable control.
			if (wfNode.GetGenerationProvider() == WebFormGenerators_Enum.WEBFORMS)
			{
				if (IsNonRreloadGridColumn)
					sb.AppendLine(this["Variable"] + ".Visible = False");
				else
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
			else
				sb.AppendLine(this["Variable"] + ".Visible = False");
		}

		// Reports whether IsInsideParentType finds a GridColumnsNode or a FreeStyleSectionNode for
		// this node; the non-WEBFORMS help path uses this to emit nothing.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return base.IsInsideParentType<GridColumnsNode>() ||
				 base.IsInsideParentType<FreeStyleSectionNode>();
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// ContextualHelpValue is concatenated as raw script text after "= ", so it must
			// already be a valid expression such as a quoted literal or a variable.
			if (string.IsNullOrEmpty(this.ContextualHelpValue))
				return;
			if (!Visible)
				return;

			WebFormNode wfNode = Instance.RootNode as WebFormNode;
			WebFormGenerators_Enum generator = wfNode.GetGenerationProvider();

			if (generator == WebFormGenerators_Enum.WEBFORMS)
			{
				// Outside a grid column, the help becomes the tooltip of the separate
				// ContextHelpImage control; directly under a GridColumnsNode, it is embedded in
				// the column title instead.
				if (!(ParentNode is GridColumnsNode))
				{
					sb.AppendLine(this["ContextHelpImage"] + ".TooltipText = " + this.ContextualHelpValue);
				}
				else
				{
					// TitleFormat is set to 3 before Title is assigned, so the title assigned on
					// the next line is the HTML string.
					sb.AppendLine(this["Variable"] + ".TitleFormat = 3");
					// The generated Title is a script string expression: single-quoted HTML pieces
					// joined with the result of LanviRaEncodeForHtmlAttribute.Udp on the help
					// value, while the description value is placed inside the literal text itself.
					sb.AppendLine((string)this["Variable"] + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
				}
			}
			else
			{
				// For non-WEBFORMS providers, nodes inside grid columns or free-style sections
				// return here, and only DYNFORMS produces output for the rest.
				if (this.ContextHelpIsInitializedInLoadEvent())
					return;
				if (generator == WebFormGenerators_Enum.DYNFORMS)
					AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// Recreates the root's ControlsListItem variable, attaches it to this node's Variable
		// control by InternalName, sets its Html to the help value, and adds it to the root's
		// ControlsList; both variable names come from root properties.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode wfNode = Instance.RootNode as WebFormNode;

			string varName = (string)wfNode.GetPropertyValue("ContextualHelpControlsListItem");

			sb.AppendLine("&" + varName + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine("&" + varName + ".AttachedControl = " + (string)this["Variable"] + ".InternalName");
			// Position "up" is set only for dynamic control info (radio, checkbox, or a
			// description-input dynamic combo) or for image controls.
			if (this.IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.IMAGE))
				sb.AppendLine("&" + varName + ".Position = \"up\"");
			sb.AppendLine("&" + varName + ".Html = " + this.ContextualHelpValue);
			sb.AppendLine("&" + (string)wfNode.GetPropertyValue("ContextualHelpControlsList") + ".Add(&" + varName + ")");
		}

		// True for radio and checkbox controls; a dynamic combo counts only when its input type is
		// Descriptions.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (this.IsControlInfo(LanviRaControlType_Enum.RADIO) ||
					this.IsControlInfo(LanviRaControlType_Enum.CHECKBOX))
					return true;
				else if (this.IsControlInfo(LanviRaControlType_Enum.DYNAMICCOMBO))
				{
					ControlInfoNode infoNode = this.GetChildByType<ControlInfoNode>();
					if (infoNode != null)
						return (infoNode.InputType == ATT.InputType_Enum.Descriptions);
					// With no ControlInfoNode, InputType is read from the object that the SDT
					// field's BasedOn key refers to.
					var sdtCrossTabItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)this.GetSDTFromReference(this.SDT).GetElementByFullyQualifiedName(this.FieldSpecifier);
					return ((PropertiesObject)KBObject.Get(Instance.Model, sdtCrossTabItem.BasedOn.ObjKey)).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
				}
				return false;
			}
		}

		// A child ControlInfoNode decides alone. Without one, the SDT item named by FieldSpecifier
		// is looked up and the ControlType property of its BasedOn Attribute or Domain is
		// compared. A missing BasedOn, an unresolved object or any other object kind gives false.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode infoNode = this.GetChildByType<ControlInfoNode>();
			if (infoNode != null)
				return (infoNode.ControlType == controlType);
			else
			{
				var textSDTRef = this.GetSDTFromReference(this.SDT);
				var sdtCrossTabItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)textSDTRef.GetElementByFullyQualifiedName(this.FieldSpecifier);
				KBObject domain = null;
				if (sdtCrossTabItem.BasedOn != null)
					domain = KBObject.Get(Instance.Model, sdtCrossTabItem.BasedOn.ObjKey);
				if (domain == null)
					return false;
				else if (domain is Jalnora.Genexus.Common.Objects.Attribute)
					return ((PropertiesObject)(domain as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == ((int)controlType);
				else if (domain is Domain)
					return ((PropertiesObject)(domain as Domain)).GetPropertyValue<int>("ControlType") == ((int)controlType);
			}
			return false;
		}

		// Example: with a collection root and FieldSpecifier "Lines.Amount", where Lines is a
		// non-collection level, the result is "Item(0).Lines.Amount". The method returns null when
		// the path ends on a level or reaches a leaf before its last segment. It throws when a
		// segment name is not found at its level.
		private string GetFieldSpecifier()
		{
			SDT textSDTRef = this.GetSDTFromReference(this.SDT);
			SDTStructurePart sdtStructurePart = textSDTRef.Parts.Get<SDTStructurePart>();
			var fieldsHierarchy = this.FieldSpecifier.Split('.');
			StringBuilder result = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem iSDTStructureItem = sdtStructurePart.Root;
			int i;
			for (i = 0; i < fieldsHierarchy.Length; i++)
			{
				SDTLevel nodeTypeSDTLevel = iSDTStructureItem as SDTLevel;
				// Reaching a leaf before the segments run out stops the walk; lastIndex then stays
				// below the last index and null is returned.
				if (nodeTypeSDTLevel == null)
					break;
				string field = fieldsHierarchy[i];
				if (i > 0)
					result.Append(".");

				if (nodeTypeSDTLevel.IsCollection)
					result.Append("Item(0)." + field);
				else
					result.Append(field);
				var fields = nodeTypeSDTLevel.Items.Where(item => item.Name == field);
				if (fields.Count() <= 0)
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(MessageCBuilder.ErrorMustBeEditedInKBExplorer, field, textSDTRef.QualifiedName));
				}
				// When several items share a name, the first match is followed.
				iSDTStructureItem = fields.ElementAt(0) as ISDTStructureItem;
				lastIndex = i;
			}
			// A path resolving to a level rather than a leaf field is not accepted.
			if (iSDTStructureItem is SDTLevel)
				return null;
			if (lastIndex != fieldsHierarchy.Length - 1)
				return null;
			return result.ToString();
		}
		// Plain accessors that return the SelectedKey and ContextualHelpValue properties
		// unchanged.
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}
		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}
	}
}
