/*
 * Lays items side by side: the container opens a responsive table with a single row, and each item
 * is wrapped in its own cell.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.Helpers;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public class ResponsiveTableContainer : TabularMainContainerHelper
	{
		public override void BeginContainer(StringBuilder sb, string controlName, string themeClass, ResponsiveSizes sizes)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(sizes, controlName, themeClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
		}


		public override void BeginItemContainer(StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginTableCell());
		}

		/// <summary>
		/// Closes in reverse order to BeginContainer: row first, then table.
		/// </summary>
		public override void EndContainer(StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndResponsiveTable());

		}
		public override void EndItemContainer(StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.EndTableCell());
		}
	}
}
