/*
 * Declares the SDT variable node and produces the generated body of its "SetValues" server
 * routine. The class attributes bind keys such as "Variable" or "K2BDynamicComboValues" to name
 * templates, and the Get*Name calls in this class look up names by those keys. The routine
 * generator reads the ControlInfoNode child, resolves its attribute, data provider and domain
 * references against the KB model, and then hands the result to a helper chosen by the configured
 * data source: table attributes, a data provider or an enumerated domain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template contains `{InternalName}`, so each generated name is tied to this node's
	// internal name. The first argument is the key that the code looks names up by.
	[ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "SDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.OnlyInWebCode, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.OnlyInWebCode, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.OnlyInWebCode, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "{InternalName}_var_LeftText", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.OnlyInWebCode, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.GenerateToolsMethod, MethodVisibilityType_Enum.OnlyInWebCode, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.OnlyInWebCode, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.GenerateServerMethod, MethodVisibilityType_Enum.OnlyInWebCode, "'{InternalName}_SetValues'", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.OnlyInWebCode, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.OnlyInWebCode, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.OnlyInWebCode, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInWebCode, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region LanviRaDynamicCombo Control
		// Returns null unless the control is a dynamic combo or a toggle. Otherwise it returns the
		// text the chosen helper wrote. If DataSource matches none of the three handled values,
		// the result is an empty string rather than null.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			ControlInfoNode controlInfo;
			ControlDataSourceFrom_Enum datasourceControl;
			IEnumerable<string> idValues;
			Jalnora.Genexus.Common.Objects.Attribute atIDAttr,
																												descrAttr,
																												atCategoryAttr,
																												imageAttr,
																												filterAttr,
																												tooltipTextAttr;
			DataProvider source;
			string variableName,
						 sourceDpItem,
						 categoryValue,
						 dynamicComboValues,
						 dynamicComboValue;
			string dpParameters,
							idProperty,
							descProperty,
							categoryProperty,
							tooltipProperty,
							imageProperty;
			bool addEmptyElement;
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				controlInfo = GetChildByType<ControlInfoNode>();
				datasourceControl = controlInfo.DataSource;
				// Each reference is optional. `?.` gives null when a reference is unset, and `as`
				// gives null when the resolved object is not an Attribute, so the Table helper can
				// receive nulls for any of the six attributes.
				atIDAttr = controlInfo.AtIDAttribute?.GetAttribute(GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;
				descrAttr = controlInfo.AtDescriptionAttribute?.GetAttribute(GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;
				atCategoryAttr = controlInfo.AtCategoryAttribute?.GetAttribute(GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;
				imageAttr = controlInfo.DataSourceTableGXImage?.GetAttribute(GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;
				filterAttr = controlInfo.AtFilterAttribute?.GetAttribute(GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;
				tooltipTextAttr = controlInfo.AtTooltipAttribute?.GetAttribute(GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;

				// Example: "1; 2;;3 " becomes ["1","2","3"]. A missing Values property or a null
				// value gives an empty sequence. The split runs here, but trimming and filtering
				// are deferred until the helper enumerates the result.
				idValues = controlInfo.Values?.Value?.Split(';')
					.Select(v => v.Trim())
					.Where(v => !string.IsNullOrEmpty(v)) ?? Enumerable.Empty<string>();
				// Read for every branch but passed only to the Table helper.
				addEmptyElement = controlInfo.EmptyItem;

				dynamicComboValues = (string)GetVariableName("K2BDynamicComboValues");
				categoryValue = (string)GetVariableName("K2BDynamicComboCategoryValue");
				dynamicComboValue = (string)GetVariableName("K2BDynamicComboValue");
				variableName = (string)GetControlName("Variable");

				// The provider, its parameters and the property names are used only by the
				// DataProvider branch. The source is null when the reference is unset or does not
				// resolve to a DataProvider.
				source = controlInfo.DataProvider?.GetObject(GetKBModel()) as DataProvider;
				dpParameters = controlInfo.DataProviderParameters?.Value;
				sourceDpItem = (string)GetVariableName("K2BDynamicComboSourceDPItem");
				idProperty = (string)controlInfo.DataProviderIDProperty;
				descProperty = (string)controlInfo.DataProviderDescriptionProperty;
				categoryProperty = (string)controlInfo.DataProviderCategoryProperty;
				tooltipProperty = (string)controlInfo.DataProviderTooltipProperty;
				imageProperty = (string)controlInfo.DataProviderImageProperty;

				// A direct cast, so it throws InvalidCastException if GetKBModel returns a
				// different model type.
				Jalnora.Architecture.Common.Objects.KBModel model = (Jalnora.Architecture.Common.Objects.KBModel)GetKBModel();
				var sb = new StringBuilder();
				// Table and DataProvider sources are written without further checks. Domain must
				// pass the enumerated-domain test below.
				if (datasourceControl == ControlDataSourceFrom_Enum.Table)
				{
					LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb, controlInfo.GetLanviRaControlType(),
						atIDAttr, descrAttr, atCategoryAttr, imageAttr, filterAttr, tooltipTextAttr,
						idValues, addEmptyElement, dynamicComboValues, categoryValue, dynamicComboValue, variableName, controlInfo.IsAddEnabled, controlInfo.AllowedAddForm, controlInfo.AddItemParameters);
				}
				else if (datasourceControl == ControlDataSourceFrom_Enum.DataProvider)
				{
					BasicControlsHelper.GenerateSetValuesSubRoutineForDataProviderDatasource(sb, dynamicComboValues, dynamicComboValue, variableName, source, dpParameters, sourceDpItem,
						idProperty, descProperty, categoryProperty, tooltipProperty, imageProperty, model);
				}
				else if (datasourceControl == ControlDataSourceFrom_Enum.Domain)
				{
					Domain codedDomain;
					// Uses the variable's TypeInfo to find the enumerated domain. A variable not
					// based on one makes the whole generation fail with a
					// WebPanelDesignerException instead of emitting partial code.
					if (EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out codedDomain))
					{
						// The name for the "DomainElement" key is passed to the domain helper as
						// its description variable.
						string description = (string)GetVariableName("DomainElement");
						BasicControlsHelper.GenerateSetValuesSubRoutineForDomainDatasource(sb, dynamicComboValues, dynamicComboValue, variableName, description, codedDomain, model);
					}
					else
						throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
				}
				// The builder holds only what the selected helper appended.
				return sb.ToString();
			}
			return null;
		}
		#endregion LanviRaDynamicCombo Control
	}
}
