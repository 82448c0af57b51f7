using System;
using TeltaZo;

//-----------------------------------------------------------------------------------------
//-------------FUNZIONI DI FORMA E RELATIVE CLASSI DI SUPPORTO----------------------------//
//-----------------------------------------------------------------------------------------
//
//i coseddetti "Macroelementi" supportano oggetti molto più complessi come linee e superfici
//NURBS.
//Le funzioni di forma sono funzioni con valori generalmente matriciali calcolati nel punto
//di un elemento "isoparametrico" simmetrico rispetto al sistema xi-eta(-zit), che ha funzione
//di "ponte" rispetto all'elemento "deformato" (che può avere lati deformati rispetto alla
//relazione di simmetria rispetto ad un sistema analogo x-y-z), in quanto esiste una stretta 
//corrispondenza con le funzioni di forma dell'elemento specifico, per cui è comodo svolgere i
//calcoli relativi all'elemento "deformato" tramite elemento "isoparametrico".

namespace ModelLibrary.MacroKernel.MacroNumTools
{
    /// <summary>
    /// La classe Coords serve a descrivere le coordinate in un sistema xi-eta(-zit)
    /// </summary>
    public class Coords
    {
        /// <summary>
        /// Holds the third coordinate. It is only read back through c when the instance was built
        /// as 3D.
        /// </summary>
        private double _c;
        public double a { get; private set; }
        public double b { get; private set; }

        /// <summary>
        /// Proprietà che fa il check dell'esistenza del 3° argomento (dimensione dello spazio delle "forme") ed effettua
        /// le istruzioni necessarie per mantenere chiara la differenza.
        /// </summary>
        public double c
        {
            get
            {
                // 2D coordinates report c as 0, so formulas written for three coordinates can also
                // read 2D points.
                if (_3D)
                {
                    return _c;
                }
                else
                {
                    return 0;
                }
            }
            private set
            {
                _c = value;
            }
        }
        /// <summary>
        /// proprietà di check per sapere se siamo a 3D o meno.
        /// </summary>
        public bool _3D { get; private set; }
        /// <summary>
        /// Any one instance is 2D or 3D; which one is fixed at construction, and X() checks it
        /// against the element type.
        /// </summary>
        public Coords(double c1, double c2, double c3) //Coordinate in 3D
        {
            a = c1;
            b = c2;
            c = c3;
            _3D = true;
        }

        public Coords(double c1, double c2) //Coordinate in 2D
        {
            a = c1;
            b = c2;
            _3D = false;
        }

        public override string ToString()
        {
            return String.Format("a = {0}; b = {1}; c = {2}.", a, b, c);
        }

        public static Coords CI(double csi, double eta, double zit)
        {
            return new Coords(csi, eta, zit);
        }
        public static Coords CI(double csi, double eta)
        {
            return new Coords(csi, eta);
        }
    }
    /// <summary>
    /// La classe FForma serve a controllare l'elaborazione dei parametri delle funzioni di forma
    /// </summary>
    public class FForma
    {
        /// <summary>
        /// tipo di funzione di forma utilizzata: 0 = elemento volumetrico a 8 nodi con funzioni di forma trilineari
        /// 1 = superficie bidimensionale a 4 nodi con funzioni di forma bilineari
        /// </summary>
        private int tipo;
        /// <summary>
        /// Numero di nodi del tipo di elemento selezionato
        /// </summary>
        private int N;
        /// <summary>
        /// Coordinate canoniche corrette di ciascun vertice dell'elemento di riferimento, a seconda della funzione
        /// di forma utilizzata si ha il seguente significato: tipo = 0 {
        /// cc[0] = (1, 1, 1); cc[1] = (1, -1, 1); cc[2] = (1, -1, -1); cc[3] = (1, 1, -1);
        /// cc[4] = (-1, 1, 1); cc[5] = (-1, -1, 1); cc[6] = (-1, -1, -1); cc[7] = (-1, 1, -1);
        /// tipo= 1 ... {
        /// cc[0] = (1, 1); cc[1] = (-1, 1); cc[2] = (-1, -1); cc[3] = (1, -1).
        /// }
        /// </summary>
        private Coords[] cc;

