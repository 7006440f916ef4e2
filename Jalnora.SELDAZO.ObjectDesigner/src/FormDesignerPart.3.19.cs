/*
 * Keeps the knowledge-base objects produced by a form designer in step with the designer's nodes,
 * and rewrites the host object's variables, events and rules from the design. Each node records,
 * per generator Id, the GUID of the object it produced. UpdateGeneratedObject uses that record to
 * create, recreate, rename or retire that object. Objects to retire are queued on the part and
 * deleted later by RemoveGeneratedObjects. Objects whose deletion fails move to a second queue,
 * which UpdateParentOfGeneratedObjects re-parents and saves. UpdateObject dispatches by object
 * kind, and for web panels regenerates variables before events, because the events step consumes
 * the variable diff.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, System.Xml.XPath.IXPathNavigable, IOptionalPart, ISource
	{
        /// <summary>
        /// Reconciles one generator with the node's record. When the generator is active, its
        /// object ends up updated, saved and appended to generatedObjects. When it is inactive, any
        /// recorded object is queued for removal and the record is cleared.
        /// </summary>
        static void UpdateGeneratedObject(object part, object node, object objectGenerator, Jalnora.Common.Collections.BaseCollection<KBObject> generatedObjects)
		{
			Jalnora.SELDAZO.Common.Interop.IObjectGenerator o = (Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator;
			if (o.ShouldGenerateObject())
			{
				KBObject kbObjCreated = null;
				// No GUID recorded for this generator Id yet, so a new object is created and its
				// key is written back to the node.
				if (((UDM.BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(o.Id) == null)
				{
					kbObjCreated = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					// A GUID is recorded but may name an object that no longer exists. In that
					// case the object is rebuilt without touching the node, and its Guid is forced
					// to the recorded value so the node's record stays valid.
					kbObjCreated = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((UDM.BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(o.Id)));
					if (kbObjCreated == null)
					{
						kbObjCreated = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						kbObjCreated.Guid = new Guid(((UDM.BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(o.Id));
					}
					// A changed generator name renames the object in place and logs the type, new
					// name and old name. An unchanged name logs an update line preceded by a blank
					// line.
					if (kbObjCreated.Name != o.GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, kbObjCreated.TypeName, o.GetObjectName(), kbObjCreated.Name));
						kbObjCreated.Name = o.GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, kbObjCreated.TypeName, o.GetObjectName()));
					}

					// Re-parenting happens only on this branch, where the object was found or
					// recreated from an existing record.
					Generator.Generator.SetParentObject(part, kbObjCreated);
				}
				// Every branch converges here: content is copied from the generator, then saved,
				// then collected. The save must follow the update, or the generated content would
				// not be persisted.
				Generator.Generator.UpdateKBObject(kbObjCreated, objectGenerator);
                kbObjCreated.Save();
                
                generatedObjects.Add(kbObjCreated);
            }
            else
            {
                
                // The generator is switched off. The record is cleared even when no object is
                // found for the GUID, so a later save with the generator active creates a fresh
                // object.
                string guid = ((UDM.BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(o.Id);
                if (guid != null)
                {
                    KBObject obj = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((UDM.BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(o.Id)));
                    if (obj != null)
                    {
                        ((FormDesignerPart)part).AddObjectToRemove(obj);
                    }

                    ((UDM.BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(o.Id);
                }
                
            }

        }

        /// <summary>
        /// Creates the object through the shared generator, which also reports through
        /// updateRelations whether relations already existed. With setGuidToProperty true, the new
        /// object's key is recorded on the node and a "create" line is logged. With false, nothing
        /// is recorded and a "recreate" line is logged after a blank line.
        /// </summary>
        static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool updateRelations;
            Jalnora.SELDAZO.Common.Interop.IObjectGenerator o = (Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator;

            KBObject kbObjCreated = Generator.Generator.CreateNewObject((FormDesignerPart)part, objectGenerator, out updateRelations);

            if (setGuidToProperty)
            {
                ((UDM.BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(o.Id, kbObjCreated.Key.ToString());
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectCreate, kbObjCreated.TypeName, o.GetObjectName()));
            }
            else
            {
                CommonServices.Output.AddLine("");
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRecreate, kbObjCreated.TypeName, o.GetObjectName()));
            }

            // Picks the relation message: "update" when the generator reported existing relations,
            // "create" otherwise.
            if (updateRelations)
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRelationUpdate, kbObjCreated.TypeName, o.GetObjectName()));
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRelationCreate, kbObjCreated.TypeName, o.GetObjectName()));
            }
            return kbObjCreated;
        }

        /// <summary>
        /// Drains the removal queue. A null queue is tolerated. The queue is always replaced by an
        /// empty collection, so each queued object is attempted once per call, whether or not its
        /// deletion succeeded.
        /// </summary>
        static void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject o in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, o);
                }
            }
            
            ((FormDesignerPart)part).ObjectsToRemove = new Jalnora.Common.Collections.BaseCollection<KBObject>();
        }
        /// <summary>
        /// Re-parents and saves each object that could not be deleted, then empties that queue.
        /// Callers must run this after RemoveGeneratedObjects or OnSaveWebPanel has filled it.
        /// </summary>
        static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject o in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    Generator.Generator.SetParentObject(part, o);
                    o.Save();
                }
            }
            ((FormDesignerPart)part).ObjectsToUpdateAfterSave = new Jalnora.Common.Collections.BaseCollection<KBObject>();
        }
        /// <summary>
        /// Records the deletion reason before deleting, then logs and deletes. Only GxException is
        /// caught. In that case the object survives, is logged as not deleted, and is queued for a
        /// parent update instead. Any other exception propagates to the caller.
        /// </summary>
        static void RemoveGeneratedObject(object part, KBObject objectToRemove)
        {
            try
            {
                GeneratedObjectChangeReason.DeletingGeneratedObject(objectToRemove);
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectDelete, objectToRemove.TypeName, objectToRemove.Name));
                objectToRemove.Delete();
            }
            catch (Jalnora.Common.Diagnostics.GxException)
            {
                CommonServices.Output.AddLine( string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectDeleteError, objectToRemove.Name));
                ((FormDesignerPart)part).AddObjectToUpdateAfterSave(objectToRemove);
            }
        }

        /// <summary>
        /// Web panels and SD panels each fill all six diff collections. For any other object kind,
        /// every out value is null and lastVariables keeps the root node's value.
        /// UpdateInformationOfGeneratedItems runs in every case, with a null event list for the
        /// other kinds.
        /// </summary>
        static void UpdateObject(object part, bool preValidate, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> newVariables, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> sameVariables, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> deleteVariables, out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods, out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods, out Jalnora.Common.Collections.BaseCollection<Generator.ReplaceMethod> sameMethods)
        {
            List<string> lastVariables = ((UDM.BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            List<string> lastEvents;

            if (((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
            {
                OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((FormDesignerPart)part).KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            }
            else
            {
                newVariables = null;
                deleteVariables = null;
                sameVariables = null;

                newMethods = null;
                deleteMethods = null;
                sameMethods = null;

                lastEvents = null;
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// Order matters here. Variables are generated first because their deleted and unchanged
        /// sets feed event generation. Queued parents are then updated before validation. When
        /// preValidate is true, validation messages are collected but never raised. Otherwise any
        /// message throws a ValidationException naming the object.
        /// </summary>
        static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> newVariables, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> deleteVariables, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> sameVariables, out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods, out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods, out Jalnora.Common.Collections.BaseCollection<Generator.ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            UpdateParentOfGeneratedObjects(part);

            Jalnora.Common.Diagnostics.OutputMessages msgs = new Jalnora.Common.Diagnostics.OutputMessages();
            msgs.AddAll(((FormDesignerPart)part).KBObject.Validate());

            if (preValidate)
            {
                return;
            }

            if (msgs.Count > 0)
            {
                throw new Jalnora.Common.Diagnostics.ValidationException(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectsNotValid, ((FormDesignerPart)part).KBObject.Name), msgs);
            }
        }

        /// <summary>
        /// Starts from the root's last generated event names. The generator can change that list
        /// through ref, and it also receives the part's unchanged and deleted controls. The events
        /// part's source is then rebuilt entirely from the returned fragments.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> deleteVariables, Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> sameVariables, out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods, out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods, out Jalnora.Common.Collections.BaseCollection<Generator.ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();

			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment> codeFragments;

			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

			// When the dw handler is set, it sees only method fragments whose definition attribute
			// marks them public. Whatever the handler leaves in Str_Source replaces that method's
			// source before serialization.
			if (part.dw != null)
			{

				foreach (Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment fr in codeFragments)
				{
					if (fr is Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)
					{
						Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode method = (Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)fr;
						if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public)
						{
							Generator.UserMethodCustomizationArgs info = new Generator.UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
							part.dw(part, info);
							method.Source = info.Str_Source;
						}
					}
				}
			}

			// Each fragment's ToString becomes one line-terminated block, and the concatenation
			// overwrites the events source. OnInvalidate is called only after the new source is
			// assigned.
			System.Text.StringBuilder events = new System.Text.StringBuilder();
			foreach (Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment fr in codeFragments)
			{
				events.AppendLine(fr.ToString());
			}
			Jalnora.Genexus.Common.Parts.EventsPart ep = part.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>();
			ep.Source = events.ToString();
			ep.OnInvalidate();
		}

        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string rule = (string)formDesignerPart.BaseDischarge.PublicRules;

            string layout_name;
            string id;

            if (rule != null)
            {

                layout_name = (string)formDesignerPart.LayoutMode.ReferenceLayoutName;

                if (layout_name != null)
                {
                    Jalnora.Genexus.Common.Parts.RulesPart r = ((FormDesignerPart)(formDesignerPart)).KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.RulesPart>();
                    r.Standard = true;

                    if (!string.IsNullOrEmpty(Jalnora.SELDAZO.Common.Cache.ObjectsCacheProxy.GetLayoutId(layout_name, formDesignerPart.Model)))
                    {
                        id = Generator.Generator.GetIdForGridLayout(layout_name, 1);
                        r.Source = DesignerConstants.UsingGridParmStmt.Replace("@ObjName", id) + rule;
                    }
                    else if (!string.IsNullOrEmpty(Jalnora.SELDAZO.Common.Cache.ObjectsCacheProxy.GetPanelLayoutId(layout_name, formDesignerPart.Model)))
                    {
                        id = Generator.Generator.GetIdForPanelLayout(layout_name, 1, formDesignerPart.KBObject.Model);
                        r.Source = DesignerConstants.UsingPanelParmStmt.Replace("@ObjName", id) + rule;
                    }
                    else
                    {
                        r.Source = rule;
                    }
                    r.Save();
                }
            }
		
        }
        /// <summary>
        /// Thin wrapper around the shared variable generator. The generator takes its out arguments
        /// in the order new, same, delete. The returned list is the updated lastVariables that the
        /// caller stores back.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> newVariables, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> deleteVariables, out Jalnora.Common.Collections.BaseCollection<Generator.FormVariable> sameVariables)
		{
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Rules are written first, then reference variables, then super variables.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
		{
			GenerateRules(part);
			Generator.Generator.GenerateReferenceVariables(part);
			Generator.Generator.GenerateSuperVariables(part);
		}
	}
}
