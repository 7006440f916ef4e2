/*
 * Yields, lazily, each model object whose designer part is bound to the given generator manager.
 * It walks every entity of this part's type, resolves the owning object's compound key, and keeps
 * keys whose type equals the manager's generated object type. It then loads the object and its
 * designer part, and yields it only when the part's stored generator guid equals the requested
 * one.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public static IEnumerable<KBObject> GetEnumerator(KBModel model, Guid genGuid)
		{
			IGeneratorManager manager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in ((Model)model).GetEntitiesByType(PartGuid))
			{
				EntityKey entityKey = ((Model)model).GetCompoundKey(entity.Key);
				if (entityKey != null && entityKey.Type == manager.GetGeneratedObjectGuid())
				{
					FormDesignerPart part;
					KBObject obj;
					// Web panels load through the generic object lookup by full key; other types
					// load as SDPanel by id alone.
					if (entityKey.Type == ObjClass.WebPanel)
						obj = KBObject.Get(model, entityKey);
					else 
						obj = SDPanel.Get(model, entityKey.Id);
					
					if (obj != null)
					{
						part = obj.Parts.Get<FormDesignerPart>();
						if (part != null)
						{
							Guid? partGenGuid = part.GeneratorManagerGuid;
							// Parts with no stored generator guid are skipped.
							if (partGenGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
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
