/*
 * Describes a designer node for an SDT variable. Its class attributes declare the controls and
 * public variables it owns, each with a name template in which {InternalName} is replaced. Its
 * methods report which conditional column classes it accepts and which form variables it
 * contributes. The keys yielded by GetVariableParts ("IsVisibleSDTVariable", "GridKeySDT",
 * "RowSelectionVariable", "SelectionSummaryVariable") match the keys declared in the VariableDef
 * attributes, so renaming one side without the other breaks that link. Both methods are lazy
 * iterators, so their conditions are read only when a caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.Core.Packages.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UI.CSharpExpressionEditor;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.UI;
using Jalnora.Common.UI.Controls.Grids;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Serialization;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.Architecture.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Events;
using Jalnora.Architecture.Common.Objects;
using System.IO.Compression;
using SELDAZO.Packages.Editors.UI;
using Jalnora.Packages.Genexus.ObjectModel;
using Jalnora.SELDAZO.ObjectModel;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Services;
using Jalnora.Core.UI.ServiceWindow;
using Jalnora.SELDAZO.Common.Parts.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Core.Helpers;
using Jalnora.Genexus.Common.Types;
using Jalnora.Udm.Framework.Structures;
using Jalnora.Udm.Framework.Services;
using Jalnora.Genexus.Common.Interfaces;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The NodeDefinition takes its caption from the SDT:Field property and hides the internal
	// name. The ControlDef and VariableDef entries below give each control or variable a key and a
	// name template; for an internal name of Price, the Variable control becomes SDTVar_Price.
	[NodeDefinition( "SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		CaptionProperties = "SDT:Field", InternalNameVisible = false, InternalNameDescription = "Name" )]
	[ControlDef ("RunTimeSelectorTextBlock",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}")]
		[ControlDef ("TableContainer",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}")]
		[ControlDef ("Label",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}")]
		[ControlDef ("Variable",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}")]
		[ControlDef ("LeftText",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText")]
		[ControlDef ("ContextHelpImage",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage")]
		[ControlDef ("RightText",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText")]
		[ControlDef ("RequiredTextBlock",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}")]
		[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PublicVariable, "S_{InternalName}")]
		[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PublicVariable, "IsVisibleSDTVar_{InternalName}")]
		[ControlDef ("GridSettingsContainer",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer")]
		[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PublicVariable, "SelectionSummary_{InternalName}")]
		[ControlDef ("ColumnsFilterSection",ControlType_Enum.TableCell,ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection")]	
		[VariableDef("GridKeySDT", VariableVisibilityType_Enum.PublicVariable, "GridKey_{InternalName}")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, CommonGenerationHelpers.ICustomizableColumn
	{
		// Yields ControlInfoNode in every case and adds PopOverNode only when the node is
		// Readonly, so a read-only node offers two classes and an editable one offers one.
		public IEnumerable<Type> GetAvailableConditionalColumnClasses()  {
			yield return typeof(ControlInfoNode);
			if (this.Readonly)
				yield return typeof(PopOverNode);
		}
		// Checks run in a fixed order and each match yields a new Variable on varParts. For
		// example, with Visible, NeedsIsVisibleVariable and GenerateRowSelectionVariable true,
		// SelectedKey false and no grid, the result is IsVisibleSDTVariable then
		// RowSelectionVariable.
		IEnumerable<FormVariable> IWebFormGenerator.GetVariableParts(VariablesPart varParts)
		{
			// The Boolean visibility variable is produced only when the node is visible and
			// NeedsIsVisibleVariable also agrees; a hidden node gets none.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable variable = new Variable(varParts);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "IsVisibleSDTVariable");
			}
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable variable = new Variable(varParts);
				// The key, row-selection and summary variables are all typed through
				// DefineVariableBasedOnSDTITem, so they share whatever type that helper assigns.
				DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "GridKeySDT");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable variable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "RowSelectionVariable");
			}
			// A null grid skips the summary variable; otherwise it is added only when the grid
			// reports this node as part of its summary.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable variable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable(variable, "SelectionSummaryVariable");
			}
		}
	}
}
