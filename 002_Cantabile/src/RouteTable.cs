/*
 * Builds a lookup table from an int key to a Route. For each member of a ServiceContainer, the
 * member's ehf() result is the key, and the value is a Route that pairs that member with a
 * RouteHandler built from one named method. The method shown keeps no state of its own: it reads
 * from services, fills a local dictionary and returns it, so each call yields a new, separately
 * owned map of 205 entries. Entries go in through Dictionary.Add, so the ehf() values of all
 * members must differ from one another, and a single collision aborts the whole build.
 */
using System.Collections.Generic;

internal sealed partial class RouteTable
{
    /// <summary>
    /// Returns a newly built dictionary on each call. Every entry is made in the same three steps:
    /// the member is read into id, its key is taken from id.ehf(), and Dictionary.Add stores a new
    /// Route built from the same member and a handler. Callers look routes up by the int key. A
    /// RouteKey whose ehf() value is not among the 205 keys here will miss. Rebuilding by calling
    /// this again creates new Route objects; earlier maps are not updated.
    /// </summary>
    private static Dictionary<int, Route> ajax(ServiceContainer services)
    {
        // 256 is only the starting capacity. This method adds 205 entries, so the map does not
        // need to grow while it is filled. A new pair added here would still fit until the count
        // passes that capacity, and after that the dictionary resizes on its own.
        var map = new Dictionary<int, Route>(256);
        // A single local that is reassigned for every pair. Each value it holds is used only for
        // that pair's key, and it is overwritten by the next assignment. Nothing reads it after
        // the last Add.
        RouteKey id;

        // First entry, so map.Count goes from 0 to 1. If services is a null reference, this read
        // faults before anything is added, and the method returns no partial map.
        id = services.dsh;
        // The key and the first Route argument are read from the same member. A lookup by
        // id.ehf() yields the Route stored here, which carries that same RouteKey.
        map.Add(id.ehf(), new Route(services.dsh, new RouteHandler(ajal)));

        // Arguments are evaluated left to right. The key from id.ehf() is computed first, then the
        // Route is constructed, and Add runs last. If ehf() or the Route constructor throws, this
        // pair adds nothing and the exception leaves the method.
        id = services.dqy;
        map.Add(id.ehf(), new Route(services.dqy, new RouteHandler(ajcc)));

        // Dictionary.Add throws ArgumentException when the key is already present. Because of
        // this, dwz's ehf() value must differ from the two keys added above. The same applies to
        // every later pair against all pairs before it, so the checks grow as the table grows.
        id = services.dwz;
        map.Add(id.ehf(), new Route(services.dwz, new RouteHandler(ajcw)));

        // Nothing in this method records or validates the member. The key depends only on what
        // ehf() returns for dtk at the moment of this call.
        id = services.dtk;
        map.Add(id.ehf(), new Route(services.dtk, new RouteHandler(ajgp)));

        id = services.dws;
        map.Add(id.ehf(), new Route(services.dws, new RouteHandler(aixh)));

        id = services.dqo;
        map.Add(id.ehf(), new Route(services.dqo, new RouteHandler(ajbq)));

        id = services.dqc;
        map.Add(id.ehf(), new Route(services.dqc, new RouteHandler(ajcy)));

        id = services.dwe;
        map.Add(id.ehf(), new Route(services.dwe, new RouteHandler(aiwb)));

        id = services.dsw;
        map.Add(id.ehf(), new Route(services.dsw, new RouteHandler(aiyj)));

        // The key type is int, not RouteKey. Two different RouteKey members with the same ehf()
        // result therefore count as the same key and cannot both be registered, even if their
        // Routes and handlers differ.
        id = services.dty;
        map.Add(id.ehf(), new Route(services.dty, new RouteHandler(ajgc)));

        id = services.drn;
        map.Add(id.ehf(), new Route(services.drn, new RouteHandler(aizg)));

        id = services.dqf;
        map.Add(id.ehf(), new Route(services.dqf, new RouteHandler(ajgg)));

        id = services.dum;
        map.Add(id.ehf(), new Route(services.dum, new RouteHandler(ajhf)));

        id = services.dtd;
        map.Add(id.ehf(), new Route(services.dtd, new RouteHandler(ajav)));

        id = services.dux;
        map.Add(id.ehf(), new Route(services.dux, new RouteHandler(aiup)));

        id = services.dvv;
        map.Add(id.ehf(), new Route(services.dvv, new RouteHandler(aizr)));

        id = services.dxh;
        map.Add(id.ehf(), new Route(services.dxh, new RouteHandler(aixn)));

        id = services.dvq;
        map.Add(id.ehf(), new Route(services.dvq, new RouteHandler(ajab)));

        id = services.dqd;
        map.Add(id.ehf(), new Route(services.dqd, new RouteHandler(aiyh)));

        id = services.dtx;
        map.Add(id.ehf(), new Route(services.dtx, new RouteHandler(aiwr)));

        id = services.dsr;
        map.Add(id.ehf(), new Route(services.dsr, new RouteHandler(aizb)));

        id = services.dww;
        map.Add(id.ehf(), new Route(services.dww, new RouteHandler(ajfx)));

        id = services.dvu;
        map.Add(id.ehf(), new Route(services.dvu, new RouteHandler(ajbk)));

        id = services.dqi;
        map.Add(id.ehf(), new Route(services.dqi, new RouteHandler(ajdl)));

        id = services.dtb;
        map.Add(id.ehf(), new Route(services.dtb, new RouteHandler(ajfo)));

        id = services.dvm;
        map.Add(id.ehf(), new Route(services.dvm, new RouteHandler(ajcn)));

        id = services.dte;
        map.Add(id.ehf(), new Route(services.dte, new RouteHandler(aizv)));

        id = services.dsq;
        map.Add(id.ehf(), new Route(services.dsq, new RouteHandler(aiwe)));

        id = services.dwj;
        map.Add(id.ehf(), new Route(services.dwj, new RouteHandler(aivm)));

        // This Add is the 30th, so map.Count is 30 once it returns. If a duplicate key is found at
        // any later pair, these 30 entries are discarded together with the local map.
        id = services.dpy;
        map.Add(id.ehf(), new Route(services.dpy, new RouteHandler(ajgi)));

        id = services.dxc;
        map.Add(id.ehf(), new Route(services.dxc, new RouteHandler(aiya)));

        id = services.dtv;
        map.Add(id.ehf(), new Route(services.dtv, new RouteHandler(ajbm)));

        id = services.dtp;
        map.Add(id.ehf(), new Route(services.dtp, new RouteHandler(aivh)));

        id = services.drr;
        map.Add(id.ehf(), new Route(services.drr, new RouteHandler(ajbd)));

        id = services.dqa;
        map.Add(id.ehf(), new Route(services.dqa, new RouteHandler(ajcd)));

        id = services.dtn;
        map.Add(id.ehf(), new Route(services.dtn, new RouteHandler(aixo)));

        id = services.dry;
        map.Add(id.ehf(), new Route(services.dry, new RouteHandler(aiut)));

        id = services.dwc;
        map.Add(id.ehf(), new Route(services.dwc, new RouteHandler(ajci)));

        id = services.drx;
        map.Add(id.ehf(), new Route(services.drx, new RouteHandler(ajbr)));

        id = services.drq;
        map.Add(id.ehf(), new Route(services.drq, new RouteHandler(ajaq)));

        id = services.dwh;
        map.Add(id.ehf(), new Route(services.dwh, new RouteHandler(aiua)));

        id = services.dsb;
        map.Add(id.ehf(), new Route(services.dsb, new RouteHandler(aitt)));

        id = services.dss;
        map.Add(id.ehf(), new Route(services.dss, new RouteHandler(ajcu)));

        id = services.dqq;
        map.Add(id.ehf(), new Route(services.dqq, new RouteHandler(aivb)));

        id = services.drv;
        map.Add(id.ehf(), new Route(services.drv, new RouteHandler(ajez)));

        id = services.dqm;
        map.Add(id.ehf(), new Route(services.dqm, new RouteHandler(aivx)));

        id = services.dtc;
        map.Add(id.ehf(), new Route(services.dtc, new RouteHandler(ajgb)));

        id = services.dsy;
        map.Add(id.ehf(), new Route(services.dsy, new RouteHandler(aivy)));

        id = services.dso;
        map.Add(id.ehf(), new Route(services.dso, new RouteHandler(ajcx)));

        // This Add is the 50th entry. The table is built in one straight run with no branches, so
        // every member listed before this point is always present when a later entry is added.
        id = services.dxk;
        map.Add(id.ehf(), new Route(services.dxk, new RouteHandler(aiyv)));

        id = services.dpv;
        map.Add(id.ehf(), new Route(services.dpv, new RouteHandler(aiuz)));

        id = services.duf;
        map.Add(id.ehf(), new Route(services.duf, new RouteHandler(ajga)));

        id = services.dwu;
        map.Add(id.ehf(), new Route(services.dwu, new RouteHandler(ajhb)));

        id = services.dsi;
        map.Add(id.ehf(), new Route(services.dsi, new RouteHandler(ajaf)));

        id = services.dqp;
        map.Add(id.ehf(), new Route(services.dqp, new RouteHandler(aixx)));

        id = services.dsg;
        map.Add(id.ehf(), new Route(services.dsg, new RouteHandler(ajfd)));

        id = services.drb;
        map.Add(id.ehf(), new Route(services.drb, new RouteHandler(ajfr)));

        id = services.dtl;
        map.Add(id.ehf(), new Route(services.dtl, new RouteHandler(ajbp)));

        id = services.dtz;
        map.Add(id.ehf(), new Route(services.dtz, new RouteHandler(ajdr)));

        id = services.dvi;
        map.Add(id.ehf(), new Route(services.dvi, new RouteHandler(ajas)));

        id = services.dvf;
        map.Add(id.ehf(), new Route(services.dvf, new RouteHandler(ajev)));

        id = services.dqu;
        map.Add(id.ehf(), new Route(services.dqu, new RouteHandler(ajdw)));

        id = services.dpp;
        map.Add(id.ehf(), new Route(services.dpp, new RouteHandler(ajcz)));

        id = services.drt;
        map.Add(id.ehf(), new Route(services.drt, new RouteHandler(ajff)));

        // Each handler is constructed separately, even where the pattern repeats. The Route stores
        // its own member and handler, so changing one pair here has no effect on any other pair.
        id = services.dvj;
        map.Add(id.ehf(), new Route(services.dvj, new RouteHandler(ajbb)));

        id = services.dul;
        map.Add(id.ehf(), new Route(services.dul, new RouteHandler(aiwo)));

        id = services.dpo;
        map.Add(id.ehf(), new Route(services.dpo, new RouteHandler(aiwx)));

        id = services.dqe;
        map.Add(id.ehf(), new Route(services.dqe, new RouteHandler(ajet)));

        id = services.dxb;
        map.Add(id.ehf(), new Route(services.dxb, new RouteHandler(aity)));

        id = services.duh;
        map.Add(id.ehf(), new Route(services.duh, new RouteHandler(ajcl)));

        id = services.drg;
        map.Add(id.ehf(), new Route(services.drg, new RouteHandler(aiul)));

        id = services.dwf;
        map.Add(id.ehf(), new Route(services.dwf, new RouteHandler(aizu)));

        id = services.duk;
        map.Add(id.ehf(), new Route(services.duk, new RouteHandler(aizx)));

        id = services.dwx;
        map.Add(id.ehf(), new Route(services.dwx, new RouteHandler(ajeb)));

        id = services.dvt;
        map.Add(id.ehf(), new Route(services.dvt, new RouteHandler(aizm)));

        id = services.dwa;
        map.Add(id.ehf(), new Route(services.dwa, new RouteHandler(ajdq)));

        id = services.dut;
        map.Add(id.ehf(), new Route(services.dut, new RouteHandler(aiwn)));

        id = services.dsn;
        map.Add(id.ehf(), new Route(services.dsn, new RouteHandler(ajbw)));

        id = services.dtu;
        map.Add(id.ehf(), new Route(services.dtu, new RouteHandler(aiub)));

        id = services.dvw;
        map.Add(id.ehf(), new Route(services.dvw, new RouteHandler(ajgx)));

        id = services.dst;
        map.Add(id.ehf(), new Route(services.dst, new RouteHandler(ajac)));

        id = services.drk;
        map.Add(id.ehf(), new Route(services.drk, new RouteHandler(aius)));

        id = services.dve;
        map.Add(id.ehf(), new Route(services.dve, new RouteHandler(aive)));

        id = services.dqg;
        map.Add(id.ehf(), new Route(services.dqg, new RouteHandler(aiuf)));

        id = services.dsc;
        map.Add(id.ehf(), new Route(services.dsc, new RouteHandler(ajec)));

        id = services.dvg;
        map.Add(id.ehf(), new Route(services.dvg, new RouteHandler(aiyx)));

        id = services.dwp;
        map.Add(id.ehf(), new Route(services.dwp, new RouteHandler(aixj)));

        id = services.dsl;
        map.Add(id.ehf(), new Route(services.dsl, new RouteHandler(aiwz)));

        id = services.dpu;
        map.Add(id.ehf(), new Route(services.dpu, new RouteHandler(ajfb)));

        id = services.dsa;
        map.Add(id.ehf(), new Route(services.dsa, new RouteHandler(ajcv)));

        id = services.duq;
        map.Add(id.ehf(), new Route(services.duq, new RouteHandler(aixz)));

        id = services.dxj;
        map.Add(id.ehf(), new Route(services.dxj, new RouteHandler(aivc)));

        id = services.dwt;
        map.Add(id.ehf(), new Route(services.dwt, new RouteHandler(ajeu)));

        id = services.duj;
        map.Add(id.ehf(), new Route(services.duj, new RouteHandler(aixc)));

        id = services.dsd;
        map.Add(id.ehf(), new Route(services.dsd, new RouteHandler(aivj)));

        id = services.dti;
        map.Add(id.ehf(), new Route(services.dti, new RouteHandler(aixa)));

        id = services.dtq;
        map.Add(id.ehf(), new Route(services.dtq, new RouteHandler(aixv)));

        id = services.dsj;
        map.Add(id.ehf(), new Route(services.dsj, new RouteHandler(aizn)));

        id = services.dpx;
        map.Add(id.ehf(), new Route(services.dpx, new RouteHandler(ajhn)));

        // This Add is the 100th entry, which puts the map at 100 of the 205 entries it holds when
        // returned. It is still under the starting capacity of 256.
        id = services.dtj;
        map.Add(id.ehf(), new Route(services.dtj, new RouteHandler(aixk)));

        id = services.dsm;
        map.Add(id.ehf(), new Route(services.dsm, new RouteHandler(ajdu)));

        id = services.dpn;
        map.Add(id.ehf(), new Route(services.dpn, new RouteHandler(aitu)));

        id = services.dto;
        map.Add(id.ehf(), new Route(services.dto, new RouteHandler(aiyt)));

        id = services.dvo;
        map.Add(id.ehf(), new Route(services.dvo, new RouteHandler(ajhi)));

        id = services.dvr;
        map.Add(id.ehf(), new Route(services.dvr, new RouteHandler(aixy)));

        id = services.drp;
        map.Add(id.ehf(), new Route(services.drp, new RouteHandler(ajeg)));

        id = services.dxg;
        map.Add(id.ehf(), new Route(services.dxg, new RouteHandler(ajdd)));

        id = services.dwk;
        map.Add(id.ehf(), new Route(services.dwk, new RouteHandler(aiuc)));

        id = services.dqt;
        map.Add(id.ehf(), new Route(services.dqt, new RouteHandler(aiyo)));

        id = services.dsk;
        map.Add(id.ehf(), new Route(services.dsk, new RouteHandler(aivo)));

        id = services.drw;
        map.Add(id.ehf(), new Route(services.drw, new RouteHandler(aiuu)));

        id = services.dwg;
        map.Add(id.ehf(), new Route(services.dwg, new RouteHandler(ajge)));

        id = services.dxe;
        map.Add(id.ehf(), new Route(services.dxe, new RouteHandler(ajfp)));

        id = services.dre;
        map.Add(id.ehf(), new Route(services.dre, new RouteHandler(ajba)));

        id = services.duu;
        map.Add(id.ehf(), new Route(services.duu, new RouteHandler(ajfj)));

        id = services.dtr;
        map.Add(id.ehf(), new Route(services.dtr, new RouteHandler(ajew)));

        id = services.duc;
        map.Add(id.ehf(), new Route(services.duc, new RouteHandler(aiwu)));

        id = services.dtf;
        map.Add(id.ehf(), new Route(services.dtf, new RouteHandler(ajat)));

        id = services.dwi;
        map.Add(id.ehf(), new Route(services.dwi, new RouteHandler(aivz)));

        id = services.dsf;
        map.Add(id.ehf(), new Route(services.dsf, new RouteHandler(aivp)));

        id = services.dxd;
        map.Add(id.ehf(), new Route(services.dxd, new RouteHandler(ajgj)));

        id = services.dug;
        map.Add(id.ehf(), new Route(services.dug, new RouteHandler(ajce)));

        id = services.dup;
        map.Add(id.ehf(), new Route(services.dup, new RouteHandler(aiwq)));

        id = services.dxf;
        map.Add(id.ehf(), new Route(services.dxf, new RouteHandler(aixi)));

        id = services.dwv;
        map.Add(id.ehf(), new Route(services.dwv, new RouteHandler(ajgn)));

        id = services.drj;
        map.Add(id.ehf(), new Route(services.drj, new RouteHandler(aixl)));

        id = services.due;
        map.Add(id.ehf(), new Route(services.due, new RouteHandler(aiyg)));

        id = services.dwr;
        map.Add(id.ehf(), new Route(services.dwr, new RouteHandler(aiym)));

        id = services.dpg;
        map.Add(id.ehf(), new Route(services.dpg, new RouteHandler(aizd)));

        // The member read into id is also passed again directly as the Route's first argument. The
        // key and the stored route both come from dwy, which keeps each entry self-consistent when
        // it is looked up.
        id = services.dwy;
        map.Add(id.ehf(), new Route(services.dwy, new RouteHandler(ajes)));

        id = services.dru;
        map.Add(id.ehf(), new Route(services.dru, new RouteHandler(ajex)));

        id = services.dwl;
        map.Add(id.ehf(), new Route(services.dwl, new RouteHandler(ajdy)));

        id = services.drh;
        map.Add(id.ehf(), new Route(services.drh, new RouteHandler(ajcm)));

        id = services.dvb;
        map.Add(id.ehf(), new Route(services.dvb, new RouteHandler(aivg)));

        id = services.dvp;
        map.Add(id.ehf(), new Route(services.dvp, new RouteHandler(aiyl)));

        id = services.dua;
        map.Add(id.ehf(), new Route(services.dua, new RouteHandler(ajcb)));

        id = services.dts;
        map.Add(id.ehf(), new Route(services.dts, new RouteHandler(ajaa)));

        id = services.duv;
        map.Add(id.ehf(), new Route(services.duv, new RouteHandler(ajda)));

        id = services.dvz;
        map.Add(id.ehf(), new Route(services.dvz, new RouteHandler(ajha)));

        id = services.dun;
        map.Add(id.ehf(), new Route(services.dun, new RouteHandler(ajam)));

        id = services.dqw;
        map.Add(id.ehf(), new Route(services.dqw, new RouteHandler(ajgq)));

        id = services.dvn;
        map.Add(id.ehf(), new Route(services.dvn, new RouteHandler(ajcp)));

        id = services.dsx;
        map.Add(id.ehf(), new Route(services.dsx, new RouteHandler(ajfh)));

        id = services.dqs;
        map.Add(id.ehf(), new Route(services.dqs, new RouteHandler(ajhe)));

        id = services.dps;
        map.Add(id.ehf(), new Route(services.dps, new RouteHandler(aizz)));

        id = services.dqx;
        map.Add(id.ehf(), new Route(services.dqx, new RouteHandler(aixu)));

        id = services.dth;
        map.Add(id.ehf(), new Route(services.dth, new RouteHandler(aiyp)));

        id = services.dpr;
        map.Add(id.ehf(), new Route(services.dpr, new RouteHandler(aiur)));

        id = services.dxi;
        map.Add(id.ehf(), new Route(services.dxi, new RouteHandler(aiuq)));

        // This Add is the 150th entry. Fifty-five pairs follow, and each must still yield an ehf()
        // value that none of the 150 keys already stored matches.
        id = services.dwn;
        map.Add(id.ehf(), new Route(services.dwn, new RouteHandler(ajea)));

        id = services.dro;
        map.Add(id.ehf(), new Route(services.dro, new RouteHandler(ajdp)));

        id = services.dwo;
        map.Add(id.ehf(), new Route(services.dwo, new RouteHandler(aixm)));

        id = services.drl;
        map.Add(id.ehf(), new Route(services.drl, new RouteHandler(ajfm)));

        id = services.dvh;
        map.Add(id.ehf(), new Route(services.dvh, new RouteHandler(aizw)));

        id = services.dpj;
        map.Add(id.ehf(), new Route(services.dpj, new RouteHandler(ajdg)));

        id = services.dvs;
        map.Add(id.ehf(), new Route(services.dvs, new RouteHandler(aiwy)));

        id = services.dpq;
        map.Add(id.ehf(), new Route(services.dpq, new RouteHandler(ajcg)));

        id = services.dqn;
        map.Add(id.ehf(), new Route(services.dqn, new RouteHandler(ajaz)));

        id = services.dqv;
        map.Add(id.ehf(), new Route(services.dqv, new RouteHandler(ajek)));

        id = services.dri;
        map.Add(id.ehf(), new Route(services.dri, new RouteHandler(aium)));

        id = services.dvd;
        map.Add(id.ehf(), new Route(services.dvd, new RouteHandler(aivq)));

        id = services.dwb;
        map.Add(id.ehf(), new Route(services.dwb, new RouteHandler(aiue)));

        id = services.dvl;
        map.Add(id.ehf(), new Route(services.dvl, new RouteHandler(ajcq)));

        id = services.dwm;
        map.Add(id.ehf(), new Route(services.dwm, new RouteHandler(ajau)));

        id = services.drm;
        map.Add(id.ehf(), new Route(services.drm, new RouteHandler(ajbo)));

        id = services.dpz;
        map.Add(id.ehf(), new Route(services.dpz, new RouteHandler(ajdt)));

        id = services.drz;
        map.Add(id.ehf(), new Route(services.drz, new RouteHandler(aiyw)));

        id = services.dqh;
        map.Add(id.ehf(), new Route(services.dqh, new RouteHandler(aitw)));

        id = services.dqr;
        map.Add(id.ehf(), new Route(services.dqr, new RouteHandler(aiuy)));

        id = services.dpl;
        map.Add(id.ehf(), new Route(services.dpl, new RouteHandler(ajbi)));

        id = services.dub;
        map.Add(id.ehf(), new Route(services.dub, new RouteHandler(aizs)));

        id = services.dpk;
        map.Add(id.ehf(), new Route(services.dpk, new RouteHandler(ajej)));

        id = services.duz;
        map.Add(id.ehf(), new Route(services.duz, new RouteHandler(aivd)));

        id = services.dwd;
        map.Add(id.ehf(), new Route(services.dwd, new RouteHandler(ajfc)));

        id = services.dqb;
        map.Add(id.ehf(), new Route(services.dqb, new RouteHandler(aixd)));

        id = services.dsu;
        map.Add(id.ehf(), new Route(services.dsu, new RouteHandler(ajdf)));

        id = services.dqk;
        map.Add(id.ehf(), new Route(services.dqk, new RouteHandler(ajfz)));

        id = services.dxl;
        map.Add(id.ehf(), new Route(services.dxl, new RouteHandler(aixg)));

        id = services.dtm;
        map.Add(id.ehf(), new Route(services.dtm, new RouteHandler(ajgu)));

        // Adding a route here means adding one more id assignment and Add pair with a key not used
        // anywhere in this list. A repeated member would fail at its second Add because its ehf()
        // value is already a key.
        id = services.dse;
        map.Add(id.ehf(), new Route(services.dse, new RouteHandler(aiws)));

        id = services.dud;
        map.Add(id.ehf(), new Route(services.dud, new RouteHandler(ajel)));

        id = services.dph;
        map.Add(id.ehf(), new Route(services.dph, new RouteHandler(ajay)));

        id = services.dva;
        map.Add(id.ehf(), new Route(services.dva, new RouteHandler(ajdj)));

        id = services.dvy;
        map.Add(id.ehf(), new Route(services.dvy, new RouteHandler(ajak)));

        id = services.dwq;
        map.Add(id.ehf(), new Route(services.dwq, new RouteHandler(ajco)));

        id = services.dus;
        map.Add(id.ehf(), new Route(services.dus, new RouteHandler(aiwj)));

        id = services.duo;
        map.Add(id.ehf(), new Route(services.duo, new RouteHandler(ajdz)));

        id = services.dra;
        map.Add(id.ehf(), new Route(services.dra, new RouteHandler(aiui)));

        id = services.dxm;
        map.Add(id.ehf(), new Route(services.dxm, new RouteHandler(aiwt)));

        id = services.dtw;
        map.Add(id.ehf(), new Route(services.dtw, new RouteHandler(ajei)));

        id = services.dqj;
        map.Add(id.ehf(), new Route(services.dqj, new RouteHandler(aixt)));

        id = services.drs;
        map.Add(id.ehf(), new Route(services.drs, new RouteHandler(ajfn)));

        id = services.dta;
        map.Add(id.ehf(), new Route(services.dta, new RouteHandler(aiyc)));

        id = services.dxa;
        map.Add(id.ehf(), new Route(services.dxa, new RouteHandler(aiva)));

        id = services.dpm;
        map.Add(id.ehf(), new Route(services.dpm, new RouteHandler(ajey)));

        id = services.dsp;
        map.Add(id.ehf(), new Route(services.dsp, new RouteHandler(aitv)));

        id = services.drc;
        map.Add(id.ehf(), new Route(services.drc, new RouteHandler(aiyu)));

        id = services.dqz;
        map.Add(id.ehf(), new Route(services.dqz, new RouteHandler(aivt)));

        id = services.dui;
        map.Add(id.ehf(), new Route(services.dui, new RouteHandler(aiwi)));

        // This Add is the 200th entry. Only five pairs remain after it, starting with dtt.
        id = services.dvx;
        map.Add(id.ehf(), new Route(services.dvx, new RouteHandler(ajfl)));

        // This member's ehf() value becomes a key only here, so that value must not equal the key
        // produced by the first pair's id.
        id = services.dtt;
        map.Add(id.ehf(), new Route(services.dtt, new RouteHandler(ajfw)));

        // Part of the last five pairs. They follow the same steps as the rest, so moving any pair
        // earlier or later in the list only changes the point at which a duplicate key would
        // throw.
        id = services.dpw;
        map.Add(id.ehf(), new Route(services.dpw, new RouteHandler(ajgo)));

        id = services.dvc;
        map.Add(id.ehf(), new Route(services.dvc, new RouteHandler(aiyq)));

        id = services.dvk;
        map.Add(id.ehf(), new Route(services.dvk, new RouteHandler(ajen)));

        // Last pair. After this Add, map.Count is 205, the total the method returns.
        id = services.dxn;
        map.Add(id.ehf(), new Route(services.dxn, new RouteHandler(ajgv)));

        // Returns the map. The method keeps no reference to it, so the caller owns it and may
        // change it without affecting the next call's result.
        return map;
    }
}
