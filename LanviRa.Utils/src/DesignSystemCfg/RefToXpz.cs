/*
 * Refers to a knowledge-base object by name plus a type GUID, and its Name field maps to the
 * "name" XML attribute. The XmlInclude attributes register Image and WebLayout so serialized lists
 * can hold either subtype. Get looks the object up in the model. If it is missing, Get creates it,
 * imports its XML from the bundled DesignSystemCfg.Xpz, and saves it. The result is that the
 * object exists after the first call.
 */
using System;
using System.Xml.Serialization;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Helpers.IO;

namespace LanviRa.Utils.DesignSystemCfg
{
	[XmlInclude(typeof(Image))]
	[XmlInclude(typeof(WebLayout))]
	public abstract class RefToXpz
	{
		readonly Guid type;
		[XmlAttribute("name")]
		public string Name;

		public RefToXpz()
		{ }

		public RefToXpz(Guid guid)
			: this()
		{
			this.type = guid;
		}

		public override string ToString()
		{
			return Name;
		}

		public virtual KBObject Get(KBModel model)
		{
			return Get(model, type, Name);
		}

		/// <summary>
		/// Lookup and creation both use the same name and type. Each later call finds the saved
		/// object and skips the import.
		/// </summary>
		public static KBObject Get(KBModel model, Guid type, string Name)
		{
			var Object = KBObject.Get(model, type, new QualifiedName(Name));
			if (Object == null)
			{
				Object = KBObjectUtils.New<KBObject>(model, new QualifiedName(Name), type);

				ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(Name), type).OuterXml, ImportExport.DoNotUpdateToolsImportOptions, Object);
				Object.Save();
			}
			return Object;
		}
	}
}
