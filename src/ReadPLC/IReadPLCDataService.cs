/*
 * Contract with one read method per line, each taking an EquipInput of equipment id, address and
 * port list. UpdateAndAddDBAsync takes a reading together with its exception readings.
 */
using dralavel.Model.Entity;

namespace dralavel.Services.ReadPLC
{
    public interface IReadPLCDataService
    {
        Task ReadDataLine13(EquipInput input);
        Task ReadDataLine15(EquipInput input);
        Task ReadDataLine16(EquipInput input);
        Task ReadDataLine19(EquipInput input);
        Task ReadDataLine17(EquipInput input);
        Task ReadDataLine18(EquipInput input);
        Task ReadDataLine7(EquipInput input);
        Task ReadDataLine2(EquipInput input);
        Task ReadDataLine20(EquipInput input);
        Task UpdateAndAddDBAsync(EqmtPubData pubData, List<EqmtExceptHis> exceptList);
    }
}