        /// <summary>
        /// Vettore dei "pesi" delle funzioni di forma. Presenta solo i primi N membri effettivamente calcolati,
        /// dopodiché resta disponibile ad ulteriori scritture di parametri dovuti ad una potenziale variazione del
        /// tipo di elemento durante la simulazione.
        /// </summary>
        public double[] m;
        /// <summary>
        /// Derivata parziale rispetto al primo argomento dei "pesi" delle funzioni di forma. Presenta solo i primi
        /// N membri effettivamente calcolati, dopodiché resta disponibile ad ulteriori scritture di parametri dovuti
        /// ad una potenziale variazione del tipo di elemento durante la simulazione.
        /// </summary>
        public double[] dm1;
        /// <summary>
        /// Derivata parziale rispetto al secondo argomento dei "pesi" delle funzioni di forma. Presenta solo i primi
        /// N membri effettivamente calcolati, dopodiché resta disponibile ad ulteriori scritture di parametri dovuti
        /// ad una potenziale variazione del tipo di elemento durante la simulazione.
        /// </summary>
        public double[] dm2;
        /// <summary>
        /// Derivata parziale rispetto al terzo argomento dei "pesi" delle funzioni di forma. Presenta solo i primi
        /// N membri effettivamente calcolati, dopodiché resta disponibile ad ulteriori scritture di parametri dovuti
        /// ad una potenziale variazione del tipo di elemento durante la simulazione.
        /// </summary>
        public double[] dm3;

        /// <summary>
        /// costruttore della classe delle Funzioni di forma.
        /// </summary>
        /// <param name="tipo"></param>
        public FForma(int tipo)
        {
            // The vertex order in cc must match the order of the m / dm arrays in CalcolaFF and
            // the node array passed to X. Vertex i gets weight 1 at cc[i] and 0 at the other
            // vertices.
            if (tipo == 0)
            {
                this.tipo = tipo;
                cc = new Coords[8];
                N = cc.Length; //{N = 8}
                cc[0] = new Coords(1, 1, 1);
                cc[1] = new Coords(1, -1, 1);
                cc[2] = new Coords(1, -1, -1);
                cc[3] = new Coords(1, 1, -1);
                cc[4] = new Coords(-1, 1, 1);
                cc[5] = new Coords(-1, -1, 1);
                cc[6] = new Coords(-1, -1, -1);
                cc[7] = new Coords(-1, 1, -1);
                m = new double[8];
                dm1 = new double[8];
                dm2 = new double[8];
                dm3 = new double[8];
            }
            else if (tipo == 1)
            {
                this.tipo = tipo;
                cc = new Coords[4];
                N = cc.Length; //{N = 4}
                cc[0] = new Coords(1, 1);
                cc[1] = new Coords(-1, 1);
                cc[2] = new Coords(-1, -1);
                cc[3] = new Coords(1, -1);
                m = new double[4];
                dm1 = new double[4];
                // The 4-node element has no dm3, which stays null. X only reads it when tipo is 0.
                dm2 = new double[4];
            }
            else
            {
                throw new ArgumentException(String.Format("(MacroNumTools.FForma): La tipologia {0} delle funzioni di forma non è disponibile.", tipo));
            }
        }

