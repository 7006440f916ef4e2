// Stand-in for the host IDE SDK: what the attribute / variable selection dialog offers and how it is captioned.
namespace Artech.Genexus.Common.Services
{
    public class AttributeVariableDialogInfo
    {
        public bool MultiSelection { get; set; }
        public string DialogTitle { get; set; }
        public string DialogAction { get; set; }
        public TypedObjectKind Filter { get; set; } = TypedObjectKind.Attribute;
    }
}
