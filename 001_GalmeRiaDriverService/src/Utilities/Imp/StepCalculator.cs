/*
 * Builds the output levels for ramping from a minimum up to a maximum, or back down when reverse
 * is set, with even, small-first or large-first increments. The generic method works in doubles,
 * then converts the result to the caller's type and drops duplicates that rounding or clamping
 * creates.
 */
using GalmeRia.Driver.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalmeRia.Driver.Service.Utilities.Imp
{
    public class StepCalculator : IStepCalculator
    {
        public List<T> Calculate<T>(T minimum, T maximum, double step, TransmissionType type, double power, bool reverse) where T : struct
        {
            double doubleMin = Convert.ToDouble(minimum);
            double doubleMax = Convert.ToDouble(maximum);
            if (doubleMax > 0 && step > 0)
            {
                List<double> values = null;
                switch (type)
                {
                    case TransmissionType.Linear:
                        values = Calculate(doubleMin, doubleMax, step, 0, false, reverse);
                        break;
                    case TransmissionType.LowExponantial:
                        values = Calculate(doubleMin, doubleMax, step, power, true, reverse);
                        break;
                    case TransmissionType.HighExponantial:
                        values = Calculate(doubleMin, doubleMax, step, power, false, reverse);
                        break;
                }

                if (values?.Count > 0)
                {
                    return values.Select(p => (T)Convert.ChangeType(p, typeof(T))).Distinct().ToList();
                }
            }

            // Fallback for a non-positive maximum or step, or an unmatched type: a single jump, to
            // maximum going up or to minimum going down.
            return new List<T> { reverse ? minimum : maximum };
        }

        private List<double> Calculate(double minimum, double maximum, double step, double power, bool low, bool reverse)
        {
            var value = new List<double>();
            var temp = minimum;
            // Evenly spaced points, e.g. 0 to 4 by 1 gives 0,1,2,3,4. Maximum is appended if the
            // last point falls short.
            do
            {
                value.Add(Math.Max(minimum, Math.Min(temp, maximum)));
                temp += step;
            }
            while (temp <= maximum);

            value = value.Distinct().ToList();
            if (value.Last() < maximum)
            {
                value.Add(maximum);
            }

            var yMul = new List<double>();
            value.ForEach(p => { yMul.Add(Math.Pow(p, power)); });

            var avg = yMul.Average();
            var yStep = new List<double>();
            // Each increment is weighted by its point raised to power and scaled so the mean
            // equals step. With power 2 over 0..4, the weights 0,1,4,9,16 average 6, giving
            // increments 0, 0.167, 0.667, 1.5, 2.667. Linear passes power 0, so every increment
            // equals step.
            yMul.ForEach(p => { yStep.Add(step / avg * p); });

            var result = new List<double>() { minimum };

            if (low)
            {
                for (int i = 0; i < yStep.Count; i++)
                {
                    result.Add(Math.Max(Math.Min(result[i] + yStep[i], maximum), minimum));
                }
            }
            else
            {
                // Reversed increments put the large steps first, giving 0, 2.667, then 4 repeated.
                // The low branch gives 0, 0.167, 0.833, 2.333, 4 once its duplicate leading zero
                // is removed.
                var countStep = yStep.Count - 1;
                for (int i = 0; i < yStep.Count; i++)
                {
                    result.Add(Math.Max(Math.Min(result[i] + yStep[countStep - i], maximum), minimum));
                }
            }

            if (result[1] == result[0])
            {
                result.RemoveAt(1);
            }
            if (result.Last() < maximum)
            {
                result.RemoveAt(result.Count - 1);
                result.Add(maximum);
            }

            result = CorrectSum(result);
            if (reverse)
            {
                result.Reverse();
            }

            return result;
        }

        private List<double> CorrectSum(List<double> value)
        {
            var correct = new List<double>();
            value.ForEach(p => { correct.Add(Convert.ToDouble(p.ToString("0.000"))); });
            return correct;
        }
    }
}
