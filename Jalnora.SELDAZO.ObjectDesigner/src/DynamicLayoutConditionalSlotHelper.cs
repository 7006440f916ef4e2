/*
 * Finds conditional slot blocks in template text and either removes them or extracts their
 * content. A block starts at a line beginning with SlotBegin, a dot and the slot name, and ends at
 * the next SlotEnd marker. RemoveSlot works on the raw text with one regex, while GetSlotContent
 * scans trimmed lines one by one.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using Artech.Common.Helpers.Strings;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Helper class to remove dynamic layout conditional slot based on the slot name
	/// </summary>
	public static class DynamicLayoutConditionalSlotHelper
	{
		private static string SlotBegin = "//+ If";
		private static string SlotEnd = "//-";

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string RemoveSlot(string slotName, string source)
		{
			// Matches the begin marker, a dot, the slot name and required whitespace, then lazily
			// up to the first end marker; Singleline lets the dot cross newlines, so "//+
			// If.Grid\n x\n//-" is removed, but "//+ If.GridX" is not.
			return Regex.Replace(source, string.Format("({0}\\.{2}\\s.*?{1})", Regex.Escape(SlotBegin), Regex.Escape(SlotEnd), Regex.Escape(slotName)), string.Empty, RegexOptions.Singleline);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSlotContent(string slotName, string source)
		{
			bool bufferOpened;
			StringBuilder buffer;

			string[] lines = Indentation.SplitLines(source);
			bufferOpened = false;

			buffer = new StringBuilder();
			for (int i = 0; i < lines.Length; i++)
			{
				string curLine = lines[i];
				// This is a prefix test, so slot "Grid" also opens on a line starting "//+
				// If.GridX".
				if (curLine.Trim().StartsWith(SlotBegin +"."+ slotName))
				{
					bufferOpened = true;
					continue;
				}

				// Any end marker closes the buffer, and marker lines themselves are never copied.
				if (curLine.Trim().StartsWith(SlotEnd))
				{
					bufferOpened = false;
					continue;
				}

				if (bufferOpened)
				{
					buffer.AppendLine(curLine);
					continue;
				}
			}

			// Returns an empty string when the slot is absent.
			return buffer.ToString();
		}
	}
}
