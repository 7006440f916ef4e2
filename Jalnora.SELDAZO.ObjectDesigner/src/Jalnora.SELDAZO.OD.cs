/*
 * Lazily yields the model's objects whose designer part is bound to a given generator, filtering
 * by the generator's object type first and then by the part's stored generator guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Events;

using Artech.Udm.Framework;

using Artech.Packages.Patterns;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;

using K2BObject = Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common.Parts;

using System.Xml.Serialization;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private static IEnumerable<KBObject> GetObjectsWithDesigner(KBModel model, Guid genGuid)
		{
			IGeneratorManager generatorManager = Package.GetPackage().GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				// Maps each designer part entity back to its owning object's key; entities without
				// one are skipped.
				EntityKey key = model.GetCompoundKey(entity.Key);
				if (key == null)
					continue;
				// Rejects owners of any type other than the one this generator produces, before
				// any object is loaded.
				if (key.Type != generatorManager.GetGeneratedObjectGuid())
					continue;

				KBObject obj;
				// Web panels load through KBObject.Get with the full key; any other owner type
				// loads as an SDPanel by id alone.
				if (key.Type == ObjClass.WebPanel)
					obj = KBObject.Get(model, key);
				else
					obj = SDPanel.Get(model, key.Id);

				if (obj == null)
					continue;

				FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
				if (part == null)
					continue;

				Guid? guid = part.GeneratorManagerGuid;
				if (!guid.HasValue)
					continue;

				guid = part.GeneratorManagerGuid;
				// A part with no generator guid was already skipped, so only exact matches are
				// yielded.
				if (guid.Value == genGuid)
					yield return obj;
			}
		}
	}
}
