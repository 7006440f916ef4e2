/*
 * Turns one standalone action node (button, image or text) on a web form into text lines of
 * generated event code, each written into a StringBuilder through AppendGeneratedLine. Initialize
 * decides, from the event being generated and the form's settings, whether this action emits
 * initialization code at all. When it does, GenerateActionInitializationCode picks a per-type
 * generator from the effective action type, which a containing action group can override.
 * GetSecurityCode adds a permission check that reads one slot of the form's activity list and
 * reports the next free slot to its caller, while ShowAction and HideAction emit the matching
 * visibility toggles.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Exportability;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.HtmlRender;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.XMLEditor;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common.IO;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderEditor.Prompt;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare the runtime control, subroutines, notify events and variables that
	/// this action contributes, with {InternalName} replaced by the node's internal name. For
	/// example, the Action variable becomes "{InternalName}_Action" and the Event method becomes
	/// "'E_{InternalName}'".
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Runtime, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Notify, MethodVisibilityType_Enum.Runtime, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Runtime, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Notify, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Notify, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Runtime, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Runtime, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

		/// <summary>
		/// For the Classic generator the confirm message variable is copied into the dialog control
		/// before it is shown, while other generators only make the dialog visible.
		/// </summary>
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			if (webformNode.WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
				AppendGeneratedLine(sb, string.Format("{0}.ConfirmMessage = &{1}", webformNode.GetControlName("ConditionalConfirmDialog"), webformNode.GetVariableName("ConfirmMessage")));
			}
			AppendGeneratedLine(sb, string.Format("{0}.Visible = True", webformNode.GetControlName("ConditionalConfirmDialog")));
		}

		/// <summary>
		/// Gives back null whatever method is passed, so this node supplies no parameter list of
		/// its own for the methods it declares.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Always false, whatever method is passed.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// With security enabled, loadSDT holds the security SDT load code, and checkPermission
        /// hides the control when the activity list entry at beforeIndex is not authorized.
        /// Example: beforeIndex 3 emits "If not &amp;&lt;ActivityList&gt;.Item(3).IsAuthorized",
        /// then "&lt;InternalName&gt;.Visible = False", then "EndIf", and afterIndex comes back as
        /// 4. Without security, the base class fills every output.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder sbLoadSDT = new StringBuilder();
                sbLoadSDT.Append(GenerateSecuritySDTLoadCode());
                loadSDT = sbLoadSDT.ToString();

                StringBuilder sbCheckPermission = new StringBuilder();
                AppendGeneratedLine(sbCheckPermission, string.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex));
                AppendGeneratedLine(sbCheckPermission, this.InternalName + ".Visible = False");
                AppendGeneratedLine(sbCheckPermission, "EndIf");
                checkPermission = sbCheckPermission.ToString();
					 
                //---------------------------------------------
                // Next actions in the sdt will be at index+1
                afterIndex = beforeIndex + 1; 
                return true;
            }
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        /// <summary>
        /// The checks run in order and the first match returns an empty string. Forms with smooth
        /// UX get their code in Refresh rather than Start, and other forms get it in Start rather
        /// than Refresh. The casts assume the root element is a WebFormNode and throw
        /// InvalidCastException if it is not.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool bHasSmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			// Don´t generate initialization code on refresh unless it's smooth UX
			if (event_type == Event_Type.Refresh && !bHasSmoothUX)
			{
				return string.Empty;
			}
			// Don´t generate initialization code on start, if it's smooth UX
			else if (event_type == Event_Type.Start && bHasSmoothUX)
			{
				return string.Empty;
			}
			// Don´t generate initialization code for combo actions
			else if (IsComboAction && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Entertainment)
			{
				return string.Empty;
			}
			// Don't generate anything if this is initialized in the load event and the current event is not load
			else if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return string.Empty;
			}
			// Don't generate anything if the parent handles the action initialization
			else if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}
			// Generate initialization code
			else
			{
				GenerateActionInitializationCode(sb);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Action types other than Button, Image and Text fall through the switch and add nothing
		/// to sb.
		/// </summary>
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(sb);
					break;
			}
		}


		public void ShowAction(StringBuilder sb)
		{
			base.AppendGeneratedLine(sb, this.InternalName + ".Visible = True");
		}

		public void HideAction(StringBuilder sb)
		{
			// A combo action under the Entertainment generator is hidden by removing its item,
			// named by InternalName, from the parent group's combo variable. This branch relies on
			// Parent being an ActionGroupNode.
			if (IsComboAction && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Entertainment)
			{
				base.AppendGeneratedLine(sb, "&" + (Parent as ActionGroupNode).GetVariableName("Combo") + ".RemoveItem(!\"" + this.InternalName + "\")");
			}
			else
			{
				base.AppendGeneratedLine(sb, this.InternalName + ".Visible = False");
			}
		}


		/// <summary>
		/// With a condition, the action's Visible or Enabled property is set from DisableType:
		/// Visible for DisableTypeEnum.Visible, Enabled for any other value. Example: DisableType
		/// Disable and condition "&amp;Qty &gt; 0" emit "If (&amp;Qty &gt; 0)",
		/// "&lt;InternalName&gt;.Enabled = True", "Else", "&lt;InternalName&gt;.Enabled = False",
		/// then clear the tooltip. Without a condition, only the tooltip is written and visibility
		/// is left as it is.
		/// </summary>
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			string strHostActionPropertyName;

			strHostActionPropertyName = string.Empty;

			if (!string.IsNullOrEmpty(GetConditionText()))
			{
			    if ((DisableType) == DisableTypeEnum.Visible)
			    {
			        strHostActionPropertyName = "Visible";
			    }
			    else
			    {
			        strHostActionPropertyName = "Enabled";
			    }

				AppendGeneratedLine(sb, "If (" + this.GetConditionText() + ")");
			    AppendGeneratedLine(sb, this.InternalName + "." + strHostActionPropertyName + " = True");

				if (!string.IsNullOrEmpty(Tooltip))
					AppendGeneratedLine(sb, this.InternalName + ".TooltipText = \"" + Tooltip + "\"");

				AppendGeneratedLine(sb, "Else");
			    AppendGeneratedLine(sb, this.InternalName + "." + strHostActionPropertyName + " = False");
				AppendGeneratedLine(sb, this.InternalName + ".TooltipText = \"\"");
				AppendGeneratedLine(sb, "EndIf");
			}
			else
			{
				if (!string.IsNullOrEmpty(Tooltip))
					AppendGeneratedLine(sb, this.InternalName + ".TooltipText = \"" + Tooltip + "\"");
			}
		}


		/// <summary>
		/// Text actions work through the variable named by GetComplexName with the nearest action
		/// group, not through the control itself.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				switch (this.DisableType)
				{
					// In Visible mode, the caption is filled only while the condition holds, and
					// the else branch empties the caption and tooltip as well as hiding the
					// variable.
					case BaseStandaloneAction.DisableTypeEnum.Visible:
						AppendGeneratedLine(sb, "If (" + this.GetConditionText() + ")");

						AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + " = \"" + Caption + "\"");
						AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + ".Visible = True");

						if (!string.IsNullOrEmpty(Tooltip))
							AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + ".Tooltiptext = \"" + Tooltip + "\"");

						AppendGeneratedLine(sb, "Else");

						AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + " = !\"\"");
						AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + ".Visible = False");
						AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + ".Tooltiptext = \"\"");

						AppendGeneratedLine(sb, "EndIf");
						break;
					// In Disable mode, the caption and tooltip are set unconditionally and only
					// Enabled follows the condition.
					case BaseStandaloneAction.DisableTypeEnum.Disable:
						AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + " = \"" + Caption + "\"");

						if (!string.IsNullOrEmpty(Tooltip))
							AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + ".Tooltiptext = \"" + Tooltip + "\"");

						AppendGeneratedLine(sb, "If (" + this.GetConditionText() + ")");
						AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + ".Enabled = True");
						AppendGeneratedLine(sb, "Else");
						AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + ".Enabled = False");
						AppendGeneratedLine(sb, "EndIf");
						break;
					// Any other DisableType puts a comment line into the generated code instead of
					// failing.
					default:
						AppendGeneratedLine(sb, "// Disable type not supported for Text actions");
						break;
				}
			}
			else
			{
				#region Set the caption text

				// Without a condition, only the caption and the optional tooltip are set, and
				// visibility and enabled state are left untouched.
				AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + " = \"" + Caption + "\"");

				#endregion

				#region Set the help text

				if (!string.IsNullOrEmpty(Tooltip))
					AppendGeneratedLine(sb, "&" + GetComplexName(this, GetNearestActionGroup()) + ".Tooltiptext = \"" + Tooltip + "\"");

				#endregion
			}
		}


		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			string strImage;
			string strHostActionPropertyName;

			// The image reference is resolved with its namespace relative to the form's resources
			// path before it is placed in the FromImage call.
			strImage = Image.GetValueWithNamespace(FormDesignerPart.ResourcesPath);

			if ((DisableType) == DisableTypeEnum.Visible)
			{
				strHostActionPropertyName = "Visible";
			}
			else
			{
				strHostActionPropertyName = "Enabled";
			}

			#region Condition

			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				AppendGeneratedLine(sb, "If (" + this.GetConditionText() + ")");

				#region Caption

				AppendGeneratedLine(sb, this.InternalName + ".FromImage(" + strImage + ")");

				#endregion

				AppendGeneratedLine(sb, this.InternalName + "." + strHostActionPropertyName + " = True");

				#region Tooltip

				if(!string.IsNullOrEmpty(Tooltip))
					AppendGeneratedLine(sb, this.InternalName + ".TooltipText = \"" + Tooltip + "\"");

				#endregion

				AppendGeneratedLine(sb, "Else");

				// Without a DisableImage, the else branch keeps the enabled image and only hides
				// or disables the control.
				if (DisableImage != null)
				{
					#region Caption

					AppendGeneratedLine(sb, this.InternalName + ".FromImage(" + DisableImage.GetValueWithNamespace(FormDesignerPart.ResourcesPath) + ")");

					#endregion
				}

				AppendGeneratedLine(sb, this.InternalName + "." + strHostActionPropertyName + " = False");

				#region Tooltip

				AppendGeneratedLine(sb, this.InternalName + ".TooltipText = \"\"");

				#endregion

				AppendGeneratedLine(sb, "EndIf");
			}
			else
			{
				// Without a condition, the image and optional tooltip are always applied and no
				// Visible or Enabled line is emitted.
				AppendGeneratedLine(sb, this.InternalName + ".FromImage(" + strImage + ")");

				if(!string.IsNullOrEmpty(Tooltip))
					AppendGeneratedLine(sb, this.InternalName + ".TooltipText = \"" + Tooltip + "\"");
			}

			#endregion
		}


		/// <summary>
		/// Inside an ActionGroupNode the node's own ActionType is ignored. The action becomes Text
		/// when a GridColumnsNode encloses it and Button otherwise, and only outside a group is
		/// ActionType returned as set.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (this.Parent is ActionGroupNode)
			{
				if (IsInsideParentType<GridColumnsNode>())
				{
					return ActionTypeEnum.Text;
				}
				return ActionTypeEnum.Button;
			}
			return this.ActionType;
		}

	}

}
