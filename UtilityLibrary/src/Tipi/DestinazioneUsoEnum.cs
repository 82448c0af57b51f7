/*
 * Uses numbered 1 to 20 with no gaps, each marked Serialize. Numbering starts at 1, so the default
 * value 0 names no member. Each of the first twelve has a comment repeating its value.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum DestinazioneUsoEnum
    {
        //1
        [Serialize]
        AmbienteUsoResidenziale = 1,

        //2
        [Serialize]
        UfficiNonApertiAlPubblico = 2,

        //3
        [Serialize]
        UfficiApertiAlPubblico = 3,

        //4
		[Serialize]
		OspedaliRistorantiEcc = 4,

        //5
		[Serialize]
		BalconiBallatoi = 5,

        //6
		[Serialize]
		AmbientiSuscettibiliDiAffollamento = 6,

        //7
		[Serialize]
        Negozi = 7,

		//8
        [Serialize]
        CentriCommercialiMercatiEcc = 8,

        //9
        [Serialize]
        BibliotecheArchiviMagazziniEcc = 9,

        //10
        [Serialize]
        AmbientiUsoIndustriale = 10,

        //11
        [Serialize]
        RimesseParcheggiMinore30 = 11,

        //12
        [Serialize]
        RimesseParcheggiMaggiore30 = 12,

        /// <summary>
        /// From 13 on, the entries have no matching number comment, but the values continue in
        /// step: 13, 14, 15.
        /// </summary>
        [Serialize]
        CopertureSolaManutenzione = 13,

        [Serialize]
        CoperturePraticabili = 14,

        [Serialize]
        CopertureSpeciali = 15,

        [Serialize]
        Vento = 16,

        /// <summary>
        /// 17 and 18 are a pair split by the 1000 threshold in their names.
        /// </summary>
        [Serialize]
        NeveQuotaMinore1000 = 17,

        [Serialize]
        NeveQuotaMaggiore1000 = 18,

        [Serialize]
        Variazionitermiche = 19,

        /// <summary>
        /// User = 20 is the highest value, so an integer cast from outside 1 to 20 names no member.
        /// </summary>
        [Serialize]
        User = 20
    }
}
