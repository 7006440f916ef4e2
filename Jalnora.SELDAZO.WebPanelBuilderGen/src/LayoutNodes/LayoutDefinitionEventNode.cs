/*
 * Backs a designer node for one user event or subroutine of a web panel layout, keeping its type,
 * name and visibility as node properties. MethodType decides which of the two MethodDef attributes
 * GetMethod answers with a non-null value. It also decides which generated event
 * GetUserDefinedEventSource and GetLayoutEventName look up. GetFinalGenerationEventNamePattern
 * turns MethodName into the name pattern used at final generation.
 */
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using ControlMatchEvaluator = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlMatchEvaluator;
using MethodDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "{MethodName}", false)]
	[MethodDef("Subroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "{MethodName}", false)]
	[NodeDefinition("LayoutDefinitionEvent", true, "Event", InternalNameVisible = false, InternalNameDescription ="Name", CaptionProperties = "MethodName", Description = "Event")]
	public class LayoutDefinitionEventNode : BaseDesignerNode, IMethodsGenerator
	{
		// The designer creates nodes through this constructor (parent and designer part), as for the SD panel's layout nodes.
		public LayoutDefinitionEventNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Shows MethodName in the designer once it is set, and falls back to the base caption
		/// while it is empty or null.
		/// </summary>
		public override string InternalCaption
		{				
			get
			{
				if (!string.IsNullOrEmpty(this.MethodName))
				{
					return this.MethodName;
				}
				return base.InternalCaption;
			}
		}				
		[Description("Type")]
		[NodePropertyDefinition()]
		public MethodType_Enum MethodType
		{
			get
			{
				return base.GetPropertyValue<MethodType_Enum>("MethodType");
			}
			set
			{
				base.SetPropertyValue("MethodType", value);
			}
		}
		[Description("Name")]
		[NodePropertyDefinition(PersistValueUsedInGenerator = true)]
		public string MethodName
		{
			get
			{
				return base.GetPropertyValue<string>("MethodName");
			}
			set
			{
				base.SetPropertyValue("MethodName", value);
			}
		}
		[DefaultValue("User")]
		[Description("Visibility Type")]
		[NodePropertyDefinition(Values = "{User;Editor}")]
		public string MethodVisibilityType
		{
			get
			{
				return base.GetPropertyValue<string>("MethodVisibilityType");
			}
			set
			{
				base.SetPropertyValue("MethodVisibilityType", value);
			}
		}
		public MethodVisibilityType_Enum MethodVisibilityTypeEnum
		{
			get
			{
				// Enum.Parse throws if the stored text is null or not a member name, so
				// MethodVisibilityType must hold one of its listed values, "User" or "Editor".
				return (MethodVisibilityType_Enum)Enum.Parse(typeof(MethodVisibilityType_Enum), this.MethodVisibilityType);
			}
		}
		[DefaultValue(false)]
		[NodePropertyDefinition()]
		public bool IncludeOnlyIfGridElementsAreSelectable
		{
			get
			{
				return base.GetPropertyValue<bool>("IncludeOnlyIfGridElementsAreSelectable");
			}
			set
			{
				base.SetPropertyValue("IncludeOnlyIfGridElementsAreSelectable", value);
			}
		}
		/// <summary>
		/// Returns an empty string only for the definition whose InternalId matches MethodType, and
		/// null for the other one or any unknown id. A node of type Event therefore answers the
		/// "Event" definition and yields null for "Subroutine".
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string internalId;
			if ((internalId = method.InternalId) != null)
			{
				if (internalId == "Event")
				{
					if (this.MethodType == MethodType_Enum.Event)
					{
						return string.Empty;
					}
					return null;
				}
				else if (internalId == "Subroutine")
				{
					if (this.MethodType == MethodType_Enum.Subroutine)
					{
						return string.Empty;
					}
					return null;
				}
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
        /// <summary>
        /// A quoted name becomes a prefixed user event name; any other name has the references
        /// inside it renamed through the given maps.
        /// </summary>
        public string GetFinalGenerationEventNamePattern(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (this.MethodName.Contains("'"))
			{
				// The prefix follows the visibility, "'U_" for User and "'E_" for Editor. With
				// User visibility, MethodName "'Refresh'" yields "'U_{InternalName}_Refresh'",
				// with every quote in the name removed.
				StringBuilder stringBuilder = new StringBuilder((this.MethodVisibilityTypeEnum == MethodVisibilityType_Enum.User) ? "'U_" : "'E_");
				stringBuilder.Append("{InternalName}_");
				stringBuilder.AppendFormat("{0}'", this.MethodName.Replace("'", ""));
				return stringBuilder.ToString();
			}
			// Three passes run in order: words enclosed by non-word characters through
			// controlNameMap, then &Var followed by a listed web control property through
			// varAsControlNameMap, then bare &Var through variableNameMap. The property pass runs
			// before the bare-variable pass so the whole &Var.Property form is matched first.
			return Regex.Replace(Regex.Replace(Regex.Replace(this.MethodName, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator)), "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", LayoutDefinitionRootNode.webControlProperties) + ")\\W?", new MatchEvaluator(new ControlMatchEvaluator(varAsControlNameMap).Evaluator)), "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
		}
		public string GetUserDefinedEventSource()
		{
			// Parses the source of the object's Events part and maps each MethodDef to the code
			// already generated for it there.
			BaseCollection<CodeFragment> parsedEventLines = CodeFragment.GetParsedEventLines(base.FormDesignerPart.KBObject.Parts.Get<Artech.Genexus.Common.Parts.EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> eventsPartGeneratedEvents = base.GetEventsPartGeneratedEvents(parsedEventLines);
			MethodDefAttribute methodDefAttribute;
			// Any type other than Event is looked up as a subroutine.
			if (this.MethodType != MethodType_Enum.Event)
			{
				methodDefAttribute = eventsPartGeneratedEvents.Keys.FirstOrDefault((MethodDefAttribute def) => def.InternalId == "Subroutine");
			}
			else
			{
				methodDefAttribute = eventsPartGeneratedEvents.Keys.FirstOrDefault((MethodDefAttribute def) => def.InternalId == "Event");
			}
			// Null when the Events part holds no generated code for the chosen definition.
			if (methodDefAttribute != null)
			{
				return eventsPartGeneratedEvents[methodDefAttribute].Source;
			}
			return null;
		}
		/// <summary>
		/// Uses the same Event/Subroutine choice as GetUserDefinedEventSource, so both resolve the
		/// same definition id.
		/// </summary>
		internal string GetLayoutEventName()
		{
			if (this.MethodType != MethodType_Enum.Event)
			{
				return base.GetEventNameFromId("Subroutine");
			}
			return base.GetEventNameFromId("Event");
		}
		public override int GetHelpPageId()
		{
			return 20798;
		}
    }
}
