/*
 * Lazily finds the objects in a model whose designer part is bound to a given generator manager.
 * It walks the part entities, resolves each one to its owning object and compares the stored
 * manager identifier.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	#region Part

	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public static IEnumerable<KBObject> GetRelatedEditor(KBModel model, Guid genGuid = default(Guid))
		{
			// The manager is resolved once per enumeration, and the type of object it generates
			// decides which owners get loaded.
			var gm = (IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(PartGuid))
			{
				EntityKey key = model.GetCompoundKey(entity.Key);
				if (key == null)
					continue;
				if (key.Type != gm.GetGeneratedObjectGuid())
					continue;

				// Web panels load through the generic object lookup, and any other matching type
				// loads as an SDPanel by id.
				KBObject obj = key.Type == ObjClass.WebPanel ? KBObject.Get(model, key) : SDPanel.Get(model, key.Id);
				FormDesignerPart part = obj?.Parts.Get<FormDesignerPart>();

				if (part != null)
				{
					var workfileManagerGuid = part.GeneratorManagerGuid;
					// Parts with no stored manager are skipped, not matched.
					if(!workfileManagerGuid.HasValue)
						continue;
					var guid = workfileManagerGuid.Value;
					if (guid == genGuid)
					{
						// Nothing runs until the caller enumerates, and each match is yielded as
						// soon as it is found.
						yield return obj;
					}
				}
			}
		}
	}
	#endregion
}
