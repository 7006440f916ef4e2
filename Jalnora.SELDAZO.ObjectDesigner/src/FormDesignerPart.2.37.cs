/*
 * Validates the designer part and drives content generation when its owning object is saved.
 * OnSaveKBObject either releases the part for an imported web panel or, when
 * ShouldUpdateObjectContents finds changes, runs GenerateObjectContent. That method runs a fixed
 * sequence: authorization, resource import, layouts, generated objects, object update, messages,
 * pending removals and object code. Generated objects are tracked two ways: as objects referencing
 * the part's KBObject that carry the "SELDAZOObjectDesigner_GeneratedByDesigner" property, and as
 * per-node GUIDs keyed by generator Id. AfterSaveKBObject then registers form variables and
 * resolves data selector and method dependences.
 */
using System;
using System.Xml.XPath;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using FormVariable = Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable;
using ReplaceMethod = Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Node data validation runs first in all cases, and its result alone is returned when no
		/// generator manager is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ValidateData(OutputMessages output)
		{
			bool result = ValidateNodesData(output);
			if (GeneratorManager == null)
			{
				return result;
			}

			// The && short-circuits, so IsSupportedFormFactor is not called once node validation
			// has already failed.
			result = result && GetGeneratorManager().IsSupportedFormFactor(this);
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				// &= on bool does not short-circuit, so every node's ValidateData still runs and
				// writes its messages to output after an earlier failure.
				result &= node.ValidateData(output);
			}

			return result;
		}

		/// <summary>
		/// Returns null unless RuleObject is an SDPanel.
		/// </summary>
		public KBObject SDPanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SDPanel sdPanel;

				if (RuleObject is SDPanel)
				{
					IGxDocument doc;

					sdPanel = RuleObject as SDPanel;

					// When the panel is open in the UI, the object held by the open document is
					// returned instead of RuleObject, so callers see the edited instance.
					if (UIServices.IsUIAvailable && UIServices.DocumentManager.IsOpenDocument(sdPanel, out doc))
					{
						sdPanel = doc.Object as SDPanel;
					}

					return sdPanel;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Does nothing in viewer mode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ImportGeneratorResources(object part)
		{
			if (HelperPol.IsViewerModeActive)
			{
				return;
			}

			((FormDesignerPart)part).GeneratorManager.ImportBaseResources((FormDesignerPart)part);

			// Only definitions whose name is stored as a non-null string property on the part are
			// considered, so a resource with no recorded version is not re-imported here.
			IEnumerable<ResourceDefAttribute> resources = ((FormDesignerPart)part).GeneratorManager.GetResourcesDefinitionAttributes()
				.Where(x => ((FormDesignerPart)part).Properties.GetPropertyValue<string>(x.Name) != null);

			foreach (ResourceDefAttribute resource in resources)
			{
				// Version compares component by component, numerically: a stored "1.2" against a
				// definition value of "1.10" compares 2 < 10, so the resource is imported again.
				if (new Version(((FormDesignerPart)part).Properties.GetPropertyValue<string>(resource.Name)) < new Version(resource.Value))
				{
					((FormDesignerPart)part).GeneratorManager.ImportResource(((FormDesignerPart)part).Model, resource);
				}
			}
		}

		/// <summary>
		/// A null importedWebPanels is treated as empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// A part whose object was just imported as a web panel is released rather than
			// regenerated.
			if ((importedWebPanels != null) && (importedWebPanels.Contains(part.KBObject.Guid)))
			{
				part.ReleaseObject();
			}
			else
				if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			#region Variables

			int result = 0;
			string password = string.Empty;
			BaseCollection<FormVariable> warningMessages;
			BaseCollection<FormVariable> errorMessages;
			BaseCollection<FormVariable> infoMessages;
			BaseCollection<CodeParseHelper.MethodCode> objectMethods;
			BaseCollection<CodeParseHelper.MethodCode> objectMethodsToRemove;
			BaseCollection<ReplaceMethod> objectMethodsToImport;

			#endregion
			// On failed authorization, the message is shown using the password out value, and
			// nothing below runs.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.AccessType, part.Model, out result, out password))
			{
				part.GeneratorManager.ShowAuthorizationMessage(password);
				return;
			}

			ImportGeneratorResources(part);

			// The General output pane is cleared before the heading, so it only holds this run's
			// log.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Messages.DesignerMessage_GenerateCode, part.RuleObject.QualifiedName.ToString()));

			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				// Only the dynamic layout generator needs its root layout refreshed, and only when
				// the part or its properties changed.
				if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					(part.RootNode as BaseDesignerDynamicLayoutRootNode).UpdateLayout();
				}
			}

			(part.GeneratorManager as GeneratorManager).Generator.CreateLayouts(part);

			// Saves every object its generators produce and queues stale ones. The queued objects
			// are only handled by RemoveObjectsToRemove after the messages are shown.
			UpdateGeneratedObjects(part);

			// The six out collections produced here feed ShowMessages directly.
			UpdateObject(part, out warningMessages, out errorMessages, out infoMessages, out objectMethods, out objectMethodsToRemove, out objectMethodsToImport);

			part.ShowMessages(warningMessages, infoMessages, errorMessages, objectMethods, objectMethodsToRemove, objectMethodsToImport);

			part.RemoveObjectsToRemove();

			(part.GeneratorManager as GeneratorManager).Generator.UpdateObjectCode(part);
		}

		/// <summary>
		/// Runs three steps after save: form-variable registration, then data selector dependences,
		/// then method dependences.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.RegisterFormVariablesAttribute(part);

			ResovleDependencesDataSelectors(part);

			ResolveMethodDependences(part);
		}

		/// <summary>
		/// Returns false without a generator manager Guid or for a read-only model. It returns true
		/// when the part or its properties are dirty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? designerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;

			if (designerGuid == null)
			{
				return false;
			}

			if (((FormDesignerPart)part).Model.IsReadOnly)
			{
				return false;
			}

			if (((FormDesignerPart)part).Dirty)
			{
				return true;
			}

			if (((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			// A web panel also counts as changed when its WebFormPart or that part's properties
			// are dirty. For example, a clean designer whose web form had one property edited
			// returns true.
			if (((FormDesignerPart)part).RuleObject is WebPanel)
			{
				WebFormPart webFormPart = ((FormDesignerPart)part).RuleObject.Parts.Get<WebFormPart>();

				if (webFormPart.Dirty)
				{
					return true;
				}

				return ((PropertiesObject)webFormPart).DirtyProperties.Count > 0;
			}

			return false;
		}

		/// <summary>
		/// Runs the object update but discards the collected messages and method lists, so nothing
		/// is shown to the user.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObject()
		{
			BaseCollection<FormVariable> warningMessages;
			BaseCollection<FormVariable> errorMessages;
			BaseCollection<FormVariable> infoMessages;
			BaseCollection<CodeParseHelper.MethodCode> objectMethods;
			BaseCollection<CodeParseHelper.MethodCode> objectMethodsToRemove;
			BaseCollection<ReplaceMethod> objectMethodsToImport;

			UpdateObject((object)this, out warningMessages, out errorMessages, out infoMessages, out objectMethods, out objectMethodsToRemove, out objectMethodsToImport);
		}

		/// <summary>
		/// Releases every object that ListOfGeneratedObjects returns for this part.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		/// <summary>
		/// Logs the release, moves the object under the parent of RuleObject, and clears the
		/// generated flag before saving. After this, ListOfGeneratedObjects no longer picks the
		/// object up.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectReleasing, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GeneratorManager.Name));
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).RuleObject.Parent;
			((PropertiesObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}

		/// <summary>
		/// The lookup uses the generator's type Guid and object name within RuleObject's module.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			return part.Model.Objects.Get(objectGenerator.GetObjectTypeGuid(), new QualifiedName(part.RuleObject.Module, (string)objectGenerator.GetObjectName()));
		}

		/// <summary>
		/// Keeps only the nodes that implement IGenerateObject.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}


		/// <summary>
		/// Every object saved by UpdateGeneratedObject is collected in generatedObjects. Flagged
		/// objects missing from that set are then queued for removal. For example, with three
		/// flagged objects referencing the part and two regenerated, the third is queued.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, generatedObjects);
				}
			}

			UpdateGeneratedObjectsToRemove(part, generatedObjects);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsToCheckToDelete = new BaseCollection<KBObject>();

			// Each reference's From entity is loaded, and it is kept only if its generated flag
			// property is true.
			foreach (EntityReference entityReference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject possibleGeneratedObject = KBObject.Get(((FormDesignerPart)part).Model, entityReference.From);
				bool generatedByDesigner = ((PropertiesObject)possibleGeneratedObject).GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner");
				if (generatedByDesigner)
				{
					objectsToCheckToDelete.Add(possibleGeneratedObject);
				}
			}

			return objectsToCheckToDelete;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> objectsToRemove = ListOfGeneratedObjects(part);

			// Objects both flagged and regenerated in this run are left alone, and only the rest
			// are queued.
			foreach (KBObject objectToDelete in objectsToRemove.Where(objectToDelete => !objectsToGenerate.Contains(objectToDelete)))
			{
				((FormDesignerPart)part).AddObjectToRemove(objectToDelete);
			}
		}

		/// <summary>
		/// Chooses among creating, recreating, updating or retiring the object tied to this
		/// generator's Id on the node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject objectToGenerate = null;

				// With no stored GUID, a new object is created with true passed to
				// CreateOrUpdateNewObject.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					objectToGenerate = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					objectToGenerate = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					// The stored GUID points to a missing object, so it is recreated with false
					// passed, and the stored GUID is reassigned so the node's link stays valid.
					if (objectToGenerate == null)
					{
						objectToGenerate = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						((Entity)objectToGenerate).Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}

					// If the generator now yields a different name, the existing object is
					// renamed. Otherwise an update is logged after a blank separator line.
					if (((Entity)objectToGenerate).Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, objectToGenerate.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), ((Entity)objectToGenerate).Name));
						((Entity)objectToGenerate).Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine(string.Empty);
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, objectToGenerate.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}

					// Only objects found by their stored GUID get their parent set here.
					Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.SetParentObject(part, objectToGenerate);
				}

				// All generated paths update, save and record the object, so
				// UpdateGeneratedObjectsToRemove will keep it.
				Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateKBObject(objectToGenerate, objectGenerator);

				objectToGenerate.Save();

				generatedObjects.Add(objectToGenerate);
			}
			else
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
			{
				KBObject objectToGenerate = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
				if (objectToGenerate != null)
				{
					((FormDesignerPart)part).AddObjectToRemove(objectToGenerate);
				}
				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
			}
		}
	}
}
