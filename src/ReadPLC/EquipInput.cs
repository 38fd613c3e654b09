/*
 * Equipment address input: an equipment id, an IP address and a list of ports.
 */
namespace dralavel.Services.ReadPLC
{
    public class EquipInput
    {
        public int eqmt_id { get; set; }
        public string ip { get; set; }

        public List<int> port { get; set; }
    }
}
