/*
 * Maps enum values to their Description text and a printer status snapshot to a single failure
 * message key.
 */
using QManagement.Enums;
using QManagement.Services.PrinterStatusService;
using System.Reflection;
using System.ComponentModel;

namespace QManagement.Extensions
{
    internal static class EnumExtensions
    {
        internal static string GetDescription(this Enum value)
        {
            // A value with no named member, such as an undefined cast, has no field, so the
            // name-string fallback applies.
            var descriptionAttribute = value.GetType().GetField(value.ToString())
            ?.GetCustomAttribute(typeof(DescriptionAttribute))
            as DescriptionAttribute;

            return descriptionAttribute != null ? descriptionAttribute.Description : value.ToString();
        }

        /// <summary>
        /// Returns only the first failure in this order: not found, uncovered, out of paper,
        /// jammed, low on paper, overheat; out of paper plus low on paper gives printerOutOfPaper.
        /// </summary>
        internal static string ToMessageKey(this PrinterStatusProperties properties)
        {
            if (!properties.IsFound)
            {
                return PrinterFailedStatus.PrinterNotFound.GetDescription();
            }

            if (properties.IsUncovered)
            {
                return PrinterFailedStatus.PrinterUncovered.GetDescription();
            }

            if (properties.IsOutOfPaper)
            {
                return PrinterFailedStatus.PrinterOutOfPaper.GetDescription();
            }

            if (properties.IsPaperJamed)
            {
                return PrinterFailedStatus.PrinterPaperJammed.GetDescription();
            }

            if (properties.IsLowOnPaper)
            {
                return PrinterFailedStatus.PrinterLowOnPaper.GetDescription();
            }

            if (properties.IsOverheat)
            {
                return PrinterFailedStatus.PrinterOverheat.GetDescription();
            }

            // Empty means no failure flag is set.
            return string.Empty;
        }
    }
}
