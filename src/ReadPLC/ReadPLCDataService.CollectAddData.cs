/*
 * Derives OEE figures and per-reading increases for one line reading. CreateEqmtCollectAddData
 * looks up the equipment's base row and product spec and multiplies four ratios into oee. It then
 * compares the reading with the latest stored EqmtPubData of the same equipment to get quantity
 * and time deltas. CalOEE forms the same four-factor product for callers that pass their own
 * speeds, as CollectDataDaily01 does for shift rows.
 */
using SqlSugar;
using System.ComponentModel.Design;
using System.Data.Common;
using dralavel.Common;
using dralavel.Model.Entity;
using dralavel.Repository;

namespace dralavel.Services.ReadPLC
{
    public partial class ReadPLCDataService:IReadPLCDataService
    {
        private async Task<EqmtCollectAddData> CreateEqmtCollectAddData(EqmtPubData pubData)
        {
            var eqmtBaseInfo = (await _eqmtBaseRep.QueryAsync(x=>x.eqmt_id == pubData.eqmt_id)).FirstOrDefault();
            // product_type is compared as a string, so the spec row must hold the same text as the
            // reading, such as "2".
            var eqmtProductSpecInfo = (await _eqmtProductSpecRep.QueryAsync(x=>x.eqmt_id == pubData.eqmt_id && x.product_type == pubData.product_type)).FirstOrDefault();

            var ret = new EqmtCollectAddData()
            {
                eqmt_id = pubData.eqmt_id,
                line_name = eqmtBaseInfo?.line_name,
                product = eqmtBaseInfo?.product,
                product_type = pubData.product_type,
                product_type_name = eqmtProductSpecInfo?.product_type_name,
                eqmt_status = pubData.eqmt_status,
            };
            // gmt_create was set to DateTime.Now by its initializer when ret was built. So
            // add_datetime is the moment of this calculation, and add_during_time is later
            // measured from the same value.
            ret.add_datetime = ret.gmt_create;
            // With no base row there is no strand_speed to divide by, so the method returns with
            // oee and every add_ value left at zero.
            if (eqmtBaseInfo == null)
            {
                return ret;
            }

            decimal timeRate = 0;
            // Time factor is run time over work time, e.g. a 3000 s run out of 3600 s work gives
            // 0.8333. Zero work time leaves the factor at 0.
            if (pubData.intraday_eqmt_work_time != 0)
            {
                timeRate = Convert.ToDecimal(pubData.intraday_eqmt_run_time) / Convert.ToDecimal(pubData.intraday_eqmt_work_time);
            }


            decimal runRate = 0;
            // Run factor is quantity divided by speed, per minute of run time. For 5400 pieces at
            // speed 120 over 3000 s: 5400 / 120 = 45 and 3000 / 60 = 50, giving 0.9. The guard
            // keeps both divisors above zero.
            if (pubData.speed > 0 && pubData.intraday_eqmt_run_time > 0)
            {
                runRate = (decimal)pubData.intraday_product_qty * ((decimal)1 / (decimal)pubData.speed) / ((decimal)pubData.intraday_eqmt_run_time / 60);
            }


            decimal speedRate = 0;
            if (eqmtBaseInfo != null)
            {
                // A zero strand_speed leaves the speed factor at 0, which makes the whole product
                // 0. Otherwise speed 120 against strand_speed 150 gives 0.8.
                if (eqmtBaseInfo.strand_speed == 0)
                {
                    speedRate = 0;
                }
                else
                {
                    speedRate = UtilConvert.ObjToDecimal(pubData.speed) / UtilConvert.ObjToDecimal(eqmtBaseInfo.strand_speed);
                }
            }

            decimal okRate = pubData.intraday_yield_rate;

            // With the figures above, 0.8333 x 0.9 x 0.8 x 0.98 is about 0.588. Any zero factor
            // makes oee 0.
            decimal oee = timeRate * runRate * speedRate * okRate;

            ret.oee = oee;

            // If pubData has already been stored, it is found here as the latest row and every
            // delta comes out zero. So this must run before the current reading is inserted.
            var lineLastData = (await _eqmtPubRep.QueryAsync(x => x.eqmt_id == pubData.eqmt_id)).OrderByDescending(x=>x.gmt_create).FirstOrDefault();
            // With no earlier reading, the whole day's counts and the run time count as the
            // increase.
            if (lineLastData == null)
            {
                ret.add_qty = pubData.intraday_product_qty;
                ret.add_qty_ok = pubData.intraday_ok_qty;
                ret.add_qty_ng = pubData.intraday_ng_qty;
                ret.add_during_time = pubData.intraday_eqmt_run_time;
            }
            else
            {
                // Deltas against the previous reading: 5400 now after 5000 before gives add_qty
                // 400. The duration is the seconds from the previous row's gmt_create to this
                // object's creation, with a missing time read as now.
                if (pubData.intraday_product_qty >= lineLastData.intraday_product_qty)
                {
                    ret.add_qty = pubData.intraday_product_qty - lineLastData.intraday_product_qty;
                    ret.add_qty_ok = pubData.intraday_ok_qty - lineLastData.intraday_ok_qty;
                    ret.add_qty_ng = pubData.intraday_ng_qty - lineLastData.intraday_ng_qty;
                    TimeSpan ts = (ret.gmt_create ?? DateTime.Now) - (lineLastData.gmt_create ?? DateTime.Now);
                    ret.add_during_time = Convert.ToInt32(ts.TotalSeconds);
                }
                else
                {
                    // When today's quantity is below the previous reading's, the subtraction would
                    // go negative. The current day totals and run time are taken as the increase
                    // instead, as for a first reading.
                    ret.add_qty = pubData.intraday_product_qty;
                    ret.add_qty_ok = pubData.intraday_ok_qty;
                    ret.add_qty_ng = pubData.intraday_ng_qty;
                    ret.add_during_time = pubData.intraday_eqmt_run_time;
                }
            }

            return ret;
        }

        /// <summary>
        /// 计算oee
        /// </summary>
        /// <param name="pubData"></param>
        /// <param name="standard_speed"></param>
        private decimal CalOEE(EqmtPubData pubData, int? standard_speed, int currentSpeed)
        {
            // Same four-factor product as CreateEqmtCollectAddData, but the run factor divides by
            // currentSpeed and the speed factor by standard_speed. CollectDataDaily01 passes
            // quantity x 60 / run time in whole units, so a positive speed puts the run factor at
            // or just above 1. For example, 5400 pieces in 3000 s gives speed 108, and 5400 / 108
            // / 50 = 1.
            decimal oee = 0;
            decimal timeRate = 0;
            if (pubData.intraday_eqmt_work_time != 0)
            {
                timeRate = Convert.ToDecimal(pubData.intraday_eqmt_run_time) / Convert.ToDecimal(pubData.intraday_eqmt_work_time);
            }


            decimal runRate = 0;
            if (currentSpeed > 0 && pubData.intraday_eqmt_run_time > 0)
            {
                runRate = (decimal)pubData.intraday_product_qty * ((decimal)1 / (decimal)currentSpeed) / ((decimal)pubData.intraday_eqmt_run_time / 60);
            }


            decimal speedRate = 0;
            // A zero standard speed leaves the speed factor at 0 instead of dividing by zero. The
            // numerator is pubData.speed, not currentSpeed.
            if (standard_speed != 0)
            {
                speedRate = UtilConvert.ObjToDecimal(pubData.speed) / UtilConvert.ObjToDecimal(standard_speed);
            }

            decimal okRate = pubData.intraday_yield_rate;

            oee = timeRate * runRate * speedRate * okRate;

            return oee;
        }

    }
}
