/*
 * Regenerates the variables and events of a WebPanel or SDPanel from the designer part.
 * UpdateObject reads the variable names recorded by the previous generation from the root node and
 * dispatches on the object kind to a save routine. That routine fills the new, same and deleted
 * collections, and UpdateObject then stores the resulting name lists back on the part.
 * GenerateEvents runs the generator over the events part source and writes the returned fragments
 * back into it. GenerateVariables wraps the web panel variable generator.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Parts = Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private static void UpdateObject(FormDesignerPart part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			// Every out parameter starts as null because only WebPanel and SDPanel objects are
			// dispatched below. For any other object kind, all collections and lastEvents stay
			// null.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			// Passed by ref so the save routine can replace this list before it is stored again.
			List<string> lastVariables = ((BaseDesignerRootNode)part.RootElement).LastGeneratedVariables();
			List<string> lastEvents = null;
			if (part.KBObject is WebPanel)
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			else if (part.KBObject is SDPanel)
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			// Runs even when neither save routine ran, in which case lastEvents is null.
			part.UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Starts as the events recorded by the previous run; the generator updates it by ref.
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> deleteFragments;
			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<Parts.EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out deleteFragments);
			if (part.dm != null)
			{
				foreach (CodeFragment fragment in deleteFragments)
				{
					if (fragment is MethodCode)
					{
						MethodCode mc = (MethodCode)fragment;
						// Only MethodCode fragments with a UserMethod visibility attribute are
						// passed to dm. The Str_Source value from the args then replaces the
						// fragment's source.
						if (mc.MethodDefAttribute != null && mc.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserMethod)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(mc.Name, mc.Source, mc.Node, mc.MethodDefAttribute);
							part.dm(part, args);
							mc.Source = args.Str_Source;
						}
					}
				}
			}
			// The events part source is rebuilt entirely from deleteFragments, one fragment per
			// line, replacing its earlier text.
			StringBuilder sb = new StringBuilder();
			foreach (CodeFragment fragment in deleteFragments)
				sb.AppendLine(fragment.ToString());

			Parts.EventsPart eventsPart = part.KBObject.Parts.Get<Parts.EventsPart>();
			eventsPart.Source = sb.ToString();
			eventsPart.OnInvalidate();
		}

		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// lastVariables is updated by ref and returned, so the caller receives the generator's
			// list.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}
	}
}
