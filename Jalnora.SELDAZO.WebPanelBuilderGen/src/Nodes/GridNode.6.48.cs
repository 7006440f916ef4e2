/*
 * Supplies the form variables a grid node needs for code generation and exposes the node's export
 * generator as a child object to generate. Variables come from a lazy sequence: the base node's
 * variables first, then up to three conditional groups, each gated by a check on this node. Each
 * variable is paired with a key such as "SelectedOrderBy", and every key used here also appears in
 * a VariableDef attribute on the class. Those attributes bind the keys to generated names built
 * from InternalName.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.MultipleSelection;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataSelector;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Build;
using Jalnora.SELDAZO.Common.Properties.Painters;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Grids;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Data.Security;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UserInterface.Menus;
using Jalnora.SELDAZO.ObjectDesigner.UserInterface.GridConfiguration;
using Jalnora.SELDAZO.Common.Data.EntityDescriptor;
using Jalnora.SELDAZO.Common.Report;
using System.Drawing.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Proxy;
using Jalnora.SELDAZO.WebPanelBuilderGen.ClassMode;
using LanviRa.Utils.FileManagement;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates embed {InternalName}, so each grid node declares its own set of
	// variables, controls and events. This keeps several grids in one panel from clashing.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedOverride, "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
  	[ControlDef("ExportControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	public class GridNode : BaseGridNode, IGenerateObject, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid
	{
	
		
        #region IVariablesGenerator Members

        // As an iterator, this runs only when enumerated, so the order-by, aggregation and export
        // checks are evaluated at that time rather than at the call.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Base variables are passed through unchanged and ahead of this node's additions.
            foreach (FormVariable baseVariable in base.GetVariables(varPart))
            {
                yield return baseVariable;
            }

            if (this.ShouldGenerateOrderByUserControl())
            {
                Variable var;

                // A new Variable is created before each yield, so every returned FormVariable
                // wraps its own object even though the local name is reused.
                var = new Variable(varPart);
                var.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(var, "SelectedOrderBy");

                // The assignment inside the argument list creates the Variable before ParseInto
                // fills it from the type name. The object yielded next is therefore the parsed
                // one.
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", var = new Variable(varPart));
                yield return new FormVariable(var, "GridOrders");

				// The dotted name is parsed the same way into another new Variable, keyed
				// "GridOrder" instead of "GridOrders".
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", var = new Variable(varPart));
                yield return new FormVariable(var, "GridOrder");
            }

            // This group is independent of the order-by group, so a grid can get both sets of
            // variables, one, or neither.
            if (this.GridContainsAggregations())
            {
                Variable var;
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals", var = new Variable(varPart));
                yield return new FormVariable(var, "GridTotals");

                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals.Column", var = new Variable(varPart));
                yield return new FormVariable(var, "GridTotal");
            }

            // Both export variables are skipped when export is off and also when the spreadsheet
            // setting includes the file in the HTTP response.
            if (this.ShouldGenerateExport() && !this.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
            {
                Variable var;
                var = new Variable(varPart);
                // The file-name variable takes its type from the Url domain in the GeneXus module,
                // looked up in the current model.
                var.DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(var, "ExcelFileName");

                var = new Variable(varPart);
                var.Type = eDBType.VARCHAR;
                var.Length = 512;
                yield return new FormVariable(var, "ErrorMesasge");
            }
        }

		#endregion
		
		#region IObjectGenerator members

        // The export generator is returned whether or not the export variables above were
        // produced.
        public IEnumerable<IObjectGenerator> GetChildObjects()
        {
            yield return this.ExportGenerator;
        }

		#endregion


    }
	
		
}
