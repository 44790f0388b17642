/*
 * Plain data holders with no behaviour: ST_OKC_Belge nests one ST_OKC_BelgeTipi, one
 * ST_BilgiFisleri and one ST_Diger. ST_Diger reuses ST_OKC_BelgeTipi for five more fields, so the
 * same nine-string shape appears six times in one ST_OKC_Belge. ST_FUNCTION_PARAMETERS bundles an
 * EKUNo, a password pair, and start and finish points, each point carrying ZNo, FNo, date and
 * time. All of these are structs, so assigning or passing one copies every nested struct field by
 * value; the string fields inside still refer to the same string objects.
 */
namespace GmpSampleSim
{
    public struct ST_OKC_Belge
    {
        public ST_OKC_BelgeTipi stOKCFisi;
        public ST_BilgiFisleri stBilgiFisleri;
        public ST_Diger stDiger;
    }

    public struct ST_OKC_BelgeTipi
    {
        public string Baslangic;
        public string Bitis;
        public string DigerBaslama;
        public string DigerBitis;
        public string Iptal;
        public string FaturaBaslangic;
        public string FaturaBitis;
        public string MMBaslangic;
        public string MMBitis;
    }

    public struct ST_BilgiFisleri
    {
        /// <summary>
        /// Every count and amount is held as text in ST_BilgiFisi, so arithmetic on these fields
        /// needs parsing first, and a default instance has null in both strings.
        /// </summary>
        public ST_BilgiFisi stSatisToplami;
        public ST_BilgiFisi stIptalToplami;
        public ST_BilgiFisi stIadeToplami;
        public ST_BilgiFisi stToplam;
        public ST_BilgiFisi stIndirimToplami;
        public ST_BilgiFisi stArttirimToplami;
        public ST_BilgiFisi stKDVDahilToplam;
        public ST_BilgiFisi stKDVHaricToplam;
        public ST_BilgiFisi stKDVToplam;
        /// <summary>
        /// The six KDV groups are separate named fields rather than an array, so code that walks
        /// them must name each of stKDVGroup1 to stKDVGroup6 in turn.
        /// </summary>
        public ST_KDV_Grubu stKDVGroup1;
        public ST_KDV_Grubu stKDVGroup2;
        public ST_KDV_Grubu stKDVGroup3;
        public ST_KDV_Grubu stKDVGroup4;
        public ST_KDV_Grubu stKDVGroup5;
        public ST_KDV_Grubu stKDVGroup6;
        public ST_BilgiFisi stNakit;
        public ST_BilgiFisi stKrediKarti;
        public ST_BilgiFisi stCek;
        public ST_BilgiFisi stKuponYemekCeki;
        public ST_BilgiFisi stYabanciDv;
        public ST_BilgiFisi stOdemeToplami;
        public ST_BilgiFisi stParapuan;
        public ST_BilgiFisi stParaPuanYukleme;
        public ST_BilgiFisi stHesap;
        public ST_BilgiFisi stAcikHesap;
        public ST_BilgiFisi stMmToplami;
        public ST_BilgiFisi stFaturaToplami;
        public ST_BilgiFisi stOtv;
        public ST_BilgiFisi stOtvliKalemler;
    }

    public struct ST_BilgiFisi
    {
        public string Adedi;
        public string ToplamTutari;
    }

    public struct ST_KDV_Grubu
    {
        public string VergiToplamTutari;
        public string VergiOrani;
        public string VergiToplamKDV;
    }

    public struct ST_Diger
    {
        public ST_OKC_BelgeTipi stFatura;
        public ST_OKC_BelgeTipi stSMM;
        public ST_OKC_BelgeTipi stGiderPusulasi;
        public ST_OKC_BelgeTipi stMM;
        public ST_OKC_BelgeTipi stBilet;
    }

    public struct ST_FUNCTION_PARAMETERS
    {
        public uint EKUNo;

        public ST_FUNCTION_PARAMETERS_PASSWORD Password;

        public ST_FUNCTION_PARAMETERS_POINT start;

        public ST_FUNCTION_PARAMETERS_POINT finish;
    }

    public struct ST_FUNCTION_PARAMETERS_PASSWORD
    {
        public string supervisor;

        public string cashier;
    }

    public struct ST_FUNCTION_PARAMETERS_POINT
    {
        public uint ZNo;

        public uint FNo;

        public ST_DATE date;

        public ST_TIME time;
    }

    public struct ST_DATE
    {
        public byte day;
        public byte month;
        public ushort year;
    }

    /// <summary>
    /// Field order differs from ST_DATE, which puts day before month before year, so code that
    /// copies between the two must map fields by name, not by position.
    /// </summary>
    public struct ST_DATE_TIME
    {
        public ushort year;
        public byte month;
        public byte day;
        public byte hour;
        public byte minute;
        public byte second;
    }

    public struct ST_FILE
    {
        public string fileName;
        public int fileSize;
    }
}
