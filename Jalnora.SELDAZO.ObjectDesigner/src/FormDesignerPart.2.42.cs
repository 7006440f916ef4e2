/*
 * Static save steps for the designer part, which is passed as object and cast to FormDesignerPart
 * inside. UpdateObject picks a path by the type of the owning KBObject: for a web panel it
 * regenerates variables, rules, the web form and the events source in that order, then checks the
 * deleted variables. Either way it records the variables and events that were generated. Other
 * helpers create or update generated objects, reparent the ones listed for update, and delete the
 * ones listed for removal.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.Common.Source;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[GuidAttribute("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, Jalnora.Architecture.Common.Objects.IOptionalPart, ISource
	{
		/// <summary>
		/// Gets the object from the generator, which reports through isNew whether it was created
		/// or already existed. When setGuidToProperty is set, the object's key is written into the
		/// attribute of node named by GuidProperty, so that attribute must already exist on the
		/// XmlNode. The log line says "created" or "updated" to match isNew.
		/// </summary>
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			KBObject newObject = Generator.Generator.CreateNewObject(part, objectGenerator, out bool isNew);

			if (setGuidToProperty)
				((XmlNode)node).Attributes[((ObjectGenerator)objectGenerator).GuidProperty.ToString()].Value = newObject.Key.ToString();

			DebugHelper.WriteLine(newObject, CommonStrings.MainModule, "Generated object processed");
			if (isNew)
				DebugHelper.WriteLine(newObject, CommonStrings.MainModule, String.Format("Object {0} created for {1}", newObject.Name, ((ObjectGenerator)objectGenerator).NodeName));
			else
				DebugHelper.WriteLine(newObject, CommonStrings.MainModule, String.Format("Object {0} updated for {1}", newObject.Name, ((ObjectGenerator)objectGenerator).NodeName));
			return newObject;
		}

		/// <summary>
		/// Nothing happens when ObjectsToRemove is null. TryDeleteMasterParentSub runs only after
		/// every listed object has been handled.
		/// </summary>
		private static void RemoveGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				foreach (KBObject obj in ((FormDesignerPart)part).ObjectsToRemove)
				{
					RemoveGeneratedObject(part, obj);
				}

				TryDeleteMasterParentSub(part);
			}

		}

		/// <summary>
		/// Each object in ObjectsToUpdateAfterSave gets this part's KBObject as its parent before
		/// it is updated. The master parent sub is handled last, and nothing runs when the list is
		/// null.
		/// </summary>
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject obj in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
				{
					SetParent(obj, ((KBObjectPart)part).KBObject);
					Update(obj);
				}
				UpdateParentOfMasterParentSub(part);
			}
		}

		/// <summary>
		/// Only GxException is caught. In that case the failure is logged by Guid and
		/// RemoveInSpecification is used instead of the delete. Any other exception propagates to
		/// the caller.
		/// </summary>
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				Delete(objectToRemove);
				DebugHelper.WriteLine(((FormDesignerPart)part).KBObject, CommonStrings.MainModule, String.Format("Object {0}, {1} deleted", ((KBObject)objectToRemove).Name, ((KBObject)objectToRemove).Guid.ToString()));
			}
			catch (Jalnora.Common.Diagnostics.GxException)
			{
				DebugHelper.WriteLine(((FormDesignerPart)part).KBObject, CommonStrings.MainModule, String.Format("Object {0} could not be removed", ((KBObject)objectToRemove).Guid.ToString()));
				RemoveInSpecification(part, objectToRemove);
			}
		}

		/// <summary>
		/// Every out collection starts null. They stay null when the KBObject is neither a WebPanel
		/// nor an SDPanel, and UpdateInformationOfGeneratedItems then still runs with the root's
		/// last variables and null events.
		/// </summary>
		private static void UpdateObject(object part, out Jalnora.Common.Collections.BaseCollection<FormVariable> newVariables,
						out Jalnora.Common.Collections.BaseCollection<FormVariable> sameVariables,
						out Jalnora.Common.Collections.BaseCollection<FormVariable> deleteVariables,
						out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods,
						out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods,
						out Jalnora.Common.Collections.BaseCollection<ReplaceMethod> sameMethods)
		{
			List<string> lastVariables = null;
			List<string> lastEvents = null;

			// Variables
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;

			// Methods
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			// Seeded from the root node and passed by ref, so the chosen branch can replace it
			// with the newly generated list.
			lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
			lastEvents = null;

			if (((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (((FormDesignerPart)part).KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		/// <summary>
		/// Variables are generated first because their deleted and unchanged sets feed
		/// GenerateEvents. The deleted-variable check runs only after all parts have been
		/// rewritten, and any message it produces aborts the save with a ValidationException.
		/// </summary>
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out Jalnora.Common.Collections.BaseCollection<FormVariable> newVariables,
						out Jalnora.Common.Collections.BaseCollection<FormVariable> deleteVariables,
						out Jalnora.Common.Collections.BaseCollection<FormVariable> sameVariables,
						out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods,
						out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods,
						out Jalnora.Common.Collections.BaseCollection<ReplaceMethod> sameMethods,
						out List<string> lastEvents)
		{
			OutputMessages om = null;
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			GenerateRules((FormDesignerPart)part);
			GenerateWebForm((FormDesignerPart)part);
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			om = new OutputMessages();
			CheckDeletedVariables((FormDesignerPart)part, ref om);
			if (om.Count > 0)
				throw new ValidationException(((FormDesignerPart)part).KBObject.Description + CommonStrings.GxWebPanel, om);
		}

		public static void GenerateEvents(FormDesignerPart part,
										BaseCollection<FormVariable> deleteVariables,
										BaseCollection<FormVariable> sameVariables,
										out BaseCollection<MethodCode> newMethods,
										out BaseCollection<MethodCode> deleteMethods,
										out BaseCollection<ReplaceMethod> sameMethods,
										out List<string> lastEvents)
		{
			// Starts from the root's last generated events; the generator receives it by ref and
			// may replace it.
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> lastEventsCollection;

			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source,
															sameVariables,
															deleteVariables,
															part._sameControls,
															part._deleteControls,
															out newMethods,
															out deleteMethods,
															out sameMethods,
															ref lastEvents,
															out lastEventsCollection);
			// When the dm delegate is set, each MethodCode whose MethodDefAttribute is Private is
			// passed through it, and the delegate's Str_Source replaces that method's source.
			// Non-method fragments and non-private methods are left as they are.
			if (part.dm != null)
			{
				foreach (CodeFragment code in lastEventsCollection)
				{
					if (code is MethodCode)
					{
						MethodCode met = (MethodCode)code;

						if (met.MethodDefAttribute != null && met.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Private)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(met.Name, met.Source, met.Node, met.MethodDefAttribute);

							part.dm(part, args);

							met.Source = args.Str_Source;
						}
					}
				}
			}

			// The events source is rebuilt from the fragments in collection order, one ToString
			// per line. It is then assigned to the EventsPart and invalidated.
			StringBuilder sb = new StringBuilder();

			foreach (CodeFragment fragment in lastEventsCollection)
			{
				sb.AppendLine(fragment.ToString());
			}

			EventsPart part2 = part.KBObject.Parts.Get<EventsPart>();
			part2.Source = sb.ToString();
			part2.OnInvalidate();
		}

		/// <summary>
		/// EventsText and RulesText are read by reflection, so a missing EventsText property gives
		/// null and a missing RulesText gives "". For example, when both rule texts are "" and the
		/// events text lacks "Rules", the rules source is cleared. When the events text contains
		/// "Rules", the texts are merged.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			RulesPart rSource = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string eText = formDesignerPart.GetType().GetProperty("EventsText") == null ? null : (string)formDesignerPart.GetType().GetProperty("EventsText").GetValue(formDesignerPart, new object[] { });
			string rText = rSource.Text;
			string rMethodsText = null != (formDesignerPart.GetType().GetProperty("RulesText")) ? (string)formDesignerPart.GetType().GetProperty("RulesText").GetValue(formDesignerPart, new object[] { }) : "";
			if (rText == "" && rMethodsText == "" && eText == null)
			{
				rSource.Source = "";
				return;
			}
			else if (rText == "" && rMethodsText == "" && !eText.Contains("Rules"))
			{
				rSource.Source = "";
				return;
			}
			else if (rText == "" && rMethodsText == "")
			{
				rSource.Source = Generator.Generator.GetMergedRuleSource(rText, rMethodsText, eText, out bool isRepeatedIf);
				rSource.IsRepeatedIf = isRepeatedIf;
			}
			else if (KBSource.IsLanguageSourceCode(rText, rSource.Language.LanguageName))
			{
				rSource.Source = Generator.Generator.GetMergedRuleSource(rText, rMethodsText, eText, out bool isRepeatedIf);
				rSource.IsRepeatedIf = isRepeatedIf;
			}
		}

		/// <summary>
		/// Thin wrapper over the generator, which takes its out collections in the order new, same,
		/// delete. The possibly replaced list is returned to the caller.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables,
												out BaseCollection<FormVariable> newVariables,
												out BaseCollection<FormVariable> deleteVariables,
												out BaseCollection<FormVariable> sameVariables)
		{
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		/// <summary>
		/// All three branches do the same work, so the result does not depend on the object type.
		/// The layout is cleared and then rebuilt from RootElement.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			if (part.KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				part._layout.CleanForm();
				part._layout.BuildForm(part.RootElement);
			}
			else if (part.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
			{
				part._layout.CleanForm();
				part._layout.BuildForm(part.RootElement);
			}
			else
			{
				part._layout.CleanForm();
				part._layout.BuildForm(part.RootElement);
			}
		}
	}
}
