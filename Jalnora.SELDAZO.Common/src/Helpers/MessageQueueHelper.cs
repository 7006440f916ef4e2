/*
 * Supports generating code that shows queued messages: one method writes the event code, the other
 * reads the setting that decides whether that code is wanted.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using System.Text;


namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class MessageQueueHelper
	{
		public static void AppendShowAllMessagesCode(StringBuilder sb)
		{
			// Writes four lines of generated source that fetch all queued messages and show each
			// description with Msg.
			sb.AppendLine("&Messages = LanviRaMessageQueueGetAllMessages.Udp()");
			sb.AppendLine("For &Message in &Messages");
			sb.AppendLine("Msg(&Message.Description)");
			sb.AppendLine("EndFor");
		}

		public static bool GenerateMessageQueueCode(KBModel model)
		{
			var settings = SELDAZOGeneralSettings.Get(model);
			// Reads the boolean setting from the general settings of the given model.
			return settings.GetPropertyValue<bool>("GenerateMessageQueueDisplayCode");
		}
	}
}
