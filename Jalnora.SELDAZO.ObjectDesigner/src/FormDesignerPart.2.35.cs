/*
 * Part of the FormDesignerPart class that validates the designer and regenerates the KB objects it
 * produces when the owning object is saved. OnSaveKBObject decides whether to regenerate.
 * GenerateObjectContent checks authorization, sets up a fresh generator manager, initializes
 * nodes, imports generator resources, updates the object, reports messages, creates or updates
 * each node's generated objects and finalizes nodes. AfterSaveKBObject then creates node code,
 * removes queued objects and adds references. Generated objects are tied to nodes by a GUID stored
 * per generator Id and are marked with the SELDAZOObjectDesigner_GeneratedByDesigner property.
 * Objects that are no longer produced are queued through AddObjectToRemove rather than deleted on
 * the spot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public override bool ValidateData(OutputMessages output)
		{
			// Validation beyond the base class runs only when a generator manager exists;
			// otherwise the base result is returned as is.
			bool flag = base.ValidateData(output);
			if (GeneratorManager != null)
			{
				bool result;
				if (flag)
				{
					// Generator validation runs only if the base check passed; a base failure
					// short-circuits it to false.
					result = HelperPol.ValidateDataGeneratorsManager(GetGeneratorManager(), this);
				}
				else
				{
					result = false;
				}
				flag = result;
				foreach (BaseDesignerNode baseDesignerNode in GetNodesCollection(true))
				{
					// The compound & evaluates both operands, so every node is validated and adds
					// its messages to output even after an earlier failure.
					flag &= baseDesignerNode.ValidateData(output);
				}
			}
			return flag;
		}

		public KBObject SDPanel
		{
			get
			{
				// Any other object kind, or null, gives null.
				if (!(this.SDPanelKBObject is GarmeLin.WorkWithDevices.Objects.SDPanel))
				{
					return null;
				}
				GarmeLin.WorkWithDevices.Objects.SDPanel sdpanel = this.SDPanelKBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
				IGxDocument editorGxDocument;
				// When the panel is open in an editor, the editor's working copy is returned, so
				// unsaved edits are seen instead of the stored object.
				if (base.Model != null && base.Model.Designer.GetService<IDocumentManagerService>().IsOpenDocument(sdpanel, out editorGxDocument))
				{
					sdpanel = (editorGxDocument.GetEditingKBObject() as GarmeLin.WorkWithDevices.Objects.SDPanel);
				}
				return sdpanel;
			}
		}

		private static void ImportGeneratorResources(object part)
		{
			Version version = new Version(HelperPol.GetSELDAZOVersion(((FormDesignerPart)part).GetGeneratorManager().GetGeneratorAssembly()));
			foreach (ResourceDefAttribute resourceDefAttribute in ((FormDesignerPart)part).GetGeneratorManager().GetResourcesDefinitionAttributes().Where((ResourceDefAttribute rda) => true))
			{
				// A resource is imported only when the generator assembly's version is lower than
				// the attribute's DDMmYYYY value.
				if (version < resourceDefAttribute.DDMmYYYY)
				{
					HelperPol.ImportFromAssemblyResource(((FormDesignerPart)part).GetGeneratorManager().GetGeneratorAssembly(), "DevelopmentEnvironment/" + resourceDefAttribute.ResourceName, "");
				}
			}
		}

		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// An object just imported as a web panel is released and not regenerated during this
			// save.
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

		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int num = 0;
			string text = string.Empty;
			// On failure, the text returned by the check is the message shown to the user, and
			// nothing is generated.
			bool flag = HelperPol.CheckAuthorization(part.GetGeneratorManager().GetGeneratorAssembly(), part.Model, out num, out text);
			if (!flag)
			{
				HelperPol.ShowNotAuthorizedMessage(part.GetGeneratorManager(), text);
				return;
			}
			// A new generator manager is created before any node work, so the calls below use it
			// rather than the previous one.
			part.NewGeneratorManager();
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratingObject, part.KBObject.QualifiedName.ToString()));
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				// The dynamic layout is rebuilt only for the dynamic layout generator and only
				// when the part or its properties changed.
				if (part.GetGeneratorManager().GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					HelperPol.UpdateDynamicLayout(part.RootNode as BaseDesignerDynamicLayoutRootNode);
				}
			}
			HelperPol.InitializeNodes((part.GetGeneratorManager() as GeneratorManager).Generator, part);
			FormDesignerPart.ImportGeneratorResources(part);
			BaseCollection<FormVariable> noCheckedVars;
			BaseCollection<FormVariable> cachedVars;
			BaseCollection<FormVariable> formVariables;
			BaseCollection<MethodCode> unusedMethodsCode;
			BaseCollection<MethodCode> eventCode;
			BaseCollection<ReplaceMethod> replaceMethod;
			// The collections filled here are only reported by ShowMessages; they do not affect
			// the object updates that follow.
			FormDesignerPart.UpdateObject(part, out noCheckedVars, out cachedVars, out formVariables, out unusedMethodsCode, out eventCode, out replaceMethod);
			part.ShowMessages(noCheckedVars, formVariables, cachedVars, unusedMethodsCode, eventCode, replaceMethod);
			// Generated objects are updated after the main object, and nodes are finalized last.
			FormDesignerPart.UpdateGeneratedObjects(part);
			HelperPol.FinalizeNodes((part.GetGeneratorManager() as GeneratorManager).Generator, part);
		}

		internal static void AfterSaveKBObject(object part)
		{
			// Runs after the save: node code first, then removal of objects queued during
			// generation, then references.
			HelperPol.CreateCodeForNodes((((FormDesignerPart)part).GetGeneratorManager() as GeneratorManager).Generator, part);
			FormDesignerPart.RemoveObjectsToRemove(part);
			FormDesignerPart.AddReferences(part);
		}

		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			// Without a generator manager GUID or on a read-only model nothing is regenerated,
			// even if the part is dirty.
			if (!generatorManagerGuid.HasValue)
			{
				return false;
			}
			if (HelperPol.IsReadOnlyModel(((FormDesignerPart)part).Model))
			{
				return false;
			}
			if (((FormDesignerPart)part).Dirty || ((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}
			// For a web panel, a change to its web form alone is enough to trigger regeneration.
			if (!(((FormDesignerPart)part).KBObject is WebPanel))
			{
				return false;
			}
			WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
			{
				return true;
			}
			return ((PropertiesObject)webFormPart).DirtyProperties.Count > 0;
		}

		public void UpdateObject()
		{
			// Instance entry point that runs the static update and discards every collection it
			// returns.
			BaseCollection<FormVariable> baseCollection;
			BaseCollection<FormVariable> noAddVars;
			BaseCollection<FormVariable> noRemoveVars;
			BaseCollection<MethodCode> baseCollection2;
			BaseCollection<MethodCode> noRemoveMethodsCode;
			BaseCollection<ReplaceMethod> baseCollection3;
			FormDesignerPart.UpdateObject(this, out baseCollection, out noAddVars, out noRemoveVars, out baseCollection2, out noRemoveMethodsCode, out baseCollection3);
		}

		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject objectToRelease in FormDesignerPart.ListOfGeneratedObjects(part))
			{
				// Each released object is moved to the parent of the part's object, loses the
				// designer marker and is saved, so ListOfGeneratedObjects no longer returns it.
				FormDesignerPart.ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(Messages.GeneratedObjectReseted, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GetGeneratorManager().Name));
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
			((PropertiesObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}

		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The new object goes in the same module as the part's object, with the generator's
			// name and type; it is created but not saved here.
			QualifiedName qualifiedName = new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName());
			return KBObject.Create(part.Model, objectGenerator.GetObjectType(), qualifiedName);
		}

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// The query is lazy, so the node collection is read when it is enumerated.
			return from node in ((FormDesignerPart)part).GetNodesCollection(true)
			where node is IGenerateObject
			select node;
		}

		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> baseCollection = new BaseCollection<KBObject>();
			using (IEnumerator<BaseDesignerNode> enumerator = FormDesignerPart.GetGenerateObjectNodes(part).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BaseDesignerNode node = enumerator.Current;
					using (IEnumerator<IObjectGenerator> enumerator2 = ((IGenerateObject)node).GetObjectGenerators().GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							IObjectGenerator objectGenerator = enumerator2.Current;
							// Every object created or updated is added to baseCollection, which
							// later decides which previously generated objects survive.
							FormDesignerPart.UpdateGeneratedObject(part, node, objectGenerator, baseCollection);
						}
					}
				}
			}
			FormDesignerPart.UpdateGeneratedObjectsToRemove(part, baseCollection);
		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> baseCollection = new BaseCollection<KBObject>();
			// Only objects that reference this part's object and carry the designer marker count
			// as generated.
			foreach (EntityReference reference in (((FormDesignerPart)part).KBObject as KBObject).GetReferencesTo(2))
			{
				KBObject kbobject = KBObject.Get(((FormDesignerPart)part).Model, reference.From);
				if (((PropertiesObject)kbobject).GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
				{
					baseCollection.Add(kbobject);
				}
			}
			return baseCollection;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> baseCollection = FormDesignerPart.ListOfGeneratedObjects(part);
			// An object is kept only if one produced in this run matches both Name and Guid. For
			// example, if A and B were generated before and this run produced only A, B is queued;
			// a renamed A also fails the name check.
			Func<KBObject, bool> func = (KBObject obj) => !objectsToGenerate.Any((KBObject o) => o.Name == obj.Name && o.Guid == obj.Guid);
			foreach (KBObject objectToRemove in baseCollection.Where(func))
			{
				((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
			}
		}

		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject kbobject = null;
				// No stored GUID for this generator Id means the object has never been generated,
				// so a new one is created.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					kbobject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					kbobject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					// A stored GUID whose object no longer exists is recreated and given that same
					// GUID, so the node's link stays valid.
					if (kbobject == null)
					{
						kbobject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, false);
						kbobject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					// A differing name means the generator now produces another name, so the
					// existing object is renamed instead of a new one being created.
					if (kbobject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, kbobject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), kbobject.Name));
						kbobject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, kbobject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
					// Only objects found through a stored GUID are re-parented here.
					Generator.Generator.SetParentObject(part, kbobject);
				}
				// Contents are rewritten and saved on every path, then recorded as generated in
				// this run.
				Generator.Generator.UpdateKBObject(kbobject, objectGenerator);
				kbobject.Save();
				generatedObjects.Add(kbobject);
				return;
			}
			// A generator that no longer produces an object has its old one queued for removal, if
			// it still exists, and its GUID cleared, so a later run would create a fresh object.
			if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
			{
				KBObject kbobject2 = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
				if (kbobject2 != null)
				{
					((FormDesignerPart)part).AddObjectToRemove(kbobject2);
				}
				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
			}
		}
	}
}
