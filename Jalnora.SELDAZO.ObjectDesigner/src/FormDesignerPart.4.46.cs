/*
 * Lazily yields the objects in a model whose designer part is tied to the generator given by
 * genGuid. It walks each entity of this part's type and resolves its compound key. It keeps only
 * keys whose type the generator produces, loads each object, then checks the generator guid
 * recorded on the loaded part.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.BL.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public static IEnumerable<KBObject> GetObjectsWithPlugins(KBModel model, Guid genGuid)
		{
			IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (var entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				EntityKey key = entity.Key;
				EntityKey key2 = model.GetCompoundKey(key);
				// A part without a compound key is skipped, as is one whose key type differs from
				// the generator's output type.
				if (key2 != null && key2.Type == generatorManager.GetGeneratedObjectGuid())
				{
					KBObject kBObject;
					// Web panels load through the general lookup; any other type loads as an
					// SDPanel by id.
					if (key2.Type == ObjClass.WebPanel)
					{
						kBObject = KBObject.Get(model, key2);
					}
					else
					{
						kBObject = SDPanel.Get(model, key2.Id);
					}

					if (kBObject != null)
					{
						FormDesignerPart formDesigner = kBObject.Parts.Get<FormDesignerPart>();

						if (formDesigner != null)
						{
							Guid? guid = formDesigner.GeneratorManagerGuid;
							// A part with no recorded generator guid is excluded, even when its
							// type matched.
							if (guid != null && guid.Value == genGuid)
							{
								yield return kBObject;
							}
						}
					}
				}
			}
		}
	}
}
