/*
 * Yields the model's objects whose designer part was produced by a given generator. It looks up
 * that generator's manager and scans each entity of this part type. It keeps only those whose
 * owning object type equals the generator's output type, loads each one, and returns it only if
 * its designer part records the same generator guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using Jalnora.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Helper;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	#region Descriptors
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, ISource, IOptionalPart
	{
		/// <summary>
		/// Being an iterator, nothing runs until the result is enumerated, and each new enumeration
		/// repeats the manager lookup and model scan.
		/// </summary>
		public static IEnumerable<KBObject> GetDependantsGeneratedBy(Guid genGuid, KBModel model)
		{
			IGeneratorManagers managers =
				Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetIGeneratorsManagers();

			IGeneratorManager generatorMgr =
				(IGeneratorManager)managers.GetGeneratorManager(genGuid);

			foreach (Entity entity in model.GetEntitiesByType(PartGuid))
			{
				EntityKey key = model.GetCompoundKey(entity.Key);
				// Entities without a compound key are skipped; the type test drops objects of
				// other types before anything is loaded.
				if (key != null && key.Type == generatorMgr.GetGeneratedObjectGuid())
				{
					// Only web panel keys load through KBObject.Get; every other matching type is
					// loaded by id as an SDPanel.
					KBObject dependent = key.Type == ObjClass.WebPanel
						? KBObject.Get(model, key)
						: SDPanel.Get(model, key.Id);

					if (dependent != null)
					{
						FormDesignerPart dependantFormDesigner = 
							dependent.Parts.Get<FormDesignerPart>();

						if (dependantFormDesigner != null)
						{
							Guid? dependentGeneratorManager = dependantFormDesigner.GeneratorManagerGuid;

							// A part with no recorded generator guid never matches, even when its
							// object type does.
							if (dependentGeneratorManager.HasValue && dependentGeneratorManager.Value == genGuid)
							{
								yield return dependent;
							}
						}
					}
				}
			}
		}
	}
	#endregion
}
