// Stand-in for the host IDE SDK: information about the installed product (its default style).
namespace Artech.Architecture.UI.Framework.Services
{
    public class ProductInfo
    {
        public string DefaultStyle { get; set; }
    }
}
