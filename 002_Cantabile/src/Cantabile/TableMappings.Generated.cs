/*
 * Builds a lookup table that pairs each numbered column on a Database object with the accessor
 * method of the same number, keyed by the integer that the column's GetIndex call reports. The
 * single static method reads 205 column properties from the supplied database, wraps each one with
 * its matching GetColumnNNN method in a ColumnMapping, and returns the filled dictionary. It keeps
 * no state between calls: each call builds and returns a fresh dictionary, so callers decide
 * whether to cache it. The database and every column property it reads must be non-null when the
 * method runs, because every entry dereferences one of them.
 */
using System.Collections.Generic;

namespace Cantabile
{
	internal sealed partial class TableMappings
	{
		/// <summary>
		/// Because the method is static, it reads nothing from a TableMappings instance; everything
		/// comes from db and from the GetColumnNNN method groups, which must themselves be static
		/// to be named here without an instance. If db is null, the first entry throws
		/// NullReferenceException. The same happens if any ColumnNNN property is null, since
		/// GetIndex is called on it. If two columns report the same index, Dictionary.Add throws
		/// ArgumentException partway through and the local dictionary is dropped, so the caller
		/// never receives a partial table.
		/// </summary>
		private static Dictionary<int, ColumnMapping> MakeColumnMappings(Database db)
		{
			// The initial capacity of 256 is larger than the 205 entries added below, so the
			// dictionary is never resized or rehashed while it is filled. The capacity is only a
			// sizing hint, not a limit: adding more than 256 entries would let the dictionary grow
			// on its own, at the cost of one extra reallocation.
			Dictionary<int, ColumnMapping> l = new Dictionary<int, ColumnMapping>(256);
			// Every entry follows the same pattern. The key is whatever GetIndex returns for the
			// column at call time. The value holds that same column object together with the
			// accessor whose number matches, passed as a method group and turned into a delegate.
			// Nothing here checks that the two numbers agree. A line that paired Column001 with
			// GetColumn002 would build without error and would quietly hand out the wrong accessor
			// for that key.
			l.Add(db.Column001.GetIndex(), new ColumnMapping(db.Column001, GetColumn001));
			l.Add(db.Column002.GetIndex(), new ColumnMapping(db.Column002, GetColumn002));
			l.Add(db.Column003.GetIndex(), new ColumnMapping(db.Column003, GetColumn003));
			l.Add(db.Column004.GetIndex(), new ColumnMapping(db.Column004, GetColumn004));
			l.Add(db.Column005.GetIndex(), new ColumnMapping(db.Column005, GetColumn005));
			l.Add(db.Column006.GetIndex(), new ColumnMapping(db.Column006, GetColumn006));
			l.Add(db.Column007.GetIndex(), new ColumnMapping(db.Column007, GetColumn007));
			l.Add(db.Column008.GetIndex(), new ColumnMapping(db.Column008, GetColumn008));
			l.Add(db.Column009.GetIndex(), new ColumnMapping(db.Column009, GetColumn009));
			l.Add(db.Column010.GetIndex(), new ColumnMapping(db.Column010, GetColumn010));
			l.Add(db.Column011.GetIndex(), new ColumnMapping(db.Column011, GetColumn011));
			l.Add(db.Column012.GetIndex(), new ColumnMapping(db.Column012, GetColumn012));
			l.Add(db.Column013.GetIndex(), new ColumnMapping(db.Column013, GetColumn013));
			l.Add(db.Column014.GetIndex(), new ColumnMapping(db.Column014, GetColumn014));
			l.Add(db.Column015.GetIndex(), new ColumnMapping(db.Column015, GetColumn015));
			l.Add(db.Column016.GetIndex(), new ColumnMapping(db.Column016, GetColumn016));
			l.Add(db.Column017.GetIndex(), new ColumnMapping(db.Column017, GetColumn017));
			l.Add(db.Column018.GetIndex(), new ColumnMapping(db.Column018, GetColumn018));
			l.Add(db.Column019.GetIndex(), new ColumnMapping(db.Column019, GetColumn019));
			l.Add(db.Column020.GetIndex(), new ColumnMapping(db.Column020, GetColumn020));
			l.Add(db.Column021.GetIndex(), new ColumnMapping(db.Column021, GetColumn021));
			l.Add(db.Column022.GetIndex(), new ColumnMapping(db.Column022, GetColumn022));
			l.Add(db.Column023.GetIndex(), new ColumnMapping(db.Column023, GetColumn023));
			l.Add(db.Column024.GetIndex(), new ColumnMapping(db.Column024, GetColumn024));
			l.Add(db.Column025.GetIndex(), new ColumnMapping(db.Column025, GetColumn025));
			l.Add(db.Column026.GetIndex(), new ColumnMapping(db.Column026, GetColumn026));
			l.Add(db.Column027.GetIndex(), new ColumnMapping(db.Column027, GetColumn027));
			l.Add(db.Column028.GetIndex(), new ColumnMapping(db.Column028, GetColumn028));
			l.Add(db.Column029.GetIndex(), new ColumnMapping(db.Column029, GetColumn029));
			l.Add(db.Column030.GetIndex(), new ColumnMapping(db.Column030, GetColumn030));
			l.Add(db.Column031.GetIndex(), new ColumnMapping(db.Column031, GetColumn031));
			l.Add(db.Column032.GetIndex(), new ColumnMapping(db.Column032, GetColumn032));
			l.Add(db.Column033.GetIndex(), new ColumnMapping(db.Column033, GetColumn033));
			l.Add(db.Column034.GetIndex(), new ColumnMapping(db.Column034, GetColumn034));
			l.Add(db.Column035.GetIndex(), new ColumnMapping(db.Column035, GetColumn035));
			l.Add(db.Column036.GetIndex(), new ColumnMapping(db.Column036, GetColumn036));
			l.Add(db.Column037.GetIndex(), new ColumnMapping(db.Column037, GetColumn037));
			l.Add(db.Column038.GetIndex(), new ColumnMapping(db.Column038, GetColumn038));
			l.Add(db.Column039.GetIndex(), new ColumnMapping(db.Column039, GetColumn039));
			l.Add(db.Column040.GetIndex(), new ColumnMapping(db.Column040, GetColumn040));
			l.Add(db.Column041.GetIndex(), new ColumnMapping(db.Column041, GetColumn041));
			// Worked lookup: a caller that holds the integer returned by db.Column042.GetIndex()
			// and indexes the result with it gets back the mapping built on this line. That
			// mapping refers to Column042 and GetColumn042. Because the key comes from the live
			// GetIndex call, the lookup only stays correct while that call keeps returning the
			// same value it returned here.
			l.Add(db.Column042.GetIndex(), new ColumnMapping(db.Column042, GetColumn042));
			l.Add(db.Column043.GetIndex(), new ColumnMapping(db.Column043, GetColumn043));
			l.Add(db.Column044.GetIndex(), new ColumnMapping(db.Column044, GetColumn044));
			l.Add(db.Column045.GetIndex(), new ColumnMapping(db.Column045, GetColumn045));
			l.Add(db.Column046.GetIndex(), new ColumnMapping(db.Column046, GetColumn046));
			l.Add(db.Column047.GetIndex(), new ColumnMapping(db.Column047, GetColumn047));
			l.Add(db.Column048.GetIndex(), new ColumnMapping(db.Column048, GetColumn048));
			l.Add(db.Column049.GetIndex(), new ColumnMapping(db.Column049, GetColumn049));
			l.Add(db.Column050.GetIndex(), new ColumnMapping(db.Column050, GetColumn050));
			l.Add(db.Column051.GetIndex(), new ColumnMapping(db.Column051, GetColumn051));
			l.Add(db.Column052.GetIndex(), new ColumnMapping(db.Column052, GetColumn052));
			l.Add(db.Column053.GetIndex(), new ColumnMapping(db.Column053, GetColumn053));
			l.Add(db.Column054.GetIndex(), new ColumnMapping(db.Column054, GetColumn054));
			l.Add(db.Column055.GetIndex(), new ColumnMapping(db.Column055, GetColumn055));
			l.Add(db.Column056.GetIndex(), new ColumnMapping(db.Column056, GetColumn056));
			l.Add(db.Column057.GetIndex(), new ColumnMapping(db.Column057, GetColumn057));
			l.Add(db.Column058.GetIndex(), new ColumnMapping(db.Column058, GetColumn058));
			l.Add(db.Column059.GetIndex(), new ColumnMapping(db.Column059, GetColumn059));
			l.Add(db.Column060.GetIndex(), new ColumnMapping(db.Column060, GetColumn060));
			l.Add(db.Column061.GetIndex(), new ColumnMapping(db.Column061, GetColumn061));
			l.Add(db.Column062.GetIndex(), new ColumnMapping(db.Column062, GetColumn062));
			l.Add(db.Column063.GetIndex(), new ColumnMapping(db.Column063, GetColumn063));
			l.Add(db.Column064.GetIndex(), new ColumnMapping(db.Column064, GetColumn064));
			l.Add(db.Column065.GetIndex(), new ColumnMapping(db.Column065, GetColumn065));
			l.Add(db.Column066.GetIndex(), new ColumnMapping(db.Column066, GetColumn066));
			l.Add(db.Column067.GetIndex(), new ColumnMapping(db.Column067, GetColumn067));
			l.Add(db.Column068.GetIndex(), new ColumnMapping(db.Column068, GetColumn068));
			l.Add(db.Column069.GetIndex(), new ColumnMapping(db.Column069, GetColumn069));
			l.Add(db.Column070.GetIndex(), new ColumnMapping(db.Column070, GetColumn070));
			l.Add(db.Column071.GetIndex(), new ColumnMapping(db.Column071, GetColumn071));
			l.Add(db.Column072.GetIndex(), new ColumnMapping(db.Column072, GetColumn072));
			l.Add(db.Column073.GetIndex(), new ColumnMapping(db.Column073, GetColumn073));
			l.Add(db.Column074.GetIndex(), new ColumnMapping(db.Column074, GetColumn074));
			l.Add(db.Column075.GetIndex(), new ColumnMapping(db.Column075, GetColumn075));
			l.Add(db.Column076.GetIndex(), new ColumnMapping(db.Column076, GetColumn076));
			l.Add(db.Column077.GetIndex(), new ColumnMapping(db.Column077, GetColumn077));
			l.Add(db.Column078.GetIndex(), new ColumnMapping(db.Column078, GetColumn078));
			l.Add(db.Column079.GetIndex(), new ColumnMapping(db.Column079, GetColumn079));
			l.Add(db.Column080.GetIndex(), new ColumnMapping(db.Column080, GetColumn080));
			l.Add(db.Column081.GetIndex(), new ColumnMapping(db.Column081, GetColumn081));
			l.Add(db.Column082.GetIndex(), new ColumnMapping(db.Column082, GetColumn082));
			l.Add(db.Column083.GetIndex(), new ColumnMapping(db.Column083, GetColumn083));
			l.Add(db.Column084.GetIndex(), new ColumnMapping(db.Column084, GetColumn084));
			l.Add(db.Column085.GetIndex(), new ColumnMapping(db.Column085, GetColumn085));
			l.Add(db.Column086.GetIndex(), new ColumnMapping(db.Column086, GetColumn086));
			l.Add(db.Column087.GetIndex(), new ColumnMapping(db.Column087, GetColumn087));
			l.Add(db.Column088.GetIndex(), new ColumnMapping(db.Column088, GetColumn088));
			l.Add(db.Column089.GetIndex(), new ColumnMapping(db.Column089, GetColumn089));
			l.Add(db.Column090.GetIndex(), new ColumnMapping(db.Column090, GetColumn090));
			l.Add(db.Column091.GetIndex(), new ColumnMapping(db.Column091, GetColumn091));
			l.Add(db.Column092.GetIndex(), new ColumnMapping(db.Column092, GetColumn092));
			l.Add(db.Column093.GetIndex(), new ColumnMapping(db.Column093, GetColumn093));
			l.Add(db.Column094.GetIndex(), new ColumnMapping(db.Column094, GetColumn094));
			l.Add(db.Column095.GetIndex(), new ColumnMapping(db.Column095, GetColumn095));
			l.Add(db.Column096.GetIndex(), new ColumnMapping(db.Column096, GetColumn096));
			l.Add(db.Column097.GetIndex(), new ColumnMapping(db.Column097, GetColumn097));
			l.Add(db.Column098.GetIndex(), new ColumnMapping(db.Column098, GetColumn098));
			l.Add(db.Column099.GetIndex(), new ColumnMapping(db.Column099, GetColumn099));
			// The dictionary key depends only on GetIndex, not on this line's position in the list
			// or on the number in the property name. Column100's key therefore need not be 100,
			// and callers must look entries up by the reported index rather than by the suffix.
			l.Add(db.Column100.GetIndex(), new ColumnMapping(db.Column100, GetColumn100));
			l.Add(db.Column101.GetIndex(), new ColumnMapping(db.Column101, GetColumn101));
			l.Add(db.Column102.GetIndex(), new ColumnMapping(db.Column102, GetColumn102));
			l.Add(db.Column103.GetIndex(), new ColumnMapping(db.Column103, GetColumn103));
			l.Add(db.Column104.GetIndex(), new ColumnMapping(db.Column104, GetColumn104));
			l.Add(db.Column105.GetIndex(), new ColumnMapping(db.Column105, GetColumn105));
			l.Add(db.Column106.GetIndex(), new ColumnMapping(db.Column106, GetColumn106));
			l.Add(db.Column107.GetIndex(), new ColumnMapping(db.Column107, GetColumn107));
			l.Add(db.Column108.GetIndex(), new ColumnMapping(db.Column108, GetColumn108));
			l.Add(db.Column109.GetIndex(), new ColumnMapping(db.Column109, GetColumn109));
			l.Add(db.Column110.GetIndex(), new ColumnMapping(db.Column110, GetColumn110));
			l.Add(db.Column111.GetIndex(), new ColumnMapping(db.Column111, GetColumn111));
			l.Add(db.Column112.GetIndex(), new ColumnMapping(db.Column112, GetColumn112));
			l.Add(db.Column113.GetIndex(), new ColumnMapping(db.Column113, GetColumn113));
			l.Add(db.Column114.GetIndex(), new ColumnMapping(db.Column114, GetColumn114));
			l.Add(db.Column115.GetIndex(), new ColumnMapping(db.Column115, GetColumn115));
			l.Add(db.Column116.GetIndex(), new ColumnMapping(db.Column116, GetColumn116));
			l.Add(db.Column117.GetIndex(), new ColumnMapping(db.Column117, GetColumn117));
			l.Add(db.Column118.GetIndex(), new ColumnMapping(db.Column118, GetColumn118));
			l.Add(db.Column119.GetIndex(), new ColumnMapping(db.Column119, GetColumn119));
			l.Add(db.Column120.GetIndex(), new ColumnMapping(db.Column120, GetColumn120));
			l.Add(db.Column121.GetIndex(), new ColumnMapping(db.Column121, GetColumn121));
			l.Add(db.Column122.GetIndex(), new ColumnMapping(db.Column122, GetColumn122));
			l.Add(db.Column123.GetIndex(), new ColumnMapping(db.Column123, GetColumn123));
			l.Add(db.Column124.GetIndex(), new ColumnMapping(db.Column124, GetColumn124));
			l.Add(db.Column125.GetIndex(), new ColumnMapping(db.Column125, GetColumn125));
			l.Add(db.Column126.GetIndex(), new ColumnMapping(db.Column126, GetColumn126));
			l.Add(db.Column127.GetIndex(), new ColumnMapping(db.Column127, GetColumn127));
			l.Add(db.Column128.GetIndex(), new ColumnMapping(db.Column128, GetColumn128));
			l.Add(db.Column129.GetIndex(), new ColumnMapping(db.Column129, GetColumn129));
			l.Add(db.Column130.GetIndex(), new ColumnMapping(db.Column130, GetColumn130));
			l.Add(db.Column131.GetIndex(), new ColumnMapping(db.Column131, GetColumn131));
			l.Add(db.Column132.GetIndex(), new ColumnMapping(db.Column132, GetColumn132));
			l.Add(db.Column133.GetIndex(), new ColumnMapping(db.Column133, GetColumn133));
			l.Add(db.Column134.GetIndex(), new ColumnMapping(db.Column134, GetColumn134));
			l.Add(db.Column135.GetIndex(), new ColumnMapping(db.Column135, GetColumn135));
			l.Add(db.Column136.GetIndex(), new ColumnMapping(db.Column136, GetColumn136));
			l.Add(db.Column137.GetIndex(), new ColumnMapping(db.Column137, GetColumn137));
			l.Add(db.Column138.GetIndex(), new ColumnMapping(db.Column138, GetColumn138));
			l.Add(db.Column139.GetIndex(), new ColumnMapping(db.Column139, GetColumn139));
			l.Add(db.Column140.GetIndex(), new ColumnMapping(db.Column140, GetColumn140));
			l.Add(db.Column141.GetIndex(), new ColumnMapping(db.Column141, GetColumn141));
			l.Add(db.Column142.GetIndex(), new ColumnMapping(db.Column142, GetColumn142));
			l.Add(db.Column143.GetIndex(), new ColumnMapping(db.Column143, GetColumn143));
			l.Add(db.Column144.GetIndex(), new ColumnMapping(db.Column144, GetColumn144));
			l.Add(db.Column145.GetIndex(), new ColumnMapping(db.Column145, GetColumn145));
			l.Add(db.Column146.GetIndex(), new ColumnMapping(db.Column146, GetColumn146));
			l.Add(db.Column147.GetIndex(), new ColumnMapping(db.Column147, GetColumn147));
			l.Add(db.Column148.GetIndex(), new ColumnMapping(db.Column148, GetColumn148));
			l.Add(db.Column149.GetIndex(), new ColumnMapping(db.Column149, GetColumn149));
			// A Dictionary's enumeration order is not part of its contract, so code that walks the
			// returned table should not expect the entries in the 001-to-205 order written here.
			// Lookups by key are the dependable way in. Keys must also stay distinct across the
			// whole list: a clash with any earlier column, even this late in the list, throws and
			// loses all the work done so far.
			l.Add(db.Column150.GetIndex(), new ColumnMapping(db.Column150, GetColumn150));
			l.Add(db.Column151.GetIndex(), new ColumnMapping(db.Column151, GetColumn151));
			l.Add(db.Column152.GetIndex(), new ColumnMapping(db.Column152, GetColumn152));
			l.Add(db.Column153.GetIndex(), new ColumnMapping(db.Column153, GetColumn153));
			l.Add(db.Column154.GetIndex(), new ColumnMapping(db.Column154, GetColumn154));
			l.Add(db.Column155.GetIndex(), new ColumnMapping(db.Column155, GetColumn155));
			l.Add(db.Column156.GetIndex(), new ColumnMapping(db.Column156, GetColumn156));
			l.Add(db.Column157.GetIndex(), new ColumnMapping(db.Column157, GetColumn157));
			l.Add(db.Column158.GetIndex(), new ColumnMapping(db.Column158, GetColumn158));
			l.Add(db.Column159.GetIndex(), new ColumnMapping(db.Column159, GetColumn159));
			l.Add(db.Column160.GetIndex(), new ColumnMapping(db.Column160, GetColumn160));
			l.Add(db.Column161.GetIndex(), new ColumnMapping(db.Column161, GetColumn161));
			l.Add(db.Column162.GetIndex(), new ColumnMapping(db.Column162, GetColumn162));
			l.Add(db.Column163.GetIndex(), new ColumnMapping(db.Column163, GetColumn163));
			l.Add(db.Column164.GetIndex(), new ColumnMapping(db.Column164, GetColumn164));
			l.Add(db.Column165.GetIndex(), new ColumnMapping(db.Column165, GetColumn165));
			l.Add(db.Column166.GetIndex(), new ColumnMapping(db.Column166, GetColumn166));
			l.Add(db.Column167.GetIndex(), new ColumnMapping(db.Column167, GetColumn167));
			l.Add(db.Column168.GetIndex(), new ColumnMapping(db.Column168, GetColumn168));
			l.Add(db.Column169.GetIndex(), new ColumnMapping(db.Column169, GetColumn169));
			l.Add(db.Column170.GetIndex(), new ColumnMapping(db.Column170, GetColumn170));
			l.Add(db.Column171.GetIndex(), new ColumnMapping(db.Column171, GetColumn171));
			l.Add(db.Column172.GetIndex(), new ColumnMapping(db.Column172, GetColumn172));
			l.Add(db.Column173.GetIndex(), new ColumnMapping(db.Column173, GetColumn173));
			l.Add(db.Column174.GetIndex(), new ColumnMapping(db.Column174, GetColumn174));
			l.Add(db.Column175.GetIndex(), new ColumnMapping(db.Column175, GetColumn175));
			l.Add(db.Column176.GetIndex(), new ColumnMapping(db.Column176, GetColumn176));
			l.Add(db.Column177.GetIndex(), new ColumnMapping(db.Column177, GetColumn177));
			l.Add(db.Column178.GetIndex(), new ColumnMapping(db.Column178, GetColumn178));
			l.Add(db.Column179.GetIndex(), new ColumnMapping(db.Column179, GetColumn179));
			l.Add(db.Column180.GetIndex(), new ColumnMapping(db.Column180, GetColumn180));
			l.Add(db.Column181.GetIndex(), new ColumnMapping(db.Column181, GetColumn181));
			l.Add(db.Column182.GetIndex(), new ColumnMapping(db.Column182, GetColumn182));
			l.Add(db.Column183.GetIndex(), new ColumnMapping(db.Column183, GetColumn183));
			l.Add(db.Column184.GetIndex(), new ColumnMapping(db.Column184, GetColumn184));
			l.Add(db.Column185.GetIndex(), new ColumnMapping(db.Column185, GetColumn185));
			l.Add(db.Column186.GetIndex(), new ColumnMapping(db.Column186, GetColumn186));
			l.Add(db.Column187.GetIndex(), new ColumnMapping(db.Column187, GetColumn187));
			l.Add(db.Column188.GetIndex(), new ColumnMapping(db.Column188, GetColumn188));
			l.Add(db.Column189.GetIndex(), new ColumnMapping(db.Column189, GetColumn189));
			l.Add(db.Column190.GetIndex(), new ColumnMapping(db.Column190, GetColumn190));
			l.Add(db.Column191.GetIndex(), new ColumnMapping(db.Column191, GetColumn191));
			l.Add(db.Column192.GetIndex(), new ColumnMapping(db.Column192, GetColumn192));
			l.Add(db.Column193.GetIndex(), new ColumnMapping(db.Column193, GetColumn193));
			l.Add(db.Column194.GetIndex(), new ColumnMapping(db.Column194, GetColumn194));
			l.Add(db.Column195.GetIndex(), new ColumnMapping(db.Column195, GetColumn195));
			l.Add(db.Column196.GetIndex(), new ColumnMapping(db.Column196, GetColumn196));
			l.Add(db.Column197.GetIndex(), new ColumnMapping(db.Column197, GetColumn197));
			l.Add(db.Column198.GetIndex(), new ColumnMapping(db.Column198, GetColumn198));
			l.Add(db.Column199.GetIndex(), new ColumnMapping(db.Column199, GetColumn199));
			l.Add(db.Column200.GetIndex(), new ColumnMapping(db.Column200, GetColumn200));
			l.Add(db.Column201.GetIndex(), new ColumnMapping(db.Column201, GetColumn201));
			l.Add(db.Column202.GetIndex(), new ColumnMapping(db.Column202, GetColumn202));
			l.Add(db.Column203.GetIndex(), new ColumnMapping(db.Column203, GetColumn203));
			l.Add(db.Column204.GetIndex(), new ColumnMapping(db.Column204, GetColumn204));
			// This is the last of the 205 entries, numbered consecutively from Column001. Adding a
			// column means adding a line that pairs the new property with its same-numbered
			// accessor. Once the total passes 256, the capacity set at the top becomes an
			// underestimate, which costs a resize but does not change the result.
			l.Add(db.Column205.GetIndex(), new ColumnMapping(db.Column205, GetColumn205));
			// Returns the dictionary itself, which is still mutable. The method keeps no reference
			// to it, so each caller owns the instance it receives, and changes one caller makes
			// are not seen by the table returned from another call.
			return l;
		}
	}
}
