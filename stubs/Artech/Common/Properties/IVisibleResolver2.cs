// Stand-in for the host IDE SDK: a visibility resolver that is also told which property it decides on.
namespace Artech.Common.Properties
{
    public interface IVisibleResolver2 : IResolver
    {
        bool IsVisible(IPropertyBag properties, PropDefinition definition);
    }
}
