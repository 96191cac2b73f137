/*
 * Evaluates formulas and checks conditions against the shared parameters table, which must be
 * filled before either call. Calculate gives null on any failure, and ConditionSolver gives false
 * for a malformed condition or an unknown name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Shutters
{
    public static class MathSolver
    {
        /// <summary>
        /// Maps names used in formulas and conditions to values stored as text, either
        /// invariant-culture numbers or plain words.
        /// </summary>
        public static Dictionary<string, string> parameters = new Dictionary<string, string>();

        public static double? Calculate(string formula)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            try
            {
                // words become decimal literals: no Int32 overflow, no DataTable names
                double result = Convert.ToDouble(new DataTable().Compute(Regex.Replace(formula, @"[\w.]+",
                    word => "(" + double.Parse(parameters.TryGetValue(word.Value, out string value) ? value : word.Value, culture).ToString("0.0#########", culture) + ")"), ""), culture);
                return double.IsFinite(result) ? result : null;
            }
            catch
            {
                return null;
            }
        }

        public static bool ConditionSolver(string condition)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            Match match = Regex.Match(condition, @"^\s*(\w+)\s*([=!<>]=|<|>)\s*(.*?)\s*$");
            if (!match.Success || !parameters.TryGetValue(match.Groups[1].Value, out string left))
                return false;
            string comparison = match.Groups[2].Value, right = match.Groups[3].Value.Trim('\'', '"');
            // The non-short-circuit & runs both TryParse calls, so both numbers are assigned
            // before the switch reads them. Ordering operators hold only for two numbers, while ==
            // and != fall back to comparing text.
            bool numbers = double.TryParse(left, NumberStyles.Float, culture, out double leftNumber) & double.TryParse(right, NumberStyles.Float, culture, out double rightNumber);
            return comparison switch
            {
                "==" => numbers ? leftNumber == rightNumber : left == right,
                "!=" => numbers ? leftNumber != rightNumber : left != right,
                "<" => numbers && leftNumber < rightNumber,
                "<=" => numbers && leftNumber <= rightNumber,
                ">" => numbers && leftNumber > rightNumber,
                _ => numbers && leftNumber >= rightNumber
            };
        }
    }
}
