/*
 * Validates a designer part, regenerates its object's content on save, and keeps the KB objects
 * its nodes generate in step with the design. On save, OnSaveKBObject either releases an object
 * found in the imported web panel list or, when ShouldUpdateObjectContents allows it, runs
 * GenerateObjectContent. That method checks authorization, imports newer generator resources and
 * may rebuild the dynamic layout. It then updates the object between the generator's pre-update
 * and post-update hooks. After the save, AfterSaveKBObject runs the post-save hook and
 * UpdateGeneratedObjects, which creates, renames or updates each object asked for and queues stale
 * ones for removal. The static _importingResources flag is shared by ImportGeneratorResources and
 * GenerateObjectContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using LanviRa.Utils;
using GarmeLin.WorkWithDevices.Objects;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]

	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ValidateData(OutputMessages output)
		{
			// With no generator manager, only the mandatory property check decides the result and
			// the nodes are not validated.
			bool result = ValidateObjectMandatoryProperties(output);
			if (GeneratorManager == null)
				return result;

			// The generator's own validation runs only when the mandatory properties passed, so a
			// failure there skips it.
			if (result)
			{
				result = GetGeneratorManager().ValidateDesignerPart(this);
			}

			// Uses &= so every node still validates and writes its messages after an earlier
			// failure; any failing node makes the whole result false.
			foreach (var node in GetNodesCollection(true))
				result &= node.ValidateDataInternal(output);

			return result;
		}
		public KBObject SDPanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// When the object is an SDPanel that is open in an editor, returns the open
				// document's instance, so callers see the in-editor object; otherwise returns the
				// part's own object, or null if it is not an SDPanel.
				SDPanel sdPanel = Object as SDPanel;
				IGxDocument document;
				if (sdPanel != null && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
				{
					return document.Instance as SDPanel;
				}
				return sdPanel;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// The static flag stops a nested call from importing again while an import is running;
			// it is reset even if an import step throws.
			if (!_importingResources && !IsModelReadOnly(part.Model))
			{
				_importingResources = true;
				try
				{
				part.GeneratorManager.InitializeResources(part);
				// A resource is imported only when the version stored in the model property is
				// older than the generator's version for it.
				foreach (var resource in part.GeneratorManager.GetResourcesDefinitionAttributes().Where(x => new Version(part.Properties.GetPropertyValue<string>(x.ModelVersionPropertyStaticName)).CompareTo(x.GeneratorVersion) < 0))
				{
					// Example: a stored version of 2.1 against a generator version of 2.3 compares
					// below zero, so the resource is added or updated; a stored 2.3 is skipped.
					part.GeneratorManager.AddOrUpdateResource(part.Model, resource);
				}
				}
				finally
				{
				_importingResources = false;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// A null list counts as no imports; an object in the list is released rather than
			// regenerated.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
			}
			else if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int authorizationResult = 0;
			string unauthorizedMessage = string.Empty;
			byte unauthorizedReason;
			// Authorization is checked first; on failure the message is shown and nothing is
			// imported or generated.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.GeneratorId, part.Model, out authorizationResult, out unauthorizedMessage, out unauthorizedReason))
			{
				part.GeneratorManager.ShowUnauthorizedMessage(unauthorizedMessage, unauthorizedReason);
				return;
			}
			// Generation started while resources are being imported does nothing, so an import
			// step cannot trigger a nested regeneration.
			if (_importingResources)
				return;

			ImportGeneratorResources(part);
			// The General output pane is cleared before the start line is written, so it holds
			// only this run's messages.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Messages.DesignerGenerationStarted, part.KBObject.QualifiedName.ToString()));

			// The dynamic layout is rebuilt only when the part or its properties changed and the
			// generator is of the dynamic layout type; the as cast yields null when the root node
			// is not a dynamic layout root.
			if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
			{
				GenerateDynamicLayoutContent(part.RootNode as BaseDesignerDynamicLayoutRootNode);
			}

			(part.GeneratorManager as GeneratorManager).GenerateFormPreUpdateKBObject(part);
			// Steps run in a fixed order: pre-update hook, in-memory messages, UpdateObject with
			// pre-validation, messages shown, UpdateContent, and finally the post-update hook.
			part.SetInMemoryUpdateMessages();

			BaseCollection<FormVariable> messages, errors, warnings;
			BaseCollection<MethodCode> following, preceding;
			BaseCollection<ReplaceMethod> replacements;
			UpdateObject(part, true, out messages, out errors, out warnings, out following, out preceding, out replacements);
			part.ShowMessages(messages, warnings, errors, following, preceding, replacements);

			part.UpdateContent();
			(part.GeneratorManager as GeneratorManager).GenerateFormPostUpdateKBObject(part);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			// The cast throws if anything other than a FormDesignerPart is passed.
			FormDesignerPart fdesignerpart = (FormDesignerPart)part;

			(fdesignerpart.GeneratorManager as GeneratorManager).GenerateFormPostSaveKBObject(fdesignerpart);
			// Generated objects are synced after the post-save hook and before
			// UpdateObjectForUpgrade.
			UpdateGeneratedObjects(part);
			fdesignerpart.UpdateObjectForUpgrade();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ShouldUpdateObjectContents(object part)
		{
			FormDesignerPart fdesignerpart = (FormDesignerPart)part;
			// Without a generator manager GUID, or in a read-only model, content is never updated;
			// changes to the part itself always trigger it.
			if (!fdesignerpart.GeneratorManagerGuid.HasValue)
				return false;
			if (IsModelReadOnly(fdesignerpart.Model))
				return false;
			if (fdesignerpart.Dirty || fdesignerpart.DirtyProperties.Count > 0)
				return true;
			// For an unchanged part, only a WebPanel can still qualify, through a change in its
			// WebFormPart; for example, an edited web form on an untouched designer returns true.
			if (!(fdesignerpart.KBObject is WebPanel))
				return false;

			WebFormPart part2 = fdesignerpart.KBObject.Parts.Get<WebFormPart>();
			if (part2.Dirty)
				return true;
			return part2.DirtyProperties.Count > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObject(bool preValidate)
		{
			// The message and method collections are discarded; the call is used only for its
			// effect on the object.
			BaseCollection<FormVariable> messages, errors, warnings;
			BaseCollection<MethodCode> following, preceding;
			BaseCollection<ReplaceMethod> replacements;
			UpdateObject(this, preValidate, out messages, out errors, out warnings, out following, out preceding, out replacements);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject item in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, item);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			// Logs the release, moves the object under the designer object's parent, clears its
			// generated flag and saves it, so ListOfGeneratedObjects stops returning it.
			CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectReleased, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GeneratorManager.Name));
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			return KBObject.Get(part.Model, objectGenerator.GetObjectType(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Only nodes that implement IGenerateObject can produce objects.
			return ((FormDesignerPart)part).GetNodesCollection(true).Where((BaseDesignerNode node) => node is IGenerateObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			// Collects every object created or updated in this pass; afterwards any flagged
			// generated object not collected here is queued for removal.
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode generateObjectNode in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)generateObjectNode).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, generateObjectNode, objectGenerator, objectsToGenerate);
				}
			}
			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> baseCollection = new BaseCollection<KBObject>();
			// Follows references pointing at the part's object, passing 2 as the kind argument,
			// and keeps each source object that exists and has the generated-by-designer property
			// set to true.
			foreach (EntityReference item in ((KBObjectPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject kBObject = KBObject.Get(((KBObjectPart)part).Model, item.From);
				if (kBObject != null && kBObject.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") && kBObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
				{
					baseCollection.Add(kBObject);
				}
			}
			return baseCollection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// The removal set is the flagged generated objects minus those produced in this pass,
			// matched by the collection's Contains.
			foreach (KBObject item in from gobj in ListOfGeneratedObjects(part)
																where !objectsToGenerate.Contains(gobj)
																select gobj)
			{
				((FormDesignerPart)part).AddObjectToRemove(item);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			// There are three cases. With generation on and no stored GUID, the object is created.
			// With generation on and a stored GUID, it is looked up or rebuilt. With generation
			// off and a stored GUID, it is queued for removal and the GUID is cleared.
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject kBObject = null;
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					kBObject = CreateOrUpdateNewObject(part, node, objectGenerator, create: true);
				}
				else
				{
					kBObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (kBObject == null)
					{
						// A missing object is rebuilt with create set to false and then given the
						// stored GUID, so the node's link to it stays valid.
						kBObject = CreateOrUpdateNewObject(part, node, objectGenerator, create: false);
						((KBObject)kBObject).Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					// Example: if the generator now names the object B while the existing one is
					// A, the rename is logged and Name is set to B.
					if (((KBObject)kBObject).Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, ((KBObject)kBObject).TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), ((KBObject)kBObject).Name));
						((KBObject)kBObject).Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, ((KBObject)kBObject).TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
					Generator.Generator.SetParentObject((FormDesignerPart)part, kBObject);
				}
				// Both the new and the existing paths end here, where the object is filled from
				// its generator, saved and recorded as produced.
				Generator.Generator.UpdateKBObject(kBObject, (IObjectGenerator)objectGenerator);
				((KBObject)kBObject).Save();
				generatedObjects.Add(kBObject);
			}
			else if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
			{
				KBObject kBObjectFromGUID = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
				if (kBObjectFromGUID != null)
				{
					((FormDesignerPart)part).AddObjectToRemove(kBObjectFromGUID);
				}
				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
			}
		}
	}
}
