/*
 * Pairs a shape record with a string key str, an int key num and optional extra strings and
 * numbers, and lets arrays of these be sorted with Array.Sort. The key that CompareTo uses comes
 * from a static flag shared by all instances. Callers therefore set CmpByStr before sorting;
 * PolygonLayerByNum sets it to false to order shapes by Num. The overloaded constructors fill
 * growing prefixes of the extra fields and put defaults in the rest.
 */
namespace TalvaVo.LayerGenerator
{
    #region using

    using System;
    using TalvaVo.ShpLib;

    #endregion

    public class SHPObjectExt : IComparable
    {
        /// <summary>
        /// Defaults to true, so comparisons use str until a caller sets CmpByStr to false; the
        /// setting then holds for all later comparisons.
        /// </summary>
        private static bool cmpByStr = true;
        private String extra, extra2, extra3, extra4, extra5, str;
        /// <summary>
        /// The -1 initializers act as "not set" markers, and the shorter constructors leave the
        /// values they do not take at -1.
        /// </summary>
        private int num, num2 = -1, num3 = -1, num4 = -1, num5 = -1;
        /// <summary>
        /// The first three constructors never assign num7, so it keeps this initializer value of
        /// -1.
        /// </summary>
        private double num6 = -1, num7 = -1;
        private SHPObject shpObject = null;

        #region Konstruktory

        /// <summary>
        /// Every other number is set to -1 and extra2 to extra4 to empty, while extra5 stays null.
        /// </summary>
        public SHPObjectExt(SHPObject shpObject, String str, String extra, int num)
        {
            this.shpObject = shpObject;
            this.str = str;
            this.extra = extra;
            this.num = num;
            this.num2 = -1;
            this.num3 = -1;
            this.extra2 = "";
            this.num4 = -1;
            this.extra3 = "";
            this.extra4 = "";
            this.num5 = -1;
            this.num6 = -1;
        }

        /// <summary>
        /// extra4 is set to empty and num5, num6 and num7 to -1, while extra5 stays null.
        /// </summary>
        public SHPObjectExt(SHPObject shpObject, String str, String extra, int num, int num2, int num3, String extra2, int num4, String extra3)
        {
            this.shpObject = shpObject;
            this.str = str;
            this.extra = extra;
            this.num = num;
            this.num2 = num2;
            this.num3 = num3;
            this.extra2 = extra2;
            this.num4 = num4;
            this.extra3 = extra3;
            this.extra4 = "";
            this.num5 = -1;
            this.num6 = -1;
        }

        /// <summary>
        /// num7 keeps -1 and extra5 stays null.
        /// </summary>
        public SHPObjectExt(SHPObject shpObject, String str, String extra, int num, int num2, int num3, String extra2, int num4, String extra3, String extra4, int num5, double num6)
        {
            this.shpObject = shpObject;
            this.str = str;
            this.extra = extra;
            this.num = num;
            this.num2 = num2;
            this.num3 = num3;
            this.extra2 = extra2;
            this.num4 = num4;
            this.extra3 = extra3;
            this.extra4 = extra4;
            this.num5 = num5;
            this.num6 = num6;
        }

        /// <summary>
        /// Only extra5 is left unset, so it stays null.
        /// </summary>
        public SHPObjectExt(SHPObject shpObject, String str, String extra, int num, int num2, int num3, String extra2, int num4, String extra3, String extra4, int num5, double num6, double num7)
        {
            this.shpObject = shpObject;
            this.str = str;
            this.extra = extra;
            this.num = num;
            this.num2 = num2;
            this.num3 = num3;
            this.extra2 = extra2;
            this.num4 = num4;
            this.extra3 = extra3;
            this.extra4 = extra4;
            this.num5 = num5;
            this.num6 = num6;
            this.num7 = num7;
        }

        public SHPObjectExt(SHPObject shpObject, String str, String extra, int num, int num2, int num3, String extra2, int num4, String extra3, String extra4, int num5, double num6, double num7, String extra5)
        {
            this.shpObject = shpObject;
            this.str = str;
            this.extra = extra;
            this.num = num;
            this.num2 = num2;
            this.num3 = num3;
            this.extra2 = extra2;
            this.num4 = num4;
            this.extra3 = extra3;
            this.extra4 = extra4;
            this.num5 = num5;
            this.num6 = num6;
            this.num7 = num7;
            this.extra5 = extra5;
        }

        #endregion

        #region Właściwości

        /// <summary>
        /// Applies to every instance at once, so it should not change while a sort is running.
        /// </summary>
        public static bool CmpByStr
        {
            get { return (SHPObjectExt.cmpByStr); }
            set { SHPObjectExt.cmpByStr = value; }
        }

        public String Extra
        {
            get { return extra; }
            set { extra = value; }
        }

        public String Extra2
        {
            get { return extra2; }
            set { extra2 = value; }
        }

        public String Extra3
        {
            get { return extra3; }
            set { extra3 = value; }
        }

        public String Extra4
        {
            get { return extra4; }
            set { extra4 = value; }
        }

        public String Extra5
        {
            get { return extra5; }
            set { extra5 = value; }
        }

        public String Str
        {
            get { return str; }
            set { str = value; }
        }

        public int Num
        {
            get { return num; }
            set { num = value; }
        }

        public int Num2
        {
            get { return num2; }
            set { num2 = value; }
        }

        public int Num3
        {
            get { return num3; }
            set { num3 = value; }
        }

        public int Num4
        {
            get { return num4; }
            set { num4 = value; }
        }

        public int Num5
        {
            get { return num5; }
            set { num5 = value; }
        }

        public double Num6
        {
            get { return num6; }
            set { num6 = value; }
        }

        public double Num7
        {
            get { return num7; }
            set { num7 = value; }
        }

        public SHPObject SHP
        {
            get { return shpObject; }
            set { shpObject = value; }
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Null fails the is test too, so it throws ArgumentException just like an object of
        /// another type.
        /// </summary>
        public int CompareTo(Object o)
        {
            if (!(o is SHPObjectExt))
            {
                throw new ArgumentException("Wymagany obiekt typu 'SHPObjectExt'");
            }

            SHPObjectExt other = (SHPObjectExt)o;

            if (!SHPObjectExt.cmpByStr)
            {
                return (this.CompareByNum(other));
            }
            else
            {
                return (this.CompareByStr(other));
            }
         }
        
        #endregion

        /// <summary>
        /// String.CompareTo is culture-sensitive. A null str on this side throws, while a null str
        /// on the other side sorts it first.
        /// </summary>
        public int CompareByStr(SHPObjectExt obj)
        {
            return (this.str.CompareTo(obj.str));
        }

        /// <summary>
        /// For example, 5 against 12 gives a negative result. Equal values give 0, and since
        /// Array.Sort is not stable, such items can end up in any relative order.
        /// </summary>
        public int CompareByNum(SHPObjectExt obj)
        {
            return (this.num.CompareTo(obj.num));
        }

    }
}
