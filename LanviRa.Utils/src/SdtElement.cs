namespace LanviRa.Utils
{
    public partial class SdtElement
    {
        /// <summary>
        /// Name of this element
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Parent element
        /// </summary>
        internal readonly SdtStructure Parent;

        /// <summary>
        /// Original variable definition
        /// </summary>
        public readonly VariableDefinition Definition;

        /// <summary>
        /// Root element of this structure (SDT where this element belongs)
        /// </summary>
        protected SdtRoot Root
        {
            get
            {
                // The search starts at this element, so a root returns itself.
                for (SdtElement current = this; current != null; current = current.Parent)
                {
                    if (current is SdtRoot root)
                        return root;
                }
                // Reached only when no SdtRoot is found in the parent chain.
                return null;
            }
        }

        /// <summary>
        /// Build a full qualified name (with its Parent name)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetQualifiedName(string name) => $"{name}.{Name}";

        /// <summary>
        /// Build a full qualified name (with its Parent name
        /// </summary>
        /// <param name="variable"></param>
        /// <returns></returns>
        public string GetQualifiedName(VariableDefinition variable) => GetQualifiedName(variable.NameNoAmp);

        /// <summary>
        /// Used for top-level elements, whose Parent stays null.
        /// </summary>
        protected SdtElement(string name)
        {
            Name = name;
            
        }

        protected SdtElement(SdtStructure parent, string name)
            : this(name)
        {
            Parent = parent;
        }

        internal SdtElement(SdtStructure parent, VariableDefinition definition)
            : this(parent, definition.NameNoAmp)
        {
            Definition = definition;
        }

        /// <summary>
        /// Structures override this; plain elements take the type from Definition.
        /// </summary>
        public virtual string DataType { get { return Definition.Datatype; }  }

        public override string ToString()
            => $"{Name}: {DataType}";
    }
}
