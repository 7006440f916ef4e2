/*
 * Builds the activity-log text for a standalone action. For each SDT grid and each plain variable
 * grid that contains the action, it logs an image-action or link-action access with an assignment
 * expression and a grid key. It then records each result in the node's shared grid-key builder.
 * StartForeach and EndForeach wrap generated code in the multirow-selection and selected-row
 * loops.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using static LanviRa.Utils.ActivityLog;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	public abstract partial class BaseStandaloneAction
	{
		#region IGenerationLogging Members

		public IEnumerable<string> GetActivityLogItems()
		{
			StringBuilder builder = new StringBuilder();
			
			// When SkipLogging is set nothing is appended, so the method returns null.
			if (!SkipLogging)
			{
				// Logging needs a non-empty item definition and a node that is not Empty().
				if (!String.IsNullOrEmpty(ActivityItemsDefinitionString) && !Empty())
				{
					ActivityLogItemsCollection activityItems = new ActivityLogItemsCollection();
						ActivityLog.AddActivityLogItems(activityItems, builder);
					foreach (IGridSDTVariableNode item in GetSDTsContainingAction())
					{
						// Grid nodes of any other IGridSDTVariableNode type are skipped without
						// logging.
						if (item is SDTVariableNode)
						{
							GridKey grdKey = GridKey.Empty;
							// For the last grid node the key stays GridKey.Empty, and only the
							// other grid nodes get a real key.
							if (!this.IsLastGridNode())
							{
								grdKey = new GridKey((item as SDTVariableNode).GetVariableSDT(),
									(item as SDTVariableNode).Field, (item as SDTVariableNode).GridKeyVariableName);
							}
						// Image actions log as ImageAction and every other type as LinkAction.
						// With SDT "Orders", field "Id" and key variable "OrdersKey", the
						// expression is "&Orders.CurrentItem.Id= &OrdersKey".
						ActivityLogValue activityValue  =  ActivityLog.LogActionAccess(Type == ActionTypeEnum.Image ? ActivityLogDefaultItems.ImageAction : ActivityLogDefaultItems.LinkAction,
						   activityItems,
						  "&" + ((SDTVariableNode)item).GetVariableSDT() + ".CurrentItem." + ((SDTVariableNode)item).Field + "= &" + ((SDTVariableNode)item).GridKeyVariableName,
									 grdKey,
									 builder);
							ActIvityLogGridKeyBuilder.Add(activityValue, (item as SDTVariableNode).GetVariableSDT());
						 
						}
						
					}
					foreach (IGridVariableNode item in GetVariablesContainingAction())
					{
						GridKey grdKey = GridKey.Empty;
						if (!this.IsLastGridNode()) {
							grdKey = new GridKey(item.GetEffectiveVariableName(), item.GridKeyVariableName);
						}
					   // With variable "Qty" and key variable "QtyKey", the expression is "&Qty =
					   // &QtyKey".
					   ActivityLogValue activityValue = ActivityLog.LogActionAccess(Type == ActionTypeEnum.Image ? ActivityLogDefaultItems.ImageAction : ActivityLogDefaultItems.LinkAction,
						   activityItems,
						  "&" + item.GetEffectiveVariableName() + " = &" + item.GridKeyVariableName,
									 grdKey,
									 builder);
						 ActIvityLogGridKeyBuilder.Add(activityValue, item.GetEffectiveVariableName());
					}
				}
			}

			// Callers get null, not an empty sequence, when nothing was logged. Otherwise they get
			// one string holding all the appended text.
			return String.IsNullOrEmpty(builder.ToString()) ? null : new string[] { builder.ToString() };
		}

		public void StartForeach(StringBuilder output)
		{
			StartForeachMultirowSelection(output);
			StartForeachSelected(output);
		}

		/// <summary>
		/// Closes the loops in reverse of StartForeach, so the selected-row loop ends inside the
		/// multirow-selection loop.
		/// </summary>
		public void EndForeach(StringBuilder output)
		{
			EndForeachSelected(output);
			EndForeachMultirowSelection(output);
		}

		#endregion
	}
}
