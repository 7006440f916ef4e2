/*
 * Generates form code for a designer node bound to one field of a structured data type (SDT)
 * variable. The class attributes declare the node's controls, variables and methods, each named by
 * a template holding {InternalName}. For a grid column, GetAbstractWebFormForGrid collects the
 * grid-variable properties, then adds responsive column classes, visibility, invite message,
 * tooltip, alternate text and a date-picker flag. It passes them, with the variable name resolved
 * by walking up the parent chain, to WebLayoutHelper. The initialization helpers write lines such
 * as visibility settings into a StringBuilder supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Utils;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Actions;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Taskpanel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Interops;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.WebPanelParse;
using Jalnora.SELDAZO.WebPanelBuilderGen.CSSClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensibility.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using LanviRa.ConditionUtilities.WebGeneration;
using LanviRa.DataSource;
using Jalnora.SELDAZO.Common.InitializationCodeParser.ExpressionParsers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interfaces.GridBased.StandardGridColumn;
using LanviRa.DataSource.OptimizedData;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Repository;
using LanviRa.Utils.Constants;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef, VariableDef and MethodDef is the key used to look the
	// generated name up again. For example, the visibility code below reads the name registered
	// under the "Variable" key.
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.LoadEvent, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.LoadEvent, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.LoadEvent, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "{InternalName}_var_LeftText", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.LoadEvent, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.LoadEvent, "&{InternalName}.CreateItem", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.LoadEvent, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.LoadEvent, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.PrivateSubrutine, MethodVisibilityType_Enum.LoadEvent, "'{InternalName}_SetValues'", true)]

	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.LoadEvent, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.LoadEvent, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.LoadEvent, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,IGetAvailableConditionalColumnClasses
			,ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// The caption gets a trailing " *" only for an editable, required column. For example,
		// Description "Name" with Required set and Readonly off gives "Name *", and with Readonly
		// set it stays "Name".
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;

			string type;
			// Starts from the base property set and type for a grid variable. The steps below add
			// entries to it or overwrite them.
			GetPropertiesForGridVariable(out properties, out type);

			// The value is a space followed by the responsive classes, joined by spaces. They come
			// from the parent grid's ColumnWrapsAfter and the four ShowIn flags. The parent
			// GridNode is dereferenced, so this path needs one.
			properties["ColumnClass"] = " "+String.Join(" ",WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnWrapsAfter, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));

            properties["ColVisible"] = Visible;

			// The invite message applies only to editable columns, and only when it is non-empty.
			if(!Readonly)
			{
				if(!string.IsNullOrEmpty(InviteMessage))
				{

                    properties["invitemsg"] = InviteMessage;
				}
			}

			if(!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", Tooltip);
			}

			if(!string.IsNullOrEmpty(AlternateText))
			{

                properties["alt"] = AlternateText;
			}

			// Adds exactly one date-picker entry, taken from the bound SDT field.
			AppendDatePickerProperties(properties);

			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), type, Description + (!Readonly && Required ? " *" : ""), null, properties);
		}
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
		// The item is found by FieldSpecifier inside the SDT that this.SDT references. The cast
		// and the later BasedOn access assume that the lookup yields an item.
		Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
		// A date-based field with DatePicker off turns the picker off. Every other case, including
		// a field with no BasedOn, writes FLAT_DATEPICKER with the current DisplayFlat value.
		if(sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, this.FormDesignerPart.Model) && !DatePicker)
		{
			if(!IsInsideParentType<GridColumnsNode>())
				properties.Add("USE_DATEPICKER", false);
			else
				properties.Add("USE_DATEPICKER", false);
		}
		else
		{
			if(!IsInsideParentType<GridColumnsNode>())
				properties.Add("FLAT_DATEPICKER", DisplayFlat);
			else
				properties.Add("FLAT_DATEPICKER", DisplayFlat);
		}
		}

		// Gives the supplied variable the type of the SDT field this node is bound to, found the
		// same way as in AppendDatePickerProperties.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			DefineVariableFromSDTItem(var, sdtItem);
		}
		
		// Returns extended-control variable definitions only for dynamic combo, toggle or suggest
		// control types. In every other case the sequence is empty.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			IEnumerable<VariableDefinition> variables = Enumerable.Empty<VariableDefinition>();
			Domain domain;
			// The boolean result is ignored. Only the domain output is passed to the helper below.
			EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out domain);

			if(HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
			{
				// The definition keys match the SELDAZODynamicCombo VariableDef keys on the class.
				// The ControlInfoNode child supplies the data source, the name of the category
				// entity and the data provider, so that child and its ItemCategory must resolve.
				variables = variables.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(this.Model, "SELDAZODynamicComboValue", "SELDAZODynamicComboValues", "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem", "DomainElement", this.GetChildByType<ControlInfoNode>().DataSourceFrom, ((Jalnora.Udm.Framework.Entity)this.GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(this.Model)).Name, domain, this.GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(this.Model) as DataProvider));
			}
			return variables;
		}
		
		// This overload adds no form variables and always yields an empty sequence.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
		yield break;
		}
		
		// True only when runtime column selection is on and the enclosing GridNode has
		// IsVisibleProperty set. Without a GridNode the result is false.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode;
			if(AllowRuntimeColumnSelection)
			{
				gridNode = GetParent<GridNode>();
				if(gridNode != null)
				{
					return gridNode.IsVisibleProperty;
				}
			}
			return false;
		}
		
		public string GetColumnFiltersSectionControlName()
		{
			return (string)(this.GetControlDefinedSDT_attributes("ColumnsFilterSection"));
		}

		// Returns the nearest BaseGridNode ancestor only if that grid lists this node in
		// GridSDTVariables. A node that sits under a grid without being one of its SDT variables
		// gets null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			if(baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
				return baseGridNode;
			return null;
		}
		
		// Resolves the reference in the designer part's model and returns the object only when it
		// is an SDT. A null reference, an object that does not resolve, or an object of another
		// kind all give null.
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if(objref != null)
			{
				KBObject obj = (KBObject)objref.GetKBObject(this.FormDesignerPart.Model);
				if(obj != null)
				{
					if(obj is Jalnora.Genexus.Common.Objects.SDT)
						return (Jalnora.Genexus.Common.Objects.SDT)obj;
				}
			}
			return null;
		}

		// A node with no BaseDesignerNode parent raises WebPanelDesignerException, whose message
		// is the resource text followed by Field.
		public string GetVariableSDT()
		{
			BaseDesignerNode node = GetParent<BaseDesignerNode>();
			if(node == null)
			{
				throw new WebPanelDesignerException(Quantums.Resources.Field + this.Field);
			}
			return GetVariableSDT(node);
		}

		// Walks upward. A grid answers with its Variable when its data comes from an SDT;
		// otherwise the search moves to its parent. An attributes group answers with a non-empty
		// Variable or defers upward. A layout content answers only when it has an SDT. Any other
		// node, a layout content without an SDT, or a null parent past the top yields the empty
		// string.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if(baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
				if (IsDataFromSDT(gridNode))
					return gridNode.Variable;
				else
					return GetVariableSDT(gridNode.GetParent<BaseDesignerNode>());
			}
			else if(baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = baseDesignerNode as AttributesNode;
				if(!string.IsNullOrEmpty(attributesNode.Variable))
					return attributesNode.Variable;
				return GetVariableSDT(baseDesignerNode.GetParent<BaseDesignerNode>());
			}
			else if(baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
				if(layoutContentNode.SDT != null)
					return layoutContentNode.Variable;
			}
			return string.Empty;
		}

		// Returns the SDT reference that governs this node's level, and sets levelSDT to the
		// variable that names that level. An attributes parent with its own SDT wins. Without one,
		// a FreeStyleSectionNode grandparent leads to the grid above it. A LayoutContentNode
		// grandparent gives its own SDT with an empty level, or the grid above when it has no SDT.
		// Any other parent makes the search recurse one level up, and the root yields null with an
		// empty level.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if(node.GetParent<BaseDesignerNode>() == null)
			{
				levelSDT = String.Empty;
				return null;
			}

			if(node.GetParent<BaseDesignerNode>() is GridColumnsNode)
			{
				// Grid columns sit directly under their grid, so the grandparent is cast to
				// BaseGridNode and dereferenced.
				BaseGridNode gridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
				levelSDT = gridNode.Variable;
				return gridNode.GridInfo;
			}
			else if(node.GetParent<BaseDesignerNode>() is AttributesNode)
			{
				AttributesNode attributesNode = node.GetParent<BaseDesignerNode>() as AttributesNode;
				if(attributesNode.SDT != null)
				{
					levelSDT = attributesNode.Variable;
					return attributesNode.SDT;
				}

				if(node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is FreeStyleSectionNode)
				{
					BaseGridNode gridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
					levelSDT = gridNode.Variable;
					return gridNode.GridInfo;
				}

				if(node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is LayoutContentNode)
				{
					LayoutContentNode layoutContentNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as LayoutContentNode;
					if(layoutContentNode.SDT == null)
					{
						BaseGridNode gridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
						levelSDT = gridNode.Variable;
						return gridNode.GridInfo;
					}
					levelSDT = String.Empty;
					return layoutContentNode.SDT;
				}
			}
			return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
		}

		// Only contextual-help code is written here; the grid type and grid node arguments are not
		// read.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		// Writes the load code for the context-help user control only when a help value is set and
		// the enclosing form's designer type is TiledDataProvider.
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if(!string.IsNullOrEmpty(ContextualHelpValue))
			{
				if(GetParentType<WebFormNode>().DesignerType == WebFormGenerators_Enum.TiledDataProvider)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		// The order of these calls sets the order of the generated lines: visibility, then
		// contextual help, then control info.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		// Nothing is written for a visible node or for a direct child of GridColumnsNode. Tiled
		// data provider forms, and nodes inside grid columns or free-style sections, hide the
		// variable control itself. All other nodes hide their table container.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if(Visible)
				return;
			if(this.GetParent<BaseDesignerNode>() is GridColumnsNode)
				return;

			if(this.GetParentType<WebFormNode>().DesignerType == WebFormGenerators_Enum.TiledDataProvider)
			{
				sb.AppendLine(this.GetControlDefinedSDT_attributes("Variable") + ".Visible = False");
			}
			else if(ContextHelpIsInitializedInLoadEvent())
			{
				sb.AppendLine(this.GetControlDefinedSDT_attributes("Variable") + ".Visible = False");
			}
			else
			{
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
			}
		}

		// True when the node is anywhere inside a GridColumnsNode or a FreeStyleSectionNode, not
		// only directly under one.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}
	}
}
