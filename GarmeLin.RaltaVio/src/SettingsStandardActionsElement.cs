// The prompt settings' standard actions (RaltaVioSettings.StandardActions),
// in the form of the other settings elements (RaltaVioSettings.Objects.cs) with the children that
// SettingsChildren.StandardActions names, each a SettingsActionElement (element type "Action").
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
    /// <summary>
    /// Defines SettingsStandardActionsElement class (Name = StandardActions)
    /// </summary>
    public class SettingsStandardActionsElement : IRaltaVioSettingsElement
    {
        public SettingsStandardActionsElement() { Initialize(); }

        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_Insert = new SettingsActionElement();
            m_Insert.Parent = this;
            m_Refresh = new SettingsActionElement();
            m_Refresh.Parent = this;
            m_Cancel = new SettingsActionElement();
            m_Cancel.Parent = this;
        }

        public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }

        public RaltaVioSettings Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return this.Parent; } }

        internal string ElementName { get { return m_ElementName; } }

        public SettingsActionElement Insert
        {
            get { return m_Insert; }
            set { if (value == null) throw new ArgumentNullException("value"); m_Insert = value; m_Insert.Parent = this; }
        }

        public SettingsActionElement Refresh
        {
            get { return m_Refresh; }
            set { if (value == null) throw new ArgumentNullException("value"); m_Refresh = value; m_Refresh.Parent = this; }
        }

        public SettingsActionElement Cancel
        {
            get { return m_Cancel; }
            set { if (value == null) throw new ArgumentNullException("value"); m_Cancel = value; m_Cancel.Parent = this; }
        }

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            this.InternalPath = element.InternalPath;
            if (element.Type != "StandardActions")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    this.GetType().FullName, "StandardActions"));

            this.Initialize();
            m_ElementName = element.Name;

            // A child is matched by name; the others are ignored.
            foreach (PatternInstanceElement child in element.Children)
            {
                SettingsActionElement action = new SettingsActionElement();
                switch (child.Name)
                {
                    case "Insert":
                        action.LoadFrom(child);
                        this.Insert = action;
                        break;
                    case "Refresh":
                        action.LoadFrom(child);
                        this.Refresh = action;
                        break;
                    case "Cancel":
                        action.LoadFrom(child);
                        this.Cancel = action;
                        break;
                }
            }
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "StandardActions")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                    this.GetType().FullName, "StandardActions"));

            element.Initialize();
            if (m_Insert != null)
                m_Insert.SaveTo(element.Children["Insert"]);
            if (m_Refresh != null)
                m_Refresh.SaveTo(element.Children["Refresh"]);
            if (m_Cancel != null)
                m_Cancel.SaveTo(element.Children["Cancel"]);
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        public SettingsStandardActionsElement Clone()
        {
            SettingsStandardActionsElement cloned = new SettingsStandardActionsElement();
            cloned.Insert = this.Insert.Clone();
            cloned.Refresh = this.Refresh.Clone();
            cloned.Cancel = this.Cancel.Clone();
            return cloned;
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return this.Clone(); }

        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;
            string name;
            int position;
            RaltaVioSettings.ParseChildPath(path[0], out name, out position);
            path.RemoveAt(0);
            switch (name)
            {
                case "Insert":
                    return Insert != null ? Insert.GetElement(path) : null;
                case "Refresh":
                    return Refresh != null ? Refresh.GetElement(path) : null;
                case "Cancel":
                    return Cancel != null ? Cancel.GetElement(path) : null;
            }
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
        }

        public override string ToString()
        {
            return "Standard Actions";
        }

        private SettingsActionElement m_Insert;
        private SettingsActionElement m_Refresh;
        private SettingsActionElement m_Cancel;
        private RaltaVioSettings m_Parent;
        protected string m_ElementName;
        private string m_InternalPath;
    }
}
