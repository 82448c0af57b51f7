using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonObject
{
    public class GeometryVaultLoadTemplate
    {
        private List<filling> _strati;

        public List<filling> Strati
        {
            get { return _strati; }
            set { _strati = value; }
        }

        public GeometryVaultLoadTemplate()
        {
            Init();
        }

        /// <summary>
        /// Init
        /// </summary>
        public void Init()
        {
            // Replaces the list with a new empty one; references held to the old list keep the old
            // layers.
            this._strati = new List<filling>();
        }

        /// <summary>
        /// Riordina gli strati secondo il parametro Zmax
        /// che risulta essere crescente nella lista
        /// </summary>
        public void OrderStratiByZmax()
        {
            // The sorted copy is materialized before Clear, so the layers are preserved.
            var ReOrder = _strati.OrderBy(x => x.Zmax).ToList();
            _strati.Clear();
            foreach (var item in ReOrder)
            {
                _strati.Add(item);
            }
        }
        /// <summary>
        /// Riordina gli strati secondo il parametro Zmin
        /// che risulta essere crescente nella lista
        /// </summary>
        public void OrderByZmin()
        {
            var ReOrder = _strati.OrderBy(x => x.Zmin).ToList();
            _strati.Clear();
            foreach (var item in ReOrder)
            {
                _strati.Add(item);
            }
        }
        /// <summary>
        /// Restituisce la Z massima (oppure minima) più bassa di quella inserita come parametro
        /// </summary>
        /// <param name="Zin">Quota di riferimento </param>
        /// <param name="Zout">Quota massima più bassa di quella inserita come parametro</param>
        /// <param name="FillingOut">Informazioi relative allo strato con Zout</param>
        public bool FindZminorThan(float Zin, out float Zout, out filling FillingOut)
        {
            bool myReturn = false;
            FillingOut = null;
            Zout = 0;
            if (_strati.Count == 0) return myReturn;
            // Sorting by Zmax is required because TakeWhile stops at the first layer that fails
            // the test.
            var xStrati = _strati.OrderBy(x => x.Zmax);

            // Ricerca delle quota Zmax più bassa 
            var result = xStrati.TakeWhile(x => x.Zmax < Zin);
            // With layers (0,2) and (2,5) and Zin = 4, the first pass gives Zout = 2. With Zin =
            // 1, no Zmax is below 1, so the Zmin pass gives Zout = 0.
            if (result.Count() > 0)
            {
                Zout = result.Last().Zmax;
                FillingOut = result.Last();
                myReturn = true;
            }
            if (!myReturn)
            {
                // Ricerca delle quota Zmin più bassa 
                result = xStrati.TakeWhile(x => x.Zmin < Zin);
                if (result.Count() > 0)
                {
                    Zout = result.Last().Zmin;
                    FillingOut = result.Last();
                    myReturn = true;
                }
            }
            return myReturn;
        }

        /// <summary>
        /// Restituisce la Z massima (oppure minima) più alta di quella inserita come parametro
        /// </summary>
        /// <param name="Zin">Quota di riferimento </param>
        /// <param name="Zout">Quota massima più alta di quella inserita come parametro</param>
        /// <param name="FillingOut">Informazioi relative allo strato con Zout</param>
        public bool FindZmajorThan(float Zin, out float Zout, out filling FillingOut)
        {
            bool myReturn = false;
            FillingOut = null;
            Zout = 0;
            if (_strati.Count == 0) return myReturn;
            // The list is sorted by Zmin, and SkipWhile drops the leading layers until the first
            // one that passes the test.
            var xStrati = _strati.OrderBy(x => x.Zmin);
            // Ricerca delle quota Zmax più alta 
            var result = xStrati.SkipWhile(x => x.Zmin < Zin);
            // With layers (0,2) and (2,5) and Zin = 2, the layer (0,2) is skipped and Zout = 2,
            // the Zmin of (2,5).
            if (result.Count() > 0)
            {
                Zout = result.First().Zmin;
                FillingOut = result.First();
                myReturn = true;
            }
            if (!myReturn)
            {
                // Ricerca delle quota Zmin più alta 
                result = xStrati.SkipWhile(x => x.Zmax <= Zin);
                if (result.Count() > 0)
                {
                    Zout = result.First().Zmax;
                    FillingOut = result.First();
                    myReturn = true;
                }
            }
            return myReturn;
        }

    }
}
