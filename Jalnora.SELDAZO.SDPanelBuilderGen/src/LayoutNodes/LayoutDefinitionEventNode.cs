/*
 * Represents one user event or subroutine in a layout definition. Its MethodType selects between
 * the Event and Subroutine method definitions declared on the class. The source and name lookups
 * fall back to Subroutine for any type other than Event. MethodName is also rewritten into a
 * generation pattern, either directly when it is quoted or through control and variable name maps.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using ControlMatchEvaluator = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlMatchEvaluator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.WorkWithDevices.Parts;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Linq;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[MethodDef("Subroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "{MethodName}", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "{MethodName}", false)]

	[NodeDefinition("Event", true, "Event", InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "MethodName")]
	class LayoutDefinitionEventNode : BaseDesignerNode, IMethodsGenerator
	{

		public LayoutDefinitionEventNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(MethodName))
					return MethodName;
				return base.InternalCaption;
			}
		}
		
		[NodePropertyDefinition()]
		public MethodType_Enum MethodType
		{
			get { return GetPropertyValue<MethodType_Enum>("MethodType"); }
			set { SetPropertyValue("MethodType", value); }
		}

		[NodePropertyDefinition(PersistValueUsedInGenerator = true)]
		public string MethodName
		{
			get { return GetPropertyValue<string>("MethodName"); }
			set { SetPropertyValue("MethodName", value); }
		}

		[NodePropertyDefinition(Values = "{User;Editor}")]
		[DefaultValue("User")]	 
		public string MethodVisibilityType
		{
			get { return GetPropertyValue<string>("MethodVisibilityType"); }
			set { SetPropertyValue("MethodVisibilityType", value); }
		}

		/// <summary>
		/// Parses the stored string (User or Editor, default User) into the enum. Enum.Parse throws
		/// if the string is null or names no member.
		/// </summary>
		public MethodVisibilityType_Enum MethodVisibilityTypeEnum
		{
			get
			{
				return (MethodVisibilityType_Enum)Enum.Parse(typeof(MethodVisibilityType_Enum), this.MethodVisibilityType);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue(false)]	
		public bool IncludeOnlyIfGridElementsAreSelectable
		{
			get { return GetPropertyValue<bool>("IncludeOnlyIfGridElementsAreSelectable"); }
			set { SetPropertyValue("IncludeOnlyIfGridElementsAreSelectable", value); }
		}

		/// <summary>
		/// Returns an empty string only when the requested definition's id matches MethodType, and
		/// null otherwise. For example, with MethodType Subroutine the Subroutine definition yields
		/// "" and the Event definition yields null.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case EventsId.Event:
					if (MethodType == MethodType_Enum.Event)
						return string.Empty;
					break;
				case EventsId.Subroutine:
					if (MethodType == MethodType_Enum.Subroutine)
						return string.Empty;
					break;
			}
			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		internal string GetFinalGenerationEventNamePattern(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// When MethodName contains an apostrophe, the maps are ignored and a quoted pattern is
			// built. MethodName 'Refresh' with User visibility gives 'U_{InternalName}_Refresh',
			// and with Editor gives 'E_{InternalName}_Refresh'. MethodName must not be null, since
			// Contains is called on it.
			if (MethodName.Contains("'"))
			{
				StringBuilder sb = new StringBuilder(
					MethodVisibilityTypeEnum == MethodVisibilityType_Enum.User ?
					"'U_" :
					"'E_");
				sb.Append("{InternalName}_");
				sb.AppendFormat("{0}'", MethodName.Replace("'", ""));

				return sb.ToString();
			}
			// Otherwise two passes run in order. First every identifier goes to an evaluator over
			// the control map. Then each &-prefixed identifier in that result, with one following
			// non-word character if present, goes to an evaluator over the variable map.
			string controlsRenamed = Regex.Replace(MethodName, "([a-zA-Z][a-zA-Z_0-9]*)", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
			return Regex.Replace(controlsRenamed, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
		}

		internal string GetUserDefinedEventSource()
		{
			// Parses the KB object's virtual events source into fragments and passes them to
			// GetEventsPartGeneratedEvents, which returns generated code keyed by method
			// definition.
			List<CodeFragment> conditions = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);

			Dictionary<MethodDefAttribute, MethodCode> events = GetEventsPartGeneratedEvents(conditions);
			MethodDefAttribute eventDef;

			// Any MethodType other than Event looks up the Subroutine definition; if no matching
			// key is found the method returns null.
			if (MethodType == MethodType_Enum.Event)
				eventDef = events.Keys.FirstOrDefault(def => def.InternalId == EventsId.Event);
			else
				eventDef = events.Keys.FirstOrDefault(def => def.InternalId == EventsId.Subroutine);

			if (eventDef != null)
				return events[eventDef].Source;

			return null;
		}

		internal string GetLayoutEventName()
		{
			if (MethodType != MethodType_Enum.Event)
				return GetEventNameFromId(EventsId.Subroutine);
			return GetEventNameFromId(EventsId.Event);
		}

		public override int GetHelpPageId()
		{
			return 20798;
		}

		public static class EventsId
		{
			public const string Event = "Event";
			public const string Subroutine = "Subroutine";
		}

	}
}
