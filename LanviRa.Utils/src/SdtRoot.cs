namespace LanviRa.Utils
{
    /// <summary>
    /// SDT Root Element
    /// </summary>
    public class SdtRoot : SdtStructure
    {
        /// <summary>
        /// Module that defines this SDT
        /// </summary>
        public readonly string ModuleName;

        /// <summary>
        /// Creates a structure that is not a collection
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="sdtName"></param>
        public SdtRoot(string moduleName, string sdtName)
            : base(sdtName)
        {
            // ModuleName may be null. Then DataType is the bare name, for example "Order";
            // otherwise it is "Order, Sales".
            this.ModuleName = moduleName;
        }

        /// <summary>
        /// Creates a structure that can be a collection
        /// </summary>
        /// <param name="sdtName"></param>
        /// <param name="itemName"></param>
        public SdtRoot(string moduleName, string sdtName, string itemName)
            : base(sdtName, itemName)
        {
            // Same rule as the other constructor: a null module name gives an unqualified
            // DataType.
            this.ModuleName = moduleName;
        }

        /// <summary>
        /// Generates Datatypes full names
        /// </summary>
        public override string DataType => ModuleName == null ? Name : $"{Name}, {ModuleName}";
    }
}
