/*
 * Runs the save-time generation for a form designer part and manages the objects that generation
 * produces. UpdateObject picks a path by object kind: for a WebPanel, OnSaveWebPanel regenerates
 * variables, rules, the web form and the events, in that order. The generated text is written back
 * into the object's Rules and Events parts. If the panel then fails validation, the generation is
 * undone and a ValidationException is thrown. The last generated variables and events are read
 * from the root node before generation and stored again afterwards. Helper methods create or
 * update generated objects, delete them and reparent them after save.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using System.Runtime.InteropServices;
using Artech.Genexus.Common;
using Artech.Architecture.UI;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Command;
using Artech.Architecture.BL.Framework;
using Artech.Genexus.Common.CommandHandler;
using Artech.Common.Framework.Selection;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.UI.Framework.CommandHandler;
using Artech.Udm.Framework.Attributes;
using Artech.Packages.Patterns.Core;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.KBDoc;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Common.Framework;
using System.Xml.XPath;
using Artech.Architecture.Common.Events;
using System.Security.Cryptography;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.RemoteObjects;
using LanviRa.Cache;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Creates or updates an object through the generator. When setGuidToProperty is true, the
		/// new object's Guid is written into the node property named by the generator's
		/// PropertyName. The arguments are typed object and cast where used, so an argument of the
		/// wrong type throws InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator,
				bool setGuidToProperty)
		{
			bool newPackage;
			KBObject createdObject = Generator.Generator.CreateNewObject(part, objectGenerator,
					out newPackage);
			if (setGuidToProperty)
			{
				((INodeController)node).SetProperty(
						((IGeneratorInstanceNode)objectGenerator).PropertyName,
						createdObject.Guid.ToString());
			}
			DesignerLog.Instance.Info(ObjectDesignerMessages.ObjectGenerated);
			// The newPackage flag returned by CreateNewObject only selects which debug message is
			// logged; the object is returned in both cases.
			if (newPackage)
			{
				DesignerLog.Instance.Debug(
						string.Format(ObjectDesignerMessages.ObjectCreated,
								createdObject.Name,
								((IGeneratorInstanceNode)objectGenerator).Name));
			}
			else
			{
				DesignerLog.Instance.Debug(
						string.Format(ObjectDesignerMessages.ObjectUpdated,
								createdObject.Name,
								((IGeneratorInstanceNode)objectGenerator).Name));
			}
			return createdObject;

		}

		/// <summary>
		/// Does nothing when ObjectsToRemove is null. An empty list still triggers the
		/// synchronization, which runs once after all deletions rather than once per object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
				{
					RemoveGeneratedObject(part, objectToRemove);
				}
				SynchronizeGeneratedItemInformationWithNodes(part);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject objectToBeUpdated in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
				{
					// The parent is set before Save so that the saved object already carries the
					// owning object as its parent.
					objectToBeUpdated.Parent = ((KBObjectPart)part).KBObject;
					objectToBeUpdated.Save();

				}
				// Runs once, after every object in the list has been reparented and saved.
				RefreshGeneratedItemsInformation(part);
			}
		}

		/// <summary>
		/// A GxException from Delete is logged and not rethrown, and the package information tied
		/// to that object is then cleared through DMH. Any other exception propagates to the caller
		/// and stops the loop in RemoveGeneratedObjects.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				((KBObject)objectToRemove).Delete();
				DesignerLog.Instance.Info(
						string.Format(ObjectDesignerMessages.GeneratedObjectDeleted,
								((KBObject)objectToRemove).Name,
								((KBObject)objectToRemove).Key.ToString()));
			}
			catch (GxException)
			{
				DesignerLog.Instance.Info(
						string.Format(ObjectDesignerWarnings.DeleteGeneratedObject,
								((KBObject)objectToRemove).Key.ToString()));
				DMH
						.ClearPackageGeneratedInformationByObject((FormDesignerPart)part,
								(KBObject)objectToRemove);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables,
				out BaseCollection<FormVariable> sameVariables,
				out BaseCollection<FormVariable> deleteVariables,
				out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
				out BaseCollection<ReplaceMethod> sameMethods)
		{
			// The out values start as null. Only the WebPanel and SDPanel branches replace them,
			// so for any other object kind the caller receives nulls.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			// Read before generation and passed by ref, so the generator can replace the list with
			// the names it produced this time.
			List<string> lastVariables =
					((BaseDesignerRootNode)((FormDesignerPart)part).RootElement)
					.LastGeneratedVariables();
			List<string> lastEvents = null;

			if (((FormDesignerPart)part).KBObject is WebPanel)
			{
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables,
						out sameVariables, out newMethods, out deleteMethods, out sameMethods,
						out lastEvents);
			}
			else
			if (((FormDesignerPart)part).KBObject is SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables,
						out sameVariables, out newMethods, out deleteMethods, out sameMethods,
						out lastEvents);
			}

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		/// <summary>
		/// Variables must be generated before events, because GenerateEvents consumes the deleted
		/// and same variable sets computed here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables,
				out BaseCollection<FormVariable> newVariables,
				out BaseCollection<FormVariable> deleteVariables,
				out BaseCollection<FormVariable> sameVariables,
				out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
				out BaseCollection<ReplaceMethod> sameMethods,
				out List<string> lastEvents)
		{
			/*
					* Llamamos al generador concreto de nuestra clase para que genere todo lo
					* referente a las variables.
					* Le pasamos por parametros las propiedades que queremos generar y nos
					* devuelve las variables nuevas, eliminadas, iguales y los nombres de
					* variables que habia la ultima vez.
					*/
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables,
					out deleteVariables, out sameVariables);

			GenerateRules((FormDesignerPart)part);

			GenerateWebForm((FormDesignerPart)part);

			/*
					* Llamamos al generador concreto de nuestra clase para que genere los
					* eventos de la View.
					*/
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods,
					out deleteMethods, out sameMethods, out lastEvents);

			OutputMessages valFrm = new OutputMessages();
			// Validation runs only after every part has been rewritten. UndoGeneration restores
			// the object before the exception carries valFrm's messages to the caller.
			if (!IsValidWebPanel(((FormDesignerPart)part).KBObject, valFrm))
			{
				UndoGeneration((FormDesignerPart)part);
				throw new ValidationException(
						string.Format(ObjectDesignerErrors.ObjectNotCompatibleWithPattern,
								((FormDesignerPart)part).KBObject.QualifiedName),
						valFrm);
			}
		}

		/// <summary>
		/// Passes the current Events source, the variable and control differences, and the last
		/// generated event names to the generator. The generator returns method differences, an
		/// updated lastEvents list (by ref) and the new source as fragments.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateEvents(
				FormDesignerPart part,
				BaseCollection<FormVariable> deleteVariables,
				BaseCollection<FormVariable> sameVariables,
				out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
				out BaseCollection<ReplaceMethod> sameMethods,
				out List<string> lastEvents
				)
		{
			BaseCollection<CodeFragment> newSource;
			lastEvents = part.RootElement.LastGeneratedEvents();

			Generator.Generator.GenerateEvents(part,
					(((SourcePart)((KBPartCollection<KBObject, KBObjectPart>)part.KBObject.Parts)
							.Get<EventsPart>()).Source),
					sameVariables,
					deleteVariables,
					part._sameControls,
					part._deleteControls,
					out newMethods, out deleteMethods, out sameMethods, ref lastEvents,
					out newSource);
			// UserMethodCustomizations
			if (part.dm != null)
			{
				foreach (CodeFragment codeFragment in newSource)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode currentMethod = (MethodCode)codeFragment;
						// Only methods that have a MethodDefAttribute with Internal visibility are
						// passed to dm. Fragments that are not MethodCode are left as they are.
						if (currentMethod.MethodDefAttribute != null &&
								currentMethod.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Internal)
						{
							var customizationArgs = new UserMethodCustomizationArgs(currentMethod.Name, currentMethod.Source, currentMethod.Node, currentMethod.MethodDefAttribute);
							part.dm(part, customizationArgs);
							// After the call, the source held in the args replaces the method's
							// source, so whatever dm stored there ends up in the Events part.
							currentMethod.Source = customizationArgs.Str_Source;
						}
					}
				}
			}
			// UserMethodCustomizations
			StringBuilder source = new StringBuilder();
			// Each fragment is written on its own line, in the generator's order. The result
			// replaces the whole Events source, and OnInvalidate then marks the part as changed.
			foreach (CodeFragment codeFragment in newSource)
			{
				source.AppendLine(codeFragment.ToString());
			}

			EventsPart events = ((KBPartCollection<KBObject, KBObjectPart>)part.KBObject
					.Parts).Get<EventsPart>();
			((SourcePart)events).Source = source.ToString();
			((KBObjectPart)events).OnInvalidate();
		}


		/// <summary>
		/// Merges freshly generated rules into the Rules part. When there is no previous generation
		/// (lastRules is null), the rules are appended, and only when HasNewCode reports new code.
		/// Otherwise, if HasNewCode is false, ReplaceCode swaps the last generated block for the
		/// new one. If HasNewCode is true, MergeCode is used, but only when the unmarked generated
		/// code differs from lastRules. When none of these cases applies, the part is left
		/// untouched and Dirty is not set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string lastRules = formDesignerPart.LastGeneratedRules;

			RulesPart rules =
					((KBPartCollection<KBObject, KBObjectPart>)formDesignerPart
							.KBObject.Parts).Get<RulesPart>();
			string generatedRules = (string)rules.Source;

			string newRules = (string)formDesignerPart.GeneratorInstance.GenerateRules();

			if (lastRules != null)
			{
				if (!Generator.Generator.HasNewCode(newRules, generatedRules))
				{
					rules.AddOrSetLine(
							Generator.Generator.ReplaceCode(newRules, generatedRules, lastRules));
					// Dirty is set only together with AddOrSetLine, so the part is marked changed
					// only when its text was rewritten.
					rules.Dirty = true;
				}
				else if (Generator.Generator.UnMarkCode(newRules, generatedRules) != lastRules)
				{
					rules.AddOrSetLine(
							Generator.Generator.MergeCode(newRules, generatedRules, lastRules));
					rules.Dirty = true;
				}
			}
			else
			if (Generator.Generator.HasNewCode(newRules, generatedRules))
			{
				rules.AddOrSetLine(Generator.Generator.AppendCode(newRules, generatedRules));
				rules.Dirty = true;
			}
		}

		/// <summary>
		/// A thin wrapper that always calls the web-panel variable generator. It returns the
		/// updated name list because the ref argument cannot be passed back through the caller's
		/// own ref parameter directly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables,
				out BaseCollection<FormVariable> newVariables,
				out BaseCollection<FormVariable> deleteVariables,
				out BaseCollection<FormVariable> sameVariables)
		{
			Generator.Generator
					.GenerateVariablesForWebPanel(part, out newVariables,
							out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		/// <summary>
		/// Unimplemented events are cleaned first. Controls are then generated, and the layout is
		/// refreshed last, so the refresh sees the controls just created.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateWebForm(FormDesignerPart part)
		{
			Generator.Generator.CleanUnimplementedEvents(part);
			Generator.Generator.GenerateControlsForWebForm(part);
			Generator.Generator.RefreshWebFormLayout(part);
		}
	}
}
