/*
 * Builds start-event code for a web form into a StringBuilder, from initialization code of each
 * Attributes element and from event code taken from the form's layout. The layout step parses the
 * layout's events source, picks the method named by methodId and passes it to two appenders in
 * turn.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;
using System;
using Generator = Jalnora.SELDAZO.ObjectDesigner.Generator;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// With no matching Attributes elements, sb is left unchanged.
			foreach (AttributesNode attributesNode in this.SelectElements("//Attributes"))
			{
				attributesNode.AppendInitializationCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// A missing layout object gives a null layout instead of throwing.
			Artech.Genexus.Common.Objects.WebPanel layout = this.GetLayoutObject()?.Layout;
			// Layout event code is merged only when there is a layout and it has the
			// LanviRa_LayoutTypeHasEventsCode property set. Otherwise this method appends
			// nothing.
			if (layout != null && layout.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				String eventCode = layout.Parts.Get<EventsPart>().Source;

				if (!String.IsNullOrWhiteSpace(eventCode))
				{
					// Only the first method fragment whose Name equals methodId is used; later
					// duplicates are ignored.
					MethodCode eventMethodCode = CodeFragment.GetParsedEventLines(eventCode).FirstOrDefault(p => p is MethodCode && (p as MethodCode).Name == methodId) as MethodCode;
					if (eventMethodCode != null)
					{
						// Unconditional code is appended before grid-related code, so that is
						// their order in sb.
						this.AppendUnconditionalEventCodeFromLayout(sb, eventMethodCode);
						AppendGridRelatedEventCodeFromLayout(sb, eventMethodCode);
					}
				}
			}
		}
	}
}
