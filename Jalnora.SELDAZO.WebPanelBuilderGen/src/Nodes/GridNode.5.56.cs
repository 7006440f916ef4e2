/*
 * Describes a grid node for the web panel builder: its attributes declare the events, subroutines,
 * controls and variables tied to the grid, each named by a template holding {InternalName}.
 * GenerateVariables yields the base class's variables and then, when the order-by user control
 * applies, three more: a varchar for the selected order, a collection typed from the model's
 * SELDAZOGridOrders, and one item of that collection. SelectedColumns lists the selected key
 * columns and then the columns shown in the selected grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Guid;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types; 
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Node declaration
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	#endregion
	//Generic method for Hide/Show columns of grid
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DoNotGenerate, "'E_HideShowColumns({InternalName})'", true)]
	//Generic method for Grid OnLineActivate trigger
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineIfRelatedImplementationIsGenerated, "'U_OnLineActivate({InternalName})'", true)]
	//SelectColumns control
	[ControlDef("SelectColumns", ControlType_Enum.Event, ControlVisibilityType_Enum.DoNotGenerate, "SELDAZOSelectColumns{InternalName}", false)]
	//OrderByUC event fired when the order by selection changes
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.DoNotGenerate, "OrderByUC_{InternalName}.OrderByChanged", true)]
	//SelectColumns method
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.DoNotGenerate, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.DoNotGenerate, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.DoNotGenerate, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DoNotGenerate, "{InternalName}.OnLineActivate", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Event, ControlVisibilityType_Enum.DoNotGenerate, "OrderByUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.DoNotGenerate, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Runs lazily as an iterator, so ShouldGenerateOrderByUserControl is checked only when the
		// sequence is enumerated, after every base variable has been yielded.
		public override IEnumerable<FormVariable> GenerateVariables(string varPart)
		{
			foreach (FormVariable baseVariable in base.GenerateVariables(varPart))
				yield return baseVariable;

			// When this is false, only the base variables come out; when true, exactly three more
			// follow in a fixed order.
			if (ShouldGenerateOrderByUserControl())
			{
					// Each variable is a new instance built from varPart, so setting the type of
					// one never touches a variable already yielded.
					var variable = new Jalnora.Genexus.Common.Variable(varPart);
					variable.Type = eDBType.VARCHAR;
		    			// The second argument matches the name of a VariableDef on this class,
		    			// here "SelectedOrderBy".
		    			yield return new FormVariable(variable, "SelectedOrderBy");

					variable = new Jalnora.Genexus.Common.Variable(varPart);
					// The type comes from the model's SELDAZOGridOrders collection, so that type
					// must exist in the model for the variable to get its type.
					DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders", variable);
					yield return new FormVariable(variable, "GridOrders");

					variable = new Jalnora.Genexus.Common.Variable(varPart);
					// The dotted path names the item type inside the SELDAZOGridOrders collection,
					// so GridOrder holds a single entry of what GridOrders holds.
					DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", variable);
					yield return new FormVariable(variable, "GridOrder");
			}
		}

        /// <summary>
        /// Selected key columns followed by the columns shown in the selected grid
        /// </summary>
        public IEnumerable<IGridVariableNode> SelectedColumns
        {
            get
            {
                // Only variables that are IGridItem and report a selected key enter the first
                // part. Concat keeps duplicates, so a key column that is also shown in the
                // selected grid appears twice. The query is rebuilt on every get and reads
                // Variables only when enumerated.
                return this.Variables.Where(v => v is IGridItem && ((IGridItem)v).IsSelectedKey()).Concat(
                       this.Variables.Where(v => v.ShouldShowInSelectedGrid()));
            }
        }
	}
}
