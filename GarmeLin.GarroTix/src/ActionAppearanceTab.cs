// The property tab the settings' action elements (delete, export, two-pane update and delete)
// name in their PropertyTab attributes; it shows the element's properties of the Appearance category.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms.Design;

namespace GarmeLin.GarroTix
{
	public class ActionAppearanceTab : PropertyTab
	{
		public override string TabName
		{
			get { return "Appearance"; }
		}

		public override PropertyDescriptorCollection GetProperties(object component, Attribute[] attributes)
		{
			PropertyDescriptor[] properties = TypeDescriptor.GetProperties(component, attributes).Cast<PropertyDescriptor>()
				.Where(p => p.Category == TabName).ToArray();
			return new PropertyDescriptorCollection(properties);
		}
	}
}
