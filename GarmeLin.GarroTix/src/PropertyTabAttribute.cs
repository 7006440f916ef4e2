// The settings' action elements (delete, export, two-pane update and delete) carry two
// PropertyTab attributes each, one per tab; System.ComponentModel's attribute allows only one per class. This one, in
// the elements' namespace, allows several and keeps each (its TypeId is the attribute itself, so the type
// descriptor does not fold them into one).
using System;
using System.ComponentModel;

namespace GarmeLin.GarroTix
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class PropertyTabAttribute : System.ComponentModel.PropertyTabAttribute
	{
		public PropertyTabAttribute(Type tabClass, PropertyTabScope tabScope) : base(tabClass, tabScope)
		{
		}

		public override object TypeId
		{
			get { return this; }
		}
	}
}
