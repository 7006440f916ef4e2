using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Consts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Control;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//Loggear nodo Activity si esta declarado
	[VariableDef("Activity")]
	//Soporte de ConfirmNo, los comandos button o iBtn pueden requerir de la invocaci n de la subrutina ConfirmNo xxxx
	[MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	//Seteo posici n del row actual: cuando la confirmaci n es llevada a cabo por JS y el registro corriente no es el solicitado
	//Estos m todos se sobrecargan s lo desde los Standalone Action que se encuentran contenidos en grillas o freestyles
	[MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	//Agregar el control a la grilla asociada
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	//Ej.: "U_gxActionIs129xgrid2"
	[MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	//Ej.: "gxactionis129xgrid2_Action.Click"
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	//M todo a generar para compilar el c digo
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	//Declaraci n de variables para cada tipo de acci n
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Logging del nodo

		/// <summary>
		/// Logging StandAloneAction en clase Activity si ACTIVITY_LOG_PROPERTY esta seteada
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			string name;
			string value;
			// Logging happens only when the log setting is exactly True; any other value skips
			// both key collection and the log call, so gridKey is left untouched.
			if (ActivityLogValue != ActivityLogValue.True)
				return;

			foreach (var item in containerGrid.GridItems)
			{
				// Non-key items and key items with no usable log data are skipped, so only the
				// grid's key fields become parameters of the log entry.
				if (!GetGridKeyItemLogData(item, out name, out value))
					continue;

				gridKey.AddParm(name, value, item.GenerateIndirect);
			}
			ActivityLog.LogAccess(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Model, gridKey, sb);
		}

		/// <summary>
		/// Determina los datos a loguear de un IGridItem dado como parametro de salida name/value
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			SDTVariableNode sdtItem;

			name = null;
			value = null;
			if (!item.IsKey)
			{
				// Both outputs stay null when false is returned.
				return false;
			}

			if (item is AttributeNode)
			{
				name = item.Name;
				value = item.Name;
				return true;
			}
			else if (item is VariableNode)
			{
				name = item.Name;
				// Variables are referenced with a leading "&", while attributes use their bare
				// name as the value.
				value = string.Concat("&", item.Name);
				return true;
			}
			else if (item is SDTVariableNode)
			{
				// For an SDT item the logged name is its structure path, and the value depends on
				// row selection: the item name for Single, the BasedOn variable prefixed with "&"
				// for Multiple.
				sdtItem = (SDTVariableNode)item;
				name = sdtItem.StructurePath;
				if (this.RowSelection == RowSelectionEnum.Single)
				{
					value = sdtItem.Name;
					return true;
				}
				if (this.RowSelection == RowSelectionEnum.Multiple)
				{
					value = string.Concat("&", sdtItem.BasedOn);
					return true;
				}
			}
			// Reached for other item types and for an SDT item whose row selection is neither
			// Single nor Multiple; name may already be set, but false tells the caller to ignore
			// it.
			return false;
		}
		#endregion

		#region Privates

		/// <summary>
		/// Retorna la grilla asociada al StandaloneAction (padre)
		///		Soporta padre StandaloneAction
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode parentNode = node;

			//Mientras no sea null tengo un padre v lido..
			while (parentNode != null)
			{
				// The walk starts at the node's parent, so a node that is itself a grid is not
				// returned for itself.
				parentNode = (BaseDesignerNode)parentNode.Parent;
				if (parentNode is BaseGridNode)
					//Encontre el nodo de la grilla
					break;
			}
			// Null when no ancestor is a grid, because the loop ends once Parent yields null; the
			// caller must handle that case.
			return parentNode as BaseGridNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			//Pregunto si el padre es el nodo "Columns" o "FreeStyle"
			return IsInsideParentType<GridColumnsNode>()
					||
						IsInsideParentType<FreeStyleSectionNode>();
		}
		#endregion

		#region Internals and DictIcons
		/// <summary>
		/// True only for conditional confirmation on an action inside a grid's columns or a
		/// freestyle section that also has a grid ancestor; these are the cases where the current
		/// row must be positioned before confirming.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && GetParent<BaseGridNode>() != null; }
		}
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Two shapes count: the action sits directly in an Actions node of a grid, or in
				// an action group inside such an Actions node.
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return true;
				}

				if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
				{
					return this.Parent.Parent.Parent is BaseGridNode;
				}
				return false;
			}
		}

		#endregion

		#region Standalone Action 'Confirm' implementation

		private bool InsideActionsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.Parent is ActionsNode || this.Parent.Parent is ActionsNode; }
		}

		#endregion

		#region Security
		/// <summary>
		/// Determina si el stand alone tiene la opcion de Seguridad act(ivada
		/// </summary>
		protected bool HasSecurityEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Any one of the three names being non-empty enables security; all three being
				// null or empty disables it.
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}


		/// <summary>
		/// Generacion de codigo de seguridad para transacciones
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode()
		{
			StringBuilder sb = null;
			string activityListItem;
			// Returns null rather than an empty string when security is off, so callers must check
			// for null before appending.
			if (HasSecurityEnabled)
			{
				sb = new StringBuilder();
				activityListItem = ("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem"));

				// The item is recreated before filling so values from an earlier action are not
				// carried over, then added to the ActivityList variable.
				sb.AppendLine((activityListItem + " = new()"));
				// The names are written as literal strings with the "!" prefix used by the
				// generated language.
				sb.AppendLine((activityListItem + ".Activity.EntityName = !\"" + this.EntityName + "\""));
				sb.AppendLine((activityListItem + ".Activity.TransactionName = !\"" + TransactionName + "\""));
				sb.AppendLine((activityListItem + ".Activity.UserActivityType = !\"" + this.ActivityName + "\""));
				sb.AppendLine((activityListItem + ".Activity.PgmName = &Pgmname"));
				sb.AppendLine((activityListItem + ".Activity.StandardActivityType = K2BStandardActivityType." + this.StandardActivityType));
				sb.AppendLine(("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ".Add(" + activityListItem + ")"));
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Asignaciones al ActivityListItem context wise
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetActivityListItemAssignment(IGridAttributeNode item)
		{
			return (item.AssignedTableName + "." + item.AttributeName + "." + this.FormDesignerPart.RootElement.GetVariableNameFromId("Activity") + " = &" + item.InternalName);
		}
		#endregion
	}
}
