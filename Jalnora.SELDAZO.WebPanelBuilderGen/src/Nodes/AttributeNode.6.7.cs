/*
 * Declares the Attribute designer node as a partial class that adds no members here, so its whole
 * content is metadata. The attributes above the class describe how the node appears in the
 * designer and which variables, HTML controls and icons belong to it. The interface list commits
 * the class to a set of contracts: web form generation, variable generation, grid item, data item,
 * visibility, default value, no-skip, commands and column customization. Every variable and
 * control name is a template containing {InternalName}, which ties each named item to one node
 * instance.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Context;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Text;
using Artech.Core.UI.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Keys;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGeneratorHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.WebPanelCommonGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGeneratorHelpers.WebPanelControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.Common.Report;
using SELDAZO.Packages.Editors.UI.Controls.Wizard.Families;
using Jalnora.SELDAZO.Common.DialogBoxes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.CommonGeneratorHelpers;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGeneratorHelpers.WebPanelControls.Bootstrap4;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The node is registered under the name Attribute, with its internal name shown but read-only.
	// Its caption comes from the Attribute property, and NoSkip, Visible and Required are listed
	// as its image properties, which fits the InvisibleAttribute and NoSkipAttribute icons
	// declared below. For a node whose internal name is Price, the templates would give names such
	// as IsVisible_Price, S_Price, Price_var_LeftText and TextBlock_var_Required_Price. Editing a
	// template therefore renames that item for every Attribute node.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ProgrammerDeclared, "IsVisible_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "{InternalName}_att_ContextHelpImage", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.ProgrammerDeclared, "Aggregation_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.ProgrammerDeclared, "GridKey_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("LeftText", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "TextBlock_var_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ProgrammerDeclared, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ProgrammerDeclared, "S_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.HTMLElement, ControlVisibilityType_Enum.Standard, "Table_Container_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem, ICustomizableColumn
	{
	}
}
