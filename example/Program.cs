// The README's example: it does a caller's part (a web API or job scheduler, not in this project)
// and no more. It starts the PLC stand-in, joins the real classes, collects line 13 and adds a Test record.
using dralavel.Model.Entity;
using dralavel.Repository;
using dralavel.Services.ReadPLC;
using dralavel.Services.Sys.Tests;
using dralavel.Services.Sys.Tests.Dtos;
using MelsecPlc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using var plc = new MelsecPlcServer();
plc.SetBit("M88", true);          // running
plc.SetWord("D60", 120);          // speed
plc.SetInt32("D5032", 52000);     // total quantity
plc.SetInt32("D10398", 5400);     // today's quantity
plc.SetInt32("D10448", 5300);     // today's good quantity
plc.SetFloat("D10650", 0.98f);    // yield
plc.SetInt32("D10700", 3000);     // run time (s)
plc.SetInt32("D10750", 600);      // stop time (s)
plc.SetBit("L272", true);         // product type 2
plc.SetBit("M161", true);         // an exception
plc.SetBit("L101", true);         // an alarm

await using var provider = new ServiceCollection()
    .AddLogging(builder => builder.AddSimpleConsole(options => options.SingleLine = true))
    .AddScoped(typeof(IBaseRepository<>), typeof(BaseRepository<>))
    .AddScoped<IReadPLCDataService, ReadPLCDataService>()
    .AddScoped<ITestServices, TestServices>()
    .BuildServiceProvider();

const int eqmtId = 13;
await provider.GetRequiredService<IBaseRepository<EqmtBase>>().InsertAsync(new EqmtBase { eqmt_id = eqmtId, line_name = "Line 13", product = "Cable", strand_speed = 150 });
await provider.GetRequiredService<IBaseRepository<EqmtProductSpec>>().InsertAsync(new EqmtProductSpec { product_code = "C-25", eqmt_id = eqmtId, product_type = "2", product_type_name = "2.5mm" });

await provider.GetRequiredService<IReadPLCDataService>().ReadDataLine13(new EquipInput { eqmt_id = eqmtId, ip = plc.IpAddress, port = new List<int> { plc.Port } });

foreach (var pub in await provider.GetRequiredService<IBaseRepository<EqmtPubData>>().QueryAsync(x => x.eqmt_id == eqmtId))
{
    Console.WriteLine($"EqmtPubData: {pub.product_type_name}, total {pub.total_product_qty}, today {pub.intraday_product_qty} (ok {pub.intraday_ok_qty}, ng {pub.intraday_ng_qty}), "
        + $"run {pub.intraday_eqmt_run_time}s, work {pub.intraday_eqmt_work_time}s, stop {pub.intraday_eqmt_stop_time}s, OEE {pub.oee:0.####}");
}
foreach (var except in await provider.GetRequiredService<IBaseRepository<EqmtExcept>>().QueryAsync(x => x.eqmt_id == eqmtId))
{
    Console.WriteLine($"EqmtExcept: {except.registor_address}");
}

// AddTest and GetPageListTest are members of TestServices, not of ITestServices.
var tests = (TestServices)provider.GetRequiredService<ITestServices>();
await tests.AddTest(new AddOrUpdTestInput { Entity = new DtoEditTest { Txt1 = "first", Flo1 = 1.5, UnitCode = "U01", UnitName = "Unit one" } });
var page = await tests.GetPageListTest(new GetPageListTestInput());
Console.WriteLine($"Test page {page.Page} of {page.PageCount}, {page.DataCount} row(s)");
foreach (var row in page.Data)
{
    Console.WriteLine($"Test: Id {row.Id}, {row.UnitCode} {row.UnitName}");
}
