using System;
using System.Linq;
using System.Threading.Tasks;
using HslCommunication.Profinet.Melsec;
using Microsoft.Extensions.Logging;
using dralavel.Model;
using dralavel.Model.Entity;
using dralavel.Repository;

namespace dralavel.Services.ReadPLC
{
    public partial class ReadPLCDataService : IReadPLCDataService
    {
        public async Task ReadDataLine7(EquipInput input)
        {
            System.Diagnostics.Stopwatch oTime1 = new System.Diagnostics.Stopwatch();
            oTime1.Start();
            try
            {
                _logger.LogInformation("读取7线数据 开始");
                Eqmt7 eqmt7 = new Eqmt7()
                {
                    eqmt_id = input.eqmt_id,
                    collect_id = System.Guid.NewGuid().ToString(),
                    gmt_create = System.DateTime.Now
                };

                // No probe read follows; once the connect succeeds, each field receives whatever
                // ContentOf returns for its read.
                var connSuccess = ConnectPLC(input.ip, input.port[0]);
                if (connSuccess)
                {
                    eqmt7.d2000 = ContentOf(_melsecMcNet.ReadInt16("D2000"));
                    // W10 is read as a 32-bit value and divided by 10 before it becomes speed;
                    // under integer division a raw 1234 is stored as 123.
                    eqmt7.w10 = ContentOf(_melsecMcNet.ReadInt32("W10")) / 10;
                    eqmt7.d9500 = ContentOf(_melsecMcNet.ReadInt32("D9500"));
                    eqmt7.d9502 = ContentOf(_melsecMcNet.ReadInt32("D9502"));
                    eqmt7.d9554 = ContentOf(_melsecMcNet.ReadInt32("D9554"));
                    eqmt7.d9504 = ContentOf(_melsecMcNet.ReadInt32("D9504"));
                    eqmt7.d9506 = ContentOf(_melsecMcNet.ReadInt32("D9506"));
                    eqmt7.d9508 = ContentOf(_melsecMcNet.ReadInt32("D9508"));
                    eqmt7.d9510 = ContentOf(_melsecMcNet.ReadInt32("D9510"));
                    eqmt7.d9522 = ContentOf(_melsecMcNet.ReadInt32("D9522"));
                    // Rate registers are read as floats and converted to decimal.
                    eqmt7.d9524 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9524")));
                    eqmt7.d9526 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9526")));
                    eqmt7.d9528 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9528")));
                    eqmt7.d9530 = ContentOf(_melsecMcNet.ReadInt32("D9530"));

                    //记录完整的历史数据
                    var product_type = "1";
                    // product_type is the fixed string "1", so the spec lookup always asks for
                    // that type; no product code is read from the controller.
                    var eqmtBaseInfo = (await _eqmtBaseRep.QueryAsync(x => x.eqmt_id == eqmt7.eqmt_id)).FirstOrDefault();
                    var eqmtProductSpecInfo = (await _eqmtProductSpecRep.QueryAsync(x => x.eqmt_id == eqmt7.eqmt_id && x.product_type == product_type)).FirstOrDefault();

                    EqmtPubData newPub = new EqmtPubData();
                    newPub.collect_id = eqmt7.collect_id;
                    newPub.eqmt_id = eqmt7.eqmt_id;
                    newPub.product_type = product_type;
                    // A missing base or spec record contributes an empty string, since
                    // concatenation treats null as empty, so with both missing the name is "()".
                    newPub.product_type_name = eqmtBaseInfo?.product + "(" + eqmtProductSpecInfo?.product_type_name + ")";
                    newPub.speed = eqmt7.w10;
                    // d2000, d9502, d9554, d9510, d9522 and d9528 go only to the raw row; the
                    // summary takes the remaining values.
                    newPub.total_product_qty = eqmt7.d9500;
                    newPub.intraday_product_qty = eqmt7.d9504;
                    newPub.intraday_ok_qty = eqmt7.d9506;
                    newPub.intraday_ng_qty = eqmt7.d9508;
                    newPub.intraday_yield_rate = eqmt7.d9524;
                    newPub.intraday_eqmt_work_rate = eqmt7.d9526;
                    // oee is taken from D9530 and set before CreateEqmtCollectAddData runs, so the
                    // derived data sees it, and the summary keeps this value rather than copying
                    // one back.
                    newPub.oee = eqmt7.d9530;
                    //保存额外数据
                    var addData = await this.CreateEqmtCollectAddData(newPub);

                    // Derived row first, then the raw row, then the summary; all three carry the
                    // same collect_id.
                    await this._eqmtAddDataRep.InsertAsync(addData);
                    await _eqmt7Rep.InsertAsync(eqmt7);
                    await _eqmtPubRep.InsertAsync(newPub);
                }

            }
            catch (Exception ex)
            {
                // Any failure is logged with its message only and not rethrown, so the caller's
                // task completes normally.
                _logger.LogInformation("读取7线数据 异常 " + ex.Message);
            }
            finally
            {
                oTime1.Stop();
                _logger.LogInformation($"读取7线数据 完成,耗时{oTime1.Elapsed.TotalSeconds}秒");
                // Runs even when the connect failed.
                DisConnectPLC();
            }
        }

