/*
 * Lazily yields the objects whose designer part was produced by the given generator. It walks the
 * model's designer-part entities and keeps those whose key type is the generator's generated
 * object type. It then loads each as a web panel or SD panel and checks the generator recorded on
 * its designer part.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		static IEnumerable<KBObject> FormsGeneratedByGXDesigner(Guid genGuid, KBModel model)
		{
			Managers.IGeneratorManager generatorMan = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			var entityList = model.GetEntitiesByType(FormDesignerPart.PartGuid);

			foreach (Jalnora.Udm.Framework.Entity ee in entityList)
			{
				EntityKey entityKey = (EntityKey)model.GetCompoundKey(ee.Key);
				// Entities without a compound key are skipped before their type is read.
				if (entityKey == null)
					continue;

				// A generator's objects share one type, so entities of any other object type are
				// dropped here.
				if (entityKey.Type != generatorMan.GetGeneratedObjectGuid())
					continue;

				KBObject kbObj;
				// Web panels load by their full key; any other type loads as an SD panel by
				// numeric Id only.
				if (entityKey.Type == ObjClass.WebPanel)
					kbObj = KBObject.Get(model, entityKey);
				else
				{
					int sdPanelID = entityKey.Id;
					kbObj = SDPanel.Get(model, sdPanelID);
				}

				if (kbObj != null)
				{
					KBPartCollection<KBObject, KBObjectPart> collection = kbObj.Parts;
					FormDesignerPart formDesigner = collection.Get<FormDesignerPart>();

					if (formDesigner != null)
					{
						// A part with no recorded generator fails the HasValue test and is never
						// yielded.
						Guid? genManagerGuid = formDesigner.GeneratorManagerGuid; //Can be null.
						if (genManagerGuid.HasValue && formDesigner.GeneratorManagerGuid.Value == genGuid)
							yield return kbObj;
					}
				}
			}
		}
	}
}
