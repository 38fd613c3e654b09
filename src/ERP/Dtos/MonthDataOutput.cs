/*
 * Carries one month's summary for output: order completion rates, product quantities, per-product
 * OK rates and an equipment rate chart. The chart types default to a category x-axis and smooth
 * line series, so callers only fill in labels and values.
 */
using dralavel.Model.Entity;

namespace dralavel.Services.ERP.Dtos;

public class MonthDataOutput
{
    public decimal MoCompleteRate { get; set; }
    public decimal PoCompleteRate { get; set; }
    public ProductQtyDto? ProductQty { get; set; }
    public LineRateDto? EqmtRate { get; set; }
    public List<ProductOkRateDto> ProductOKRate { get; set; } = new List<ProductOkRateDto>();
}

public class EqmtInfoOutput : EqmtPubData
{
    public string? eqmt_name { get; set; }
}

public class LineRateDto
{
    /// <summary>
    /// Both lists start empty rather than null, so items can be added directly.
    /// </summary>
    public xAxisDto01 xAxis { get; set; } = new xAxisDto01();
    public List<seriesDto01> series { get; set; } = new List<seriesDto01>();
}

public class xAxisDto01
{
    public string type { get; set; } = "category";
    public List<string> data { get; set; } = new List<string>();
}

public class seriesDto01
{
    public bool smooth { get; set; } = true;
    public string type { get; set; } = "line";
    public List<decimal> data { get; set; } = new List<decimal>();
}
