// Stand-in for the host IDE SDK: the sizes of one cell of a responsive table, in percent.
namespace Artech.Genexus.Common.CustomTypes
{
    public class ResponsiveCellValues
    {
        // Null while the text did not give the value.
        internal uint? Width;
        internal uint? Offset;

        /// <summary>
        /// A cell with no width takes the whole row.
        /// </summary>
        public uint WidthPercentage
        {
            get { return Width ?? 100; }
        }

        public uint OffsetPercentage
        {
            get { return Offset ?? 0; }
        }

        public bool LabelWidthIsDefault { get; set; } = true;

        public uint LabelWidthPercentage { get; set; }

        internal ResponsiveCellValues Clone()
        {
            return (ResponsiveCellValues)MemberwiseClone();
        }
    }
}
