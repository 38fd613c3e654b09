using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using dralavel.Model.Entity;
using dralavel.Model.Enum;

namespace dralavel.Services.ReadPLC
{
    public partial class ReadPLCDataService :  IReadPLCDataService
    {
        /// <summary>
        /// 读取19线数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task ReadDataLine19(EquipInput input)
        {
            Stopwatch oTime1 = new Stopwatch();
            oTime1.Start();

            try
            {
                _logger.LogInformation($"读取19线数据 开始");

                var eqmt19 = new Eqmt19()
                {
                    eqmt_id = input.eqmt_id,
                    collect_id = Guid.NewGuid().ToString(),
                    gmt_create = DateTime.Now
                };

                // input.port must hold at least one entry; otherwise the index throws here and the
                // run ends with only the catch log and the disconnect.
                var connSuccess = ConnectPLC(input.ip, input.port[0]);

                // The B500 probe runs even if the connect failed, but both results must be true
                // for anything to be read or written, so an unreachable controller leaves only log
                // lines.
                var tryreadData = _melsecMcNet.ReadBool("B500").IsSuccess;

                if (connSuccess && tryreadData)
                {
                    var d10 = _melsecMcNet.ReadInt32("D10", 1);
                    // D10 arrives as a one-element Int32 array; element 0 becomes product_type and
                    // selects the product spec row below.
                    eqmt19.d10 = d10.Content[0];
                    eqmt19.d0 = _melsecMcNet.ReadInt16("D0").Content;
                    eqmt19.d4000 = _melsecMcNet.ReadInt32("D4000").Content;
                    eqmt19.d4002 = _melsecMcNet.ReadInt32("D4002").Content;
                    eqmt19.d4004 = _melsecMcNet.ReadInt32("D4004").Content;
                    eqmt19.d4006 = _melsecMcNet.ReadInt32("D4006").Content;
                    eqmt19.d4008 = UtilConvert.ObjToDecimal(_melsecMcNet.ReadFloat("D4008").Content);
                    eqmt19.d4022 = _melsecMcNet.ReadInt16("D4022").Content;
                    eqmt19.d4030 = _melsecMcNet.ReadInt16("D4030").Content;
                    eqmt19.d4032 = _melsecMcNet.ReadInt16("D4032").Content;
                    eqmt19.d4042 = _melsecMcNet.ReadInt16("D4042").Content;
                    eqmt19.d4050 = _melsecMcNet.ReadInt16("D4050").Content;

                    eqmt19.d4052 = _melsecMcNet.ReadInt16("D4052").Content;
                    eqmt19.d4062 = _melsecMcNet.ReadInt16("D4062").Content;
                    eqmt19.d4070 = _melsecMcNet.ReadInt16("D4070").Content;
                    eqmt19.d4072 = _melsecMcNet.ReadInt16("D4072").Content;


                    eqmt19.d4080 = UtilConvert.ObjToDecimal(_melsecMcNet.ReadFloat("D4080").Content);
                    eqmt19.m40 = Convert.ToByte(_melsecMcNet.ReadBool("M40").Content ? 1 : 0);
                    eqmt19.m6490 = Convert.ToByte(_melsecMcNet.ReadBool("M6490").Content ? 1 : 0);

                    List<string> except01 = new List<string>();

                    // Index i of the 336 bits maps to M(6001+i), so index 0 is M6001 and index 335
                    // is M6336; any set bit goes into except01 and later raises eqmt_except_flag.
                    var M6001_M6336 = _melsecMcNet.ReadBool("M6001", 336);
                    for (int i = 0; i < 336; i++)
                    {
                        if (M6001_M6336.Content[i])
                            except01.Add($"M{(6001 + i)}");
                    }

                    List<string> except02 = new List<string>();
                    // Same mapping for 256 bits from M6501 (index 255 is M6756), feeding except02
                    // and eqmt_alarm_flag.
                    var M6501_M6756 = _melsecMcNet.ReadBool("M6501", 256);
                    for (int i = 0; i < 256; i++)
                    {
                        if (M6501_M6756.Content[i])
                            except02.Add($"M{(6501 + i)}");
                    }

                    Dictionary<string, int> qcList = new Dictionary<string, int>();                    
                    // Each Int32 spans two 16-bit registers, so element i sits at R(401+2i): i=3
                    // gives R407 and i=63 gives R527. Only positive values are kept, and the keys
                    // are distinct by construction, so Dictionary.Add cannot meet a duplicate.
                    var R401_R464 = _melsecMcNet.ReadInt32("R401", 64);
                    for (int i = 0; i < 64; i++)
                    {
                        if (R401_R464.Content[i] > 0)
                            qcList.Add($"R{(401 + i * 2)}", R401_R464.Content[i]);
                    }

                    var eqmtBaseInfo = (await _eqmtBaseRep.QueryAsync(x => x.eqmt_id == eqmt19.eqmt_id)).FirstOrDefault();

                    var eqmtProductSpecInfo = (await _eqmtProductSpecRep.QueryAsync(x => x.eqmt_id == eqmt19.eqmt_id && x.product_type == eqmt19.d10.ToString())).FirstOrDefault();

                    var newPub = new EqmtPubData();
                    newPub.collect_id = eqmt19.collect_id;
                    newPub.eqmt_id = eqmt19.eqmt_id;
                    newPub.product_type = eqmt19.d10 + "";
                    
                    // If either lookup found nothing, the null-conditional yields null, which
                    // string concatenation treats as empty, so a name with both records missing is
                    // just "()".
                    newPub.product_type_name = eqmtBaseInfo?.product + "(" + eqmtProductSpecInfo?.product_type_name + ")";
                    newPub.speed = eqmt19.d0;
                    newPub.total_product_qty = eqmt19.d4000;
                    newPub.intraday_product_qty = eqmt19.d4002;
                    newPub.intraday_ok_qty = eqmt19.d4004;
                    newPub.intraday_ng_qty = eqmt19.d4006;
                    newPub.intraday_yield_rate = eqmt19.d4008;
                    // Hour, minute and second registers are combined into seconds: 2 h, 15 min and
                    // 30 s give 7200 + 900 + 30 = 8130.
                    newPub.intraday_eqmt_run_time = eqmt19.d4022*3600 + eqmt19.d4030 * 60 + eqmt19.d4032;
                    newPub.intraday_eqmt_work_time = eqmt19.d4042 * 3600 + eqmt19.d4050 * 60 + eqmt19.d4052;
                    newPub.intraday_eqmt_stop_time = eqmt19.d4062 * 3600 + eqmt19.d4070 * 60 + eqmt19.d4072;
                    newPub.intraday_eqmt_work_rate = eqmt19.d4080;
                    newPub.intraday_eqmt_stop_times = 0;
                    // KeyStop (M6490) takes precedence over Running (M40); with both bits set the
                    // status is KeyStop, and with neither it is Stopped.
                    if (eqmt19.m6490 == 1)
                        newPub.eqmt_status = (byte)EqmtStatus.KeyStop;
                    else if (eqmt19.m40 == 1)
                        newPub.eqmt_status = (byte)EqmtStatus.Running;
                    else
                        newPub.eqmt_status = (byte)EqmtStatus.Stopped;

                    newPub.eqmt_except_flag = Convert.ToByte(except01.Count() > 0);
                    newPub.eqmt_alarm_flag = Convert.ToByte((except02.Count() > 0));

                    List<EqmtExceptHis> exceptHisList = new List<EqmtExceptHis>();

                    // History rows come in order: exception bits, alarm bits, then QC entries
                    // whose qc_result holds the register value. The bit entries leave qc_result at
                    // its default.
                    var exceptList01 = except01.Select(r => new EqmtExceptHis
                    {
                        collect_id = eqmt19.collect_id,
                        eqmt_id = eqmt19.eqmt_id,
                        registor_address = r,
                    });
                    exceptHisList.AddRange(exceptList01);

                    var exceptList02 = except02.Select(r => new EqmtExceptHis
                    {
                        collect_id = eqmt19.collect_id,
                        eqmt_id = eqmt19.eqmt_id,
                        registor_address = r,
                    });
                    exceptHisList.AddRange(exceptList02);

                    var qcAddList = qcList.Select(r => new EqmtExceptHis
                    {
                        collect_id = eqmt19.collect_id,
                        eqmt_id = eqmt19.eqmt_id,
                        registor_address = r.Key,
                        qc_result = r.Value
                    });
                    exceptHisList.AddRange(qcAddList);

                    var exceptList = exceptHisList.Select(r => new EqmtExcept
                    {
                        collect_id = r.collect_id,
                        eqmt_id = r.eqmt_id,
                        registor_address = r.registor_address,
                        qc_result = r.qc_result
                    });


                    #region 计算EqmtCollectAddData

                    // Derived data is computed before newPub has an oee; the summary insert must
                    // stay after this call because newPub.oee is copied from its result.
                    var addData = await CreateEqmtCollectAddData(newPub);

                    await _eqmtAddDataRep.InsertAsync(addData);

                    #endregion


                    #region 保存数据1
                    await _eqmt19Rep.InsertAsync(eqmt19);
                    newPub.oee = addData.oee;
                    await _eqmtPubRep.InsertAsync(newPub);
                    #endregion


                    #region 保存设备异常数据
                    await _eqmtExceptHisRep.InsertAsync(exceptHisList);
                    // Delete-then-insert keeps only this run's rows as the current exceptions for
                    // the equipment, so an empty scan leaves none; a failure after the delete is
                    // only logged.
                    await _eqmtExceptRep.DeleteAsync(x => x.eqmt_id == eqmt19.eqmt_id);
                    await _eqmtExceptRep.InsertAsync(exceptList);
                    #endregion
                }
            }
            catch (Exception e)
            {
                // Failures from reads, lookups or inserts are logged at information level with the
                // message only and are not rethrown, so the caller's task completes normally.
                _logger.LogInformation($"读取19线数据 异常 {e.Message}");
            }
            finally
            {
                oTime1.Stop();
                _logger.LogInformation($"读取19线数据 完成,耗时{oTime1.Elapsed.TotalSeconds}秒");
                DisConnectPLC();
            }


        }





    }

}
