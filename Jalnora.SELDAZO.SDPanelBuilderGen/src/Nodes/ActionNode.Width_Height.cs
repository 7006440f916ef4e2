/*
 * Estimates an action's width as a string. A Custom button returns its Width with a "dip" suffix,
 * so 120 gives "120dip". Level buttons and image actions return the width attribute of their
 * layout template with no unit.
 */
using System;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public partial class ActionNode
	{

		internal string GetEstimatedWidth(System.Xml.XmlNode layoutRoot)
		{
			int width;
			XmlAttribute a;

			if (this.Type == ActionTypeEnum.Button)
			{
				if (ButtonType == ButtonTypeEnum.Custom)
				{
					return string.Format("{0}dip", Width);
				}
				else
				{
					XmlNode jButton = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					if (jButton == null)
					{
						return null;
					}
					width = 0;
					a = (XmlAttribute)jButton.Attributes["width"];
					if (a == null || a.Value == null)
						return null;
					// Null means no estimate: the template or its width is missing, the value is
					// not an integer, or it is zero.
					if (!int.TryParse(a.Value, out width) || width == 0)
					{
						return null;
					}
					return width.ToString();
				}
			}
			else
				if (Type == ActionTypeEnum.Image)
				{
					XmlNode jButton = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
					if (jButton == null)
					{
						return null;
					}
					width = 0;
					a = (XmlAttribute)jButton.Attributes["width"];
					if (a == null || a.Value == null)
						return null;

					if (!int.TryParse(a.Value, out width) || width == 0)
					{
						return null;
					}
					return width.ToString();
				}
				else
				{
					return null;
				}
		}
	}
}
