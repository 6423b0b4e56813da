using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HWCommonTool;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 布置点计算
    /// </summary>
    public class PlaceValueCalculator
    {
        /// <summary>
        /// 起始位置
        /// </summary>
        private double StaValue { get; set; }

        /// <summary>
        /// 结束位置
        /// </summary>
        private double EndValue { get; set; }

        /// <summary>
        /// 布置间距
        /// </summary>
        private double GapLength { get; set; }

        /// <summary>
        /// 布置点计算构造函数
        /// </summary>
        /// <param name="staValue">起始位置</param>
        /// <param name="endValue">结束位置</param>
        /// <param name="gapLength">布置间距</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlaceValueCalculator(double staValue, double endValue, double gapLength)
        {
            StaValue = staValue;
            EndValue = endValue;
            GapLength = gapLength;
        }

        /// <summary>
        /// 规范化计算范围
        /// </summary>
        /// <param name="placeStyle"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<double> CalculatingByPlaceStyle(PlaceStyleEnum placeStyle)
        {
            List<double> returnValue = new List<double>();
            // The two-side styles have no calculation and give an empty list.
            switch (placeStyle)
            {
                case PlaceStyleEnum.FixDistanceAlignEndSide:
                    returnValue = FixDistanceAlignEndSide(StaValue, EndValue, GapLength);
                    break;
                case PlaceStyleEnum.FixDistanceAlignEndSide_AverageInFirst:
                    returnValue = FixDistanceAlignEndSide_AverageInFirst(StaValue, EndValue, GapLength);
                    break;
                case PlaceStyleEnum.FixDistanceAlignStaSide:
                    returnValue = FixDistanceAlignStaSide(StaValue, EndValue, GapLength);
                    break;
                case PlaceStyleEnum.FixDistanceAlignStaSide_AverageInLast:
                    returnValue = FixDistanceAlignStaSide_AverageInLast(StaValue, EndValue, GapLength);
                    break;
                case PlaceStyleEnum.FixDistanceAlignCenterSide:
                    returnValue = FixDistanceAlignCenter(StaValue, EndValue, GapLength);
                    break;
                case PlaceStyleEnum.MaxDistanceAverage:
                    returnValue = MaxDistanceAverage(StaValue, EndValue, GapLength);
                    break;
                default:
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// 以减小间隔方式滤除间隔，假设x为间距，n为间隔总数(n + 1 为绘制根数)，可能出现(x， nx， (n + 1)x)的分布情况
        /// </summary>
        /// <param name="staValue"></param>
        /// <param name="endValue"></param>
        /// <param name="gapLength"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<double> FixDistanceAlignEndSide(double staValue, double endValue, double gapLength)
        {
            List<double> returnValue = new List<double>();
            // 计算间距数量，以单位时计算， staValue - endValue = 间距长度
            int builds = (int)((endValue - staValue) / gapLength + MathTool.Epsilon);

            bool needContinue = true;
            while (needContinue)
            {
                // The leftover length after the whole gaps, placed at the start. For 0 to 1000
                // with gap 300 the points are 100, 400, 700, 1000.
                var firstGap = (endValue - staValue) - gapLength * builds;

                for (int index = 0; index <= builds; index++)
                {
                    double value = staValue + firstGap + gapLength * index;
                    returnValue.Add(value);
                }

                // If the last point lies in the first half of the span, the pass is redone with
                // one gap fewer. With builds at 0 the loop ends, so it always stops.
                if (returnValue.Last() - staValue < endValue - returnValue.Last() &&
                    builds > 0)
                {
                    builds--;
                    returnValue.Clear();
                }
                else
                {
                    needContinue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 以减小间隔方式滤除间隔，假设x为间距，n为间隔总数(n + 1 为绘制根数)，可能出现(x， nx， (n + 1)x)的分布情况
        /// </summary>
        /// <param name="staValue"></param>
        /// <param name="endValue"></param>
        /// <param name="gapLength"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<double> FixDistanceAlignEndSide_AverageInFirst(double staValue, double endValue, double gapLength)
        {
            List<double> returnValue = new List<double>();
            // 计算间距数量，以单位时计算， staValue - endValue = 间距长度
            int builds = (int)((endValue - staValue) / gapLength + MathTool.Epsilon);

            bool needContinue = true;
            while (needContinue)
            {
                // For 0 to 1000 with gap 300, the leftover is 100, which is at most one gap. One
                // point goes at 50, the rest lie on whole gaps from the end: 50, 400, 700, 1000.
                var firstGap = (endValue - staValue) - gapLength * builds;
                if (firstGap >= MathTool.Epsilon &&
                    firstGap <= gapLength + MathTool.Epsilon)
                {
                    // A leftover of up to one gap is split in half; the other half goes to the
                    // first gap, so the loop adds one point fewer.
                    returnValue.Add(staValue + firstGap * 0.5);
                    firstGap += gapLength;
                    builds--;
                }
                else if (firstGap >= MathTool.Epsilon &&
                    firstGap > gapLength + MathTool.Epsilon)
                {
                    // A leftover longer than one gap keeps its full length before the first
                    // regular point.
                    returnValue.Add(staValue + firstGap);
                }

                for (int index = 0; index <= builds; index++)
                {
                    double value = staValue + firstGap + gapLength * index;
                    returnValue.Add(value);
                }

                if (returnValue.Last() - staValue < endValue - returnValue.Last() &&
                    builds > 0)
                {
                    builds--;
                    returnValue.Clear();
                }
                else
                {
                    needContinue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 以最大间隔 + 均布逻辑
        /// </summary>
        /// <param name="staValue"></param>
        /// <param name="endValue"></param>
        /// <param name="gapLength"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<double> MaxDistanceAverage(double staValue, double endValue, double gapLength)
        {
            List<double> returnValue = new List<double>();
            // 计算间距数量，以单位时计算， staValue - endValue = 间距长度
            double buildLength = gapLength;
            int builds = (int)((endValue - staValue) / buildLength - MathTool.Epsilon);

            bool needContinue = true;
            while (needContinue)
            {
                // Splits the span into builds + 1 equal parts. For 0 to 5000, builds is 3 and each
                // part is 1250.
                var buildGap = (endValue - staValue) / (builds + 1);

                // Points are added inside one part only when the part is longer than the spacing.
                // For a part of 1250, addCount is 1 and no point is added.
                var addCount = (int)(buildGap / buildLength - MathTool.Epsilon) + 1;

                var denocity = buildGap / addCount;
                for (int index = 1; index < addCount; index++)
                {
                    returnValue.Add(staValue + denocity * index);
                }

                for (int buildIndex = 0; buildIndex <= builds + 1; buildIndex++)
                {
                    // Regular points run from staValue to endValue, one equal part apart.
                    double value = staValue + buildGap * buildIndex;
                    returnValue.Add(value);
                }

                // Unlike the other styles, builds is not checked here before it is reduced.
                if (returnValue.Last() - staValue < endValue - returnValue.Last())
                {
                    builds--;
                    returnValue.Clear();
                }
                else
                {
                    needContinue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 以增大间隔方式合并间隔，假设x为间距，n为间隔总数(n + 1 为绘制根数)，可能出现(x， 2 * x， (n + 1) * x)的分布情况
        /// </summary>
        /// <param name="staValue"></param>
        /// <param name="endValue"></param>
        /// <param name="gapLength"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<double> FixDistanceAlignStaSide(double staValue, double endValue, double gapLength)
        {
            List<double> returnValue = new List<double>();
            // 计算间距数量，以单位时计算， staValue - endValue = 间距长度
            int builds = (int)((endValue - staValue) / gapLength + MathTool.Epsilon);

            bool needContinue = true;
            while (needContinue)
            {
                // Whole gaps from the start; the leftover stays at the end. For 0 to 1000 with
                // gap 300 the points are 0, 300, 600, 900.
                for (int index = 0; index <= builds; index++)
                {
                    double value = staValue + gapLength * index;
                    returnValue.Add(value);
                }

                if (returnValue.Last() - staValue < endValue - returnValue.Last() &&
                    builds > 0)
                {
                    builds--;
                    returnValue.Clear();
                }
                else
                {
                    needContinue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 以增大间隔方式合并间隔，假设x为间距，n为间隔总数(n + 1 为绘制根数)，可能出现(x， 2 * x， (n + 1) * x)的分布情况
        /// </summary>
        /// <param name="staValue"></param>
        /// <param name="endValue"></param>
        /// <param name="gapLength"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<double> FixDistanceAlignStaSide_AverageInLast(double staValue, double endValue, double gapLength)
        {
            List<double> returnValue = new List<double>();
            // 计算间距数量，以单位时计算， staValue - endValue = 间距长度
            int builds = (int)((endValue - staValue) / gapLength + MathTool.Epsilon);

            bool needContinue = true;
            while (needContinue)
            {
                var lastGap = (endValue - staValue) - gapLength * builds;
                // Whole gaps from the start. A leftover is split in half: the last point goes half
                // of it before the end, the other half to the last gap. For 0 to 1000 with gap 300
                // the points are 0, 300, 600, 950; for 0 to 1200 they are 0, 300, ..., 1200.
                int whole = lastGap >= MathTool.Epsilon && builds > 0 ? builds - 1 : builds;
                for (int index = 0; index <= whole; index++)
                {
                    double value = staValue + gapLength * index;
                    returnValue.Add(value);
                }
                if (whole < builds)
                {
                    returnValue.Add(endValue - lastGap * 0.5);
                }

                if (returnValue.Last() - staValue < endValue - returnValue.Last() &&
                    builds > 0)
                {
                    builds--;
                    returnValue.Clear();
                }
                else
                {
                    needContinue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 以两侧平均间隔方式布置间隔，优先保证边界值同时剩余距离吸收为两侧平均间距，依旧保证布置根数。
        /// <para>x为间距，n为间隔总数(n + 1 为绘制根数)，可能出现的极限情况为(nx/2， x， x， ... x, nx/2)的分布情况</para>
        /// </summary>
        /// <param name="staValue"></param>
        /// <param name="endValue"></param>
        /// <param name="gapLength"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<double> FixDistanceAlignCenter(double staValue, double endValue, double gapLength)
        {
            List<double> returnValue = new List<double>();
            // 计算间距数量，以单位时计算， staValue - endValue = 间距长度
            int builds = (int)((endValue - staValue) / gapLength + MathTool.Epsilon);

            bool needContinue = true;
            while (needContinue)
            {
                var lastGap = (endValue - staValue) - gapLength * builds;

                // Compares the leftover with one gap. Either way both end points go half the
                // leftover in from the start, builds gaps apart, also when the leftover is 0; a
                // span shorter than one gap gets its one point in the middle.
                var needCut = lastGap - gapLength;
                if (needCut >= -MathTool.Epsilon && builds > 0)
                {
                    returnValue.Add(staValue + lastGap / 2);
                    returnValue.Add(staValue + lastGap / 2 + gapLength * builds);
                }
                else
                {
                    returnValue.Add(staValue + lastGap / 2);
                    if (builds > 0) returnValue.Add(staValue + lastGap / 2 + gapLength * builds);
                }

                // Starts at 1 because the first point already comes from the branches above. Each
                // point is offset by half the leftover.
                for (int index = 1; index < builds; index++)
                {
                    double value = staValue + lastGap / 2 + gapLength * index;
                    returnValue.Add(value);
                }

                if (returnValue.Last() - staValue < endValue - returnValue.Last() - MathTool.Epsilon &&
                    builds > 0)
                {
                    builds--;
                    returnValue.Clear();
                }
                else
                {
                    needContinue = false;
                }
            }

            return returnValue;
        }
    }
}
