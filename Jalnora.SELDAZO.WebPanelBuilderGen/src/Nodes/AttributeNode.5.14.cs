/*
 * Declares AttributeNode, a designer node built on BaseDesignerNode, wholly through attributes and
 * its base and interface list, with no members in its own body. The attributes register the node
 * under the name "Attribute", add two extra icons, and declare fourteen optional controls and
 * variables, each with a name pattern built around the {InternalName} placeholder. The interface
 * list covers web form and variable generation, grid items and columns, visibility, default
 * values, commands and no-skip handling, so code that works through any of those interfaces can
 * take this node. The using directives bring those attribute and interface types into scope.
 */
using System;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Diagnostics.Diagnostics;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Helpers.Reorg;
using Jalnora.Architecture.Common.Interfaces;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Actions;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Common.Strings;
using Jalnora.Common.Util;
using Jalnora.Core;
using Jalnora.Genexus;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeModel;
using Jalnora.Genexus.Common.Core;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Types;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Architecture;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Udm.Framework.Models;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.MasterPages;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Library.Attributes;
using Jalnora.SELDAZO.Common.Library.Directive;
using Jalnora.SELDAZO.Common.Library.Parsers;
using Jalnora.SELDAZO.Common.Library.SDTProperties;
using Jalnora.SELDAZO.Common.Layouts;
using Jalnora.SELDAZO.Common.License;
using Jalnora.SELDAZO.Common.Migration;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Sources.Properties;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls.Properties;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls.Properties.CSS;
using Jalnora.Common;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls;
using Jalnora.Core.UI;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Sources;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as "Attribute" with its icon taken from the Icons resource type; the
	// internal name is shown but read-only, the caption comes from the "Attribute" property, and
	// ImageProperties lists NoSkip, Visible and Required. Two IconDef entries add the
	// InvisibleAttribute and NoSkipAttribute images. The nine ControlDef entries are all
	// WAVariable controls, and they and the five VariableDef entries are all Optional and all end
	// with true. The placeholder can sit at either end of a pattern: the Label control uses
	// "TextBlock_var_{InternalName}", while RightText uses "{InternalName}_var_RightText".
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("Label", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "TextBlock_var_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Optional, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Optional, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Optional, "SelectionSummary_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Optional, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Optional, "IsVisible_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "{InternalName}_var_LeftText", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WAVariable, ControlVisibilityType_Enum.Optional, "RunTimeSelection_TextBlock_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
	}
}
