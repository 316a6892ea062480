internal sealed partial class dje_qFMRS64UN9F8U8EEYNVEGV3NYCMAFCBXW4UM7ND6LVPT82GM67U2Q_ejd
{
    /// <summary>
    /// A static holder that cannot be instantiated. Because it is private, only code inside the
    /// enclosing partial class, in any of its parts, can reach its fields. The public modifier on
    /// each field therefore widens nothing past that class. It declares 205 fields, all public
    /// static and of type dkc, and it has no methods and no static constructor.
    /// </summary>
    private static class dkh
    {
        /// <summary>
        /// None of these fields has an initializer, so each one starts at dkc's default value until
        /// code in the enclosing class assigns it. Reading a field before that assignment returns
        /// that default. Each field is static, so it is a single slot shared across the whole
        /// process, not one per instance of the enclosing class.
        /// </summary>
        public static dkc akik;
        /// <summary>
        /// Each field is a separate slot with nothing linking it to its neighbours. Assigning or
        /// reading one never touches another, and the order of declaration carries no meaning in
        /// the code shown.
        /// </summary>
        public static dkc akil;
        public static dkc akim;
        public static dkc akin;
        public static dkc akio;
        public static dkc akip;
        public static dkc akiq;
        public static dkc akir;
        public static dkc akis;
        public static dkc akit;
        public static dkc akiu;
        public static dkc akiv;
        public static dkc akiw;
        public static dkc akix;
        public static dkc akiy;
        public static dkc akiz;
        public static dkc akja;
        public static dkc akjb;
        public static dkc akjc;
        public static dkc akjd;
        public static dkc akje;
        public static dkc akjf;
        public static dkc akjg;
        public static dkc akjh;
        public static dkc akji;
        public static dkc akjj;
        public static dkc akjk;
        public static dkc akjl;
        public static dkc akjm;
        public static dkc akjn;
        public static dkc akjo;
        public static dkc akjp;
        public static dkc akjq;
        public static dkc akjr;
        public static dkc akjs;
        public static dkc akjt;
        public static dkc akju;
        public static dkc akjv;
        public static dkc akjw;
        public static dkc akjx;
        public static dkc akjy;
        public static dkc akjz;
        public static dkc akka;
        public static dkc akkb;
        public static dkc akkc;
        public static dkc akkd;
        public static dkc akke;
        public static dkc akkf;
        public static dkc akkg;
        public static dkc akkh;
        public static dkc akki;
        public static dkc akkj;
        public static dkc akkk;
        public static dkc akkl;
        public static dkc akkm;
        public static dkc akkn;
        public static dkc akko;
        public static dkc akkp;
        public static dkc akkq;
        public static dkc akkr;
        public static dkc akks;
        public static dkc akkt;
        public static dkc akku;
        public static dkc akkv;
        public static dkc akkw;
        public static dkc akkx;
        public static dkc akky;
        public static dkc akkz;
        public static dkc akla;
        public static dkc aklb;
        public static dkc aklc;
        public static dkc akld;
        public static dkc akle;
        public static dkc aklf;
        public static dkc aklg;
        public static dkc aklh;
        public static dkc akli;
        public static dkc aklj;
        public static dkc aklk;
        public static dkc akll;
        public static dkc aklm;
        public static dkc akln;
        public static dkc aklo;
        public static dkc aklp;
        public static dkc aklq;
        public static dkc aklr;
        public static dkc akls;
        public static dkc aklt;
        public static dkc aklu;
        public static dkc aklv;
        public static dkc aklw;
        public static dkc aklx;
        public static dkc akly;
        public static dkc aklz;
        public static dkc akma;
        public static dkc akmb;
        public static dkc akmc;
        public static dkc akmd;
        public static dkc akme;
        public static dkc akmf;
        public static dkc akmg;
        public static dkc akmh;
        /// <summary>
        /// None of the fields is readonly or const. The enclosing class may assign any of them more
        /// than once, and every later read sees whatever value was stored last.
        /// </summary>
        public static dkc akmi;
        public static dkc akmj;
        public static dkc akmk;
        public static dkc akml;
        public static dkc akmm;
        public static dkc akmn;
        public static dkc akmo;
        public static dkc akmp;
        public static dkc akmq;
        public static dkc akmr;
        public static dkc akms;
        public static dkc akmt;
        public static dkc akmu;
        public static dkc akmv;
        public static dkc akmw;
        public static dkc akmx;
        public static dkc akmy;
        public static dkc akmz;
        public static dkc akna;
        public static dkc aknb;
        public static dkc aknc;
        public static dkc aknd;
        public static dkc akne;
        public static dkc aknf;
        public static dkc akng;
        public static dkc aknh;
        public static dkc akni;
        public static dkc aknj;
        public static dkc aknk;
        public static dkc aknl;
        public static dkc aknm;
        public static dkc aknn;
        public static dkc akno;
        public static dkc aknp;
        public static dkc aknq;
        public static dkc aknr;
        public static dkc akns;
        public static dkc aknt;
        public static dkc aknu;
        public static dkc aknv;
        public static dkc aknw;
        public static dkc aknx;
        public static dkc akny;
        public static dkc aknz;
        public static dkc akoa;
        public static dkc akob;
        public static dkc akoc;
        public static dkc akod;
        public static dkc akoe;
        public static dkc akof;
        public static dkc akog;
        public static dkc akoh;
        public static dkc akoi;
        public static dkc akoj;
        public static dkc akok;
        public static dkc akol;
        public static dkc akom;
        public static dkc akon;
        public static dkc akoo;
        public static dkc akop;
        public static dkc akoq;
        public static dkc akor;
        public static dkc akos;
        public static dkc akot;
        public static dkc akou;
        public static dkc akov;
        public static dkc akow;
        public static dkc akox;
        public static dkc akoy;
        public static dkc akoz;
        public static dkc akpa;
        public static dkc akpb;
        public static dkc akpc;
        public static dkc akpd;
        public static dkc akpe;
        public static dkc akpf;
        public static dkc akpg;
        public static dkc akph;
        public static dkc akpi;
        public static dkc akpj;
        public static dkc akpk;
        public static dkc akpl;
        public static dkc akpm;
        public static dkc akpn;
        public static dkc akpo;
        public static dkc akpp;
        public static dkc akpq;
        public static dkc akpr;
        public static dkc akps;
        public static dkc akpt;
        public static dkc akpu;
        public static dkc akpv;
        public static dkc akpw;
        public static dkc akpx;
        public static dkc akpy;
        public static dkc akpz;
        public static dkc akqa;
        public static dkc akqb;
        public static dkc akqc;
        public static dkc akqd;
        public static dkc akqe;
        public static dkc akqf;
        /// <summary>
        /// The last field. The names follow a letter sequence that begins at akik, and every name
        /// must be unique within this class. To add a field, pick a name not already declared here,
        /// or the compiler rejects the duplicate.
        /// </summary>
        public static dkc akqg;
    }
}
