/*
 * Emits generated event code for a standalone action whose definition is attached as attributes: a
 * control, two variables and four methods, each with a name template built on {InternalName}.
 * GenerateMainMethodContentForAction reads the Confirm mode and builds the body text in a
 * StringBuilder. The text draws variable and subroutine names from properties of the parent
 * WebFormNode. It interleaves that text with output from DoUserEvent and
 * DoSetRowPositionCallFromAction, which append to the same builder. The two interface members give
 * fixed answers for every method.
 */
using System;
using System.Text;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Automation;
using Jalnora.Udm.Framework.Nodes;
using LanviRa.Utils;
using LanviRa.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.UDMUtil;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each name template holds the {InternalName} placeholder, so every action instance gets its
	/// own control, variable and event names.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.KB_HtmlControl, ControlVisibilityType_Enum.PublicSubrutine, "{InternalName}", true)]

	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.PublicSubrutine, "{InternalName}_Action", true)]
	
	[MethodDef("ClickEvent", MethodType_Enum.KBTDesigner_Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.KBTDesigner_Subrutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]				
	[MethodDef("Event", MethodType_Enum.KBTDesigner_Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.KBTDesigner_Subrutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
        #region Private

        #region Generate Event & Subrutines
		/// <summary>
		/// NoInlining stops the JIT from folding this method into its callers, so it keeps its own
		/// stack frame.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder main = new StringBuilder();
			WebFormNode form = ParentObject as WebFormNode;
			// Only three Confirm values are handled; any other value falls through the switch and
			// yields an empty string.
			switch (Confirm)
			{
				case ConfirmTypeEnum.Always:
					// For example, if the form's ConfirmationRequired value is "Conf", this emits
					// "If &Conf = True".
					main.AppendFormatWithNewLineTabs(1, "\r\nIf &{0} = True", form.GetPropertyValueString("ConfirmationRequired"));
					// The user event is appended before the row-position call, so the generated
					// code runs the user's logic first.
					if (InsideActionsNode)
						DoUserEvent(main);
					if (NeedSetRowPositionSubrutine)					
						DoSetRowPositionCallFromAction(main);					
					// The reload flag is cleared last, after the user event and row positioning
					// have been emitted.
					main.AppendFormatWithNewLineTabs(1, "\r\n\t&{0} = False", form.GetPropertyValueString("ReloadTransaction"));
					main.AppendFormatWithNewLineTabs(1, "\r\nElse");
					main.AppendFormatWithNewLineTabs(1, "\r\n\tDo {0}", form.GetProperty("RequiredConfirm"));
					main.AppendFormatWithNewLineTabs(1, "\r\nEndIf");
					break;
				case ConfirmTypeEnum.Never:
					if (InsideActionsNode)
						DoUserEvent(main);
					if (NeedSetRowPositionSubrutine)
						DoSetRowPositionCallFromAction(main);
					main.AppendFormatWithNewLineTabs(1, "\r\n&{0} = False", form.GetPropertyValueString("ReloadTransaction"));
					break;
				case ConfirmTypeEnum.Conditional:
					main.AppendFormatWithNewLineTabs(1, "\r\nIf &{0} = True", form.GetPropertyValueString("ConfirmationRequired"));
					// Stores the quoted UserSub name in the form's ConfirmationSubId variable, so
					// the confirmation flow can tell which subroutine asked for it.
					main.AppendFormatWithNewLineTabs(1, "\r\n\t&{0} = !\"{1}\"",
						form.GetPropertyValueString("ConfirmationSubId"),
						GetProperty("UserSub"));
					if (InsideActionsNode)
						DoUserEvent(main);
					if (NeedSetRowPositionSubrutine)
						DoSetRowPositionCallFromAction(main);
					main.AppendFormatWithNewLineTabs(1, "\r\n\t&{0} = False", form.GetPropertyValueString("ReloadTransaction"));
					main.AppendFormatWithNewLineTabs(1, "\r\nElse");
					// The else branch assigns the action's ConfirmMessage to the form's message
					// variable before testing whether confirmation is still required.
					main.AppendFormatWithNewLineTabs(1, "\r\n\t&{0} = {1}",
						form.GetPropertyValueString("ConfirmMessage"),
						ConfirmMessage);
					main.AppendFormatWithNewLineTabs(1, "\r\n\tIf &{0} = True",
						form.GetPropertyValueString("ConfirmationRequired"));
					main.AppendFormatWithNewLineTabs(1, "\r\n\t\tDo {0}",
						form.GetProperty("RequiredConfirm"));
					main.AppendFormatWithNewLineTabs(1, "\r\n\t\t&{0} = False",
						form.GetPropertyValueString("ReloadTransaction"));
					main.AppendFormatWithNewLineTabs(1, "\r\n\t\tElse");
					if (InsideActionsNode)
						DoUserEvent(main);
					// Outside an actions node no user event is emitted; the branch shows the
					// TableConditionalConfirm control instead.
					if (!InsideActionsNode)
						main.AppendFormatWithNewLineTabs(1, "\r\n\t\t{0}.Visible=True", form.GetPropertyValueString("TableConditionalConfirm"));
					if (NeedSetRowPositionSubrutine)
						DoSetRowPositionCallFromAction(main);
					main.AppendFormatWithNewLineTabs(1, "\r\n\t\t&{0} = False", form.GetPropertyValueString("ReloadTransaction"));
					main.AppendFormatWithNewLineTabs(1, "\r\n\tEndIf");
					main.AppendFormatWithNewLineTabs(1, "\r\nEndIf");
					break;
			}
			return main.ToString();
		}
		#endregion
  
        #endregion

		/// <summary>
		/// Returns null for every method attribute, whatever the argument.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method attribute, whatever the argument.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
	}
}
