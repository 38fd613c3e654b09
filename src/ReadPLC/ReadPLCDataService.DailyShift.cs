/*
 * Keeps one daily shift row per equipment up to date from each reading, and records exception and
 * QC rows for that shift. CollectDataDaily01 loads the base row, product spec, exception master
 * rows and latest shift row. It then inserts a new shift row or updates the latest one, with oee
 * from CalOEE. Last, it stores current exceptions when a new stop appears and replaces the shift's
 * QC results, left-joining readings to master rows on registor_address through ConvertExcept and
 * ConvertQC.
 */
using Microsoft.Extensions.Logging;
using SqlSugar;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using dralavel.Model.Entity;

namespace dralavel.Services.ReadPLC;

public partial class ReadPLCDataService : IReadPLCDataService
{
    private async Task CollectDataDaily01(EqmtPubData pubData, List<EqmtExceptHis> exceptList)
    {
        var eqmt = (await _eqmtBaseRep.QueryAsync(x => x.eqmt_id == pubData.eqmt_id)).FirstOrDefault();
        var product = (await _eqmtProductSpecRep.QueryAsync(x => x.eqmt_id == pubData.eqmt_id && x.product_type == pubData.product_type)).FirstOrDefault();
        // All master rows of the equipment are loaded whatever the product type, and they are
        // joined to readings only on registor_address.
        var prodExcept = await _eqmtExceptMasterRep.QueryAsync(x => x.eqmt_id == pubData.eqmt_id);
        // The latest shift row, by shift_begin_dt, decides between starting a new shift and
        // updating the current one.
        var lastCollect = (await _eqmtCollectDailyShiftRep.QueryAsync(x => x.eqmt_id == pubData.eqmt_id)).OrderByDescending(x => x.shift_begin_dt).FirstOrDefault();
        // This single timestamp is the new shift's begin, creation and update time. It is also the
        // QC key unless the stored shift begin replaces it below.
        var shiftBeginTime = DateTime.Now;
        var model = new EqmtCollectDailyShift();

        // A reading with zero run time writes nothing at all, which also keeps the speed divisions
        // below off zero.
        if (pubData.intraday_eqmt_run_time != 0)
        {
            var isErrorStop = false;
            // A new shift row starts when there is none yet, or when today's quantity is below the
            // stored one, e.g. 120 now after 5400 stored. An equal or higher quantity updates the
            // latest row.
            if (lastCollect == null || lastCollect.intraday_product_qty > pubData.intraday_product_qty)
            {
                model = new EqmtCollectDailyShift()
                {
                    eqmt_id = pubData.eqmt_id,
                    line_name = eqmt?.line_name,
                    product = eqmt?.product,
                    product_type = pubData.product_type,
                    product_type_name = product?.product_type_name,
                    shift_begin_dt = shiftBeginTime,
                    speed = pubData.intraday_product_qty * 60 / pubData.intraday_eqmt_run_time,
                    total_product_qty = pubData.total_product_qty,
                    intraday_product_qty = pubData.intraday_product_qty,
                    intraday_ok_qty = pubData.intraday_ok_qty,
                    intraday_ng_qty = pubData.intraday_ng_qty,
                    intraday_yield_rate = pubData.intraday_yield_rate,
                    intraday_eqmt_run_time = pubData.intraday_eqmt_run_time,
                    intraday_eqmt_work_time = pubData.intraday_eqmt_work_time,
                    intraday_eqmt_stop_time = pubData.intraday_eqmt_stop_time,
                    intraday_eqmt_work_rate = pubData.intraday_eqmt_work_rate,
                    intraday_eqmt_stop_times = pubData.intraday_eqmt_stop_times,
                    gmt_create = shiftBeginTime,
                    create_time =shiftBeginTime,
                };

                // Computed after model.speed is set, because CalOEE takes it as the current speed.
                model.oee = CalOEE(pubData, eqmt?.strand_speed, model.speed);
                await _eqmtCollectDailyShiftRep.InsertAsync(model);
                // On a new shift, any stop recorded so far counts as a new stop.
                isErrorStop = pubData.intraday_eqmt_stop_times > 0;
            }
            else
            {
                // An unchanged total quantity means the stored row is current. The method returns
                // without touching the shift, exception or QC tables.
                if (lastCollect.total_product_qty == pubData.total_product_qty)
                    return;
                lastCollect.speed = pubData.intraday_product_qty * 60 / pubData.intraday_eqmt_run_time;
                lastCollect.total_product_qty = pubData.total_product_qty;
                lastCollect.intraday_product_qty = pubData.intraday_product_qty;
                lastCollect.intraday_ok_qty = pubData.intraday_ok_qty;
                lastCollect.intraday_ng_qty = pubData.intraday_ng_qty;
                lastCollect.intraday_yield_rate = pubData.intraday_yield_rate;
                lastCollect.intraday_eqmt_run_time = pubData.intraday_eqmt_run_time;
                lastCollect.intraday_eqmt_work_time = pubData.intraday_eqmt_work_time;
                lastCollect.intraday_eqmt_stop_time = pubData.intraday_eqmt_stop_time;
                lastCollect.intraday_eqmt_work_rate = pubData.intraday_eqmt_work_rate;
                // The stored stop count is compared before the next line overwrites it; a rise
                // from 2 to 3 marks a new stop.
                isErrorStop = lastCollect.intraday_eqmt_stop_times < pubData.intraday_eqmt_stop_times;
                lastCollect.intraday_eqmt_stop_times = pubData.intraday_eqmt_stop_times;
                lastCollect.oee = CalOEE(pubData, eqmt?.strand_speed, lastCollect.speed);
                lastCollect.update_time = shiftBeginTime;
                lastCollect.gmt_modified = shiftBeginTime;
                await _eqmtCollectDailyShiftRep.UpdateAsync(lastCollect);
                // QC rows below are keyed to the stored shift begin, so they replace that shift's
                // earlier QC rows rather than start a new set.
                shiftBeginTime = lastCollect.shift_begin_dt ?? shiftBeginTime;
            }
            if (isErrorStop)
            {
                // Left join: each reading pairs with every master row of the same
                // registor_address, or with null when none matches. One reading can therefore
                // yield several rows, and an unmatched reading yields one row with a null
                // except_type.
                var eqmtExcepts = exceptList.GroupJoin(prodExcept, r => r.registor_address, m => m.registor_address, (r, ml) => new { r, ml }).SelectMany(a => a.ml.DefaultIfEmpty(), (a, m) => ConvertExcept(a.r, m));
                List<int> targetTypes = new List<int> { 1, 2, 3 };
                // A null type is read as 0 here, so unmatched readings are not stored as current
                // exceptions.
                await _eqmtExceptRep.InsertAsync(eqmtExcepts.Where(x => targetTypes.Contains(x.except_type ?? 0)));
            }

            // Built with the same join, carrying the shift begin as key along with the master's
            // type name and message.
            var eqmtQCs = exceptList.GroupJoin(prodExcept, r => r.registor_address, m => m.registor_address, (r, ml) => new { r, ml }).SelectMany(a => a.ml.DefaultIfEmpty(), (a, m) => ConvertQC(a.r, m, shiftBeginTime));
            // Deleting the shift's QC rows first makes repeated calls within a shift replace them
            // rather than pile up. With an empty exceptList this simply clears them.
            await _eqmtCollectQCResultRep.DeleteAsync(x => x.eqmt_id == pubData.eqmt_id && x.shift_begin_dt == shiftBeginTime);
            // An unmatched reading has a null except_type, which does not equal 0, so it is
            // dropped along with every nonzero type.
            await _eqmtCollectQCResultRep.InsertAsync(eqmtQCs.Where(x => x.except_type == 0));
        }

    }

    /// <summary>
    /// Copies the reading's own fields and takes except_type from the matched master row, or null
    /// when the join found none.
    /// </summary>
    private static EqmtExcept ConvertExcept(EqmtExceptHis reading, EqmtExceptMaster? master)
    {
        return new EqmtExcept
        {
            collect_id = reading.collect_id,
            eqmt_id = reading.eqmt_id,
            registor_address = reading.registor_address,
            qc_result = reading.qc_result,
            except_type = master?.except_type,
        };
    }

    /// <summary>
    /// Like ConvertExcept, but keyed to the shift begin and also carrying the master's type name
    /// and message, all of which are null without a match.
    /// </summary>
    private static EqmtCollectQCResult ConvertQC(EqmtExceptHis reading, EqmtExceptMaster? master, DateTime shiftBeginTime)
    {
        return new EqmtCollectQCResult
        {
            shift_begin_dt = shiftBeginTime,
            collect_id = reading.collect_id,
            eqmt_id = reading.eqmt_id,
            registor_address = reading.registor_address,
            qc_result = reading.qc_result,
            except_type = master?.except_type,
            except_type_name = master?.except_type_name,
            except_message = master?.except_message,
        };
    }
}
