/*
 * Translates between LanviRaControlType_Enum and the platform ATT.ControlType_Enum by member name,
 * with Edit as the fallback in both directions.
 */
using System;

namespace Jalnora.SELDAZO.Common.Types
{
    public static class LanviRaControlType
    {
        public static Artech.Genexus.Common.Properties.ATT.ControlType_Enum ToGxControlType(Types.LanviRaControlType_Enum k2benum)
        {
            Artech.Genexus.Common.Properties.ATT.ControlType_Enum enumVal;

            // Matching uses the ToString text, so a name present in both enums maps across, and
            // any other name returns Edit. A value with no name formats as digits, which TryParse
            // accepts as that number.
            if (Enum.TryParse<Artech.Genexus.Common.Properties.ATT.ControlType_Enum>(k2benum.ToString(), out enumVal))
            {
                return enumVal;
            }
            else
            {
                return Artech.Genexus.Common.Properties.ATT.ControlType_Enum.Edit;
            }

        }

        public static Types.LanviRaControlType_Enum FromGxControlType(Artech.Genexus.Common.Properties.ATT.ControlType_Enum k2benum)
        {
            Types.LanviRaControlType_Enum enumVal;

            if (Enum.TryParse<Types.LanviRaControlType_Enum>(k2benum.ToString(), out enumVal))
            {
                return enumVal;
            }
            else
            {
                return Types.LanviRaControlType_Enum.Edit;
            }

        }
    }
}
