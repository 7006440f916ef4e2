/*
 * Finds the objects in a model whose designer part belongs to a given generator. It walks the
 * model's part entities, resolves each to its owning object, and filters first on the object type
 * that generator produces, then on the generator id stored in the part. Results are yielded
 * lazily.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public static IEnumerable<KBObject> GetObjectsByGenerator(KBModel model, Guid genGuid)
		{
			// As an iterator, this lookup runs only when enumeration starts, not at the call.
			IGeneratorManager generatorManager = (IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in ((Model)model).GetEntitiesByType(PartGuid))
			{
				// Maps the part entity to the key of its owning object. Entities without one are
				// skipped.
				EntityKey key = (EntityKey)((Model)model).GetCompoundKey(entity.Key);
				if (key == null)
				{
					continue;
				}
				if (key.Type != generatorManager.GetGeneratedObjectGuid())
				{
					continue;
				}
				KBObject obj;
				// Web panels load through the generic key lookup. Any other matching type loads as
				// an SDPanel by id alone.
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
				// A part with no stored generator id is never yielded, even if the object type
				// matched.
				if (!part.GeneratorManagerGuid.HasValue)
				{
					continue;
				}
				if (part.GeneratorManagerGuid.Value == genGuid)
				{
					yield return obj;
				}
			}
		}
	}
}
