/*
 * Appends generated source text for two methods declared by attributes on the class, each
 * receiving the shared StringBuilder. UserSub writes only commented-out lines, so its call never
 * runs in the output. Event wraps its body in a check that message is empty and, when a
 * confirmation message is handled, adds a block that defers a confirmation dialog and returns
 * early.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class BaseStandaloneAction : IMethodsGenerator
	{
		void UserSub(StringBuilder generator)
		{
			string id = this.GetSubroutineId();
			// With no subroutine id, nothing is appended.
			if (!String.IsNullOrEmpty(id))
			{
				// The id is split into control and event names joined by a dot, followed by
				// SubroutineParameters; every line starts with // so the generated code keeps it
				// inert.
				generator.AppendLine("// If ( UserComponent.UserSubOnEvent( this, new Object[] {\"" + this.GetControlNameFromId(id) + "." + this.GetEventNameFromId(id) + "\"," + this.SubroutineParameters + "} ) )");
				generator.AppendLine("// {");
				generator.AppendLine("//   return ");
				generator.AppendLine("// }");
			}
		}

		void Event(StringBuilder generator)
		{
			// Combo actions get an empty Event body.
			if (this.IsComboAction)
				return;

			// This brace is closed by the final AppendLine, so both branches emit balanced braces.
			generator.AppendLine("if (String.IsNullOrEmpty(message))");
			generator.AppendLine("{");

			if (this.HandlesConfirmationMessage)
			{
				// The property's Value is inserted as raw expression text, not as a quoted
				// literal.
				generator.AppendLine("if (!(String.IsNullOrEmpty(" + this.InternalProperty(Properties.StandaloneAction.ConfirmationMessage.INTERNAL_NAME).Value + ")))");
				generator.AppendLine("{");
				// The session key is GXAC plus the upper-cased InternalName, e.g. "save" gives
				// GXACSAVE; a stored "Y" skips the confirmation.
				generator.AppendLine("if (gxCfg.gxTrn.websession.GetValue(\"GXAC" + this.InternalName.ToUpper() + "\") != (\"Y\"))");
				generator.AppendLine("{");
				generator.AppendLine("gxfunctionunhandledmsgs.call(gxCtx, context, out this.AV534GXV3);");
				// The callback is S_ConfirmExecution, the message is E_ plus InternalName, and the
				// dialog anchors to the element whose id is ControlName.
				generator.AppendLine("confirmMessage = " + this.InternalProperty(Properties.StandaloneAction.ConfirmationMessage.INTERNAL_NAME).Value + "; " + Environment.NewLine +
					"gxHTMLWrite(context);" + Environment.NewLine +
					"deferredWindowConfirmation(\"" + this.InternalName.ToUpper() + "\"" + "," + "confirmMessage" + "," + "new UserTask(){Callback= S_ConfirmExecution, Message = E_" + this.InternalName + "}" + "," + "document.getElementById(\"" + this.ControlName + "\")" + ");" + Environment.NewLine +
					"pr_default.close(0);" + Environment.NewLine +
					"this.cleanup();" + Environment.NewLine +
					"if (8<1) " + Environment.NewLine +
					"{" + Environment.NewLine +
					"} else {" + Environment.NewLine +
					"response.redirect(" + "CurrentPage" + ");" + Environment.NewLine + "}" + Environment.NewLine + "try" + Environment.NewLine + "{" + Environment.NewLine + "this.NavigateToDefTableHandle();" + Environment.NewLine + "}catch" + Environment.NewLine + "{" + Environment.NewLine + "}");
				// The generated return ends the event once the confirmation has been scheduled.
				generator.AppendLine("return;");
				generator.AppendLine("}");
				generator.AppendLine("}");
			}

			generator.AppendLine("}");
		}
	}
}
