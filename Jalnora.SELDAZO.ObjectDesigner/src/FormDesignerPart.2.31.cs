/*
 * Runs the save-time work of the designer part: validation, deciding whether to regenerate,
 * generating the owning object's content and the objects its designer nodes produce, and releasing
 * those objects afterwards. OnSaveKBObject either releases the part of an imported web panel or,
 * when ShouldUpdateObjectContents finds changes, runs GenerateObjectContent, which checks
 * authorization, refreshes generator web-resource dependencies, updates the object and reconciles
 * generated objects. Generated objects are found through ObjectAssoc references to the owning
 * object that carry the SELDAZOObjectDesigner_GeneratedByDesigner flag. UpdateGeneratedObjects
 * keeps those from current nodes and queues the rest for removal, while AfterSaveKBObject releases
 * every flagged object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.Helpers;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework.References;
using GarmeLin.WorkWithDevices.Objects;
using MethodCode = Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode;

namespace Jalnora.SELDAZO.ObjectDesigner
{

   [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
   [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
   public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
   {
      
      [MethodImpl(MethodImplOptions.NoInlining)]
public override bool ValidateData(OutputMessages output)
      {
         // Tree validation runs first and always; generator and node checks below run only when a
         // generator manager is set.
         bool ret = ValidateTree(output);
         if (GeneratorManager != null)
         {
            // The && short-circuits, so object generators are not validated at all when the tree
            // is already invalid.
            ret = ret && ValidateObjectGenerators(GetGeneratorManager(), this);
            foreach (BaseDesignerNode node in this.GetNodesCollection(true))
            {
               // &= does not short-circuit, so every node is still validated after a failure and
               // each one can add its own messages to output.
               ret &= ValidateNode(node, output);
            }
         }
         return ret;
      }
      
public Jalnora.Architecture.Common.Objects.KBObject SDPanel
        {
             [MethodImpl(MethodImplOptions.NoInlining)]
             get
             {
                 // Returns null for any owning object that is not an SDPanel.
                 if (!(this.KBObject is SDPanel))
                     return null;

                 SDPanel panel = this.KBObject as SDPanel;
                 // With the UI running, the instance held by an open editor document replaces the
                 // stored one, so callers see unsaved in-editor state.
                 if (HelperCommon.IsUIEnabled())
                 {
                     IGxDocument openedDocument;
                     if ((UIServices.DocumentManager as IDocumentManagerService).IsOpenDocument(panel, out openedDocument))
                     {
                         panel = openedDocument.Object as SDPanel;
                     }
                 }
                 return panel;
             }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private static void ImportGeneratorResources(object part)
        {
           // When resource import is skipped, existing dependencies stay as they are.
           if (HelperGenerator.SkipResourcesImport())
               return;

           (part as FormDesignerPart).GetGeneratorManager().RemoveDependencies(part as FormDesignerPart);
           // Dependencies are cleared first and then rebuilt from web-resource definitions only,
           // so entries left from an earlier run do not accumulate.
           foreach (ResourceDefAttribute defAttr in ((IGeneratorManager)(part as FormDesignerPart).GetGeneratorManager()).GetResourcesDefinitionAttributes().Where(attr => attr.Type == ResourceTypes.WebResource))
           {
               // The model property named by the definition holds a version string; for example
               // "2.0" against an UntilVersion of 3.0 adds the dependency, while "3.0" or higher
               // skips it. A missing or malformed string makes the Version constructor throw.
               if (new Version((part as FormDesignerPart).KBObject.Model.GetPropertyValue<string>(defAttr.VersionPropertyName)) >= defAttr.UntilVersion)
               {
                   continue;
               }
               (part as FormDesignerPart).GetGeneratorManager().AddDependency((part as FormDesignerPart).Model, defAttr);

           }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<System.Guid> importedWebPanels)
        {
            // Imported web panels are released and never regenerated; content is generated only
            // for other objects, and only if the change check passes.
            if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
                part.ReleaseObject();            
            else if (ShouldUpdateObjectContents(part))
                GenerateObjectContent(part);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public static void GenerateObjectContent(FormDesignerPart part)
        {
            // Both values are filled by the authorization check; elementToBlock names what gets
            // blocked when it fails.
            int authorizationResult = 0;
            string elementToBlock = String.Empty;
            // Check authorization.
            if (!HelperPol.CheckAuthorization(part.GetGeneratorManager().GetPolConnection(), part.Model, out authorizationResult, out elementToBlock))
            {
                part.GetGeneratorManager().BlockElement(elementToBlock);
                // Returning here leaves resources, output and generated objects untouched.
                return;
            }
            ImportGeneratorResources(part);
            HelperOutputs.SelectOutput(HelperCommon.GetMessageService(), "General");
            HelperOutputs.ShowOutput(HelperCommon.GetMessageService());
            // Generate the object.
            HelperOutputs.WriteMessage(HelperCommon.GetMessageService(), String.Format(Resources.GeneratingCode, part.KBObject.QualifiedName.ToString()));

            // Only the dynamic layout generator clears its form designer objects, and only when
            // the part or its properties changed, so a rebuild starts from an empty set.
            if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GetGeneratorManager().GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
            {
                // Clean UDM Form Designer Object.
                (part.GetBaseDesignerRootNode() as BaseDesignerDynamicLayoutRootNode).ClearFormDesignerObjects();
            }

            (part.GetGeneratorManager() as GeneratorManager).GeneratedDataHandler.LoadGeneratedData(part);
            // Generated data is loaded before the object update so the update can work from it;
            // the data node is rewritten at the end, after generated objects are reconciled.
            part.LogObjectDescription();

            BaseCollection<FormVariable> varList = null;
            BaseCollection<FormVariable> eventsList = null;
            BaseCollection<FormVariable> globalVarList = null;
            BaseCollection<MethodCode> methodsList = null;
            BaseCollection<MethodCode> preCodeList = null;
            BaseCollection<ReplaceMethod> methodsReplaceList = null;
            // The six lists are produced by UpdateObject and handed to ShowMessages to report
            // variables, events, methods, pre-code and method replacements.
            UpdateObject((object)part, out varList, out eventsList, out globalVarList, out methodsList, out preCodeList, out methodsReplaceList);
            part.ShowMessages(varList, globalVarList, eventsList, methodsList, preCodeList, methodsReplaceList);
            // Runs after the owning object is updated, so generator nodes act on its current
            // content.
            UpdateGeneratedObjects(part);
            (part.GetGeneratorManager() as GeneratorManager).GeneratedDataHandler.UpdateGeneratedDataNode(part);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void AfterSaveKBObject(object part)
        {
            ((part as FormDesignerPart).GetGeneratorManager() as GeneratorManager).GeneratedDataHandler.GetGeneratedData(part as FormDesignerPart);
            // Generated data is read before compilation option methods run, and release happens
            // last.
            HelperGenerator.ExecuteCompilationOptionMethods((part as FormDesignerPart));
            // Releases every object still flagged as generated for this owner, not only ones
            // created in this save.
            ReleaseGeneratedObjects(part as FormDesignerPart);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private static bool ShouldUpdateObjectContents(object part)
        {
            // Parts with no generator manager are never regenerated.
            if (!(part as FormDesignerPart).GeneratorManagerGuid.HasValue)
                return false;

            // No regeneration happens while the model is exporting elements.
            if (HelperExport.IsExportingElements((part as FormDesignerPart).Model))
                return false;

            // Any change to the part itself forces regeneration, whatever the owning object's
            // type.
            if ((part as FormDesignerPart).Dirty || (part as FormDesignerPart).DirtyProperties.Count > 0)
                return true;

            // Only web panels have a second trigger: changes in their WebFormPart.
            if (!((part as FormDesignerPart).KBObject is WebPanel))
                    return false;

            WebFormPart webFormPart = (part as FormDesignerPart).KBObject.Parts.Get<WebFormPart>();
            if (webFormPart.Dirty)
                return true;

            // A web form with no content change still triggers regeneration if any property
            // changed.
            return webFormPart.DirtyProperties.Count > 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public void UpdateObject()
        {
            BaseCollection<FormVariable> varList;
            BaseCollection<FormVariable> eventsList;
            BaseCollection<FormVariable> globalVarList;
            BaseCollection<MethodCode> methodsList;
            BaseCollection<MethodCode> preCodeList;
            BaseCollection<ReplaceMethod> methodsReplaceList;
            // Runs the same update as save-time generation, but the produced lists are dropped and
            // no messages are shown.
            UpdateObject((object)this, out varList, out eventsList, out globalVarList, out methodsList, out preCodeList, out methodsReplaceList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private static void ReleaseGeneratedObjects(object part)
        {
            foreach (var objectToRelease in ListOfGeneratedObjects(part))
            {
                ReleaseGeneratedObject(part, objectToRelease);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            HelperOutputs.WriteMessage(HelperCommon.GetMessageService(), String.Format(Resources.ReleasingObject, (objectToRelease as KBObject).QualifiedName, (objectToRelease as KBObject).Guid, (part as FormDesignerPart).GetGeneratorManager().Name));
            // Removes all parts of the generated object, passing the owner's web panel, then
            // clears the designer flag and saves, so the object no longer appears in
            // ListOfGeneratedObjects.
            HelperPartUtils.RemoveAllParts(objectToRelease as KBObject, HelperKB.GetWebPanel((part as FormDesignerPart).KBObject));
            (objectToRelease as KBObject).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
            (objectToRelease as KBObject).Save();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            // Looks the object up by the generator's GUID and by a qualified name built from the
            // owner's module and the generator's name.
            return part.Model.Objects.Get(objectGenerator.ObjectGuid, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            // Keeps only nodes implementing IGenerateObject, the ones that produce objects.
            return (part as FormDesignerPart).GetNodesCollection(true).Where(node => node is IGenerateObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private static void UpdateGeneratedObjects(object part)
        {
            // Shared by every UpdateGeneratedObject call and then used to decide which previously
            // generated objects are no longer wanted.
            BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

            // Each node can yield several generators, and each generator is handled separately.
            foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
            {
                foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
                {
                    UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
                }
            }

            // Release unnecessary objects.
            UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            BaseCollection<KBObject> objectList = new BaseCollection<KBObject>();
            // Candidates are objects holding an ObjectAssoc reference to the owner; each is loaded
            // from the reference's From side.
            var references = (part as FormDesignerPart).KBObject.GetReferencesTo(LinkType.ObjectAssoc);
            foreach (EntityReference reference in references)
            {
                KBObject obj = KBObject.Get((part as FormDesignerPart).Model, reference.From);

                // Only objects whose designer flag is true count as generated, so associated
                // objects without the flag are ignored.
                if (obj.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
                {
                    objectList.Add(obj);
                }
            }
            return objectList;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            // Any flagged object not in objectsToGenerate is queued for removal; for example with
            // A and B flagged and only A regenerated, B is queued.
            foreach (KBObject obj in ListOfGeneratedObjects(part).Where(oldObject => !objectsToGenerate.Contains(oldObject)))
            {
                //Actions to remove generated object
                (part as FormDesignerPart).AddObjectToRemove(obj);
            }
        }
    }
}
