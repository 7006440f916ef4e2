/*
 * Writes client-side setup code for three extended controls (a color option picker, a numeric
 * slider and an image region selector) into a part's source. Each static helper reads that
 * control's settings from a ControlInfoNode. It passes them, with the node's control name, to the
 * matching append method of the extended-controls helper and reports success as a boolean. Any
 * exception thrown while appending is swallowed and turned into false, so callers learn of failure
 * only through the result. Only the image region selector helper moves the insert position to the
 * end of the source first; the other two write wherever the position already stands.
 */
using System;
using Jalnora.Architecture.Common.Classes;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Framework;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Reports;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Framework.Metadata;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the node's designer metadata: its definition, invisible variables and controls
	// whose name patterns embed the {InternalName} placeholder, and two icons.
	[NodeDefinition("Attribute", false, "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required",
		InternalNameReadonly = true,
		InternalNameVisible = true,
		CaptionProperties = "Attribute")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Invisible, "S_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Invisible, "Aggregation_{InternalName}", true)]
	[VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Invisible, "Aggregations_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Invisible, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Invisible, "IsVisible_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Invisible, "SelectionSummary_{InternalName}", true)]
	[IconDef("NoSkipAtt")]
	[ControlDef("Label", ControlType_Enum.N, ControlVisibilityType_Enum.Invisible, "TextBlock_var_{InternalName}", true)]
	[IconDef("InvisibleAtt")]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Appends the color option picker setup for the node's control, linked to the node's data
		// provider and its parameters, and returns false instead of throwing if appending fails.
		static bool TryGenerateSharedPart2(Part sourcePart, ControlInfoNode node, WbpMetadata wbpMetadata)
		{
			// Both values are read before the try block, so an exception from these property
			// getters propagates rather than becoming false.
			var linkedDP = node.ColorOptionPickerDataprovider;
			var linkedDPParameters = node.ColorOptionPickerDataproviderParameters;
			try
			{
				LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(sourcePart.Source, node.GetControlName(), linkedDP, linkedDPParameters);
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}
		// Appends numeric slider setup from the node's minimum, maximum and step, plus the
		// visibility and read-only flags of the slider's number display.
		static bool TryGenerateSharedPart3(Part sourcePart, ControlInfoNode node, WbpMetadata wbpMetadata)
		{
			// As in the color picker helper, these reads happen outside the try, so only failures
			// inside the append call yield false.
			var ControlMinValue = node.NumericControlTypeMinValue;
			var ControlMaxValue = node.NumericControlTypeMaxValue;
			var ControlStep = node.NumericControlTypeStep;
			var ControlNumberVisible = node.NumericSliderNumberVisible;
			var ControlNumberReadonly = node.NumericSliderNumberReadonly;
			try
			{
				LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(sourcePart.Source, node.GetControlName(), ControlMinValue, ControlMaxValue, ControlStep, ControlNumberVisible, ControlNumberReadonly);
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}
		// Appends image region selector setup after moving the insert position to the end of the
		// part's source, so the new code follows the existing content.
		static bool TryGenerateSharedPart(Part sourcePart, ControlInfoNode node, WbpMetadata wbpMetadata)
		{
			// The other two helpers never set the position, so their code goes wherever it was
			// left; after this helper runs it stays at the end unless something moves it.
			sourcePart.Source.SetInsertPosition(InsertPosition.End);

			var linkedImage = node.ImageRegionsDefinitionDataprovider;
			// Only the Data member of these parameters is passed on, while the color picker helper
			// passes its parameters object whole.
			var linkedImageParameters = node.ImageRegionsDefinitionDataproviderParameters;

			try
			{
				// Data is read inside the try, so if linkedImageParameters is null the resulting
				// exception is caught and the method returns false.
				LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(sourcePart.Source, node.GetControlName(), linkedImage, linkedImageParameters.Data);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
