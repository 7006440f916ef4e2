/*
 * Saves what a form designer part generates into its owning object and into the objects it
 * creates. On save, UpdateObject picks the web panel or SD panel path. The web panel path builds
 * variables first, then prepares include parts and content, then builds events. The delete and
 * same variable sets from the variable step feed the event generator. Lists of objects to remove
 * or to reparent, held on the part, are each processed and then cleared. A web panel that fails
 * validation loses its include parts and raises a ValidationException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Handlers;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Mail.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.SD;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Expressions;
using Artech.Genexus.Common.Parts.SD;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.ArtEvents;
using GarmeLin.WorkWithDevices.Objects;
using Projections = Artech.Genexus.Common.Projections;
using Variables = Artech.Genexus.Common.Variables;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Projections;
using Jalnora.SELDAZO.Common.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Metadata;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Utilities.Traceability;
using Jalnora.SELDAZO.Common.Utilities.ReservedWords;
using System.Runtime.CompilerServices;
using Artech.Common.Search;
using Artech.Common.CustomProtocol;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Arguments arrive as object and are cast, so objectGenerator must be an IObjectGenerator,
		/// and node must be a UDMNode when setGuidToProperty is true. Generator.CreateNewObject
		/// reports through isNew whether the object was created or reused. With the flag set, the
		/// object's Guid is written into the node property named by GuidPropertyName, which ties
		/// the node to that object. The log line says Creating or Updating to match isNew.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool isNew;
			IObjectGenerator generator = (IObjectGenerator)objectGenerator;
			KBObject kBObject = Generator.Generator.CreateNewObject(part, objectGenerator, out isNew);
			if (setGuidToProperty)
			{
				((UDMNode)node).SetPropertyValue(generator.GuidPropertyName, kBObject.Guid.ToString());
			}
			UTFLogger.Logger.Debug("Object generation finished");
			if (isNew)
			{
				UTFLogger.Logger.Info(string.Format("Creating object {0} {1}", kBObject.Name, generator.ObjectName));
			}
			else
			{
				UTFLogger.Logger.Info(string.Format("Updating object {0} {1}", kBObject.Name, generator.ObjectName));
			}
			return kBObject;
		}

		/// <summary>
		/// A null ObjectsToRemove list means there is nothing to do. Otherwise each object is
		/// removed and the list is cleared, so a later call does not try to delete the same objects
		/// again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToRemove == null)
			{
				return;
			}
			foreach (KBObject current in ((FormDesignerPart)part).ObjectsToRemove)
			{
				RemoveGeneratedObject(part, current);
			}
			((FormDesignerPart)part).ClearObjectsToRemove();
		}

		/// <summary>
		/// Each listed object gets this part's KBObject as its Parent and is saved on its own, one
		/// save per object. The list is then cleared so the objects are not reparented twice.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave == null)
			{
				return;
			}
			foreach (KBObject current in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
			{
				current.Parent = ((FormDesignerPart)part).KBObject;
				current.Save();
			}
			((FormDesignerPart)part).ClearObjectsToUpdateAfterSave();
		}

		/// <summary>
		/// Deletion runs in its own transaction. A GxException is caught and logged, and
		/// RemovePartsContent is used as a fallback instead of failing the whole save. Exceptions
		/// of other types still propagate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				KBObject.DeleteInIndividualTransaction((KBObject)objectToRemove);
				UTFLogger.Logger.Debug(string.Format("Removed object {0} {1}", ((KBObject)objectToRemove).Name, ((KBObject)objectToRemove).Guid.ToString()));
			}
			catch (GxException)
			{
				UTFLogger.Logger.Debug("Error not deleting part " + ((KBObject)objectToRemove).Guid.ToString());
				RemovePartsContent(part, objectToRemove);
			}
		}

		/// <summary>
		/// All out collections start as null. For an object that is neither a WebPanel nor an
		/// SDPanel they stay null, and lastGeneratedEvents stays null when it reaches
		/// UpdateInformationOfGeneratedItems. The variable list starts from the root node's last
		/// generated variables and is passed by ref, so the chosen path can replace it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			List<string> lastGeneratedVariables;
			List<string> lastGeneratedEvents;
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			lastGeneratedVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
			lastGeneratedEvents = null;
			if (((FormDesignerPart)part).KBObject is WebPanel)
			{
				OnSaveWebPanel(part, ref lastGeneratedVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastGeneratedEvents);
			}
			else if (((FormDesignerPart)part).KBObject is SDPanel)
			{
				OnSaveSDPanel(part, ref lastGeneratedVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastGeneratedEvents);
			}
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastGeneratedVariables, lastGeneratedEvents);
		}

		/// <summary>
		/// The order matters. Variables come first because their delete and same sets are inputs to
		/// GenerateEvents. Include parts and the content provider are set up before the events are
		/// built.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			((FormDesignerPart)part).PrepareIncludeParts();
			((FormDesignerPart)part).CallContentProviderCreate();
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			OutputMessages outputMessages = new OutputMessages();
			// When Validate succeeds the generated state is kept. On failure the include parts
			// prepared above are deleted, and the collected messages travel with the exception.
			if (((FormDesignerPart)part).KBObject.Validate(outputMessages))
			{
				return;
			}
			((FormDesignerPart)part).DeleteIncludeParts();
			throw new ValidationException(ResManager.GetExceptionMessage("E_SaveObject", ((FormDesignerPart)part).KBObject.Type.ToString()), outputMessages);
		}

		/// <summary>
		/// lastEvents starts from the root node's last generated events and is updated by ref
		/// inside the generator. The generator also receives the current events source and the
		/// part's _sameControls and _deleteControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> newCodeFragments;
			Generator.Generator.GenerateEvents(part, ((SourcePart)part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out newCodeFragments);
			// The dm delegate runs only when it is set. It sees only MethodCode fragments whose
			// MethodDefAttribute is present and marked UserMethod. Whatever the handler leaves in
			// args.Str_Source replaces that method's source.
			if (part.dm != null)
			{
				foreach (CodeFragment item in newCodeFragments)
				{
					if (item is MethodCode)
					{
						MethodCode methodCode = (MethodCode)(object)item;
						if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserMethod)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
							part.dm(part, args);
							methodCode.Source = args.Str_Source;
						}
					}
				}
			}
			// The whole events source is rebuilt from the fragments, one ToString line per
			// fragment, in order. The part is then invalidated so the new source takes effect.
			StringBuilder stringBuilder = new StringBuilder();
			foreach (CodeFragment item2 in newCodeFragments)
			{
				stringBuilder.AppendLine(((object)item2).ToString());
			}
			SourcePart part2 = ((SourcePart)part.KBObject.Parts.Get<EventsPart>());
			((SourcePart)part2).Source = stringBuilder.ToString();
			((KBObjectPart)part2).OnInvalidate();
		}

		/// <summary>
		/// There are four cases, keyed on the data provider name. If the name is null, any existing
		/// data provider function is removed from the rules. If the function is missing, it is
		/// added. If it names a different provider, the rules are rewritten with the new name. If
		/// the name already matches, nothing changes. SerializeRules(doFormat: true) runs only when
		/// the source actually changed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string name = formDesignerPart.GetDataProviderName();
			RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string rulesSource = rulesPart.Source;
			string objectType = formDesignerPart.KBObject.TypeDescriptor.Name;
			if (name == null)
			{
				if (GUIDataProviderHelper.HasDataProviderFunction(objectType, rulesSource))
				{
					rulesPart.Source = GUIDataProviderHelper.RemoveDataProviderFunction(objectType, rulesSource);
					rulesPart.SerializeRules(doFormat: true);
				}
				return;
			}
			if (!GUIDataProviderHelper.HasDataProviderFunction(objectType, rulesSource))
			{
				rulesPart.Source = GUIDataProviderHelper.GetDataProviderFunction(objectType, rulesSource, name);
				rulesPart.SerializeRules(doFormat: true);
				return;
			}
			if (GUIDataProviderHelper.GetCurrentDataProviderName(objectType, rulesSource) != name)
			{
				rulesPart.Source = GUIDataProviderHelper.GetObjectInitializationFunction(objectType, rulesSource, name);
				rulesPart.SerializeRules(doFormat: true);
			}
		}

		/// <summary>
		/// This thin wrapper passes lastVariables by ref to the web panel variable generator and
		/// returns the updated list, so callers can assign the result directly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		/// <summary>
		/// Layout is generated first, then the HTML properties, and rules last. Rules depend only
		/// on the data provider name, not on the layout output.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateWebForm(FormDesignerPart part)
		{
			part.GenerateLayout();
			part.GenerateHTMLDevStudioProperties();
			GenerateRules(part);
		}
	}
}
