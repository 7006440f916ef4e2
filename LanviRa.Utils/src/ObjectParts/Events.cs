/*
 * Emits event blocks into the inherited source. Event writes a blank line, passes an 'event'
 * header to Command and raises the indentation. EndEvent lowers it and writes endevent, so the two
 * must be paired. The variable and global overloads only build the name, e.g. a variable named
 * Grid with event Refresh gives 'event Grid.Refresh'.
 */
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using System;
using System.Linq;

namespace LanviRa.Utils.ObjectParts
{
    public class Events : SourceBase
    {
        public Events() : base () { }
        public Events(string initialContent) : base (initialContent) { }

        public void Event(VariableDefinition Variable, string eventName)
        {
            this.Event(Variable.Name + "." + eventName);
        }

        public void Event(string eventName)
        {
            this.NewLine();
            this.Command("event " + eventName);
            this.Indent();
        }

        public void EndEvent()
        {
            // Outdent comes first so that endevent lines up with its event header rather than with
            // the block body.
            this.Outdent();
            this.Command("endevent");
        }

        public void StartGlobalEvent(string EventName)
        {
            this.Event(String.Format("GlobalEvent.{0}", EventName));
        }

        public void Load()
        {
            this.Command("load");
        }

        public void Refresh()
        {
            this.Command("refresh");
        }

        /// <summary>
        /// Writes ControlName.property = expression as one line at the current indentation, with no
        /// terminator appended.
        /// </summary>
        public void AssignControlProperty(string ControlName, string property, string expression)
        {
            Tabs();
            this.Source.Append(ControlName);
            this.Source.Append(".");
            this.Source.Append(property);
            this.Source.Append(" = ");
            this.Source.Append(expression);
            this.NewLine();
        }
    }
}
