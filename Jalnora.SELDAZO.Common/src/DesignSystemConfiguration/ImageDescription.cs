/*
 * XML-bound pair naming a theme image and the palette color it follows; ToString joins them as
 * name:color, for example logo:Primary.
 */
using System;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
	public class ImageDescription
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return String.Format("{0}:{1}", Name, PalettColorName);
		}
		[System.Xml.Serialization.XmlAttribute("name")]
		public String Name;
		[System.Xml.Serialization.XmlAttribute("color")]
		public String PalettColorName;
	}
}
