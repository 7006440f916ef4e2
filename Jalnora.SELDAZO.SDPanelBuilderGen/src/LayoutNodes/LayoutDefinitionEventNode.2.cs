/*
 * Models one layout event or subroutine as a designer node, with the kind chosen by the MethodType
 * property. Every node property is read and written by name through GetPropertyValue and
 * SetPropertyValue. GetMethod reports only the method definition that matches the current
 * MethodType. The generation helpers build the event-name pattern, pull the user's code from the
 * virtual events part and resolve the layout event name. Each of them chooses between "Event" and
 * "Subroutine" by MethodType.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Event", true, "Event", InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "MethodName"),
		MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "{MethodName}"),
		MethodDef("Subroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "{MethodName}")]
	internal class LayoutDefinitionEventNode : BaseDesignerNode, IMethodsGenerator
	{
		public override string InternalCaption { get { return string.IsNullOrEmpty(this.MethodName) ? base.InternalCaption : this.MethodName; } }

		[NodePropertyDefinition]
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

		[NodePropertyDefinition(Values = "{User;Editor}"), System.ComponentModel.DefaultValue("User")]
		public string MethodVisibilityType
		{
			get
			{
				return GetPropertyValue<string>("MethodVisibilityType");
			}
			set
			{
				SetPropertyValue("MethodVisibilityType", value);
			}
		}

		public MethodVisibilityType_Enum MethodVisibilityTypeEnum
		{
			get
			{
				// Parses the stored text by member name, so "Editor" becomes
				// MethodVisibilityType_Enum.Editor. Enum.Parse throws on null or on a name that is
				// not in the enum.
				return (MethodVisibilityType_Enum)System.Enum.Parse(typeof(MethodVisibilityType_Enum), this.MethodVisibilityType);
			}
		}

		[NodePropertyDefinition, System.ComponentModel.DefaultValue(false)]
		public bool IncludeOnlyIfGridElementsAreSelectable
		{
			get
			{
				return GetPropertyValue<bool>("IncludeOnlyIfGridElementsAreSelectable");
			}
			set
			{
				SetPropertyValue("IncludeOnlyIfGridElementsAreSelectable", value);
			}
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			string name = (string)method.InternalId;
			// Returns an empty body for the definition that matches MethodType and null for the
			// other one. For example, MethodType Subroutine with InternalId "Event" hits the break
			// and returns null.
			switch (MethodType)
			{
				case MethodType_Enum.Event:
					if (name == "Event")
					{
						return string.Empty;
					}
					break;
				case MethodType_Enum.Subroutine:
					if (name == "Subroutine")
					{
						return string.Empty;
					}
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
			// A name containing an apostrophe yields a literal pattern: a visibility prefix, the
			// {InternalName} placeholder, then the name with every apostrophe removed. For
			// example, User visibility and 'Refresh' give 'U_{InternalName}_Refresh'.
			if (this.MethodName.Contains("'"))
			{
				StringBuilder sb = new StringBuilder(this.MethodVisibilityTypeEnum == MethodVisibilityType_Enum.User ? "'U_" : "'E_");
				sb.Append("{InternalName}_");
				sb.AppendFormat("{0}'", this.MethodName.Replace("'", ""));
				return sb.ToString();
			}
			else
			{
				// The inner pass rewrites identifiers through controlNameMap, then the outer pass
				// rewrites &-prefixed tokens, plus one following non-word character, through
				// variableNameMap. The first pass also sees the letters after each &, so a
				// variable name that appears in controlNameMap is changed before the second pass.
				return Regex.Replace(
					Regex.Replace(this.MethodName, @"([a-zA-Z][a-zA-Z_0-9]*)",
						new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator)),
					@"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
					new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator)
				);
			}
		}

		internal string GetUserDefinedEventSource()
		{
			// The base class groups the parsed fragments of the virtual events source by method
			// definition.
			BaseCollection<CodeFragment> codeFragments = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);

			Dictionary<MethodDefAttribute, MethodCode> methods = base.GetEventsPartGeneratedEvents(codeFragments);

			// Returns the source of the definition that matches MethodType, or null when no code
			// was generated for it.
			if (this.MethodType == MethodType_Enum.Event)
			{
				MethodDefAttribute method = methods.Keys.FirstOrDefault(def => (string)def.InternalId == "Event");
				if (method != null)
				{
					return methods[method].Source;
				}
			}
			else
			{
				MethodDefAttribute method = methods.Keys.FirstOrDefault(def => (string)def.InternalId == "Subroutine");
				if (method != null)
				{
					return methods[method].Source;
				}
			}


			return null;
		}

		internal string GetLayoutEventName()
		{
			return this.MethodType == MethodType_Enum.Event ? base.GetEventNameFromId("Event") : base.GetEventNameFromId("Subroutine");
		}

		public override int GetHelpPageId()
		{
			return 20798;
		}
	}
}
