/*
 * Base for the boolean "Security" property. It fixes the stored name and label, and places it
 * under item\Security unless a subclass gives another category.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class SecurityPropertyBase : Property<bool>
    {
        protected SecurityPropertyBase(string category) : base("Security", "Security")
        {
			Category = category;
            Description = "Check security";
        }

        protected SecurityPropertyBase() : this(@"item\Security")
        {
        }
    }
}