        /// <summary>
        /// Funzioni di forma che caratterizzano il calcolo di derivate parziali sul primo argomento della funz. interpolante
        /// NOTA: queste non sono altro che le derivate parziali prime delle funzioni di forma stesse che interpolano i 
        /// vertici dell'elemento con la funzione interpolante nello spazio.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="ci"></param>
        /// <returns></returns>
        public Coords a(int i, Coords ci)
        {
            // Only the 8-node element is handled. For the 4-node element these methods return
            // null.
            if (tipo == 0)
            {
                // Each result is divided by 16, and the vertex coordinates cc[i] are all ±1.
                double d1 = cc[i].b * (1 + 2 * cc[i].a * ci.a) * (1 + cc[i].c * ci.c) / 16;
                double d2 = cc[i].a * (1 + 2 * cc[i].b * ci.b) * (1 + cc[i].c * ci.c) / 16;
                double d3 = cc[i].c * (cc[i].b * ci.a + cc[i].a * ci.b + cc[i].a * cc[i].b * (ci.a * ci.a + ci.b * ci.b)) / 16;
                return new Coords(d1, d2, d3);
            }

            return null;
        }
        /// <summary>
        /// Funzioni di forma che caratterizzano il calcolo di derivate parziali sul secondo argomento della funz. interpolante
        /// NOTA: queste non sono altro che le derivate parziali prime delle funzioni di forma stesse che interpolano i 
        /// vertici dell'elemento con la funzione interpolante nello spazio.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="ci"></param>
        /// <returns></returns>
        public Coords b(int i, Coords ci)
        {
            if (tipo == 0)
            {
                double d1 = cc[i].c * (1 + 2 * cc[i].a * ci.a) * (1 + cc[i].b * ci.b) / 16;
                double d2 = cc[i].b * (cc[i].c * ci.a + cc[i].a * ci.c + cc[i].a * cc[i].c * (ci.a * ci.a + ci.c * ci.c)) / 16;
                double d3 = cc[i].a * (1 + cc[i].b * ci.b) * (1 + 2 * cc[i].c * ci.c) / 16;
                return new Coords(d1, d2, d3);
            }

            return null;
        }
        /// <summary>
        /// Funzioni di forma che caratterizzano il calcolo di derivate parziali sul terzo argomento della funz. interpolante
        /// NOTA: queste non sono altro che le derivate parziali prime delle funzioni di forma stesse che interpolano i 
        /// vertici dell'elemento con la funzione interpolante nello spazio.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="ci"></param>
        /// <returns></returns>
        public Coords c(int i, Coords ci)
        {
            if (tipo == 0)
            {
                double d1 = cc[i].a * (cc[i].c * ci.b + cc[i].b * ci.c + cc[i].b * cc[i].c * (ci.b * ci.b + ci.c * ci.c)) / 16;
                double d2 = cc[i].c * (1 + cc[i].a * ci.a) * (1 + 2 * cc[i].b * ci.b) / 16;
                double d3 = cc[i].b * (1 + cc[i].a * ci.a) * (1 + 2 * cc[i].c * ci.c) / 16;
                return new Coords(d1, d2, d3);
            }

            return null;
        }

