/*
 * Serializable reference to a KB object stored in the design-system XPZ. The object is found by
 * type GUID and name. Get returns the existing object, or creates one through the subclass's
 * GetNew and fills it by importing the matching XPZ XML.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
    [XmlInclude(typeof(WebLayout))]
	[XmlInclude(typeof(Image))]
	public abstract class RefToXpz
	{
        /// <summary>
        /// Object type GUID, set only by the Guid constructor. Subclasses pass it so lookup and XPZ
        /// extraction match their kind.
        /// </summary>
        readonly Guid type;

        [XmlAttribute("name")]
        public string Name;

		public abstract KBObject GetNew(KBModel model);

		public RefToXpz() { }

        public RefToXpz(Guid guid)
            : this()
        {
            type = guid;
        }

		public override string ToString()
		{
			return this.Name;
		}

        public virtual KBObject Get(KBModel model)
        {
            KBObject result = KBObject.Get(model, this.type, new QualifiedName(Name));

            // No object with this name yet, so create an empty one and import its definition from
            // the XPZ.
            if (result == null)
            {
                result = GetNew(model);
                ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(Name, type).OuterXml, ImportExport.DefaultImportOptions, result);
            }
            return result;
        }
    }
}
