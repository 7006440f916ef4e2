// Stand-in for the host IDE SDK: what the property grids know of a type: a pattern's Initialize adds the editor of its own value types.
using System.ComponentModel;
using System.Drawing.Design;

namespace Artech.Common.Properties
{
    public static class DescriptionProvider
    {
        /// <summary>Properties of type TType are edited with TEditor.</summary>
        public static void AddUITypeEditor<TType, TEditor>() where TEditor : UITypeEditor =>
            TypeDescriptor.AddAttributes(typeof(TType), new EditorAttribute(typeof(TEditor), typeof(UITypeEditor)));
    }
}
