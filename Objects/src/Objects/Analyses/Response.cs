using System;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Objects.Analyses;
using XNALibrary;

namespace Objects.Analyses
{
    /// <summary>
    /// Classe che tiene traccia dei valori massimi e minimi dei valori forniti in input.
    /// </summary>
    public class Response
    {
        /// <summary>
        /// Null until the first SetValues call, which seeds both bounds with that first value.
        /// </summary>
        double? _minValue;
        double? _maxValue;
        ResponseTypeEnum _responseType;

        /// <summary>
        /// valore minimo della risposta 
        /// </summary>
        public double? MinValue { get { return _minValue; } set { _minValue = value; } }

        /// <summary>
        /// valore massimo della risposta 
        /// </summary>
        public double? MaxValue { get { return _maxValue; } set { _maxValue = value; } }

        /// <summary>
        /// Tipo della risposta.
        /// </summary>
        public ResponseTypeEnum ResponseType { get { return _responseType; } set { _responseType = value; } }

        /// <summary>
        /// Selettore della risposta da conservare
        /// </summary>
        /// <param name="ResponseType"></param>
        public Response(ResponseTypeEnum ResponseType)
        {
            _responseType = ResponseType;
        }

        /// <summary>
        /// Ripristino dello stato precedentemente salvato
        /// </summary>
        /// <param name="ResponseType"></param>
        public Response(ResponseTypeEnum ResponseType, double MaxValue, double MinValue)
        {
            // Restores a saved state; both bounds are then set, so later calls only widen the
            // range.
            _responseType = ResponseType;
            _maxValue = MaxValue;
            _minValue = MinValue;
        }

        /// <summary>
        /// Aggiorna i valori minimo e massimo, azzerando i valori sotto tolleranza
        /// </summary>
        /// <param name="Val"></param>
        /// <param name="DimensionalFigure"></param>
        public void SetValues(double Val, DimensionalFigureEnum DimensionalFigure)
        {
            // Values below the tolerance for their quantity are snapped to zero before comparison,
            // so noise around zero does not set tiny non-zero bounds. Other quantity kinds pass
            // through unchanged.
            switch (DimensionalFigure)
            {
                case DimensionalFigureEnum.Force:
                    if (Math.Abs(Val) < DefaultValues.TollZeroForce) Val = 0;
                    break;
                case DimensionalFigureEnum.Tension:
                    if (Math.Abs(Val) < DefaultValues.TollZeroTension) Val = 0;
                    break;
            }

            // A NaN input seeds or propagates NaN, because Math.Min and Math.Max return NaN when
            // either argument is NaN.
            if (!_minValue.HasValue)
            {
                _minValue = Val;
            }
            else
            {
                _minValue = Math.Min((double)_minValue, Val);
            }

            if (!_maxValue.HasValue)
            {
                _maxValue = Val;
            }
            else
            {
                _maxValue = Math.Max((double)_maxValue, Val);
            }
        }
    }
}
