/*
 * Defines the DateRangeSetProvider property, whose value is a reference to a knowledge-base
 * object, along with a static check of that reference. The check resolves the reference to a
 * DataProvider, reads that object's OutputSDT property, and takes the name of the object it points
 * to. The value is accepted only when that name is exactly K2BT_ImageRegionsDefinition. Otherwise
 * an error is appended to messages at the given position and false is returned. The static
 * constructor sets the property name.
 */
using LanviRa.Utils;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structures;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.WebPanel;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.BL.Framework.ModelMetadata.WebPanel.Named.Events;
using Artech.Architecture.BL.Framework.ModelMetadata.WebPanel.Named.Variables;
using Artech.Architecture.BL.Framework.ModelMetadata.WebPanel;
using Artech.Genexus.Common.Types;
using Artech.Common.Location;
using Artech.Architecture.Common.Compression.ModelIntegrityManagement;
using Artech.Genexus.Common;
using Artech.Architecture.Language.Parser.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Common.Compression.ModelIntegrityManagement;
using Artech.Packages.Patterns.PropertiesDefinition;
using Artech.Packages.Patterns;
using Utils = LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class DateRangeSetProviderProperty : LanviRa.Utils.Property<KBObjectReference>
    {

        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef,
                                                OutputMessages messages, IPosition position)
        {
            bool isValid = true;
            string res = null;

            if (objRef != null)
            {
                KBObject obj = objRef.GetKBObject(model);
                // A reference to any object type other than DataProvider leaves res null and
                // therefore fails the check below.
                DataProvider dp = obj as DataProvider;

                if (dp != null)
                {
                    KBObjectReference outputSdt;

                    // If OutputSDT is unset, or its reference does not resolve to an object, the
                    // null-conditional chain leaves res null.
                    res = (outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT")) != null ? outputSdt.GetKBObject(dp.Model)?.Name : null;
                }
            }

            // A null reference, a non-DataProvider object, or any other output name all reach this
            // branch, so an empty property value is also reported as an error; the comparison is
            // exact and case-sensitive.
            if (res != "K2BT_ImageRegionsDefinition")
            {
                messages.Add(new OutputError(Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, position));
                isValid = false;
            }
            return isValid;
        }

        static DateRangeSetProviderProperty()
        {
            PropertyName = "DateRangeSetProvider";
        }
    }
}
