/*
 * Builds the hidden form variables an attribute node needs, as a lazily evaluated sequence of
 * FormVariable objects. Each one is tagged with the key of a VariableDef declared on the class.
 * The checks run in a fixed order: grid key, visibility flag and row selection first, then the
 * selection summary and the aggregation pair, which both need a BaseGridNode ancestor. The
 * aggregation variable is numeric, takes its sign and decimals from the attribute and its
 * formatting from the attribute's domain when there is one. Its length comes from the knowledge
 * base's MAX_NUMERIC_LEN property.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The second argument of each VariableDef below is the key that GetVariables passes to
	// FormVariable, so a new variable needs both a definition here and a matching yield there.
	[NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("InvisibleAtt")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText")]
	[ControlDef("LeftText", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText")]
	[ControlDef("TableContainer", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}")]
	[ControlDef("ContextHelpImage", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "{InternalName}_att_ContextHelpImage")]
	[ControlDef("Label", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer")]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.FormASPX, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection")]
	[IconDef("NoSkipAtt")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}")]
	[VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Hidden, "Aggregations_{InternalName}")]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}")]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}")]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, 
		INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.Report.IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Implementation of IVariablesGenerator

		// This is an iterator, so nothing runs until the caller enumerates it, and each condition
		// is evaluated at that time. Every variable is built from the same varPart.
		IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> IVariablesGenerator.GetVariables(string varPart)
		{
			AttributeNode node = this;

			// The grid key is emitted only when the node is a selected key and the grid key must
			// be shown; it is typed by basing it on the node's attribute.
			if (node.SelectedKey && node.NeedShowGridKey)
			{
				Variable var = new Variable(varPart)
				{
					AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute,
				};

				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "GridKey");
			}

			if (node.Visible && node.NeedsIsVisibleVariable())
			{
				// The visibility flag is a plain boolean with an empty description and no base
				// attribute.
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;
				variable.Description = string.Empty;

				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IsVisibleVariable");
			}

			if(node.GenerateRowSelectionVariable)
			{
				Variable variable = new Variable(varPart)
				{
					AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute,
				};
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "RowSelectionVariable");
			}

			// With no grid ancestor, enumeration ends here, so a node outside a grid yields at
			// most the first three variables.
			BaseGridNode gridNode = node.GetParent<BaseGridNode>();
			if (gridNode == null)
				yield break;

			if (gridNode.ContainsGridItemInSummary(node))
			{
				Variable varSelectionSummary = new Variable(varPart)
				{
					AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute,
				};
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varSelectionSummary, "SelectionSummaryVariable");
			}

			// The enum's default value means no aggregation, so neither aggregation variable is
			// produced.
			if (node.IncludeAggregation == default(IncludeAggregation_Enum))
				yield break;

			Jalnora.Genexus.Common.Objects.Attribute att  = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

			Variable aggregationVariable = new Variable(varPart)
			{
				Type = eDBType.NUMERIC,
				Decimals = att.Decimals,
				Signed = att.Signed
			};

			// Display formatting is read from the domain when the attribute is based on one,
			// otherwise from the attribute itself.
			IPropertyBag domainPropertyBag;
			if (att.DomainBasedOn == null)
				domainPropertyBag = att;
			else
				domainPropertyBag = (IPropertyBag)att.DomainBasedOn;

			ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(domainPropertyBag));
			ATT.SetLeftFill(aggregationVariable, ATT.GetLeftFill(domainPropertyBag));
			// The prefix is copied only when it is non-empty, so an empty prefix leaves the
			// variable's own value unchanged.
			if (!string.IsNullOrEmpty(ATT.GetPrefix(domainPropertyBag)))
				ATT.SetPrefix(aggregationVariable, ATT.GetPrefix(domainPropertyBag));

			PropertiesObject genProp = (PropertiesObject)node.Model.KB.Properties;
			// The length is set to the knowledge base's maximum numeric length instead of the
			// attribute's own length.
			aggregationVariable.Length = genProp.GetPropertyValue<int>("MAX_NUMERIC_LEN");
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(aggregationVariable, "AggregationVariable");

			Variable collectionVariable = new Variable(varPart);
			// The collection's element type is parsed from the named structured type; the
			// IsCollection flag is set only afterwards, so it is not part of the parsed type.
			Jalnora.Genexus.Common.Types.DataType.ParseInto(node.FormDesignerPart.Model, "K2BT_ExtendedGridMetadata.Column.Aggregation", collectionVariable);
			collectionVariable.IsCollection = true;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(collectionVariable, "AggregationsCollectionVariable");
		}

		#endregion Implementation of IVariablesGenerator
	}
}
