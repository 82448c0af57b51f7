using TeltaZo;
using System;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Posizione dei veicoli
    /// </summary>
    [Serializable()]
    public class VehiclePosition
    {

        /// <summary>
        /// Plain fields behind properties, so binary serialisation of this Serializable type stores
        /// these names.
        /// </summary>
        private int _key;
        private int _schema;
        private int _position;
        private int _corsia;
        private double _abscissa;

        /// <summary>
        /// Chiave univoca della posizione
        /// </summary>
        [SavedToDb("dbo.VehiclePosition")]
        [Serialize("Key"), IndexDb(true)]
        public int Key
        {
            // Key, Schema, Position and Corsia are all marked as indexed, so together they form
            // the row's identity.
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// Chiave univoca dello schema
        /// </summary>
        [SavedToDb("dbo.VehiclePosition")]
        [Serialize("Schema"), IndexDb(true)]
        public int Schema
        {
            get { return _schema; }
            set { _schema = value; }
        }

        /// <summary>
        /// indica la posizione del veicolo sulla corsia. i valori previsti per ogni corsia sono:
        /// 1 mezzo previsto sulla corsia oppure carico largo a coda in senso longitudinale
        /// 2 carico largo con il senso verso l'arrivo e con il pezzo disposto trasversalmente
        /// 3 carico sempre largo e con due mezzi paralleli all'arrivo
        /// 4 due mezzi nella condizione asimmetrica
        /// 5 carico a ponte e con due mezzi paralleli all'arrivo
        /// </summary>
        [SavedToDb("dbo.VehiclePosition")]
        [Serialize("Position"), IndexDb(true)]
        public int Position
        {
            // Only the values 1 to 5 described above are expected; nothing here enforces that
            // range.
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// numero della corsia
        /// </summary>
        [SavedToDb("dbo.VehiclePosition")]
        [Serialize("Corsia"), IndexDb(true)]
        public int Corsia
        {
            get { return _corsia; }
            set { _corsia = value; }
        }

        /// <summary>
        /// ascissa dell'asse del mezzo sul ponte in conzione di minimo sforzo
        /// </summary>
        [SavedToDb("dbo.VehiclePosition")]
        [Serialize("Abscissa")]
        public double Abscissa
        {
            // Double precision, unlike the float geometry of Span.
            get { return _abscissa; }
            set { _abscissa = value; }
        }


        /// <summary>
        /// The parameterless constructor is needed for the attribute-driven loading.
        /// </summary>
        public VehiclePosition()
        {

        }

    }
}
