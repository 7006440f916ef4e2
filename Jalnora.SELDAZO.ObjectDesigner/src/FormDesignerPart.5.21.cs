/*
 * Lazily yields the web panels or SD panels in a model whose FormDesigner part stores a given
 * generator manager guid. Entities of type PartGuid are scanned and kept only if their object type
 * matches the manager's generated object type. Each kept object is then loaded and its part's
 * stored manager guid compared with the one given.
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

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart: KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{			
		/// <summary>
		/// Returns an enumerator to iterate over the objects whose designer part is resolved by the generator manager passed as parameter.
		/// </summary>
		/// <param name="model">Given model.</param>
		/// <param name="genGuid">Generator Manager Guid.</param>
		public static IEnumerable<KBObject> GetObjectsWithUIGenerationResolvedByGenerationManager(KBModel model, Guid genGuid)
		{
			// The manager is resolved once, before the scan. Its generated object guid is the
			// object type every yielded entity must have.
			IGeneratorManager resolvedManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			foreach (Entity entity in model.GetEntitiesByType(PartGuid))
			{
				EntityKey key = (EntityKey)model.GetCompoundKey(entity.Key);

				// A null compound key skips the entity, as does any object type other than the one
				// this manager generates.
				if (key != null && key.Type == resolvedManager.GetGeneratedObjectGuid())
				{
					KBObject obj;

					// Web panels load through the generic KBObject.Get with the full key. Any
					// other matching type loads as an SDPanel by id alone.
					if (key.Type == ObjClass.WebPanel)
						obj = KBObject.Get(model, key);
					else
						obj = SDPanel.Get(model, key.Id);

					if (obj != null)
					{
						FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();

						if (part != null)
						{
							Guid? managerGuid = part.GeneratorManagerGuid;

							// A part with no stored manager guid is skipped even when its object
							// type matches, so the type test alone never yields an object.
							if (managerGuid.HasValue)
							{
								if (part.GeneratorManagerGuid.Value == genGuid)
									yield return obj;
							}
						}
					}
				}
			}
		}
	}
}
