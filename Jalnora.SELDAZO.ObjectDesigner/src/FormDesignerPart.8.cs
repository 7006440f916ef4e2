/*
 * Lazily yields the model's objects whose designer part came from a given generator, first keeping
 * stored designer parts whose owner is the type that generator produces, then checking the
 * generator id saved on each part.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private static IEnumerable<KBObject> GetObjectsByGenerator(Guid genGuid, KBModel model)
		{
			IGeneratorManager generatorManager = ((IGeneratorManagers)Package.GetPackage.GetIGeneratorsManagers()).GetGeneratorManager(genGuid);
			foreach (Entity entity in ((Model)model).GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				// Each entity is a designer part; its compound key names the owning object, and
				// null keys are skipped.
				EntityKey key = (EntityKey)((Model)model).GetCompoundKey(entity.Key);
				if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
				{
					continue;
				}
				// Web panels load through the general object lookup; any other matching type loads
				// as an SD panel by id.
				KBObject obj = key.Type == ObjClass.WebPanel ? KBObject.Get(model, key) : SDPanel.Get(model, key.Id);
				if (obj == null)
				{
					continue;
				}
				FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
				// Parts with no stored generator id never match.
				if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
				{
					yield return obj;
				}
			}
		}
	}
}
