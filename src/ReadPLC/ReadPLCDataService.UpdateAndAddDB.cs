/*
 * Saves one PLC collection result to the shared DBServerProvider.DB. UpdateAndAddDBAsync loads the
 * equipment's base row, the exception master definitions that apply to it, and the shift records
 * for now and for one day earlier. It then writes in order: it replaces the exception history for
 * the collect_id, upserts QC results built by joining the incoming exceptions to their master
 * definitions, and upserts the EqmtBase row. That row gets health flags from the exception levels
 * and shift statistics that are written only while the status is Running.
 */
using dralavel.Common;
using dralavel.Model.Entity;
using dralavel.Model.Enum;
using dralavel.Repository;

namespace dralavel.Services.ReadPLC
{
    public partial class ReadPLCDataService : IReadPLCDataService
    {
        /// <summary>
        /// Statuses under which the shift's crack rate, MTBF/MTTR and capacities are written.
        /// </summary>
        private static readonly List<EqmtStatus> eqmt_status_codeTypes = new List<EqmtStatus> { EqmtStatus.Running };

        /// <summary>
        /// Statuses under which the two shifts' yield rate is written.
        /// </summary>
        private static readonly List<EqmtStatus> eqmt_statusTypes = new List<EqmtStatus> { EqmtStatus.Running };

        public async Task UpdateAndAddDBAsync(EqmtPubData pubData, List<EqmtExceptHis> exceptList)
        {
            // An EqmtBase row must exist for pubData.eqmt_id; otherwise baseList is null and the
            // member accesses on the next lines throw.
            var baseList = (await DBServerProvider.DB.Queryable<EqmtBase>().In(pubData.eqmt_id).ToListAsync()).FirstOrDefault();
            var productSpecList = (await DBServerProvider.DB.Queryable<EqmtProductSpec>().Includes(x => x.product_spec_data).In(baseList.product_code).ToListAsync()).FirstOrDefault();
            // For eqmt_code "10013" the filter is skipped and every master row loads; for any
            // other code only rows for that code or for "ALL" load.
            var exceptMasterList = await DBServerProvider.DB.Queryable<EqmtExceptMaster>().WhereIF(baseList.eqmt_code != "10013", x => x.eqmt_code == baseList.eqmt_code || x.eqmt_code == "ALL").ToListAsync();

            // The same value selects the shift windows below and stamps shift_begin_dt on every QC
            // row.
            var shiftBeginTime = mHelper.FormatTime(DateTime.Now);

            // Takes the shift whose half-open window [begin, end) holds shiftBeginTime; when none
            // matches, a new empty EqmtCollectDailyShift is used so the rate expressions below do
            // not hit null.
            var shiftData = (await DBServerProvider.DB.Queryable<EqmtCollectDailyShift>().Where(x => shiftBeginTime >= x.shift_begin_time && shiftBeginTime < x.shift_end_time).ToListAsync()).FirstOrDefault() ?? new EqmtCollectDailyShift();
            var preShiftData = (await DBServerProvider.DB.Queryable<EqmtCollectDailyShift>().Where(x => shiftBeginTime.AddDays(-1) >= x.shift_begin_time && shiftBeginTime.AddDays(-1) < x.shift_end_time).ToListAsync()).FirstOrDefault() ?? new EqmtCollectDailyShift();

            // This is a left join: each exception pairs with every master row whose except_type_id
            // equals its except_type, or with null when none does, leaving the name fields null.
            // For example, two master rows for one type give two QC rows. The query is lazy and
            // runs at ToList below.
            var exceptAddList = exceptList.GroupJoin(exceptMasterList, r => r.except_type, x => x.except_type_id, (r, names) => new { r, names }).SelectMany(a => a.names.DefaultIfEmpty(), (a, mname) => new EqmtCollectQCResult
            {
                shift_begin_dt = shiftBeginTime,
                collect_id = pubData.collect_id,
                eqmt_id = a.r.eqmt_id,
                registor_address = a.r.registor_address,
                except_type = mname?.except_type,
                except_type_name = mname?.except_type_name,
                except_message = mname?.except_message,
                qc_result = a.r.qc_result,
            });

            // Deleting before inserting replaces rows stored under this collect_id by an earlier
            // call instead of adding to them.
            await DBServerProvider.DB.DeleteAsync(DBServerProvider.DB.Queryable<EqmtExceptHis>().Where(x => x.collect_id == pubData.collect_id));
            await DBServerProvider.DB.InsertAsync(exceptList);

            // Rows that match a stored row on collect_id and shift_begin_dt replace it, and the
            // rest are inserted.
            await DBServerProvider.DB.Storageable(exceptAddList.ToList())
                               .WhereColumns(x => new { x.collect_id, x.shift_begin_dt })
                               .ExecuteCommandAsync();

            // With no WhereColumns this matches on the primary key and replaces the stored row
            // whole, so any column not set here is reset to its default. For example, levels {1,
            // 2} give eqmt_structure 1 and eqmt_valid 0. The rates are "0" unless the status is
            // Running and the divisor is non-zero, which avoids division by zero.
            await DBServerProvider.DB.Storageable(new EqmtBase
            {
                eqmt_id = pubData.eqmt_id,
                eqmt_code = baseList.eqmt_code,
                line_name = baseList.line_name,
                product = baseList.product,
                strand_speed = baseList.strand_speed,
                eqmt_using = pubData.eqmt_using,
                eqmt_structure = exceptList.Any(x => x.eqmt_except_level == 3) ? 0 : 1,
                eqmt_valid = exceptList.Any(x => x.eqmt_except_level == 3 || x.eqmt_except_level == 2) ? 0 : 1,
                lot_num = pubData.lot_num,
                product_code = pubData.product_code,
                eqmt_status_code = pubData.eqmt_status_code,
                crack_rate = eqmt_status_codeTypes.Any(x => pubData.eqmt_status_code == (int)x) && shiftData.total_cnt != 0 ? ((shiftData.total_cnt - shiftData.qualified_cnt) / shiftData.total_cnt).ToString("00.00%") : "0",
                yield_rate = eqmt_statusTypes.Any(x => pubData.eqmt_status_code == (int)x) && shiftData.total_cnt + preShiftData.total_cnt != 0 ? ((shiftData.qualified_cnt + preShiftData.qualified_cnt) / (shiftData.total_cnt + preShiftData.total_cnt)).ToString("00.00%") : "0",
                mtbf = eqmt_status_codeTypes.Any(x => pubData.eqmt_status_code == (int)x) ? shiftData.plan_work_time : 0,
                mttr = eqmt_status_codeTypes.Any(x => pubData.eqmt_status_code == (int)x) ? shiftData.plan_work_time : 0,
                nameplate_capacity = eqmt_status_codeTypes.Any(x => pubData.eqmt_status_code == (int)x) ? shiftData.p_total_cnt : 0,
                output_reality = eqmt_status_codeTypes.Any(x => pubData.eqmt_status_code == (int)x) ? shiftData.total_cnt : 0,
                design_capacity = eqmt_status_codeTypes.Any(x => pubData.eqmt_status_code == (int)x) ? shiftData.p_total_cnt : 0,
                capacity_rate = eqmt_status_codeTypes.Any(x => pubData.eqmt_status_code == (int)x) && shiftData.p_total_cnt != 0 ? (shiftData.total_cnt / shiftData.p_total_cnt) : 0,
            }).ExecuteCommandAsync();
        }
    }
}
