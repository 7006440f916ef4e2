/*
 * Runs the save-time work of a form designer part: validating its nodes, importing generator
 * resources, regenerating the designed object's content and tracking the objects that designer
 * nodes generate. On save, OnSaveKBObject either releases a freshly imported web panel or, when
 * the part or its web form has changed, calls GenerateObjectContent. That method checks
 * authorization, rebuilds the dynamic layout tree when needed, and runs the update and compile
 * steps between the form generator's pre- and post-update hooks, writing progress to the General
 * output. AfterSaveKBObject then runs the post-save hook, saves sources and ends property saving.
 * A static flag shared by resource import and content generation blocks re-entrant runs during an
 * import.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Packages.Patterns;
using Jalnora.Udm.Framework.Dispositions;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [System.Runtime.InteropServices.Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
    [KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = @"Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        public override bool ValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // Base validation runs first. Without a generator manager its result is returned as is
            // and the nodes are not checked.
            bool bOk = base.ValidateData(output);
            if (GeneratorManager == null)
                return bOk;

            // The && short-circuits, so the form generator is not validated once base validation
            // has failed.
            bOk = bOk && GetGeneratorManager().ValidateFormGenerator(this);

            foreach (BaseDesignerNode node in this.GetNodesCollection(true))
            {
                // &= does not short-circuit, so every node is validated and writes its messages to
                // output even after an earlier failure.
                bOk &= node.ValidateNode(output);
            }

            return bOk;
        }

        /// <summary>
        /// Returns null unless the owning object is an SDPanel. When the UI is available and that
        /// panel is open in the document manager, the open document's instance is returned instead.
        /// </summary>
        public KBObject SDPanel
        {
            get
            {
                if (!(this.KBObject is SDPanel))
                    return null;

                SDPanel sdPanel = (this.KBObject as SDPanel);

                if (IsUIAvailable())
                {
                    IGxDocument document;

                    if (((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument(sdPanel, out document))
                        sdPanel = document.KBObject as SDPanel; //Return the one open in memory, not the same object as the one in our knowledge.
                }

                return sdPanel;
            }
        }

        public static void ImportGeneratorResources(FormDesignerPart part)
        {
            //This is to avoid infinite loop, because ImportResources ends up asking 
            //for the content of the FormDesignerPart and it will launch all this code again.
            if (_importingResources)
                return;
            // Read-only models are left out before the flag is set, so they never block other
            // imports.
            if (IsReadOnlyModel(part.Model))
                return;
            // The flag is static, so it blocks re-entry for every part, not only this one. It is
            // cleared when the import ends, whether or not anything below throws.
            _importingResources = true;
            try
            {
            // Resources are prepared once. Then each declared resource attribute is imported in
            // turn.
            part.GetGeneratorManager().PrepareResources(part);

            foreach (ResourceDefAttribute resourceAttr in part.GetGeneratorManager().GetResourcesDefinitionAttributes().Where(o => o.IsDeclared()))
            {
                // Resources whose model version is below the attribute's minimum are skipped. A
                // null or malformed version string makes the Version constructor throw.
                if (!CheckVersion(new Version(part.KBObject.Model.GetPropertyValue<string>(resourceAttr.VersionProperty)), resourceAttr.MinVersion))
                    continue;

                part.GetGeneratorManager().ImportResources(part.Model, resourceAttr);
            }
            }
            finally
            {
                _importingResources = false;
            }
        }

        /// <summary>
        /// importedWebPanels may be null, and then only the dirty check decides whether content is
        /// regenerated.
        /// </summary>
        public static void OnSaveKBObject(FormDesignerPart part, Jalnora.Common.Collections.BaseCollection<Guid> importedWebPanels)
        {
            // Check if it is a WebPanel that was just imported, because objects that are imported are not marked as dirty.
            // The imported ones thar are dirty are the ones that weren't updated with this version yet.
            if ((importedWebPanels != null) && importedWebPanels.Contains(part.KBObject.Guid))
            {
                // A web panel found in the imported set is released and not regenerated.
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
            string serverFile;
            BaseCollection<FormVariable> param;
            BaseCollection<FormVariable> privateVariables;
            BaseCollection<FormVariable> variables;
            BaseCollection<MethodCode> eventSource;
            BaseCollection<MethodCode> featureSource;
            BaseCollection<ReplaceMethod> replaces;
            int checksum;

            byte formLoadKind;
            // When authorization fails, only the generator's PrePostUpdatesProcess runs, using the
            // serverFile and formLoadKind returned by the check, and no update takes place.
            if (!HelperPol.CheckAuthorization(part.GetGeneratorManager().Type, (KBModel)part.Model, out checksum, out serverFile, out formLoadKind))
            {
                part.GetGeneratorManager().PrePostUpdatesProcess(serverFile, formLoadKind);
                return;
            }

            // This check comes after authorization, so the failure path above still runs during a
            // resource import.
            if (_importingResources)
                return;

            CheckObjectChanges(part);

            // The General output is selected and cleared, so each generation's messages replace
            // those of the previous run.
            CommonServices.Output.SelectOutput("General");
            CommonServices.Output.Clear();
            CommonServices.Output.AddLine(string.Format(LangPol.MESSAGE_PROCESSING_OBJECT, part.KBObject.QualifiedName.ToString()));

            // Only the dynamic layout generator rebuilds its designer tree, and only when the part
            // or its properties are dirty.
            if ((part.Dirty || part.DirtyProperties.Count > 0) && (part.GetGeneratorManager().Type == ObjectDesignerGeneratorType.DynamicLayoutGenerator))
            {
                UpdateDesignerTree(part.RootNode as BaseDesignerDynamicLayoutRootNode);
            }

            (part.GetGeneratorManager() as GeneratorManager).FormGenerator.PreUpdatesProcess(part);
            PrepareObjectUpdate(part);
            // With preValidate set to true, the update fills the parameter, variable, event,
            // feature and replace collections, which ShowMessages then reports before the object
            // is compiled.
            UpdateObject(part, true, out param, out privateVariables, out variables, out eventSource, out featureSource, out replaces);
            part.ShowMessages(param, variables, privateVariables, eventSource, featureSource, replaces);
            Compile(part);
            (part.GetGeneratorManager() as GeneratorManager).FormGenerator.PostUpdatesProcess(part);
        }

        internal static void AfterSaveKBObject(object part)
        {
            ((part as FormDesignerPart).GetGeneratorManager() as GeneratorManager).FormGenerator.PostSaveKBObject(part as FormDesignerPart);

            //Save the sources on the part (not on the master part)
            SaveSources(part);

            // Property saving ends only after the post-save hook and the source save have both
            // run.
            EndSaveProperties(part as FormDesignerPart);
        }

        /// <summary>
        /// Returns false when no generator manager guid is set or the model is read-only, and true
        /// when the part or its properties are dirty. Otherwise a web panel counts as changed when
        /// its WebFormPart or that part's properties are dirty. For example, a clean part on a web
        /// panel whose web form has one dirty property returns true.
        /// </summary>
        private static bool ShouldUpdateObjectContents(object part)
        {
            Guid? generatorMgrGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
            if (generatorMgrGuid == null)
                return false;
            if (IsReadOnlyModel(((FormDesignerPart)part).Model))
                return false;

            if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
            {
                return true;
            }

            if (((FormDesignerPart)part).KBObject is WebPanel)
            {
                WebFormPart webform = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
                if (webform.Dirty)
                    return true;
                return (webform.DirtyProperties.Count > 0);
            }

            return false;
        }

        /// <summary>
        /// Instance wrapper over the static update. The collections it produces are discarded.
        /// </summary>
        public void UpdateObject(bool preValidate)
        {
            BaseCollection<FormVariable> param, privateVariables, variables;
            BaseCollection<MethodCode> eventSource;
            BaseCollection<MethodCode> featureSource;
            BaseCollection<ReplaceMethod> replaces;
            UpdateObject((object)this, preValidate, out param, out privateVariables, out variables, out eventSource, out featureSource, out replaces);
        }

        private static void ReleaseGeneratedObjects(object part)
        {
            foreach (KBObject generatedObject in ListOfGeneratedObjects(part))
            {
                // Each object currently flagged as generated is handed back in turn.
                ReleaseGeneratedObject(part, generatedObject);
            }
        }

        private static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            KBObject kbObject = (KBObject)objectToRelease;
            // The message names the object's type, its name and the generator's form name.
            CommonServices.Output.AddLine(string.Format(LangPol.MESSAGE_DELETE_OBJECT, kbObject.TypeDescriptor, kbObject.Name, (part as FormDesignerPart).GetGeneratorManager().GetFormName()));
            // The object is moved under the parent of the part's object and loses the generated
            // flag, so ListOfGeneratedObjects no longer returns it once it is saved.
            kbObject.Parent = (part as FormDesignerPart).KBObject.Parent;
            kbObject.SetProperty("SELDAZOObjectDesigner_GeneratedByDesigner", false);
            kbObject.Save();
        }

        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            // The lookup uses the generator's object type guid and name within the module of the
            // part's object.
            return part.Model.GetObjectFromName(objectGenerator.ObjectTypeGuid, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
        }

        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            // Every node in the collection returned by GetNodesCollection(true) that implements
            // IGenerateObject is included.
            return (part as FormDesignerPart).GetNodesCollection(true).Where(node => (node is IGenerateObject));
        }

        private static void UpdateGeneratedObjects(object part)
        {
            //CALCULATE THE OBJECTS TO GENERATE WITH INNER OBJECTS
            BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
            // UpdateGeneratedObject adds each object still produced by a node to
            // objectsToGenerate, and that set is then compared with the objects generated earlier.
            foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
            {
                foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
                {
                    UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
                }
            }
            UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
        }

        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            BaseCollection<KBObject> objectsGenerated = new BaseCollection<KBObject>();

            // Each object on the From side of a reference to the part's object is a candidate.
            foreach (EntityReference reference in ((KBObject)((KBObjectPart)part).KBObject).GetReferencesTo(2))
            {
                KBObject x = KBObject.Get(((KBObjectPart)part).Model, reference.From);
                // An object counts only if it still exists, defines the designer property and has
                // it set to true. Checking the definition first avoids reading a property the
                // object does not have.
                if (x != null && x.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") && x.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
                    objectsGenerated.Add(x);
            }
            return objectsGenerated;
        }

        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            BaseCollection<KBObject> objectsGenerated = ListOfGeneratedObjects(part);

            // Objects generated earlier that no node produces now are queued through
            // AddObjectToRemove rather than deleted at once.
            foreach (KBObject obj in objectsGenerated.Where(o => !objectsToGenerate.Contains(o)))
            {
                (part as FormDesignerPart).AddObjectToRemove(obj);
            }
        }
    }
}
