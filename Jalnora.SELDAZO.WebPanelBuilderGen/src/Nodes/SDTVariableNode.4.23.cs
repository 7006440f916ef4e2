/*
 * Generates the web panel pieces for a node that shows one field of a structured data type:
 * grid-cell markup and its properties, the variable definitions and form variables it needs, and
 * initialization code lines appended to a shared StringBuilder. Many steps first work out which
 * SDT applies by walking up the designer tree through grids, attribute groups and layout content,
 * then read the chosen item from that SDT. AppendInitializationCode runs visibility, contextual
 * help and dynamic combobox code in a fixed order, while AppendLoadEventInitializationCode adds
 * only the contextual help part.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridColumn.ConditionalFormatting;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridColumn.ConditionalFormatting.SelectionBased;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Functions;
using LanviRa.Utils.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a key with a name pattern holding
	// {InternalName}; for an internal name Amount, "SDTVar_{InternalName}" reads SDTVar_Amount.
	// The keys passed to GetEffectiveName below, such as "Variable" and "ColumnsFilterSection",
	// are the first arguments of these ControlDef entries.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", InternalNameDescription = "Name", InternalNameVisible = false)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DoNotOverload, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.DoNotOverload, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DoNotOverload, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.DoNotOverload, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.DoNotOverload, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.DoNotOverload, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.DoNotOverload, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DoNotOverload, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Call, MethodVisibilityType_Enum.DoNotOverload, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Constructor, MethodVisibilityType_Enum.DoNotOverload, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region private methods
		
		// Builds one grid cell for the field from the grid variable properties, then layers column
		// classes, visibility, hint texts and date picker flags on top before handing everything
		// to SimpleGridVariable.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string variableName;
			GetPropertiesForGridVariable(out properties, out variableName);
			// GetParent<GridNode>() is dereferenced directly, so this path expects the node to sit
			// under a GridNode. The leading space keeps the responsive classes apart from any text
			// placed before them.
			properties["ColumnClass"] = " " + string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().IsDynamicForHorizontalScroll(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
			properties["ColVisible"] = Visible;
			// The invite message is only set for editable cells, because a read-only cell takes no
			// input to invite.
			if (!(string.IsNullOrEmpty(InviteMessage)) && !Readonly)
				properties["invitemsg"] = InviteMessage;

			// Add, unlike the indexer used for the other keys, throws if a "title" entry is
			// already in the dictionary.
			if (!(string.IsNullOrEmpty(Tooltip)))
				properties.Add("title", Tooltip);

			if (!(string.IsNullOrEmpty(AlternateText)))
				properties["alt"] = AlternateText;

			AppendDatePickerProperties(properties);
			// The caption gets " *" only when the cell is editable and required; Description
			// "Name" with Readonly false and Required true gives "Name *".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), variableName, Description + (!Readonly && Required ? " *" : ""), null, properties);
		}

		// Adds exactly one date picker key: USE_DATEPICKER set to false when the SDT item is based
		// on a date type and DatePicker is off, otherwise FLAT_DATEPICKER carrying DisplayFlat.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

			// BasedOn is checked for null first, so items with no base type go to the
			// FLAT_DATEPICKER branch.
			if (sdtItem.BasedOn != null &&
				IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) &&
				!DatePicker)
			{
				if (IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
				}
				else
				{
					properties.Add("USE_DATEPICKER", false);
				}
			}
			else
			{
				if (IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
				}
				else
				{
					properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
				}
			}
		}

		#endregion

		#region IVariablesGenerator Member

		/// <summary>
		/// Defines the SDT variable for the WorkPanel parts.
		/// </summary>
		/// <param name="var">The new SDT variable to define</param>
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			// The explicit cast throws InvalidCastException if FieldSpecifier resolves to an item
			// that is not an SDTItem.
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
			BuildVariableType(var, sdtItem);
		}

		/// <summary>
		/// Get all the variables definition of the SDT variable node.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			IEnumerable<VariableDefinition> returnValue = Enumerable.Empty<VariableDefinition>();
			Domain domain;

			// Only the out domain is used; the boolean result is ignored, so domain is whatever
			// the helper leaves when the type is not an enumerated domain.
			EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out domain);

			// Only dynamic combobox or toggle controls produce definitions; every other node
			// returns the empty sequence. This branch needs a ControlInfoNode child whose
			// ItemCategory reference resolves, since Name is read from it without a null check.
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
				returnValue = LanviRaExtendedControlsHelper.GetVariableDefinitions(Model,
														"SELDAZODynamicComboValue",
														"SELDAZODynamicComboValues",
														"SELDAZODynamicComboCategoryValue",
														"SELDAZODynamicComboSourceDPItem",
														"DomainElement",
														GetChildByType<ControlInfoNode>().DataSourceFrom,
														GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name,
														domain,
														GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider);

			return returnValue;
		}

		// This is an iterator, so nothing is built until the caller enumerates it, and each
		// enumeration creates new FormVariable objects.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			foreach (string includedVariable in GetIncludedVariables())
			{
				// Grid-filterable nodes get type None and the rest Base64; SortOrder int.MaxValue
				// places these variables after any with a smaller sort order.
				yield return new FormVariable
				{
					Type = IsFilterableForGrid() ? FormVariable.Type_Enum.None : FormVariable.Type_Enum.Base64,
					ObjectPart = varParts,
					Description = Description,
					Name = includedVariable,
					SortOrder = int.MaxValue
				};
			}
		}

		#endregion

		#region IGridSDTVariableNode Members

		private bool NeedsIsVisibleVariable()
		{
			//An IsVisible variable is needed when the current instance is located inside a grid 
			//that allows runtime column selection and the column itself allows it.
			GridNode gridNode = GetParent<GridNode>();

			// DynamicLoad on the grid is also required, so a grid with runtime column selection
			// but static loading gets no IsVisible variable.
			return gridNode != null && gridNode.AllowRuntimeColumnSelection && AllowRuntimeColumnSelection && gridNode.DynamicLoad;
		}
		
		public string GetColumnFiltersSectionControlName()
		{
			return GetEffectiveName(this, "ColumnsFilterSection");
		}

		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			var baseGrid = GetParent<BaseGridNode>();
			// Sitting under a grid is not enough: the grid must also list this node among its
			// GridSDTVariables, otherwise null is returned.
			if (baseGrid != null && baseGrid.GridSDTVariables.Contains(this))
				return baseGrid;
			return null;
		}

		/// <summary>
		/// Gets the SDT from the object reference.
		/// </summary>
		/// <param name="objref">The object ref.</param>
		/// <returns>SDT</returns>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject refObject = objref.GetKBObject(FormDesignerPart.Model);

				// A reference that resolves to any other kind of object yields null, as does a
				// null reference.
				if (refObject != null && refObject is SDT)
					return (SDT)refObject;
			}

			return null;
		}

		/// <summary>
		/// Gets the VariableSDT.
		/// </summary>
		public string GetVariableSDT()
		{
			BaseDesignerNode node = (BaseDesignerNode)GetParent<BaseDesignerNode>();

			// A node with no designer parent has no SDT context, so the exception carries this
			// node's full path.
			if (node == null)
				throw new WebPanelDesignerException(GetFullPath(this));

			return GetVariableSDT(node);
		}

		/// <summary>
		/// Gets the VariableSDT.
		/// </summary>
		/// <param name="baseDesignerNode">The base designer node.</param>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// Walks up recursively until a node supplies an SDT name. If the walk passes the root,
			// baseDesignerNode is null, no branch matches and the empty string is returned; a
			// LayoutContentNode without an SDT also ends with the empty string instead of climbing
			// further.
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = (BaseGridNode)(baseDesignerNode);

				// if the Grid has Structure, then we take the one of the Grid, otherwise 
				// (it has Attributes,Static) we look to the upper node
				if (gridNode.Structure)
					return gridNode.Sdt;
				else
					return GetVariableSDT(gridNode.GetParent<BaseDesignerNode>());
			}
			else if (baseDesignerNode is AttributesNode)
			{
				AttributesNode Attributes = (AttributesNode)(baseDesignerNode);

				// An attributes node answers with its own Sdt only when Structure is empty; when
				// Structure is set, the search moves to its parent.
				if (string.IsNullOrEmpty(Attributes.Structure))
					return Attributes.Sdt;
				else
					return GetVariableSDT(Attributes.GetParent<BaseDesignerNode>());
			}
			else if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContent = (LayoutContentNode)baseDesignerNode;

				if (layoutContent.SDT != null)
					return layoutContent.Sdt;
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets the first SDT from the parents
		/// </summary>        
		/// <returns>KBObjectReference</returns>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// Returns the SDT reference and, through levelSDT, the level name, looking only at the
			// parent and grandparent shapes below and otherwise recursing one level up. For a node
			// under GridColumnsNode under a grid, levelSDT becomes the grid's Sdt and the grid's
			// SDT reference is returned; at the root both results are empty.
			if (node.GetParent<BaseDesignerNode>() == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			else if (node.GetParent<BaseDesignerNode>() is GridColumnsNode)
			{
				// The grid is expected two levels up; if that node is not a BaseGridNode the level
				// is empty and the reference null, and the search does not continue.
				BaseGridNode baseGridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
				levelSDT = baseGridNode != null ? baseGridNode.Sdt : string.Empty;
				return baseGridNode != null ? baseGridNode.SDT : null;
			}
			else if (node.GetParent<BaseDesignerNode>() is AttributesNode)
			{
				AttributesNode attributesNode = node.GetParent<BaseDesignerNode>() as AttributesNode;
				// An attributes node with its own SDT wins, and its Structure, not its Sdt,
				// becomes the level.
				if (attributesNode.SDT != null)
				{
					levelSDT = attributesNode.Structure;
					return attributesNode.SDT;
				}
				else if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is FreeStyleSectionNode)
				{
					// In a free style section the grid sits three levels up, above the attributes
					// node and the section.
					BaseGridNode freeStyleGridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
					levelSDT = freeStyleGridNode != null ? freeStyleGridNode.Sdt : string.Empty;
					return freeStyleGridNode != null ? freeStyleGridNode.SDT : null;
				}
				else if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is LayoutContentNode)
				{
					LayoutContentNode layoutContent = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as LayoutContentNode;
					// Layout content with an SDT returns it with an empty level; without one the
					// grid three levels up supplies both results.
					if (layoutContent.SDT != null)
					{
						levelSDT = string.Empty;
						return layoutContent.SDT;
					}
					else 
					{
						BaseGridNode baseGridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
						levelSDT = baseGridNode != null ? baseGridNode.Sdt : string.Empty;
						return baseGridNode != null ? baseGridNode.SDT : null;
					}
				}
				else
					return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
			}
			else
				return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
		}

		#endregion


		/// <summary>
		/// Generate the code to load the variables for a grid.
		/// </summary>
		/// <param name="grid_type">Type of grid for which the control will be loaded</param>
		/// <param name="gridNode">Parent grid node if the column is a grid column node, otherwise null.</param>
		/// <param name="sb">The String builder containing the string being built.</param>
		/// <remarks>Only called if the Grid is DynamicLoad</remarks>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Only the Classic generator loads contextual help here, and only when a help value is
			// set; RootNode is cast with as and then dereferenced, so it must be a WebFormNode.
			if (!string.IsNullOrEmpty(ContextualHelpValue) && (FormDesignerPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility runs first, then contextual help, then dynamic combobox setup, so their
			// generated lines appear in that order in sb.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendDynamicComboboxLanviRaInitialization(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes and nodes directly inside grid columns emit nothing here.
			if (Visible || GetParent<BaseDesignerNode>() is GridColumnsNode)
			{
				return;
			}
			else if ((FormDesignerPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
			{
				// Any generator other than Abstract hides the variable control itself.
				sb.AppendLine(GetEffectiveName(this, "Variable") + ".Visible = False");
			}
			else if (IsInsideTable())
			{
				// Under the Abstract generator a node inside a table hides its variable control;
				// otherwise the whole table container is hidden, for example
				// Table_Container_Amount.Visible = False for the internal name Amount.
				sb.AppendLine(GetEffectiveName(this, "Variable") + ".Visible = False");
			}
			else
			{
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
		}
		#region ContextualHelp
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			// True when the node sits anywhere under grid columns or a free style section, the two
			// cases whose contextual help belongs to the load event.
			return IsInsideParentType<GridColumnsNode>() ||
				IsInsideParentType<FreeStyleSectionNode>();
		}

		#endregion ContextualHelp
	}
}
