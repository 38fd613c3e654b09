/*
 * Declares two data classes that have no members.
 */
namespace dralavel.Services.ERP.Dtos;

public class ProductQtyDto
{
}

public class ProductOkRateDto
{
}
