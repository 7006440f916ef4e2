/*
 * When security is enabled, the override emits generated code that loads the security SDT and an
 * If block hiding the action's control when its entry in the activity list is not authorized.
 * Otherwise it defers entirely to the NoSkipAction base. The class attributes declare the
 * generated events, user sub, control and variables, whose names come from templates built on
 * InternalName.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.UI.Framework.Selection;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Common.Properties;
using System.Diagnostics;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Tools;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent",
		MethodType_Enum.Sub,
		MethodVisibilityType_Enum.Private,
		"&{InternalName}_Action.Click",
		true)]
	[MethodDef("Event",
		MethodType_Enum.Sub,
		MethodVisibilityType_Enum.Private,
		"'E_{InternalName}'",
		true)]
	[MethodDef("UserSub",
		MethodType_Enum.InvokeableSub,
		MethodVisibilityType_Enum.Public,
		"'U_{InternalName}'",
		false
		)]
	[ControlDef("ActionControl",
		ControlType_Enum.ActivityControl,
		ControlVisibilityType_Enum.Private,
		"{InternalName}",
		true)]
	[MethodDef("SetRowPosition",
		MethodType_Enum.InvokeableSub,
		MethodVisibilityType_Enum.Private,
		"'E_SetRowPosition({InternalName})'",
		true)]
	[VariableDef("Action",
		VariableVisibilityType_Enum.Private,
		"{InternalName}_Action",
		true)]
	[VariableDef("Activity")]

	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// beforeIndex selects this action's item in the activity list, and afterIndex returns the
		/// next index for whatever is generated after it.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder generateAccessCheck = null;

			if (HasSecurityEnabled)
			{
				sb = new StringBuilder();
				sb.Append(GenerateSecuritySDTLoadCode(tabs));

				loadSDT = sb.ToString();

				generateAccessCheck = new StringBuilder();
				// With beforeIndex 3 and tabs "\t", this yields a newline, a tab, then "If not &"
				// followed by the lowercased activity-list constant and ".Item(3).IsAuthorized".
				generateAccessCheck.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", (WorkWithSDTConstants.ACTIVITY_LIST.ToLower()), beforeIndex, tabs);
				generateAccessCheck.AppendFormat("\r\n{1}\t{0}.Visible = False", this.InternalName, tabs);
				generateAccessCheck.AppendFormat("\r\n{0}EndIf", tabs);

				checkPermission = generateAccessCheck.ToString();

				// The action uses exactly one slot of the activity list.
				afterIndex = beforeIndex + 1;

				return true;
			}
			// Without security, the base implementation decides all three out values and the
			// return value.
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
	}
}
