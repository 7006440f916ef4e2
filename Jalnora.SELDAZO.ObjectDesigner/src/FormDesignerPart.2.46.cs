/*
 * Turns the designer part's node tree into contents of the object it belongs to and into separate
 * generated objects. On save, OnSaveKBObject either releases an imported web panel or, when
 * ShouldUpdateObjectContents finds pending changes, runs GenerateObjectContent: authorization
 * check, resource import, generator update, creation, renaming or removal of generated objects,
 * the object update itself and reference updates. Generated objects are tracked two ways: each
 * node stores a GUID per object generator id, and each saved object carries the
 * SELDAZOObjectDesigner_GeneratedByDesigner property that ListOfGeneratedObjects reads to find
 * leftovers. AfterSaveKBObject runs the generator's post-save hook and refreshes caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using System.Runtime.InteropServices;
using Artech.Udm.Framework.Annotations;
using Artech.Common.Helpers;
using Artech.Common.Region;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Packages.Patterns;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Reflection;
using Artech.Architecture.UI.Framework.Resources;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Common;
using System.ComponentModel;
using LanviRa.Errors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common;
using System.Windows.Forms;
using Artech.Common.Services;
using Artech.Common.Helpers.IO;
using LanviRa.Utils;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Common.Helpers.Cryptography;
using LanviRa.CommonCsharp;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Base validation runs first; the designer checks apply only when a generator manager is
        /// set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ValidateData(OutputMessages output)
        {
			bool valid = base.ValidateData(output);

			if (GeneratorManager != null)
			{
				// && short-circuits, so the generator's ValidateDesigner is skipped once
				// validation has already failed.
				valid = valid && GetGeneratorManager().ValidateDesigner(this);

				foreach (BaseDesignerNode node in GetNodesCollection(true))
				{
					// &= does not short-circuit: every node is validated even after a failure, so
					// all node messages reach the output.
					valid &= node.ValidateNode(output);
				}
			}

			return valid;
        }

        /// <summary>
        /// Returns null for any object other than an SD panel.
        /// </summary>
        public KBObject SDPanel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
				SDPanel sdPanel = null;
				if (!(KBObject is SDPanel))
					return null;
				sdPanel = KBObject as SDPanel;
				// The SD Panel might already be open in an editor
				IGxDocument document;
				// When the UI is running and the panel is open in an editor, the editor's
				// in-memory instance is returned instead of the one held by this part.
				if (IsUIRunning() && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
					sdPanel = document.Object as SDPanel;
				return sdPanel;
			}
        }

        /// <summary>
        /// Loads the generator's resources into the part, then updates each resource whose stored
        /// version is not newer than the attribute's resource type. Both the part's and the model's
        /// property must hold strings the Version constructor accepts, or it throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ImportGeneratorResources(object part)
        {
			if (IsDesignerDisabled())
				return;

			((FormDesignerPart)part).GeneratorManager.LoadResources((FormDesignerPart)part);

			System.Collections.Generic.IEnumerable<ResourceDefAttribute> resourceAttributes =
				((IGeneratorManager)((FormDesignerPart)part).GeneratorManager).GetResourcesDefinitionAttributes().Where(attr =>
					new Version(((FormDesignerPart)part).Properties.GetPropertyValue<string>(attr.PropertyGuid)) <= attr.ResourcesType);

            //Check if the generator version of the DF is lower than the resource (not updated when loading the DF)
            foreach (ResourceDefAttribute resourceAttribute in resourceAttributes)
            {
				// Equal versions count as outdated. With part and model both at 1.3 and
				// ResourcesType 1.3, the attribute passes the filter and this check and is
				// updated; a model at 1.4 is left alone.
				if (new Version(((FormDesignerPart)part).KBObject.Model.GetPropertyValue<string>(resourceAttribute.PropertyGuid)) <= resourceAttribute.ResourcesType)
					UpdateResourceAttribute(((FormDesignerPart)part).GeneratorManager, ((FormDesignerPart)part).KBModel, resourceAttribute);
            }
        }

		/// <summary>
		/// A null importedWebPanels collection means nothing is being imported, so the normal
		/// update check runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
        {
			// If the kb object is a webpanel which is being imported, release the part from session
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				// Returning here skips generation entirely for imported web panels.
				part.ReleaseObject();
				return;
			}

			if (ShouldUpdateObjectContents(part))
				GenerateObjectContent(part);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateObjectContent(FormDesignerPart part)
        {
            string error;
			BaseCollection<FormVariable> variables;
			BaseCollection<FormVariable> newVariables;
			BaseCollection<FormVariable> removedVariables;
			BaseCollection<MethodCode> newASPXUserControlMethodEvents;
			BaseCollection<MethodCode> removedASPXUserControlMethodEvents;
			BaseCollection<ReplaceMethod> replaceMethods;

			int authorization = 0;
            error = string.Empty;

			// A failed authorization turns the designer off with the reported error and stops
			// before any resource, output or object change.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.Guid, part.KBModel, out authorization, out error))
			{
				part.GeneratorManager.TurnOffDesigner(error);
				return;
			}

			ImportGeneratorResources(part);

			// Selects and clears the General output so the messages of this run start fresh.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Messages.FormDesignerUpdatingObject, part.KBObject.QualifiedName.ToString()));

            // Dynamic layouts are refreshed only when the part or its properties changed, and
            // before the generator reads the part in UpdateObjects.
            if (part.Dirty || part.DirtyProperties.Count > 0)
            {
                if (part.GeneratorManager.GetDesignerGeneratorType() == SELDAZO.ObjectDesigner.Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                    (part.RootNode as BaseDesignerDynamicLayoutRootNode).RefreshDynamicLayout();
            }

			((GeneratorManager)part.GeneratorManager).Generator.UpdateObjects(part);

			// Generated objects are created, renamed or queued for removal before the owning
			// object itself is updated.
			UpdateGeneratedObjects(part);

			UpdateObject(part, out variables, out newVariables, out removedVariables, out newASPXUserControlMethodEvents, out removedASPXUserControlMethodEvents, out replaceMethods);

            // ShowMessages receives the variable and method-event change lists that UpdateObject
            // just computed.
            part.ShowMessages(variables, removedVariables, newVariables, newASPXUserControlMethodEvents, removedASPXUserControlMethodEvents, replaceMethods);

			UpdateObjectReferences(part);

            ((GeneratorManager)part.GeneratorManager).Generator.ExtractUserTypesFromForm(part);
        }

        /// <summary>
        /// Runs after the object is saved: the generator's post-update hook first, then the
        /// controls cache refresh and the infer-value relations update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AfterSaveKBObject(object part)
		{
			((GeneratorManager)((FormDesignerPart)part).GeneratorManager).Generator.AfterUpdateObjects((FormDesignerPart)part);

			RefreshControlsCache(part);
			UpdateInferValueRelations(part);
		}

        /// <summary>
        /// Checks in order: no generator manager GUID or a disabled designer means no update; a
        /// dirty part or changed part properties means update; otherwise only web panels are
        /// updated, and only when their web form part or its properties changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ShouldUpdateObjectContents(object part)
		{
			if (((FormDesignerPart)part).GeneratorManagerGuid == null)
				return false;

			if (IsDesignerDisabled())
				return false;

			if (((FormDesignerPart)part).Dirty)
				return true;

			// If the properties of the DF were changed, update the object.
			if (((FormDesignerPart)part).DirtyProperties.Count > 0)
				return true;

			// Any other object type whose designer part is unchanged needs no update.
			if (!(((FormDesignerPart)part).KBObject is WebPanel))
				return false;

			WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			// If the object's FORM part was changed, update the object.
			if (webFormPart.Dirty)
				return true;

			return webFormPart.DirtyProperties.Count > 0;
		}

        /// <summary>
        /// Instance form for callers that only need the object updated: every computed change list
        /// is discarded and, unlike GenerateObjectContent, no messages are shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateObject()
        {
			BaseCollection<FormVariable> variables;
			BaseCollection<FormVariable> newVariables;
			BaseCollection<FormVariable> removedVariables;
			BaseCollection<MethodCode> newAspxUserControlMethodEvents;
			BaseCollection<MethodCode> removedAspxUserControlMethodEvents;
			BaseCollection<ReplaceMethod> replaceMethods;

			UpdateObject(this, out variables, out newVariables, out removedVariables, out newAspxUserControlMethodEvents, out removedAspxUserControlMethodEvents, out replaceMethods);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReleaseGeneratedObjects(object part)
        {
            // Each object keeps its own name, loses its generated flag and is
            // checked out. After that it is no longer listed as generated.
            foreach (KBObject obj in ListOfGeneratedObjects(part))
            {
				ReleaseGeneratedObject(part, obj);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            // Logs the release with the object's type, name and the generator manager ID before
            // clearing the flag that ListOfGeneratedObjects filters on.
            CommonServices.Output.AddLine(string.Format(Messages.FormDesignerReleasingGamObject, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((GeneratorManager)((FormDesignerPart)part).GeneratorManager).ID));

            ((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
            ((KBObject)objectToRelease).CheckOut();
        }

        /// <summary>
        /// Looks the object up by the generator's type and name within the module of the part's own
        /// object; an object of that name in another module is not matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, Interop.IObjectGenerator objectGenerator)
        {
			return KBObject.Get(part.KBModel, objectGenerator.GetObjectType(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            // Only nodes implementing IGenerateObject produce objects.
            return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObjects(object part)
        {
            // Collects each object saved in this pass; any generated object missing from it
            // afterwards is queued for removal.
            BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

            foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
            {
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
                    UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
            }

            UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            int queryType = 2;

            BaseCollection<KBObject> generateObjects = new BaseCollection<KBObject>();

			// Walks references pointing at the part's object and keeps only source objects flagged
			// as generated by the designer; referencing objects without the flag are ignored.
			foreach (Udm.Framework.References.EntityReference reference in ((KBObjectPart)part).KBObject.GetReferencesTo(queryType))
			{
				KBObject obj = KBObject.Get(((KBObjectPart)part).Model, reference.From);

				if (obj.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
					generateObjects.Add(obj);
			}

            return generateObjects;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            BaseCollection<KBObject> generatedObjects = ListOfGeneratedObjects(part);

            // Matches by runtime type GUID and name only. Example: if A and B of one type were
            // generated before and only A was saved this pass, B is queued for removal. A renamed
            // object was saved under its new name, so it still matches.
            IEnumerable<KBObject> objectsToRemove = generatedObjects.Where(obj => !objectsToGenerate.Any(genObj => genObj.GetType().GUID == obj.GetType().GUID && genObj.Name == obj.Name));
            foreach (KBObject kbObject in objectsToRemove)
            {
                ((FormDesignerPart)part).AddObjectToRemove(kbObject);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject destination = null;

                // No GUID stored for this generator id means the object was never generated, so a
                // new one is created.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                    destination = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                else
                {
                    // The stored string must be in a format new Guid accepts, or it throws.
                    destination = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (destination == null)
                    {
                        // The object with the stored GUID no longer exists; it is recreated here
                        // and the next line puts the stored GUID back on it.
                        destination = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        //The idea is to matain the KBObject guid to be able to have a renaming of a KBObject internally generated.
						destination.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }

                    // A name differing from the generator's current name means the existing object
                    // is renamed in place rather than recreated.
                    if (destination.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, destination.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), destination.Name));
                        destination.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        CommonServices.Output.AddLine(string.Empty);
                        CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, destination.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }

					// The parent link is set here only for objects reached through a stored GUID;
					// new ones go through CreateOrUpdateNewObject.
					Generator.Generator.SetParentObject(part, destination);
                }

                // In every generate case the contents are written and the object saved, then
                // recorded so UpdateGeneratedObjectsToRemove keeps it.
                Generator.Generator.UpdateKBObject(destination, objectGenerator);
			
				destination.Save();
				generatedObjects.Add(destination);
			}
            else
            {
                // Generation is off for this generator: a previously generated object is queued
                // for removal, and the stored GUID is cleared even if the object was not found, so
                // a later run creates a fresh object.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
					KBObject objectToRemove = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (objectToRemove != null)
                        ((FormDesignerPart)part).AddObjectToRemove(objectToRemove);

					((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
            }
        }
    }
}
