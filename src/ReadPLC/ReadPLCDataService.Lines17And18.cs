using System.Diagnostics;
using HslCommunication;
using HslCommunication.Profinet.Melsec;
using Microsoft.Extensions.Logging;
using dralavel.Common;
using dralavel.Model.Entity;
using dralavel.Model.Enum;
using dralavel.Repository;

namespace dralavel.Services.ReadPLC
{
    /// <summary>
    ///     读取PLC数据服务
    /// </summary>
    public partial class ReadPLCDataService : IReadPLCDataService
    {
        /// <summary>
        ///     线别17号
        /// </summary>
        public async Task ReadDataLine17(EquipInput input)
        {
            Stopwatch oTime1 = new Stopwatch();
            oTime1.Start();
            try
            {
                _logger.LogInformation("读取17线数据 开始");
                // The entity is filled in two phases, R values first and D/M values second, and is
                // inserted only when both phases succeeded.
                Eqmt17 entity = new Eqmt17()
                {
                    eqmt_id = input.eqmt_id,
                    collect_id = Guid.NewGuid().ToString(),
                    gmt_create = DateTime.Now
                };
                // Declared before the first phase so that QC entries read over port[1] are still
                // in scope when rows are built in the second phase.
                Dictionary<string, int> qcList = new Dictionary<string, int>();
                //int
                bool isConnSuccess = ConnectPLC(input.ip, input.port[1]);
                // Phase one uses port[1], so input.port needs at least two entries; the one-word
                // read of R622 is a probe whose success, together with the connect result, gates
                // this phase.
                bool isTryReadData = _melsecMcNet.Read("R622", 1).IsSuccess;
                if (isConnSuccess && isTryReadData)
                {
                    entity.r622 = _melsecMcNet.ReadInt32("R622").Content;
                    entity.r602 = _melsecMcNet.ReadInt32("R602").Content;
                    entity.r600 = _melsecMcNet.ReadInt32("R600").Content;
                    entity.r604 = _melsecMcNet.ReadInt32("R604").Content;
                    // R612 is read as a float and converted to decimal for the yield rate.
                    entity.r612 = UtilConvert.ObjToDecimal(_melsecMcNet.ReadFloat("R612").Content, 0);

                    entity.r651 = _melsecMcNet.ReadInt16("R651").Content;
                    entity.r652 = _melsecMcNet.ReadInt16("R652").Content;
                    entity.r661 = _melsecMcNet.ReadInt16("R661").Content;
                    entity.r662 = _melsecMcNet.ReadInt16("R662").Content;
                    entity.r702 = _melsecMcNet.ReadInt16("R675").Content;
                    entity.r700 = _melsecMcNet.ReadInt16("R674").Content;

                    entity.r682 = UtilConvert.ObjToDecimal(_melsecMcNet.ReadInt16("R672").Content, 0);
                    entity.r689 = _melsecMcNet.ReadInt16("R689").Content;

                    //QC异常的点位信息
                    var r = _melsecMcNet.ReadInt32("R801", 64);
                    // Element i of the 64 Int32 values from R801 sits at R(801+2i), because each
                    // value spans two registers: i=0 is R801, i=5 is R811 and i=63 is R927. Only
                    // positive results are kept, and the keys cannot repeat.
                    for (int i = 0; i < 64; i++)
                    {
                        if (r.Content[i] > 0)
                        {
                            qcList.Add($"R{801 + i * 2}", r.Content[i]);
                        }
                    }
                }


                //int，bool
                isConnSuccess = isConnSuccess && isTryReadData && ConnectPLC(input.ip, input.port[0]);
                // Because && short-circuits, phase two connects on port[0] only if phase one fully
                // succeeded. The M610 probe still runs either way, but the combined flag keeps the
                // block closed, so no row is written when either phase failed.
                isTryReadData = _melsecMcNet.Read("M610", 1).IsSuccess;
                if (isConnSuccess && isTryReadData)
                {
                    // D10 is kept as text and reused as product_type and as the spec lookup key;
                    // D0 becomes speed.
                    entity.d10 = _melsecMcNet.ReadInt32("D10").Content.ToString();
                    entity.d0 = _melsecMcNet.ReadInt16("D0").Content;
                    entity.m610 = Convert.ToByte(_melsecMcNet.ReadBool("M610").Content ? 1 : 0);
                    entity.m6490 = Convert.ToByte(_melsecMcNet.ReadBool("M6490").Content ? 1 : 0);

                    //设备异常的点位信息
                    List<string> except01 = new List<string>();
                    // Index i of the 336 bits maps to M(6001+i), so a set bit at index 10 is
                    // listed as M6011; any entry raises eqmt_except_flag.
                    var r = _melsecMcNet.ReadBool("M6001", 336);
                    for (int i = 0; i < 336; i++)
                    {
                        if (r.Content[i])
                        {
                            except01.Add($"M{6001 + i}");
                        }
                    }
                    // The same variable is reused for 256 bits from M6501 (index 255 is M6756),
                    // feeding except02 and eqmt_alarm_flag.
                    r = _melsecMcNet.ReadBool("M6501", 256);
                    List<string> except02 = new List<string>();
                    for (int i = 0; i < 256; i++)
                    {
                        if (r.Content[i])
                        {
                            except02.Add($"M{6501 + i}");
                        }
                    }


                    EqmtBase? eqmtBaseInfo = (await _eqmtBaseRep.QueryAsync(x => x.eqmt_id == entity.eqmt_id)).FirstOrDefault();
                    EqmtProductSpec? eqmtProductSpecInfo = (await _eqmtProductSpecRep.QueryAsync(x => x.eqmt_id == entity.eqmt_id && x.product_type == entity.d10.ToString())).FirstOrDefault();

                    EqmtPubData newPub = new EqmtPubData();
                    newPub.collect_id = entity.collect_id;
                    newPub.eqmt_id = entity.eqmt_id;
                    newPub.product_type = entity.d10.ToString();
                    // If either lookup finds nothing, the null-conditional yields null, which
                    // concatenation treats as empty, so with both records missing the name is
                    // "()".
                    newPub.product_type_name = eqmtBaseInfo?.product + "(" + eqmtProductSpecInfo?.product_type_name + ")";
                    newPub.speed = entity.d0;
                    newPub.total_product_qty = entity.r622;
                    newPub.intraday_product_qty = entity.r602;
                    newPub.intraday_ok_qty = entity.r600;
                    newPub.intraday_ng_qty = entity.r604;
                    newPub.intraday_yield_rate = entity.r612;
                    // Only hour and minute registers are used, so times are whole minutes
                    // expressed in seconds: r652 = 3 and r651 = 20 give 10800 + 1200 = 12000.
                    newPub.intraday_eqmt_run_time = entity.r652 * 3600 + entity.r651 * 60;
                    newPub.intraday_eqmt_work_time = entity.r662 * 3600 + entity.r661 * 60;
                    newPub.intraday_eqmt_stop_time = entity.r700 * 3600 + entity.r702 * 60;
                    newPub.intraday_eqmt_work_rate = entity.r682;
                    newPub.intraday_eqmt_stop_times = entity.r689;
                    // KeyStop (M6490) wins over Running (M610); with neither bit set the status is
                    // Stopped.
                    if (entity.m6490 == 1)
                    {
                        newPub.eqmt_status = (byte)EqmtStatus.KeyStop;
                    }
                    else if (entity.m610 == 1)
                    {
                        newPub.eqmt_status = (byte)EqmtStatus.Running;
                    }
                    else
                    {
                        newPub.eqmt_status = (byte)EqmtStatus.Stopped;
                    }
                    newPub.eqmt_except_flag = Convert.ToByte(except01.Count() > 0);
                    newPub.eqmt_alarm_flag = Convert.ToByte(except02.Count() > 0);
                    // History order is exception bits, alarm bits, then QC entries whose qc_result
                    // holds the register value; the bit entries leave qc_result at its default.
                    List<EqmtExceptHis> exceptHisList = new List<EqmtExceptHis>();
                    var exceptList01 = except01.Select(r => new EqmtExceptHis { collect_id = entity.collect_id, eqmt_id = entity.eqmt_id, registor_address = r });
                    exceptHisList.AddRange(exceptList01);
                    var exceptList02 = except02.Select(r => new EqmtExceptHis { collect_id = entity.collect_id, eqmt_id = entity.eqmt_id, registor_address = r });
                    exceptHisList.AddRange(exceptList02);
                    var qcAddList = qcList.Select(r => new EqmtExceptHis { collect_id = entity.collect_id, eqmt_id = entity.eqmt_id, registor_address = r.Key, qc_result = r.Value });
                    exceptHisList.AddRange(qcAddList);
                    // Lazy projection, enumerated when it is passed to InsertAsync at the end; the
                    // history list is complete by then.
                    var exceptList = exceptHisList.Select(r => new EqmtExcept { collect_id = r.collect_id, eqmt_id = r.eqmt_id, registor_address = r.registor_address, qc_result = r.qc_result });

                    // Derived data is built before newPub has an oee; the summary insert must
                    // follow this call because newPub.oee is copied from its result.
                    EqmtCollectAddData addData = await CreateEqmtCollectAddData(newPub);
                    await _eqmtAddDataRep.InsertAsync(addData);

                    await _eqmt17Rep.InsertAsync(entity);

                    newPub.oee = addData.oee;

                    await _eqmtPubRep.InsertAsync(newPub);

                    await _eqmtExceptHisRep.InsertAsync(exceptHisList);

                    // Delete then insert leaves only this run's rows as current exceptions for the
                    // equipment; an empty scan leaves none, and a failure after the delete is only
                    // logged.
                    await _eqmtExceptRep.DeleteAsync(x => x.eqmt_id == entity.eqmt_id);
                    await _eqmtExceptRep.InsertAsync(exceptList);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged at information level with its message only and not
                // rethrown; the finally block still stops the timer and disconnects.
                _logger.LogInformation($"读取17线数据 异常 {e.Message}");
            }
            finally
            {
                oTime1.Stop();
                _logger.LogInformation($"读取17线数据 完成,耗时{oTime1.Elapsed.TotalSeconds}秒");
                DisConnectPLC();
            }
        }

        /// <summary>
        ///     18线
        /// </summary>
        public async Task ReadDataLine18(EquipInput input)
        {
            Stopwatch oTime1 = new Stopwatch();
            oTime1.Start();
            try
            {
                _logger.LogInformation("读取18线数据 开始");
                Eqmt18 entity = new Eqmt18()
                {
                    eqmt_id = input.eqmt_id,
                    collect_id = Guid.NewGuid().ToString(),
                    gmt_create = DateTime.Now
                };
                Dictionary<string, int> qcList = new Dictionary<string, int>();
                //int
                bool isConnSuccess = ConnectPLC(input.ip, input.port[1]);
                // Probe on port[1]; both this read and the connect must succeed for phase one to
                // run.
                bool isTryReadData = _melsecMcNet.Read("R622", 1).IsSuccess;
                if (isConnSuccess && isTryReadData)
                {
                    entity.r622 = _melsecMcNet.ReadInt32("R622").Content;
                    entity.r602 = _melsecMcNet.ReadInt32("R602").Content;
                    entity.r600 = _melsecMcNet.ReadInt32("R600").Content;
                    entity.r604 = _melsecMcNet.ReadInt32("R604").Content;
                    entity.r612 = UtilConvert.ObjToDecimal(_melsecMcNet.ReadFloat("R612").Content, 0);

                    entity.r651 = _melsecMcNet.ReadInt16("R651").Content;
                    entity.r652 = _melsecMcNet.ReadInt16("R652").Content;
                    entity.r661 = _melsecMcNet.ReadInt16("R661").Content;
                    entity.r662 = _melsecMcNet.ReadInt16("R662").Content;
                    entity.r702 = _melsecMcNet.ReadInt16("R702").Content;
                    entity.r700 = _melsecMcNet.ReadInt16("R700").Content;

                    // R682 is read as a float and converted to decimal for the work rate.
                    entity.r682 = UtilConvert.ObjToDecimal(_melsecMcNet.ReadFloat("R682").Content, 0);
                    entity.r689 = _melsecMcNet.ReadInt16("R689").Content;

                    //QC异常的点位信息
                    var r = _melsecMcNet.ReadInt32("R801", 64);
                    for (int i = 0; i < 64; i++)
                    {
                        if (r.Content[i] > 0)
                        {
                            qcList.Add($"R{801 + i * 2}", r.Content[i]);
                        }
                    }
                }


                //int，bool
                isConnSuccess = isConnSuccess && isTryReadData && ConnectPLC(input.ip, input.port[0]);
                // Phase two is attempted only after phase one succeeded; this probe still runs,
                // but it cannot reopen the gate on its own.
                isTryReadData = _melsecMcNet.Read("M610", 1).IsSuccess;
                if (isConnSuccess && isTryReadData)
                {
                    entity.d10 = _melsecMcNet.ReadInt32("D10").Content.ToString();
                    entity.d0 = _melsecMcNet.ReadInt16("D0").Content;
                    entity.m610 = Convert.ToByte(_melsecMcNet.ReadBool("M610").Content ? 1 : 0);
                    entity.m6490 = Convert.ToByte(_melsecMcNet.ReadBool("M6490").Content ? 1 : 0);

                    //设备异常的点位信息
                    List<string> except01 = new List<string>();
                    var r = _melsecMcNet.ReadBool("M6001", 336);
                    for (int i = 0; i < 336; i++)
                    {
                        if (r.Content[i])
                        {
                            except01.Add($"M{6001 + i}");
                        }
                    }
                    r = _melsecMcNet.ReadBool("M6501", 256);
                    List<string> except02 = new List<string>();
                    for (int i = 0; i < 256; i++)
                    {
                        if (r.Content[i])
                        {
                            except02.Add($"M{6501 + i}");
                        }
                    }

                    EqmtBase? eqmtBaseInfo = (await _eqmtBaseRep.QueryAsync(x => x.eqmt_id == entity.eqmt_id)).FirstOrDefault();
                    EqmtProductSpec? eqmtProductSpecInfo = (await _eqmtProductSpecRep.QueryAsync(x => x.eqmt_id == entity.eqmt_id && x.product_type == entity.d10.ToString())).FirstOrDefault();

                    EqmtPubData newPub = new EqmtPubData();
                    newPub.collect_id = entity.collect_id;
                    newPub.eqmt_id = entity.eqmt_id;
                    newPub.product_type = entity.d10.ToString();
                    newPub.product_type_name = eqmtBaseInfo?.product + "(" + eqmtProductSpecInfo?.product_type_name + ")";
                    newPub.speed = entity.d0;
                    newPub.total_product_qty = entity.r622;
                    newPub.intraday_product_qty = entity.r602;
                    newPub.intraday_ok_qty = entity.r600;
                    newPub.intraday_ng_qty = entity.r604;
                    newPub.intraday_yield_rate = entity.r612;
                    newPub.intraday_eqmt_run_time = entity.r652 * 3600 + entity.r651 * 60;
                    newPub.intraday_eqmt_work_time = entity.r662 * 3600 + entity.r661 * 60;
                    // Stop time uses R700 as hours and R702 as minutes: r700 = 1 and r702 = 5 give
                    // 3600 + 300 = 3900 seconds.
                    newPub.intraday_eqmt_stop_time = entity.r700 * 3600 + entity.r702 * 60;
                    newPub.intraday_eqmt_work_rate = entity.r682;
                    newPub.intraday_eqmt_stop_times = entity.r689;
                    if (entity.m6490 == 1)
                    {
                        newPub.eqmt_status = (byte)EqmtStatus.KeyStop;
                    }
                    else if (entity.m610 == 1)
                    {
                        newPub.eqmt_status = (byte)EqmtStatus.Running;
                    }
                    else
                    {
                        newPub.eqmt_status = (byte)EqmtStatus.Stopped;
                    }
                    newPub.eqmt_except_flag = Convert.ToByte(except01.Count() > 0);
                    newPub.eqmt_alarm_flag = Convert.ToByte(except02.Count() > 0);
                    List<EqmtExceptHis> exceptHisList = new List<EqmtExceptHis>();
                    var exceptList01 = except01.Select(r => new EqmtExceptHis { collect_id = entity.collect_id, eqmt_id = entity.eqmt_id, registor_address = r });
                    exceptHisList.AddRange(exceptList01);
                    var exceptList02 = except02.Select(r => new EqmtExceptHis { collect_id = entity.collect_id, eqmt_id = entity.eqmt_id, registor_address = r });
                    exceptHisList.AddRange(exceptList02);
                    var qcAddList = qcList.Select(r => new EqmtExceptHis { collect_id = entity.collect_id, eqmt_id = entity.eqmt_id, registor_address = r.Key, qc_result = r.Value });
                    exceptHisList.AddRange(qcAddList);
                    var exceptList = exceptHisList.Select(r => new EqmtExcept { collect_id = r.collect_id, eqmt_id = r.eqmt_id, registor_address = r.registor_address, qc_result = r.qc_result });

                    // Must come before the summary insert, since newPub.oee is copied from the
                    // derived result.
                    EqmtCollectAddData addData = await CreateEqmtCollectAddData(newPub);
                    await _eqmtAddDataRep.InsertAsync(addData);

                    await _eqmt18Rep.InsertAsync(entity);

                    newPub.oee = addData.oee;
                    await _eqmtPubRep.InsertAsync(newPub);

                    await _eqmtExceptHisRep.InsertAsync(exceptHisList);

                    // After the history insert, the summary and the full history list go to
                    // CollectDataDaily01; this method itself does not touch the current-exception
                    // repository.
                    await CollectDataDaily01(newPub, exceptHisList);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed here as well, so the caller's task completes
                // normally.
                _logger.LogInformation($"读取18线数据 异常 {e.Message}");
            }
            finally
            {
                oTime1.Stop();
                _logger.LogInformation($"读取18线数据 完成,耗时{oTime1.Elapsed.TotalSeconds}秒");
                DisConnectPLC();
            }
        }

    }
}
