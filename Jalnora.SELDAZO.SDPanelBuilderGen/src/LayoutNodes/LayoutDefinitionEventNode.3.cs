/*
 * Designer node for one event or subroutine of a layout. MethodType picks which of the two
 * declared MethodDef entries applies. GetMethod, GetUserDefinedEventSource and GetLayoutEventName
 * all follow that same choice. GetFinalGenerationEventNamePattern builds the generated event name
 * from MethodName, using the visibility and the control and variable name maps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "{MethodName}", false)]
	[MethodDef("Subroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "{MethodName}", false)]
	[NodeDefinition("Event", true, "Event", InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "MethodName")]
	internal class LayoutDefinitionEventNode : BaseDesignerNode, IMethodsGenerator
	{
		public override string InternalCaption
		{
			// Falls back to the base caption when MethodName is null or empty.
			get { return !string.IsNullOrEmpty(MethodName) ? MethodName : base.InternalCaption; }
		}

		[NodePropertyDefinitionAttribute]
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

		[DefaultValue("User")]
		[NodePropertyDefinition(Values = "{User;Editor}")]
		public string MethodVisibilityType
		{
			get { return GetPropertyValue<string>("MethodVisibilityType"); }
			set { SetPropertyValue("MethodVisibilityType", value); }
		}

		public MethodVisibilityType_Enum MethodVisibilityTypeEnum
		{
			// Enum.Parse throws if MethodVisibilityType is null or not a member name of the enum.
			get { return (MethodVisibilityType_Enum)Enum.Parse(typeof(MethodVisibilityType_Enum), MethodVisibilityType); }
		}
		
		[DefaultValue(false)]
		[NodePropertyDefinition()]		
		public bool IncludeOnlyIfGridElementsAreSelectable
		{
			get { return GetPropertyValue<bool>("IncludeOnlyIfGridElementsAreSelectable"); }
			set { SetPropertyValue("IncludeOnlyIfGridElementsAreSelectable", value); }
		}

		/// <summary>
		/// Returns an empty string only for the MethodDef whose id matches MethodType, and null
		/// otherwise. For example, with MethodType Event, the "Subroutine" def gets null and the
		/// "Event" def gets "".
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;
			if (methodId == "Subroutine")
			{
				if (MethodType == MethodType_Enum.Subroutine) 
				{ 
					return string.Empty; 
				}
				return null;
			}

			if (methodId == "Event")
			{
				if (MethodType == MethodType_Enum.Event) 
				{ 
					return string.Empty; 
				}
				return null;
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
			// A quoted name becomes a prefixed pattern. For example, "'Tap'" with User visibility
			// gives "'U_{InternalName}_Tap'", and with Editor visibility gives
			// "'E_{InternalName}_Tap'".
			if (MethodName.Contains("'"))
			{
				var event_name = new StringBuilder();
				if (this.MethodVisibilityTypeEnum == MethodVisibilityType_Enum.User)
					event_name.Append("'U_");
				else
					event_name.Append("'E_");
					
				event_name.Append("{InternalName}_");
				event_name.AppendFormat("{0}'", MethodName.Replace("'", ""));
				
				return event_name.ToString();
			}
			
			// Unquoted names are rewritten in two passes: identifiers through controlNameMap, then
			// &-prefixed variables through variableNameMap. Each variable match also takes one
			// following non-word character, if present.
			string result = Regex.Replace(MethodName, @"([a-zA-Z][a-zA-Z_0-9]*)", new ControlMatchEvaluator(controlNameMap).Evaluator);
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			return result;
		}

		internal string GetUserDefinedEventSource()
		{
			// Parses the events part source and collects the already generated events, keyed by
			// their MethodDef.
			var parsedCode = CodeFragment.GetParsedEventLines((this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>()).Source);
			var userMethods = GetEventsPartGeneratedEvents(parsedCode);

			var userDefinedSubroutine = userMethods.Keys.FirstOrDefault(def => def.InternalId == "Subroutine");
			// A found subroutine is returned for any MethodType except Event. A found event is
			// returned only for Event, and null is returned when neither applies.
			if (userDefinedSubroutine != null && MethodType != MethodType_Enum.Event)
			{
				return userMethods[userDefinedSubroutine].Source;
			}

			var userDefinedEvent = userMethods.Keys.FirstOrDefault(def => def.InternalId == "Event");
			if (userDefinedEvent != null && MethodType == MethodType_Enum.Event)
			{
				return userMethods[userDefinedEvent].Source;
			}
			
			return null;
		}

		internal string GetLayoutEventName()
		{
			// Any MethodType other than Event resolves through the "Subroutine" id.
			if (MethodType == MethodType_Enum.Event)
				return GetEventNameFromId("Event");
			
			return GetEventNameFromId("Subroutine");
		}

		public override int GetHelpPageId()
		{
			// Fixed help topic identifier for this node type.
			return 20798;
		}

	}	
}
