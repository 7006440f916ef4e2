/*
 * Generates the designer output for a node bound to one field (FieldSpecifier) of the SDT that the
 * SDT property references. It builds property dictionaries for an attribute-section layout or a
 * grid column, and both paths pass through AppendDatePickerProperties. The SDT variable name comes
 * from GetVariableSDT, which walks up the parent nodes. GetVariables adds extra variable
 * definitions only for the extended combo, toggle and suggest control types. GetParentSDTAndLevel
 * walks ancestors to find which SDT reference applies, and the initialization methods write their
 * code into one caller-supplied StringBuilder in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CoreTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Helpers.FilteredAttributes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.AttributeSecurity;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ExtendedControls;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes declare name templates that embed
	// {InternalName}, so each node instance gets its own control, variable and method names. Every
	// declaration here uses the Never visibility value.
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Never, "{InternalName}_SourceDPItem", true)] 
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Never, "{InternalName}_DynamicComboCategoryValue", true)] 
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Never, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "{InternalName}_var_LeftText", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Never, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Expression, MethodVisibilityType_Enum.Never, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Never, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Call, MethodVisibilityType_Enum.Never, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Never, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Never, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Never, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Never, "{InternalName}_ColumnsFilterSection", true)]
	public class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region AbstractWebForm

		/// <summary>
		/// Gets an Abstract WebForm attribute section
		/// </summary>
		/// <returns>AbstractWebForm attribute section string</returns>
		string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties;
			string key;
			string description;

			// The helper fills both the property dictionary and the key string, and later steps
			// add to them.
			GetPropertiesForAttributesSectionVariable(out properties, out key);
			AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
			// The leading space keeps the suffix a separate token: key "MyKey" on a required node
			// becomes "MyKey Attribute_Required".
			if (Required)
			{
				key = key + " Attribute_Required";
			}
			description = Description;

			// GetVariableSDT throws WebPanelDesignerException when this node has no parent, so an
			// unattached node cannot produce this section.
			return WebLayoutHelper.Variable(GetVariableSDT(), key, description, null, properties);
		}

		/// <summary>
		/// Appends the abstract specific properties.
		/// </summary>
		/// <param name="properties">The properties.</param>
		/// <param name="labelPosition">The label position.</param>
		/// <param name="labelWidth">The label width.</param>
		void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
			// The invite message and the line limit are emitted only for editable nodes. A
			// MaxNumbersOfLines of zero or less leaves "MaxTextNumberLines" unset.
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				properties["inviteMessage"] = InviteMessage;
			}
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			// The label position helper writes into the same dictionary before the tooltip and alt
			// text are added.
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

			// Add, unlike the indexer used for "alt", throws ArgumentException if a "title" key is
			// already in the dictionary.
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			// The date picker keys are appended last, after all text-related properties.
			AppendDatePickerProperties(properties);
		}

		/// <summary>
		/// Gets the abstract web form for grid.
		/// </summary>
		/// <returns></returns>
		string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string description;
			GetPropertiesForGridVariable(out properties, out description);
			// The leading space lets the responsive classes follow any class text already present.
			// The classes are computed for the four breakpoint flags against the parent GridNode.
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, false,
				ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			// Column visibility is passed straight from the Visible property.
			properties["ColVisible"] = Visible;
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				// In grids the invite message goes under "invitemsg" and is quote-parsed. The
				// attribute section instead uses "inviteMessage" with the raw text.
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}
			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			AppendDatePickerProperties(properties);

			// The column title gets a " *" suffix only when the node is editable and required. For
			// example, Description "Amount" with Required true and Readonly false gives "Amount
			// *", and with Readonly true it gives "Amount".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), description, String.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
		}

		/// <summary>
		/// Appends the date picker properties.
		/// </summary>
		/// <param name="properties">The properties.</param>
		void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			// The SDT item is resolved from the node's SDT reference and FieldSpecifier, and its
			// BasedOn type decides which date picker key is written.
			SDTItem attribute = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

			// A date-based item with DatePicker off gets USE_DATEPICKER false; every other case
			// gets FLAT_DATEPICKER set to DisplayFlat. In both cases the same key is added whether
			// or not the node sits inside a GridColumnsNode. Because Add is used, the dictionary
			// must not already hold that key.
			if (attribute.BasedOn != null && IsDateVariable(attribute.BasedOn, ((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model) && !DatePicker)
			{
				if (!IsInsideParentType<GridColumnsNode>())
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
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
				else
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Defines the variable.
		/// </summary>
		/// <param name="var">The variable.</param>
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			// The explicit cast throws InvalidCastException if the element found for
			// FieldSpecifier is not an SDTItem.
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetElementByElementSpecifier(FieldSpecifier);
			VariableExtensions.VariableExtensions.DefineVariableBasedOnSDTItem(var, sdtItem);
		}

		/// <summary>
		/// Gets the variables.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<VariableDefinition> GetVariables()
		{
			IEnumerable<VariableDefinition> variableDefinitions = Enumerable.Empty<VariableDefinition>();
			Jalnora.Genexus.Common.Objects.Domain domain;

			// Only the out domain is used here; the boolean result is ignored, and the domain is
			// passed on to the helper below.
			EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain);

			// Nodes with none of the dynamic combo, toggle or suggest control types return an
			// empty sequence.
			if ((HasDynamicComboboxLanviRaControlType()) || (HasToggleLanviRaControlType()) || HasSuggestLanviRaControlType())
			{
				// Union drops duplicate definitions. The ControlInfoNode child supplies the data
				// source, the item category object's name and the data provider, so that child and
				// its category and provider references must resolve in Model.
				variableDefinitions = variableDefinitions.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model, "SELDAZODynamicComboValue", "SELDAZODynamicComboValues", "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem", "DomainElement", GetChildByType<ControlInfoNode>().DataSourceFrom, GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name, domain, GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.DataProvider));
			}

			return variableDefinitions;
		}

		/// <summary>
		/// Gets the variables.
		/// </summary>
		/// <param name="varParts">The variable parts.</param>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// The iterator is lazy, so nothing runs until the caller enumerates it. The foreach
			// cast throws InvalidCastException for any BaseDesignerNode child that is not a
			// BaseVariableNode.
			foreach (BaseVariableNode varNode in GetChildrenByType<BaseDesignerNode>())
			{
				foreach (FormVariable fVar in ((IVariablesGenerator)varNode).GetVariables(varParts))
				{
					yield return fVar;
				}
			}
		}

		#endregion

		#region IsVisibleProperty

		/// <summary>
		/// Determines whether a specific parent node <see cref="BaseGridNode"/> has enabled the RuntimeColumnSelection
		/// and <see cref="IsVisibleSDTVariable(type)"/> should be defined.
		/// </summary>
		/// <returns></returns>
		private bool NeedsIsVisibleVariable()
		{
			// Returns true only when runtime column selection is allowed on this node and a parent
			// GridNode exists that reports NeedsIsVisibleVariable.
			GridNode gridNode = null;
			if (AllowRuntimeColumnSelection)
			{
				gridNode = GetParent<GridNode>();
				if (gridNode != null)
				{
					if (gridNode.NeedsIsVisibleVariable)
					{
						return true;
					}
				}
			}
			return false;
		}

		#region IGridSDTVariableNode

		/// <summary>
		/// Gets the name of the columns filter section control.
		/// </summary>
		public string GetColumnFiltersSectionControlName()
		{
			// Looks up the value by the same key as the ColumnsFilterSection ControlDef declared
			// on this class.
			return (string)this.FunctionGetWithArguments("ColumnsFilterSection");		
		}

		/// <summary>
		/// Gets the BaseGridNode if the variable is defined inside the Grid.
		/// </summary>
		/// <returns></returns>
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode gridNode = null;
			// Being nested under a grid is not enough: the grid is returned only if its
			// GridSDTVariables list contains this node.
			if ((gridNode = GetParent<BaseGridNode>()) != null)
			{
				if (gridNode.GridSDTVariables.Contains(this))
				{
					return gridNode;
				}
			}
			return null;
		}

		#endregion

		#endregion

		#region SDT_Access

		/// <summary>
		/// Gets the SDT from reference.
		/// </summary>
		/// <param name="objref">The objref.</param>
		/// <returns></returns>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// Returns null for a null reference, an unresolved object, or an object that is not an
			// SDT. Callers such as AppendDatePickerProperties pass the result on without checking.
			if (objref != null)
			{
				KBObject kbObject = objref.GetKBObject(this.Model);
				if (kbObject != null && kbObject is SDT)
				{
					return (SDT)kbObject;
				}
			}
			return null;
		}

		#endregion
		#region Variable_reference

		/// <summary>
		/// Gets the variable SDT.
		/// </summary>
		/// <returns></returns>
		public string GetVariableSDT()
		{
			// The exception message ends with the Field value so that the unattached field can be
			// identified.
			BaseDesignerNode parent = (BaseDesignerNode)this.Parent;
			if (parent == null)
			{
				throw new WebPanelDesignerException(Properties.Messages.Exceptions_WebLayout_SDTVariable_NotAssignedError + Field);
			}
			return GetVariableSDT(parent);
		}

		/// <summary>
		/// Gets the variable SDT.
		/// </summary>
		/// <param name="baseDesignerNode">The base designer node.</param>
		/// <returns></returns>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// A grid with responsive design supplies the name itself; any other grid passes the
			// search on to its own parent.
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
				if (HasResponsiveDesignEnabled(gridNode))
				{
					return Common.Helpers.LanviRaGridHelper.GetVariableSDT(gridNode);
				}

				return GetVariableSDT(((BaseDesignerNode)baseDesignerNode.Parent));
			}
			// An AttributesNode with an empty SDT defers to its parent; otherwise its SDT string
			// is the result. For example, a variable directly under attributes bound to "Customer"
			// returns "Customer".
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesVariable = (baseDesignerNode as AttributesNode);
				if (String.IsNullOrEmpty((string)attributesVariable.SDT))
				{
					return GetVariableSDT(((BaseDesignerNode)baseDesignerNode.Parent));
				}
				else
				{
					return (string)attributesVariable.SDT;
				}
			}
			// Only grids and AttributesNode continue the climb upward. A LayoutContentNode without
			// an SDT, any other node type, or a null parent reached by the recursion all end with
			// an empty string.
			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode contentNode = (baseDesignerNode as LayoutContentNode);
				if (contentNode.SDT != null)
					return (string)contentNode.SDT;
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets the parent SDT and level.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="levelSDT">The level SDT.</param>
		/// <returns></returns>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// The root node has no SDT context, so it gets an empty level and a null reference.
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			// A grid column's grid sits two levels up, and the grid's SDT serves as both the
			// reference and its string level.
			if (node.Parent is GridColumnsNode)
			{
				BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
				levelSDT = (string)gridNode.SDT;
				return (KBObjectReference)gridNode.SDT;
			}

			// An AttributesNode's own SDT takes priority over any grid above it.
			AttributesNode attributesNode = node.Parent as AttributesNode;
			if (attributesNode != null)
			{
				if (attributesNode.SDT != null)
				{
					levelSDT = (string)attributesNode.SDT;
					return (KBObjectReference)attributesNode.SDT;
				}

				// Inside a free-style section, the grid is three levels up from this node.
				if (node.Parent.Parent is FreeStyleSectionNode)
				{
					BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
					levelSDT = (string)gridNode.SDT;
					return (KBObjectReference)gridNode.SDT;
				}

				// A layout content node without an SDT falls back to the grid three levels up.
				// With an SDT, it returns that reference with an empty level.
				LayoutContentNode layoutContent = node.Parent.Parent as LayoutContentNode;
				if (layoutContent != null)
				{
					if (layoutContent.SDT == null)
					{
						BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
						levelSDT = (string)gridNode.SDT;
						return (KBObjectReference)gridNode.SDT;
					}

					levelSDT = string.Empty;
					return (KBObjectReference)layoutContent.SDT;
				}
			}

			// When no rule matches, the search restarts from the parent, so each ancestor is
			// checked against its own parent and grandparents.
			return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
		}

		#endregion

		#region IGenerator_Members

		/// <summary>
		/// Appends the load event initialization code.
		/// </summary>
		/// <param name="grid_type">Type of the grid.</param>
		/// <param name="gridNode">The grid node.</param>
		/// <param name="sb">The StringBuilder.</param>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// grid_type and gridNode are not used; only contextual help code is appended.
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		/// <summary>
		/// Appends the contextual help load event initialization code.
		/// </summary>
		/// <param name="sb">The sb.</param>
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// The contextual help code is written only when a help value is set and the root
			// WebFormNode uses the ContextualHelption design style.
			if ((!string.IsNullOrEmpty(ContextualHelpValue) && this.Root.GetChildByType<WebFormNode>().UserControlDesignStyle == WebFormGenerators_Enum.ContextualHelption))
				AppendContextHelpUserControlLoadCode(sb);
		}

		/// <summary>
		/// Appends the initialization code.
		/// </summary>
		/// <param name="sb">The sb.</param>
		internal void AppendInitializationCode(StringBuilder sb)
		{
			// The visibility, contextual help and control info code is appended to sb in that
			// sequence, so the generated code appears in the same order.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
				
			AppendControlInfoInitialization(sb);
		}

		#endregion

	}
}
