using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils
{
    /// <summary>
    /// Contains the definitions for some standard variables used by the generated objects.
    /// </summary>
    public class StandardVariables
    {
        /// <summary>
        /// Protected, so the class cannot be created directly but can still be derived from.
        /// </summary>
        protected StandardVariables()
        {
        }

        /// <summary>
        /// Name of the collection that contains attribute name - attribute value pairs in the Activity Log
        /// </summary>
        public const string AttributeValueId = "ActivityLogProperties";

        /// <summary>
        /// Name of the item of the collection containing the attribute name - attribute value pairs.
        /// </summary>
        public const string AttributeValueItemId = "ActivityLogProperty";

        public const string ActivityId = "Activity";

        /// <summary>
        /// Both variables use the same SDT. TrnContextAtt is typed as its Attribute member rather
        /// than the whole context.
        /// </summary>
        public static readonly VariableDefinition TrnContext = new VariableDefinition("TrnContext", "SELDAZOTrnContext");
        public static readonly VariableDefinition TrnContextAtt = new VariableDefinition("TrnContextAtt", "SELDAZOTrnContext.Attribute");

        public static readonly VariableDefinition Messages = new VariableDefinition("Messages", "Messages, GeneXus.Common");

        public static readonly VariableDefinition Message = new VariableDefinition("Message", "Messages.Message, GeneXus.Common");
            /// <summary>
            /// The variable name comes from AttributeValueId, so it always matches the collection
            /// name used in the Activity Log.
            /// </summary>
            public static readonly VariableDefinition AttributeValue = new VariableDefinition(AttributeValueId,
            "SELDAZOAttributeValue");

        /// <summary>
        /// Definition for the property of the activity log, collection containing the attribute names and attribute values involved in the transaction.
        /// </summary>
        public static readonly VariableDefinition AttributeValueItem = new VariableDefinition(AttributeValueItemId,
            "SELDAZOAttributeValue.Item");

        /// <summary>
        /// Declared as a numeric type of length 5, not as a reader type.
        /// </summary>
        public static readonly VariableDefinition XmlReadResult = new VariableDefinition("XmlReadResult", "Numeric(5)");

        public static readonly VariableDefinition XmlReader = new VariableDefinition("XmlReader", FieldDefinition.DataTypes.XMLReader);
        public static readonly VariableDefinition XmlWriter = new VariableDefinition("XmlWriter", FieldDefinition.DataTypes.XMLWriter);

        public static readonly VariableDefinition WebSession = new VariableDefinition("WebSession", FieldDefinition.DataTypes.WebSession);

        /// <summary>
        /// Member paths into the collection item, for example "ActivityLogProperty.AttributeName".
        /// They are computed once from AttributeValueItem, so renaming that variable changes both
        /// paths.
        /// </summary>
        public static readonly string AttributeValueItem_Name = AttributeValueItem.Name + ".AttributeName";
        public static readonly string AttributeValueItem_Value = AttributeValueItem.Name + ".AttributeValue";

        /// <summary>
        /// Prefers the item name declared in the model's SELDAZOAttributeValue SDT. If the SDT
        /// declares "Entry", the result is "SELDAZOAttributeValue.Entry". If the SDT is missing or
        /// has no item name, it falls back to "SELDAZOAttributeValue.Item".
        /// </summary>
        public static string GetAttributeValueItemDefinition(KBModel model)
        {
            SDT standardAttributeValue = SDT.Get(model, new QualifiedName("SELDAZOAttributeValue"));
            if (standardAttributeValue!=null && !string.IsNullOrEmpty(standardAttributeValue.SDTStructure.Root.CollectionItemName))
            {
                return "SELDAZOAttributeValue." + standardAttributeValue.SDTStructure.Root.CollectionItemName;
            }
            return StandardVariables.AttributeValueItem.Datatype;
        }

        public const string SelectedRow = "SelectedRow";
        public const string SelectedRows = "SelectedRows";

        public static readonly VariableDefinition Activity = new VariableDefinition("Activity", "SELDAZOActivity");

        public static readonly VariableDefinition HttpResponse = new VariableDefinition("HttpResponse", FieldDefinition.DataTypes.HttpResponse);
        public static readonly VariableDefinition HttpRequest = new VariableDefinition("HttpRequest", FieldDefinition.DataTypes.HttpRequest);
        /// <summary>
        /// The constant name differs from the variable name it holds, which is "RecordFound".
        /// </summary>
        public const string TwoPaneRecordFound = "RecordFound";

        /// <summary>
        /// nameof keeps each value equal to its constant name, for example Guid is "Guid".
        /// </summary>
        public const string TransactionEventArgs = nameof(TransactionEventArgs);
        public const string Guid = nameof(Guid);

        public const string OutFile = nameof(OutFile);
        public const string Session = nameof(Session);
        public const string Uri = nameof(Uri);
    }
}
