using System;
using System.Collections.Generic;
using System.Text;

using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Settings element that stores the context variables of the pattern
    /// </summary>
    public class SettingsContextElement : BaseCollection<SettingsContextVariableElement>, ISettingsContext
    {
        protected string m_ElementName;

        /// <summary>
        /// Creates the context element for the settings object
        /// </summary>
        internal SettingsContextElement()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the settings element.
        /// </summary>
        private void Initialize()
        {
            m_ElementName = "<Unknown>";
            // Every added variable gets this collection's Parent, so Parent must be set before any
            // item is added.
            ItemAdded += Collection_ItemAdded;
        }

        internal string ElementName { get { return m_ElementName; } set { m_ElementName = value; } }

        /// <summary>
        /// Gets the parent settings object to which this object belongs to.
        /// </summary>
        public GarroTixSettings Parent { get; internal set; }

        /// <summary>
        /// Event fired when an element is added to the collection.
        /// </summary>
        /// <param name="sender">
        /// The collection.
        /// </param>
        /// <param name="e">
        /// Event args.
        /// </param>
        private void Collection_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<SettingsContextVariableElement> e)
        {
            // Adding a variable before Parent is set throws, which leaves the variable without a
            // settings parent.
            if (Parent == null)
                throw new PatternInstanceException("Parent of SettingsContextElement must be set before adding elements.");
            e.Data.Parent = Parent;
        }

        public override string ToString()
        {
            return "Context";
        }

        /// <summary>
        /// Each variable adds its own definition to the shared dictionary, in collection order.
        /// </summary>
        public void DefineVariables(IDictionary<string, string> varDefinitionList)
        {
            foreach (SettingsContextVariableElement currVariable in this)
                currVariable.DefineVariable(varDefinitionList);
        }

        public string LoadCode()
        {
            StringBuilder sb = new StringBuilder();
            AppendContextLoadCode(sb);
            return sb.ToString();
        }

        public void AppendContextLoadCode(StringBuilder sb)
        {
            // One line of load code per variable, in collection order; an empty collection
            // produces no text.
            foreach (SettingsContextVariableElement currVariable in this)
                sb.AppendLine(currVariable.LoadCode());
        }

        public SettingsContextVariableElement GetFirstContextVariable()
        {
            if(!this.IsEmpty())
                return this.FirstOf();
            return null;
        }

        /// <summary>
        /// Names match without regard to case. Returns null when the collection is empty; when no
        /// variable matches, the result depends on FirstThat.
        /// </summary>
        public SettingsContextVariableElement GetContextVariable(string name)
        {
            if (!this.IsEmpty())
                return this.FirstThat(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            return null;
        }
    }
}
