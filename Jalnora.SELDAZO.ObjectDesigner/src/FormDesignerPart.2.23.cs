/*
 * Runs a designer part's save lifecycle: validation, deciding whether the object's contents must
 * be regenerated, generating them, and then keeping the objects produced by its nodes in step with
 * the designer. On save, OnSaveKBObject either releases the part or, when
 * ShouldUpdateObjectContents allows, calls GenerateObjectContent. That method imports generator
 * resources and runs the generator hooks and update steps in a fixed order. AfterSaveKBObject then
 * compares what the nodes now generate against objects already flagged as designer-generated, and
 * queues the stale ones for removal. The static _importingResources flag is shared by every part
 * and blocks nested resource imports and content generation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Language.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using GarmeLin.Packages.Services;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Xml;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Helpers.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ObjectStyles;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        public override bool ValidateData(OutputMessages output)
        {
            // Base validation runs first; the && skips ValidateStructure once it has failed, while
            // the &= loop below still visits every node so each one can add its layout messages to
            // output.
            bool isValidated = base.ValidateData(output);
            // Without a generator manager, only the base validation result is returned.
            if (GeneratorManager != null)
            {
                isValidated = isValidated && (GetGeneratorManager() as GeneratorManager).ValidateStructure(this);

                foreach (BaseDesignerNode node in this.GetNodesCollection(true))
                {
                    isValidated &= node.ValidateDisplayLayout(output);
                }
            }

            return isValidated;
        }

        /// <summary>
        /// Return the KBObject if it is a SDPanel Otherwise return null
        /// </summary>
        public KBObject SDPanel
        {
            
            get 
            {
                // When the owning object is an SDPanel opened from the designer and its document
                // is open, the document's instance is returned instead of the stored object, so
                // callers read the copy being edited.
                if (this.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
                {
                    GarmeLin.WorkWithDevices.Objects.SDPanel sdPanel = this.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
                    IGxDocument document;
                    if (FromGxDesigner && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
                    {
                        sdPanel = document.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
                    }
                    return sdPanel;
                }
                return null;
            }
        }

        public static void ImportGeneratorResources(FormDesignerPart part)
        {
            // Calls made while an import is running return at once, so a nested call reached from
            // ImportResources cannot start a second import. Callback-builder models never import.
            if (_importingResources)
                return;
            else if (!HelperApplication.IsCallBackBuilder(part.Model))
            {
                // The flag is set before the try, so the finally clears it on both normal exit and
                // exception.
                _importingResources = true;
                try
                {
                IGeneratorManager generatorManager = part.GeneratorManager;
                // The manager is initialized with this part before its resource definitions are
                // read.
                generatorManager.Initialize(part);
                // Only resource definitions whose generator version, read from the object's
                // property named by GeneratorProperty, is strictly greater than
                // MinimumGeneratorVersion are imported; a property value that is not a version
                // string makes the Version constructor throw, and _importingResources is still
                // reset to false.
                foreach (ResourceDefAttribute resourceDefinition in generatorManager.GetResourcesDefinitionAttributes().Where(a => new Version((part.KBObject as PropertiesObject).GetPropertyValue<string>(a.GeneratorProperty)) > a.MinimumGeneratorVersion))
                {
                    generatorManager.ImportResources(part.Model, resourceDefinition);
                }
                }
                finally
                {
                    _importingResources = false;
                }
            }
        }

        public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
        {
            // A null collection means no web panel was imported. If this object's Guid is in the
            // collection, the part is released and no content is generated.
            if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
            {
                part.ReleaseObject();
                return;
            }

            if (ShouldUpdateObjectContents(part))
                GenerateObjectContent(part);
        }

        public static void GenerateObjectContent(FormDesignerPart part)
        {
            int embedAppID = 0;
            string embedAppModelMrg = string.Empty;
            // On failure, the out message returned by the authorization check is shown in place of
            // any generation.
            if (HelperPol.CheckAuthorization(part.GeneratorManager.Name, part.Model as KBModel, out embedAppID, out embedAppModelMrg))
            {
                if (!_importingResources) //If you are not importing resources
                {
                    ImportGeneratorResources(part);

                    // The General output pane is cleared and headed with the object's qualified
                    // name before any generation messages are written.
                    CommonServices.Output.SelectOutput("General");
                    CommonServices.Output.Clear();
                    CommonServices.Output.AddLine(string.Format(Messages.UpdatingObject, part.KBObject.QualifiedName.ToString()));

                    // Only dynamic-layout generators refresh the layout, and only when the part or
                    // its properties changed; the root node is cast to the dynamic-layout type.
                    if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                        (part.RootNode as BaseDesignerDynamicLayoutRootNode).RefreshLayout();

                    BaseCollection<FormVariable> variables;
                    BaseCollection<FormVariable> globalVariables;
                    BaseCollection<FormVariable> globalVariablesWithoutValues;
                    BaseCollection<MethodCode> methods;
                    BaseCollection<MethodCode> preMethods;
                    BaseCollection<ReplaceMethod> replaceMethods;

                    (part.GeneratorManager as GeneratorManager).Generator.BeforeGenerateContent(part);
                    PrepareObjectUpdate(part);

                    // The order matters: the generator's BeforeGenerateContent and
                    // PrepareObjectUpdate run before UpdateObject fills the six collections, which
                    // ShowMessages then reports. globalVariablesWithoutValues is passed ahead of
                    // globalVariables there.
                    UpdateObject(part, true, out variables, out globalVariables, out globalVariablesWithoutValues, out methods, out preMethods, out replaceMethods);

                    part.ShowMessages(variables, globalVariablesWithoutValues, globalVariables, methods, preMethods, replaceMethods);

                    // Object parts are updated before the generator's GenerateContent, which runs
                    // last.
                    UpdateObjectParts(part);
                    (part.GeneratorManager as GeneratorManager).Generator.GenerateContent(part);
                }
            }
            else
                part.GeneratorManager.ShowMessage(embedAppModelMrg);
        }

        /// <summary>
        /// After the generator's own AfterSaveKBObject hook, generated objects are reconciled and
        /// stale ones are queued for removal, and only then are the generated objects saved.
        /// </summary>
        internal static void AfterSaveKBObject(object part)
        {
            ((part as FormDesignerPart).GeneratorManager as GeneratorManager).Generator.AfterSaveKBObject(part as FormDesignerPart);

            UpdateGeneratedObjects(part);

            SaveGeneratedObjects(part);
        }

        private static bool ShouldUpdateObjectContents(object part)
        {
            // Checks run in order: no generator Guid or a callback-builder model gives false, and
            // a dirty part gives true. Otherwise only a WebPanel whose WebFormPart is dirty
            // counts; for example, a clean designer part on a WebPanel with an edited web form
            // returns true.
            if (!(part as FormDesignerPart).GeneratorManagerGuid.HasValue) 
                return false;
            else if (HelperApplication.IsCallBackBuilder((part as KBObjectPart).Model)) 
                return false;
            else if ((part as KBObjectPart).Dirty || (part as FormDesignerPart).DirtyProperties.Count > 0) 
                return true;
            else
            {
                if ((part as KBObjectPart).KBObject is WebPanel)
                {
                    WebFormPart webForm = (part as KBObjectPart).KBObject.Parts.Get<WebFormPart>();
                    return webForm.Dirty || webForm.DirtyProperties.Count > 0;
                }
                return false;
            }
        }

        public void UpdateObject(bool preValidate)
        {
            BaseCollection<FormVariable> variables, globalVariables, globalVariablesWithoutValues;
            BaseCollection<MethodCode> methods, preMethods;
            BaseCollection<ReplaceMethod> replaceMethods;

            // Convenience overload for callers that need the object updated but not the collected
            // variables and methods, which are discarded.
            UpdateObject(this, preValidate, out variables, out globalVariables, out globalVariablesWithoutValues, out methods, out preMethods, out replaceMethods);
        }

        private static void ReleaseGeneratedObjects(object part)
        {
            // Each object still flagged as designer-generated is released in turn.
            foreach (KBObject kbObject in ListOfGeneratedObjects(part))
            {
                ReleaseGeneratedObject(part, kbObject);
            }
        }

        private static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            // The object is moved under the designer object's parent, and its generated flag is
            // cleared so ListOfGeneratedObjects no longer returns it. It is then released.
            CommonServices.Output.AddLine(string.Format(Messages.ReleaseObject, (objectToRelease as KBObject).TypeDescriptor.Name, (objectToRelease as KBObject).Name, (part as FormDesignerPart).GeneratorManager.Description));

            (objectToRelease as KBObject).Parent = (part as KBObjectPart).KBObject.Parent;

            (objectToRelease as KBObject).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);

            (objectToRelease as KBObject).Release();
        }

        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            // Generated objects are looked up by the generator's type and name within the designer
            // object's own module.
            return KBObject.Get(part.Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.ObjectName));
        }

        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            // Only nodes implementing IGenerateObject produce objects; the true argument matches
            // the node walk used in ValidateData.
            return (part as FormDesignerPart).GetNodesCollection(true).Where(node => node is IGenerateObject);
        }

        private static void UpdateGeneratedObjects(object part)
        {
            // This collection is shared by every UpdateGeneratedObject call. After the loops it is
            // the keep-list that UpdateGeneratedObjectsToRemove compares against.
            BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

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
            BaseCollection<KBObject> res = new BaseCollection<KBObject>();
            // Every object that references this one is checked. Those that no longer resolve, lack
            // the property or have it set to false are skipped, so only objects flagged as
            // designer-generated are returned.
            foreach (EntityReference reference in (part as FormDesignerPart).KBObject.GetReferencesTo(LinkType.Object))
            {
                KBObject kbObject = KBObject.Get((part as FormDesignerPart).Model, reference.From);
                if (kbObject != null && kbObject.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") && kbObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
                {
                    res.Add(kbObject);
                }
            }
            return res;
        }

        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            
            // Matching is by Guid and is evaluated lazily in the foreach. For example, if A and B
            // were generated before and the nodes now produce only A, B is queued for removal.
            IEnumerable<KBObject> objectsToDelete = ListOfGeneratedObjects(part)
                .Where(kbObject => (!(objectsToGenerate.Any(o => o.Guid == kbObject.Guid))));

            foreach(KBObject objectToDelete in objectsToDelete)
            {
                (part as FormDesignerPart).AddObjectToRemove(objectToDelete);
            }
        }

	}
}
