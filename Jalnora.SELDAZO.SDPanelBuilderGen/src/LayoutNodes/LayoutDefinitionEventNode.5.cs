/*
 * Defines the designer node for one user event or subroutine of a layout definition, plus a second
 * node type whose only own member returns its help page id. The event node keeps its kind, name,
 * visibility and grid-selectability flag as node properties. GetMethod tells the generator which
 * of the two method definitions declared above the class applies to this node.
 * GetUserDefinedEventSource parses the object's events part and returns the code found under that
 * same definition, and GetFinalGenerationEventNamePattern rewrites the name for generated code.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The InternalIds "Subroutine" and "Event" declared here are matched as string literals in
	/// GetMethod and GetUserDefinedEventSource, so renaming one means changing those literals too.
	/// </summary>
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Subroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "{MethodName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "{MethodName}", false) ]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute( "Event", true, "LanviRa.Resources.Icons, Event", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="MethodName")]
	internal class LayoutDefinitionEventNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator
	{
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		public MethodType_Enum MethodType { get { return GetPropertyValue<MethodType_Enum>("MethodType"); } set { SetPropertyValue("MethodType", value); } }
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(PersistValueUsedInGenerator=true)]
		public string MethodName { get { return GetPropertyValue<string>("MethodName"); } set { SetPropertyValue("MethodName", value); } }
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Values="{User;Editor}")]
		[System.ComponentModel.DefaultValue("User")]
		public string MethodVisibilityType { get { return GetPropertyValue<string>("MethodVisibilityType"); } set { SetPropertyValue("MethodVisibilityType", value); } }
		public MethodVisibilityType_Enum MethodVisibilityTypeEnum 
		{ 
			// Enum.Parse is case-sensitive and throws for any text that is not a member name,
			// including null.
			get { return (MethodVisibilityType_Enum)Enum.Parse(typeof(MethodVisibilityType_Enum), MethodVisibilityType); } 
		}
	
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(false)]
		public bool IncludeOnlyIfGridElementsAreSelectable { get { return GetPropertyValue<bool>("IncludeOnlyIfGridElementsAreSelectable"); } set { SetPropertyValue("IncludeOnlyIfGridElementsAreSelectable", value); } }





		public override string InternalCaption 
		{
			get
			{
				// An empty or null name falls back to the base caption.
				if (!string.IsNullOrEmpty(MethodName)) 
					return MethodName;

				return base.InternalCaption;
			}
		}


		public override string GetMethod(MethodDefAttribute method)
		{
			// Exactly one known definition gets an empty string, the one matching MethodType; the
			// other known id and any unknown id get null.
			switch (method.InternalId)
			{
				case "Event":
					return (MethodType == MethodType_Enum.Event)? string.Empty : null;

				case "Subroutine":
					if (MethodType == MethodType_Enum.Subroutine)
					    return string.Empty;
					else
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

		internal string GetFinalGenerationEventNamePattern(Dictionary<string,string> controlNameMap, Dictionary<string,string> variableNameMap)
		{
			// A quoted name becomes a prefixed pattern, e.g. "'Refresh'" with User visibility
			// gives "'U_{InternalName}_Refresh'", and with Editor gives
			// "'E_{InternalName}_Refresh'". A null MethodName throws here.
			if (MethodName.Contains("'"))
			{
				StringBuilder sb = new StringBuilder( MethodVisibilityTypeEnum == MethodVisibilityType_Enum.User ? "'U_"  : "'E_" );
				sb.Append("{InternalName}_");
				sb.AppendFormat("{0}'", MethodName.Replace("'", ""));
				return sb.ToString();
			}
			// Every identifier-like word goes through the control map first. The letters after an
			// ampersand also match this pattern, so variable names are visited here as well as in
			// the second pass. That second pass covers &-prefixed words plus one following
			// non-word character, if any.
			string s2 = Regex.Replace(MethodName, "([a-zA-Z][a-zA-Z_0-9]*)", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
			return Regex.Replace(s2, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
		}

		internal string GetUserDefinedEventSource()
		{
			// The source comes from the events part of the KB object that owns this node's form
			// designer part. The base class groups the parsed lines by method definition.
			VirtualEventsPart eventsPart = this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>();
			BaseCollection<CodeFragment> lines = CodeFragment.GetParsedEventLines(eventsPart.Source);

			Dictionary<MethodDefAttribute, MethodCode> code;
			code = base.GetEventsPartGeneratedEvents(lines);
		
			MethodDefAttribute def = null;
			// The key is chosen from MethodType. Null is returned when the events part holds no
			// code for that definition.
			if (MethodType == MethodType_Enum.Event)
				 def = code.Keys.FirstOrDefault(delegate(MethodDefAttribute def2) { return def2.InternalId == "Event"; });			 
			else
				 def = code.Keys.FirstOrDefault(delegate(MethodDefAttribute def2) { return def2.InternalId == "Subroutine"; });

			if (def != null)
				return code[def].Source;

			return null;
		}

		internal string GetLayoutEventName()
		{
			// Any MethodType other than Event is treated as a subroutine here.
			if (this.MethodType != MethodType_Enum.Event)
				return GetEventNameFromId("Subroutine");
			else
				return GetEventNameFromId("Event");
		}
		public override int GetHelpPageId()
		{
			return 20798;
		}
	}

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Events", true, "LanviRa.Resources.Icons, Event", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name")]
	internal class LayoutDefinitionEventsNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode
	{
		public override int GetHelpPageId()
		{
			return 20789;
		}
	}
}
