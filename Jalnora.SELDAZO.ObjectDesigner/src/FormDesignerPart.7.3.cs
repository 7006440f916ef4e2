/*
 * Lazily yields the web panels or SD panels in a model whose designer part came from a given
 * generator. It walks every entity of this part's type, resolves each one's owning object through
 * its compound key, and filters by the object type the generator produces.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description="Designer")]
	[Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		internal static IEnumerable<KBObject> GetObjectsGeneratedBy(KBModel model, Guid genGuid)
		{
			IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in ((Model)model).GetEntitiesByType(PartGuid))
			{
				EntityKey key = ((Model)model).GetCompoundKey(entity.Key);
				// Entities with no owning key, or whose owner type differs from the generator's
				// object type, are skipped.
				if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
				{
					continue;
				}

				KBObject obj;
				// Web panels load through the generic lookup; any other matching type is fetched
				// as an SD panel by id.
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
				// A type match alone isn't enough: the part's stored generator guid must equal
				// genGuid, and a part with no guid is skipped.
				if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
				{
					yield return obj;
				}
			}
		}
	}
}
