/*
 * Keeps the objects, events and variables that a designer part generates in step with its design.
 * ListOfGeneratedObjects gathers the objects that reference this part's KB object and are flagged
 * as generated by the designer. UpdateGeneratedObject, for one generator, either creates, renames
 * and updates the object it produces, or queues the previously generated object for removal when
 * the generator no longer wants it. GenerateVariables diffs the web panel variables, and
 * GenerateEvents takes its deleted and unchanged lists, together with the part's control lists, to
 * rebuild the whole events source. The helper methods take plain object parameters and cast them
 * back to their real types on entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Outputs;
using Artech.Architecture.UI.Framework.References;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Tracker;
using Artech.Architecture.Common.Navigators;
using Artech.Architecture.Common.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Nodes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Helpers.ServicesTrackingStore;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Language.Matching;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects.Validation;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Preview;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using Artech.Common.Diagnostics.Tracing;

using Artech.Architecture.Common.Definitions.Scope;
using Artech.Common.Text;
using Artech.Genexus.Common.Helpers.ActionsUtilities.Services;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts.Apiobject;
using Artech.Genexus.Common.Parts.Apiobject.UDP;
using Artech.Genexus.Common.Variables;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ApiObject;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner","Artech.SELDAZO.ObjectDesigner.Resources, Folder" , Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();
            // Only objects holding a reference to this part's KB object are candidates; each one
            // is resolved from its From key within the same model.
            foreach (EntityReference reference in designerPart.KBObject.GetReferencesTo(2))
            {
                KBObject referencingObject = KBObject.Get(designerPart.Model, reference.From);
                // Objects that no longer resolve, or that lack the property definition, are
                // skipped. The definition is checked first so that the flag is only read where it
                // exists.
                if (referencingObject != null
                    && referencingObject.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner")
                    && referencingObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
                {
                    generatedObjects.Add(referencingObject);
                }
            }
            return generatedObjects;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            BaseDesignerNode designerNode = (BaseDesignerNode)node;
            IObjectGenerator generator = (IObjectGenerator)objectGenerator;

            // The generator decides whether its object should exist. The result either goes
            // through create or update and save, or goes through removal below.
            if (generator.ShouldGenerateObject())
            {
                KBObject generatedObject;
                string generatedGuid = designerNode.GetGeneratedObjectGUIDFromId(generator.Id);
                // No GUID is recorded for this generator id, so a new object is created. This call
                // passes true, while the recreate branch below passes false.
                if (generatedGuid == null)
                {
                    generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    generatedObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(designerPart.Model, new Guid(generatedGuid));
                    // A GUID is recorded but no object in the model has it. The object is
                    // recreated and given the recorded GUID, so the node's id-to-GUID mapping
                    // still points at it.
                    if (generatedObject == null)
                    {
                        generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        generatedObject.Guid = new Guid(designerNode.GetGeneratedObjectGUIDFromId(generator.Id));
                    }

                    string objectName = generator.GetObjectName();
                    // The existing object is renamed when the generator now asks for another name,
                    // and the output logs both names. Otherwise an update message is logged after
                    // a blank line.
                    if (generatedObject.Name != objectName)
                    {
                        CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, objectName, generatedObject.Name));
                        generatedObject.Name = objectName;
                    }
                    else
                    {
                        CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, objectName));
                    }
                    // The parent link is set here only for objects found or recreated from a
                    // recorded GUID, not for those made in the no-GUID branch.
                    Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.SetParentObject(designerPart, generatedObject);
                }
                // Every generated object is updated from its generator and saved before it is
                // added to the caller's list. The return keeps the removal path from running for
                // it.
                Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateKBObject(generatedObject, generator);
                generatedObject.Save();
                generatedObjects.Add(generatedObject);
                return;
            }

            // The generator no longer wants its object. If one was generated earlier, it is queued
            // on the part through AddObjectToRemove rather than removed here. The mapping is then
            // cleared, so a later generation creates a fresh object. When no GUID was recorded,
            // nothing happens.
            string previousGuid = designerNode.GetGeneratedObjectGUIDFromId(generator.Id);
            if (previousGuid != null)
            {
                KBObject objectToRemove = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(designerPart.Model, new Guid(previousGuid));
                if (objectToRemove != null)
                {
                    designerPart.AddObjectToRemove(objectToRemove);
                }
                designerNode.ResetGeneratedObjectGUIDFromId(generator.Id);
            }
        }

        /// <summary>
        /// Uses the deleted and unchanged variable lists that GenerateVariables returns, so
        /// variables are diffed before events.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents) {

            // Seeded from the root element's last generated events and passed by reference, so the
            // Generator can update the list the caller receives.
            lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> allObjectCode;
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, (part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out allObjectCode);
            #region Invoke Udps
            // Customization runs only when a handler is attached. Only MethodCode fragments whose
            // definition attribute has Event visibility are offered to it. Whatever the handler
            // leaves in Str_Source replaces that method's source.
            if (part.eh != null)
            {
                foreach (CodeFragment code in allObjectCode)
                {

                    if (code is MethodCode)
                    {
                        MethodCode model = (MethodCode)code;
                        if (model.MethodDefAttribute != null && model.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Event)
                        {
                            UserMethodCustomizationEventArgs e = new UserMethodCustomizationEventArgs(model.Name, model.Source, model.Node, model.MethodDefAttribute);
                            part.eh(part, e);
                            model.Source = e.Str_Source;
                        }
                    }
                }
            }
            #endregion
            // Every fragment, in the Generator's order, becomes one line group of the new text.
            // That text replaces the entire events source, not just the changed methods.
            System.Text.StringBuilder objCode = new System.Text.StringBuilder();
            foreach (CodeFragment code in allObjectCode)
            {
                objCode.AppendLine(code.ToString());
            }
            EventsPart eventsPart = (part.KBObject.Parts.Get<EventsPart>() as EventsPart);
            eventsPart.Source = objCode.ToString();
			// Called after the new source is assigned.
			eventsPart.OnInvalidate();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables) {
            // The Generator takes the unchanged list before the deleted one, the reverse of this
            // method's out parameters. lastVariables is updated by reference, and the updated list
            // is the one returned.
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables; 
        }

    }
}