        /// <summary>
        /// Same flow as ReadDataLine7, writing Eqmt2 rows through _eqmt2Rep; the one difference in
        /// the reads is W10, taken as a 16-bit value.
        /// </summary>
        public async Task ReadDataLine2(EquipInput input)
        {
            System.Diagnostics.Stopwatch oTime1 = new System.Diagnostics.Stopwatch();
            oTime1.Start();

            try
            {
                _logger.LogInformation("读取2线数据 开始");
                Eqmt2 eqmt2 = new Eqmt2()
                {
                    eqmt_id = input.eqmt_id,
                    collect_id = System.Guid.NewGuid().ToString(),
                    gmt_create = System.DateTime.Now
                };

                var connSuccess = ConnectPLC(input.ip, input.port[0]);
                if (connSuccess)
                {
                    eqmt2.d2000 = ContentOf(_melsecMcNet.ReadInt16("D2000"));
                    // ReadInt16 is signed, so raw values above 32767 arrive negative; under
                    // integer division 1234 becomes 123 and -5 becomes 0.
                    eqmt2.w10 = ContentOf(_melsecMcNet.ReadInt16("W10")) / 10;
                    eqmt2.d9500 = ContentOf(_melsecMcNet.ReadInt32("D9500"));
                    eqmt2.d9502 = ContentOf(_melsecMcNet.ReadInt32("D9502"));
                    eqmt2.d9554 = ContentOf(_melsecMcNet.ReadInt32("D9554"));
                    eqmt2.d9504 = ContentOf(_melsecMcNet.ReadInt32("D9504"));
                    eqmt2.d9506 = ContentOf(_melsecMcNet.ReadInt32("D9506"));
                    eqmt2.d9508 = ContentOf(_melsecMcNet.ReadInt32("D9508"));
                    eqmt2.d9510 = ContentOf(_melsecMcNet.ReadInt32("D9510"));
                    eqmt2.d9522 = ContentOf(_melsecMcNet.ReadInt32("D9522"));
                    eqmt2.d9524 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9524")));
                    eqmt2.d9526 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9526")));
                    eqmt2.d9528 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9528")));
                    eqmt2.d9530 = ContentOf(_melsecMcNet.ReadInt32("D9530"));

                    //记录完整的历史数据
                    var product_type = "1";
                    var eqmtBaseInfo = (await _eqmtBaseRep.QueryAsync(x => x.eqmt_id == eqmt2.eqmt_id)).FirstOrDefault();
                    var eqmtProductSpecInfo = (await _eqmtProductSpecRep.QueryAsync(x => x.eqmt_id == eqmt2.eqmt_id && x.product_type == product_type)).FirstOrDefault();

                    EqmtPubData newPub = new EqmtPubData();
                    newPub.collect_id = eqmt2.collect_id;
                    newPub.eqmt_id = eqmt2.eqmt_id;
                    newPub.product_type = product_type;
                    newPub.product_type_name = eqmtBaseInfo?.product + "(" + eqmtProductSpecInfo?.product_type_name + ")";
                    newPub.speed = eqmt2.w10;
                    newPub.total_product_qty = eqmt2.d9500;
                    newPub.intraday_product_qty = eqmt2.d9504;
                    newPub.intraday_ok_qty = eqmt2.d9506;
                    newPub.intraday_ng_qty = eqmt2.d9508;
                    newPub.intraday_yield_rate = eqmt2.d9524;
                    newPub.intraday_eqmt_work_rate = eqmt2.d9526;
                    newPub.oee = eqmt2.d9530;
                    //保存额外数据
                    var addData = await this.CreateEqmtCollectAddData(newPub);
                    await this._eqmtAddDataRep.InsertAsync(addData);
                    await _eqmt2Rep.InsertAsync(eqmt2);
                    await _eqmtPubRep.InsertAsync(newPub);
                }
            }
            catch (Exception ex)
            {
                _logger.LogInformation("读取2线数据 异常 " + ex.Message);
            }
            finally
            {
                oTime1.Stop();
                _logger.LogInformation($"读取2线数据 完成,耗时{oTime1.Elapsed.TotalSeconds}秒");
                DisConnectPLC();
            }
        }

