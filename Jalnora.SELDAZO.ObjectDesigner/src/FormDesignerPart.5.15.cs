/*
 * Finds the model objects whose designer part records a given generator manager. It walks every
 * entity of the designer part type, keeps only those whose owning object type matches what that
 * manager generates, then loads the object and checks its part, yielding matches lazily.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	#region FormDesignerPart
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Deferred iterator: nothing, including the manager lookup, runs until enumeration begins.
		/// </summary>
		internal static IEnumerable<KBObject> GetGeneratedObjects(Guid genGuid, KBModel model)
		{
			IGeneratorManager manager = (IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				EntityKey key = (EntityKey)model.GetCompoundKey(entity.Key);
				if (key == null)
					continue;
				// Entities of other object types are skipped here, before any object is loaded.
				if (key.Type != manager.GetGeneratedObjectGuid())
					continue;

				KBObject obj;
				// Web panels load through the generic key lookup; any other accepted type is
				// loaded as an SDPanel by id.
				if (key.Type == ObjClass.WebPanel)
					obj = KBObject.Get(model, key);
				else
					obj = SDPanel.Get(model, key.Id);

				if (obj == null)
					continue;

				FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
				if (part == null)
					continue;

				// A part with no recorded manager guid never matches.
				if (part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
					yield return obj;
			}
		}
	}
	#endregion
}
