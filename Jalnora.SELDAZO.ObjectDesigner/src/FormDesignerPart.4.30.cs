/*
 * Lists the objects in a model whose designer part belongs to a given generator. It walks every
 * entity of this part's type and keeps those whose owning object type matches what the generator
 * produces. It loads each such object and yields it when the part records the same generator guid.
 * Results are produced lazily, so the model is read as the caller iterates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor ("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")] 
	[Guid ("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		internal static IEnumerable<KBObject> GetGeneratedObjects(KBModel model, Guid genGuid)
		{
			IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				EntityKey key = model.GetCompoundKey(entity.Key);
				// Skips entities that have no compound key, or whose owning type differs from the
				// generator's generated object type.
				if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
				{
					continue;
				}

				KBObject obj;
				// Web panels load through the general object lookup, and any other matching type
				// loads as an SDPanel by id.
				if (key.Type == ObjClass.WebPanel)
				{
					obj = KBObject.Get(model, key);
				}
				else
				{
					obj = SDPanel.Get(model, key.Id);
				}

				if (obj == null)
				{
					continue;
				}

				FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
				if (part == null)
				{
					continue;
				}

				Guid? partGenGuid = part.GeneratorManagerGuid;
				// A part with no recorded generator guid is left out.
				if (partGenGuid.HasValue && partGenGuid.Value == genGuid)
				{
					yield return obj;
				}
			}
		}
	}
}
