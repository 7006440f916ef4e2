/*
 * Lazily yields the objects in a model whose designer part records a given generator, by walking
 * every designer part entity, keeping those whose owning object has the type that generator
 * produces, then matching the part's own generator guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;

using Artech.Udm.Framework;

using GarmeLin.WorkWithDevices.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Managers;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	#region General

	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// As an iterator, none of this body runs, not even the manager lookup, until the result is
		/// enumerated.
		/// </summary>
		private IEnumerable<KBObject> GetGeneratedObjects(Guid genGuid, KBModel model)
		{
			IGeneratorManager mgr = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach(Entity e in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				// Maps the part entity to its owning object's key; parts with no such key are
				// skipped.
				EntityKey eKey = model.GetCompoundKey(e.Key);
				if(eKey == null || eKey.Type != mgr.GetGeneratedObjectGuid())
					continue;

				KBObject obj;
				// Web panels load through the general lookup by key, and any other type through
				// the SD panel lookup by id.
				if(eKey.Type == ObjClass.WebPanel)
					obj = KBObject.Get(model, eKey);
				else
					obj = SDPanel.Get(model, eKey.Id);
				if(obj == null)
					continue;

				FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
				if(part == null)
					continue;

				Guid? mgrGuid = part.GeneratorManagerGuid;
				// Parts with no generator recorded are skipped, since reading Value on them would
				// throw.
				if(!mgrGuid.HasValue)
					continue;

				mgrGuid = part.GeneratorManagerGuid;
				if(mgrGuid.Value == genGuid)
					yield return obj;
			}
		}
	}
	#endregion
}
