/*
 * Runs the designer part's save-time work: validation, deciding whether a save must regenerate
 * content, and the regeneration itself. OnSaveKBObject either releases the object, when its Guid
 * is in the imported list, or calls GenerateObjectContent when ShouldUpdateObjectContents finds
 * changed state. GenerateObjectContent checks authorization, imports newer generator resources,
 * runs the generator's BeforeGenerate, UpdateObject and AfterGenerate steps, and reconciles the
 * objects generated from designer nodes. Earlier generated objects are found through references to
 * this part's object that carry the SELDAZOObjectDesigner_GeneratedByDesigner flag, and those no
 * longer produced are queued for removal. The static _importingResources flag stops generation
 * from re-entering while resources are being imported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;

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
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Public Methods
        /// <summary>
        /// Combines the base check, the generator manager's check and each node's check into one
        /// result. The manager check uses &amp;&amp; and is skipped once the base check has failed.
        /// The node loop uses &amp;=, so every node still runs and writes its messages to output
        /// even after an earlier failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ValidateData(OutputMessages output)
        {
            bool partGenerationValidation = base.ValidateData(output);
            // Without a generator manager only the base result counts, and no node is validated.
            if (GeneratorManager == null)
            {
                return partGenerationValidation;
            }
            partGenerationValidation = partGenerationValidation && GetGeneratorManager().ValidateData(this);
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                partGenerationValidation &= node.ValidateData(output);
            }
            return partGenerationValidation;
        }

        /// <summary>
        /// Returns null unless the part belongs to an SDPanel. In an interactive session, if that
        /// panel is open in the document manager, the document's object is returned instead of the
        /// part's own KBObject.
        /// </summary>
        public KBObject SDPanel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                SDPanel sdPanel;
                IGxDocument document;

                if (KBObject is SDPanel)
                {
                    sdPanel = this.KBObject as SDPanel;
                    // UserInteractive is tested first, so the document service is only queried in
                    // an interactive session.
                    if (System.Environment.UserInteractive && global::Jalnora.Architecture.Common.Services.ServiceManager.GetService<IDocumentManagerService>().IsOpenDocument(sdPanel, out document))
                    {
                        sdPanel = document.Object as SDPanel;
                    }
                    return sdPanel;
                }
                return null;
            }
        }
        /// <summary>
        /// Imports each generator resource whose version is newer than the one recorded on the
        /// object, which stores it in a property named after the resource. A resource is taken when
        /// that property is missing or parses to a lower Version. For example, stored 1.2 against
        /// resource 1.3 is imported, while stored 1.3 against 1.3 is not. Does nothing while
        /// another import is running or when the model is read-only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ImportGeneratorResources(FormDesignerPart part)
        {

            if (!_importingResources)
            {
                if (part.KBModel.IsReadOnly)
                {
                    return;
                }

                // This static flag keeps imports from nesting. ImportResource can trigger a save
                // that reaches GenerateObjectContent, and that method returns early while the flag
                // is set. The flag is reset in a finally block, so an exception does not leave it
                // stuck.
                _importingResources = true;
                try
                {
                FormDesignerPart partI = part;
                // PrepareResources runs before the resource definitions are read, inside the try,
                // so the flag is still reset if it throws.
                part.GeneratorManager.PrepareResources(part);
                foreach (ResourceDefAttribute resource in part.GeneratorManager.GetResourcesDefinitionAttributes().Where(resource =>
                {
                    if (!partI.KBObject.PropertiesObject.ContainsPropertyDefinition(resource.Name))
                    {
                        return true;
                    }

                    // A property that exists but holds text that is not a valid version string
                    // makes the Version constructor throw, which aborts the import.
                    Version part_version = new Version(partI.KBObject.PropertiesObject.GetPropertyValue<string>(resource.Name));


                    return part_version < resource.Version;

                }))
                {
                    // A resource whose property is undefined passes the filter above and is
                    // imported without rereading the property.
                    if (!part.KBObject.PropertiesObject.ContainsPropertyDefinition(resource.Name) || new Version(part.KBObject.PropertiesObject.GetPropertyValue<string>(resource.Name)) < resource.Version)
                    {
                        part.GeneratorManager.ImportResource(part.KBModel, resource);
                    }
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

            if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
            {
                part.ReleaseObject();
            }
            else
            {
                if (ShouldUpdateObjectContents(part))
                {
                    FormDesignerPart.GenerateObjectContent(part);
                }
            }
        }
        /// <summary>
        /// Authorization is checked before the re-entry flag, so a nested call made during a
        /// resource import still performs the check before returning. Steps then run in a fixed
        /// order: resources are imported, the layout is refreshed, BeforeGenerate runs, the removal
        /// queue is cleared, the object is updated, messages are shown, generated objects are
        /// reconciled, and AfterGenerate ends the run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateObjectContent(FormDesignerPart part)
        {
            string error = string.Empty;
            byte res;
            int num = 0;
            // On failure the manager reports the error text and result code, and nothing is
            // generated.
            if (!HelperPol.CheckAuthorization(part.GeneratorManager.Id, part.KBModel, out num, out error, out res))
            {
                part.GeneratorManager.ShowAuthorizationError(error, res);
                return;
            }
            if (_importingResources)
            {
                return;
            }

            FormDesignerPart.ImportGeneratorResources(part);
            CommonServices.Output.SelectOutput("General");
            CommonServices.Output.Clear();
            CommonServices.Output.AddLine(string.Format(Resources.UpdatingObject, part.KBObject.QualifiedName.ToString()));

            // The dynamic layout is rebuilt only when the part or its properties changed and the
            // generator is a DynamicLayoutGenerator.
            if (part.Dirty || part.DirtyProperties.Count > 0)
            {
                if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                {
                    (part.GetRootNode() as BaseDesignerDynamicLayoutRootNode).UpdateDynamicLayout();
                }
            }

            (part.GeneratorManager as GeneratorManager).Generator.BeforeGenerate(part);
            // Clearing the queue here makes it hold only the objects that UpdateGeneratedObjects
            // below finds obsolete in this run.
            part.ClearObjectsToRemove();

            BaseCollection<FormVariable> variablesToAddToResource;
            BaseCollection<FormVariable> variablesToPaste;
            BaseCollection<FormVariable> localVariables;
            BaseCollection<MethodCode> eventHandlersToPaste;
            BaseCollection<MethodCode> implMethodHandlersToPaste;
            BaseCollection<ReplaceMethod> methodsToReplaceInClient;
            // Pre-validation is on here. The six out collections are only forwarded to
            // ShowMessages.
            FormDesignerPart.UpdateObject((object)part, true, out variablesToAddToResource, out variablesToPaste, out localVariables, out eventHandlersToPaste, out implMethodHandlersToPaste, out methodsToReplaceInClient);
            part.ShowMessages(variablesToAddToResource, localVariables, variablesToPaste, eventHandlersToPaste, implMethodHandlersToPaste, methodsToReplaceInClient);

            FormDesignerPart.UpdateGeneratedObjects(part);
            (part.GeneratorManager as GeneratorManager).Generator.AfterGenerate(part);
        }

        /// <summary>
        /// Runs the generator's AfterSave step first, then the removal step before the save step
        /// for generated objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AfterSaveKBObject(object part)
        {
            (((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.AfterSave(part);
            FormDesignerPart.RemoveGeneratedObjects(part);
            FormDesignerPart.SaveGeneratedObjects(part);
        }

        /// <summary>
        /// Decides whether a save must regenerate content. Returns false when there is no generator
        /// manager Guid or the model is read-only, and true when the part or its properties are
        /// dirty. Otherwise only web panels are checked further. For example, a clean web panel
        /// whose web form was edited returns true, while any other clean object returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ShouldUpdateObjectContents(object part)
        {
            Guid? managaerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
            if (!managaerGuid.HasValue)
            {
                return false;
            }
            if (((FormDesignerPart)part).KBModel.IsReadOnly)
            {
                return false;
            }
            if (((FormDesignerPart)part).Dirty)
            {
                return true;
            }
            if (((FormDesignerPart)part).DirtyProperties.Count > 0)
            {
                return true;
            }
            if (!(((FormDesignerPart)part).KBObject is WebPanel))
            {
                return false;
            }
            // For a WebPanel, a dirty WebFormPart or dirty properties on it are enough to trigger
            // regeneration.
            WebFormPart webPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
            if (webPart.Dirty)
            {
                return true;
            }
            return webPart.DirtyProperties.Count > 0;
        }
        /// <summary>
        /// Runs the static update on this part and discards all six output collections, so no
        /// messages are shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateObject(bool preValidate)
        {
            FormDesignerPart.UpdateObject((object)this, preValidate, out BaseCollection<FormVariable> _, out BaseCollection<FormVariable> _, out BaseCollection<FormVariable> _, out BaseCollection<MethodCode> _, out BaseCollection<MethodCode> _, out BaseCollection<ReplaceMethod> _);
        }
        /// <summary>
        /// Releases every object currently returned by ListOfGeneratedObjects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReleaseGeneratedObjects(object part)
        {
            foreach (KBObject objectToRelease in FormDesignerPart.ListOfGeneratedObjects(part))
            {
                FormDesignerPart.ReleaseGeneratedObject(part, (object)objectToRelease);
            }
        }
        /// <summary>
        /// Logs the release, moves the object under the designer object's parent, clears its
        /// generated flag and saves it. The object is left in the model rather than removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReleaseGeneratedObject(object part, object objectToRelease )
        {
            CommonServices.Output.AddLine(string.Format(Resources.ReleasingGeneratedObject, ((KBObject)objectToRelease).TypeDescriptor, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GeneratorManager.Name));
            ((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
            ((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
            ((KBObject)objectToRelease).Save();
        }
        /// <summary>
        /// Looks the object up by the generator's kind and name, within the module of the part's
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            return (KBObject)KBObject.Get(part.KBModel, objectGenerator.Kind, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
        }
        /// <summary>
        /// Walks the same GetNodesCollection(true) set that ValidateData uses, keeping only nodes
        /// that implement IGenerateObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            return (IEnumerable<BaseDesignerNode>)((FormDesignerPart)part).GetNodesCollection(true).Where<BaseDesignerNode>((Func<BaseDesignerNode, bool>)(node => node is IGenerateObject));
        }
        /// <summary>
        /// Passes each object generator of each generating node to UpdateGeneratedObject, together
        /// with one shared collection. That collection then serves as the keep set, and earlier
        /// generated objects missing from it are queued for removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObjects(object part)
        {
            BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
            foreach (BaseDesignerNode node in FormDesignerPart.GetGenerateObjectNodes(part))
            {
                foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
                {
                    FormDesignerPart.UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
                }
            }
            FormDesignerPart.UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            BaseCollection<KBObject> objectsToRelease = new BaseCollection<KBObject>();
            // Only referencing objects flagged SELDAZOObjectDesigner_GeneratedByDesigner = true
            // are collected. Released objects have the flag cleared, so they drop out of this
            // list.
            foreach (EntityReference reference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
            {
                KBObject objectToRelease = KBObject.Get(((KBObjectPart)part).Model, reference.From);
                // Objects that cannot be loaded, or that never defined the flag property, are
                // skipped before the flag is read.
                if (objectToRelease != (KBObject)null && objectToRelease.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") && objectToRelease.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
                {
                    objectsToRelease.Add(objectToRelease);
                }
            }
            return objectsToRelease;
        }
        /// <summary>
        /// An earlier object is kept when objectsToGenerate holds one with the same Type and
        /// QualifiedName. For example, if A and B were generated before and this run produced only
        /// A, B is queued through AddObjectToRemove. Each earlier object is matched by a linear
        /// scan of objectsToGenerate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            foreach (KBObject objectToDelete in FormDesignerPart.ListOfGeneratedObjects(part).Where<KBObject>((Func<KBObject, bool>)(objectToRelease => objectsToGenerate.FirstOrDefault((Func<KBObject, bool>)(objectToGenerate => objectToGenerate.Type == objectToRelease.Type && objectToGenerate.QualifiedName == objectToRelease.QualifiedName)) == (KBObject)null)))
            {
                ((FormDesignerPart)part).AddObjectToRemove(objectToDelete);
            }
        }
        #endregion
    }
}
