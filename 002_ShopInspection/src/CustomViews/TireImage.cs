/*
 * Represents one tire as an image placed by bindable Row and Col values, optionally linked to
 * neighbouring tires. Static rules turn tread depth text into one of the bad, warning or good
 * image source constants. In the single and paired rules, a depth that does not parse as an
 * integer yields bad. GetSourceByRule grades only steer tires, and the paired rules use drive or
 * trailer thresholds. Each of them forces bad when two compared depths differ by too much, and
 * GetSourceByRule also sets the partner image's Source directly.
 */
using Newtonsoft.Json.Linq;
using ShopInspection.Globals;
using ShopInspection.Models.Units;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace ShopInspection.CustomViews
{
    public class TireImage : Image
    {
        /// <summary>
        /// Public field set only by the four-argument constructor; the static rules ignore it and
        /// take their own IsTruckTire argument.
        /// </summary>
        public bool IsTruckTire = false;
        public Tire Tire { get; set; }
        public Tire ToTheRightTire { get; set; }
        public Tire ToTheLeftTire { get; set; }
        public List<Tire> AllTiresOnAxle { get; set; }

        /// <summary>
        /// Grid position of the image, bindable so layouts can set it; both default to 0.
        /// </summary>
        public static readonly BindableProperty RowProperty =
            BindableProperty.Create("Row", typeof(int), typeof(TireImage), 0);
        public static readonly BindableProperty ColProperty =
            BindableProperty.Create("Col", typeof(int), typeof(TireImage), 0);

        public int Row
        {
            get { return (int)GetValue(RowProperty); }
            set { SetValue(RowProperty, value); }
        }

        public int Col
        {
            get { return (int)GetValue(ColProperty); }
            set { SetValue(ColProperty, value); }
        }
        public TireImage()
        {
            AllTiresOnAxle = new List<Tire>();
        }

        public TireImage(Tire tire)
        {
            this.Tire = tire;
            AllTiresOnAxle = new List<Tire>();
        }

        /// <summary>
        /// pairTire becomes the right neighbour when this tire is on the left, and the left
        /// neighbour otherwise; the other neighbour property stays null.
        /// </summary>
        public TireImage(Tire tire, Tire pairTire, bool IsLeftTire, bool IsTruckTire)
        {
            this.Tire = tire;

            if (IsLeftTire)
            {
                ToTheRightTire = pairTire;
            }
            else
            {
                ToTheLeftTire = pairTire;
            }
            this.IsTruckTire = IsTruckTire;
            AllTiresOnAxle = new List<Tire>();
        }

        /// <summary>
        /// Tires whose Code is not LF or RF keep the initial bad source, so only steer tires can
        /// come out warning or good.
        /// </summary>
        public static string GetSourceByRule(Tire tire, TireImage otherSteerTireImage)
        {
            string sourcePath = Constants.TIRE_IMAGESOURCE_BAD;

            int treadDepth;
            bool hasTreadDepth = int.TryParse(tire.treadDepth, out treadDepth);
            int otherTreadDepth = 0;
            bool hasOtherTreadDepth = false;
            // A null image, or an image without a Tire, counts as having no partner depth, which
            // skips the pair comparison.
            if (otherSteerTireImage != null && otherSteerTireImage.Tire != null)
            {
                hasOtherTreadDepth = int.TryParse(otherSteerTireImage.Tire.treadDepth, out otherTreadDepth);
            }

            if (IsSteerTire(tire)) // Steer tire
            {
                if (hasTreadDepth)
                {
                    string steerTireSourcePath = GetSteerTireSource(treadDepth);
                    if (!string.IsNullOrEmpty(steerTireSourcePath))
                    {
                        sourcePath = steerTireSourcePath;
                    }
                    // Depths 10 and 6 differ by 4, which marks both steer tires bad whenever
                    // PAIR_TIRE_DIFFERENCE_LIMIT is 4 or less. The partner image is updated here
                    // directly, while a passing comparison leaves its Source untouched.
                    if (hasOtherTreadDepth && Math.Abs(treadDepth - otherTreadDepth) >= Constants.PAIR_TIRE_DIFFERENCE_LIMIT)
                    {
                        sourcePath = Constants.TIRE_IMAGESOURCE_BAD;
                        otherSteerTireImage.Source = Constants.TIRE_IMAGESOURCE_BAD;
                    }
                }
                else
                {
                    sourcePath = Constants.TIRE_IMAGESOURCE_BAD;
                }
            }

            return sourcePath;
        }

        /// <summary>
        /// Returns [left, right]. Each slot starts bad and is replaced by its grade only when its
        /// depth parses, using drive thresholds for truck tires and trailer thresholds otherwise.
        /// </summary>
        public static string[] GetSourceByRuleForPairs(Tire tireLeft, Tire tireRight, bool IsTruckTire)
        {
            string[] sourcePaths = new string[2] { Constants.TIRE_IMAGESOURCE_BAD, Constants.TIRE_IMAGESOURCE_BAD };
            int treadDepthLeft;
            int treadDepthRight;
            bool hasTreadDepthLeft = int.TryParse(tireLeft.treadDepth, out treadDepthLeft);
            bool hasTreadDepthRight = int.TryParse(tireRight.treadDepth, out treadDepthRight);

            if (IsTruckTire) // Drive tire
            {
                if (hasTreadDepthLeft)
                {
                    string leftDriveTireSourcePath = GetDriveTireSource(treadDepthLeft);
                    if (!string.IsNullOrEmpty(leftDriveTireSourcePath))
                    {
                        sourcePaths[0] = leftDriveTireSourcePath;
                    }
                }
                if (hasTreadDepthRight)
                {
                    string rightDriveTireSourcePath = GetDriveTireSource(treadDepthRight);
                    if (!string.IsNullOrEmpty(rightDriveTireSourcePath))
                    {
                        sourcePaths[1] = rightDriveTireSourcePath;
                    }
                }
                // The pair check is inclusive, so a difference exactly equal to the limit already
                // fails, and it replaces any warning or good grades with bad for both tires.
                if (hasTreadDepthLeft && hasTreadDepthRight && Math.Abs(treadDepthLeft - treadDepthRight) >= Constants.PAIR_TIRE_DIFFERENCE_LIMIT)
                {
                    sourcePaths = new string[2] { Constants.TIRE_IMAGESOURCE_BAD, Constants.TIRE_IMAGESOURCE_BAD };
                }
            }
            else // Trailer tire
            {
                if (hasTreadDepthLeft)
                {
                    string leftTrailerTireSourcePath = GetTrailerTireSource(treadDepthLeft);
                    if (!string.IsNullOrEmpty(leftTrailerTireSourcePath))
                    {
                        sourcePaths[0] = leftTrailerTireSourcePath;
                    }
                }
                if (hasTreadDepthRight)
                {
                    string rightTrailerTireSourcePath = GetTrailerTireSource(treadDepthRight);
                    if (!string.IsNullOrEmpty(rightTrailerTireSourcePath))
                    {
                        sourcePaths[1] = rightTrailerTireSourcePath;
                    }
                }
                if (hasTreadDepthLeft && hasTreadDepthRight && Math.Abs(treadDepthLeft - treadDepthRight) >= Constants.PAIR_TIRE_DIFFERENCE_LIMIT)
                {
                    sourcePaths = new string[2] { Constants.TIRE_IMAGESOURCE_BAD, Constants.TIRE_IMAGESOURCE_BAD };
                }
            }

            return sourcePaths;
        }

        /// <summary>
        /// Upper limits are inclusive: a depth equal to DRIVE_TIRE_BAD_UPPER_LIMIT is bad, and one
        /// equal to the warning limit is a warning. The trailer and steer variants below tier the
        /// same way.
        /// </summary>
        private static string GetDriveTireSource(int treadDepth)
        {
            if (treadDepth <= Constants.DRIVE_TIRE_BAD_UPPER_LIMIT)
            {
                return Constants.TIRE_IMAGESOURCE_BAD;
            }
            else if (treadDepth <= Constants.DRIVE_TIRE_WARNING_UPPER_LIMIT)
            {
                return Constants.TIRE_IMAGESOURCE_WARNING;
            }
            else
            {
                return Constants.TIRE_IMAGESOURCE_GOOD;
            }
        }

        private static string GetTrailerTireSource(int treadDepth)
        {
            if (treadDepth <= Constants.TRAILER_TIRE_BAD_UPPER_LIMIT)
            {
                return Constants.TIRE_IMAGESOURCE_BAD;
            }
            else if (treadDepth <= Constants.TRAILER_TIRE_WARNING_UPPER_LIMIT)
            {
                return Constants.TIRE_IMAGESOURCE_WARNING;
            }
            else
            {
                return Constants.TIRE_IMAGESOURCE_GOOD;
            }
        }

        private static string GetSteerTireSource(int treadDepth)
        {
            if (treadDepth <= Constants.STEER_TIRE_BAD_UPPER_LIMIT)
            {
                return Constants.TIRE_IMAGESOURCE_BAD;
            }
            else if (treadDepth <= Constants.STEER_TIRE_WARNING_UPPER_LIMIT)
            {
                return Constants.TIRE_IMAGESOURCE_WARNING;
            }
            else
            {
                return Constants.TIRE_IMAGESOURCE_GOOD;
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison on Code.
        /// </summary>
        private static bool IsSteerTire(Tire tire)
        {
            return tire.Code == "LF" || tire.Code == "RF";
        }

        /// <summary>
        /// Unlike the other rules, all four start good and stay good unless every depth parses, so
        /// a missing depth never flags the axle.
        /// </summary>
        internal static string[] GetSourceByRuleForPairsAcrossAxle(Tire leftTireOut, Tire leftTireIn, Tire rightTireIn, Tire rightTireOut, bool isTruck)
        {
            string[] retVal = new string[] { Constants.TIRE_IMAGESOURCE_GOOD, Constants.TIRE_IMAGESOURCE_GOOD, Constants.TIRE_IMAGESOURCE_GOOD, Constants.TIRE_IMAGESOURCE_GOOD };
            string[] sourcePathsAll = new string[4] { Constants.TIRE_IMAGESOURCE_BAD, Constants.TIRE_IMAGESOURCE_BAD, Constants.TIRE_IMAGESOURCE_BAD, Constants.TIRE_IMAGESOURCE_BAD };
            int treadDepthLeftOut;
            int treadDepthLeftIn;
            int treadDepthRightOut;
            int treadDepthRightIn;

            bool hasTreadDepthLeftOut = int.TryParse(leftTireOut.treadDepth, out treadDepthLeftOut);
            bool hasTreadDepthLeftIn = int.TryParse(leftTireIn.treadDepth, out treadDepthLeftIn);
            bool hasTreadDepthRightIn = int.TryParse(rightTireIn.treadDepth, out treadDepthRightIn);
            bool hasTreadDepthRightOut = int.TryParse(rightTireOut.treadDepth, out treadDepthRightOut);

            if (hasTreadDepthLeftOut && hasTreadDepthLeftIn && hasTreadDepthRightIn && hasTreadDepthRightOut)
            {
                int lefttiremaxvalue = Math.Max(treadDepthLeftOut, treadDepthLeftIn);
                int lefttireminvalue = Math.Min(treadDepthLeftOut, treadDepthLeftIn);
                int rightireMaxValue = Math.Max(treadDepthRightIn, treadDepthRightOut);
                int righttireminvalue = Math.Min(treadDepthRightIn, treadDepthRightOut);

                // Comparing left max with right min, and left min with right max, covers the
                // widest gap between any left and any right tire. For example, left 10 and 8 with
                // right 7 and 5 give 5 and 1.
                int lefttiredifference = Math.Abs(lefttiremaxvalue - righttireminvalue);
                int righttiredifference = Math.Abs(lefttireminvalue - rightireMaxValue);
                // Strictly greater here, unlike the inclusive pair check, and a failure marks all
                // four positions bad at once.
                if (lefttiredifference > Constants.TIRE_PAIRS_ACROSS_AXLE_DIFFERENCE_LIMIT || righttiredifference > Constants.TIRE_PAIRS_ACROSS_AXLE_DIFFERENCE_LIMIT)
                {
                    retVal = sourcePathsAll;
                }
            }
            return retVal;
        }
    }
}
