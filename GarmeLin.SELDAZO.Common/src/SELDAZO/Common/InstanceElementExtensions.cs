/*
 * Walks up the Parent chain and returns the first ancestor of type TData, or null when the element
 * is null or no ancestor matches; the element itself is never tested.
 */
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common
{
    public static class InstanceElementExtensions
    {
        #region Attributes

        public static TData GetParent<TData>(this IK2BInstanceElement el)
            where TData : class
        {
            if (el != null)
            {
                while (el.Parent != null)
                {
                    if (el.Parent is TData)
                        return el.Parent as TData;
                    el = el.Parent;
                }
            }

            return null;
        }
        #endregion
    }
}
