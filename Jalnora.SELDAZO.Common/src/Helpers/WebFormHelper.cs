/*
 * Produces markup fragments as strings for web forms: section divs, table cells and rows, and user
 * control tags. Section begin and end mostly delegate to the GeneXus WebForm helper, while the
 * dictionary overload, the cells and the rows are built here. The caller must close each Begin
 * string with the matching End string.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class WebFormHelper
	{

        public static string BeginSection()
        {
	        return Artech.Genexus.Common.Helpers.WebForm.BeginSection();
		}

		public static string BeginSection(string themeClass)
        {
	        // A single theme class is passed with an empty control name.
	        return Artech.Genexus.Common.Helpers.WebForm.BeginSection("", themeClass);
        }

		public static string BeginSection(string controlName, string themeClass)
		{
			return Artech.Genexus.Common.Helpers.WebForm.BeginSection(controlName, themeClass);
		}


		public static string BeginSection(IDictionary<string, string> atributesElement, KBModel model)
		{
			// Each pair is written as key="value" followed by a space, in the dictionary's
			// enumeration order; for example, id=main and class=box give <div id="main"
			// class="box" >.
			StringBuilder builder = new StringBuilder("<div ");

			foreach (KeyValuePair<string, string> keyValuePair in atributesElement)
			{
				if (keyValuePair.Key == "class")
				{
					builder.AppendFormat("class=\"{0}\" ", keyValuePair.Value);
				}
				else
				{
					builder.AppendFormat("{0}=\"{1}\" ", keyValuePair.Key, keyValuePair.Value);
				}
			}

			builder.Append(">");
			return builder.ToString();
		}

		public static string EndSection()
		{
			return Artech.Genexus.Common.Helpers.WebForm.EndSection();
		}


		public static string BeginCell(string align, string valign, string widht, string height)
		{
			string cellBegin = "<TD";
			if (!string.IsNullOrEmpty(align))
			{
				cellBegin += string.Format(" align=\"{0}\"", align.ToLowerInvariant());
			}
			if (!string.IsNullOrEmpty(valign))
			{
				cellBegin += string.Format(" valign=\"{0}\"", valign.ToLowerInvariant());
			}
			// The style attribute is added only when width or height is given, and both values are
			// lowercased. Example: width "100PX" and height "20PX" give <TD style="WIDTH: 100px;
			// HEIGHT: 20px">, and height alone gives <TD style=" HEIGHT: 20px">.
			if (!string.IsNullOrEmpty(widht) || !string.IsNullOrEmpty(height))
			{
				cellBegin += " style=\"";
				bool isFirstAtt = true;
				if (!string.IsNullOrEmpty(widht))
				{
					cellBegin += string.Format("WIDTH: {0}", widht.ToLowerInvariant());
					isFirstAtt = false;
				}
				if (!string.IsNullOrEmpty(height))
				{
					if (!isFirstAtt)
						cellBegin += "; ";
					cellBegin += string.Format(" HEIGHT: {0}", height.ToLowerInvariant());
				}
				cellBegin += "\"";
			}
			cellBegin += ">";
			return cellBegin;
		}

		public static string BeginCell(string align, string valign)
		{
			string cellBegin = "<TD";
			// Null or empty alignment values are omitted, so BeginCell(null, null) returns a bare
			// <TD>.
			if (!string.IsNullOrEmpty(align))
			{
				cellBegin += string.Format(" align=\"{0}\"", align.ToLowerInvariant());
			}
			if (!string.IsNullOrEmpty(valign))
			{
				cellBegin += string.Format(" valign=\"{0}\"", valign.ToLowerInvariant());
			}
			cellBegin += ">";
			return cellBegin;
		}

		public static string EndCell()
		{
			return "</TD>";
		}


		public static string BeginRow()
		{
			return "<TR>";
		}

		public static string EndRow()
		{
			return "</TR>";
		}


        public static string ConfirmUserControl(string controlId, string okLabel, string cancelLabel)
        {
            // The "&amp;" encodes "&", so the control list refers to the &ConfirmList variable.
            return string.Format("<gxConfirm ControlName=\"{0}\" ListControls=\"&amp;ConfirmList\" OkLabel=\"{1}\" CancelLabel=\"{2}\" />", controlId, okLabel, cancelLabel);
        }

        public static string ContextualHelpUserControl()
        {
            // Uses the fixed control name ucContextualHelp and the ControlsList variable.
            return "<gxContextHelp ControlName=\"ucContextualHelp\" ListControls=\"&amp;ControlsList\" />";

        }

        public static string ContextualHelpUserControl(string controlName, string varControlsList)
        {
            // varControlsList is the variable name without its ampersand, because "&amp;" is added
            // here.
            return string.Format("<gxContextHelp ControlName=\"{0}\" ListControls=\"&amp;{1}\" />",  controlName, varControlsList);

        }
    }
}
