/*
 * Drives the PLC collection service against in-process Melsec PLC servers. Each test writes bits,
 * words, 32-bit integers and floats at device addresses, builds an EquipInput from the servers'
 * address and ports, calls one ReadDataLine method, and reads back what was stored through
 * Services.Rows. AddBase has to run first, because the expected product type names, line names and
 * OEE figures are built from the base and spec rows. The store is shared and keeps rows between
 * calls. Several tests therefore read two or three times and check how the stored rows change from
 * one read to the next.
 */
using dralavel.Model.Entity;
using dralavel.Model.Enum;
using dralavel.Services.ReadPLC;
using MelsecPlc;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>
    /// Each collection runs against the PLC stand-in with values set in it; each test has its own equipment ids.
    /// </summary>
    public class ReadPLCTests
    {
        private static EquipInput Input(int eqmtId, params MelsecPlcServer[] plcs) =>
            new EquipInput { eqmt_id = eqmtId, ip = plcs[0].IpAddress, port = plcs.Select(p => p.Port).ToList() };

        /// <summary>
        /// The line name is "L" plus the id and the spec name is "Spec" plus the product type, so
        /// id 1313 with type "2" gives "L1313" and, after a read, a type name of "Cable(Spec2)".
        /// The strand_speed of 200 is the divisor of the speed factor in the OEE check.
        /// </summary>
        private static async Task AddBase(int eqmtId, string productType)
        {
            await Services.Store(new EqmtBase { eqmt_id = eqmtId, line_name = $"L{eqmtId}", product = "Cable", strand_speed = 200 });
            await Services.Store(new EqmtProductSpec { product_code = $"P{eqmtId}", eqmt_id = eqmtId, product_type = productType, product_type_name = "Spec" + productType });
        }

        /// <summary>
        /// Each exception row becomes "address:qc_result:except_type", with null values left empty,
        /// so "B0001A::" is a row that has neither value. The strings are sorted so that the order
        /// of storage does not matter.
        /// </summary>
        private static async Task<string[]> Excepts(int eqmtId) =>
            (await Services.Rows<EqmtExcept>(x => x.eqmt_id == eqmtId)).Select(x => $"{x.registor_address}:{x.qc_result}:{x.except_type}").OrderBy(x => x).ToArray();

        private static void SetLine13(MelsecPlcServer plc, int product, int ok)
        {
            plc.SetBit("M88", true);
            plc.SetWord("D60", 100);
            plc.SetInt32("D5032", 9000);
            plc.SetInt32("D10398", product);
            plc.SetInt32("D10448", ok);
            plc.SetFloat("D10650", 0.5f);
            plc.SetInt32("D10700", 3000);
            plc.SetInt32("D10750", 600);
        }

        [Theory]
        [InlineData(13)]
        [InlineData(15)]
        public async Task Lines13And15_StoreTheReadingAndOnlyItsExceptions(int line)
        {
            int eqmt = 1300 + line;
            await AddBase(eqmt, "2");
            using var plc = new MelsecPlcServer();
            SetLine13(plc, 300, 280);
            // Of the bits set here, only B0001A and L101 are expected to become exception rows;
            // L272 comes back as the l272 column.
            plc.SetBit("L272", true);
            plc.SetBit("B0001A", true);
            plc.SetBit("L101", true);
            var service = Services.Plc;
            Func<EquipInput, Task> read = line == 13 ? service.ReadDataLine13 : service.ReadDataLine15;

            await read(Input(eqmt, plc));

            Eqmt13 row = line == 13 ? (await Services.Rows<Eqmt13>(x => x.eqmt_id == eqmt)).Single() : (await Services.Rows<Eqmt15>(x => x.eqmt_id == eqmt)).Single();
            // The float 0.5 at D10650 comes back as decimal 0.5. L271 was never set, so it reads
            // 0.
            Assert.Equal((0, 1, 100, 300, 0.5m, 1), ((int)row.l271, (int)row.l272, row.d60, row.d10398, row.d10650, (int)row.m88));
            var pub = (await Services.Rows<EqmtPubData>(x => x.eqmt_id == eqmt)).Single();
            Assert.Equal(("2", "Cable(Spec2)", 9000, 20, 3000, 3600, 600), (pub.product_type, pub.product_type_name, pub.total_product_qty, pub.intraday_ng_qty, pub.intraday_eqmt_run_time, pub.intraday_eqmt_work_time, pub.intraday_eqmt_stop_time));
            Assert.Equal((1, 1, 1), ((int)pub.eqmt_status, (int)pub.eqmt_except_flag, (int)pub.eqmt_alarm_flag));
            Assert.Equal(new[] { "B0001A::", "L101::" }, await Excepts(eqmt));

            // Second read with B0001A off and SM52 on. The current exception rows are replaced by
            // the new set, while the history keeps both reads' rows: 2 + 2 = 4.
            plc.SetBit("B0001A", false);
            plc.SetBit("SM52", true);
            await read(Input(eqmt, plc));

            Assert.Equal(new[] { "L101::", "SM52::" }, await Excepts(eqmt));
            Assert.Equal(4, (await Services.Rows<EqmtExceptHis>(x => x.eqmt_id == eqmt)).Count);
        }

        [Theory]
        [InlineData(16)]
        [InlineData(19)]
        public async Task Lines16And19_StoreTimesInSecondsStatusAndQcRows(int line)
        {
            int eqmt = 1600 + line;
            await AddBase(eqmt, "4");
            using var plc = new MelsecPlcServer();
            plc.SetBit("M40", true);
            plc.SetInt32("D10", 4);
            plc.SetWord("D0", 90);
            plc.SetInt32("D4002", 500);
            plc.SetInt32("D4006", 10);
            plc.SetFloat("D4008", 0.98f);
            // The expected seconds fit hours, minutes and seconds words. The values 1, 2 and 3
            // give 1*3600 + 2*60 + 3 = 3723. The values 2 and 5 give 7205. The value 10 at D4070
            // gives 600 as minutes.
            plc.SetWord("D4022", 1);
            plc.SetWord("D4030", 2);
            plc.SetWord("D4032", 3);
            plc.SetWord("D4042", 2);
            plc.SetWord("D4052", 5);
            plc.SetWord("D4070", 10);
            plc.SetFloat("D4080", 0.75f);
            plc.SetBit("M6005", true);
            plc.SetBit("M6600", true);
            // R401 and R403 are expected to appear with their values, 7 and 3, as the qc_result of
            // their exception rows. M6005 and M6600 give rows with no result.
            plc.SetInt32("R401", 7);
            plc.SetInt32("R403", 3);
            var service = Services.Plc;
            Func<EquipInput, Task> read = line == 16 ? service.ReadDataLine16 : service.ReadDataLine19;

            // Three reads: M40 alone, then M40 with M6490, then neither. They are expected to
            // store statuses 1, 2 and 0 in that order.
            await read(Input(eqmt, plc));
            plc.SetBit("M6490", true);
            await read(Input(eqmt, plc));
            plc.SetBit("M6490", false);
            plc.SetBit("M40", false);
            await read(Input(eqmt, plc));

            // Eqmt19 must be an Eqmt16 for the conditional to compile. The first row has m6490 at
            // 0 because it was taken before M6490 was set.
            Eqmt16 row = line == 16 ? (await Services.Rows<Eqmt16>(x => x.eqmt_id == eqmt)).First() : (await Services.Rows<Eqmt19>(x => x.eqmt_id == eqmt)).First();
            Assert.Equal((4, 90, 1, 0), (row.d10, row.d0, (int)row.m40, (int)row.m6490));
            var pubs = await Services.Rows<EqmtPubData>(x => x.eqmt_id == eqmt);
            var pub = pubs[0];
            Assert.Equal(("4", "Cable(Spec4)", 500, 10, 0.98m, 0.75m), (pub.product_type, pub.product_type_name, pub.intraday_product_qty, pub.intraday_ng_qty, pub.intraday_yield_rate, pub.intraday_eqmt_work_rate));
            Assert.Equal((3723, 7205, 600), (pub.intraday_eqmt_run_time, pub.intraday_eqmt_work_time, pub.intraday_eqmt_stop_time));
            Assert.Equal(new byte[] { 1, 2, 0 }, pubs.Select(p => p.eqmt_status));
            Assert.Equal(new[] { "M6005::", "M6600::", "R401:7:", "R403:3:" }, await Excepts(eqmt));
        }

        [Fact]
        public async Task Line17_ReadsRWordsFromTheSecondPortAndTheRestFromTheFirst()
        {
            const int eqmt = 1717;
            await AddBase(eqmt, "3");
            // main serves the bits and D words and words serves the R words; Input puts main's
            // port first.
            using var main = new MelsecPlcServer();
            using var words = new MelsecPlcServer();
            main.SetBit("M610", true);
            main.SetInt32("D10", 3);
            main.SetWord("D0", 80);
            main.SetBit("M6010", true);
            words.SetInt32("R622", 8000);
            words.SetInt32("R602", 400);
            words.SetInt32("R604", 10);
            words.SetFloat("R612", 0.975f);
            words.SetWord("R652", 2);
            // The expected times fit R652 and R651 as hours and minutes (2 h 30 min = 9000 s),
            // R662 as hours (10800) and R675 as minutes (900). R672 comes back as the work rate 80
            // and R689 as 2 stop times.
            words.SetWord("R651", 30);
            words.SetWord("R662", 3);
            words.SetWord("R675", 15);
            words.SetWord("R672", 80);
            words.SetWord("R689", 2);
            words.SetInt32("R801", 5);
            words.SetInt32("R803", 6);

            await Services.Plc.ReadDataLine17(Input(eqmt, main, words));

            var row = (await Services.Rows<Eqmt17>(x => x.eqmt_id == eqmt)).Single();
            Assert.Equal(("3", 80, 8000, 400), (row.d10, row.d0, row.r622, row.r602));
            var pub = (await Services.Rows<EqmtPubData>(x => x.eqmt_id == eqmt)).Single();
            Assert.Equal(("Cable(Spec3)", 10, 0.975m, 9000, 10800, 900, 80m, 2, 1), (pub.product_type_name, pub.intraday_ng_qty, pub.intraday_yield_rate, pub.intraday_eqmt_run_time, pub.intraday_eqmt_work_time, pub.intraday_eqmt_stop_time, pub.intraday_eqmt_work_rate, pub.intraday_eqmt_stop_times, (int)pub.eqmt_status));
            Assert.Equal(new[] { "M6010::", "R801:5:", "R803:6:" }, await Excepts(eqmt));
        }

        [Fact]
        public async Task Line18_KeepsTheDailyShiftRowStopExceptionsAndQcResults()
        {
            const int eqmt = 1818;
            await AddBase(eqmt, "1");
            // The masters give M6001 type 1 and M6002 type 4, and they give R801 a name and
            // message. R803 has neither.
            await Services.Store(
                new EqmtExceptMaster { eqmt_id = eqmt, registor_address = "M6001", except_type = 1 },
                new EqmtExceptMaster { eqmt_id = eqmt, registor_address = "M6002", except_type = 4 },
                new EqmtExceptMaster { eqmt_id = eqmt, registor_address = "R801", except_type = 0, except_type_name = "QC", except_message = "diameter" },
                new EqmtExceptMaster { eqmt_id = eqmt, registor_address = "R803", except_type = 0 });
            using var main = new MelsecPlcServer();
            using var words = new MelsecPlcServer();
            main.SetBit("M610", true);
            main.SetInt32("D10", 1);
            main.SetBit("M6001", true);
            main.SetBit("M6002", true);
            words.SetInt32("R622", 100);
            words.SetInt32("R602", 600);
            words.SetWord("R652", 2);
            words.SetInt32("R801", 7);
            words.SetInt32("R803", 9);

            await Services.Plc.ReadDataLine18(Input(eqmt, main, words));

            var shift = (await Services.Rows<EqmtCollectDailyShift>(x => x.eqmt_id == eqmt)).Single();
            // The speed fits product per run minute. 600 over 7200 s (120 min) gives 5; on the
            // second read, 900 over 120 gives 7, with the fraction dropped.
            Assert.Equal((100, 600, 7200, "L1818", 5), (shift.total_product_qty, shift.intraday_product_qty, shift.intraday_eqmt_run_time, shift.line_name, shift.speed));
            Assert.Empty(await Excepts(eqmt));
            var qcRows = await Services.Rows<EqmtCollectQCResult>(x => x.eqmt_id == eqmt);
            Assert.Equal(new[] { "R801", "R803" }, qcRows.Select(x => x.registor_address).OrderBy(x => x));
            var qc = qcRows.First(x => x.registor_address == "R801");
            Assert.Equal(("R801", 7, 0, "QC", "diameter"), (qc.registor_address, qc.qc_result, qc.except_type, qc.except_type_name, qc.except_message));

            // Second read: the same shift row is expected to be updated in place with its id
            // unchanged. R689 gives 2 stop times, and R803 set to 0 leaves no QC row for it.
            words.SetInt32("R622", 120);
            words.SetInt32("R602", 900);
            words.SetWord("R689", 2);
            words.SetInt32("R803", 0);
            await Services.Plc.ReadDataLine18(Input(eqmt, main, words));

            var updated = (await Services.Rows<EqmtCollectDailyShift>(x => x.eqmt_id == eqmt)).Single();
            Assert.Equal((shift.id, 120, 900, 2, 7), (updated.id, updated.total_product_qty, updated.intraday_product_qty, updated.intraday_eqmt_stop_times, updated.speed));
            // No exception row existed after the first read. After this read only M6001, whose
            // master type is 1, is kept, and M6002 with type 4 never appears.
            Assert.Equal(new[] { "M6001::1" }, await Excepts(eqmt));
            var qcs = (await Services.Rows<EqmtCollectQCResult>(x => x.eqmt_id == eqmt)).Select(r => (r.registor_address, r.qc_result, r.shift_begin_dt));
            // R801 keeps its result 7 and the begin time of the shift row.
            Assert.Equal(new[] { ("R801", (int?)7, shift.shift_begin_dt) }, qcs);
        }

        [Theory]
        [InlineData(7)]
        [InlineData(2)]
        [InlineData(20)]
        public async Task Lines7_2And20_StoreTheReading(int line)
        {
            int eqmt = 700 + line;
            await AddBase(eqmt, "1");
            using var plc = new MelsecPlcServer();
            plc.SetWord("D2000", 5);
            // W10 = 1200 is expected back as 120, a tenth of the word, both in the w10 column and
            // in the stored speed.
            plc.SetWord("W10", 1200);
            plc.SetInt32("D9500", 60000);
            plc.SetInt32("D9504", 700);
            plc.SetInt32("D9506", 690);
            plc.SetInt32("D9508", 10);
            plc.SetFloat("D9524", 0.985f);
            plc.SetFloat("D9526", 0.8f);
            plc.SetInt32("D9530", 75);
            var service = Services.Plc;
            // Picks the reader for the line; a line not in the map would throw
            // KeyNotFoundException.
            var read = new Dictionary<int, Func<EquipInput, Task>> { [7] = service.ReadDataLine7, [2] = service.ReadDataLine2, [20] = service.ReadDataLine20 }[line];

            await read(Input(eqmt, plc));

            // Cast to Eqmt7 succeeds only if Eqmt2 and Eqmt20 derive from Eqmt7; otherwise it
            // throws InvalidCastException.
            var rows = line switch
            {
                7 => await Services.Rows<Eqmt7>(x => x.eqmt_id == eqmt),
                2 => (await Services.Rows<Eqmt2>(x => x.eqmt_id == eqmt)).Cast<Eqmt7>().ToList(),
                _ => (await Services.Rows<Eqmt20>(x => x.eqmt_id == eqmt)).Cast<Eqmt7>().ToList(),
            };
            Assert.Equal((5, 120, 0.8m), (rows.Single().d2000, rows.Single().w10, rows.Single().d9526));
            var pub = (await Services.Rows<EqmtPubData>(x => x.eqmt_id == eqmt)).Single();
            Assert.Equal(("Cable(Spec1)", 120, 60000, 700, 690, 10, 0.985m, 0.8m, 75m), (pub.product_type_name, pub.speed, pub.total_product_qty, pub.intraday_product_qty, pub.intraday_ok_qty, pub.intraday_ng_qty, pub.intraday_yield_rate, pub.intraday_eqmt_work_rate, pub.oee));
            // With no earlier reading, the increase is the whole intraday count from D9504, which
            // is 700.
            Assert.Equal(700, (await Services.Rows<EqmtCollectAddData>(x => x.eqmt_id == eqmt)).Single().add_qty);
        }

        [Fact]
        public async Task UpdateAndAddDBAsync_WritesKpisQcResultsAndExceptionHistory()
        {
            const int eqmt = 1500;
            var now = DateTime.Now;
            // No AddBase here. The base row's eqmt_code E1500 and product_code P1500 link it to
            // the spec and to the exception master.
            await Services.Store(new EqmtBase { eqmt_id = eqmt, eqmt_code = "E1500", product_code = "P1500" });
            await Services.Store(new EqmtProductSpec { product_code = "P1500", eqmt_id = eqmt });
            await Services.Store(new EqmtExceptMaster { except_type_id = 51, eqmt_code = "E1500", except_type = 2, except_type_name = "Break", except_message = "wire broke" });
            // An older history row from another collect, which the later calls must leave in
            // place.
            await Services.Store(new EqmtExceptHis { eqmt_id = eqmt, collect_id = "c1498", registor_address = "M9" });
            var service = Services.Plc;

            // No shift row covers the time yet: the KPIs stay 0.
            await service.UpdateAndAddDBAsync(new EqmtPubData { eqmt_id = eqmt, collect_id = "c1499", eqmt_status_code = (int)EqmtStatus.Running }, new List<EqmtExceptHis>());
            var noShift = (await Services.Rows<EqmtBase>(x => x.eqmt_id == eqmt)).Single();
            Assert.Equal(("E1500", "0", "0", 0m, 0m), (noShift.eqmt_code, noShift.crack_rate, noShift.yield_rate, noShift.mtbf, noShift.capacity_rate));

            // One shift spans the present time and the other spans the same hours a day earlier.
            await Services.Store(
                new EqmtCollectDailyShift { shift_begin_time = now.AddHours(-1), shift_end_time = now.AddHours(1), total_cnt = 200, qualified_cnt = 190, p_total_cnt = 400, plan_work_time = 480 },
                new EqmtCollectDailyShift { shift_begin_time = now.AddDays(-1).AddHours(-1), shift_end_time = now.AddDays(-1).AddHours(1), total_cnt = 100, qualified_cnt = 90 });
            var exceptList = new List<EqmtExceptHis> { new EqmtExceptHis { eqmt_id = eqmt, collect_id = "c1500", registor_address = "M1", except_type = 51, qc_result = 3, eqmt_except_level = 2 } };

            await service.UpdateAndAddDBAsync(new EqmtPubData { eqmt_id = eqmt, collect_id = "c1500", eqmt_status_code = (int)EqmtStatus.Running, lot_num = "LOT1" }, exceptList);

            var running = (await Services.Rows<EqmtBase>(x => x.eqmt_id == eqmt)).Single();
            Assert.Equal((1, 0, "LOT1"), (running.eqmt_structure, running.eqmt_valid, running.lot_num));
            // The crack rate 0.05 is (200 - 190) / 200 of the current shift. The yield 280/300
            // adds both shifts: (190 + 90) / (200 + 100). Both are stored as text in the 00.00%
            // format.
            Assert.Equal((0.05m.ToString("00.00%"), (280m / 300).ToString("00.00%"), "E1500"), (running.crack_rate, running.yield_rate, running.eqmt_code));
            // mtbf and mttr equal plan_work_time 480. Nameplate and design capacity equal
            // p_total_cnt 400. Output equals total_cnt 200, and the capacity rate is 200 / 400.
            Assert.Equal((480m, 480m, 400m, 200m, 400m, 0.5m), (running.mtbf, running.mttr, running.nameplate_capacity, running.output_reality, running.design_capacity, running.capacity_rate));
            var qc = (await Services.Rows<EqmtCollectQCResult>(x => x.collect_id == "c1500")).Single();
            // The name and message come from master 51, which is matched by except_type 51 on the
            // input row; the qc_result 3 comes from the input.
            Assert.Equal(("M1", 3, 2, "Break", "wire broke"), (qc.registor_address, qc.qc_result, qc.except_type, qc.except_type_name, qc.except_message));
            Assert.Equal("M1", (await Services.Rows<EqmtExceptHis>(x => x.collect_id == "c1500")).Single().registor_address);

            // A Stopped status zeroes the KPIs and sets eqmt_valid to 1, while Running left it at
            // 0; eqmt_structure is 1 in both cases.
            await service.UpdateAndAddDBAsync(new EqmtPubData { eqmt_id = eqmt, collect_id = "c1501", eqmt_status_code = (int)EqmtStatus.Stopped }, new List<EqmtExceptHis>());

            var stopped = (await Services.Rows<EqmtBase>(x => x.eqmt_id == eqmt)).Single();
            Assert.Equal(("0", "0", 0m, 0m, 0m), (stopped.crack_rate, stopped.yield_rate, stopped.mtbf, stopped.capacity_rate, stopped.output_reality));
            Assert.Equal((1, 1), (stopped.eqmt_structure, stopped.eqmt_valid));
            // The empty list adds no history and removes none, so M9 from the seeded row stays
            // beside M1.
            Assert.Equal(new[] { "M1", "M9" }, (await Services.Rows<EqmtExceptHis>(x => x.eqmt_id == eqmt)).Select(x => x.registor_address).OrderBy(x => x));
        }

        [Fact]
        public async Task CollectAddData_StoresOeeAndTheIncreaseSinceThePreviousReading()
        {
            const int eqmt = 1399;
            await AddBase(eqmt, "1");
            using var plc = new MelsecPlcServer();
            // L271 is set once and stays on for all three reads.
            plc.SetBit("L271", true);
            SetLine13(plc, 300, 290);
            await Services.Plc.ReadDataLine13(Input(eqmt, plc));
            // Second read: 350 and 335 against the earlier 300 and 290 give increases of 50 total,
            // 45 OK and 5 NG.
            SetLine13(plc, 350, 335);
            await Services.Plc.ReadDataLine13(Input(eqmt, plc));
            // Third read: 40 is below the last total of 350, and the stored increase is the whole
            // reading, 40, with 40 OK and 0 NG.
            SetLine13(plc, 40, 40);
            await Services.Plc.ReadDataLine13(Input(eqmt, plc));

            var added = await Services.Rows<EqmtCollectAddData>(x => x.eqmt_id == eqmt);
            // time 3000/3600 * run 300/100/(3000/60) * speed 100/200 * ok 0.5
            Assert.Equal((0.0125m, "L1399", "Spec1"), (Math.Round(added[0].oee, 6), added[0].line_name, added[0].product_type_name));
            Assert.Equal(0.0125m, Math.Round((await Services.Rows<EqmtPubData>(x => x.eqmt_id == eqmt)).First().oee, 6));
            Assert.Equal(new long[] { 300, 50, 40 }, added.Select(a => a.add_qty));
            Assert.Equal(new long[] { 290, 45, 40 }, added.Select(a => a.add_qty_ok));
            Assert.Equal(new long[] { 10, 5, 0 }, added.Select(a => a.add_qty_ng));
            // The first and third increases take the run time 3000 as their span. The second gets
            // a small span, checked only to lie between 0 and 60.
            Assert.Equal((3000m, 3000m), (added[0].add_during_time, added[2].add_during_time));
            Assert.InRange(added[1].add_during_time, 0m, 60m);

            // An id with no base or spec rows still gets one add row, with zero OEE, zero increase
            // and no line name.
            const int bare = 1398;
            SetLine13(plc, 300, 290);
            await Services.Plc.ReadDataLine13(Input(bare, plc));
            var none = (await Services.Rows<EqmtCollectAddData>(x => x.eqmt_id == bare)).Single();
            Assert.Equal((0m, 0L, null), (none.oee, none.add_qty, none.line_name));
        }

        [Fact]
        public async Task APlcThatDoesNotAnswer_StoresNothingAndThrowsNothing()
        {
            EquipInput input;
            // The server is disposed at once, so its address and port stay in the input but
            // nothing listens there.
            using (var gone = new MelsecPlcServer())
            {
                input = Input(1999, gone, gone);
            }
            var service = Services.Plc;
            var reads = new Func<EquipInput, Task>[]
            {
                service.ReadDataLine13, service.ReadDataLine15, service.ReadDataLine16, service.ReadDataLine19, service.ReadDataLine17,
                service.ReadDataLine18, service.ReadDataLine7, service.ReadDataLine2, service.ReadDataLine20,
            };
            // Each read must return without throwing; the asserts at the end check that nothing
            // was stored.
            foreach (var read in reads)
            {
                await read(input);
            }
            // Lines 17 and 18 with only their R-word port gone.
            using var main = new MelsecPlcServer();
            // The main PLC answers, but the second port is the dead one from above.
            var halfInput = new EquipInput { eqmt_id = 1999, ip = main.IpAddress, port = new List<int> { main.Port, input.port[1] } };
            await service.ReadDataLine17(halfInput);
            await service.ReadDataLine18(halfInput);
            // Lines 7, 2 and 20 on a link that takes the connection and then drops it.
            var dropping = new TcpListener(IPAddress.Loopback, 0);
            dropping.Start();
            // Accepts each connection and disposes it at once, so the readers connect and then
            // lose the link. The loop ends when Stop makes the accept throw.
            _ = Task.Run(async () => { while (true) { (await dropping.AcceptTcpClientAsync()).Dispose(); } });
            var droppingInput = new EquipInput { eqmt_id = 1999, ip = main.IpAddress, port = new List<int> { ((IPEndPoint)dropping.LocalEndpoint).Port } };
            foreach (var read in reads.Skip(6))
            {
                await read(droppingInput);
            }
            dropping.Stop();

            // Id 1999 is used by no other test, so any row found here would come from these
            // failing reads.
            Assert.Empty(await Services.Rows<EqmtPubData>(x => x.eqmt_id == 1999));
            Assert.Empty(await Services.Rows<EqmtCollectAddData>(x => x.eqmt_id == 1999));
        }
    }
}
