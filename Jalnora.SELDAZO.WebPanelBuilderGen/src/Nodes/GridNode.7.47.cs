/*
 * Describes a grid node for an object designer. Its class attributes declare the controls,
 * variables and methods created for each grid, named through {InternalName} templates.
 * CreateVariables adds three order-by variables after the base grid's variables, but only when an
 * order-by user control is to be generated. GetAvailableConditionalColumnClasses builds the list
 * of column classes offered for a variable from the variables tied to the owning transaction's
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Controls.UITypeEditors;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Controls.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Controls.UITypeEditors.GridColumnsEditor;
using Jalnora.SELDAZO.ObjectDesigner.Controls.UITypeEditors.CollectionEditorAttributes;
using LanviRa.Utility.General.Extensions;
using Artech.Architecture.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common.Properties;
using System.Windows.Forms;
using Artech.Architecture.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template embeds {InternalName}, so two grids on one form get distinct controls,
	// variables and events. The OnLineActivate subroutine is marked DontGenerate, while the other
	// items are generated only if not extended.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.IfNotExtended, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.IfNotExtended, "K2BSelectColumns{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.IfNotExtended, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.IfNotExtended, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.IfNotExtended, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DontGenerate, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.IfNotExtended, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IfNotExtended, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.IfNotExtended, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.IfNotExtended, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// This is a lazy iterator, so nothing runs until the caller enumerates it. All base
		// variables are yielded first, and ShouldGenerateOrderByUserControl is checked only after
		// the caller has consumed them.
		public override IEnumerable<FormVariable> CreateVariables(string varPart)
		{
			foreach (FormVariable formVariable in base.CreateVariables(varPart))
			{
				yield return formVariable;
			}

			if (ShouldGenerateOrderByUserControl())
			{
				// SelectedOrderBy gets its type by a direct numeric type code, while the two order
				// collections below get theirs by parsing a named type.
				Variable atributoOrderCount4 = new Variable(varPart);
				atributoOrderCount4.Type = (eDBType)4;
				yield return new FormVariable(atributoOrderCount4, "SelectedOrderBy");

				Variable atributoOrderCount = new Variable(varPart);
				// ParseInto resolves the named type against the designer part's model and writes
				// it into the new variable. This variable, GridOrders, holds the whole list of
				// orders.
				Jalnora.Genexus.Common.Types.DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders", atributoOrderCount);
				yield return new FormVariable(atributoOrderCount, "GridOrders");

				Variable atributoOrderCount3 = new Variable(varPart);
				// The dotted name picks the item type of the same structure, so GridOrder holds a
				// single entry of GridOrders.
				Jalnora.Genexus.Common.Types.DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", atributoOrderCount3);
				yield return new FormVariable(atributoOrderCount3, "GridOrder");
			}
		}

		// Takes the variables of the owning transaction's attributes and keeps only those that
		// variable.IsAttributeOrVariable accepts. The result is a filtered list, never extra
		// entries.
		public AvailableConditionalColumnClassList GetAvailableConditionalColumnClasses(ITransactionVariable variable)
		{
			ITransactionNode tran = GetTransaction();
			return new AvailableConditionalColumnClassList(Jalnora.Genexus.Common.Types.Attributes.GetVariablesOFAttributesOfTransaction(tran).Where(variable.IsAttributeOrVariable));
		}
	}
}
