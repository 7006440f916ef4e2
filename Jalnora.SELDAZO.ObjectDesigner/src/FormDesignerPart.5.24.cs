/*
 * Lists the objects in a model whose designer part is bound to one generator manager, by lazily
 * walking every designer-part entity. Each entity's compound key is resolved to the object that
 * owns it. That object is kept only when its type matches the manager's generated object type and
 * its designer part names the same manager guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.Common.Validation;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Common.Util;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Xml.VariableTags;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.Udm.Framework.Controllers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private class FormEnumerable : IEnumerable<KBObject>
		{
			private System.Guid genGuid;
			private KBModel model;
			public FormEnumerable(System.Guid genGuid, KBModel model)
			{
				this.genGuid = genGuid;
				this.model = model;
			}

			public IEnumerator<KBObject> GetEnumerator()
			{
				// The manager is looked up when iteration first starts, once per enumerator, not
				// when the enumerable is constructed.
				IGeneratorManager genM = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
				foreach (Entity obj in model.GetEntitiesByType(FormDesignerPart.PartGuid))
				{
					Udm.Framework.EntityKey key = model.GetCompoundKey(obj.Key);
					if (key == null)
					{
						continue;
					}
					if (!(key.Type == genM.GetGeneratedObjectGuid()))
						continue;
					// Web panels are loaded by their full key; every other matching type is loaded
					// through SDPanel by id alone.
					KBObject obj2 = (key.Type == Jalnora.Genexus.Common.ObjClass.WebPanel ? KBObject.Get(model, key) : SDPanel.Get(model, key.Id));
					if (obj2 == null)
					{
						continue;
					}
					FormDesignerPart p = obj2.Parts.Get<FormDesignerPart>();
					if (p != null)
					{
						System.Guid? guidM = p.GeneratorManagerGuid;
						// A part with no manager guid set is skipped rather than treated as a
						// match.
						if (guidM.HasValue && p.GeneratorManagerGuid.Value == genGuid)
						{
							yield return obj2;
						}
					}
				}
			}

			/// <summary>
			/// Non-generic enumeration delegates to the generic iterator, so both yield the same
			/// sequence.
			/// </summary>
			System.Collections.IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}
		}
	}
}
