/*
 * Validates the designer part and its nodes, resolves the panel object from an open document when
 * there is one, and drives regeneration of the object's content when its KB object is saved. On
 * save, OnSaveKBObject either releases an imported web panel or, when ShouldUpdateObjectContents
 * agrees, runs GenerateObjectContent. That method checks the license, refreshes the output, runs
 * the generator's hooks around resource import and object update, and then refreshes the objects
 * produced by the designer's nodes. Generated objects are recognised as objects referencing this
 * part's object whose "K2BObjectDesigner_GeneratedByDesigner" property is true; any that the nodes
 * no longer produce are handed to AddObjectToRemove. AfterSaveKBObject then runs the generator's
 * after-hook, saves the designer attribute and deletes the objects marked for removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language.Compiler;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Common.Services;
using Artech.Udm.Framework.References;
namespace Jalnora.SELDAZO.ObjectDesigner
{    
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
    public partial class FormDesignerPart : Jalnora.Architecture.Common.Objects.KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Public methodsac

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ValidateData(OutputMessages output)
        {
            // Part-level validation runs first; the generator manager's check runs only while the
            // result is still true, so a part already invalid is not checked further by the
            // generator.
            bool isValid = ValidatePart(output);

            if (GeneratorManager != null)
            {
                if (isValid)
                    isValid = GetGeneratorManager().ValidatePart(this);

                // The &= keeps looping after a failure, so every node, including those from the
                // full collection, writes its own messages to output rather than stopping at the
                // first invalid node.
                foreach (BaseDesignerNode node in GetNodesCollection(true))
                    isValid &= node.ValidatePart(output);
            }

            return isValid;
        }

        #endregion
        #region Obtains

        public  KBObject SDPanel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The cast yields null for any KB object that is not an SDPanel, and that null is
                // what the property returns.
                GarmeLin.WorkWithDevices.Objects.SDPanel sdObject = this.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;

                if (sdObject != null)
                {
                    // When the panel is open in the document manager, the instance held by that
                    // document is returned instead, so callers work on the editor's copy; a failed
                    // cast there also gives null.
                    if (ServiceFactory.GetService<IDocumentManagerService>().IsOpenDocument(sdObject, out var docSDPanel))
                    {
                        sdObject = docSDPanel.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
                    }
                }
                return sdObject;
            }

        }

        #endregion
        #region Protected methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ImportGeneratorResources(object part)
        {
            ((FormDesignerPart)part).GetGeneratorManager().ImportResources((FormDesignerPart)part);

            // For each resource definition, the object property named by
            // ObjectDesignerToolsVersion is parsed as a Version and compared with PartType; only
            // definitions whose stored version is lower trigger UpdateObject. A missing or
            // malformed stored value makes the Version constructor throw.
            foreach (ResourceDefAttribute resourceDefAttribute in ((FormDesignerPart)part).GetGeneratorManager().GetResourcesDefinitionAttributes().Where(a => new Version(((FormDesignerPart)part).KBObject.Properties.GetPropertyValue<string>(a.ObjectDesignerToolsVersion)) < a.PartType))
                FormDesignerPart.UpdateObject(((FormDesignerPart)part).GetGeneratorManager(), ((FormDesignerPart)part).Model, resourceDefAttribute);
        }

        #endregion
        #region Event methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
        {
            // An object whose Guid is in the imported web panels list is released and never
            // regenerated; a null list skips this test.
            if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
            {
                part.ReleaseObject();
                return;
            }

            if (ShouldUpdateObjectContents(part))
                FormDesignerPart.GenerateObjectContent(part);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateObjectContent(FormDesignerPart part)
        {
            string version;
            int errorCode;

            // Without a valid license only the invalid-license message is shown, before any output
            // is cleared or any object is touched.
            if (!HelperPol.CheckAuthorization(part.GetGeneratorManager().GetLicenseProductName(), part.Model, out errorCode, out version))
            {
                part.GetGeneratorManager().ShowInvalidLicenseMessage(version);
                return;
            }

            BaseCollection<FormVariable> variables;
            BaseCollection<FormVariable> variablesInherited;
            BaseCollection<FormVariable> variablesRemoved;
            BaseCollection<MethodCode> callOverrideMethods;
            BaseCollection<MethodCode> methods;
            BaseCollection<ReplaceMethod> replaceMethods;

            // The General output pane is selected and cleared so the log of this generation run
            // starts empty.
            FormDesignerPart.UpdateMessages(part);
            CommonServices.Output.SelectOutput("General");
            CommonServices.Output.Clear();
            ((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.GeneratingObject, part.KBObject.QualifiedName.ToString()));

            if (part.Dirty || part.DirtyProperties.Count > 0)
            {
	            // Dynamic layout steps are rebuilt only when the part or its properties changed
	            // and the generator is the dynamic layout type; the as-cast passes null if the
	            // layout node is not a dynamic layout root.
	            if (part.GetGeneratorManager().GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
		            CreateDynamicLayoutSteps(part.GetDynamicLayoutAsBaseNode() as BaseDesignerDynamicLayoutRootNode);
            }

            (part.GetGeneratorManager() as GeneratorManager).Generator.BeforeGeneratePart(part);
            // Steps run in a fixed order: BeforeGeneratePart, resource import, object update,
            // message display, generated-object refresh and finally GeneratePart, so the generator
            // sees updated objects only at the end.
            FormDesignerPart.ImportGeneratorResources(part);

            // The six collections filled here are only used to report to the user through
            // ShowMessages.
            UpdateObject((object)part, out variables, out variablesInherited, out variablesRemoved, out callOverrideMethods, out methods, out replaceMethods);

	        part.ShowMessages(variables, variablesRemoved, variablesInherited, callOverrideMethods, methods, replaceMethods);

            // Generated objects are created, renamed or marked for removal before GeneratePart
            // runs.
            FormDesignerPart.UpdateGeneratedObjects(part);
            (part.GetGeneratorManager() as GeneratorManager).Generator.GeneratePart(part);
      }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AfterSaveKBObject(object part)
        {
            (((FormDesignerPart)part).GetGeneratorManager() as GeneratorManager).Generator.AfterGeneratePart((FormDesignerPart)part);
    
            // Saving the designer attribute and deleting marked objects happen only after the
            // generator's after-hook has run.
            FormDesignerPart.SaveDesignerGenAttribute(part);
            FormDesignerPart.DeleteObjectsToRemove(part);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static  bool ShouldUpdateObjectContents(object part)
        {
            Guid? generatorManagerGuid;
            WebFormPart webFormPart;

            generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
            
            // A part with no generator manager Guid never regenerates, even when dirty.
            if (!generatorManagerGuid.HasValue)
                return false;

            if (((FormDesignerPart)part).Dirty)
                return true;

            if (((FormDesignerPart)part).DirtyProperties.Count > 0) 
                return true;

            // For a clean part, only a WebPanel can still need an update, through its web form
            // part; for example a WebPanel whose WebFormPart has changed properties returns true,
            // while any other clean object returns false.
            if (!(((FormDesignerPart)part).KBObject is WebPanel))
                return false;

            webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
            if (webFormPart.Dirty)
                return true;

            return webFormPart.DirtyProperties.Count > 0;
        }

        #endregion
        #region Updates

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateObject()
        {
            BaseCollection<FormVariable> variables;
            BaseCollection<FormVariable> variablesInherited;
            BaseCollection<FormVariable> variablesRemoved;
            BaseCollection<MethodCode> callOverrideMethods;
            BaseCollection<MethodCode> methods;
            BaseCollection<ReplaceMethod> replaceMethods;

            // Same update as during generation, with every result collection discarded.
            UpdateObject((object)this, out variables, out variablesInherited, out variablesRemoved, out callOverrideMethods, out methods, out replaceMethods);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReleaseGeneratedObjects(object part)
        {
            // Each object flagged as generated by the designer is released in turn.
            foreach (KBObject objectToRelease in FormDesignerPart.ListOfGeneratedObjects(part))
                FormDesignerPart.ReleaseGeneratedObject(part, objectToRelease);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static  void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            // Releasing logs the object, moves it under the parent of this part's object, clears
            // the generated flag and saves it, so ListOfGeneratedObjects no longer returns it.
            FormDesignerPart theFormDesignerPart = (FormDesignerPart)part;
            
            ((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.ObjectReleased, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, theFormDesignerPart.GetGeneratorManager().GetGeneratorName()));
            ((KBObject)objectToRelease).Parent = theFormDesignerPart.KBObject.Parent;
            ((KBObject)objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
            ((KBObject)objectToRelease).Save();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            // The object is looked up in the part's model by the generator's object type and name,
            // within the module of this part's KB object.
            return Jalnora.Architecture.Common.Objects.KBObject.Get(part.Model, objectGenerator.GetObjectType(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            // Only nodes implementing IGenerateObject are kept, taken from the full node
            // collection.
            return ((FormDesignerPart)part).GetNodesCollection(true).Where((BaseDesignerNode node) => node is IGenerateObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObjects(object part)
        {
            BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

            // Every object created or updated by any node's generators is collected in
            // generatedObjects for the removal check below.
            foreach (BaseDesignerNode node in FormDesignerPart.GetGenerateObjectNodes(part))
            {
                foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
                    FormDesignerPart.UpdateGeneratedObject(part, node, objectGenerator, generatedObjects);
            }

            // For example, if A and B were generated before and only A is produced now, B is
            // passed to AddObjectToRemove.
            FormDesignerPart.UpdateGeneratedObjectsToRemove(part, generatedObjects);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

            foreach (EntityReference partReference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
            {
                KBObject referencingObject = Jalnora.Architecture.Common.Objects.KBObject.Get(((FormDesignerPart)part).Model, partReference.From);

                // Only referencing objects whose generated flag is true are counted as designer
                // output.
                if (referencingObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
                    generatedObjects.Add(referencingObject);
            }

            return generatedObjects;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            // Matching is by Guid, so a generated object that was renamed is still treated as
            // current and not removed.
            foreach (KBObject objectToRemove in FormDesignerPart.ListOfGeneratedObjects(part).Where<KBObject>(i => !objectsToGenerate.Exists(i.Guid)))
                ((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static  void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            // A generator that still wants its object gets it created or updated; otherwise any
            // object recorded on the node is marked for removal.
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject sourceObject = null;
                
                // No GUID stored on the node for this generator id means the object has never been
                // generated, so a new one is created.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                {
                    sourceObject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    sourceObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (sourceObject == (KBObject)null)
                    {
                        // The stored GUID points to no object in the model, so the object is
                        // recreated and given that same GUID, keeping the node's record valid.
                        sourceObject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        sourceObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }
                    // A differing name means the generator's target name changed, so the existing
                    // object is renamed rather than replaced, keeping its GUID and references.
                    if (sourceObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        ((IOutputTarget)CommonServices.Output).AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, sourceObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), sourceObject.Name));
                        sourceObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        ((IOutputTarget)CommonServices.Output).AddLine("");
                        ((IOutputTarget)CommonServices.Output).AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, sourceObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }
                    // Only objects found or recreated through a stored GUID have their parent set
                    // here.
                    Generator.Generator.SetParentObject(part, sourceObject);
                }
                // Contents are rewritten from the generator and saved on every path, then recorded
                // as generated so UpdateGeneratedObjectsToRemove keeps them.
                Generator.Generator.UpdateKBObject(sourceObject, objectGenerator);
                sourceObject.Save();
                generatedObjects.Add(sourceObject);
            }
            else
            {
                // With no GUID stored there is nothing to clean up.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
                    KBObject objectToRemove = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    // The node's GUID is reset even when the object no longer exists, so the next
                    // run starts from a new object.
                    if (objectToRemove != (KBObject)null)
                        ((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
            }
        }

        #endregion
    }       
}
