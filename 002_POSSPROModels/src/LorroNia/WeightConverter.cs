using System;
using System.Collections.Generic;

namespace LorroNia
{
    /// <summary>
    /// Converts a scale reading to the unit the item is sold in (item.uomIsu). Units are matched
    /// without regard to case or a trailing dot: kg, g, mg, lb, oz and their long names. When the
    /// units are equal, either is empty or either is unknown, the weight is returned unchanged
    /// (an unknown unit is logged as a warning).
    /// </summary>
    public static class WeightConverter
    {
        // Grams per unit.
        private static readonly Dictionary<string, double> gramsPerUnit = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            { "kg", 1000 }, { "kgs", 1000 }, { "kilo", 1000 }, { "kilos", 1000 }, { "kilogram", 1000 }, { "kilograms", 1000 },
            { "g", 1 }, { "gr", 1 }, { "gram", 1 }, { "grams", 1 },
            { "mg", 0.001 }, { "milligram", 0.001 }, { "milligrams", 0.001 },
            { "lb", 453.59237 }, { "lbs", 453.59237 }, { "pound", 453.59237 }, { "pounds", 453.59237 }, { "english", 453.59237 },
            { "oz", 28.349523125 }, { "ounce", 28.349523125 }, { "ounces", 28.349523125 }
        };

        public static double ConvertWeight(double weight, string fromUnit, string toUnit)
        {
            try
            {
                string from = (fromUnit ?? string.Empty).Trim().TrimEnd('.');
                string to = (toUnit ?? string.Empty).Trim().TrimEnd('.');
                if (from.Length == 0 || to.Length == 0 || string.Equals(from, to, StringComparison.OrdinalIgnoreCase))
                {
                    return weight;
                }
                if (!gramsPerUnit.TryGetValue(from, out double fromGrams) || !gramsPerUnit.TryGetValue(to, out double toGrams))
                {
                    Log.LogWarning("Weight not converted: unknown unit \"" + fromUnit + "\" or \"" + toUnit + "\".");
                    return weight;
                }
                return weight * fromGrams / toGrams;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return weight;
            }
        }
    }
}
