namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// This class has all the string constants for GX properties used for dynamically 
    /// changing attributes/variables properties (via the Property Get/Set, SetValue()/GetValue() methods).
    /// For example: not all attributes/varaiables have the "readonly" property, because they need to 
    /// belong to a specific widget.
    /// 
    /// So it doesn't compile trying to use that property, and changing its name (this is a true string, but we don't want to 
    /// compile with hard-coded string names).
    /// </summary>
    public static class GeneXusPropertyNames
    {
        /// <summary>
        /// Property names that only some attributes or variables in a web form have, depending on
        /// the widget they belong to.
        /// </summary>
        public static class AttributeInWebForm
        {
            /// <summary>
            /// Passed as a string to the dynamic property get and set calls, so a typo is found
            /// only at run time.
            /// </summary>
            public const string Readonly = "readonly";
            public const string InviteMessage = "inviteMessage";
        }



    }
}
