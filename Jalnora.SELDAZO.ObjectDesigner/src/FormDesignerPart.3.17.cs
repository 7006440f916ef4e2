/*
 * Regenerates a panel's derived content from the designer tree when the part is saved, and manages
 * the objects that generation creates or removes. UpdateObject picks the web-panel or SD-panel
 * path, gets the variable and method differences through out parameters, then records the latest
 * generated variables and events on the part. For web panels the steps run as variables, form
 * (master pages, forms, asax), rules, then events, because event generation takes the deleted and
 * unchanged variable sets. Generated objects get an output line when created or updated, are later
 * reparented and saved, or are deleted, and if deletion throws GxException they are unbound
 * instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Diagnostics;
using GarmeLin.WorkWithDevices.Objects;
using System.Drawing.Design;
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Events;
using Artech.Common.Framework.IO;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using System.Xml.Serialization;
using Artech.Architecture.Language.Services;
using Artech.Common;
using LanviRa.Utils;
using Artech.Common.Diagnostics.Trace;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Entities;
using LanviRa.UI.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.DesignClasses;
using Artech.Genexus.Common;
using Artech.Architecture.BL.Framework.Helpers;
using Artech.Packages.Patterns.Objects.WorkWithForWeb;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Architecture.Common.Helpers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region private methods

		/// <summary>
		/// Gets the target object from the generator, which reports through isNew whether it was
		/// created or already existed. When setGuidToProperty is true, the object's Guid is written
		/// into the designer node under the generator's TargetGuidAttributeName, linking the node
		/// to the object.
		/// </summary>
		static KBObject CreateOrUpdateNewObject(FormDesignerPart part, XmlNode node, IObjectGenerator objectGenerator, bool setGuidToProperty)
		{
			bool isNew;
			KBObject newObject = Generator.Generator.CreateNewObject(part, objectGenerator, out isNew);

			if (setGuidToProperty)
				XmlHelper.SetAttributeValueOrContent(node, objectGenerator.TargetGuidAttributeName, newObject.Guid.ToString());

			// Selects the designer's output pane first so the created or updated line below goes
			// there.
			CommonServices.Output.SelectOutput(Constants.OutputName);

			if (isNew)
				CommonServices.Output.AddLine(String.Format(Constants.ObjectCreatedMessage, newObject.ToString(), objectGenerator.Name));
			else
				CommonServices.Output.AddLine(String.Format(Constants.ObjectUpdatedMessage, newObject.ToString(), objectGenerator.Name));

			return newObject;
		}

		/// <summary>
		/// A null list means nothing is queued; after deleting each queued object the list is set
		/// to null so a second call does not repeat the deletions.
		/// </summary>
		static void RemoveGeneratedObjects(FormDesignerPart part)
		{
			if (part.ObjectsToRemove != null)
			{
				foreach (KBObject obj in part.ObjectsToRemove)
				{
					RemoveGeneratedObject(part, obj);
				}
				part.ObjectsToRemove = null;
			}
		}
		/// <summary>
		/// Each queued object gets the part's KBObject as parent and is saved; the queue is then
		/// cleared to null, so a second call does nothing.
		/// </summary>
		static void UpdateParentOfGeneratedObjects(FormDesignerPart part)
		{
			if (part.ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject obj in part.ObjectsToUpdateAfterSave)
				{
					obj.Parent = part.KBObject;
					obj.Save();
				}
				part.ObjectsToUpdateAfterSave = null;
			}
		}

		/// <summary>
		/// Only GxException is caught: the object stays, an info line is logged, and the element,
		/// view and source are unbound from it. Any other exception from Delete propagates to the
		/// caller.
		/// </summary>
		static void RemoveGeneratedObject(FormDesignerPart part, KBObject objectToRemove)
		{
			try
			{
				objectToRemove.Delete();
				ServiceManager.GetService<IErrorLogService>().Info(String.Format("Deleting object, GUID: {0}, Type: {1}", objectToRemove.ToString(), objectToRemove.Type.ToString()));
			}
			catch (Jalnora.Common.Diagnostics.GxException)
			{
				ServiceManager.GetService<IErrorLogService>().Info(Constants.ReferencedTransactionDeletion + objectToRemove.Type.ToString());
				UnbindElementAndViewAndSourceFromObject(part, objectToRemove);
			}
		}


		/// <summary>
		/// Every out collection starts as null, so if the KBObject is neither a WebPanel nor an
		/// SDPanel they stay null, lastEvents is null, and the unchanged lastVariables from the
		/// root element are recorded.
		/// </summary>
		static void UpdateObject(FormDesignerPart part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			List<string> lastVariables = ((BaseDesignerRootNode)part.RootElement).LastGeneratedVariables();
			deleteVariables = null;
			sameVariables = null;
			newVariables = null;
			deleteMethods = null;
			newMethods = null;
			sameMethods = null;
			List<string> lastEvents=null;

			if (part.KBObject is WebPanel)
			{
				OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (part.KBObject is SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			part.UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		static void OnSaveWebPanel(FormDesignerPart part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{			
			// The generator updates lastVariables by ref, and the returned list replaces the
			// caller's list so UpdateObject records the new names.
			lastVariables = GenerateVariables(part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

			#region Generate Form
			GenerateWebForm(part);

			#endregion

			GenerateRules(part);

			#region EVENTS
			// Must run after GenerateVariables, since it uses the deleted and unchanged variable
			// sets produced there.
			GenerateEvents(part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			#endregion

			OutputMessages messages = new OutputMessages();

			// Validation runs only when preValidate is true. On failure, the generated events are
			// written on the parent object and a ValidationException carrying the collected
			// messages is thrown; variables, form, rules and events have already been regenerated
			// by then.
			if (preValidate && !KBObjectExtensions.IsValid(part.KBObject, messages))
			{
				WriteGeneratedEventsOnParentKO(part);
				throw new Jalnora.Common.Diagnostics.ValidationException(Resources_unreferenced.GenerateFormSuccessful + part.KBObject.ToString(), messages);
			}
		}

		/// <summary>
		/// Starts from the events recorded at the last generation, which the generator updates by
		/// ref. It diffs the current Events source against the unchanged and deleted variables and
		/// controls, and returns the fragments that make up the new source.
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> newCodeFragment;
			Generator.Generator.GenerateEvents(part, ((SourcePart)part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out newCodeFragment);
			if (part.dw != null)//If Delegate to modify event code is not null, iterate over events to be generated
			{
				foreach (CodeFragment codeFragment in newCodeFragment)
				{
					// Only MethodCode fragments whose MethodDefAttribute marks a user event go to
					// the delegate. Whatever the delegate leaves in Str_Source becomes the
					// method's new source.
					if (codeFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode)codeFragment;
						if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserEvent)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);

							part.dw(part, args); //Invoke delegate subscribed to underlaying part (i.e WorkWithDevicesPart) to modify event code
							methodCode.Source = args.Str_Source;
						}
					}
				}
			}


			// The Events source is rebuilt entirely from the fragments, one per line, and replaces
			// the existing text. OnInvalidate is then called on the part.
			StringBuilder newSource = new StringBuilder();
			foreach (CodeFragment codeFragment in newCodeFragment)
			{
				newSource.AppendLine(codeFragment.ToString());
			}
			
			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = newSource.ToString();
			eventsPart.OnInvalidate();
		}

		/// <summary>
		/// When nothing was generated before, the generated rules are appended only if
		/// HasGeneratedRules reports them absent. Otherwise, missing rules are inserted using the
		/// previous generated text. Rules found in the source that differ from the previous
		/// generation are updated instead. Dirty is set only on the branches that assign a new
		/// Source.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string lastGeneratedRules;
			RulesPart part;
			string rulesSource;
			string generatedRules;

			lastGeneratedRules = formDesignerPart.LastGeneratedRules;
			part = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			rulesSource = part.Source;
			generatedRules = formDesignerPart.RootElement.GetGeneratedRules();

			if (lastGeneratedRules == null)
			{
				if (!HasGeneratedRules(generatedRules, rulesSource))
				{
					part.Source = AddGeneratedRules(generatedRules, rulesSource);
					part.Dirty = true;
				}
				return;
			}

			if (!HasGeneratedRules(generatedRules, rulesSource))
			{
				part.Source = InsertGeneratedRules(generatedRules, rulesSource, lastGeneratedRules);
				part.Dirty = true;
			}
			else if (GetGeneratedRules(generatedRules, rulesSource) != lastGeneratedRules)
			{
				part.Source = UpdateGeneratedRules(generatedRules, rulesSource, lastGeneratedRules);
				part.Dirty = true;
			}
		}
		/// <summary>
		/// Wraps the generator call so that the by-ref list comes back as a return value.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		/// <summary>
		/// Master pages are generated before the forms, and the asax step runs last.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			GenerateMasterPages(part);

			GenerateForms(part);

			GenerateAsaxWeb(part);
		}

		#endregion
	}
}
