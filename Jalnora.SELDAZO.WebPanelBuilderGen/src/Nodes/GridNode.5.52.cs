/*
 * Defines a grid designer node whose attributes declare an order-by control, a column-selection
 * control, their events and subroutines, and three order variables, each named from a template
 * that includes the node's internal name. GetVariableColumns walks the node's panel parts and
 * lazily yields the grid variables meant for the selected grid. GetDesignerVariables extends the
 * base variable set with the order variables when the order-by control is to be generated.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helper;
using LanviRa.Utils.Types;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Loader;
using Artech.Common.Helpers.Structures;
using LanviRa.Utils.Code;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Code;
using Artech.Common.Helpers.Strings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.DesignerElement;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.DataStore;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using LanviRa.Utils.Linq;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("OrderByUC", ControlType_Enum.OnServer, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.OnServer, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("SelectColumns", ControlType_Enum.OnServer, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]

	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.OnServer, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.InternalSub, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.OnServer, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.InternalSub, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Lazily yields, across all panel parts in order, each variable that is a selected key or
		// is marked to show in the selected grid; a variable meeting both tests is yielded once.
		public IEnumerable<IGridVariableNode> GetVariableColumns()
		{
			foreach (WpPanelPart item in GetPanelParts())
			{
				// Parts without a variable list are skipped, so they do not stop the enumeration.
				if (item.PanelVariables != null)
				{
					foreach (IGridVariableNode variable in item.PanelVariables)
					{
						if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
							yield return variable;
					}
				}
			}
		}
		// Base variables come first, unchanged, and the order variables are appended only when the
		// order-by control is generated, so callers see either the base set alone or the base set
		// plus three.
		public IEnumerable<FormVariable> GetDesignerVariables(string varPart)
		{
			foreach (FormVariable baseVariable in GetBaseDesignerVariables(varPart))
				yield return baseVariable;

			if (this.ShouldGenerateOrderByUserControl())
			{
				// Each variable is built fresh from varPart before its type is set, so the three
				// FormVariables do not share one Variable instance.
				Variable EGC = new Variable(varPart);
				EGC.Type = eDBType.VARCHAR;
				FormVariable fv;
				fv = new FormVariable(EGC, "SelectedOrderBy");
				yield return fv;

				EGC = new Variable(varPart);
				// GridOrders gets the collection type, and GridOrder below gets its item type, so
				// a single entry of the list fits in GridOrder.
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", EGC);
				fv = new FormVariable(EGC, "GridOrders");
				yield return fv;

				EGC = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", EGC);
				fv = new FormVariable(EGC, "GridOrder");
				yield return fv;
			}
		}

	}
}
