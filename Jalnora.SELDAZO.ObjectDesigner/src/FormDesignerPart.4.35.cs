/*
 * Finds the objects in a model whose designer part is bound to a given generator. It scans the
 * model's entities of this part's type and maps each one to its owning object's key. It loads that
 * object and keeps it only if the part's stored generator guid matches.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.XmlStructure;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Language.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Coordinates;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Layer;
using Artech.Architecture.Language.Constants;
using Artech.Architecture.Language.Characteristics;
using Artech.Architecture.Common;
using Artech.Architecture.Language.Characteristics.CommonCharacteristics;
using ForGen = Artech.Architecture.Language.Characteristics.ForGen;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common.Framework.Constants;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Compatible WebPanels
		/// <summary>
		/// Yields lazily, so the generator lookup and model scan run only when the caller
		/// enumerates, and again on each new enumeration.
		/// </summary>
		private static IEnumerable<KBObject> GetCompatibleWebPanels(KBModel model, Guid genGuid)
		{
			IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(PartGuid))
			{
				EntityKey key = model.GetCompoundKey(entity.Key);
				// Skips part entities with no compound key and those whose owner type differs from
				// the object type the generator produces.
				if (key != null && key.Type == generatorManager.GetGeneratedObjectGuid())
				{
					// A WebPanel key loads through the generic KBObject lookup; any other matching
					// type is loaded as an SDPanel by id.
					KBObject obj = key.Type == ObjClass.WebPanel
						? KBObject.Get(model, key) : SDPanel.Get(model, key.Id);
					if (obj != null)
					{
						FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
						// A type match alone is not enough: parts with no generator set, or set to
						// another generator, are skipped.
						if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
						{
							yield return obj;
						}
					}
				}
			}
		}

		#endregion
	}
}
