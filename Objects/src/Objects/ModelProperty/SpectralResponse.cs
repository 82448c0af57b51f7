using TeltaZo;
using System;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using UtilityLibrary.Matematics;
using System.ComponentModel;

namespace Objects.ModelProperty
{
    /// <summary>
    /// [Serializable] Classe base che definisce le funzionalità degli spettri.
    /// </summary>
    [Serializable()]
    public class SpectralResponse
    {
        /// <summary>
        /// Handlers receive the sender and a flag telling whether the spectrum itself must be
        /// recomputed or only the data changed.
        /// </summary>
        public delegate void IsGeometryModifiedEventHandler(object sender, bool e);
        public event IsGeometryModifiedEventHandler IsModifiedEvent;


        protected int _key;
        protected string _name;
        protected bool _custom;

        /// <summary>
        /// Metodo "notifyer" delle modifiche dell'oggetto. Non richiama nessun delegate se gli eventi sono sospesi.
        /// </summary>
        /// <param name="updSpectrum">Indica se lo spettro deve essere aggiornato.</param>
        protected virtual void IsModified(bool updSpectrum)
        {
            // While events are suspended no handler runs, so changes made in that window are never
            // reported.
            if (Element.SuspendEvents) return;
            if (IsModifiedEvent != null) IsModifiedEvent(this, updSpectrum);
        }


        /// <summary>
        /// La chiave primaria del database riferita alla risposta spettrale.
        /// </summary>
        public virtual int Key { get => _key; set => _key = value; }

        /// <summary>
        /// Il nome della risposta spettrale.
        /// </summary>
        public virtual string Name { get => _name; set => _name = value; }
       
        /// <summary>
        /// Spectrum is custom (it is not mathematically defined following known GMS. It needs the coordinates of Tb, Tc, Td corners).
        /// </summary>
        [Browsable(false), SavedToDb("dbo.SeismicCriteria")]
        public virtual bool Custom { get => _custom; set => _custom = value; }

        /// <summary>
        /// Restituisce il periodo caratteristico del tratto centrale dello spettro (super)
        /// </summary>
        public virtual double GetTb()
        {
            return 0;
        }
        
        public virtual double GetTc()
        {
            return 0;
        }

        public virtual double GetTd()
        {
            return 0;
        }

        /// <summary>
        /// Null means the spectrum has no period table; GetData and GetAdsrData then return null
        /// arrays instead of empty ones.
        /// </summary>
        public virtual double[] GetT()
        {
            return null;
        }

        public void GetData(out double[] ValT, out double[] ValA)
        {
            ValT = GetT();
            ValA = null;
            if (ValT != null)
            {
                int count = ValT.Length;
                ValA = new double[count];

                for (int i = 0; i < count; i++)
                {
                    // Periods are narrowed to float, so acceleration is read at a period that may
                    // differ slightly from the stored double.
                    ValA[i] = A((float)ValT[i]);
                }
            }
        }

        /// <summary>
        /// Conversion order matters: values are first multiplied by g, and only then converted from
        /// base units, and only when unitless is false; with unitless true the unitset is ignored.
        /// </summary>
        public void GetAdsrData(out double[] ValD, out double[] ValA, bool unitless = true, UnitSet unitset = null)
        {
            double[] ValT = GetT();
            ValA = null;
            ValD = null;
            if (ValT != null)
            {
                int count = ValT.Length;

                ValA = new double[count];
                ValD = new double[count];
                for (int i = 0; i < count; i++)
                {
                    ValA[i] = A((float)ValT[i]);
                    ValD[i] = D((float)ValT[i]);
                    if (!unitless)
                    {
                        ValA[i] *= Operations.g;
                        // Displacement is also multiplied by g because D is built from A, which is
                        // expressed as a fraction of g.
                        ValD[i] *= Operations.g;
                        if(unitset != null)
                        {
                            ValA[i] = unitset.ConvertFromBase(ValA[i], DimensionalFigureEnum.Acceleration);
                            ValD[i] = unitset.ConvertFromBase(ValD[i], DimensionalFigureEnum.Len);
                        }
                    }
                }
            }
        }

        public virtual float A(float T)
        {
            return 0;
        }

        public virtual float A(float T, float PGA)
        {
            return 0;
        }

        public virtual float V(float T, float PGA)
        {
            // Pseudo-velocity from acceleration: V = A·T/(2π); for A = 0.5 and T = 1 s this gives
            // about 0.0796.
            return A(T, PGA) * (T / (2 * (float)Math.PI));
        }

        public virtual float V(float T)
        {
            return A(T) * (T / (2 * (float)Math.PI));
        }

        public virtual float D(float T)
        {
            // Pseudo-displacement: D = A·(T/2π)²; for A = 0.5 and T = 1 s this gives about 0.0127.
            return A(T) * Operations.sq(T / (2 * (float)Math.PI));
        }

        public virtual float D(float T, float PGA)
        {
            return A(T, PGA) * Operations.sq(T / (2 * (float)Math.PI));
        }

        public virtual float PGA()
        {
            return 0;
        }

        /// <summary>
        /// Nome standard della risposta spettrale in base alla sua proprietà "Custom".
        /// </summary>
        public virtual string PvrToString()
        {
            return "Custom";
        }

        /// <summary>
        /// Tr standard della risposta spettrale in base alla sua proprietà "Custom".
        /// </summary>
        public virtual string TrToString()
        {
            return "Custom";
        }

        /// <summary>
        /// Stringa rappresentativa del parametro "Ag" della risposta spettrale in base alla sua proprietà "Custom".
        /// </summary>
        public virtual string AgToString()
        {
            return "Custom";
        }

        /// <summary>
        /// Ottiene il valore di ritorno da utilizzare per il calcolo.
        /// </summary>
        public virtual float getTr()
        {
            return 0;
        }
    }
}
