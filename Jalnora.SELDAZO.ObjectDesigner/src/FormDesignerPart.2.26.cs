/*
 * Keeps a designer part in sync with its KB object and with the KB objects its nodes generate. The
 * SDPanel getter resolves the panel from the open document when one exists. On save,
 * OnSaveKBObject either releases an imported web panel or, when ShouldUpdateObjectContents finds
 * pending changes, calls GenerateObjectContent. That method checks authorization, refreshes IO
 * mappings, and runs the object update. UpdateGeneratedObjects walks the generating nodes to
 * create, rename or update their objects, and queues for removal any flagged object that was not
 * produced again. ReleaseGeneratedObjects clears the generated-by-designer flag so those objects
 * are no longer treated as the designer's.
 */
namespace Jalnora.SELDAZO.ObjectDesigner
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Xml.XPath;
    using Artech.Architecture.Common;
    using Artech.Architecture.Common.Attributes;
    using Artech.Architecture.Common.Categories;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Exceptions;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.Objects;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Collections;
    using Artech.Common.Framework.Commands;
    using Artech.Common.Helpers;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Combos;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Compatibility;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Generators;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using Jalnora.SELDAZO.ObjectDesigner.Tool;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.CodeParser;
    using Jalnora.SELDAZO.ObjectDesigner.UI.UserControls.StartupPage;
    using Jalnora.SELDAZO.ObjectDesigner.Utils;
    using Artech.Packages.Patterns.Actions;
    using Artech.Packages.Patterns.Resources;
    using Artech.Udm.Framework;
    using Artech.Udm.Framework.References;
    using global::LanviRa.Resources;
    using global::LanviRa.Utils;
    using Messages = global::LanviRa.Resources.Messages;

    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Properties

         /// <summary>
        /// Gets the root 'SDPanel' object that represents this designer.
        /// </summary>
        /// <value>The SDPanel.</value>
        public KBObject SDPanel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Patterns.WorkWithDevices.Objects.SDPanel sdPanel = null;
                IGxDocument document;
                // Returns null when the part's KB object is not an SDPanel, so callers must handle
                // a null result.
                if (this.KBObject is Patterns.WorkWithDevices.Objects.SDPanel)
                {
                    sdPanel = this.KBObject as Patterns.WorkWithDevices.Objects.SDPanel;
                    // When the panel is open in the editor, the root object of that open document
                    // is returned in place of this.KBObject. If that root is not an SDPanel, the
                    // `as` cast makes the result null.
                    if (((IDocumentManagerService)ArchitectureServices.DocumentManager).IsOpenDocument(sdPanel, out document))
                    {
                        sdPanel = GetRootObject(document) as Patterns.WorkWithDevices.Objects.SDPanel;
                    }
                }

                return sdPanel;
            }
        }
        #endregion

        #region Object updating
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ImportGeneratorResources(object part)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            // The Where filter is deferred, so only attributes with AutoImport set are enumerated,
            // and only inside the loop below.
            IEnumerable<ResourceDefAttribute> resources = ((IGeneratorManager)designerPart.GeneratorManager).GetResourcesDefinitionAttributes().Where(p => p.AutoImport);
            // Without a generator manager GUID nothing is imported, even when auto-import
            // attributes exist.
            if (designerPart.GeneratorManagerGuid != null)
            {
                foreach (ResourceDefAttribute attr in resources)
                {
                    // Imports only when the version stored in the part's property is strictly
                    // less than the attribute's AutoImportVersion; equal versions are skipped.
                    // The stored value must parse as a version string, otherwise the Version
                    // constructor throws.
                    if (new Version(designerPart.PropertiesObject.GetPropertyValue<string>(attr.PropertyNameResource)) < attr.AutoImportVersion)
                    {
                        // Imports the resource definition through the same generator manager and
                        // GUID that supplied the attribute.
                        designerPart.AddResourcesDefinition(designerPart.GeneratorManager, designerPart.GeneratorManagerGuid, attr);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
        {
            // A null importedWebPanels skips the release branch. For example, if the set holds
            // this object's GUID, the object is released and no content is generated, even when
            // the part is dirty.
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
            int authorization = 0;
            string message = string.Empty;

            // Authorization is checked before any work. On failure, the returned message is shown
            // as a warning and the method returns before UpdateObject runs.
            if (HelperPol.CheckAuthorization(CommonUtil.GetServiceContext(part.KBObject), part.Model, out authorization, out message))
            {
                // Mappings are synchronised only when the part or its properties changed, the
                // generator is the dynamic-layout one, and FormStructure really is a
                // dynamic-layout root node.
                if (part.Dirty || part.DirtyProperties.Count > 0)
                {
                    if (part.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                    {
                        BaseDesignerDynamicLayoutRootNode rootNode = part.FormStructure as BaseDesignerDynamicLayoutRootNode;

                        if (rootNode != null)
                        {
                            IOMappingUtils.UpdateMappingsWithChangesMade(part, part.IOMappingsStructure as BaseDesignerStandardStructure);
                        }
                    }
                }
                ((GeneratorManager)part.GeneratorManager).SetCurrentObjectName(part.KBObject.Name);
            }
            else
            {
                ArchitectureServices.UserInput.ShowWarning(message);
                return;
            }

            BaseCollection<FormVariable> inputVariables;
            BaseCollection<FormVariable> outputVariables;
            BaseCollection<FormVariable> sessionVariables;
            BaseCollection<MethodCode> errorHandlingMethods;
            BaseCollection<MethodCode> otherMethods;
            BaseCollection<ReplaceMethod> methodsToReplace;
            // UpdateObject fills the six collections used below.
            UpdateObject(part, out inputVariables, out outputVariables, out sessionVariables, out errorHandlingMethods,
                out otherMethods, out methodsToReplace);

            // ShowMessages takes the session variables before the output variables, which is a
            // different order from UpdateObject's out parameters.
            part.ShowMessages(inputVariables, sessionVariables, outputVariables, errorHandlingMethods, otherMethods, methodsToReplace);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AfterSaveKBObject(object part)
        {
            (((GeneratorManager)((FormDesignerPart)part).GeneratorManager) as IKBObjectUpdate).UpdateKBObject((IPart)part);
            UpdateDesignSurface((FormDesignerPart)part);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool ShouldUpdateObjectContents(object part)
        {
            // Checks run in order and the first match decides. For example: a GUID is present, the
            // designer is running, the part and its properties are clean, and the KB object is a
            // WebPanel whose WebFormPart has one dirty property. That returns true.
            Guid? guid = ((FormDesignerPart)part).GeneratorManagerGuid;

            // A part with no generator manager GUID is never regenerated, whatever its dirty
            // state.
            if (guid == null)
                return false;
            else if (!((IDesignerUser)part).IsRunningDesigner)
                return false;
            else if (((KBObjectPart)part).Dirty)
                return true;
            else if (((PropertiesObject)part).DirtyProperties.Count > 0)
                return true;
            else if (((KBObjectPart)part).KBObject is WebPanel)
            {
                WebPanel webPanel = (WebPanel)((KBObjectPart)part).KBObject;
                // A clean designer part still triggers regeneration when the web panel's own form
                // part was edited.
                Genexus.Common.Parts.WebFormPart webPanelPart = webPanel.Parts.Get<Genexus.Common.Parts.WebFormPart>();
                if (webPanelPart.Dirty)
                    return true;
                return webPanelPart.DirtyProperties.Count > 0;
            }
            else
                return false;
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateObject()
        {
            BaseCollection<FormVariable> formInputVariables;
            BaseCollection<FormVariable> formOutputVariables;
            BaseCollection<FormVariable> formSessionVariables;
            BaseCollection<MethodCode> formErrorHandlingMethods;
            BaseCollection<MethodCode> formOtherMethods;
            BaseCollection<ReplaceMethod> methodsToReplace;
            // Runs the same update as GenerateObjectContent but discards the collected variables
            // and methods. It does no authorization check and shows no messages.
            UpdateObject(this,
                out formInputVariables,
                out formOutputVariables,
                out formSessionVariables,
                out formErrorHandlingMethods,
                out formOtherMethods,
                out methodsToReplace);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ReleaseGeneratedObjects(object part)
        {
            // ListOfGeneratedObjects builds its list completely before the loop, so releasing (and
            // saving) an object while iterating does not disturb the enumeration.
            foreach (var generatedObject in ListOfGeneratedObjects(part))
            {
                ReleaseGeneratedObject(part, generatedObject);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            // Logs the object type, its qualified name and the designer object that generated it.
            CommonServices.Output.AddLine(string.Format("Releasing {0} object '{1}' generated by designer {2}", ((Entity)objectToRelease).TypeDescriptor.Name, ((Entity)objectToRelease).QualifiedName, ((FormDesignerPart)part).KBObject.QualifiedName));
            // Registers the object so that, for this designer object, it is not required to be
            // saved.
            UnDirtyCommandItem.DontHaveToSave(((FormDesignerPart)part).KBObject.Guid, ((Entity)objectToRelease).Guid);
            PropertiesObject pTmp = (PropertiesObject)objectToRelease;
            // Clearing the flag is what releases the object: ListOfGeneratedObjects selects only
            // objects whose flag is true, so after the save the object is no longer seen as
            // designer-generated.
            pTmp.SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
            ((Entity)objectToRelease).Save();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            // Looks up by the generator's GUID and by a qualified name built from the part's
            // module and the generator's object name.
            return KBObject.Get<KBObject>(part.Model, objectGenerator.GetGuid(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
        }
        #endregion

        #region Private methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            // Only nodes implementing IGenerateObject can produce KB objects, so every other node
            // is filtered out.
            return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void UpdateGeneratedObjects(object part)
        {
            // Collects every object created or updated in this pass. Objects absent from it are
            // the ones treated as stale below.
            BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

            foreach (var node in GetGenerateObjectNodes(part))
            {
                foreach (var objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
                {
                    UpdateGeneratedObject(part, node, objectGenerator, generatedObjects);
                }
            }
            // Must run after every node is processed: any flagged object not regenerated in this
            // pass is queued for removal.
            UpdateGeneratedObjectsToRemove(part, generatedObjects);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();
            // Candidates are the objects holding a smart reference to this part's KB object. Only
            // those that define the generated-by-designer property and have it set to true are
            // kept.
            foreach (var referenceObject in ((KBObjectPart)part).KBObject.GetReferencesTo(EntityReferenceKind.Smart))
            {
                KBObject magicObject = KBObject.Get(((KBObjectPart)part).Model, referenceObject.From);
                if (magicObject != null && magicObject.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") &&
                    magicObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
                {
                    generatedObjects.Add(magicObject);
                }
            }

            return generatedObjects;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            // Only previously generated objects missing from objectsToGenerate are queued; objects
            // generated in this pass stay.
            foreach (KBObject generatedObject in ListOfGeneratedObjects(part).Where(p => !objectsToGenerate.Contains(p)))
            {
                ((FormDesignerPart)part).AddObjectToRemove(generatedObject);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            // Three cases when generating. With no stored GUID, a new object is created. With a
            // stored GUID whose object no longer exists, the object is recreated and given that
            // stored GUID so later passes find it again. With an existing object, it is renamed if
            // the generator's name differs.
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject kbObject = null;
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                {
                    kbObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    kbObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (kbObject == null)
                    {
                        kbObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        kbObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }

                    // A name change is logged and applied before the content update, so the object
                    // keeps its GUID and takes the new name.
                    if (kbObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(global::LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, kbObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), kbObject.Name));
                        kbObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(string.Format(global::LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, kbObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }
                    // The parent object is set only for objects found or recreated through a
                    // stored GUID; newly created ones go through CreateOrUpdateNewObject with true
                    // instead.
                    Generator.Generator.SetParentObject(part, kbObject);
                }

                Generator.Generator.UpdateKBObject(kbObject, objectGenerator);

                ((Entity)kbObject).Save();
                // Adding the object here is what keeps UpdateGeneratedObjectsToRemove from queuing
                // it for removal.
                generatedObjects.Add(kbObject);
            }
            else
            {
                // When the generator no longer wants an object, any object with the stored GUID is
                // queued for removal. The stored GUID is reset even when that object no longer
                // exists.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
                    KBObject kbObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (kbObject != null)
                    {
                        ((FormDesignerPart)part).AddObjectToRemove(kbObject);
                    }

                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
            }
        }

        #endregion
    }
}
