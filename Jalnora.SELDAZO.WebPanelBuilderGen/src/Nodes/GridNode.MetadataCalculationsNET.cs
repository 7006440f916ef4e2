/*
 * Two GridNode overrides. KeepUserParameters preserves user parameters for the OrderByUCClick and
 * ColumnOrderChanged events and defers to the base class for all other methods.
 * GetRuntimeColumnSelectionAbstractWebForm emits a clickable column-selection image, but only when
 * runtime selection is enabled and the model contains the K2BSelectColumn image.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class GridNode 
	{
		public override bool KeepUserParameters(MethodDefAttribute method)
		{ 
			// The check compares exact method names, so renaming either MethodDef entry silently
			// drops it from this special case.
			if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
			{
				return true;
			}
            return base.KeepUserParameters(method); 
		}

        protected override String GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            Image imageK2BSelectColumn = null;
            if (RuntimeColumnSelection && GetAllowRuntimeColumnSelectionValue())
            {
                // The image is looked up only when both selection flags are true. A model without
                // a K2BSelectColumn image leaves the variable null.
                imageK2BSelectColumn = (Artech.Genexus.Common.Objects.Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
            }
            if (imageK2BSelectColumn != null)
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                // The image's eventGX attribute is bound to the SelectColumns event, so clicking
                // the image raises it.
                attributes["eventGX"] = this.GetGridMethodFullName("SelectColumns");
                return WebLayoutHelper.Image((string)(this.GetUnqualifiedProperty("SelectColumns")), "K2BActionGridImage", imageK2BSelectColumn.QualifiedName.ToString(), attributes);
            }
            // A null return tells the caller that no column-selection markup is emitted.
            return null;

        }
    }
}
