/*
 * A container helper that writes no markup at all, for items placed without any wrapping element.
 */
using Newtonsoft.Json.Linq;
using System.Text;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public class NoContainer : TabularMainContainerHelper
	{

		public override void BeginContainer(StringBuilder sb, string controlName, string themeClass, ResponsiveSizes sizes)
		{

		}

		public override void BeginItemContainer(StringBuilder sb)
		{
		}

		public override void EndContainer(StringBuilder sb)
		{

		}

		public override void EndItemContainer(StringBuilder sb)
		{

		}

		/// <summary>
		/// Reports false so callers can tell that nothing wraps the items.
		/// </summary>
		public override bool GeneratesContainer => false;
	}
}
