/*
 * Regenerates what a designer part produces when its object is saved. UpdateObject picks the save
 * path by object kind and collects which variables and methods are new, unchanged or deleted, then
 * records the last generated variable and event names on the part. For web panels, variables are
 * generated first, then the web form in C# knowledge bases, then events and then rules.
 * UpdateGeneratedObject keeps each node's generated KB object in step with its generator. It does
 * not delete objects or update parents right away; it queues them in ObjectsToRemove and
 * ObjectsToUpdateAfterSave, and RemoveGeneratedObjects and UpdateParentOfGeneratedObjects later
 * drain and clear those queues.
 */
using System.ComponentModel;
using System;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Collections.Generic;
using Artech.Architecture.Common;
using Artech.Common;
using Artech.Common.Diagnostics;
using System.Text;
using Artech.Udm.Framework;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Represents a SELDAZO Designer's KBObjectPart.
	/// </summary>
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// A generator that should produce an object gets it created or updated, then saved and
		/// added to generatedObjects. A generator that should not produce one has its previously
		/// generated object queued for removal, and the node forgets its GUID.
		/// </summary>
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
				KBObject generatedObject;
				// No GUID is stored for this generator id, so this is the first generation, and
				// the new object's GUID is recorded on the node.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					// The stored string is parsed with the Guid constructor, which throws if the
					// stored value is not in a GUID format.
					generatedObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (generatedObject == null)
					{
						// The object was deleted from the model, so it is recreated with false,
						// which does not record a fresh GUID. The stored GUID is then forced onto
						// the new object, so the node's reference stays valid.
						generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						((Entity)generatedObject).Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					// If the generator's name has changed, the object is renamed to match, and the
					// old and new names are logged; otherwise an update message is logged.
					if (((Entity)generatedObject).Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), ((Entity)generatedObject).Name));
						((Entity)generatedObject).Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						((IOutputTarget)CommonServices.Output).AddLine("");
						((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
					// The parent is set here only for objects reached through an already stored
					// GUID.
					Generator.Generator.SetParentObject(part, generatedObject);
				}
				// Both branches reach this point, so every generated object is refreshed from its
				// generator and saved before the caller sees it in generatedObjects.
				Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
				((Entity)generatedObject).Save();
				generatedObjects.Add(generatedObject);
			}
			else
			{
				// Deletion is deferred to RemoveGeneratedObjects. The GUID is reset even when the
				// object is no longer found, so the node stops pointing at it.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
                    var objectToRemove = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (objectToRemove != null)
                    {
                        ((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
                    }
                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
			}
		}
		/// <summary>
		/// Generator.CreateNewObject reports through isNewGeneratedObject whether it built a new
		/// object or returned an existing one, and the log line says Creating or Updating to match.
		/// </summary>
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool isNewGeneratedObject;
			KBObject generatedObject = Generator.Generator.CreateNewObject(part, objectGenerator, out isNewGeneratedObject);
			if (isNewGeneratedObject)
			{
				((IOutputTarget)CommonServices.Output).AddLine("");
				((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.DesignerGeneratedObjectCreating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
				// Callers pass false when they will assign the node's previously stored GUID
				// themselves, as the recreation path in UpdateGeneratedObject does.
				if (setGuidToProperty)
				{
					((BaseDesignerNode)node).AddGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, ((Entity)generatedObject).Guid.ToString());
				}
			}
			else
			{
				((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			return generatedObject;
		}
		/// <summary>
		/// Deletes every queued object in order, then sets the queue to null so the next save
		/// starts empty; a null queue is skipped but still reset.
		/// </summary>
		private static void RemoveGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				IEnumerator<KBObject> enumerator = ((FormDesignerPart)part).ObjectsToRemove.GetEnumerator();
				while (enumerator.MoveNext())
				{
					KBObject objectToRemove = enumerator.Current;
					RemoveGeneratedObject(part, objectToRemove);
				}

			}
			((FormDesignerPart)part).ObjectsToRemove = null;
		}
		/// <summary>
		/// Each queued object gets its parent set from the part's Model and is saved again; the
		/// queue is then cleared to null, whether or not it existed.
		/// </summary>
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				IEnumerator<KBObject> enumerator = ((FormDesignerPart)part).ObjectsToUpdateAfterSave.GetEnumerator();
				while (enumerator.MoveNext())
				{
					KBObject objectToUpdate = enumerator.Current;
					Generator.Generator.SetParentObject(((KBObjectPart)part).Model, objectToUpdate);
					((Entity)objectToUpdate).Save();
				}
			}
			((FormDesignerPart)part).ObjectsToUpdateAfterSave = null;
			
		}
		/// <summary>
		/// A GxException from Delete is logged as not deleted, and the object's GUID is dropped
		/// from the part's references so it is not tracked any longer. Other exception types are
		/// not caught here.
		/// </summary>
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				((Entity)objectToRemove).Delete();
				((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.DesignerGeneratedObjectDeleting, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Guid.ToString()));
			}
			catch (GxException)
			{
				((IOutputTarget)CommonServices.Output).AddLine(string.Format(Messages.DesignerGeneratedObjectNotDeleted, ((KBObject)objectToRemove).Guid.ToString()));
				//remove the guid from property.
				((FormDesignerPart)part).RemoveObjectFromReferences(((KBObject)objectToRemove).Guid);
			}
		}
		/// <summary>
		/// The out collections start as null, so an object that is neither an SDPanel nor a
		/// WebPanel returns all nulls, and lastEvents stays null when it is passed to
		/// UpdateInformationOfGeneratedItems.
		/// </summary>
		private static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			List<string> lastVariables;
			List<string> lastEvents;

			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
			lastEvents = null;
			if (((KBObjectPart)part).KBObject is  SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (((KBObjectPart)part).KBObject is WebPanel)
			{
				OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}
		
		/// <summary>
		/// With preValidate set, everything is regenerated as usual, but the method ends by
		/// throwing a ValidationException that carries the new message collector.
		/// </summary>
		private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			OutputMessages output = null;
			if (preValidate)
			{
				output = new OutputMessages();
			}
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			// GXPARTCS is turned off only during pre-validation, and only when it is currently
			// true.
			if (output != null && ((WebPanel)((KBObjectPart)part).KBObject).GetPropertyValueBoolean("GXPARTCS") == true)
			{
				((WebPanel)((KBObjectPart)part).KBObject).SetPropertyValue("GXPARTCS", false);
			}
			// The web form is generated only when the knowledge base language is C#.
			if (((KBObjectPart)part).Model.SafeGetProperty<KnowledgeBaseLanguage>(Properties.KB.Language) == KnowledgeBaseLanguage.CS)
			{
				FormDesignerPart.GenerateWebForm((FormDesignerPart)part);
			}
			// Events are generated after variables because they use the deleted and unchanged
			// variable sets that GenerateVariables produced.
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			FormDesignerPart.GenerateRules((FormDesignerPart)part);
			if (output != null)
			{
				throw new ValidationException(string.Format(SELDAZOObjectDesignerModuleResourcesHelper.ObjectHerit, ((KBObjectPart)part).KBObject.Name), output);
			}
		}
		
		/// <summary>
		/// Rebuilds the whole Events source from generated fragments. When the eh handler is set,
		/// each public method with a MethodDefAttribute is passed through it first, and the handler
		/// may rewrite that method's source.
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
            lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> allMethods;
			Generator.Generator.GenerateEvents(part, ((SourcePart)((KBPartCollection<KBObject, KBObjectPart>)part.KBObject.Parts).Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out allMethods);
			if (part.eh != null)
			{
				foreach (CodeFragment codeFragment in allMethods)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode)codeFragment;
						if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
						{
							UserMethodCustomizationEventArgs e = new UserMethodCustomizationEventArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
							// The handler receives the part as sender, and whatever it leaves in
							// Str_Source replaces the method's source.
							part.eh(part, e);
							methodCode.Source = e.Str_Source;
						}
					}
				}
			}

			// Every fragment, customized or not, is written through ToString followed by a
			// newline. The result overwrites the existing events source, and the part is
			// invalidated afterwards.
			StringBuilder sb = new StringBuilder();
			foreach (CodeFragment codeFragment in allMethods)
				sb.AppendLine(codeFragment.ToString());

			EventsPart eventsPart = ((KBPartCollection<KBObject, KBObjectPart>)part.KBObject.Parts).Get<EventsPart>();
			((SourcePart)eventsPart).Source = sb.ToString();
			((KBObjectPart)eventsPart).OnInvalidate();
		}
		/// <summary>
		/// Decides whether to append standard rules or custom code-behind rules. Without a custom
		/// value, code is appended only when the rules source is empty; if it differs from the
		/// writer's output, the annotated source is replaced by a header and the standard code.
		/// With a custom value, the annotated source is removed first, and code is appended only
		/// when the rules are empty or not already generated from that value.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string propertyCustomWebCodeBehind;
			RulesPart rules = (RulesPart)((KBPartCollection<KBObject, KBObjectPart>)formDesignerPart.KBObject.Parts).Get<RulesPart>();
			string codeBefore;
			string codeAfter;
			int m, M;
			m = formDesignerPart.Model.GetPropertyValue<int>(Properties.COMMON.CodeIndentSize);
			// M is 1 when indenting with tabs and 0 otherwise; m is the configured indent size.
			M = formDesignerPart.Model.GetPropertyValue<bool>(Properties.COMMON.CodeIndentUseTabs) ? 1 : 0;
			CodeWriter writer = new CodeWriter(m, M);
			propertyCustomWebCodeBehind = (string)formDesignerPart.GetRootNodePropertyValue(FormDesignerPartDescriptor.PropertyCustomWebCodeBehind);
			// Any non-null value, even blank, removes the annotated rules source here. A blank
			// value then still falls into the standard-rules branch below.
			if (propertyCustomWebCodeBehind != null)
			{
				((SourcePart)rules).RemoveAnnotatedSource(true);
				// Objects that must not generate code, or that are base objects, keep their rules
				// with only the annotated source removed.
				if ((!formDesignerPart.GenerateCode) || (formDesignerPart.KBObject.Version.GetPropertyValueBoolean(Properties.KB.DesignModel.BaseObject) == true))
				{
					return;
				}
			}
			codeBefore = (string)rules.Source;
			codeAfter = (string)writer.GeneratedCode;
			string code;
			if ((propertyCustomWebCodeBehind == null) || (propertyCustomWebCodeBehind.Trim().Length == 0))
			{
				if (codeBefore == null)
				{
					code = formDesignerPart.GetStandartRulesCode();
				}
				else if (codeBefore != codeAfter)
				{
					((SourcePart)rules).RemoveAnnotatedSource();
					((SourcePart)rules).AppendSource(formDesignerPart.GetCustomRulesHeader());
					((SourcePart)rules).AppendSource(formDesignerPart.GetStandartRulesCode());
					return;
				}
				else
				{
					return;
				}

			}
			else if (codeBefore == null)
			{
				code = formDesignerPart.GetCustomRulesCode(propertyCustomWebCodeBehind);
			}
			else
			{
				// Custom code is merged with the existing rules only if that code is not already
				// present in them; otherwise the rules are left unchanged.
				if (!Utils.IsCodeGenerated(propertyCustomWebCodeBehind, codeBefore))
				{
					code = formDesignerPart.GetCustomRulesCode(propertyCustomWebCodeBehind, codeBefore);
				}
				else
				{
					return;
				}
			}
			((SourcePart)rules).AppendSource(code);
		}
		/// <summary>
		/// Returns the updated last-variable list, which the generator fills through ref. Note that
		/// the generator takes the new, same and delete sets in a different order from this
		/// signature.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}
		/// <summary>
		/// Picks the form generator from the root node's type; any other root type generates no
		/// form.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			if (part.RootElement is GridStructureNode)
			{
				GenerateTableStructureFormPart(part);
			}
			else if (part.RootElement is TransactionNode)
			{
				GenerateTransactionFormPart(part);
			}
			else if (part.RootElement is ViewNode)
			{
				GenerateQueryFormPart(part);
			}
		}
	}
}
