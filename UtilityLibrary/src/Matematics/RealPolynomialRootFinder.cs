using System;
using System.Collections.Generic;
using System.Numerics;

namespace UtilityLibrary.Matematics
{
    /// <summary>
    /// Roots of a real polynomial, coefficients from the highest power down. Real quadratic
    /// factors are split off by Bairstow's method, so a real root has an imaginary part of exactly 0.
    /// </summary>
    public static class RealPolynomialRootFinder
    {
        public static List<Complex> FindRoots(params double[] coefficients)
        {
            var roots = new List<Complex>();
            int s = 0;
            while (s < coefficients.Length && coefficients[s] == 0) s++;
            var a = new List<double>();
            for (int i = s; i < coefficients.Length; i++) a.Add(coefficients[i] / coefficients[s]);
            while (a.Count > 1 && a[a.Count - 1] == 0) { roots.Add(Complex.Zero); a.RemoveAt(a.Count - 1); }
            while (a.Count > 3)
            {
                // factor x^2 - r x - t of a, quotient b
                int n = a.Count - 1;
                double[] b = new double[n + 1], c = new double[n + 1];
                double r = 0, t = 0;
                for (int attempt = 0; attempt < 20; attempt++)
                {
                    r = Math.Cos(attempt * 2.4) * (1 + attempt * 0.5); t = Math.Sin(attempt * 2.4) * (1 + attempt * 0.5);
                    bool done = false;
                    for (int it = 0; it < 500 && !done; it++)
                    {
                        b[0] = c[0] = 1;
                        b[1] = a[1] + r; c[1] = b[1] + r;
                        for (int k = 2; k <= n; k++)
                        {
                            b[k] = a[k] + r * b[k - 1] + t * b[k - 2];
                            c[k] = b[k] + r * c[k - 1] + t * c[k - 2];
                        }
                        double det = c[n - 2] * c[n - 2] - c[n - 1] * c[n - 3];
                        if (det == 0) break;
                        double dr = (-b[n - 1] * c[n - 2] + b[n] * c[n - 3]) / det;
                        double dt = (-b[n] * c[n - 2] + b[n - 1] * c[n - 1]) / det;
                        r += dr; t += dt;
                        done = Math.Abs(dr) <= 1e-14 * (1 + Math.Abs(r)) && Math.Abs(dt) <= 1e-14 * (1 + Math.Abs(t));
                    }
                    if (done) break;
                }
                AddQuadratic(roots, 1, -r, -t);
                // quotient for the final r, t
                b[0] = 1; b[1] = a[1] + r;
                for (int k = 2; k <= n - 2; k++) b[k] = a[k] + r * b[k - 1] + t * b[k - 2];
                a = new List<double>(b).GetRange(0, n - 1);
            }
            if (a.Count == 3) AddQuadratic(roots, a[0], a[1], a[2]);
            else if (a.Count == 2) roots.Add(new Complex(-a[1] / a[0], 0));
            return roots;
        }

        private static void AddQuadratic(List<Complex> roots, double a, double b, double c)
        {
            double d = b * b - 4 * a * c;
            if (d >= 0)
            {
                double q = -0.5 * (b + (b >= 0 ? Math.Sqrt(d) : -Math.Sqrt(d)));
                roots.Add(new Complex(q / a, 0));
                roots.Add(new Complex(q != 0 ? c / q : 0, 0));
            }
            else
            {
                roots.Add(new Complex(-b / (2 * a), Math.Sqrt(-d) / (2 * a)));
                roots.Add(new Complex(-b / (2 * a), -Math.Sqrt(-d) / (2 * a)));
            }
        }
    }
}
