/*
 * xUnit tests of StepCalculator.Calculate that check the produced value sequences: endpoints, step
 * sizes and step ordering for each TransmissionType, plus the reversed flag.
 */
using System.Linq;
using GalmeRia.Driver.Service.Utilities.Imp;
using GalmeRia.Driver.Settings;
using Xunit;

namespace GalmeRia.Driver.Tests
{
    public class StepCalculatorTests
    {
        private readonly StepCalculator _calculator = new StepCalculator();

        /// <summary>
        /// Pairs each value with its successor and rounds the difference to three places, so {0,
        /// 0.075, 0.15} gives {0.075, 0.075}.
        /// </summary>
        private static double[] Steps(System.Collections.Generic.List<double> values) =>
            values.Zip(values.Skip(1), (a, b) => System.Math.Round(b - a, 3)).ToArray();

        [Fact]
        public void LinearRampFromZeroClimbsByTheStepAndEndsAtTheTarget()
        {
            var values = _calculator.Calculate<double>(0, 1, 0.075, TransmissionType.Linear, 4, false);

            Assert.Equal(0, values.First());
            Assert.Equal(1, values.Last());
            Assert.All(Steps(values).SkipLast(1), step => Assert.Equal(0.075, step));
            // 1 / 0.075 is about 13.3, so 13 full steps reach 0.975 and the last step is 0.025.
            Assert.InRange(Steps(values).Last(), 0.001, 0.075);
        }

        [Fact]
        public void ReversedLinearRampDescendsToTheMinimum()
        {
            var values = _calculator.Calculate<byte>(0, 20, 1, TransmissionType.Linear, 4, true);

            // Reversed with bytes yields 20 down to 0, which is 21 values.
            Assert.Equal(Enumerable.Range(0, 21).Reverse().Select(p => (byte)p), values);
        }

        [Fact]
        public void DirectGivesTheTargetOrReversedTheMinimum()
        {
            Assert.Equal(new[] { 2.5 }, _calculator.Calculate<double>(0.5, 2.5, 0.075, TransmissionType.Direct, 4, false));
            Assert.Equal(new[] { 0.5 }, _calculator.Calculate<double>(0.5, 2.5, 0.075, TransmissionType.Direct, 4, true));
        }

        [Fact]
        public void LowExponantialStepsGrowAndHighExponantialStepsShrink()
        {
            var low = Steps(_calculator.Calculate<double>(0, 1, 0.075, TransmissionType.LowExponantial, 4, false)).SkipLast(1).ToArray();
            var high = Steps(_calculator.Calculate<double>(0, 1, 0.075, TransmissionType.HighExponantial, 4, false)).ToArray();

            Assert.Equal(low.OrderBy(p => p), low);
            Assert.Equal(high.OrderByDescending(p => p), high);
            Assert.True(low.First() < low.Last() && high.First() > high.Last());
        }
    }
}
