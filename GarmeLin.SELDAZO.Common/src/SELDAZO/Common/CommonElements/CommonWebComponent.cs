// Its callers are CommonFormSection and IFormSectionElement (a form section's web components), FormSectionHelperFactory, and the patterns' WebComponentElement, which derives from it.
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	/// <summary>
	/// A web component placed in a form section: the object it shows, with its arguments, alignment and layout.
	/// </summary>
	public abstract class CommonWebComponent
	{
		public abstract string GetName();
		public abstract KBObject GetGxobject();
		public abstract string GetGxobjectName();
		public abstract string GetAlign();
		public abstract string GetLayout();
		public abstract CommonArguments GetArguments();
	}
}
