/*
 * Declares the form variables that a node needs when it puts a structured data type variable on a
 * generated web form. The attributes link each control and variable role to a name pattern built
 * from the node's InternalName. Variables creates new Variable objects in the given part and tags
 * each with one of the four variable roles declared there. The method is a lazy iterator, so its
 * conditions are read only when a caller enumerates the result, and each enumeration creates fresh
 * Variable objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Web;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Views.Forms.Teemdocs;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Classes.Base.Web.LayoutProviders;
using Jalnora.SELDAZO.ObjectDesigner.Classes.Base.Web.Pages;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Web.Views;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.FFPanel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Headers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Headers.Computed;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The four VariableDef role strings are the same strings Variables passes as the second
	// FormVariable argument; for example, RowSelectionVariable is declared with the pattern
	// S_{InternalName}.
	[ControlDef("Label", ControlType_Enum.Web, ControlVisibilityType_Enum.None, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.None, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.None, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Web, ControlVisibilityType_Enum.None, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Variable", ControlType_Enum.Web, ControlVisibilityType_Enum.None, "SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.None, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.None, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.None, "Table_Container_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.None, "GridKey_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Web, ControlVisibilityType_Enum.None, "{InternalName}_var_LeftText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.None, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Web, ControlVisibilityType_Enum.None, "{InternalName}_var_RightText", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Yields zero to four variables in a fixed order: visibility flag, grid key, row
		// selection, selection summary. Each check stands alone, so any mix of them can appear
		// together.
		public IEnumerable<FormVariable> Variables(VariablesPart varParts)
		{
			// Both conditions must hold; a node that is not Visible gets no visibility variable,
			// whatever NeedsIsVisibleVariable returns.
			if (Visible && NeedsIsVisibleVariable())
			{
				var isVisibleVar = new Variable(varParts);
				// Only a true/false flag is stored here, so it is typed Boolean, unlike the other
				// three variables, which take their type from the SDT item.
				isVisibleVar.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleVar, "IsVisibleSDTVariable");
			}
			if (SelectedKey && NeedShowGridKey)
			{
				var kv = new Variable(varParts);
				// Shapes the key variable from the node's SDT item, so the grid key holds the same
				// kind of value as the item.
				DefineVariableBasedOnSDTITem(kv);
				yield return new FormVariable(kv, "GridKeySDT");
			}
			if (GenerateRowSelectionVariable)
			{
				var svar = new Variable(varParts);
				DefineVariableBasedOnSDTITem(svar);
				yield return new FormVariable(svar, "RowSelectionVariable");
			}
			// A null result means no grid parent was found; the null check then skips the summary
			// variable and also avoids calling NeedsSelectionSummary on null.
			var gridNode = GetParent<BaseGridNode>();
			// The grid decides whether a summary is needed and is passed this node as the column
			// in question.
			if (gridNode != null && gridNode.NeedsSelectionSummary(this))
			{
				var svar = new Variable(varParts);
				DefineVariableBasedOnSDTITem(svar);
				yield return new FormVariable(svar, "SelectionSummaryVariable");
			}
		}
	}
}
