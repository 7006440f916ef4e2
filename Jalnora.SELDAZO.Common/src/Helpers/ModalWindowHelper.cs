/*
 * Generates the pieces for a modal window that hosts a web component: the form markup, the code to
 * open and close it, and the variables that code needs. The constants fix the control type and
 * variable names shared by these pieces. The form markup puts the web component inside the user
 * control's content slot, and the open and close code then drive that control by name, so the same
 * control names must be passed to every method.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class ModalWindowHelper
	{
		/// <summary>
		/// Names of generated variables; GetVariableDefinitions declares variables under these
		/// names.
		/// </summary>
		public const string ModalConfirmedProgramNameVariableName = "ModalEventProgramName";
		public const string ModalConfirmedReturnValuesVariableName = "ModalEventReturnValues";
		public const string ModalWindowOriginVariableName = "ModalWindowOrigin";

		/// <summary>
		/// Control type used for the modal user control; the caller chooses the instance name.
		/// </summary>
		public const string ModalWindowControlName = "K2BT_ModalWindow";
		public const string ModalWindowWebComponentControlName = "K2BT_ModalWindowComponent";
		public const string ModalWindowCloseEventName = "OnClose";

		/// <summary>
		/// Emits a user control whose content slot holds a one-cell responsive table containing the
		/// web component control.
		/// </summary>
		public static void AppendModalWindowWebForm(StringBuilder sb, KBModel model, string modalWindowControlName, string webComponentControlName)
		{

			sb.Append(WebLayoutHelper.BeginUserControl(model, modalWindowControlName, ModalWindowControlName, null));

			sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(modalWindowControlName, "ModalContent"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.WebComponent(webComponentControlName, null));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			// Close the User Control tag
			sb.Append(WebLayoutHelper.EndUserControl());
		}

		/// <summary>
		/// Appends the code that shows the modal window and loads the given web component in it
		/// </summary>
		public static void AppendOpenModalEventCode(
			StringBuilder sb,
			string createItemOriginVariableName,
			string createItemOriginValue,
			string modalWindowControlName,
			string modalWebComponentControlName,
			KBObject webComponent,
			string parameters,
			string title
			)
		{
			// Update origin in case was used previously
			sb.AppendLine("&" + createItemOriginVariableName + " = \"" + createItemOriginValue + "\"");
			// The title is passed through DelimitText before being written into the generated
			// assignment.
			sb.AppendLine(modalWindowControlName + ".ModalTitle = " + title.DelimitText());
			sb.AppendLine(modalWindowControlName + ".Visible = True");
			// Parameters are written verbatim; for example a component named Mod.WCItem with
			// parameters "&Id" yields "Mod.WCItem.Create(&Id)" on the right side.
			sb.AppendLine(modalWebComponentControlName + ".Object = " + webComponent.QualifiedName + ".Create(" + parameters + ")");
		}


		/// <summary>
		/// Hides the window and swaps in a placeholder component in place of the hosted one.
		/// </summary>
		public static void AppendCloseModalCode(
			StringBuilder sb,
			string modalWindowControlName,
			string webComponentControlName)
		{
			sb.AppendLine(modalWindowControlName + ".Visible = False");
			sb.AppendLine(webComponentControlName + ".Object = LanviRaComponentPlaceHolder.Create()");
		}

		/// <summary>
		/// Both name variables use the ObjectName domain; the return values variable is typed with
		/// an SDT looked up by name.
		/// </summary>
		public static IEnumerable<VariableDefinition> GetVariableDefinitions(KBModel model)
		{
			yield return new VariableDefinition(ModalWindowHelper.ModalConfirmedProgramNameVariableName, Domain.Get(model, new QualifiedName("GeneXus.ObjectName")));
			yield return new VariableDefinition(ModalWindowHelper.ModalWindowOriginVariableName, Domain.Get(model, new QualifiedName("GeneXus.ObjectName")));
			yield return new VariableDefinition(ModalWindowHelper.ModalConfirmedReturnValuesVariableName, SDT.Get(model, new QualifiedName("K2BAttributeValue")));
		}
	}
}
