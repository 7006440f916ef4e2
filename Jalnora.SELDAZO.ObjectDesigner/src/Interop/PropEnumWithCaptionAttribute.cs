// 006's node enums PagingMode and ScrollBar carry it (with an empty caption) to mark an enum whose values are shown
// with captions in the property grid.
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[AttributeUsage(AttributeTargets.Enum)]
	public class PropEnumWithCaptionAttribute : Attribute
	{
		public PropEnumWithCaptionAttribute(string caption)
		{
			Caption = caption;
		}

		public string Caption { get; }
	}
}
