/*
 * Lazily yields the model's objects whose FormDesigner part came from the given generator: it
 * scans entities of that part type, keeps those whose compound key type matches the generator's
 * generated object type, loads the object and checks the part's stored generator guid.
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
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description="Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private static IEnumerable<KBObject> GetObjectsByGenerator(Guid genGuid, KBModel model)
		{
			IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				// A null compound key skips the entity.
				EntityKey key = (EntityKey)model.GetCompoundKey(entity.Key);
				if (key != null && key.Type == generatorManager.GetGeneratedObjectGuid())
				{
					KBObject kbObject;
					// Web panels load by full key; any other matching type is loaded as an SDPanel
					// by id.
					if (key.Type == ObjClass.WebPanel)
					{
						kbObject = KBObject.Get(model, key);
					}
					else
					{
						kbObject = SDPanel.Get(model, key.Id);
					}
					if (kbObject != null)
					{
						FormDesignerPart part = kbObject.Parts.Get<FormDesignerPart>();
						// A matching key type is not enough: the part must also hold this
						// generator's guid, so parts with no guid are skipped.
						if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
						{
							yield return kbObject;
						}
					}
				}
			}
		}
	}
}
