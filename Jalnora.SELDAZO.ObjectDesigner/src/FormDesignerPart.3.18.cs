/*
 * Brings the objects generated from designer nodes and the owning panel's parts up to date when
 * the panel is saved. UpdateGeneratedObject creates, updates, renames or queues removal of the
 * object for each generator, keyed by a GUID stored on the node under the generator's Id.
 * RemoveGeneratedObjects and UpdateParentOfGeneratedObjects later drain the part's ObjectsToRemove
 * and ObjectsToUpdateAfterSave lists and then clear them. UpdateObject reads the last generated
 * variables from the root node, regenerates web panel or SD panel content, and passes the
 * resulting variable and event lists to UpdateInformationOfGeneratedItems.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Utils;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
    
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6"), KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, Jalnora.Architecture.Common.Objects.IOptionalPart, ISource
	{
		/// <summary>
		/// If the generator says the object should exist, it is created, or it is fetched by its
		/// stored GUID and renamed if needed, then updated, saved and added to generatedObjects.
		/// Otherwise any stored GUID is reset and the object it resolves to is only queued, not
		/// deleted here.
		/// </summary>
		static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject @object = null;
				
				// A null GUID means no object has been recorded for this generator Id on the node.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					// Create new object.
					@object = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					// Update existing
					@object = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					
					// The GUID is stored but no longer resolves in the model, so a new object is
					// built and given the old GUID below. The node's reference is then valid again
					// without being rewritten, which is why setGuidToProperty is false.
					if (@object == null)
					{
						// If the object was deleted (in Database) recreate it.
						@object = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, false);
						// Set before the Save near the end of this method, so the recreated object
						// is stored under the GUID the node already holds.
						@object.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					
					// If the name is different, rename and show a message
					if (@object.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, @object.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), @object.Name));
						// The generator's name wins, so a renamed existing object is renamed back
						// to the generated name, with a message that shows both names.
						@object.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						((IOutputTarget)CommonServices.Output).AddLine("");
						((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, @object.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
					
					// SetParentObject is called only in this branch, for objects found or
					// recreated from a stored GUID.
					Generator.Generator.SetParentObject(part, @object);
				}
				
				// Both branches meet here, and the generator's content is applied before Save so
				// one save persists any new GUID, name, parent and content.
				Generator.Generator.UpdateKBObject(@object, objectGenerator);
				@object.Save();
				
				generatedObjects.Add(@object);
			}
			else
			{
				// Only objects generated earlier have a GUID, so nothing is queued for a generator
				// that never produced an object.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
				{
					KBObject objToRemove = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					// The object may already be gone from the model. The GUID is still reset below
					// so the node keeps no dangling reference.
					if (objToRemove != null)
						((FormDesignerPart)part).AddObjectToRemove(objToRemove);
					
					((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
				}
			}
		}
		
		
		/// <summary>
		/// Iscreate, set by CreateNewObject, selects the "creating" or "updating" message. When
		/// setGuidToProperty is true, the new object's GUID is written to the node under the
		/// generator's Id.
		/// </summary>
		static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool Iscreate;
			
			KBObject obj = Generator.Generator.CreateNewObject(part, objectGenerator, out Iscreate);
			
			if (setGuidToProperty)
				((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, obj.Guid.ToString());
			
			// The blank line sets each object's message apart in the output.
			CommonServices.Output.AddLine("");
			
			if (Iscreate)
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreating, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			
			return obj;
		}
		
		/// <summary>
		/// Deletes every object queued by UpdateGeneratedObject through AddObjectToRemove. When
		/// ObjectsToRemove is null the method does nothing.
		/// </summary>
		static void RemoveGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				using (IEnumerator<KBObject> objectsToRemove = ((FormDesignerPart)part).ObjectsToRemove.GetEnumerator())
				{
					while (objectsToRemove.MoveNext())
					{
						KBObject objectToRemove = objectsToRemove.Current;
						
						// Remove reference of the existing object
						FormDesignerPart.RemoveGeneratedObject(part, objectToRemove);
					}
				}
				
				// The queue is cleared after the loop, not during it, so the collection is not
				// changed while it is being enumerated, and a later save does not try the same
				// deletions again.
				FormDesignerPart.ClearObjectsToRemove(part);
			}
		}
		
		/// <summary>
		/// Points every deferred object at the part's KB object as its parent and saves it, then
		/// clears the list so the next save does not repeat the work.
		/// </summary>
		static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				// Update parent reference
				using (IEnumerator<KBObject> objectsToUpdateAfterSave = ((FormDesignerPart)part).ObjectsToUpdateAfterSave.GetEnumerator())
				{
					while (objectsToUpdateAfterSave.MoveNext())
					{
						KBObject objectToUpdateAfterSave = objectsToUpdateAfterSave.Current;
						objectToUpdateAfterSave.Parent = FormDesignerPart.GetObject(part);
						objectToUpdateAfterSave.Save();
					}
				}
				
				FormDesignerPart.ClearAfterSave(part);
			}
		}
		
		/// <summary>
		/// If Delete throws a GxException, the "check references" message is written and
		/// RemoveObjectFromParent runs instead, so one failed deletion does not stop
		/// RemoveGeneratedObjects from going on to the remaining objects.
		/// </summary>
		static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				((KBObject)objectToRemove).Delete();
				
				// The removal message is written only after Delete has returned without throwing.
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectPatternSdpanelRemoved, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).QualifiedName.ToString()));
			}
			catch (GxException)
			{
				CommonServices.Output.AddLine(Messages.DesignerObjectCannotBeDeletedCheckReferences + ((KBObject)objectToRemove).QualifiedName.ToString());
				// Removing was not possible, just clear the guid.
				FormDesignerPart.RemoveObjectFromParent(part, objectToRemove);
			}
		}
		
		/// <summary>
		/// Every out collection starts as null, so callers get nulls for diffs that no branch fills
		/// in. For an object that is neither a WebPanel nor an SDPanel, varList is passed on
		/// unchanged and eventList stays null.
		/// </summary>
		static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			List<string> varList = null;
			
			//By Default the methods and variables are empty
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			List<string> eventList = null;
			
			//Obtain variables
			varList = ((BaseDesignerRootNode)FormDesignerPart.GetRootElement(part)).LastGeneratedVariables();
			
			if (FormDesignerPart.GetObject(part) is WebPanel)
			{
				FormDesignerPart.OnSaveWebPanel(part, preValidate, ref varList, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out eventList);
			}
			else if (FormDesignerPart.GetObject(part) is SDPanel)
			{
				FormDesignerPart.OnSaveSDPanel(part, ref varList, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out eventList);
			}
			
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(varList, eventList);
		}
		
		/// <summary>
		/// Variables are generated first because deleteVariables and sameVariables feed
		/// GenerateEvents, with rules and the web form regenerated in between. Validation runs only
		/// after all parts are rewritten, so a failure throws a ValidationException with the
		/// gathered messages while the regenerated sources stay in place.
		/// </summary>
		static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			//Generation of variables
			lastVariables = FormDesignerPart.GenerateVariables(((FormDesignerPart)part), lastVariables, out newVariables, out deleteVariables, out sameVariables);
			
			//Generation of rules
			FormDesignerPart.GenerateRules(((FormDesignerPart)part));
			
			// Web Form Generation
			FormDesignerPart.GenerateWebForm(((FormDesignerPart)part));
			
			//Generation of events
			FormDesignerPart.GenerateEvents(((FormDesignerPart)part), deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			
			OutputMessages msgs = new OutputMessages();
			
			if (preValidate)
			{
				if (!FormDesignerPart.GetObject(part).Validate(msgs))
				{
					FormDesignerPart.ValidateAll((FormDesignerPart)part);
					
					// Throw validation exception.
					throw new ValidationException(Messages.DesignerPanelDescriptionValidationFail + FormDesignerPart.GetObject(part).Name, msgs);
				}
			}
		}
		
		/// <summary>
		/// The generator receives the last generated events, the current Events source, the
		/// variable diff and the part's _sameControls and _deleteControls, and returns code
		/// fragments. The Events part source is then rebuilt entirely from those fragments.
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> codeFragments;
			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);
			// With no handler attached, the fragments are written exactly as the generator
			// produced them.
			if (part.UserMethodCustomization != null)
			{
				foreach (CodeFragment currentFragment in codeFragments)
				{
					if (currentFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode)currentFragment;
						// Only public methods with a MethodDefAttribute are offered to the
						// handler, and the handler's Str_Source replaces the method's source.
						if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
							part.UserMethodCustomization(part, args);
							methodCode.Source = args.Str_Source;
						}
					}
				}
			}
			
			// Each fragment is written with its own line break, in the order the generator
			// returned them.
			StringBuilder resultSource = new StringBuilder();
			foreach (CodeFragment currentFragment in codeFragments)
			{
				resultSource.AppendLine(currentFragment.ToString());
			}
			
			EventsPart eventPart = part.KBObject.Parts.Get<EventsPart>();
			((SourcePart)eventPart).Source = resultSource.ToString();
			((KBObjectPart)eventPart).OnInvalidate();
		}
		
		
		
		/// <summary>
		/// With earlier rules on record, the generated block is inserted if absent, or replaced
		/// only if it still matches the last generated rules, so edits made to that block are kept.
		/// With no record, rules are merged only when a generated block already exists. Dirty is
		/// set only when Source is rewritten.
		/// </summary>
		static public void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string lastRules = FormDesignerPart.GetLastRulesSource(formDesignerPart);
			
			RulesPart part = FormDesignerPart.GetObject(formDesignerPart).Parts.Get<RulesPart>();
			
			string currentRules = part.Source;
			
			string rulesOutput = Generator.Generator.GetFormRules(formDesignerPart.KBObject);
			
			if (lastRules != null)
			{
				if (!RulesMerger.ContainsGeneratedRules(rulesOutput, currentRules))
				{
					part.Source = RulesMerger.InsertGeneratedRules(rulesOutput, currentRules, lastRules);
					part.Dirty = true;
				}
				else if (RulesMerger.IsSameRules(RulesMerger.GetGeneratedRules(rulesOutput, currentRules), lastRules))
				{
					part.Source = RulesMerger.ReplaceGeneratedRules(rulesOutput, currentRules, lastRules);
					part.Dirty = true;
				}
			}
			else if (RulesMerger.ContainsGeneratedRules(rulesOutput, currentRules))
			{
				part.Source = RulesMerger.MergeGeneratedRules(rulesOutput, currentRules);
				part.Dirty = true;
			}
		}
		
		/// <summary>
		/// The ref list updated by the generator is returned so OnSaveWebPanel can store it back in
		/// its own ref parameter. The generator takes the out collections in the order new, same,
		/// delete.
		/// </summary>
		static public List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}
		
		/// <summary>
		/// Regenerates the web form first, then the head events, then the header events.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			FormDesignerPart.WebFormGeneration(part);
			FormDesignerPart.GenerateWebHeadEvents(part);
			Generator.Generator.GenerateWebHeaderEvents(part);
		}
	}
}
