using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Shutters
{
    public static class MathSolver
    {
        public static Dictionary<string, string> parameters = new Dictionary<string, string>();

        public static double? Calculate(string formula)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            try
            {
                // words become decimal literals: no Int32 overflow, no DataTable names
                double d = Convert.ToDouble(new DataTable().Compute(Regex.Replace(formula, @"[\w.]+",
                    m => "(" + double.Parse(parameters.TryGetValue(m.Value, out string v) ? v : m.Value, c).ToString("0.0#########", c) + ")"), ""), c);
                return double.IsFinite(d) ? d : null;
            }
            catch
            {
                return null;
            }
        }

        public static bool ConditionSolver(string condition)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            Match m = Regex.Match(condition, @"^\s*(\w+)\s*([=!<>]=|<|>)\s*(.*?)\s*$");
            if (!m.Success || !parameters.TryGetValue(m.Groups[1].Value, out string l))
                return false;
            string o = m.Groups[2].Value, r = m.Groups[3].Value.Trim('\'', '"');
            bool n = double.TryParse(l, NumberStyles.Float, c, out double a) & double.TryParse(r, NumberStyles.Float, c, out double b);
            return o switch { "==" => n ? a == b : l == r, "!=" => n ? a != b : l != r, "<" => n && a < b, "<=" => n && a <= b, ">" => n && a > b, _ => n && a >= b };
        }
    }
}