        /// <summary>
        /// Same flow and register map as ReadDataLine2, including the 16-bit W10 read, writing
        /// Eqmt20 rows through _eqmt20Rep.
        /// </summary>
        public async Task ReadDataLine20(EquipInput input)
        {
            System.Diagnostics.Stopwatch oTime1 = new System.Diagnostics.Stopwatch();
            oTime1.Start();

            try
            {
                _logger.LogInformation("读取20线数据 开始");
                Eqmt20 eqmt20 = new Eqmt20()
                {
                    eqmt_id = input.eqmt_id,
                    collect_id = System.Guid.NewGuid().ToString(),
                    gmt_create = System.DateTime.Now
                };

                var connSuccess = ConnectPLC(input.ip, input.port[0]);
                if (connSuccess)
                {
                    eqmt20.d2000 = ContentOf(_melsecMcNet.ReadInt16("D2000"));
                    eqmt20.w10 = ContentOf(_melsecMcNet.ReadInt16("W10")) / 10;
                    eqmt20.d9500 = ContentOf(_melsecMcNet.ReadInt32("D9500"));
                    eqmt20.d9502 = ContentOf(_melsecMcNet.ReadInt32("D9502"));
                    eqmt20.d9554 = ContentOf(_melsecMcNet.ReadInt32("D9554"));
                    eqmt20.d9504 = ContentOf(_melsecMcNet.ReadInt32("D9504"));
                    eqmt20.d9506 = ContentOf(_melsecMcNet.ReadInt32("D9506"));
                    eqmt20.d9508 = ContentOf(_melsecMcNet.ReadInt32("D9508"));
                    eqmt20.d9510 = ContentOf(_melsecMcNet.ReadInt32("D9510"));
                    eqmt20.d9522 = ContentOf(_melsecMcNet.ReadInt32("D9522"));
                    eqmt20.d9524 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9524")));
                    eqmt20.d9526 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9526")));
                    eqmt20.d9528 = UtilConvert.ObjToDecimal(ContentOf(_melsecMcNet.ReadFloat("D9528")));
                    eqmt20.d9530 = ContentOf(_melsecMcNet.ReadInt32("D9530"));

                    //记录完整的历史数据
                    var product_type = "1";
                    var eqmtBaseInfo = (await _eqmtBaseRep.QueryAsync(x => x.eqmt_id == eqmt20.eqmt_id)).FirstOrDefault();
                    var eqmtProductSpecInfo = (await _eqmtProductSpecRep.QueryAsync(x => x.eqmt_id == eqmt20.eqmt_id && x.product_type == product_type)).FirstOrDefault();

                    EqmtPubData newPub = new EqmtPubData();
                    newPub.collect_id = eqmt20.collect_id;
                    newPub.eqmt_id = eqmt20.eqmt_id;
                    newPub.product_type = product_type;
                    newPub.product_type_name = eqmtBaseInfo?.product + "(" + eqmtProductSpecInfo?.product_type_name + ")";
                    newPub.speed = eqmt20.w10;
                    newPub.total_product_qty = eqmt20.d9500;
                    newPub.intraday_product_qty = eqmt20.d9504;
                    newPub.intraday_ok_qty = eqmt20.d9506;
                    newPub.intraday_ng_qty = eqmt20.d9508;
                    newPub.intraday_yield_rate = eqmt20.d9524;
                    newPub.intraday_eqmt_work_rate = eqmt20.d9526;
                    newPub.oee = eqmt20.d9530;
                    //保存额外数据
                    var addData = await this.CreateEqmtCollectAddData(newPub);

                    await this._eqmtAddDataRep.InsertAsync(addData);
                    await _eqmt20Rep.InsertAsync(eqmt20);
                    await _eqmtPubRep.InsertAsync(newPub);
                }
            }
            catch (Exception ex)
            {
                _logger.LogInformation("读取20线数据 异常 " + ex.Message);
            }
            finally
            {
                oTime1.Stop();
                _logger.LogInformation($"读取20线数据 完成,耗时{oTime1.Elapsed.TotalSeconds}秒");
                // The disconnect in finally closes the shared client on every path, including
                // after a failed connect.
                DisConnectPLC();
            }
        }

    }
}
