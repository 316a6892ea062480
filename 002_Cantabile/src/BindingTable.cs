internal sealed partial class BindingTable
{
    /// <summary>
    /// Builds a new lookup from integer keys to entries, with one Add per schema element. Each
    /// entry pairs the element with a Binding held in a static BindingCache slot. The schema
    /// supplies the key (through GetKey on the element) and the element itself. The Binding comes
    /// only from the cache slot and its handler, so tables built from two different schemas hold
    /// the same Binding object for the same slot. A null schema fails with NullReferenceException
    /// at the first property read, before anything is added. If any Add fails, the caller gets no
    /// table.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, BindingTable.TableEntry> BuildTable(Schema schema)
    {
        // An initial capacity of 256 covers the 205 Add calls below, so the dictionary does not
        // resize while it is filled. Going past 256 lines would only cost a resize, not a failure.
        // Keys are plain ints, so there is no null-key case, and lookups use int equality only.
        System.Collections.Generic.Dictionary<int, BindingTable.TableEntry> table = new System.Collections.Generic.Dictionary<int, BindingTable.TableEntry>(256);
        // Arguments are evaluated left to right. GetKey runs first, then the TableEntry is built,
        // which runs the ??= on the slot. Only then does Add check the key. The table is empty on
        // this first line, so Add cannot meet a duplicate here. A failure on this line can only
        // come from a null element, or from GetKey or one of the constructors throwing.
        table.Add(schema.Source171.GetKey(), new TableEntry(schema.Source171, BindingCache.Slot184 ??= new Binding(Handler181)));
        // The ??= writes Slot005 only while it is null. The first BuildTable call stores a new
        // Binding wrapping Handler234, and every later call reuses that object without wrapping
        // Handler234 again. Changing the handler named on this line therefore has no effect while
        // the slot already holds a Binding.
        table.Add(schema.Source197.GetKey(), new TableEntry(schema.Source197, BindingCache.Slot005 ??= new Binding(Handler234)));
        // A ??= expression yields the slot's value after the assignment. The TableEntry here
        // receives a non-null Binding in both cases: the existing one, or the one just created by
        // new.
        table.Add(schema.Source100.GetKey(), new TableEntry(schema.Source100, BindingCache.Slot040 ??= new Binding(Handler309)));
        // Source, slot and handler numbers are unrelated; Source177 goes with Slot069 and
        // Handler168. Each pairing is exactly what its line states. If a slot name appeared on two
        // lines, the second line would get the Binding made on the first, and its own handler
        // would never be wrapped.
        table.Add(schema.Source177.GetKey(), new TableEntry(schema.Source177, BindingCache.Slot069 ??= new Binding(Handler168)));
        table.Add(schema.Source019.GetKey(), new TableEntry(schema.Source019, BindingCache.Slot053 ??= new Binding(Handler225)));
        table.Add(schema.Source130.GetKey(), new TableEntry(schema.Source130, BindingCache.Slot152 ??= new Binding(Handler282)));
        table.Add(schema.Source103.GetKey(), new TableEntry(schema.Source103, BindingCache.Slot140 ??= new Binding(Handler153)));
        table.Add(schema.Source096.GetKey(), new TableEntry(schema.Source096, BindingCache.Slot004 ??= new Binding(Handler248)));
        table.Add(schema.Source068.GetKey(), new TableEntry(schema.Source068, BindingCache.Slot056 ??= new Binding(Handler042)));
        table.Add(schema.Source231.GetKey(), new TableEntry(schema.Source231, BindingCache.Slot072 ??= new Binding(Handler296)));
        table.Add(schema.Source179.GetKey(), new TableEntry(schema.Source179, BindingCache.Slot162 ??= new Binding(Handler227)));
        table.Add(schema.Source126.GetKey(), new TableEntry(schema.Source126, BindingCache.Slot030 ??= new Binding(Handler338)));
        table.Add(schema.Source035.GetKey(), new TableEntry(schema.Source035, BindingCache.Slot137 ??= new Binding(Handler300)));
        table.Add(schema.Source054.GetKey(), new TableEntry(schema.Source054, BindingCache.Slot058 ??= new Binding(Handler205)));
        table.Add(schema.Source109.GetKey(), new TableEntry(schema.Source109, BindingCache.Slot170 ??= new Binding(Handler195)));
        table.Add(schema.Source149.GetKey(), new TableEntry(schema.Source149, BindingCache.Slot003 ??= new Binding(Handler237)));
        table.Add(schema.Source172.GetKey(), new TableEntry(schema.Source172, BindingCache.Slot146 ??= new Binding(Handler082)));
        table.Add(schema.Source128.GetKey(), new TableEntry(schema.Source128, BindingCache.Slot075 ??= new Binding(Handler076)));
        table.Add(schema.Source070.GetKey(), new TableEntry(schema.Source070, BindingCache.Slot145 ??= new Binding(Handler249)));
        table.Add(schema.Source071.GetKey(), new TableEntry(schema.Source071, BindingCache.Slot065 ??= new Binding(Handler130)));
        table.Add(schema.Source221.GetKey(), new TableEntry(schema.Source221, BindingCache.Slot071 ??= new Binding(Handler053)));
        table.Add(schema.Source189.GetKey(), new TableEntry(schema.Source189, BindingCache.Slot063 ??= new Binding(Handler230)));
        table.Add(schema.Source167.GetKey(), new TableEntry(schema.Source167, BindingCache.Slot166 ??= new Binding(Handler280)));
        // For an element that is reached first at this point, any earlier line that throws stops
        // the build before this Add runs. Slot171 stays null in that case unless an earlier
        // successful build filled it.
        table.Add(schema.Source080.GetKey(), new TableEntry(schema.Source080, BindingCache.Slot171 ??= new Binding(Handler199)));
        table.Add(schema.Source218.GetKey(), new TableEntry(schema.Source218, BindingCache.Slot002 ??= new Binding(Handler063)));
        table.Add(schema.Source066.GetKey(), new TableEntry(schema.Source066, BindingCache.Slot156 ??= new Binding(Handler179)));
        table.Add(schema.Source061.GetKey(), new TableEntry(schema.Source061, BindingCache.Slot088 ??= new Binding(Handler359)));
        table.Add(schema.Source135.GetKey(), new TableEntry(schema.Source135, BindingCache.Slot024 ??= new Binding(Handler104)));
        table.Add(schema.Source215.GetKey(), new TableEntry(schema.Source215, BindingCache.Slot205 ??= new Binding(Handler367)));
        table.Add(schema.Source142.GetKey(), new TableEntry(schema.Source142, BindingCache.Slot101 ??= new Binding(Handler268)));
        table.Add(schema.Source042.GetKey(), new TableEntry(schema.Source042, BindingCache.Slot057 ??= new Binding(Handler192)));
        table.Add(schema.Source074.GetKey(), new TableEntry(schema.Source074, BindingCache.Slot160 ??= new Binding(Handler116)));
        table.Add(schema.Source064.GetKey(), new TableEntry(schema.Source064, BindingCache.Slot172 ??= new Binding(Handler083)));
        table.Add(schema.Source076.GetKey(), new TableEntry(schema.Source076, BindingCache.Slot096 ??= new Binding(Handler157)));
        table.Add(schema.Source036.GetKey(), new TableEntry(schema.Source036, BindingCache.Slot163 ??= new Binding(Handler289)));
        table.Add(schema.Source077.GetKey(), new TableEntry(schema.Source077, BindingCache.Slot070 ??= new Binding(Handler055)));
        table.Add(schema.Source113.GetKey(), new TableEntry(schema.Source113, BindingCache.Slot043 ??= new Binding(Handler028)));
        table.Add(schema.Source153.GetKey(), new TableEntry(schema.Source153, BindingCache.Slot144 ??= new Binding(Handler216)));
        table.Add(schema.Source209.GetKey(), new TableEntry(schema.Source209, BindingCache.Slot080 ??= new Binding(Handler184)));
        table.Add(schema.Source174.GetKey(), new TableEntry(schema.Source174, BindingCache.Slot128 ??= new Binding(Handler115)));
        table.Add(schema.Source129.GetKey(), new TableEntry(schema.Source129, BindingCache.Slot015 ??= new Binding(Handler074)));
        table.Add(schema.Source208.GetKey(), new TableEntry(schema.Source208, BindingCache.Slot189 ??= new Binding(Handler088)));
        table.Add(schema.Source182.GetKey(), new TableEntry(schema.Source182, BindingCache.Slot064 ??= new Binding(Handler025)));
        // GetKey is called once here, and its int becomes the stored dictionary key. If
        // Source105.GetKey() later returns a different int, a lookup by the new value misses this
        // entry, because the table keeps the key computed at build time.
        table.Add(schema.Source105.GetKey(), new TableEntry(schema.Source105, BindingCache.Slot068 ??= new Binding(Handler274)));
        table.Add(schema.Source144.GetKey(), new TableEntry(schema.Source144, BindingCache.Slot106 ??= new Binding(Handler214)));
        table.Add(schema.Source073.GetKey(), new TableEntry(schema.Source073, BindingCache.Slot051 ??= new Binding(Handler314)));
        table.Add(schema.Source084.GetKey(), new TableEntry(schema.Source084, BindingCache.Slot012 ??= new Binding(Handler146)));
        table.Add(schema.Source203.GetKey(), new TableEntry(schema.Source203, BindingCache.Slot083 ??= new Binding(Handler287)));
        table.Add(schema.Source104.GetKey(), new TableEntry(schema.Source104, BindingCache.Slot193 ??= new Binding(Handler196)));
        table.Add(schema.Source023.GetKey(), new TableEntry(schema.Source023, BindingCache.Slot104 ??= new Binding(Handler252)));
        table.Add(schema.Source119.GetKey(), new TableEntry(schema.Source119, BindingCache.Slot032 ??= new Binding(Handler339)));
        table.Add(schema.Source090.GetKey(), new TableEntry(schema.Source090, BindingCache.Slot103 ??= new Binding(Handler276)));
        table.Add(schema.Source173.GetKey(), new TableEntry(schema.Source173, BindingCache.Slot174 ??= new Binding(Handler172)));
        // The table is keyed by the int from GetKey, not by the element. Elements whose keys
        // differ are stored separately however else they compare, and the dictionary never calls
        // Equals or GetHashCode on the elements themselves.
        table.Add(schema.Source079.GetKey(), new TableEntry(schema.Source079, BindingCache.Slot031 ??= new Binding(Handler144)));
        table.Add(schema.Source037.GetKey(), new TableEntry(schema.Source037, BindingCache.Slot105 ??= new Binding(Handler163)));
        table.Add(schema.Source052.GetKey(), new TableEntry(schema.Source052, BindingCache.Slot192 ??= new Binding(Handler267)));
        table.Add(schema.Source151.GetKey(), new TableEntry(schema.Source151, BindingCache.Slot082 ??= new Binding(Handler084)));
        table.Add(schema.Source164.GetKey(), new TableEntry(schema.Source164, BindingCache.Slot109 ??= new Binding(Handler102)));
        table.Add(schema.Source058.GetKey(), new TableEntry(schema.Source058, BindingCache.Slot168 ??= new Binding(Handler069)));
        table.Add(schema.Source162.GetKey(), new TableEntry(schema.Source162, BindingCache.Slot047 ??= new Binding(Handler321)));
        table.Add(schema.Source111.GetKey(), new TableEntry(schema.Source111, BindingCache.Slot198 ??= new Binding(Handler315)));
        table.Add(schema.Source185.GetKey(), new TableEntry(schema.Source185, BindingCache.Slot018 ??= new Binding(Handler233)));
        table.Add(schema.Source168.GetKey(), new TableEntry(schema.Source168, BindingCache.Slot127 ??= new Binding(Handler228)));
        table.Add(schema.Source228.GetKey(), new TableEntry(schema.Source228, BindingCache.Slot125 ??= new Binding(Handler344)));
        table.Add(schema.Source226.GetKey(), new TableEntry(schema.Source226, BindingCache.Slot116 ??= new Binding(Handler211)));
        table.Add(schema.Source220.GetKey(), new TableEntry(schema.Source220, BindingCache.Slot158 ??= new Binding(Handler114)));
        table.Add(schema.Source160.GetKey(), new TableEntry(schema.Source160, BindingCache.Slot134 ??= new Binding(Handler202)));
        table.Add(schema.Source222.GetKey(), new TableEntry(schema.Source222, BindingCache.Slot035 ??= new Binding(Handler096)));
        table.Add(schema.Source200.GetKey(), new TableEntry(schema.Source200, BindingCache.Slot123 ??= new Binding(Handler048)));
        table.Add(schema.Source059.GetKey(), new TableEntry(schema.Source059, BindingCache.Slot037 ??= new Binding(Handler193)));
        table.Add(schema.Source045.GetKey(), new TableEntry(schema.Source045, BindingCache.Slot121 ??= new Binding(Handler071)));
        table.Add(schema.Source205.GetKey(), new TableEntry(schema.Source205, BindingCache.Slot092 ??= new Binding(Handler035)));
        table.Add(schema.Source034.GetKey(), new TableEntry(schema.Source034, BindingCache.Slot199 ??= new Binding(Handler331)));
        table.Add(schema.Source204.GetKey(), new TableEntry(schema.Source204, BindingCache.Slot194 ??= new Binding(Handler033)));
        table.Add(schema.Source122.GetKey(), new TableEntry(schema.Source122, BindingCache.Slot025 ??= new Binding(Handler351)));
        table.Add(schema.Source156.GetKey(), new TableEntry(schema.Source156, BindingCache.Slot153 ??= new Binding(Handler134)));
        table.Add(schema.Source159.GetKey(), new TableEntry(schema.Source159, BindingCache.Slot197 ??= new Binding(Handler037)));
        table.Add(schema.Source107.GetKey(), new TableEntry(schema.Source107, BindingCache.Slot178 ??= new Binding(Handler125)));
        // The key and the stored element are taken from the same schema property on this line.
        // The dictionary stores whatever is passed and never checks that the entry's element
        // matches the key it sits under. A lookup by this key therefore returns the element given
        // here as the entry's first argument.
        table.Add(schema.Source030.GetKey(), new TableEntry(schema.Source030, BindingCache.Slot203 ??= new Binding(Handler024)));
        table.Add(schema.Source086.GetKey(), new TableEntry(schema.Source086, BindingCache.Slot077 ??= new Binding(Handler316)));
        table.Add(schema.Source121.GetKey(), new TableEntry(schema.Source121, BindingCache.Slot157 ??= new Binding(Handler062)));
        table.Add(schema.Source110.GetKey(), new TableEntry(schema.Source110, BindingCache.Slot017 ??= new Binding(Handler085)));
        table.Add(schema.Source183.GetKey(), new TableEntry(schema.Source183, BindingCache.Slot044 ??= new Binding(Handler142)));
        table.Add(schema.Source123.GetKey(), new TableEntry(schema.Source123, BindingCache.Slot183 ??= new Binding(Handler308)));
        table.Add(schema.Source148.GetKey(), new TableEntry(schema.Source148, BindingCache.Slot049 ??= new Binding(Handler077)));
        table.Add(schema.Source133.GetKey(), new TableEntry(schema.Source133, BindingCache.Slot179 ??= new Binding(Handler343)));
        table.Add(schema.Source127.GetKey(), new TableEntry(schema.Source127, BindingCache.Slot176 ??= new Binding(Handler135)));
        table.Add(schema.Source207.GetKey(), new TableEntry(schema.Source207, BindingCache.Slot084 ??= new Binding(Handler161)));
        table.Add(schema.Source120.GetKey(), new TableEntry(schema.Source120, BindingCache.Slot089 ??= new Binding(Handler206)));
        // Every line costs the same on lookup, because the dictionary hashes the int key. Moving a
        // line earlier does not make reads faster. Line order only decides which line throws on a
        // repeated key and the order in which slots are first filled.
        table.Add(schema.Source198.GetKey(), new TableEntry(schema.Source198, BindingCache.Slot113 ??= new Binding(Handler349)));
        table.Add(schema.Source157.GetKey(), new TableEntry(schema.Source157, BindingCache.Slot076 ??= new Binding(Handler376)));
        table.Add(schema.Source024.GetKey(), new TableEntry(schema.Source024, BindingCache.Slot122 ??= new Binding(Handler099)));
        table.Add(schema.Source216.GetKey(), new TableEntry(schema.Source216, BindingCache.Slot126 ??= new Binding(Handler138)));
        table.Add(schema.Source125.GetKey(), new TableEntry(schema.Source125, BindingCache.Slot027 ??= new Binding(Handler047)));
        table.Add(schema.Source112.GetKey(), new TableEntry(schema.Source112, BindingCache.Slot159 ??= new Binding(Handler333)));
        table.Add(schema.Source053.GetKey(), new TableEntry(schema.Source053, BindingCache.Slot110 ??= new Binding(Handler098)));
        table.Add(schema.Source217.GetKey(), new TableEntry(schema.Source217, BindingCache.Slot060 ??= new Binding(Handler056)));
        table.Add(schema.Source057.GetKey(), new TableEntry(schema.Source057, BindingCache.Slot120 ??= new Binding(Handler281)));
        table.Add(schema.Source050.GetKey(), new TableEntry(schema.Source050, BindingCache.Slot161 ??= new Binding(Handler185)));
        table.Add(schema.Source101.GetKey(), new TableEntry(schema.Source101, BindingCache.Slot094 ??= new Binding(Handler255)));
        table.Add(schema.Source176.GetKey(), new TableEntry(schema.Source176, BindingCache.Slot020 ??= new Binding(Handler191)));
        table.Add(schema.Source067.GetKey(), new TableEntry(schema.Source067, BindingCache.Slot195 ??= new Binding(Handler080)));
        table.Add(schema.Source210.GetKey(), new TableEntry(schema.Source210, BindingCache.Slot115 ??= new Binding(Handler171)));
        table.Add(schema.Source193.GetKey(), new TableEntry(schema.Source193, BindingCache.Slot188 ??= new Binding(Handler312)));
        table.Add(schema.Source029.GetKey(), new TableEntry(schema.Source029, BindingCache.Slot067 ??= new Binding(Handler324)));
        table.Add(schema.Source056.GetKey(), new TableEntry(schema.Source056, BindingCache.Slot177 ??= new Binding(Handler336)));
        table.Add(schema.Source044.GetKey(), new TableEntry(schema.Source044, BindingCache.Slot114 ??= new Binding(Handler059)));
        table.Add(schema.Source114.GetKey(), new TableEntry(schema.Source114, BindingCache.Slot054 ??= new Binding(Handler150)));
        table.Add(schema.Source138.GetKey(), new TableEntry(schema.Source138, BindingCache.Slot091 ??= new Binding(Handler147)));
        // Dictionary.Add, unlike the indexer setter, does not overwrite. A repeated key throws
        // ArgumentException instead of keeping the last entry. Example: if Source051.GetKey()
        // returned the same int as Source171 on the first line, this line would throw. By then
        // Slot131 would already be filled, because the ??= runs before Add.
        table.Add(schema.Source051.GetKey(), new TableEntry(schema.Source051, BindingCache.Slot131 ??= new Binding(Handler356)));
        table.Add(schema.Source117.GetKey(), new TableEntry(schema.Source117, BindingCache.Slot182 ??= new Binding(Handler027)));
        table.Add(schema.Source143.GetKey(), new TableEntry(schema.Source143, BindingCache.Slot102 ??= new Binding(Handler238)));
        table.Add(schema.Source055.GetKey(), new TableEntry(schema.Source055, BindingCache.Slot135 ??= new Binding(Handler129)));
        table.Add(schema.Source088.GetKey(), new TableEntry(schema.Source088, BindingCache.Slot117 ??= new Binding(Handler075)));
        table.Add(schema.Source097.GetKey(), new TableEntry(schema.Source097, BindingCache.Slot119 ??= new Binding(Handler198)));
        table.Add(schema.Source150.GetKey(), new TableEntry(schema.Source150, BindingCache.Slot167 ??= new Binding(Handler197)));
        table.Add(schema.Source031.GetKey(), new TableEntry(schema.Source031, BindingCache.Slot042 ??= new Binding(Handler306)));
        table.Add(schema.Source046.GetKey(), new TableEntry(schema.Source046, BindingCache.Slot055 ??= new Binding(Handler119)));
        table.Add(schema.Source230.GetKey(), new TableEntry(schema.Source230, BindingCache.Slot078 ??= new Binding(Handler210)));
        table.Add(schema.Source021.GetKey(), new TableEntry(schema.Source021, BindingCache.Slot093 ??= new Binding(Handler127)));
        table.Add(schema.Source165.GetKey(), new TableEntry(schema.Source165, BindingCache.Slot016 ??= new Binding(Handler307)));
        table.Add(schema.Source078.GetKey(), new TableEntry(schema.Source078, BindingCache.Slot149 ??= new Binding(Handler136)));
        table.Add(schema.Source124.GetKey(), new TableEntry(schema.Source124, BindingCache.Slot034 ??= new Binding(Handler109)));
        table.Add(schema.Source048.GetKey(), new TableEntry(schema.Source048, BindingCache.Slot022 ??= new Binding(Handler330)));
        table.Add(schema.Source028.GetKey(), new TableEntry(schema.Source028, BindingCache.Slot181 ??= new Binding(Handler174)));
        table.Add(schema.Source072.GetKey(), new TableEntry(schema.Source072, BindingCache.Slot029 ??= new Binding(Handler166)));
        table.Add(schema.Source060.GetKey(), new TableEntry(schema.Source060, BindingCache.Slot138 ??= new Binding(Handler131)));
        table.Add(schema.Source206.GetKey(), new TableEntry(schema.Source206, BindingCache.Slot187 ??= new Binding(Handler112)));
        table.Add(schema.Source022.GetKey(), new TableEntry(schema.Source022, BindingCache.Slot006 ??= new Binding(Handler350)));
        // If Source065 is null, the GetKey call throws NullReferenceException before the
        // TableEntry or the ??= is evaluated. Slot048 then keeps whatever value it already had.
        table.Add(schema.Source065.GetKey(), new TableEntry(schema.Source065, BindingCache.Slot048 ??= new Binding(Handler270)));
        table.Add(schema.Source025.GetKey(), new TableEntry(schema.Source025, BindingCache.Slot196 ??= new Binding(Handler236)));
        table.Add(schema.Source225.GetKey(), new TableEntry(schema.Source225, BindingCache.Slot007 ??= new Binding(Handler353)));
        table.Add(schema.Source136.GetKey(), new TableEntry(schema.Source136, BindingCache.Slot036 ??= new Binding(Handler286)));
        table.Add(schema.Source102.GetKey(), new TableEntry(schema.Source102, BindingCache.Slot052 ??= new Binding(Handler064)));
        table.Add(schema.Source043.GetKey(), new TableEntry(schema.Source043, BindingCache.Slot066 ??= new Binding(Handler038)));
        table.Add(schema.Source087.GetKey(), new TableEntry(schema.Source087, BindingCache.Slot079 ??= new Binding(Handler247)));
        table.Add(schema.Source170.GetKey(), new TableEntry(schema.Source170, BindingCache.Slot038 ??= new Binding(Handler293)));
        table.Add(schema.Source213.GetKey(), new TableEntry(schema.Source213, BindingCache.Slot111 ??= new Binding(Handler288)));
        table.Add(schema.Source192.GetKey(), new TableEntry(schema.Source192, BindingCache.Slot039 ??= new Binding(Handler332)));
        // BuildTable is static, so Handler209 cannot be an instance member of BindingTable. It has
        // to be reachable here without an instance.
        table.Add(schema.Source026.GetKey(), new TableEntry(schema.Source026, BindingCache.Slot191 ??= new Binding(Handler209)));
        table.Add(schema.Source227.GetKey(), new TableEntry(schema.Source227, BindingCache.Slot011 ??= new Binding(Handler095)));
        table.Add(schema.Source099.GetKey(), new TableEntry(schema.Source099, BindingCache.Slot087 ??= new Binding(Handler070)));
        table.Add(schema.Source224.GetKey(), new TableEntry(schema.Source224, BindingCache.Slot147 ??= new Binding(Handler372)));
        table.Add(schema.Source040.GetKey(), new TableEntry(schema.Source040, BindingCache.Slot143 ??= new Binding(Handler232)));
        table.Add(schema.Source137.GetKey(), new TableEntry(schema.Source137, BindingCache.Slot097 ??= new Binding(Handler218)));
        table.Add(schema.Source093.GetKey(), new TableEntry(schema.Source093, BindingCache.Slot074 ??= new Binding(Handler022)));
        table.Add(schema.Source069.GetKey(), new TableEntry(schema.Source069, BindingCache.Slot099 ??= new Binding(Handler290)));
        table.Add(schema.Source017.GetKey(), new TableEntry(schema.Source017, BindingCache.Slot130 ??= new Binding(Handler207)));
        table.Add(schema.Source131.GetKey(), new TableEntry(schema.Source131, BindingCache.Slot045 ??= new Binding(Handler301)));
        table.Add(schema.Source158.GetKey(), new TableEntry(schema.Source158, BindingCache.Slot013 ??= new Binding(Handler250)));
        table.Add(schema.Source175.GetKey(), new TableEntry(schema.Source175, BindingCache.Slot095 ??= new Binding(Handler073)));
        table.Add(schema.Source115.GetKey(), new TableEntry(schema.Source115, BindingCache.Slot169 ??= new Binding(Handler271)));
        table.Add(schema.Source032.GetKey(), new TableEntry(schema.Source032, BindingCache.Slot201 ??= new Binding(Handler379)));
        table.Add(schema.Source094.GetKey(), new TableEntry(schema.Source094, BindingCache.Slot108 ??= new Binding(Handler231)));
        table.Add(schema.Source152.GetKey(), new TableEntry(schema.Source152, BindingCache.Slot136 ??= new Binding(Handler100)));
        table.Add(schema.Source140.GetKey(), new TableEntry(schema.Source140, BindingCache.Slot139 ??= new Binding(Handler341)));
        // Adding an element means one more Add of the same shape: the element for both the key and
        // the entry, a slot, and a handler. The count then rises past 205 and still fits the
        // initial capacity up to 256 entries.
        table.Add(schema.Source085.GetKey(), new TableEntry(schema.Source085, BindingCache.Slot107 ??= new Binding(Handler111)));
        // This element appears as an entry value only on this line, under its own key. Any
        // one element can be reached through more than one key, because only the keys must be
        // unique, not the values. The Add here succeeds as long as this element's own key is not
        // already present.
        table.Add(schema.Source195.GetKey(), new TableEntry(schema.Source195, BindingCache.Slot202 ??= new Binding(Handler026)));
        // Slots are static, so the Binding reached through this entry is the same object as the
        // one in a table built earlier for another schema, whenever Slot023 was already filled.
        // Any state inside that Binding is therefore shared by all such tables.
        table.Add(schema.Source091.GetKey(), new TableEntry(schema.Source091, BindingCache.Slot023 ??= new Binding(Handler294)));
        table.Add(schema.Source116.GetKey(), new TableEntry(schema.Source116, BindingCache.Slot185 ??= new Binding(Handler089)));
        table.Add(schema.Source191.GetKey(), new TableEntry(schema.Source191, BindingCache.Slot133 ??= new Binding(Handler066)));
        table.Add(schema.Source082.GetKey(), new TableEntry(schema.Source082, BindingCache.Slot059 ??= new Binding(Handler097)));
        table.Add(schema.Source139.GetKey(), new TableEntry(schema.Source139, BindingCache.Slot173 ??= new Binding(Handler380)));
        table.Add(schema.Source118.GetKey(), new TableEntry(schema.Source118, BindingCache.Slot001 ??= new Binding(Handler325)));
        table.Add(schema.Source184.GetKey(), new TableEntry(schema.Source184, BindingCache.Slot062 ??= new Binding(Handler278)));
        table.Add(schema.Source134.GetKey(), new TableEntry(schema.Source134, BindingCache.Slot124 ??= new Binding(Handler118)));
        table.Add(schema.Source132.GetKey(), new TableEntry(schema.Source132, BindingCache.Slot041 ??= new Binding(Handler148)));
        table.Add(schema.Source106.GetKey(), new TableEntry(schema.Source106, BindingCache.Slot204 ??= new Binding(Handler122)));
        table.Add(schema.Source089.GetKey(), new TableEntry(schema.Source089, BindingCache.Slot073 ??= new Binding(Handler275)));
        table.Add(schema.Source180.GetKey(), new TableEntry(schema.Source180, BindingCache.Slot021 ??= new Binding(Handler246)));
        table.Add(schema.Source166.GetKey(), new TableEntry(schema.Source166, BindingCache.Slot129 ??= new Binding(Handler342)));
        table.Add(schema.Source047.GetKey(), new TableEntry(schema.Source047, BindingCache.Slot155 ??= new Binding(Handler357)));
        table.Add(schema.Source199.GetKey(), new TableEntry(schema.Source199, BindingCache.Slot164 ??= new Binding(Handler149)));
        table.Add(schema.Source188.GetKey(), new TableEntry(schema.Source188, BindingCache.Slot081 ??= new Binding(Handler067)));
        table.Add(schema.Source181.GetKey(), new TableEntry(schema.Source181, BindingCache.Slot175 ??= new Binding(Handler091)));
        // When Slot014 is already non-null, new Binding(Handler226) is not evaluated at all, so
        // neither the constructor nor the conversion of Handler226 runs. A later build on this
        // line costs only the property read, GetKey, the TableEntry and the Add.
        table.Add(schema.Source187.GetKey(), new TableEntry(schema.Source187, BindingCache.Slot014 ??= new Binding(Handler226)));
        table.Add(schema.Source202.GetKey(), new TableEntry(schema.Source202, BindingCache.Slot100 ??= new Binding(Handler159)));
        table.Add(schema.Source219.GetKey(), new TableEntry(schema.Source219, BindingCache.Slot090 ??= new Binding(Handler031)));
        table.Add(schema.Source232.GetKey(), new TableEntry(schema.Source232, BindingCache.Slot151 ??= new Binding(Handler220)));
        table.Add(schema.Source095.GetKey(), new TableEntry(schema.Source095, BindingCache.Slot010 ??= new Binding(Handler081)));
        table.Add(schema.Source190.GetKey(), new TableEntry(schema.Source190, BindingCache.Slot154 ??= new Binding(Handler348)));
        table.Add(schema.Source214.GetKey(), new TableEntry(schema.Source214, BindingCache.Slot186 ??= new Binding(Handler120)));
        table.Add(schema.Source098.GetKey(), new TableEntry(schema.Source098, BindingCache.Slot009 ??= new Binding(Handler139)));
        table.Add(schema.Source201.GetKey(), new TableEntry(schema.Source201, BindingCache.Slot142 ??= new Binding(Handler244)));
        table.Add(schema.Source146.GetKey(), new TableEntry(schema.Source146, BindingCache.Slot112 ??= new Binding(Handler279)));
        // The first successful build runs one Binding constructor per line whose slot was null, up
        // to 205 in all. A later build runs none for slots that stay filled. Example: two builds
        // in a row create at most 205 Bindings in total, not 410.
        table.Add(schema.Source075.GetKey(), new TableEntry(schema.Source075, BindingCache.Slot085 ??= new Binding(Handler326)));
        table.Add(schema.Source161.GetKey(), new TableEntry(schema.Source161, BindingCache.Slot028 ??= new Binding(Handler060)));
        table.Add(schema.Source154.GetKey(), new TableEntry(schema.Source154, BindingCache.Slot141 ??= new Binding(Handler240)));
        table.Add(schema.Source039.GetKey(), new TableEntry(schema.Source039, BindingCache.Slot180 ??= new Binding(Handler032)));
        table.Add(schema.Source027.GetKey(), new TableEntry(schema.Source027, BindingCache.Slot033 ??= new Binding(Handler229)));
        table.Add(schema.Source169.GetKey(), new TableEntry(schema.Source169, BindingCache.Slot050 ??= new Binding(Handler078)));
        table.Add(schema.Source049.GetKey(), new TableEntry(schema.Source049, BindingCache.Slot150 ??= new Binding(Handler212)));
        table.Add(schema.Source186.GetKey(), new TableEntry(schema.Source186, BindingCache.Slot061 ??= new Binding(Handler040)));
        table.Add(schema.Source092.GetKey(), new TableEntry(schema.Source092, BindingCache.Slot148 ??= new Binding(Handler177)));
        table.Add(schema.Source194.GetKey(), new TableEntry(schema.Source194, BindingCache.Slot190 ??= new Binding(Handler152)));
        // Removing a line only drops that key from new tables. The slot named on it keeps any
        // Binding an earlier build stored there, and tables built before the change still hold
        // their entry.
        table.Add(schema.Source211.GetKey(), new TableEntry(schema.Source211, BindingCache.Slot046 ??= new Binding(Handler183)));
        table.Add(schema.Source141.GetKey(), new TableEntry(schema.Source141, BindingCache.Slot098 ??= new Binding(Handler182)));
        table.Add(schema.Source147.GetKey(), new TableEntry(schema.Source147, BindingCache.Slot165 ??= new Binding(Handler030)));
        table.Add(schema.Source229.GetKey(), new TableEntry(schema.Source229, BindingCache.Slot026 ??= new Binding(Handler203)));
        table.Add(schema.Source063.GetKey(), new TableEntry(schema.Source063, BindingCache.Slot118 ??= new Binding(Handler093)));
        table.Add(schema.Source196.GetKey(), new TableEntry(schema.Source196, BindingCache.Slot086 ??= new Binding(Handler187)));
        table.Add(schema.Source033.GetKey(), new TableEntry(schema.Source033, BindingCache.Slot132 ??= new Binding(Handler335)));
        table.Add(schema.Source081.GetKey(), new TableEntry(schema.Source081, BindingCache.Slot008 ??= new Binding(Handler241)));
        table.Add(schema.Source038.GetKey(), new TableEntry(schema.Source038, BindingCache.Slot019 ??= new Binding(Handler355)));
        // This is the last Add. Once it returns, the table holds one entry per line above, because
        // any repeated key would have thrown. With 205 distinct keys, Count is 205.
        table.Add(schema.Source155.GetKey(), new TableEntry(schema.Source155, BindingCache.Slot200 ??= new Binding(Handler322)));
        // The dictionary lives only in a local variable and is handed to the caller. Each call
        // therefore yields a separate table, even though the Bindings inside come from the shared
        // static slots.
        return table;
    }
}
