/*
 * Yields, lazily, the objects of a model whose designer part was made by a given generator. It
 * scans every entity of this part's type, resolves its compound key to an object, and keeps only
 * those whose part stores the same generator guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;


namespace Jalnora.SELDAZO.ObjectDesigner {

	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description="Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource {

		#region Enumerators

		public static IEnumerable<KBObject> GetObjectsByGenerator(KBModel model, Guid genGuid) {
			IGeneratorManager manager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid)) {
				EntityKey key = model.GetCompoundKey(entity.Key);
				// Skips keys that are missing or whose type differs from the generator's object
				// type, before any object is loaded.
				if (key == null || key.Type != manager.GetGeneratedObjectGuid())
					continue;

				KBObject obj;
				// Web panels load by full key; other matching types load as SD panels by id.
				if (key.Type == ObjClass.WebPanel)
					obj = KBObject.Get(model, key);
				else
					obj = SDPanel.Get(model, key.Id);
				if (obj == null)
					continue;

				FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
				// A part with no stored generator guid is excluded.
				if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
					yield return obj;
			}
		}
		#endregion
	}
}
