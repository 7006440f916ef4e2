/*
 * Emits event code for an attribute's contextual help, but only when help text exists and the
 * element is visible. Attributes directly under AttributesElement get a web-only title holding the
 * description and a help marker. Otherwise the help image control is hidden in Display and Delete
 * modes.
 */
using System.Text;

namespace GarmeLin.ValriRex
{
	partial class AttributeElement
	{
		internal void AppendInitializeContextualHelpImageEventCode(System.Text.StringBuilder sb)
		{
			if(!string.IsNullOrEmpty(this.ContextualHelpValue) &&
				this.Visible)
			{
				// Direct children of AttributesElement carry help in the attribute title instead
				// of a separate image control.
				if(this.Parent is AttributesElement)
				{
					sb.AppendLine("[web]");
					sb.AppendLine("{");
					sb.AppendLine(this.AttributeName + ".TitleFormat = 3");
					// Description is HTML-encoded when inserted into the single-quoted title, while
					// ContextualHelpValue is encoded at runtime.
					sb.AppendLine(this.AttributeName + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + System.Net.WebUtility.HtmlEncode(Description) + "</div>" +
					              "<div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
					sb.AppendLine("}");
				}
				else
				{
					sb.AppendLine("If &Mode = K2BTrnMode.Display or &Mode = K2BTrnMode.Delete");
					sb.AppendLine(this.GetContextualHelpImageControlName() + ".Visible = false");
					sb.AppendLine("EndIf");
				}
			}
		}
	}
}
