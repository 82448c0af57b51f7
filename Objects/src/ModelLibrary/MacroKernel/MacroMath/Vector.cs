using System;

namespace ModelLibrary.MacroKernel.MacroMath
{
    /// <summary>
    /// Immutable from outside: components change only through the constructors and erase(), so
    /// operators always return new instances.
    /// </summary>
    public class Vector
    {
        //creo la proprietà "x", "y" e "z" private, ma con get public
        public double x { get; private set; }
        public double y { get; private set; }
        public double z { get; private set; }

        public Vector(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public Vector(Vector v) : this(v.x, v.y, v.z) { }
        /// <summary>
        /// Builds a random unit vector. Components are drawn in [-1, 1) and redrawn while the norm
        /// is zero, so the normalisation below never divides by zero.
        /// </summary>
        public Vector()
        {
            // A new Random is seeded from the clock, so vectors built in quick succession can come
            // out identical.
            Random r = new Random();
            Vector v;

            do
            {
                v = new Vector(2 * r.NextDouble() - 1, 2 * r.NextDouble() - 1, 2 * r.NextDouble() - 1);
            } while (~v == 0);

            v = !v;
            x = v.x;
            y = v.y;
            z = v.z;
        }
        /// <summary>
        /// Somma due vettori
        /// </summary>
        /// <param name="v"></param>
        /// <param name="w"></param>
        /// <returns></returns>
        public static Vector operator +(Vector v, Vector w)
        {
            return new Vector(v.x + w.x, v.y + w.y, v.z + w.z);
        }
        public static Vector operator -(Vector v, Vector w)
        {
            // Subtraction is expressed as addition of the negated vector, so it inherits the same
            // component order.
            return v + -1 * w;
        }
        public static Vector operator *(double d, Vector v)
        {
            return new Vector(d * v.x, d * v.y, d * v.z);
        }
        public static Vector operator *(Vector v, double d)
        {
            return d * v;
        }
        /// <summary>
        /// Definisce il prodotto vettoriale in termini di "^"
        /// </summary>
        /// <param name="v"></param>
        /// <param name="w"></param>
        /// <returns></returns>
        public static Vector operator ^(Vector v, Vector w)
        {
            // Right-handed cross product: (1,0,0) ^ (0,1,0) gives (0,0,1).
            return new Vector(v.y * w.z - v.z * w.y, v.z * w.x - v.x * w.z, v.x * w.y - v.y * w.x);
        }
        /// <summary>
        /// definisce la divisione del vettore per uno scalare
        /// </summary>
        /// <param name="v"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        public static Vector operator /(Vector v, double d)
        {
            // Dividing by zero returns a copy of v instead of infinities. The unit-vector operator
            // relies on this, so !v of a zero vector is the zero vector.
            if (d == 0)
            {
                ///impone che la divisione di un vettore per lo scalare zero dia come risultato il vettore stesso
                return new Vector(v);
            }
            else
            {
                return (1 / d) * v;
            }
        }
        /// <summary>
        /// definisce il prodotto scalare
        /// </summary>
        /// <param name="v"></param>
        /// <param name="w"></param>
        /// <returns></returns>
        public static double operator *(Vector v, Vector w)
        {
            return v.x * w.x + v.y * w.y + v.z * w.z;
        }
        /// <summary>
        /// definisce la norma
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static double operator ~(Vector v)
        {
            return Math.Sqrt(v * v);
        }
        /// <summary>
        /// definisce il versore
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector operator !(Vector v)
        {
            // Divides by the norm. For a zero vector the norm is 0 and the division rule above
            // returns a zero vector instead of NaN.
            return v / ~v;
        }
        /// <summary>
        /// definisce il cambio segno
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector operator -(Vector v)
        {
            return -1 * v;
        }
        public override string ToString()
        {
            return String.Format("x = {0}, y = {1}, z = {2};", x, y, z);
        }
        /// <summary>
        /// permette la lettura degli argomenti // applicazione dell'operatore X.X su oggetto della classe "Vettore"
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public double this[int index]
        {
            get
            {
                double[] Val = new double[] { x, y, z };
                // Only indices 0, 1, 2 are valid. Any other index throws IndexOutOfRangeException
                // from the temporary array.
                return Val[index];
            }
        }
        /// <summary>
        /// Permette il cast da Vector a Matrix
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static explicit operator Matrix(Vector v)
        {
            // Produces a 3x1 column matrix, the same shape as GetColumn().
            return new Matrix(new double[,] { { v.x }, { v.y }, { v.z } });
        }
        /// <summary>
        /// Cancella il contenuto delle componenti del vettore
        /// </summary>
        public void erase()
        {
            x = 0.0;
            y = 0.0;
            z = 0.0;
        }
        /// <summary>
        ///aggiunta dei membri relativi alla generazione della matrice ortogonale e del vettore equivalente in forma matriciale.
        /// </summary>
        /// <returns></returns>
        public Matrix GetColumn()
        {
            Matrix v = new Matrix(3, 1, false);
            v[0, 0] = x;
            v[1, 0] = y;
            v[2, 0] = z;
            return v;
        }
        /// <summary>
        /// Calcola una terna ortonormale L(e1, e2, e3) con e1 direzione del vettore this.
        /// </summary>
        /// <returns>la terna di versori di riferimento.</returns>
        public Tuple<Vector, Vector, Vector> GetOrthoNormal()
        {
            Vector e1 = new Vector(0, 0, 0);
            Vector e2 = new Vector(0, 0, 0);
            Vector e3 = new Vector(0, 0, 0);

            // A zero vector skips the block and returns three zero vectors instead of a frame.
            if (~this != 0)
            {
                e1 = !this;

                Vector[] ei = new Vector[3];
                ei[0] = new Vector(1, 0, 0);
                ei[1] = new Vector(0, 1, 0);
                ei[2] = new Vector(0, 0, 1);

                Vector[] mei = new Vector[3];

                // The axis whose cross product with e1 has the largest norm is the one furthest
                // from parallel to e1. That keeps e2 well conditioned. For e1 = (1,0,0) the x axis
                // gives norm 0, and y wins over z on the tie because only a strictly larger norm
                // replaces the current pick.
                double Max = 0.0;
                int arg = -1;

                for (int i = 0; i < 3; i++)
                {
                    mei[i] = e1 ^ ei[i];
                    double n = ~mei[i];
                    if (n > Max)
                    {
                        Max = n;
                        arg = i;
                    }
                }

                // arg is always set here: e1 has unit norm, so at least one cross product with a
                // coordinate axis is nonzero.
                e2 = !mei[arg];
                // e1 and e2 are unit length and orthogonal, so e3 is already unit length and
                // completes a right-handed frame.
                e3 = e1 ^ e2;
            }

            return Tuple.Create(e1, e2, e3);
        }
    }
}
