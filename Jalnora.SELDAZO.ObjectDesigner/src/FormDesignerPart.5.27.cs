/*
 * Lazily yields the objects whose form designer part is bound to a given generator: entities of
 * this part's type are mapped to their parent keys, filtered by the generator's generated object
 * type, loaded, and kept only when the part's stored generator guid matches.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart: KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {   
		public static IEnumerable<KBObject> GetEnumerator(KBModel model, Guid genGuid)
		{ 
			IGeneratorManager gMgr = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			var entities = model.GetEntitiesByType(PartGuid);
			foreach (Entity e in entities)
			{	
				KBObject obj = null;
				EntityKey key = model.GetCompoundKey(e.Key);
				// Entities without a compound parent key are skipped.
				if (key == null)
				{
					continue;
				}
				Guid parentType = key.Type;
				if (!parentType.Equals(gMgr.GetGeneratedObjectGuid()))
				{
					continue;
				}
				bool isWebPanel = parentType.Equals(Jalnora.Genexus.Common.ObjClass.WebPanel);
				if (isWebPanel)
				{
					obj = KBObject.Get(model, key);
				}
				else
				{
					// Any parent that passed the type filter but is not a web panel is loaded by
					// id through SDPanel.Get rather than by its full key.
					obj = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
				}
				if (obj != null)
				{
					FormDesignerPart formDesigner = obj.Parts.Get<FormDesignerPart>();
					if (formDesigner != null)
					{
						// Parts with no recorded generator guid never match, so they are left out.
						if (formDesigner.GeneratorManagerGuid.HasValue)
						{
							Guid? formGenGuid = formDesigner.GeneratorManagerGuid;
							if (formGenGuid.Value.Equals(genGuid))
							{
								yield return obj;
							}
						}
					}
				}
			}
		}  
	}  
}
