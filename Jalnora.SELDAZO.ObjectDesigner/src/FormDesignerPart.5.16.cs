/*
 * Finds the objects in a model whose designer part is bound to a given generator manager. The
 * search walks every entity stored as this part type and resolves each one to a key. It keeps only
 * keys of the object type that manager generates, loads the object, and compares its part's own
 * generator manager id with the requested one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.NavigationProviders;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects.Factories;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Language.WinForms;
using Artech.Architecture.Language;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Language.Parser.Descriptor;
using Artech.Architecture.Language.Parser.Binder;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Factories;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Strings;
using Artech.Architecture.Common.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using SD.Framework.Entities;

using ReportExtended = Artech.Packages.Patterns.WorkWithWeb.Objects.ReportExtended;

using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.DataObjectDesignerStructure;
using Jalnora.SELDAZO.Common.Entities.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.GenexusBinding;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Represents a form designer part.
	/// </summary>
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder",
	Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Lazy iterator: none of the body, including the manager lookup, runs until the caller
		/// starts enumerating, and matching objects are yielded one at a time.
		/// </summary>
		private IEnumerable<KBObject> GetAllObjectsWithGeneratorManager(Guid genGuid, KBModel model)
		{
			IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				// Resolves the part entity to a compound key whose Type and Id identify an object;
				// entities with no such key are skipped.
				EntityKey key = model.GetCompoundKey(entity.Key);
				if (key == null)
					continue;
				// Filters on type before anything is loaded, so only objects of the type this
				// manager produces go further.
				if (key.Type != generatorManager.GetGeneratedObjectGuid())
					continue;

				KBObject kbObject;
				// Web panels load through the generic key lookup; any other type that passed the
				// filter is loaded as an SDPanel by its Id alone.
				if (key.Type == ObjClass.WebPanel)
					kbObject = KBObject.Get(model, key);
				else
					kbObject = SDPanel.Get(model, key.Id);
				if (kbObject == null)
					continue;
				FormDesignerPart genericFormDesignerPart = kbObject.Parts.Get<FormDesignerPart>();
				if (genericFormDesignerPart == null)
					continue;
				
				// An object of the right type may still have no manager set, or a different one;
				// both cases are skipped.
				Guid? gemObjectType = genericFormDesignerPart.GeneratorManagerGuid;
				if (!gemObjectType.HasValue)
					continue;

				if (gemObjectType.Value == genGuid)
				{
					yield return kbObject;
				}
			}
		}
	}
}
