/*
 * Raised for each generated user method so handlers can rewrite its source.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    partial class FormDesignerPart
    {
        public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
    }
}
