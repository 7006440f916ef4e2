/*
 * Yields the KB objects that a given generator produced. It walks every entity of the designer
 * part type, maps each to its owning object, and loads only owners of the generator's object type.
 * It keeps only those whose designer part records the same generator guid.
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
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private static IEnumerable<KBObject> GetGeneratedObjects(KBModel model, Guid genGuid)
		{
			IGeneratorManager manager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			foreach (Entity item in model.GetEntitiesByType(PartGuid))
			{
				// Maps the part entity to its owning object's key; entities without one are
				// skipped.
				EntityKey refKey = model.GetCompoundKey(item.Key);

				if (refKey != null)
				{
					if (refKey.Type == manager.GetGeneratedObjectGuid())
					{
						KBObject kbObj;
						// Web panels load through the generic KBObject.Get; any other matching
						// type loads as an SDPanel by id.
						if (refKey.Type == Genexus.Common.ObjClass.WebPanel)
							kbObj = KBObject.Get(model, refKey);
						else
							kbObj = SDPanel.Get(model, refKey.Id);

						if (kbObj != null)
						{
							FormDesignerPart part = kbObj.Parts.Get<FormDesignerPart>();

							if (part != null)
							{
								// A part with no recorded generator guid is excluded even when the
								// object type matches.
								if (part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
								{
									yield return kbObj;
								}
							}
						}
					}
				}
			}
		}
	}
}
