// Stand-in for the host IDE SDK: how the property grid edits a type (suggestions while typing, and their source).
using System;
using System.Windows.Forms;

namespace Artech.Common.Properties
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomPropertyFeelAttribute : Attribute
    {
        public bool Suggest { get; set; }
        public AutoCompleteSource AutoCompleteSource { get; set; }
    }
}
