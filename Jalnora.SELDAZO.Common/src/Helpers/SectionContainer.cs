/*
 * Wraps the whole container in a section and each item in a section item, giving a stacked layout.
 */
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.Helpers;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public class SectionContainer : TabularMainContainerHelper
	{

		public override void BeginContainer(StringBuilder sb, string controlName, string themeClass, ResponsiveSizes sizes)
		{
			sb.Append(WebLayoutHelper.BeginSection(controlName, themeClass));
		}

		public override void BeginItemContainer(StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginSectionItem());
		}

		public override void EndContainer(StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.EndSection());
		}

		public override void EndItemContainer(StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.EndSectionItem());
		}

	}
}
