/*
 * Lazily finds a model's objects whose designer part belongs to a given generator. It walks
 * entities of this part's type, keeps those whose key type matches the object type the generator
 * produces, loads each object, and yields it only if its designer part records that generator.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// An iterator, so nothing runs until the caller enumerates, and each match is yielded as
		/// it is found.
		/// </summary>
		public static IEnumerable<KBObject> GetObjects(KBModel model, Guid genGuid)
		{
			Package p = Package.GetPackage;
			IGeneratorManager genManager = p.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			IEnumerator<Entity> enumerator = ((Model)model).GetEntitiesByType(FormDesignerPart.PartGuid).GetEnumerator();

			try
			{
				while (enumerator.MoveNext())
				{
					Entity e = enumerator.Current;

					EntityKey key = (EntityKey)((Model)model).GetCompoundKey(e.Key);
					// Entities without a compound key are skipped.
					if (key == null)
					{
						continue;
					}

					if (key.Type != genManager.GetGeneratedObjectGuid())
					{
						continue;
					}

					KBObject obj;
					// The key type already equals the generator's object type here, so web panels
					// load through the general lookup and every other type loads as an SDPanel by
					// id.
					if (key.Type == ObjClass.WebPanel)
					{
						obj = KBObject.Get(model, key);
					}
					else
					{
						obj = SDPanel.Get(model, key.Id);
					}

					if( obj != null )
					{
						FormDesignerPart part = ((KBPartCollection<KBObject, KBObjectPart>)obj.Parts).Get<FormDesignerPart>();

						if (part != null)
						{
							// A part with no recorded generator guid is excluded.
							if (part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
							{
								yield return obj;
							}
						}
					}
				}
			}
			finally
			{
				// This also runs when the caller stops enumerating early, so the entity enumerator
				// is released either way.
				enumerator.Dispose();
			}
		}
	}
}
