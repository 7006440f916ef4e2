/*
 * Base types for items placed on a form: an item element reaches its model through the instance it
 * holds as an IK2BInstanceElement, and an attribute-backed element answers both its type and its
 * based-on object with one attribute.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable
{
	public abstract class BaseItemElement
	{
		public abstract string K2BItemName { get; }
		public abstract ITypedObject TypeInfo { get; }
		public abstract bool GetVisible();
		public abstract KBObject BasedOnAttDom { get; }

		protected virtual KBModel Model
		{
			get { return GetIK2BInstance().Model; }
		}
		public IK2BInstance GetIK2BInstance()
		{
			// Concrete subclasses must also implement IK2BInstanceElement, because otherwise the
			// as-cast yields null and reading Instance throws a NullReferenceException, which also
			// breaks Model.
			return (this as IK2BInstanceElement).Instance;
		}

	}

	public abstract class BaseAttributeElement : BaseItemElement
	{
		#region Override
		public abstract Attribute GetAttribute();

		public override KBObject BasedOnAttDom
		{
			get { return GetAttribute(); }
		}

		public override ITypedObject TypeInfo
		{
			get { return GetAttribute(); }
		}
		#endregion

		public bool IsVariable
		{
			get { return false; }
		}
	}
}
