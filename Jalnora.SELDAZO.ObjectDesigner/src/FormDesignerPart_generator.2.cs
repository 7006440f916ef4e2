/*
 * Regenerates a designer-backed object and keeps the objects it generates in sync. UpdateObject
 * picks a path by object type: for a web panel it regenerates variables, the web form, rules and
 * events, in that order, and can optionally prevalidate the result. Each designer node keeps a
 * GUID string per generator Id. UpdateGeneratedObject uses that GUID to create, reload, rename or
 * queue the node's object for removal. Queued removals and parent updates are kept in lists on the
 * part, and RemoveGeneratedObjects and UpdateParentOfGeneratedObjects clear each list to null
 * after processing it.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using Artech.Packages.Patterns;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WWP;
using System.Runtime.InteropServices;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.WorkWithDevices.Layout;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Guid;
using Jalnora.SELDAZO.Common.Utilities;
using GarmeLin.WorkWithDevices.Model;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Architecture.UI.Framework.Tools;
using GarmeLin.WorkWithDevices.Layout.Web;
using GarmeLin.WorkWithDevices.Helpers;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM.FormDesigner;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, ISource, IOptionalPart
	{	
		#region Formdesigner generator

		/// <summary>
		/// Syncs the object that one generator produces for one node. If the generator wants an
		/// object and the node has no GUID for this Id, a new object is created and its GUID is
		/// recorded. If a GUID is stored, the object is looked up in the model, recreated under
		/// that GUID when missing, renamed when its name differs, and reparented. Either way it is
		/// then filled, saved and added to generatedObjects. If the generator wants no object, any
		/// stored object is queued for removal and the node's entry is reset.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            Guid guid;
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject pKBObject = null;
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                {
                    pKBObject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    // The stored string is parsed into a Guid, and the Guid constructor throws if
                    // the string is not in a valid GUID format.
                    guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    pKBObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, guid);
                    if (pKBObject == null)
                    {
                        // Passing false leaves the node's stored GUID untouched, and the next line
                        // stamps that same GUID on the recreated object so the node still points
                        // to it.
                        pKBObject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        pKBObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }
                    // Plain string inequality, so a change in case alone also counts as a rename.
                    // For example, a stored object named A with a generator name of B is renamed
                    // to B, and the message receives the type, then B, then A.
                    if (pKBObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, pKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), pKBObject.Name));
                        pKBObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
					else
					{
						// The blank line separates this object's messages from earlier output,
						// matching the creation path.
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, pKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
                    // Reparenting happens only on this branch. Objects that come straight from
                    // CreateNewObject on the first branch are not reparented here.
                    Generator.Generator.SetParentObject(part, pKBObject);
                }
                // The content is filled before Save, and only saved objects reach
                // generatedObjects.
                Generator.Generator.UpdateKBObject(pKBObject, objectGenerator);
                pKBObject.Save();
                generatedObjects.Add(pKBObject);
            }
            else if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
            {
                guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                // If the object is no longer in the model, nothing is queued, but the GUID entry
                // below is still reset, so the node forgets it either way.
                KBObject kBObjectFromGUID = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, guid);
                if (kBObjectFromGUID != null)
                {
                    ((FormDesignerPart)part).AddObjectToRemove(kBObjectFromGUID);
                }
                ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
            }
			
        }
		
		/// <summary>
		/// Gets an object from Generator.CreateNewObject, whose out flag selects the creation
		/// message when true and the updating message when false. With setGuidToProperty true, the
		/// new object's Guid string is stored on the node under the generator's Id. With false, the
		/// caller keeps the node's existing GUID.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool flag;
            KBObject pKBObject = Generator.Generator.CreateNewObject(part, objectGenerator, out flag);
            if (setGuidToProperty)
            {
                ((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, pKBObject.Guid.ToString());
            }
            CommonServices.Output.AddLine("");
            if (flag)
            {
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreation, pKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, pKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }
            return pKBObject;
        }

		/// <summary>
		/// Deletes every object queued through AddObjectToRemove, then sets the list to null so a
		/// repeated call does nothing until new objects are queued. A null list means nothing is
		/// pending.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                using (IEnumerator<KBObject> enumerator = ((FormDesignerPart)part).ObjectsToRemove.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KBObject current = enumerator.Current;
                        FormDesignerPart.RemoveGeneratedObject(part, current);
                    }
                }
                ((FormDesignerPart)part).ObjectsToRemove = null;
            }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void UpdateParentOfGeneratedObjects(object part)
        {
            // Each queued object is given this part's KBObject as parent and saved one at a time.
            // The list is then nulled so each object is processed only once.
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                using (IEnumerator<KBObject> enumerator = ((FormDesignerPart)part).ObjectsToUpdateAfterSave.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KBObject current = enumerator.Current;
                        Generator.Generator.SetParentObject(current, ((KBObjectPart)part).KBObject);
                        current.Save();
                    }
                }
                ((FormDesignerPart)part).ObjectsToUpdateAfterSave = null;
            }
        }

		/// <summary>
		/// Only a GxException is caught. It logs the failure with the object's GUID and passes the
		/// object to Generator.SetGeneratedObjectToDelete, so one failed delete does not stop the
		/// loop in RemoveGeneratedObjects. Other exception types propagate.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                ((KBObject)objectToRemove).Delete();
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectDeletion, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Guid.ToString()));
            }
            catch (GxException)
            {
                CommonServices.Output.AddLine(string.Concat(Messages.DesignerGeneratedObjectDeleteFailed, ((KBObject)objectToRemove).Guid.ToString()));
                Generator.Generator.SetGeneratedObjectToDelete(part, objectToRemove);
            }
        }

		/// <summary>
		/// Entry point for regenerating the parts of the KB object. Every out collection starts as
		/// null and stays null when the object is neither a WebPanel nor an SDPanel. In that case
		/// UpdateInformationOfGeneratedItems still receives the previous variable names and a null
		/// event list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<string> list = null;
            List<string> list2 = null;
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            // The names generated last time serve as the baseline that the variable diff is
            // computed against. On the panel paths the list is replaced by the updated one.
            list = ((BaseDesignerRootNode)((FormDesignerPart)part).Root).LastGeneratedVariables();
            if (((KBObjectPart)part).KBObject is WebPanel)
            {
                // Only the web panel path receives preValidate.
                FormDesignerPart.OnSaveWebPanel(part, preValidate, ref list, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out list2);
            }
            else if (((KBObjectPart)part).KBObject is SDPanel)
            {
                FormDesignerPart.OnSaveSDPanel(part, ref list, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out list2);
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(list, list2);
        }

		/// <summary>
		/// Variables run first because their deleteVariables and sameVariables feed GenerateEvents,
		/// and the web form is built before rules and events. lastVariables is overwritten with the
		/// list that GenerateVariables returns.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastVariables = FormDesignerPart.GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            FormDesignerPart.GenerateWebForm((FormDesignerPart)part);
            FormDesignerPart.GenerateRules((FormDesignerPart)part);
            FormDesignerPart.GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            OutputMessages outputMessages = new OutputMessages();
            // Because of short-circuit evaluation, PreValidate runs only when preValidate is true.
            // By then all parts have already been rewritten, and a failure calls
            // ValidateGenerationWebPanel and then throws with the collected messages.
            if (preValidate && !Generator.Generator.PreValidate(((KBObjectPart)part).KBObject, outputMessages))
            {
                ValidateGenerationWebPanel(part);
                throw new ValidationException(Messages.WindowsFormDesignerPartGenerationError + ((KBObjectPart)part).KBObject.Name, outputMessages);
            }
        }

		/// <summary>
		/// Rebuilds the Events source from its current text plus the variable and control diffs.
		/// lastEvents starts as the previously generated event names and is updated by the
		/// generator through ref. The returned fragments become the new source.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> list;
            Generator.Generator.GenerateEvents(part, ((EventsPart)part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out list);
            // The hook runs only for MethodCode fragments whose MethodDefAttribute marks a user
            // method, and fragments without an attribute are skipped. The handler's Str_Source
            // replaces the fragment source before the text is built.
            if (part.UserMethodCustomization != null)
            {
                foreach (CodeFragment codeFragment in list)
                {
                    if (codeFragment is MethodCode)
                    {
                        MethodCode methodCode = (MethodCode)codeFragment;
                        if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserMethod)
                        {
                            UserMethodCustomizationArgs userMethodCustomizationArgs = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
                            part.UserMethodCustomization.Invoke(part, userMethodCustomizationArgs);
                            methodCode.Source = userMethodCustomizationArgs.Str_Source;
                        }
                    }
                }
            }
            // Each fragment's ToString is followed by a line break, so fragments A and B yield A,
            // a newline, B, and a newline.
            StringBuilder stringBuilder = new StringBuilder();
            foreach (CodeFragment codeFragment2 in list)
            {
                stringBuilder.AppendLine(codeFragment2.ToString());
            }
            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = stringBuilder.ToString();
            // Called after Source is replaced, once per regeneration.
            eventsPart.OnInvalidate();
        }

		/// <summary>
		/// Keeps the generated rules inside the Rules source in step with the last generated text.
		/// Every helper receives the ConstructRules value as its first argument. If last rules
		/// exist and the source lacks them, they are added; if they differ, they are replaced; if
		/// they are equal, nothing happens. If there are none, any present block is removed.
		/// CleanGeneratedPart(true) runs only after a real change.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string value = formDesignerPart.Root.LastGeneratedRules();
            KBObject webPanel = formDesignerPart.KBObject;
            RulesPart rulesPart = webPanel.Parts.Get<RulesPart>();
            string source = rulesPart.Source;
            string value2 = formDesignerPart.RootElement.ConstructRules();
            if (value != null)
            {
                if (!ContainsRules(value2, source))
                {
                    rulesPart.Source = AddRules(value2, source, value);
                    rulesPart.CleanGeneratedPart(true);
                    return;
                }
                if (GetRules(value2, source) != value)
                {
                    rulesPart.Source = ReplaceRules(value2, source, value);
                    rulesPart.CleanGeneratedPart(true);
                }
                return;
            }
            if (ContainsRules(value2, source))
            {
                rulesPart.Source = RemoveRules(value2, source);
                rulesPart.CleanGeneratedPart(true);
            }
        }

		/// <summary>
		/// The generator's parameter order puts sameVariables before deleteVariables, the reverse
		/// of this signature. The variables are matched by name, so each out value reaches the
		/// right parameter. The updated name list comes back through ref and is returned.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
        }

		/// <summary>
		/// The order is the visual tree first, then the event templates, then the events for
		/// controls that were removed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateWebForm(FormDesignerPart part)
        {
            FormDesignerPart.BuildVisualTree(part);
            FormDesignerPart.BuildEventTemplates(part);
            FormDesignerPart.BuildEventForRemovedControls(part);
        }
		#endregion		
	}
}
