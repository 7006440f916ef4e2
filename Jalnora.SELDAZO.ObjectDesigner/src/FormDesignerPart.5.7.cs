/*
 * Lists the objects in a model whose designer part is bound to the given generator. Because this
 * is an iterator, the generator manager lookup and the entity scan run only when enumeration
 * starts. Each designer part entity is mapped to its owning object's key, filtered by the
 * manager's generated object type, loaded, and kept only if its stored generator guid matches.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Udm.Framework;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner",
		"Artech.SELDAZO.ObjectDesigner.Resources, Folder",
		Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private IEnumerable<KBObject> DesignerObjectGeneratorTemplates(Guid genGuid, KBModel model)
		{
			IEnumerator<Entity> enumerator = null;
			KBObject _instance = null;
			IGeneratorManager im = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			try
			{
				if (enumerator == null)
				{
					enumerator = model.GetEntitiesByType(FormDesignerPart.PartGuid).GetEnumerator();
				}
				while (enumerator.MoveNext())
				{
					FormDesignerPart d = null;
					Guid? gotGuid;
					Entity cur = enumerator.Current;
					EntityKey KBObjectGuid = model.GetCompoundKey(cur.Key);
					// Entities with no owning key, or of another object type, are skipped before
					// any object is loaded.
					if (KBObjectGuid != null && KBObjectGuid.Type == im.GetGeneratedObjectGuid())
					{
						// Web panels load through the generic lookup, and every other type loads
						// as a panel by id.
						if (KBObjectGuid.Type == Jalnora.Genexus.Common.ObjClass.WebPanel)
						{
							_instance = KBObject.Get(model, KBObjectGuid);
						}
						else
						{
							_instance = SDPanel.Get(model, KBObjectGuid.Id);
						}
						if (_instance != null)
						{
							d = _instance.Parts.Get<FormDesignerPart>();
							if (d != null)
							{
								gotGuid = d.GeneratorManagerGuid;
								// A part with no stored generator guid never matches.
								if (gotGuid.HasValue && gotGuid.Value == genGuid)
								{
									yield return _instance;
								}
							}
						}
					}
				}

			}
			finally
			{
				// This runs even when the caller stops early, because disposing the iterator runs
				// the finally block.
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}

		}

	}

}
