/*
 * Holds one area record: two ids, a number and two area values, of which only Pow can be changed
 * after construction. It orders records by a text key built from id_adres and nr_dz, so sorting
 * puts records with the same pair next to each other.
 */
using System;

namespace TalvaVo.LayerGenerator
{
    internal class AreaReaculcator : IComparable
    {
        private int id;
        private int id_adres;
        private int nr_dz;
        private double pow;
        private double pow1;

        public AreaReaculcator(int id, int id_adres, int nr_dz, double pow, double pow1)
        {
            this.id = id;
            this.id_adres = id_adres;
            this.nr_dz = nr_dz;
            this.pow = pow;
            this.pow1 = pow1;
        }

        public int Id
        {
            get
            {
                return id;
            }
        }

        public int Id_adres
        {
            get
            {
                return id_adres;
            }
        }

        public double Pow
        {
            get
            {
                return pow;
            }
            set
            {
                pow = value;
            }
        }

        public double Pow1
        {
            get
            {
                return pow1;
            }
        }

        #region IComparable Members
        /// <summary>
        /// Null or any object of another type throws ArgumentException.
        /// </summary>
        public int CompareTo(object o)
        {
            AreaReaculcator area;

            if (o is AreaReaculcator)
                area = (AreaReaculcator)o;
            else
                throw new ArgumentException("Wymagany obiekt typu 'AreaRecalculator'");

            // The key is id_adres, "@" and nr_dz compared as strings, with the other object's key
            // on the left, so sorting runs in descending text order. For example, this "9@1"
            // against other "12@3" returns "12@3".CompareTo("9@1"), which is negative, so "9@1"
            // sorts first.
            return (area.id_adres.ToString() + "@" + area.nr_dz.ToString()).CompareTo(id_adres.ToString() + "@" + nr_dz.ToString());
        }
        #endregion
    }

}
