/*
 * References an image object by its class GUID; Get narrows the base lookup and gives null when
 * the result is not an image.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class Image : RefToXpz
	{
		[XmlAttribute("description")]
		public string Description;

		public Image()
			: base(typeof(Artech.Genexus.Common.Objects.Image).GUID)
		{ }

		public new Artech.Genexus.Common.Objects.Image Get(KBModel model)
		{
			return base.Get(model) as Artech.Genexus.Common.Objects.Image;
		}
	}
}