        /// <summary>
        /// Funzione interpolante tra gli spazi x e xi-eta(-zit)
        /// </summary>
        /// <param name="derivate"></param>
        /// <param name="x"></param>
        /// <param name="ci"></param>
        /// <returns></returns>
        public Position X(bool derivate, Point3d[] x, Coords ci)
        {
            // x must hold one point per node, in the same vertex order as cc.
            if (x.Length != N)
            {
                throw new ArgumentException("(FForma.X): Le funzioni di forma non sono coerenti con La dimensione dell'array di vettori.");
            }
            else if ((tipo == 0 && !ci._3D) || (tipo == 1 && ci._3D))
            {
                throw new ArgumentException("(FForma.X): Le funzioni di forma non sono coerenti con le coordinate intrinseche.");
            }
            else
            {
                // Fills m (and the derivatives if requested) for ci before they are summed.
                CalcolaFF(derivate, ci);

                Point3d x0 = new Point3d(0, 0, 0);
                Point3d dx1 = new Point3d(0, 0, 0);
                Point3d dx2 = new Point3d(0, 0, 0);
                Point3d dx3 = new Point3d(0, 0, 0);

                for (int i = 0; i < N; i++)
                {
                    // x0 is the weighted sum of the nodes. At a vertex, for example ci = (1,1,1)
                    // for the 8-node element, the weights reduce to picking out x[0].
                    x0 += x[i] * m[i];
                    if (derivate)
                    {
                        dx1 += x[i] * dm1[i];
                        dx2 += x[i] * dm2[i];
                        if (tipo == 0)
                        {
                            dx3 += x[i] * dm3[i];
                        }
                    }
                }

                // Without derivatives the returned Position carries only x, and its dx fields are
                // left unset.
                if (derivate)
                {
                    return new Position(x0, dx1, dx2, dx3);
                }
                else
                {
                    return new Position(x0);
                }
            }
        }
        /// <summary>
        /// Metodo che data una posizione X calcola le coordinate naturali xi-eta-zit
        /// </summary>
        /// <param name="X"></param>
        /// <param name="x"></param>
        /// <param name="MaxIte"></param>
        /// <returns></returns>
        public static Coords Invert3D(Point3d X, Point3d[] x, int MaxIte = Int32.MaxValue)
        {
            // Rewrites the trilinear map as x0 + x1·k + x2·h + x3·l + x12·k·h + x13·k·l + x23·h·l
            // + x123·k·h·l. Each sign pattern follows the cc coordinates of the vertices, divided
            // by 8. The node order must match cc for tipo 0.
            Point3d x0 = (x[0] + x[1] + x[2] + x[3] + x[4] + x[5] + x[6] + x[7]) / 8;
            Point3d x1 = (x[0] + x[1] + x[2] + x[3] - x[4] - x[5] - x[6] - x[7]) / 8;
            Point3d x2 = (x[0] - x[1] - x[2] + x[3] + x[4] - x[5] - x[6] + x[7]) / 8;
            Point3d x3 = (x[0] + x[1] - x[2] - x[3] + x[4] + x[5] - x[6] - x[7]) / 8;

            Point3d x12 = (x[0] - x[1] - x[2] + x[3] - x[4] + x[5] + x[6] - x[7]) / 8;
            Point3d x13 = (x[0] + x[1] - x[2] - x[3] - x[4] - x[5] + x[6] + x[7]) / 8;
            Point3d x23 = (x[0] - x[1] + x[2] - x[3] + x[4] - x[5] + x[6] - x[7]) / 8;

            Point3d x123 = (x[0] - x[1] + x[2] - x[3] - x[4] + x[5] - x[6] + x[7]) / 8;

            // From here X is measured from the centroid term x0, so the target becomes the
            // nonconstant part of the map.
            X = X - x0;
            double k = 0;
            double h = 0;
            double l = 0;

            double k1;
            double h1;
            double l1;
            double err = Double.MaxValue;
            double err1;
            int i3 = 0;

            // Fixed-point iteration starting from the centre (0,0,0). Each pass holds the current
            // nonlinear terms fixed and solves a 3x3 linear system by Cramer's rule, with f as the
            // determinant.
            do
            {
                k1 = k;
                h1 = h;
                l1 = l;
                err1 = err;

                double h2 = h * l;
                double k2 = k * l;
                double k3 = k * h;

                Point3d v1 = x1 + x12 * h + x13 * l + x123 * h2;
                Point3d v2 = x2 + x12 * k + x23 * l + x123 * k2;
                Point3d v3 = x3 + x13 * k + x23 * h + x123 * k3;

                double v1v1 = v1.DotProduct(v1);
                double x2v1 = x2.DotProduct(v1);
                double x3v1 = x3.DotProduct(v1);
                double x1v2 = x1.DotProduct(v2);
                double v2v2 = v2.DotProduct(v2);
                double x3v2 = x3.DotProduct(v2);
                double x1v3 = x1.DotProduct(v3);
                double x2v3 = x2.DotProduct(v3);
                double v3v3 = v3.DotProduct(v3);

                double r = (X - x23 * h2).DotProduct(v1);
                double r1 = (X - x13 * k2).DotProduct(v2);
                double r2 = (X - x12 * k3).DotProduct(v3);

                // If f is zero, for example with collapsed nodes, the division gives infinity or
                // NaN.
                double f = v1v1 * v2v2 * v3v3 + x2v1 * x3v2 * x1v3 + x3v1 * x1v2 * x2v3 -
                    x3v1 * v2v2 * x1v3 - x2v1 * x1v2 * v3v3 - v1v1 * x3v2 * x2v3;

                k = (v2v2 * v3v3 * r + x3v1 * x2v3 * r1 + x2v1 * x3v2 * r2 -
                    x3v2 * x2v3 * r - x2v1 * v3v3 * r1 - x3v1 * v2v2 * r2) / f;
                h = (x3v2 * x1v3 * r + v1v1 * v3v3 * r1 + x3v1 * x1v2 * r2 -
                    x1v2 * v3v3 * r - x3v1 * x1v3 * r1 - v1v1 * x3v2 * r2) / f;
                l = (x1v2 * x2v3 * r + x2v1 * x1v3 * r1 + v1v1 * v2v2 * r2 -
                    v2v2 * x1v3 * r - v1v1 * x2v3 * r1 - x2v1 * x1v2 * r2) / f;
                // err is the L1 change of the coordinates between passes.
                err = Math.Abs(k1 - k) + Math.Abs(h1 - h) + Math.Abs(l1 - l);
                i3++;
            }
            while (err < err1 && i3 < MaxIte);

            return new Coords(k, h, l);
        }
        /// <summary>
        /// Metodo che permette il calcolo delle funzioni di forma nell'elemento di riferimento
        /// </summary>
        /// <param name="derivate"></param>
        /// <param name="ci"></param>
        public void CalcolaFF(bool derivate, Coords ci)
        {
            if (tipo == 0)
            {
                double d1 = 1 + ci.a;
                double d2 = 1 - ci.a;
                double d3 = 1 + ci.b;
                double d4 = 1 - ci.b;
                double d5 = 1 + ci.c;
                double d6 = 1 - ci.c;

                // Trilinear weights: each is 1 at its own vertex and 0 at the other seven. They
                // sum to 1 everywhere; at the centre every weight is 1/8.
                m[0] = d1 * d3 * d5 / 8;
                m[1] = d1 * d4 * d5 / 8;
                m[2] = d1 * d4 * d6 / 8;
                m[3] = d1 * d3 * d6 / 8;
                m[4] = d2 * d3 * d5 / 8;
                m[5] = d2 * d4 * d5 / 8;
                m[6] = d2 * d4 * d6 / 8;
                m[7] = d2 * d3 * d6 / 8;

                if (derivate)
                {
                    dm1[0] = d3 * d5 / 8;
                    dm2[0] = d1 * d5 / 8;
                    dm3[0] = d1 * d3 / 8;
                    dm1[1] = d4 * d5 / 8;
                    // The derivative terms reuse earlier entries where only the sign of a vertex
                    // coordinate differs. That works only because they are filled in this order.
                    dm2[1] = -dm2[0];
                    dm3[1] = d1 * d4 / 8;
                    dm1[2] = d4 * d6 / 8;
                    dm2[2] = -d1 * d6 / 8;
                    dm3[2] = -dm3[1];
                    dm1[3] = d3 * d6 / 8;
                    dm2[3] = -dm2[2];
                    dm3[3] = -dm3[0];
                    dm1[4] = -dm1[0];
                    dm2[4] = d2 * d5 / 8;
                    dm3[4] = d2 * d3 / 8;
                    dm1[5] = -dm1[1];
                    dm2[5] = -dm2[4];
                    dm3[5] = d2 * d4 / 8;
                    dm1[6] = -dm1[2];
                    dm2[6] = -d2 * d6 / 8;
                    dm3[6] = -dm3[5];
                    dm1[7] = -dm1[3];
                    dm2[7] = -dm2[6];
                    dm3[7] = -dm3[4];
                }
            }
            else if (tipo == 1)
            {
                double d1 = 1 + ci.a;
                double d2 = 1 - ci.a;
                double d3 = 1 + ci.b;
                double d4 = 1 - ci.b;

                // Bilinear weights that follow the cc order (1,1), (-1,1), (-1,-1), (1,-1). At ci
                // = (0,0) each weight is 1/4.
                m[0] = d1 * d3 / 4;
                m[1] = d2 * d3 / 4;
                m[2] = d2 * d4 / 4;
                m[3] = d1 * d4 / 4;

                if (derivate)
                {
                    dm1[0] = d3 / 4;
                    dm2[0] = d1 / 4;
                    dm1[1] = -dm1[0];
                    dm2[1] = d2 / 4;
                    dm1[2] = -d4 / 4;
                    dm2[2] = -dm2[1];
                    dm1[3] = -dm1[2];
                    dm2[3] = -dm2[0];
                }
            }
        }
    }
    /// <summary>
    /// Classe per la gestione degli output relativi ad una posizione qualsiasi di un elemento
    /// </summary>
    public class Position
    {
        public Point3d x { get; private set; }
        public Point3d dx1 { get; private set; }
        public Point3d dx2 { get; private set; }
        public Point3d dx3 { get; private set; }
        /// <summary>
        /// The 2D constructor leaves dx3 unset. X never uses it, and for the 4-node element it
        /// passes the zero dx3 through the four-argument constructor.
        /// </summary>
        public Position(Point3d x, Point3d dx1, Point3d dx2, Point3d dx3)
        {
            this.x = x;
            this.dx1 = dx1;
            this.dx2 = dx2;
            this.dx3 = dx3;
        }
        public Position(Point3d x, Point3d dx1, Point3d dx2)
        {
            this.x = x;
            this.dx1 = dx1;
            this.dx2 = dx2;
        }
        public Position(Point3d x)
        {
            this.x = x;
        }
    }
}
