/*
 * Defines the filter attribute's display-in property as an enum-typed property with one shared
 * instance, created during static initialization. Its default resolver always gives Dialog. Its
 * visibility resolver walks up the pattern element tree from the edited element to the nearest
 * Filter ancestor, then checks the children of that Filter's parent.
 */
using System;
using System.Linq;

using Artech.Common.Properties;

using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Helpers;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
    public class FilterAttributeDisplayInProperty : LanviRa.Utils.Property<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>
    {
		#region Singleton

		/// <summary>
		/// Created once when the type is initialized, so Instance and PropertyDefinition return the
		/// same object and Definition on every call.
		/// </summary>
		private static FilterAttributeDisplayInProperty instance = new FilterAttributeDisplayInProperty();

		public static FilterAttributeDisplayInProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            #region IDefaultResolver Members

            /// <summary>
            /// Returns true with Dialog whatever the bag holds; it reads no other property, which
            /// matches the empty dependency list below.
            /// </summary>
            public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out object value)
            {
                value = FilterDisplayIn_Enum.Dialog;
                return true;
            }

            #endregion

            #region IResolver Members

            public string[] GetDependencies()
            {
                return new string[] { };
            }

            #endregion
        }

        private class LocalVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
        {
            #region IResolver Members

            public string[] GetDependencies()
            {
                return new string[] { };
            }

            #endregion
            
            #region IVisibleResolver Members

            public bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
            {
                // DisplayIn property is only visible when the element holding the current filter has an Attributes child
                PatternInstanceElement pattern = ResolversHelper.GetPatternElement(properties);
                // The climb starts at the parent, so the edited element is never itself tested as
                // the Filter. Example: for element → A → Filter → B, the loop stops at Filter and
                // B's children are searched. The loop ends only when it reaches an element whose
                // Type is "Filter", so the element must sit below one.
                pattern = pattern.Parent;
                do
                {
                    if (pattern.Type != "Filter")
                    {
                        pattern = pattern.Parent;
                    }
                    else
                    {
                        break;
                    }
                }
                while (true);
                pattern = pattern.Parent;
                return pattern.Children.Any(c => c.Type == "Attributes");
            
            }

            #endregion
        }
    }
}
