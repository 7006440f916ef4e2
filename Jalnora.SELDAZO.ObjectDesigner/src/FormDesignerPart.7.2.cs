/*
 * Finds the model's objects whose designer part is bound to a given generator. It scans the
 * designer part entities, resolves each one's owning object through its compound key, and yields
 * the object only when the owner's type is the type this generator produces and the part itself
 * records this generator's guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Because this is an iterator, the generator manager lookup and the model scan run only
		/// when the result is enumerated.
		/// </summary>
		public static IEnumerable<KBObject> GetObjectsWithGenerator(KBModel model, Guid genGuid)
		{
			IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				EntityKey key = model.GetCompoundKey(entity.Key);
				// Skips entities that have no compound key or whose owner type differs from the
				// type this generator produces.
				if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
					continue;

				KBObject kbObject;
				// Web panels are loaded by their full key; every other owner type is loaded
				// through SDPanel.Get by id.
				if (key.Type == ObjClass.WebPanel)
					kbObject = KBObject.Get(model, key);
				else
					kbObject = SDPanel.Get(model, key.Id);

				if (kbObject == null)
					continue;

				FormDesignerPart designerPart = kbObject.Parts.Get<FormDesignerPart>();
				// A matching owner type is not enough: the part must hold this exact generator
				// guid, so parts with no stored guid are excluded.
				if (designerPart != null && designerPart.GeneratorManagerGuid.HasValue && designerPart.GeneratorManagerGuid.Value == genGuid)
					yield return kbObject;
			}
		}
	}
}
