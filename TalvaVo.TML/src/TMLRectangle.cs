using System;
using System.Globalization;

namespace TalvaVo.TML
{  
    /// <summary>
    /// Mutable value type, so Translate and Set change only the copy they are called on, never a
    /// copy held elsewhere or one returned by a property.
    /// </summary>
    public struct TMLRectangle
    {
        public double XMax;
        public double XMin;
        public double YMax;
        public double YMin;

        /// <summary>
        /// Equal min and max are accepted and give a rectangle with zero width or height.
        /// </summary>
        public TMLRectangle(double xMin, double yMin, double xMax, double yMax)
        {
            if (xMax < xMin)
            {
                throw new ArgumentException("The maximum value can not be less than minimum value of x-coordinate!", "xMax");
            }
            if (yMax < yMin)
            {
                throw new ArgumentException("The maximum value can not be less than minimum value of y-coordinate!", "yMax");
            }
            this.XMax = xMax;
            this.XMin = xMin;
            this.YMax = yMax;
            this.YMin = yMin;
        }

        /// <summary>
        /// Corners may be given in any order; each axis is sorted apart. For example, (4,1) and
        /// (2,5) give XMin=2, XMax=4, YMin=1, YMax=5.
        /// </summary>
        public TMLRectangle(TMLPoint aPoint, TMLPoint bPoint)
        {

            if (aPoint.X >= bPoint.X)
            {
                this.XMax = aPoint.X;
                this.XMin = bPoint.X;
            }
            else
            {
                this.XMax = bPoint.X;
                this.XMin = aPoint.X;
            }
            if (aPoint.Y >= bPoint.Y)
            {
                this.YMax = aPoint.Y;
                this.YMin = bPoint.Y;
            }
            else
            {
                this.YMax = bPoint.Y;
                this.YMin = aPoint.Y;
            }
        }

        public TMLRectangle(TMLRectangle rect)
        {
            this.XMin = rect.XMin;
            this.YMin = rect.YMin;
            this.XMax = rect.XMax;
            this.YMax = rect.YMax;
        }

        public TMLPoint Center
        {
            // Midpoint of each axis. For example, XMin=20 and XMax=40 give X=30.
            get { return new TMLPoint((this.XMax + this.XMin) / 2, (this.YMax + this.YMin) / 2); }
        }

        public bool Equals(TMLRectangle rect)
        {
            // Compares exact double values with no tolerance, so bounds that differ only by
            // rounding are unequal.
            return this.XMax == rect.XMax && this.XMin == rect.XMin && this.YMax == rect.YMax && this.YMin == rect.YMin;
        }

        //
        // 摘要:
        //     Determines whether the specified System.Object is equal to this instance of TMLRectangle.
        //
        // 参数:
        //   obj:
        //     System.Object to compare with this instance.
        //
        // 返回结果:
        //     Returns true if the specified System.Object is a TMLRectangle structure and has
        //     the same XMin, YMin, XMax and YMax values as this TMLRectangle structure; otherwise,
        //     false.
        //
        // 异常:
        //   System.ArgumentNullException:
        //     obj is null.
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            // A boxed value of any other type is never equal, even with the same bounds.
            if (!(obj is TMLRectangle))
            {
                return false;
            }
            return this.Equals((TMLRectangle)obj);
        }

        //
        // 摘要:
        //     Gets the hash code for this TMLRectangle structure.
        //
        // 返回结果:
        //     The hash code for this TMLRectangle structure.
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public double Height
        {
            get { return this.YMax - this.YMin; }
        }

        public TMLPoint Maximum
        {
            get { return new TMLPoint(this.XMax, this.YMax); }
        }

        public TMLPoint Minimum
        {
            get { return new TMLPoint(this.XMin, this.YMin); }
        }

        /// <summary>
        /// Moves both bounds on each axis by the same offset, so Width and Height stay the same.
        /// </summary>
        public void Translate(double xOffset, double yOffset)
        {
            this.XMax += xOffset;
            this.XMin += xOffset;
            this.YMax += yOffset;
            this.YMin += yOffset;
        }

        /// <summary>
        /// Stores the bounds as given, without the max-less-than-min check the four-value
        /// constructor makes, so Width or Height can come out negative.
        /// </summary>
        public void Set(double xMin, double yMin, double xMax, double yMax)
        {
            this.XMin = xMin;
            this.XMax = xMax;
            this.YMin = yMin;
            this.YMax = yMax;
        }

        /// <summary>
        /// Sorts each axis like the two-point constructor, so either pair of opposite corners gives
        /// the same bounds.
        /// </summary>
        public void Set(TMLPoint aPoint, TMLPoint bPoint)
        {

            if (aPoint.X >= bPoint.X)
            {
                this.XMax = aPoint.X;
                this.XMin = bPoint.X;
            }
            else
            {
                this.XMax = bPoint.X;
                this.XMin = aPoint.X;
            }
            if (aPoint.Y >= bPoint.Y)
            {
                this.YMax = aPoint.Y;
                this.YMin = bPoint.Y;
            }
            else
            {
                this.YMax = bPoint.Y;
                this.YMin = aPoint.Y;
            }
        }
        /// <summary>
        /// Uses the current culture, so the decimal separator depends on the thread, e.g. "20.5" or
        /// "20,5".
        /// </summary>
        public override string ToString()
        {
            return String.Format("(XMin={0}; YMin={1}; XMax={2}; YMax={3})",
                XMin.ToString(NumberFormatInfo.CurrentInfo), YMin.ToString(NumberFormatInfo.CurrentInfo), XMax.ToString(NumberFormatInfo.CurrentInfo), YMax.ToString(NumberFormatInfo.CurrentInfo));
        }

        //
        // 摘要:
        //     Converts this TMLRectangle structure to a human-readable
        //     string.
        //
        // 参数:
        //   numberFormatProvider:
        //     numberFormatProvider
        //
        // 返回结果:
        //     A string that contains the XMin, YMin, XMax and YMax values of this TMLRectangle
        //     structure (for example, "(XMin=20; YMin=20; XMax=40; YMax=40)").
        public string ToString(IFormatProvider numberFormatProvider)
        {
            return String.Format("(XMin={0}; YMin={1}; XMax={2}; YMax={3})",
                XMin.ToString(numberFormatProvider), YMin.ToString(numberFormatProvider), XMax.ToString(numberFormatProvider), YMax.ToString(numberFormatProvider));
        }

        //
        // 摘要:
        //     Converts this TMLRectangle structure to a human-readable
        //     string.
        //
        // 参数:
        //   numberFormat:
        //     string type to describe the format of double data
        //
        // 返回结果:
        //     A string that contains the XMin, YMin, XMax and YMax values of this TMLRectangle
        //     structure (for example, "(XMin=20; YMin=20; XMax=40; YMax=40)").
        public string ToString(string numberFormat)
        {
            // The same format string is applied to all four bounds, with the current culture.
            return String.Format("(XMin={0}; YMin={1}; XMax={2}; YMax={3})",
                XMin.ToString(numberFormat, NumberFormatInfo.CurrentInfo),
                YMin.ToString(numberFormat, NumberFormatInfo.CurrentInfo),
                XMax.ToString(numberFormat, NumberFormatInfo.CurrentInfo),
                YMax.ToString(numberFormat, NumberFormatInfo.CurrentInfo));
        }

        /// <summary>
        /// Builds a new rectangle on every read.
        /// </summary>
        static public TMLRectangle Zero { get { return new TMLRectangle(0.0, 0.0, 0.0, 0.0); } }

        public double Width
        {
            get { return this.XMax - this.XMin; }
        }
        
    }
}
