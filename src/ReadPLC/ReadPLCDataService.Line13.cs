using Microsoft.Extensions.Logging;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using dralavel.Model.Entity;
using dralavel.Repository;

namespace dralavel.Services.ReadPLC
{
    public partial class ReadPLCDataService : IReadPLCDataService
    {
        public async Task ReadDataLine13(EquipInput input)
        {
            // Timing covers the whole cycle, including a failed connection, because the stop and
            // the elapsed-seconds log sit in the finally block.
            Stopwatch oTime1 = new Stopwatch();
            oTime1.Start();
            try
            {
                _logger.LogInformation("读取13线数据 开始");
                // collect_id is a new GUID on each call and is copied onto the summary and every
                // exception row, so all records written by one call can be joined on it.
                Eqmt13 eqmt13 = new Eqmt13()
                {
                    eqmt_id = input.eqmt_id,
                    collect_id = Guid.NewGuid().ToString(),
                    gmt_create = DateTime.Now,
                };
                // Only the first entry of input.port is used. The M88 test read runs even when
                // ConnectPLC returns false; both must be true, otherwise nothing is read or
                // written and control goes straight to the finally block.
                var connSuccess = ConnectPLC(input.ip, input.port[0]);
                var tryreadData = _melsecMcNet.ReadBool("M88").IsSuccess;
                if (connSuccess && tryreadData)
                {
                    // One read of three consecutive bits L271..L273 gives the three product-type
                    // lamps; each length check guards its own index, so a short or failed result
                    // leaves the matching field unset.
                    var L271 = _melsecMcNet.ReadBool("L271", 3);
                    if (L271.IsSuccess && L271.Content.Length > 0)
                    {
                        eqmt13.l271 = Convert.ToByte(L271.Content[0]);
                    }
                    if (L271.IsSuccess && L271.Content.Length > 1)
                    {
                        eqmt13.l272 = Convert.ToByte(L271.Content[1]);
                    }
                    if (L271.IsSuccess && L271.Content.Length > 2)
                    {
                        eqmt13.l273 = Convert.ToByte(L271.Content[2]);
                    }
                    // Any exception raised from here to the last insert is caught below and
                    // logged; inserts already made before it are kept, and the later ones are
                    // skipped.
                    eqmt13.d60 = _melsecMcNet.ReadInt16("D60").Content;
                    eqmt13.d5030 = _melsecMcNet.ReadInt32("D5030").Content;
                    eqmt13.d5032 = _melsecMcNet.ReadInt32("D5032").Content;
                    eqmt13.d10398 = _melsecMcNet.ReadInt32("D10398").Content;
                    eqmt13.d10448 = _melsecMcNet.ReadInt32("D10448").Content;
                    eqmt13.d10650 = UtilConvert.ObjToDecimal(_melsecMcNet.ReadFloat("D10650").Content);
                    eqmt13.d10700 = _melsecMcNet.ReadInt32("D10700").Content;
                    eqmt13.d10750 = _melsecMcNet.ReadInt32("D10750").Content;
                    eqmt13.m88 = Convert.ToByte(_melsecMcNet.ReadBool("M88").Content);
                    eqmt13.d10240 = _melsecMcNet.ReadInt32("D10240").Content;
                    eqmt13.d10250 = _melsecMcNet.ReadInt32("D10250").Content;
                    eqmt13.d10260 = _melsecMcNet.ReadInt32("D10260").Content;
                    eqmt13.d10270 = _melsecMcNet.ReadInt32("D10270").Content;
                    eqmt13.d900 = _melsecMcNet.ReadInt16("D900").Content;
                    eqmt13.d901 = _melsecMcNet.ReadInt16("D901").Content;
                    eqmt13.d902 = _melsecMcNet.ReadInt16("D902").Content;
                    eqmt13.d903 = _melsecMcNet.ReadInt16("D903").Content;
                    eqmt13.d904 = _melsecMcNet.ReadInt16("D904").Content;
                    eqmt13.d905 = _melsecMcNet.ReadInt16("D905").Content;
                    eqmt13.d906 = _melsecMcNet.ReadInt16("D906").Content;
                    eqmt13.d907 = _melsecMcNet.ReadInt16("D907").Content;
                    eqmt13.d908 = _melsecMcNet.ReadInt16("D908").Content;
                    eqmt13.d909 = _melsecMcNet.ReadInt16("D909").Content;
                    eqmt13.d910 = _melsecMcNet.ReadInt16("D910").Content;
                    eqmt13.d911 = _melsecMcNet.ReadInt16("D911").Content;
                    eqmt13.d950 = _melsecMcNet.ReadUInt16("D950").Content;
                    eqmt13.d952 = _melsecMcNet.ReadUInt16("D952").Content;
                    eqmt13.d954 = _melsecMcNet.ReadUInt16("D954").Content;
                    eqmt13.d10900 = _melsecMcNet.ReadUInt16("D10900").Content;
                    eqmt13.d10950 = _melsecMcNet.ReadUInt16("D10950").Content;
                    eqmt13.d10970 = _melsecMcNet.ReadUInt16("D10970").Content;


                    // except01 collects the labels of set bits that feed eqmt_except_flag; each
                    // label becomes one exception row.
                    var except01 = new List<string>();

                    #region  异常组合

                    // A block read returns one bool per bit starting at the given address, so
                    // index i maps to M(160+i): 31 bits cover M160..M190.
                    var M160_M190 = _melsecMcNet.ReadBool("M160", 31);
                    for (int i = 0; i < 31; i++)
                    {
                        if (M160_M190.Content[i])
                        {
                            except01.Add($"M{160 + i}");
                        }
                    }
                    var M70 = _melsecMcNet.ReadBool("M70");
                    if (M70.Content)
                        except01.Add($"M70");
                    var M700_M745 = _melsecMcNet.ReadBool("M700", 46);
                    for (int i = 0; i < 46; i++)
                    {
                        if (M700_M745.Content[i])
                        {
                            except01.Add($"M{700 + i}");
                        }
                    }
                    var M108_M121 = _melsecMcNet.ReadBool("M108", 14);
                    for (int i = 0; i < 14; i++)
                    {
                        if (M108_M121.Content[i])
                        {
                            except01.Add($"M{108 + i}");
                        }
                    }
                    var M50 = _melsecMcNet.ReadBool("M50");
                    if (M50.Content)
                        except01.Add($"M50");
                    var M380_M394 = _melsecMcNet.ReadBool("M380", 15);
                    for (int i = 0; i < 15; i++)
                    {
                        if (M380_M394.Content[i])
                        {
                            except01.Add($"M{380 + i}");
                        }
                    }
                    // B addresses are hexadecimal, so the labels are rebuilt in hex: i=0 gives 16
                    // → "10" → B00010, and i=31 gives 47 → "2F" → B0002F.
                    var B00010_B0002F = _melsecMcNet.ReadBool("B00010", 32);
                    for (int i = 0; i < 32; i++)
                    {
                        if (B00010_B0002F.Content[i])
                        {
                            except01.Add("B000" + (16 + i).ToString("x2").ToUpper());
                        }
                    }
                    var B00510_B0052F = _melsecMcNet.ReadBool("B00510", 32);
                    for (int i = 0; i < 32; i++)
                    {
                        if (B00510_B0052F.Content[i])
                        {
                            except01.Add("B005" + (16 + i).ToString("x2").ToUpper());
                        }
                    }
                    var B00A10_B00A2F = _melsecMcNet.ReadBool("B00A10", 32);
                    for (int i = 0; i < 32; i++)
                    {
                        if (B00A10_B00A2F.Content[i])
                        {
                            except01.Add("B00A" + (16 + i).ToString("x2").ToUpper());
                        }
                    }
                    // Ten bits from B01810: i=9 gives 25 → "19", so the last label is B01819.
                    var B01810_B01819 = _melsecMcNet.ReadBool("B01810", 10);
                    for (int i = 0; i < 10; i++)
                    {
                        if (B01810_B01819.Content[i])
                        {
                            except01.Add("B018" + (16 + i).ToString("x2").ToUpper());
                        }
                    }

                    #endregion 异常组合

                    // except02 collects the set bits that feed eqmt_alarm_flag; its labels follow
                    // the except01 labels in the history list.
                    var except02 = new List<string>();

                    #region  NG组合

                    // 18 bits are read, so the labels run L100..L117.
                    var L100_L115 = _melsecMcNet.ReadBool("L100", 18);
                    for (int i = 0; i < 18; i++)
                    {
                        if (L100_L115.Content[i])
                        {
                            except02.Add($"L{100 + i}");
                        }
                    }
                    var M800_M834 = _melsecMcNet.ReadBool("M800", 35);
                    for (int i = 0; i < 35; i++)
                    {
                        if (M800_M834.Content[i])
                        {
                            except02.Add($"M{800 + i}");
                        }
                    }
                    var M860_M874 = _melsecMcNet.ReadBool("M860", 15);
                    for (int i = 0; i < 15; i++)
                    {
                        if (M860_M874.Content[i])
                        {
                            except02.Add($"M{860 + i}");
                        }
                    }
                    var SM52 = _melsecMcNet.ReadBool($"SM52");
                    if (ContentOf(SM52))
                        except02.Add($"SM52");
                    var B0000F = _melsecMcNet.ReadBool($"B0000F");
                    if (ContentOf(B0000F))
                        except02.Add($"B0000F");
                    var B0050F = _melsecMcNet.ReadBool($"B0050F");
                    if (ContentOf(B0050F))
                        except02.Add($"B0050F");
                    var B00A0F = _melsecMcNet.ReadBool($"B00A0F");
                    if (ContentOf(B00A0F))
                        except02.Add($"B00A0F");
                    #endregion NG组合


                    // The first lamp that reads 1 wins, checked in the order l271, l272, l273;
                    // with no lamp lit product_type stays empty and the spec lookup below is made
                    // with an empty product_type.
                    string product_type = "";
                    if (eqmt13.l271 == 1)
                        product_type = "1";
                    else if (eqmt13.l272 == 1)
                        product_type = "2";
                    else if (eqmt13.l273 == 1)
                        product_type = "3";

                    // Only the first matching record of each query is used; either may be null,
                    // and string concatenation treats a missing part as empty, so with both
                    // records missing the name is just "()".
                    var eqmtBaseInfo = (await _eqmtBaseRep.QueryAsync(x => x.eqmt_id == eqmt13.eqmt_id)).FirstOrDefault();
                    var eqmtProductSpecInfo = (await _eqmtProductSpecRep.QueryAsync(x => x.eqmt_id == eqmt13.eqmt_id && x.product_type== product_type)).FirstOrDefault();

                    EqmtPubData newPub = new EqmtPubData();
                    newPub.collect_id = eqmt13.collect_id;
                    newPub.eqmt_id = eqmt13.eqmt_id;
                    newPub.product_type = product_type;
                    newPub.product_type_name = eqmtBaseInfo?.product + "(" + eqmtProductSpecInfo?.product_type_name + ")";
                    newPub.speed = eqmt13.d60;
                    newPub.total_product_qty = eqmt13.d5032;
                    newPub.intraday_product_qty = eqmt13.d10398;
                    newPub.intraday_ok_qty = eqmt13.d10448;
                    // The NG count is derived as product count minus OK count, e.g. 1200 − 1150 =
                    // 50.
                    newPub.intraday_ng_qty = eqmt13.d10398 - eqmt13.d10448;
                    newPub.intraday_yield_rate = eqmt13.d10650;
                    newPub.intraday_eqmt_run_time = eqmt13.d10700;
                    // Work time is run time plus stop time, e.g. 3000 + 600 = 3600.
                    newPub.intraday_eqmt_work_time = eqmt13.d10700 + eqmt13.d10750;
                    newPub.intraday_eqmt_stop_time = eqmt13.d10750;
                    newPub.eqmt_status = eqmt13.m88;
                    // Convert.ToByte on a bool gives 1 when the list has any entry and 0 when it
                    // is empty.
                    newPub.eqmt_except_flag = Convert.ToByte(except01.Count() > 0);
                    newPub.eqmt_alarm_flag = Convert.ToByte(except02.Count() > 0);
                    List<EqmtExceptHis> exceptHisList = new List<EqmtExceptHis>();
                    // History rows carry only collect_id, eqmt_id and the address label.
                    var exceptList01 = except01.Select(r => new EqmtExceptHis()
                    {
                        collect_id = eqmt13.collect_id,
                        eqmt_id = eqmt13.eqmt_id,
                        registor_address = r,
                    });
                    exceptHisList.AddRange(exceptList01);
                    var exceptList02 = except02.Select(r => new EqmtExceptHis()
                    {
                        collect_id = eqmt13.collect_id,
                        eqmt_id = eqmt13.eqmt_id,
                        registor_address = r,
                    });
                    exceptHisList.AddRange(exceptList02);
                    // exceptList is a lazy projection of exceptHisList; it is enumerated only by
                    // the final insert, after the list is complete.
                    var exceptList = exceptHisList.Select(r => new EqmtExcept()
                    {
                        collect_id = r.collect_id,
                        eqmt_id = r.eqmt_id,
                        registor_address = r.registor_address,
                    });
                    // The computed data must be created before the summary is inserted, because
                    // its oee is copied onto newPub first.
                    var addData = await CreateEqmtCollectAddData(newPub);
                    await _eqmtAddDataRep.InsertAsync(addData);
                    await _eqmt13Rep.InsertAsync(eqmt13);
                    // Assigning oee before inserting newPub is required; moving the insert above
                    // this line would store the summary without it.
                    newPub.oee = addData.oee;
                    await _eqmtPubRep.InsertAsync(newPub);
                    await _eqmtExceptHisRep.InsertAsync(exceptHisList);
                    // Current exceptions for this equipment are replaced wholesale: all earlier
                    // rows are deleted, then this cycle's set is inserted, so a cycle with no set
                    // bits leaves none for this equipment.
                    await _eqmtExceptRep.DeleteAsync(x => x.eqmt_id == eqmt13.eqmt_id);
                    await _eqmtExceptRep.InsertAsync(exceptList);

                }
            }
            catch (System.Exception e)
            {
                // Only the message is logged, at Information level; the stack trace is not kept
                // and nothing is rethrown.
                _logger.LogInformation("读取13线数据 异常 " + e.Message);
            }
            finally
            {
                oTime1.Stop();
                _logger.LogInformation($"读取13线数据 完成,耗时{oTime1.Elapsed.TotalSeconds}秒");

                // Disconnecting here runs on every path: success, failed connection or exception.
                DisConnectPLC();

            }
        }
    }
}
