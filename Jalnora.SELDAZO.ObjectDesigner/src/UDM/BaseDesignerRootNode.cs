/*
 * Root designer nodes keep three hidden, read-only string properties that record the variables,
 * events and controls from the last generation. GeneratePropertiesDefinitions appends their
 * definitions to the base set. Each getter and setter pair turns a List<string> into one
 * comma-joined string held in Attributes and splits it back. The setters write silently, and the
 * getters hand back a new list on each call, so changing a returned list does not change the
 * stored value.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public abstract class BaseDesignerRootNode : BaseDesignerNode
	{
        /// <summary>
        /// This constructor passes a null parent to the base node, while the other one lets a root
        /// node be built under a given parent.
        /// </summary>
        public BaseDesignerRootNode(FormDesignerPart formDesignerPart)
			:
			base(null, formDesignerPart)
		{}

		public BaseDesignerRootNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			:
			base(parent, formDesignerPart)
		{}

        #region Support properties for root nodes

        /// <summary>
        /// These names are the keys of hidden, read-only string properties that hold comma-joined
        /// lists.
        /// </summary>
        internal static class SupportProperties
        {
            internal const string LastGeneratedVariables = "LastGeneratedVariables";
            internal const string LastGeneratedEvents = "LastGeneratedEvents";
            internal const string LastGeneratedControls = "LastGeneratedControls";
        }

        public override PropDefinitionCollection GeneratePropertiesDefinitions()
        {
            // The base definitions are built first, so the three support properties come after
            // whatever the base node defines.
            PropDefinitionCollection properties = base.GeneratePropertiesDefinitions();

            PropDefinition lastGeneratedVariables = new PropDefinition(SupportProperties.LastGeneratedVariables, typeof(string));
            // They are hidden and read-only so users cannot edit them in the property grid, while
            // SilentSetPropertyValue can still write them.
            lastGeneratedVariables.Resolvers.Add(new VisibleResolver(false));
            lastGeneratedVariables.Resolvers.Add(new Artech.Common.Properties.Resolvers.ReadOnlyResolver(true));
            properties.Add(lastGeneratedVariables);

            PropDefinition lastGeneratedEvents = new PropDefinition(SupportProperties.LastGeneratedEvents, typeof(string));
            lastGeneratedEvents.Resolvers.Add(new VisibleResolver(false));
            lastGeneratedEvents.Resolvers.Add(new Artech.Common.Properties.Resolvers.ReadOnlyResolver(true));
            properties.Add(lastGeneratedEvents);

            PropDefinition lastGeneratedControls = new PropDefinition(SupportProperties.LastGeneratedControls, typeof(string));
            lastGeneratedControls.Resolvers.Add(new VisibleResolver(false));
            lastGeneratedControls.Resolvers.Add(new Artech.Common.Properties.Resolvers.ReadOnlyResolver(true));
            properties.Add(lastGeneratedControls);

            return properties;
        }

        /// <summary>
        /// Join and split round-trip a list: ["A","B"] is stored as "A,B" and read back as
        /// ["A","B"]. An empty list is stored as an empty string and reads back as an empty list.
        /// </summary>
        public List<string> LastGeneratedVariables()
        {
            // Null or empty gives an empty list, not a list with one empty entry as Split would
            // return; an item that itself holds a comma would come back split.
            string lastGeneratedVariables = this.Attributes.GetPropertyValue<string>(SupportProperties.LastGeneratedVariables);
            if (!string.IsNullOrEmpty(lastGeneratedVariables))
                return new List<string>(lastGeneratedVariables.Split(','));
            return new List<string>();
        }

        internal void SetLastGeneratedVariables(List<string> lastVariables)
        {
            // The set is silent, so recording what was generated does not raise change
            // notifications for the node.
            Attributes.SilentSetPropertyValue(SupportProperties.LastGeneratedVariables, string.Join(",", lastVariables.ToArray()));
        }

        /// <summary>
        /// This follows the same split rule as LastGeneratedVariables, so "E1,E2" gives two events.
        /// </summary>
        public List<string> LastGeneratedEvents()
        {
            string lastGeneratedEvents = this.Attributes.GetPropertyValue<string>(SupportProperties.LastGeneratedEvents);
            if (!string.IsNullOrEmpty(lastGeneratedEvents))
                return new List<string>(lastGeneratedEvents.Split(','));
            return new List<string>();
        }

        /// <summary>
        /// A null list throws on ToArray before anything is stored.
        /// </summary>
        internal void SetLastGeneratedEvents(List<string> lastEvents)
        {
            Attributes.SilentSetPropertyValue(SupportProperties.LastGeneratedEvents, string.Join(",", lastEvents.ToArray()));
        }

        /// <summary>
        /// Unlike the other two getters, this one is internal, so only this assembly reads the last
        /// generated controls.
        /// </summary>
        internal List<string> LastGeneratedControls()
        {
            string lastGeneratedEvents = this.Attributes.GetPropertyValue<string>(SupportProperties.LastGeneratedControls);
            if (!string.IsNullOrEmpty(lastGeneratedEvents))
                return new List<string>(lastGeneratedEvents.Split(','));
            return new List<string>();
        }

        /// <summary>
        /// Despite its parameter name, this list holds control names, and it is stored under the
        /// controls key.
        /// </summary>
        internal void SetLastGeneratedControls(List<string> lastEvents)
        {
            Attributes.SilentSetPropertyValue(SupportProperties.LastGeneratedControls, string.Join(",", lastEvents.ToArray()));
        }

        #endregion // Support properties for root nodes
    }
}
