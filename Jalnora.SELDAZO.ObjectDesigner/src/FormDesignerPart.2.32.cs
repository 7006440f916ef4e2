/*
 * Validates a designer part and keeps the KB objects generated from its nodes in step with it
 * around a save. Validation combines the base check, the generator manager's pre-validation and
 * each node's own check. On save, a part whose object is in the imported list is released;
 * otherwise its content is regenerated when the part, or a web panel's form, is new or changed.
 * After the save, the generator manager saves, generated objects are released, then each node's
 * generators create, rename, update or drop their objects, and generated objects not produced in
 * that pass are queued for removal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Topics;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Base;
using Artech.Genexus.Common.Interop;
using Artech.Architecture.UI.Framework.Services;
using Diagnostics = System.Diagnostics;
using LanviRa.UI;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public override bool ValidateData(OutputMessages output)
		{
			bool ret;

			// The base result is returned as is when there is no generator manager, so node checks
			// are skipped in that case.
			ret = base.ValidateData(output);

			if (GeneratorManager == null)
			{
				return ret;
			}

			// With &&, BeforeFormValidate is only called when the base check passed; a failed base
			// check skips it and leaves ret false.
			ret = ret && GeneratorManager.BeforeFormValidate(this);

			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				// The non-short-circuit &= runs every node's ValidateData even after a failure, so
				// each node adds its messages to output.
				ret &= node.ValidateData(output);
			}

			return ret;
		}
		
		#region Connector
		
		public KBObject SDPanel
		{
			get
			{
				IGxDocument doc;
				// A part whose object is not an SDPanel yields null.
				SDPanel panel = KBObject as SDPanel;
				if (panel == null)
				{
					return null;
				}
				// When the panel is open in an editor, the document's object is returned instead
				// of the part's own, so callers see the edited instance; a document object that is
				// not an SDPanel also yields null.
				if (UIServices.DocumentManager.IsOpenDocument(panel, out doc))
				{
					panel = doc.KBObject as SDPanel;
				}
				return panel;
			}
		}
		
		#endregion
		
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart formPart = (FormDesignerPart)part;
			formPart.GeneratorManager.UpdateResources(formPart);
			IEnumerable<ResourceDefAttribute> resourcesDef = formPart.GeneratorManager.GetResourcesDefinitionAttributes();

			// Only resource definitions flagged as generator parameters are considered.
			foreach (ResourceDefAttribute rda in resourcesDef.Where(res => res.IsGenerParam))
			{
				// The property value is parsed as a Version and compared with the definition's
				// version; content is set only on a match, e.g. stored "2.0" against 2.0 is
				// applied, stored "1.0" against 2.0 is skipped.
				if (new Version(formPart.GetPropertyValue<string>(rda.PropName)) != rda.Version)
				{
					continue;
				}

				formPart.GeneratorManager.SetContentByAttribute(formPart.Model, rda);
			}
		}
		
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// An object imported as a web panel in this save is released and not regenerated.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}
			if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}

		public static void GenerateObjectContent(FormDesignerPart part)
		{
			string message;
			BaseCollection<FormVariable> variablesAdded;
			BaseCollection<FormVariable> variablesUpdated;
			BaseCollection<FormVariable> variablesDeleted;
			BaseCollection<MethodCode> methodsAdded;
			BaseCollection<MethodCode> methodsDeleted;
			BaseCollection<ReplaceMethod> methodsReplaced;

			int retAuthorization;
			// Generation stops silently when authorization fails; the returned code and message
			// are not used.
			if (!HelperPol.CheckAuthorization(part.KBObject.Model, (KBModel)part.Model, out retAuthorization, out message))
			{
				return;
			}

			// The dynamic layout root is repopulated only for new or changed parts, so an
			// unchanged part keeps its existing layout.
			if ((part.IsNew || part.DirtyProperties.Count > 0) && part.GetPrototypeNode() is BaseDesignerDynamicLayoutRootNode)
			{
				DynamicLayoutHelper.PopulateRootNode(part.GetPrototypeNode() as BaseDesignerDynamicLayoutRootNode);
			}

			// The added, updated, deleted and replaced variables and methods computed here are
			// shown to the user on the next line.
			UpdateObject(part, out variablesAdded, out variablesUpdated, out variablesDeleted, out methodsAdded, out methodsDeleted, out methodsReplaced);
			
			part.ShowMessages(variablesAdded, variablesDeleted, variablesUpdated, methodsAdded, methodsDeleted, methodsReplaced);
		}

		private static bool ShouldUpdateObjectContents(object part)
		{
			WebPanel webPanel;
			Guid? generatorManagerGuid;
			WebFormPart webFormPart;

			generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			// Without a generator manager GUID nothing is regenerated, even for a new part; this
			// check comes before the IsNew check.
			if (!generatorManagerGuid.HasValue)
			{
				return false;
			}

			if (((FormDesignerPart)part).IsNew)
			{
				return true;
			}

			if (((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			// For a web panel, a new or changed WebFormPart also forces regeneration even when
			// this part is unchanged.
			webPanel = ((FormDesignerPart)part).KBObject as WebPanel;
			if (webPanel != null)
			{
				webFormPart = webPanel.Parts.Get<WebFormPart>();
				if (webFormPart.IsNew)
				{
					return true;
				}
				return webFormPart.DirtyProperties.Count > 0;
			}
			return false;
		}
		
		internal static void AfterSaveKBObject(object part)
		{
			// The manager saves first; generated objects are then released before the nodes
			// regenerate theirs, and removals are decided last from what that pass produced.
			GeneratorManager generatorPartBusinessService = ((FormDesignerPart)part).GeneratorManager as GeneratorManager;
			generatorPartBusinessService.Save(part);
			ReleaseGeneratedObjects(part);
			UpdateGeneratedObjects(part);
		}

		#region Generate the object
		
		public void UpdateObject()
		{
			BaseCollection<FormVariable> variablesAdded;
			BaseCollection<FormVariable> variablesUpdated;
			BaseCollection<FormVariable> variablesDeleted;
			BaseCollection<MethodCode> methodsAdded;
			BaseCollection<MethodCode> methodsDeleted;
			BaseCollection<ReplaceMethod> methodsReplaced;
			
			// Runs the same update as GenerateObjectContent but discards the change lists, so no
			// messages are shown.
			UpdateObject((object)this, out variablesAdded, out variablesUpdated, out variablesDeleted, out methodsAdded, out methodsDeleted, out methodsReplaced);
		}

		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			// Logs the object's key, type and the model name before it is detached.
			CommonServices.Output.AddLine(string.Format(Messages.ReleasingDesignerGeneratedObject, ((KBObject)objectToRelease).Key, ((Entity)objectToRelease).TypeName, ((KBObject)((FormDesignerPart)part).KBObject).Model.Name));

			((KBObject)objectToRelease).SetParent(((KBObject)((FormDesignerPart)part).KBObject).Parent);
			((PropertiesObject)objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}

		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The object is looked up by the generator's type and name within the module of the
			// part's object.
			return ((KBModel)part.Model).Environment.Repository.Get(objectGenerator.GetGeneratorType(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
		}

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator generator in (node as IGenerateObject).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, generator, objectsToGenerate);
				}
			}
			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> ret = new BaseCollection<KBObject>();

			// Dependency references pointing to the part's object are scanned, and only objects on
			// the From side that carry the designer flag are kept.
			foreach (EntityReference entityReference in ((KBObjectPart)part).KBObject.GetReferencesTo(LinkType.Dependency))
			{
				KBObject fromObject = KBObject.Get(((KBObjectPart)part).Model, entityReference.From);

				if (fromObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
				{
					ret.Add(fromObject);
				}
			}
			return ret;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// Any flagged object that the current pass did not produce is queued for removal.
			foreach (KBObject objectToRemove in ListOfGeneratedObjects(part).Where(referenceToRemove => !objectsToGenerate.Contains(referenceToRemove)))
			{
				((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
			}
		}

		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			KBObject objectToUpdate;

			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject generatedObject = null;

				// No stored GUID for this generator id means the object has never been generated,
				// so a new one is created.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					generatedObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					// The stored GUID points to an object that no longer exists; it is recreated
					// and given the stored GUID so the node's link stays valid.
					if (generatedObject == null)
					{
						generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						generatedObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					// A name differing from the generator's name causes a rename, which is logged;
					// otherwise an update is logged after a blank line.
					if (generatedObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedObject.Name));
						generatedObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine(string.Empty);
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}

					Generator.Generator.SetParentObject(part, generatedObject);
				}
				// Every generated object, new or existing, is refreshed from the generator, saved
				// and recorded so UpdateGeneratedObjectsToRemove keeps it.
				Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
				generatedObject.Save();
				generatedObjects.Add(generatedObject);
			}
			else if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
			{
				// A generator that no longer produces an object but still has a stored GUID gets
				// that object queued for removal if it exists, and the GUID is cleared either way.
				objectToUpdate = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
				if (objectToUpdate != null)
				{
					((FormDesignerPart)part).AddObjectToRemove(objectToUpdate);
				}

				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
			}
		}
		#endregion
	}
}
