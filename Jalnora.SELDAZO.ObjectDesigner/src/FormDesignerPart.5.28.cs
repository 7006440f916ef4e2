/*
 * Lazily yields the model objects whose designer part is tied to a given generator. It walks each
 * stored entity of this part type, maps it to its owning object's key, keeps objects of the
 * generator's output type, loads them, and checks each part's recorded generator guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public static IEnumerable<KBObject> GetObjectsByGenerator(KBModel model, Guid genGuid)
		{
			// Because the method is an iterator, this lookup runs only when enumeration begins,
			// not at the call.
			IGeneratorManager generatorManager = (IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in ((Model)model).GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				EntityKey key = (EntityKey)((Model)model).GetCompoundKey(entity.Key);
				if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
				{
					continue;
				}

				KBObject obj;
				// Web panels load by their full key; any other matching type loads as an SDPanel
				// by id alone.
				if (key.Type == ObjClass.WebPanel)
				{
					obj = KBObject.Get(model, key);
				}
				else
				{
					obj = SDPanel.Get(model, key.Id);
				}

				if (obj == null)
				{
					continue;
				}

				FormDesignerPart formDesignerPart = obj.Parts.Get<FormDesignerPart>();
				if (formDesignerPart == null)
				{
					continue;
				}

				Guid? partGenerator = formDesignerPart.GeneratorManagerGuid;
				// A part with no generator guid set is excluded, as is one set to another
				// generator.
				if (partGenerator.HasValue && partGenerator.Value == genGuid)
				{
					yield return obj;
				}
			}
		}
	}
}
