// Stand-in for the host IDE SDK: the kind of a knowledge base model.
namespace Artech.Architecture.Common.Objects
{
    public enum ModelType
    {
        DesignModel,
        TargetModel,
        ExtensionModel,
        Extractor,
    }
}
