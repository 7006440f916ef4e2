/*
 * A property editor for a "based on" value. The modal path opens a single-selection dialog limited
 * to attributes and domains. The first selected object becomes a BasedOnReference built from its
 * key. The autocomplete path lists "(none)", then every domain in the model with a ":Domain"
 * suffix, then every attribute name.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using VisualHint.SmartPropertyGrid.ArtechUI;
using Artech.Architecture.Common.Converters;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using System.ComponentModel;
using Artech.Genexus.Common;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.UITypeEditors
{
    public class BasedOnUITypeEditor : UITypeEditor, VisualHint.SmartPropertyGrid.ArtechUI.IAutocompleteValuesProvider
    {

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var dialogInfo = new AttributeVariableDialogInfo();
			dialogInfo.MultiSelection = false;
			dialogInfo.DialogTitle = "Select";
			dialogInfo.Filter = TypedObjectKind.Attribute | TypedObjectKind.Domain ;
			dialogInfo.DialogAction = "Select Attribute / Domain";

			IList<object> selectedObjects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);

			// With an empty selection, or when the first item is not a KBObject, the current value
			// is returned unchanged.
			if (selectedObjects.Count > 0)
			{
				var attribute = selectedObjects[0] as KBObject;
				if (attribute != null)
				{
					value = new BasedOnReference(attribute.Key);
				}
			}
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}
		
		public IEnumerable<string> GetAutocompleteValues(ITypeDescriptorContext context)
		{
			// The method is an iterator, so the model lookup below runs only when the caller asks
			// for items after "(none)".
			yield return "(none)";

			var model = ConverterHelper.GetModelFromContext(context);

			var domains = UIServices.Objects.Cache.GetAll(model, typeof(Domain).GUID);

			// Domain names get a ":Domain" suffix, while attribute names are listed bare.
			foreach (var domain in domains)
				yield return BasedOnReferenceConverter.GetDomainFullName(domain) + ":" + "Domain";

			var attributes = UIServices.Objects.Cache.GetAll(model, typeof(Artech.Genexus.Common.Objects.Attribute).GUID);

			foreach (var attribute in attributes)
				yield return attribute.Name;
		}
    }
}
