/*
 * Builds the lookup table that links each numeric command code to its descriptor and the static
 * routine that runs that command. One static method reads 205 command properties from a CommandSet
 * and pairs each with a HandleNNN method through a local Add helper that keys the entry by the
 * code the descriptor reports. A fresh dictionary is built and returned on every call, and nothing
 * here keeps or caches it. The only state involved is the local table, which the helper captures
 * and fills in call order.
 */
using System.Collections.Generic;

namespace Cantabile.Commands;

internal sealed partial class CommandTable {

	/// <summary>
	/// Maps each command's numeric code to an Entry that pairs a descriptor with the routine that
	/// carries the command out. Each code gets at most one entry, and a code that no command
	/// reports is simply absent from the table. The descriptor and the routine are always the
	/// same-numbered pair. Source must not be null, and each
	/// command property read from it must be non-null, since GetCode is called on every one of
	/// them.
	/// </summary>
	private static Dictionary<int, Entry> BuildTable(CommandSet source) {
		// The starting capacity of 256 is above the 205 entries added below, so the dictionary
		// never has to grow and rehash while it is being filled. If more commands push the count
		// past 256, the dictionary still works but resizes during the build.
		Dictionary<int, Entry> table = new Dictionary<int, Entry>(256);

		// Every entry goes through Dictionary.Add, so two commands that report the same code make
		// the build throw an ArgumentException rather than one silently replacing the other. The
		// codes from GetCode must therefore be unique across the whole set.
		void Add(CommandInfo command, Handler handler) {
			// GetCode is called once per command, here and nowhere else in this method, so the key
			// is whatever it returns at build time. Each call allocates a new Entry. Because
			// BuildTable is static, each HandleNNN method group converts to a Handler delegate
			// that has no target instance.
			table.Add(command.GetCode(), new Entry(command, handler));
		}

		// The calls run in order from 001 to 205. Lookup does not depend on this order, but it
		// decides which of two clashing commands throws. The second one added fails, and the
		// exception escapes BuildTable, so the partly filled local table is dropped and no table
		// is returned.
		Add(source.Command001, Handle001);
		Add(source.Command002, Handle002);
		Add(source.Command003, Handle003);
		Add(source.Command004, Handle004);
		Add(source.Command005, Handle005);
		Add(source.Command006, Handle006);
		Add(source.Command007, Handle007);
		Add(source.Command008, Handle008);
		Add(source.Command009, Handle009);
		Add(source.Command010, Handle010);
		Add(source.Command011, Handle011);
		Add(source.Command012, Handle012);
		Add(source.Command013, Handle013);
		Add(source.Command014, Handle014);
		Add(source.Command015, Handle015);
		Add(source.Command016, Handle016);
		Add(source.Command017, Handle017);
		Add(source.Command018, Handle018);
		Add(source.Command019, Handle019);
		Add(source.Command020, Handle020);
		Add(source.Command021, Handle021);
		Add(source.Command022, Handle022);
		Add(source.Command023, Handle023);
		Add(source.Command024, Handle024);
		Add(source.Command025, Handle025);
		Add(source.Command026, Handle026);
		Add(source.Command027, Handle027);
		Add(source.Command028, Handle028);
		Add(source.Command029, Handle029);
		Add(source.Command030, Handle030);
		Add(source.Command031, Handle031);
		Add(source.Command032, Handle032);
		Add(source.Command033, Handle033);
		Add(source.Command034, Handle034);
		Add(source.Command035, Handle035);
		Add(source.Command036, Handle036);
		Add(source.Command037, Handle037);
		Add(source.Command038, Handle038);
		Add(source.Command039, Handle039);
		Add(source.Command040, Handle040);
		Add(source.Command041, Handle041);
		Add(source.Command042, Handle042);
		Add(source.Command043, Handle043);
		Add(source.Command044, Handle044);
		Add(source.Command045, Handle045);
		Add(source.Command046, Handle046);
		Add(source.Command047, Handle047);
		Add(source.Command048, Handle048);
		Add(source.Command049, Handle049);
		// A new command needs three matching parts: a CommandNNN property on CommandSet, a
		// HandleNNN method with a signature that converts to Handler, and its own Add line in this
		// list. Without the line, its code never gets into the table.
		Add(source.Command050, Handle050);
		Add(source.Command051, Handle051);
		Add(source.Command052, Handle052);
		Add(source.Command053, Handle053);
		Add(source.Command054, Handle054);
		Add(source.Command055, Handle055);
		Add(source.Command056, Handle056);
		Add(source.Command057, Handle057);
		Add(source.Command058, Handle058);
		Add(source.Command059, Handle059);
		Add(source.Command060, Handle060);
		Add(source.Command061, Handle061);
		Add(source.Command062, Handle062);
		Add(source.Command063, Handle063);
		Add(source.Command064, Handle064);
		Add(source.Command065, Handle065);
		Add(source.Command066, Handle066);
		Add(source.Command067, Handle067);
		Add(source.Command068, Handle068);
		Add(source.Command069, Handle069);
		Add(source.Command070, Handle070);
		Add(source.Command071, Handle071);
		Add(source.Command072, Handle072);
		Add(source.Command073, Handle073);
		Add(source.Command074, Handle074);
		Add(source.Command075, Handle075);
		Add(source.Command076, Handle076);
		Add(source.Command077, Handle077);
		Add(source.Command078, Handle078);
		Add(source.Command079, Handle079);
		Add(source.Command080, Handle080);
		Add(source.Command081, Handle081);
		Add(source.Command082, Handle082);
		Add(source.Command083, Handle083);
		Add(source.Command084, Handle084);
		Add(source.Command085, Handle085);
		Add(source.Command086, Handle086);
		Add(source.Command087, Handle087);
		Add(source.Command088, Handle088);
		Add(source.Command089, Handle089);
		Add(source.Command090, Handle090);
		Add(source.Command091, Handle091);
		Add(source.Command092, Handle092);
		Add(source.Command093, Handle093);
		Add(source.Command094, Handle094);
		Add(source.Command095, Handle095);
		Add(source.Command096, Handle096);
		Add(source.Command097, Handle097);
		Add(source.Command098, Handle098);
		Add(source.Command099, Handle099);
		// Each line pairs a descriptor with the handler of the same number. Pairing a property
		// with a handler of a different number compiles without error and silently routes that
		// code to the wrong routine, so any edit here must keep the numbers matched.
		Add(source.Command100, Handle100);
		Add(source.Command101, Handle101);
		Add(source.Command102, Handle102);
		Add(source.Command103, Handle103);
		Add(source.Command104, Handle104);
		Add(source.Command105, Handle105);
		Add(source.Command106, Handle106);
		Add(source.Command107, Handle107);
		Add(source.Command108, Handle108);
		Add(source.Command109, Handle109);
		Add(source.Command110, Handle110);
		Add(source.Command111, Handle111);
		Add(source.Command112, Handle112);
		Add(source.Command113, Handle113);
		Add(source.Command114, Handle114);
		Add(source.Command115, Handle115);
		Add(source.Command116, Handle116);
		Add(source.Command117, Handle117);
		Add(source.Command118, Handle118);
		Add(source.Command119, Handle119);
		Add(source.Command120, Handle120);
		Add(source.Command121, Handle121);
		Add(source.Command122, Handle122);
		Add(source.Command123, Handle123);
		Add(source.Command124, Handle124);
		Add(source.Command125, Handle125);
		Add(source.Command126, Handle126);
		Add(source.Command127, Handle127);
		Add(source.Command128, Handle128);
		Add(source.Command129, Handle129);
		Add(source.Command130, Handle130);
		Add(source.Command131, Handle131);
		Add(source.Command132, Handle132);
		Add(source.Command133, Handle133);
		Add(source.Command134, Handle134);
		Add(source.Command135, Handle135);
		Add(source.Command136, Handle136);
		Add(source.Command137, Handle137);
		Add(source.Command138, Handle138);
		Add(source.Command139, Handle139);
		Add(source.Command140, Handle140);
		Add(source.Command141, Handle141);
		Add(source.Command142, Handle142);
		Add(source.Command143, Handle143);
		Add(source.Command144, Handle144);
		Add(source.Command145, Handle145);
		Add(source.Command146, Handle146);
		Add(source.Command147, Handle147);
		Add(source.Command148, Handle148);
		Add(source.Command149, Handle149);
		Add(source.Command150, Handle150);
		// A property that returns null fails at GetCode with a NullReferenceException before
		// anything is added for it. Entries from earlier lines are lost along with the table, in
		// the same way as with a duplicate code.
		Add(source.Command151, Handle151);
		Add(source.Command152, Handle152);
		Add(source.Command153, Handle153);
		Add(source.Command154, Handle154);
		Add(source.Command155, Handle155);
		Add(source.Command156, Handle156);
		Add(source.Command157, Handle157);
		Add(source.Command158, Handle158);
		Add(source.Command159, Handle159);
		Add(source.Command160, Handle160);
		Add(source.Command161, Handle161);
		Add(source.Command162, Handle162);
		Add(source.Command163, Handle163);
		Add(source.Command164, Handle164);
		Add(source.Command165, Handle165);
		Add(source.Command166, Handle166);
		Add(source.Command167, Handle167);
		Add(source.Command168, Handle168);
		Add(source.Command169, Handle169);
		Add(source.Command170, Handle170);
		Add(source.Command171, Handle171);
		Add(source.Command172, Handle172);
		Add(source.Command173, Handle173);
		Add(source.Command174, Handle174);
		Add(source.Command175, Handle175);
		Add(source.Command176, Handle176);
		Add(source.Command177, Handle177);
		Add(source.Command178, Handle178);
		Add(source.Command179, Handle179);
		Add(source.Command180, Handle180);
		Add(source.Command181, Handle181);
		Add(source.Command182, Handle182);
		Add(source.Command183, Handle183);
		Add(source.Command184, Handle184);
		Add(source.Command185, Handle185);
		Add(source.Command186, Handle186);
		Add(source.Command187, Handle187);
		Add(source.Command188, Handle188);
		Add(source.Command189, Handle189);
		Add(source.Command190, Handle190);
		Add(source.Command191, Handle191);
		Add(source.Command192, Handle192);
		Add(source.Command193, Handle193);
		Add(source.Command194, Handle194);
		Add(source.Command195, Handle195);
		Add(source.Command196, Handle196);
		Add(source.Command197, Handle197);
		Add(source.Command198, Handle198);
		Add(source.Command199, Handle199);
		Add(source.Command200, Handle200);
		Add(source.Command201, Handle201);
		Add(source.Command202, Handle202);
		Add(source.Command203, Handle203);
		Add(source.Command204, Handle204);
		// This is the last of the 205 registrations. When the build finishes without an exception,
		// the table holds exactly one entry per line above, and every code in it is distinct.
		Add(source.Command205, Handle205);

		// The caller receives a mutable Dictionary that this method no longer references. Entries
		// added or removed later by the caller change only that copy, and a later call to
		// BuildTable starts again from an empty table.
		return table;
	}
}
