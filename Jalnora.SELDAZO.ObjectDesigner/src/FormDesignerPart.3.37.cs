/*
 * Generates and saves what the form designer produces for its object. Objects returned by a
 * generator are queued for creation and for re-parenting after save, and objects marked for
 * removal are either checked for deletion or have their references dropped. On save, UpdateObject
 * picks a path by the main part's type; the web panel path validates the object, inserts or
 * updates it, regenerates variables and then events, and stores the last generated names back on
 * the part. Rules and the web form are regenerated on their own from the designer's root element
 * and design.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.UI;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Mapping;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.ObjectDesigner.Engine;
using Jalnora.Architecture.Language.Services;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.Common.Extensions;
using Jalnora.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Resources;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml.XPath;
using System.Xml.Linq;
using Jalnora.Architecture.Common.Services.KBModel;
using Jalnora.SELDAZO.LanguageService.Grammar;
using Jalnora.Udm.Framework;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Architecture.Common.References;
using Jalnora.SELDAZO.Common.BL.Managers;
using Jalnora.SELDAZO.Common.BL.ReferenceResolver;
using Jalnora.SELDAZO.Common.Language.Services;
using Jalnora.SELDAZO.ObjectDesigner.BL.Engines;
using Jalnora.Genexus.Common.Objects.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.GuidesEngine;
using Jalnora.Common;

namespace Jalnora.SELDAZO.ObjectDesigner {
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource {
		/// <summary>
		/// Only when the generator reports an insertion is the object queued in ObjectsToCreate
		/// and, if asked, its guid written to the node's generator property. Every returned object,
		/// new or existing, goes into ObjectsToUpdateAfterSave, so UpdateParentOfGeneratedObjects
		/// later re-parents and saves it.
		/// </summary>
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty) {
			FormDesignerPart fdpart = (FormDesignerPart)part;
			bool wasInserted;
			KBObject objectToRemove = Generator.Generator.CreateNewObject(part, objectGenerator, out wasInserted);
			if (wasInserted) {
				if (setGuidToProperty)
					((XNode)node).SetGuid(((SELDAZOGenerator)objectGenerator).GuidProperty, objectToRemove.Guid.ToString());
				fdpart.ObjectsToCreate.Add(objectToRemove);
			}
			fdpart.ObjectsToUpdateAfterSave.Add(objectToRemove);
			return objectToRemove;
		}

		/// <summary>
		/// A null removal list returns at once, so UNDelete is skipped as well; otherwise UNDelete
		/// runs once, after every queued object has been handled.
		/// </summary>
		private static void RemoveGeneratedObjects(object part) {
			if (((FormDesignerPart)part).ObjectsToRemove == null)
				return;
			foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
				FormDesignerPart.RemoveGeneratedObject(part, objectToRemove);
			FormDesignerPart.UNDelete(part);
		}

		/// <summary>
		/// Each queued object gets the main part as its parent and is saved one by one.
		/// PurgeDeleted runs after the loop, but not when the list is null.
		/// </summary>
		private static void UpdateParentOfGeneratedObjects(object part) {
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave == null)
				return;
			foreach (KBObject objectToUpdaet in ((FormDesignerPart)part).ObjectsToUpdateAfterSave) {
				objectToUpdaet.SetParent(FormDesignerPart.GetMainPart(part));
				objectToUpdaet.Save();
			}

			FormDesignerPart.PurgeDeleted(part);
		}

		/// <summary>
		/// When AssureCanDeleteKBObject throws a GxException, the object is kept and only the
		/// part's reference to it is deleted; on success this method only writes a trace line.
		/// </summary>
		private static void RemoveGeneratedObject(object part, object objectToRemove) {
			try {
				FormDesignerPart.AssureCanDeleteKBObject(objectToRemove);
				KB.Trace.WriteLine(SELDAZOTraceLevel.SELDAZOTraceLevelHigh, LocKBObjectDesigner.DataImport_RemovingExistingObject_Info((objectToRemove as KBObject).Guid.ToString()));
			} catch (GxException) {
				KB.Trace.WriteLine(SELDAZOTraceLevel.SELDAZOTraceLevelHigh, LocKBObjectDesigner.DataImport_ObjectIsNotSafeForModifying_Error((objectToRemove as KBObject).Guid.ToString()));
				DeleteReferenceToObject(part, objectToRemove);
			}
		}

		/// <summary>
		/// Every out collection starts as null, so a main part that is neither an SDPanel nor a
		/// WebPanel returns nulls and passes a null event list to
		/// UpdateInformationOfGeneratedItems. SDPanel is tested first.
		/// </summary>
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods) {
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			// The previously generated variable names are passed by ref into the panel path, which
			// can replace the list before it is stored again below.
			List<string> lastGeneratedVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
			List<string> lastGeneratedEvents = null;
			if (GetMainPart(part) is SDPanel)
				OnSaveSDPanel(part, ref lastGeneratedVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastGeneratedEvents);
			else if (GetMainPart(part) is WebPanel)
				OnSaveWebPanel(part, ref lastGeneratedVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastGeneratedEvents);

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastGeneratedVariables, lastGeneratedEvents);
		}

		/// <summary>
		/// Validation messages gather in one collection; if the object is invalid, they travel with
		/// the ValidationException and nothing is generated. Variables are generated before events
		/// because the deleted and unchanged variables feed GenerateEvents.
		/// </summary>
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents) {
			OutputMessages source = new OutputMessages();
			if (FormDesignerPart.IsValid(GetMainPart(part), (IOutputMessages)source)) {
				FormDesignerPart.InsertOrUpdateWebPanel(part);
				lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
				FormDesignerPart.GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			} else {
				throw new ValidationException(LocKBObjectDesigner.Generator_invalid_object_Message(GetMainPart(part)), (IOutputMessages)source);
			}
		}

		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents) {
			// Starts from the root element's last generated events; the generator updates this
			// list by ref.
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> newCodeFragment;

			// The current Events source is merged with the unchanged and deleted variables and the
			// part's unchanged and deleted controls to produce the new fragment list.
			Generator.Generator.GenerateEvents(part,
				part.KBObject.Parts.Get<EventsPart>().Source,
				sameVariables,
				deleteVariables,
				part._sameControls,
				part._deleteControls,
				out newMethods,
				out deleteMethods,
				out sameMethods,
				ref lastEvents,
				out newCodeFragment);

			// With no callback set, methods are written unchanged. Otherwise only MethodCode
			// fragments whose attribute marks public visibility are passed to it, and its
			// Str_Source replaces the method source.
			if (part.dn != null) {
				foreach (CodeFragment frag in newCodeFragment) {
					if (frag is MethodCode) {
						MethodCode meth = (MethodCode)frag;

						if (meth.MethodDefAttribute != null && meth.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.makePublicVisibility) {

							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(meth.Name, meth.Source, meth.Node, meth.MethodDefAttribute);

							part.dn.Invoke(part, args);

							meth.Source = args.Str_Source;
						}
					}
				}
			}

			// The Events source is rebuilt wholly from the new fragments, one per line, and the
			// part is invalidated after the assignment.
			StringBuilder newSource = new StringBuilder();

			foreach (CodeFragment fragment in newCodeFragment)
				newSource.AppendLine(fragment.ToString());

			EventsPart p = part.KBObject.Parts.Get<EventsPart>();
			p.Source = newSource.ToString();
			p.OnInvalidate();

		}

		public static void GenerateRules(FormDesignerPart formDesignerPart) {
			RulesPart rp = formDesignerPart.KBObject.Parts.Get<RulesPart>();

			string generatedDefaultRuleCode;
			string ruleCodeOutsideGenerationTags;
			string GeneratedDefaultRuleCode = "//{0};";
			string GeneratedDefaultRuleCodeCustomized = "//CUSTOMIZATION BY MODIFIER:{0};";
			string rule;
			string formrule = (string)formDesignerPart.RootElement.Rule();
			bool isEditedByModifier;

			// With a default generation tag present, the code outside the tags is compared with
			// the form's rule; without one, control drops to the last branch.
			if (HasDefaultGenerationTag(rp, out generatedDefaultRuleCode, out ruleCodeOutsideGenerationTags)) {
				isEditedByModifier = GenerationTagEditedByModifier(rp);

				// An empty form rule turns the existing outside code into a comment, in the
				// customized format if the modifier edited the tag.
				if (String.IsNullOrEmpty(formrule)) {
					if (isEditedByModifier)
						ReplaceDefaultRule(rp, String.Format(GeneratedDefaultRuleCodeCustomized, ruleCodeOutsideGenerationTags), isEditedByModifier);
					else
						ReplaceDefaultRule(rp, String.Format(GeneratedDefaultRuleCode, ruleCodeOutsideGenerationTags), isEditedByModifier);

				} else {

					// Only spaces are trimmed, on both sides of the comparison; when the two texts
					// match, the rules part is left untouched.
					ruleCodeOutsideGenerationTags = ruleCodeOutsideGenerationTags.Trim(' ');


					if (!ruleCodeOutsideGenerationTags.Equals(formrule.Trim(' '))) {
						if (isEditedByModifier) {
							// The code outside the tags ends with ";" and the customized format
							// appends its own ";", so the last character is dropped first when
							// the trimmed text is not empty.
							if (ruleCodeOutsideGenerationTags.Length > 0)
								ruleCodeOutsideGenerationTags = ruleCodeOutsideGenerationTags.Remove(ruleCodeOutsideGenerationTags.Length - 1);//we have to remove the ";" 

							// For example, an outside text of "parm(&A);" loses its final
							// character and becomes "//CUSTOMIZATION BY MODIFIER:parm(&A);".
							rule = String.Format(GeneratedDefaultRuleCodeCustomized, ruleCodeOutsideGenerationTags);
							ReplaceDefaultRule(rp, rule, isEditedByModifier);
						} else {
							// Without a modifier edit, the form's own rule is written in the plain
							// default format, replacing the outside code.
							ReplaceDefaultRule(rp, String.Format(GeneratedDefaultRuleCode, formrule), isEditedByModifier);
						}
					}
				}
			} else if (formrule == null || !RuleExistInFormAndInPart(rp, formrule)) {
				// Reached only without a generation tag: a null form rule short-circuits straight
				// to rebuilding, while an empty or present one is first checked with
				// RuleExistInFormAndInPart.
				ReplaceDefaultRule(rp, CreateDefaultRule(rp, formrule), false);
			}
		}

		/// <summary>
		/// Only a wrapper: the generator updates the list by ref, and the updated list is returned
		/// so callers can assign it back.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables) {
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			return lastVariables;
		}

		public static void GenerateWebForm(FormDesignerPart part) {

			// A non-empty transaction level selects external generation, otherwise auxiliary
			// elements are used; the web form part is invalidated on either path.
			if (!String.IsNullOrEmpty(((WebFormPart)part.WebFormPart).Design.TransactionLevel))
				FormDesignerPart.ExternalGenerateWebForm(part);
			else
				FormDesignerPart.AuxiliaryElementsGenerateWebForm(part);

			((WebFormPart)part.WebFormPart).OnInvalidate();
		}
	}
}
