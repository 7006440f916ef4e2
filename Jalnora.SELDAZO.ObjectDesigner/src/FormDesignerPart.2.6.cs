/*
 * Validates designer data, runs generation when the owning object is saved, and keeps track of the
 * objects that designer nodes generate. OnSaveKBObject uses ShouldUpdateObjectContents to decide
 * whether to call GenerateObjectContent. That method checks authorization, imports resources,
 * prepares the generator, updates the object, shows the collected messages, reconciles generated
 * objects and then completes generation. A per-model flag in Globals.UpdatingDesignerResources is
 * shared by ImportGeneratorResources and GenerateObjectContent, and either one returns early while
 * the flag is set. An object counts as generated when it references the part's object and its
 * SELDAZOObjectDesigner_GeneratedByDesigner property is true.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Extensions;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Pol;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6"), KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ValidateData(OutputMessages output)
		{
			// The part itself is always validated, but the generator state and the nodes are
			// checked only when a generator manager is attached.
			bool result = FormDesignerPart.ValidateData(this, output);
			if (GeneratorManager != null)
			{
				// The && skips ValidateGeneratorState once the result is already false. The node
				// loop uses &= instead, so every node is still validated and writes its messages
				// to output.
				result = result && GetGeneratorManager().ValidateGeneratorState(this);
				foreach (BaseDesignerNode current in GetNodesCollection(true))
				{
					result &= FormDesignerPart.ValidateData(current, output);
				}
			}
			return result;
		}

		public KBObject SDPanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Any object that is not an SDPanel gives null.
				GarmeLin.WorkWithDevices.Objects.SDPanel sdPanel = KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
				if (sdPanel == null)
				{
					return null;
				}
				IGxDocument document;
				// When UI services are running and the panel is open in a document, the instance
				// held by that document is returned instead of the one this part belongs to.
				if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
				{
					sdPanel = document.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
				}
				return sdPanel;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// Guards against reentry. While the flag is set for this model, nested calls return at
			// once.
			if (Globals.UpdatingDesignerResources.GetValue(part.Model))
			{
				return;
			}
			// No resources are imported while the model is importing.
			if (part.Model.IsImporting())
			{
				return;
			}
			try
			{
				// The finally block clears the flag even if an update throws. If it stayed set,
				// later generations for this model would always return early.
				Globals.UpdatingDesignerResources.SetValue(part.Model, true);
				part.GeneratorManager.UpdateParams(part);
				IEnumerable<ResourceDefAttribute> resourcesDefinitionAttributes = ((IGeneratorManager)part.GeneratorManager).GetResourcesDefinitionAttributes();
				// A resource is updated only when the version stored in the model property named
				// by VersionProperty is older than ObjectVersion. For example, a stored "1.2"
				// against 1.3 is updated, while "1.3" is skipped. A malformed version string makes
				// the Version constructor throw.
				Func<ResourceDefAttribute, bool> func = delegate (ResourceDefAttribute r)
				{
					Version version = new Version(part.KBObject.Model.GetPropertyValue<string>(r.VersionProperty));
					return version < r.ObjectVersion;
				};
				foreach (ResourceDefAttribute current in (from r in resourcesDefinitionAttributes
				where func(r)
				select r))
				{
					((IGeneratorManager)part.GeneratorManager).CreateOrUpdateSpecificResource(part.Model, current);
				}
			}
			finally
			{
				Globals.UpdatingDesignerResources.RemoveValue(part.Model);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// An object listed among the imported web panels is released and not regenerated.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}
			if (FormDesignerPart.ShouldUpdateObjectContents(part))
			{
				FormDesignerPart.GenerateObjectContent(part);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int authorizationResult;
			string message;
			byte messageLevel;
			// If authorization fails, the message is shown and nothing is written to output or
			// generated.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.GetType(), part.Model, out authorizationResult, out message, out messageLevel))
			{
				part.GeneratorManager.ShowAuthorizationMessage(message, messageLevel);
				return;
			}
			// Returns while a resource import is running for this model, so generation never
			// starts inside ImportGeneratorResources.
			if (Globals.UpdatingDesignerResources.GetValue(part.Model))
			{
				return;
			}
			FormDesignerPart.ImportGeneratorResources(part);
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Show();
			CommonServices.Output.AddLine(string.Format(Resources.GeneratingObject, part.KBObject.QualifiedName.ToString()));
			// The dynamic layout object generator runs only for a changed part whose generator
			// type is DynamicLayoutGenerator.
			if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
			{
				DynamicLayoutManager.GenerateObjectGenerator(part.DynamicLayoutRoot as BaseDesignerDynamicLayoutRootNode);
			}
			(part.GeneratorManager as GeneratorManager).Generator.PrepareGeneration(part);
			// Content and object updates run after PrepareGeneration, and CompleteGeneration runs
			// only after the generated objects have been reconciled.
			FormDesignerPart.UpdateObjectContents(part);
			BaseCollection<FormVariable> variablesCollection;
			BaseCollection<FormVariable> warningsCollection;
			BaseCollection<FormVariable> errorsCollection;
			BaseCollection<MethodCode> methodsCollection;
			BaseCollection<MethodCode> externalObjectsCollection;
			BaseCollection<ReplaceMethod> replaceMethodsCollection;
			// preValidate is true here. The variables, warnings, errors, methods, external objects
			// and replace methods collected by the update are passed straight to ShowMessages.
			FormDesignerPart.UpdateObject(part, true, out variablesCollection, out warningsCollection, out errorsCollection, out methodsCollection, out externalObjectsCollection, out replaceMethodsCollection);
			part.ShowMessages(variablesCollection, errorsCollection, warningsCollection, methodsCollection, externalObjectsCollection, replaceMethodsCollection);
			// Reconciles generated objects only after the main object is updated, so nodes work
			// from the current contents.
			FormDesignerPart.UpdateGeneratedObjects(part);
			(part.GeneratorManager as GeneratorManager).Generator.CompleteGeneration(part);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.GenerateObjectAndGeneratedObjects((FormDesignerPart)part);
			// The part is refreshed first, then its generated objects, after the generator has
			// produced both.
			FormDesignerPart.Refresh((FormDesignerPart)part);
			FormDesignerPart.RefreshGeneratedObjects((FormDesignerPart)part);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ShouldUpdateObjectContents(object part)
		{
			// Without a generator manager guid there is nothing to generate.
			if (!((FormDesignerPart)part).GeneratorManagerGuid.HasValue)
			{
				return false;
			}
			if (((FormDesignerPart)part).Model.IsImporting())
			{
				return false;
			}
			// Changes to the part's data or properties trigger generation. For a WebPanel, changes
			// to its WebFormPart also count.
			if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
			{
				return true;
			}
			if (((FormDesignerPart)part).KBObject is WebPanel)
			{
				WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
				return webFormPart.Dirty || webFormPart.DirtyProperties.Count > 0;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> variablesCollection;
			BaseCollection<FormVariable> warningsCollection;
			BaseCollection<FormVariable> errorsCollection;
			BaseCollection<MethodCode> methodsCollection;
			BaseCollection<MethodCode> externalObjectsCollection;
			BaseCollection<ReplaceMethod> replaceMethodsCollection;
			// The collected messages are discarded here; unlike GenerateObjectContent, nothing is
			// shown.
			FormDesignerPart.UpdateObject(this, preValidate, out variablesCollection, out warningsCollection, out errorsCollection, out methodsCollection, out externalObjectsCollection, out replaceMethodsCollection);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			// Releases every object that ListOfGeneratedObjects currently reports.
			foreach (KBObject current in FormDesignerPart.ListOfGeneratedObjects(part))
			{
				FormDesignerPart.ReleaseGeneratedObject(part, current);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			// Logs the release, moves the object to the parent of the part's object, and clears
			// the generated flag so ListOfGeneratedObjects no longer returns it.
			CommonServices.Output.AddLine(string.Format(Resources.GeneratedObjectReleased, ((KBObject)objectToRelease).TypeDescriptor.Name, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GeneratorManager.Name));
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			FormDesignerPart.ReleaseObject(objectToRelease);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// Looks up the generated object by the generator's type and name, in the same module
			// as the part's object.
			return KBObject.Get(part.Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.ObjectName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Only nodes that implement IGenerateObject can produce objects.
			return from node in ((FormDesignerPart)part).GetNodesCollection(true)
			where node is IGenerateObject
			select node;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			// The same collection is passed to every UpdateGeneratedObject call and then serves as
			// the set of objects to keep.
			BaseCollection<KBObject> baseCollection = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode current in FormDesignerPart.GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator current2 in (current as IGenerateObject).GetObjectGenerators())
				{
					FormDesignerPart.UpdateGeneratedObject(part, current, current2, baseCollection);
				}
			}
			FormDesignerPart.UpdateGeneratedObjectsToRemove(part, baseCollection);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> baseCollection = new BaseCollection<KBObject>();
			// Candidates are the objects that reference the part's object. The property definition
			// is checked before its value is read, so objects without it are skipped.
			foreach (EntityReference current in ((KBObjectPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject kBObject = KBObject.Get(((KBObjectPart)part).Model, current.From);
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
			// Previously generated objects that are not in objectsToGenerate are queued through
			// AddObjectToRemove, not deleted here. For example, if A, B and C are listed and only
			// A and C were kept, B is queued.
			foreach (KBObject current in (from t in FormDesignerPart.ListOfGeneratedObjects(part)
			where !objectsToGenerate.Contains(t)
			select t))
			{
				((FormDesignerPart)part).AddObjectToRemove(current);
			}
		}
	}
}
