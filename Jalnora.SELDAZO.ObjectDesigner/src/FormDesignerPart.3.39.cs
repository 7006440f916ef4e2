/*
 * Keeps the knowledge-base objects produced by the designer in step with its nodes, and rewrites a
 * web panel's variables, form, rules and events. Each generated object is tracked by a GUID that
 * the designer node stores under the generator's Id. UpdateGeneratedObject creates or updates the
 * object, or queues it for deletion. RemoveGeneratedObjects and UpdateParentOfGeneratedObjects
 * then act on the part's ObjectsToRemove and ObjectsToUpdateAfterSave lists. UpdateObject picks
 * the SD panel or web panel save path and records the generated variable and event names. Most
 * helpers take the part, node and generator as object and cast them on use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Artech.Common;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", @"Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region UpdateGeneratedObject
        /// <summary>
        /// Every method in this file carries NoInlining, so each keeps its own stack frame instead
        /// of being merged into its caller by the JIT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            // When the generator declines to produce its object, the else branch below handles an
            // object that an earlier save may have produced.
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject generatedKBObject = null;

                // No GUID is stored for this generator yet, so a new object is made and its GUID
                // is written back to the node (setGuidToProperty true).
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                {
                    generatedKBObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    // A GUID is stored, so the object it names is looked up in the part's model;
                    // the lookup can come back null if that object no longer exists.
                    generatedKBObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));

                    if (generatedKBObject == null)
                    {
                        // The object is rebuilt without touching the node property, then given the
                        // stored GUID, so the node and the object still match after the save.
                        generatedKBObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        generatedKBObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }

                    // The generator's current name wins over the saved object's name: the object
                    // is renamed and the change is logged; otherwise an update message is logged
                    // instead.
                    if (generatedKBObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, generatedKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedKBObject.Name));
                        generatedKBObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        // An empty output line is written first, so that each update message
                        // appears as its own block in the output.
                        CommonServices.Output.AddLine(string.Empty);
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, generatedKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }

                    // The parent link is set only on this path, where a GUID was already stored;
                    // newly created objects skip this call.
                    Generator.Generator.SetParentObject(part, generatedKBObject);
                }

                // Both paths end here: the generator's content is applied to the object, the
                // object is saved, and it is added to the caller's generatedObjects collection.
                Generator.Generator.UpdateKBObject(generatedKBObject, objectGenerator);
                generatedKBObject.Save();
                generatedObjects.Add(generatedKBObject);
            }
            else
            {

                // The generator no longer produces an object but the node still holds a GUID. The
                // object, if it still exists, is queued for later deletion rather than deleted
                // now. The GUID is cleared either way, so the next save treats this generator as
                // never having produced an object.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
                    KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));

                    if (objectToRemove != null)
                    {
                        ((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
                    }

                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
            }
        }
        #endregion

        #region CreateOrUpdateNewObject
        /// <summary>
        /// Returns the object from Generator.CreateNewObject and reports whether it was newly
        /// created or an existing object was reused. Callers whose node already holds a GUID pass
        /// false, so that stored GUID is kept.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool created;
            // created is set by the generator and decides only which information message is shown.
            KBObject generatedKBObject = Generator.Generator.CreateNewObject(part, objectGenerator, out created);

            if (setGuidToProperty)
            {
                ((BaseDesignerNode)node).SetPropertyValue(((IObjectGenerator)objectGenerator).Id, generatedKBObject.Guid.ToString());
            }

            if (created)
            {
                CommonServices.Messages.AddInformation(string.Format(Messages.ObjectGenerationNewObjectCreated, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedKBObject.TypeName));
            }
            else
            {
                CommonServices.Messages.AddInformation(string.Format(Messages.ObjectGenerationExistingOjbectUpdated, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedKBObject.TypeName));
            }

            return generatedKBObject;
        }
        #endregion

        #region RemoveGeneratedObjects
        /// <summary>
        /// Deletes every object queued by UpdateGeneratedObject; does nothing when no queue exists
        /// (ObjectsToRemove is null).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, objectToRemove);
                }
                // Called once after the whole loop has run, not once per object.
                RemoveProcessedObjects(part);
            }
        }
        #endregion

        #region UpdateParentOfGeneratedObjects
        /// <summary>
        /// Points every deferred object at the part's owning KBObject and saves it. The list is
        /// cleared afterwards, so a later call does not process the same objects again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject objectToUpdate in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    Generator.Generator.SetParentObject(((FormDesignerPart)part).KBObject, objectToUpdate);
                    objectToUpdate.Save();
                }

                ((FormDesignerPart)part).ObjectsToUpdateAfterSave.Clear();
            }
        }
        #endregion

        #region RemoveGeneratedObject
        /// <summary>
        /// Deletes one object and reports its name and GUID. Only GxException is caught; any other
        /// exception reaches the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                ((KBObject)objectToRemove).Delete();
                CommonServices.Messages.AddInformation(string.Format(Messages.ObjectGenerationObjectRemoved, ((KBObject)objectToRemove).Name, ((KBObject)objectToRemove).Guid.ToString()));
            }
            catch (GxException)
            {
                // On failure, only the GUID is reported, and the object is recorded through
                // AddObjectToRemoveProcessed.
                CommonServices.Messages.AddInformation(string.Format(Messages.ObjectGenerationObjectRemoveFailed, ((KBObject)objectToRemove).Guid.ToString()));
                ((FormDesignerPart)part).AddObjectToRemoveProcessed(objectToRemove);
            }

        }
        #endregion

        #region UpdateObject
        /// <summary>
        /// All out collections start as null, because a KBObject that is neither an SDPanel nor a
        /// WebPanel enters neither branch. In that case the callers get nulls, and lastEvents also
        /// stays null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private void UpdateObject(object part, out BaseCollection<FormVariable> newVariables,
                                                      out BaseCollection<FormVariable> sameVariables,
                                                      out BaseCollection<FormVariable> deleteVariables,
                                                      out BaseCollection<MethodCode> newMethods,
                                                      out BaseCollection<MethodCode> deleteMethods,
                                                      out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<string> lastVariables = null;
            List<string> lastEvents = null;

            deleteVariables = null;
            sameVariables = null;
            newVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;

            // Starts from the variable names recorded at the last generation; the chosen save path
            // replaces this list through ref.
            lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();

            // SDPanel is tested first, so an object matching both types takes the SD panel path.
            if (((FormDesignerPart)part).KBObject is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables,
                                    out deleteVariables,
                                    out sameVariables,
                                    out newMethods,
                                    out deleteMethods,
                                    out sameMethods,
                                    out lastEvents);
            }
            else if (((FormDesignerPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, ref lastVariables, out newVariables,
                                    out deleteVariables,
                                    out sameVariables,
                                    out newMethods,
                                    out deleteMethods,
                                    out sameMethods,
                                    out lastEvents);
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }
        #endregion

        #region OnSaveWebPanel
        /// <summary>
        /// The order matters: variables are generated first, because their delete and same sets are
        /// passed on to event generation. The web form and rules are built in between. The
        /// validation check runs last, after all parts are changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private void OnSaveWebPanel(object part, ref List<string> lastVariables,
                                           out BaseCollection<FormVariable> newVariables,
                                           out BaseCollection<FormVariable> deleteVariables,
                                           out BaseCollection<FormVariable> sameVariables,
                                           out BaseCollection<MethodCode> newMethods,
                                           out BaseCollection<MethodCode> deleteMethods,
                                           out BaseCollection<ReplaceMethod> sameMethods,
                                           out List<string> lastEvents)
        {
            // Change the Variables
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables,
                                                                                     out deleteVariables,
                                                                                     out sameVariables);

            // part as FormDesignerPart gives the same instance as the direct casts here, because
            // part was already cast successfully above.
            GenerateWebForm(part as FormDesignerPart);
            GenerateRules(part as FormDesignerPart);

            // Change the Events
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables,
                           out newMethods,
                           out deleteMethods,
                           out sameMethods,
                           out lastEvents);

            //Check for errors that will make GX crash when doing KBO.Save
            OutputMessages output = new OutputMessages();
            // If the web-component check fails, transaction references are flagged by
            // UpdateTransactionsReferencesWithError. A ValidationException is then thrown with the
            // collected output and the web panel's property values, which stops the save.
            if (!Generator.Generator.CheckWebPanelIsWebComponent(((FormDesignerPart)part).KBObject, output))
            {
                UpdateTransactionsReferencesWithError(((FormDesignerPart)part));
                throw new ValidationException(string.Format(Messages.DesignerScreenSizeError, ((WebPanel)((FormDesignerPart)part).KBObject).GetPropertiesValues()), output);
            }
        }
        #endregion

        #region GenerateEvents
        /// <summary>
        /// Rebuilds the whole Events part source from the code fragments the generator returns. It
        /// uses the variable sets and the part's same and delete control sets, so that existing
        /// user code can be kept, replaced or removed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables,
                                                                 BaseCollection<FormVariable> sameVariables,
                                                                 out BaseCollection<MethodCode> newMethods,
                                                                 out BaseCollection<MethodCode> deleteMethods,
                                                                 out BaseCollection<ReplaceMethod> sameMethods,
                                                                 out List<string> lastEvents)

        {
            // Seeded from the root element's last generated events; the generator updates the list
            // through ref, and it goes back to the caller as out.
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> codeColl;
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeColl);

            if (part.dm != null)
            {
                foreach (object fragment in codeColl)
                {
                    if (fragment is MethodCode)
                    {
                        MethodCode method = (MethodCode)fragment;

                        // Only method fragments marked with a WebMethod visibility attribute get
                        // customized; other fragments keep the generated text.
                        if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.WebMethod)
                        {
                            UserMethodCustomizationArgs userMethodCustArgs = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);

                            //Customization of web methods for Form
                            part.dm(part, userMethodCustArgs);
                            // The customized text from the args' Str_Source replaces the
                            // fragment's source before the events source is rebuilt.
                            method.Source = userMethodCustArgs.Str_Source;

                        }
                    }
                }
            }

            // Each fragment's ToString is followed by a line break, so fragments "A" and "B" give
            // "A", newline, "B", newline, and the text ends with a newline.
            StringBuilder codeSource = new StringBuilder();
            foreach (CodeFragment fragment in codeColl)
            {
                codeSource.AppendLine(fragment.ToString());
            }

            EventsPart eventPart = part.KBObject.Parts.Get<EventsPart>();
            eventPart.Source = codeSource.ToString();
            // OnInvalidate is called after the new Source is set, so the events part is marked as
            // changed.
            eventPart.OnInvalidate();
        }
        #endregion

        #region GenerateVariables
        /// <summary>
        /// Thin wrapper over the generator. Its out parameters are ordered new, delete, same, while
        /// GenerateVariablesForWebPanel takes new, same, delete, so the arguments are matched by
        /// name. The updated name list comes back as the return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables,
                                                                             out BaseCollection<FormVariable> newVariables,
                                                                             out BaseCollection<FormVariable> deleteVariables,
                                                                             out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }
        #endregion
        #region GenerateWebForm
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public void GenerateWebForm(FormDesignerPart part)
        {
            // Runs three steps in order: layout adjustment, grid variable generation, then adding
            // those grid variables to the web form.
            AdjustLayout(part);

            GenerateVariablesForGridWorkWith(part);

            AddGridVariablesToWebForm(part);
        }
        #endregion
    }
}
