/*
 * Models one event or subroutine on a layout definition, storing its name, kind, visibility and a
 * selectability flag as node properties. The class attributes declare two method definitions,
 * Subroutine and Event. MethodType decides which one applies: GetMethod, GetUserDefinedEventSource
 * and GetLayoutEventName each choose the definition whose InternalId matches it.
 * GetFinalGenerationEventNamePattern turns MethodName into a name pattern, using a visibility
 * prefix for quoted names or the control and variable name maps otherwise.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using GarmeLin.WorkWithDevices.Parts;

    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using ConstDesigner = LanviRa.Resources;

    [NodeDefinitionAttribute("Event", true, "LanviRa.Resources.Icons, Event", typeof(ConstDesigner.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "MethodName"),
     MethodDefAttribute("Subroutine", MethodType_Enum.Work, MethodVisibilityType_Enum.User, "{MethodName}", false),
     MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "{MethodName}", false)]
    internal class LayoutDefinitionEventNode : BaseDesignerNode, IMethodsGenerator
    {
        #region PROPERTIES
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when MethodName is null or empty.
                if (!String.IsNullOrEmpty(this.MethodName))
                    return this.MethodName;

                return base.InternalCaption;
            }
        }

        [NodePropertyDefinition]
        public MethodType_Enum MethodType
        {
            get
            {
                return GetPropertyValue<MethodType_Enum>("MethodType");
            }
            set
            {
                this.SetPropertyValue("MethodType", value);
            }
        }
        
        [NodePropertyDefinition(PersistValueUsedInGenerator=true)]
        public string MethodName
        {
            get
            {
                return GetPropertyValue<string>("MethodName");
            }
            set
            {
                this.SetPropertyValue("MethodName", value);
            }
        }

        [System.ComponentModel.DefaultValue("User"),
         NodePropertyDefinition(Values = "{User;Editor}")]
        public string MethodVisibilityType
        {
            get
            {
                return GetPropertyValue<string>("MethodVisibilityType");
            }
            set
            {
                this.SetPropertyValue("MethodVisibilityType", value);
            }
        }

        public MethodVisibilityType_Enum MethodVisibilityTypeEnum
        {
            // Enum.Parse throws if MethodVisibilityType is null or is not a member name of
            // MethodVisibilityType_Enum, so the stored text must match a name such as User
            // exactly.
            get { return (MethodVisibilityType_Enum)Enum.Parse(typeof(MethodVisibilityType_Enum), MethodVisibilityType); }
        }

        [NodePropertyDefinition,
         System.ComponentModel.DefaultValue(false)]
        public bool IncludeOnlyIfGridElementsAreSelectable
        {
            get
            {
                return GetPropertyValue<bool>("IncludeOnlyIfGridElementsAreSelectable");
            }
            set
            {
                this.SetPropertyValue("IncludeOnlyIfGridElementsAreSelectable", value);
            }
        }
        #endregion

        #region IMethodsGenerator Members

        public override string GetMethod(MethodDefAttribute method)
        {
            string methodType = method.InternalId;

            // Yields an empty string only when the requested definition matches this node's
            // MethodType, meaning Event with Event or Subroutine with Work; every other
            // combination, including unknown ids, falls through to null.
            switch (methodType)
            {
                case "Event":
                    if (this.MethodType == MethodType_Enum.Event)
                        return string.Empty;
                    break;
                case "Subroutine":
                    if (this.MethodType == MethodType_Enum.Work)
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

        #endregion

        internal string GetFinalGenerationEventNamePattern(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            // A name containing an apostrophe is treated as quoted: all apostrophes are stripped
            // and the rest is wrapped with a visibility prefix and the {InternalName} placeholder,
            // so 'Refresh' with User visibility becomes 'U_{InternalName}_Refresh' and any other
            // visibility gets 'E_'.
            if (this.MethodName.Contains("'"))
            {
                StringBuilder sb = new StringBuilder(this.MethodVisibilityTypeEnum == MethodVisibilityType_Enum.User ? "'U_" : "'E_");
                sb.Append("{InternalName}_");
                sb.AppendFormat("{0}'", this.MethodName.Replace("'", ""));
                return sb.ToString();
            }

            // Each identifier-shaped token of the name goes to an evaluator built over
            // controlNameMap; the ampersand is outside this pattern, so the word after an & is
            // matched here too.
            string strMapEvent = System.Text.RegularExpressions.Regex.Replace(this.MethodName, "([a-zA-Z][a-zA-Z_0-9]*)", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
            // A second pass over the mapped text handles &-prefixed variables with
            // variableNameMap, and each match also takes one optional following non-word
            // character.
            return System.Text.RegularExpressions.Regex.Replace(strMapEvent, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
        }

        internal string GetUserDefinedEventSource()
        {
            string eventSource = null;

            // Parses the owning object's events part source into event lines, which the base class
            // then searches for generated events.
            var parsedCode = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);

            Dictionary<MethodDefAttribute, MethodCode> generatedEvents = base.GetEventsPartGeneratedEvents(parsedCode);

            MethodDefAttribute userDefinedEvent;
            // Any MethodType other than Event, not only Work, looks up the Subroutine definition.
            if (this.MethodType != MethodType_Enum.Event)
            {
                userDefinedEvent = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == "Subroutine");
            }
            else
            {
                userDefinedEvent = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == "Event");
            }

            // Stays null when no generated event matches the chosen definition.
            if (userDefinedEvent != null)
            {
                eventSource = generatedEvents[userDefinedEvent].Source;
            }
            
            return eventSource;
        }

        internal string GetLayoutEventName()
        {
            // Uses the same MethodType split as GetUserDefinedEventSource, so both resolve the
            // same definition.
            return this.MethodType != MethodType_Enum.Event ? GetEventNameFromId("Subroutine") : GetEventNameFromId("Event");
        }

        public override int GetHelpPageId()
        {
            return 20798;
        }
    }
}
