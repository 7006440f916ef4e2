/*
 * Finds the objects a given generator produced. Each stored designer part is traced through its
 * compound key to its owner, which is loaded as a web panel or otherwise as an SD panel, and
 * yielded only when its own designer part names that generator.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// As an iterator, nothing here runs, the manager lookup included, until the result is
		/// first enumerated.
		/// </summary>
		public static IEnumerable<KBObject> GetGeneratedObjects(Guid genGuid, KBModel model)
		{
			IGeneratorManager mgr = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				EntityKey eKey = model.GetCompoundKey(entity.Key);
				if (eKey != null)
				{
					// Skips parts whose owner is a type other than the one this generator
					// produces.
					if (eKey.Type == mgr.GetGeneratedObjectGuid())
					{
						Guid objType = eKey.Type;
						KBObject objWebPanel;
						if (objType == ObjClass.WebPanel)
						{
							objWebPanel = KBObject.Get(model, eKey);
						}
						else
						{
							int id = eKey.Id;
							// Owners other than web panels are loaded by numeric id instead of by
							// full key.
							objWebPanel = SDPanel.Get(model, id);
						}
						KBObject generatedObj = objWebPanel;
						if (generatedObj != null)
						{
							FormDesignerPart part = generatedObj.Parts.Get<FormDesignerPart>();
							if (part != null)
							{
								Guid? genMgrGuid = part.GeneratorManagerGuid;
								// Checking HasValue first skips parts with no recorded generator
								// rather than throwing.
								if (genMgrGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
								{
									yield return generatedObj;
								}
							}
						}
					}
				}
			}
		}
	}
}
