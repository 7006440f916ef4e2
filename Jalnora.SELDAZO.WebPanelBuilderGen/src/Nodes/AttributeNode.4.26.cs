/*
 * Describes an attribute node in a form designer. The class attributes declare the controls,
 * variables and icons tied to the node; their generated names are built from the node's
 * InternalName. The partial parts do five jobs: they build form controls through FormFactory, emit
 * the variables the node actually needs, compute default property values, list conditional classes
 * taken from an enclosing grid, and offer commands that exist only in a grid. Each FormVariable
 * name passed in GetVariables matches one VariableDef name, such as "GridKey" or
 * "AggregationVariable". Grid context is decided throughout by looking up a BaseGridNode ancestor.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.WLP.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UI.PropertiesGrid.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Extensions;
using Jalnora.SELDAZO.Common.Language.Assignments.Expressions;
using Jalnora.SELDAZO.Common.Language.DataItem;
using Jalnora.SELDAZO.Common.Language.Assignments;
using Jalnora.SELDAZO.Common.Language.DataItems.Expressions;
using Jalnora.SELDAZO.Common.Report;
using Artech.Architecture.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.DataItems;
using Jalnora.SELDAZO.Common.Language;
using Jalnora.SELDAZO.Common.Language.Assignments.Operations;
using Artech.Common.Util.Comparing;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Experts;
using Jalnora.SELDAZO.ObjectDesigner.Framework.DesignAssistant;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework.Validation;
using Jalnora.SELDAZO.Common.APIInvoke;
using Artech.Common.Association;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Utility;
using System.Linq;
using Artech.Genexus.Common.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Framework.UIServices;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.WLP.Expressions;
using Artech.Genexus.Common.Parts.Variables;
using Jalnora.SELDAZO.Common.GNetFramework.CustomProperties;
using Jalnora.SELDAZO.Common.GNetFramework.CustomProperties.Extensions.Common;
using Jalnora.SELDAZO.Common.GNetFramework.CustomProperties.Extensions.WBGrids;
using Jalnora.SELDAZO.Common.GNetFramework.CustomProperties.Extensions.WBPanels;
using Jalnora.SELDAZO.Common.GridExtensions;
using Jalnora.SELDAZO.Common.GridExtensions.ReportForEachExtensions;
using Jalnora.SELDAZO.Common.Reorg;
using Jalnora.SELDAZO.Common.Reorg.Host;
using Jalnora.SELDAZO.ObjectDesigner.Commands.GridSettings;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Extensions.SessionExtensions;
using Jalnora.SELDAZO.ObjectDesigner.Framework.UIServices.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.GridSettings.GridApplyCommand;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.WBGrid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Reorg;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Experts.Panel;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Extensions.UDMExtensions;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Extensions.UDMDesignHistoryExtensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataItem.Expressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataItem;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Lib;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid.Standard;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.GeneratedControls;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region [Node Definition]

	/// <summary>
	/// Class implementing the 'Attribute' node
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition
	(
		"Attribute", 
		false, 
		"LanviRa.Resources.Icons, Attribute", 
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "NoSkip: Visible:Required"
	)]
	[ControlDef
	(
		"Label", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"TextBlock_var_{InternalName}",
		true
	)]
	[ControlDef
	(
		"RightText", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"{InternalName}_var_RightText",
		true
	)]
	[ControlDef
	(
		"LeftText", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"{InternalName}_var_LeftText",
		true
	)]
	[ControlDef
	(
		"RequiredTextBlock", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"TextBlock_var_Required_{InternalName}",
		true
	)]
	[ControlDef
	(
		"RunTimeSelectionTextBlock", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"RunTimeSelection_TextBlock_{InternalName}",
		true
	)]
	[ControlDef
	(
		"TableContainer", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"Table_Container_{InternalName}",
		true
	)]
	[ControlDef
	(
		"GridSettingsContainer", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"{InternalName}_GridSettingsContainer", 
		true
	)]
	[ControlDef
	(
		"ColumnsFilterSection", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"{InternalName}_ColumnsFilterSection", 
		true
	)]
	[ControlDef
	(
		"ContextHelpImage", 
		ControlType_Enum.Begin, 
		ControlVisibilityType_Enum.Early, 
		"{InternalName}_att_ContextHelpImage",
		true
	)]
	[VariableDef
	(
		"AggregationVariable", 
		VariableVisibilityType_Enum.None, 
		"Aggregation_{InternalName}", 
		true
	)]
	[VariableDef
	(
		"RowSelectionVariable", 
		VariableVisibilityType_Enum.None, 
		"S_{InternalName}", 
		true
	)]
	[VariableDef
	(
		"SelectionSummaryVariable", 
		VariableVisibilityType_Enum.None, 
		"SelectionSummary_{InternalName}", 
		true
	)]
	[VariableDef
	(
		"GridKey", 
		VariableVisibilityType_Enum.None, 
		"GridKey_{InternalName}", 
		true
	)]
	[VariableDef
	(
		"IsVisibleVariable", 
		VariableVisibilityType_Enum.None, 
		"IsVisible_{InternalName}", 
		true
	)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
	}
	#endregion

	#region [INoSkip]

	public partial interface INoSkip
	{

		/// <summary>
		/// Gets or sets the NoSkip of the 'Attribute' node
		/// </summary>
		NoSkip_Enum NoSkip {get;set;}
	}

	public partial class AttributeNode : INoSkip
	{

	}

	#endregion

	#region [IWebFormGenerator]   

	public partial class AttributeNode : IWebFormGenerator
	{
		#region WebPanel

		/// <summary>
		/// Hands all control building to FormFactory.AddAttributeControls with this node. The
		/// generator argument is not read here.
		/// </summary>
		public void AddControlsWebForm(ControlCollection controls, IWebFormCodeGenerator generator)
		{
			FormFactory.AddAttributeControls(controls, this);
		}

		public void AddControlsWebFormVariables(ControlPartVariables controlVars, IWebFormCodeGenerator generator)
		{
			// The variables part gets exactly the same controls as the web form, added to
			// controlVars.Controls through AddControlsWebForm.
			AddControlsWebForm(controlVars.Controls, generator);
		}

		#endregion
	}
	#endregion

	#region [IVariablesGenerator]

	public partial class AttributeNode : IVariablesGenerator
	{ 

		/// <summary>
		/// Lazily yields between zero and five variables. The first three checks do not depend on
		/// the node's location. The summary and aggregation variables can only appear when a
		/// BaseGridNode ancestor exists, because the method stops early when there is none.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VarPartsSupported varParts)
		{
			// The GridKey variable requires both SelectedKey and NeedShowGridKey. Its type comes
			// from AttributeBasedOn, so it matches the attribute.
			if (SelectedKey && NeedShowGridKey)
			{
				//the grid key variable actually has the same type as the attribute.
				yield return new FormVariable(new Variable(varParts) { AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute }, "GridKey");
			}

			// The visibility flag is emitted only for a visible node that NeedsIsVisibleVariable
			// approves, and it is always Boolean.
			if ( Visible && NeedsIsVisibleVariable() )
			{
				yield return new FormVariable(new Variable(varParts){Type = eDBType.Boolean}, "IsVisibleVariable");
			}

			if (GenerateRowSelectionVariable)
			{
				// The row selection variable is based on the same attribute, so it holds one value
				// of this column.
				yield return new FormVariable(new Variable(varParts){AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute}, "RowSelectionVariable");
			}

			BaseGridNode grid = GetParent<BaseGridNode>();

			if (grid == null)
			{
				// For an attribute outside any grid the enumeration ends here. That node never
				// gets summary or aggregation variables, whatever its IncludeAggregation setting.
				yield break;
			}

			// The grid decides whether this item is part of its selection summary. The summary
			// variable is attribute-based, like the grid key.
			if (grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);
				selectionSummaryVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}

			// Any effective aggregation other than None produces one numeric variable. For
			// example, a signed attribute with 2 decimals gives a signed NUMERIC variable with 2
			// decimals.
			if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				Variable aggregationVariable = new Variable(varParts);
				aggregationVariable.Type = eDBType.NUMERIC;
				// Decimals and sign are copied from the attribute, so the aggregated value keeps
				// the column's numeric shape.
				aggregationVariable.Decimals = attribute.Decimals;
				aggregationVariable.Signed = attribute.Signed;

				// The thousand separator setting comes from the attribute's domain when it is
				// based on one, otherwise from the attribute itself.
				if (attribute.DomainBasedOn != null)
				{
					Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attribute.DomainBasedOn));
				}
				else
				{
					Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attribute));
				}

				// The length is the KB's MAX_NUMERIC_LEN value rather than the attribute's length.
				// This keeps an aggregate over many rows from being limited to the width of a
				// single row value.
				aggregationVariable.Length = Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

				yield return new FormVariable(aggregationVariable, "AggregationVariable");
			}
		}
	}
	#endregion

	#region [INodeIsVisibleProperty]

	public partial class AttributeNode : INodeIsVisibleProperty
	{
		#region [Methods]

		/// <summary>
		/// Gets the default value of the IsVisible of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the IsVisible</returns>
		public string GetDefaultIsVisible()
		{
			// Returns null for a hidden node, and for a node that is neither inside a WBPanelNode
			// nor inside a WBToolBarNode. A visible attribute placed only in a grid therefore gets
			// null.
			if (!Visible || (!IsInsideParentType<WBPanelNode>() && !IsInsideParentType<WBToolBarNode>()))
			{
				return null;
			}

			// Otherwise "true" is run through HandleIsVisiblePropertyDependingOnVisible, with a
			// flag set when this node is an AttributeMultiContentContainerNode.
			return this.HandleIsVisiblePropertyDependingOnVisible("true", this is AttributeMultiContentContainerNode);
		}
		#endregion
	}
	#endregion

	#region [INodeGetDefaultValue]

	public partial class AttributeNode : INodeGetDefaultValue
	{
		#region [Methods]

		/// <summary>
		/// Gets the default value of the CaptionPosition of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the CaptionPosition</returns>
		public string GetDefaultCaptionPosition()
		{
			// The check uses the CaptionPosition values that EnumGetValues reports for this
			// KBVersion, not the node's current value.
			if (EFG_Literal_CaptionPosition.EnumGetValues(this.KBVersion).Contains(CaptionPosition.NotForThisVersion))
			{
				// In any newly created instance, the default in 15 or above is Left. For instances before the upgrade this is overridden by a Default value stored in the 
				// properties asset because they imported the Default value of the feature from the KB
				return EFG_Literal_CaptionPosition.Left;
			}
			else
			{

				EFG_Literal_CaptionPosition captionPosition;

				// Panels and toolbars decide by input type; any other location takes the web
				// panel's default.
				if (IsInsideParentType<WBPanelNode>() || IsInsideParentType<WBToolBarNode>())
				{
					InputType_Enum controlType = GetInputType();

					// These input types, and multi-content containers, get NotApply instead of a
					// position. Example: a Check_box inside a WBPanelNode yields NotApply even
					// when the node's CaptionPosition is Left.
					if (
						(controlType == InputType_Enum.Radio_Option) || (controlType == InputType_Enum.Check_box) ||
						(controlType == InputType_Enum.Group_Box) || (controlType == InputType_Enum.Radio_button_group) || (controlType == InputType_Enum.Table) ||
						(controlType == InputType_Enum.Tab) || (controlType == InputType_Enum.Tab_page) || this is AttributeMultiContentContainerNode)

					{
						return EFG_Literal_CaptionPosition.NotApply;
					}
					else
					{
						// This branch returns the CaptionPosition property as it stands and skips
						// the GetDescription conversion used below.
						return CaptionPosition; // compute default to the knowledgebase setting.
					}
				}
				else
				{
					// The ancestor found as IWebPanelNode is cast to WebPanelNode for
					// GetCaptionPositionDefault.
					IWebPanelNode webPanelNode = this.GetParent<IWebPanelNode>();
					captionPosition = WBPanelNode.GetCaptionPositionDefault((WebPanelNode)webPanelNode);
				}
				// Only the non-panel branch reaches here; its enum result is turned into its
				// description string.
				return captionPosition.GetDescription();
			}
		}

		/// <summary>
		/// Gets the default value of the ValueLeft of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the ValueLeft</returns>
		public string GetDefaultValueLeft()
		{
			// Without a TransactionNode ancestor the grid helper applies, and it returns ValueLeft
			// unchanged.
			if (this.GetParent<TransactionNode>() == null)
				return this.GetDefaultValueLeftGrid();

			// The CaptionPosition default, obtained through GetDefaultValue, is parsed
			// case-insensitively into the enum, so it must be an enum member name such as "Left".
			// ATT.GetValueLeft then combines that position with the current ValueLeft and
			// IgnorePropagation.
			return ATT.GetValueLeft((EFG_Literal_CaptionPosition)System.Enum.Parse(typeof(EFG_Literal_CaptionPosition), (string)GetDefaultValue("CaptionPosition"), true), ValueLeft, IgnorePropagation);
		}

		/// <summary>
		/// Gets the default value of the ValueLeft of the 'Attribute' node
		/// for <see cref="InputType_Enum.Grid"/> types
		/// </summary>
		/// <returns>ValueLeft</returns>
		private string GetDefaultValueLeftGrid()
		{
			// In Grids the computations are done by Utilities_Grid_Attributes
			return ValueLeft;
		}

		/// <summary>
		/// Gets the default value of the ValueRight of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the ValueRight</returns>
		public string GetDefaultValueRight()
		{
			if (this.GetParent<TransactionNode>() == null)
				return this.GetDefaultValueRightGrid();

			// Mirrors GetDefaultValueLeft: the CaptionPosition default is parsed the same way and
			// combined with ValueRight by ATT.GetValueRight.
			return ATT.GetValueRight((EFG_Literal_CaptionPosition)System.Enum.Parse(typeof(EFG_Literal_CaptionPosition), (string)GetDefaultValue("CaptionPosition"), true), ValueRight, IgnorePropagation);
		}

		/// <summary>
		/// Gets the default value of the ValueRight of the 'Attribute' node
		/// for <see cref="InputType_Enum.Grid"/> types
		/// </summary>
		/// <returns>ValueRight</returns>
		private string GetDefaultValueRightGrid()
		{
			// In Grids the computations are done by Utilities_Grid_Attributes
			return ValueRight;
		}

		/// <summary>
		/// Gets the default value of the Caption of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the Caption</returns>
		public string GetDefaultCaption()
		{
			// A non-empty Description wins. With no description, the raw attribute Name becomes
			// the caption without humanizing, unlike the checkbox label below.
			if (!String.IsNullOrEmpty(Attribute.Description))
				return Attribute.Description;
			else return Attribute.Name;
		}

		/// <summary>
		/// Gets the default value of the CheckboxLabel of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the CheckboxLabel</returns>
		public string GetDefaultCheckboxLabel()
		{

			if (!String.IsNullOrEmpty(Attribute.Description))
				return Attribute.Description;
			else
			{
				// The fallback label is the attribute name passed through HumanizeText instead of
				// the plain Name used by GetDefaultCaption.
				string newCaption = base.Attribute.Name.HumanizeText();
				return newCaption;
			}
		}

		/// <summary>
		/// Gets the default value of the MinimumLength of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the MinimumLength</returns>
		public string GetDefaultMinimumLength()
		{
			// The attribute's length is returned as a string, so a length of 20 gives "20". "0" is
			// returned when no attribute is bound.
			if (Attribute != null)
				return "" + Attribute.Length;
			else
				return "0";
		}

		/// <summary>
		/// Gets the default value of the EditFormat of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the EditFormat</returns>
		public string GetDefaultEditFormat()
		{
			// Only Edit inputs bound to an attribute get a format. EMAIL maps to Email and URL
			// maps to URL; every other type or input type falls through to null.
			if (InputType == InputType_Enum.Edit && this.Attribute != null)
			{
				eDBType type = this.Attribute.Type;
				if (type == eDBType.EMAIL)
					return Literal_Format.Email;
				else if (type == eDBType.URL)
					return Literal_Format.URL;
			}

			return null;
		}

		/// <summary>
		/// Gets the default value of the ImageResourceUrl of the 'Attribute' node
		/// </summary>
		/// <returns>Default value of the ImageResourceUrl</returns>
		public string GetDefaultImageResourceUrl()
		{
			// The ImageResourceType default is parsed case-insensitively into
			// EFG_Literal_ImageResourceType. ATT.GetImageResourceUrl then resolves the URL from
			// that type, the current ImageResourceUrl and IgnorePropagation.
			EFG_Literal_ImageResourceType imageType = (EFG_Literal_ImageResourceType)System.Enum.Parse(typeof(EFG_Literal_ImageResourceType), (string)GetDefaultValue("ImageResourceType"), true);
			return ATT.GetImageResourceUrl(imageType, ImageResourceUrl, IgnorePropagation); ;
		}
		#endregion
	}
	#endregion

	#region [IGetAvailableConditionalColumnClasses]

	public partial class AttributeNode : IGetAvailableConditionalColumnClasses
	{
		#region [method]
		/// <summary>
		/// Yields classes only for the grid column cell control and the grid column header control,
		/// and only when the node sits in a grid with a non-empty class list. Every other control
		/// name yields nothing.
		/// </summary>
		public IEnumerable<string> GetAvailableConditionalClasses(ControlDefAttribute controlAttribute)
		{
			//  It doesn't take into account the literals, since the conditional classes are not translatable properties
			if (controlAttribute.Name != ColumnConditionalClassDefinitions.GridColumnConditionalClassControlName &&
				controlAttribute.Name != ColumnConditionalClassDefinitions.GridColumnHeaderConditionalClassControlName)
			{
				yield break;
			}

			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode == null)
			{
				yield break;
			}

			// The cell control reads the grid's CellConditionalClasses; the header control reads
			// ColumnHeaderConditionalClasses.
			string conditionalClassesString = controlAttribute.Name == ColumnConditionalClassDefinitions.GridColumnConditionalClassControlName ?
			gridNode.CellConditionalClasses :
			gridNode.ColumnHeaderConditionalClasses;

			if (string.IsNullOrEmpty(conditionalClassesString))
			{
				yield break;
			}

			// ConditionalClassEditor.GetSetValues splits the stored string into the individual
			// class names, which are yielded in its order.
			foreach (string conditionalClass in ConditionalClassEditor.GetSetValues(conditionalClassesString))
			{
				yield return conditionalClass;
			}
		}
		#endregion
	}
	#endregion

	#region [IGetCommands]   

	public partial class AttributeNode : IGetCommands
	{

		/// <summary>
		/// The category argument is ignored. Outside a grid nothing is yielded; inside one, each of
		/// the three commands is offered only when its order or filter is not already present, so
		/// between zero and three commands come back.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands(string category)
		{
			if (this.IsInsideParentType<BaseGridNode>())
			{
				// The add-order command is offered only when the column title does not already
				// generate ordering for this attribute.
				if (this.ShouldGenerateOrderOnColumnTitle() == false)
				{
					yield return new AddOrderFromAttributeCommand();
				}

				// A filter in the detailed section for this attribute suppresses the add-filter
				// command.
				if (DetailedSectionFilterExistsForAttribute() == false)
				{
					yield return new AddFilterFromAttributeCommand();
				}

				// An existing column filter for this attribute suppresses the add-column-filter
				// command.
				if (ColumnFilterExistsForAttribute() == false)
				{
					yield return new AddColumnFilterFromAttributeCommand();
				}
			}

			yield break;
		}
	}
	#endregion
}
