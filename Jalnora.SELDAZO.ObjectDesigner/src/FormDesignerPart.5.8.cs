/*
 * Lazily finds the model's objects whose designer part belongs to a given generator, mapping each
 * part entity to its owning object and filtering first by object type, then by the part's stored
 * generator guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
#pragma warning disable 1591

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public static IEnumerable<KBObject> GetObjectsWithDynamicSrc(KBModel model, Guid genGuid)
		{
			// This is an iterator, so the manager is looked up only when enumeration starts.
			IGeneratorManager manager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			foreach (Entity entity in model.GetEntitiesByType(PartGuid))
			{
				// Maps the part entity to its owning object's key; a null key is skipped.
				EntityKey key = model.GetCompoundKey(entity.Key);

				if (key != null && key.Type == manager.GetGeneratedObjectGuid())
				{
					KBObject item;
					// Web panels load through the generic getter; any other matching type loads as
					// an SDPanel by id.
					if (key.Type == ObjClass.WebPanel)
						item = KBObject.Get(model, key);
					else
						item = SDPanel.Get(model, key.Id);
			
					if(item != null)
					{
						FormDesignerPart formProperties = item.Parts.Get<FormDesignerPart>();
						if (formProperties != null)
						{
							Guid? genManagerGuid = formProperties.GeneratorManagerGuid;
							// An unset guid never matches.
							if (genManagerGuid.HasValue && genManagerGuid.Value == genGuid)
								yield return item;
						}
					}
				}
			}
		}
	}
}

#pragma warning restore 1591
