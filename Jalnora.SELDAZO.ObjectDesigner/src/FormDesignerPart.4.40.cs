/*
 * Lazily yields the model's objects whose designer part is tied to the given generator, and
 * nothing runs until the result is enumerated. It scans every designer-part entity, keeps those
 * whose compound key has the generator's object type, loads each object and checks the guid stored
 * in its part.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		internal static IEnumerable<KBObject> GetObjectsByGenerator(KBModel model, Guid genGuid)
		{
			IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				// Entities whose compound key is null are skipped.
				EntityKey objKey = model.GetCompoundKey(entity.Key);
				if (objKey != null && objKey.Type == generatorManager.GetGeneratedObjectGuid())
				{
					KBObject obj;
					// Web panels load by their full key; any other matching type loads as an
					// SDPanel by id.
					if (objKey.Type == ObjClass.WebPanel)
					{
						obj = KBObject.Get(model, objKey);
					}
					else
					{
						obj = SDPanel.Get(model, objKey.Id);
					}
					if (obj != null)
					{
						FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
						// A part with no generator guid set is excluded even when the object type
						// matched.
						if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
						{
							yield return obj;
						}
					}
				}
			}
		}
	}
}
