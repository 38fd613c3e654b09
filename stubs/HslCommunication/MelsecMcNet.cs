/*
 * Replacement for the HslCommunication package's MelsecMcNet client (the package is not served
 * here), holding only the members this project calls. It speaks the MC protocol over TCP: the
 * QnA-compatible 3E frame in binary, batch read (command 0x0401) in word units (subcommand 0x0000)
 * or bit units (0x0001). A failure gives IsSuccess false and a Message, never an exception.
 */
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;

namespace HslCommunication.Profinet.Melsec
{
    public class MelsecMcNet
    {
        private const int TimeoutMilliseconds = 3000;

        /// <summary>Device prefix, device code, and whether the number is written in hexadecimal. SM comes before M.</summary>
        private static readonly (string Prefix, byte Code, bool Hex)[] Devices =
        {
            ("SM", 0x91, false), ("M", 0x90, false), ("L", 0x92, false), ("B", 0xA0, true),
            ("D", 0xA8, false), ("W", 0xB4, true), ("R", 0xAF, false),
        };

        private TcpClient _client;

        public string IpAddress { get; set; }

        public int Port { get; set; }

        public OperateResult ConnectServer()
        {
            ConnectClose();
            var client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(IpAddress, Port).Wait(TimeoutMilliseconds))
                {
                    client.Dispose();
                    return new OperateResult { Message = $"connect to {IpAddress}:{Port} timed out" };
                }
                client.ReceiveTimeout = client.SendTimeout = TimeoutMilliseconds;
                _client = client;
                return new OperateResult { IsSuccess = true };
            }
            catch (Exception e)
            {
                client.Dispose();
                return new OperateResult { Message = e.GetBaseException().Message };
            }
        }

        public OperateResult ConnectClose()
        {
            _client?.Dispose();
            _client = null;
            return new OperateResult { IsSuccess = true };
        }

        /// <summary>Reads length words, two bytes each, low byte first.</summary>
        public OperateResult<byte[]> Read(string address, ushort length) => BatchRead(address, length, false);

        public OperateResult<bool[]> ReadBool(string address, ushort length) =>
            Then(BatchRead(address, length, true), data => Enumerable.Range(0, length).Select(i => ((i % 2 == 0 ? data[i / 2] >> 4 : data[i / 2]) & 0x0F) != 0).ToArray());

        public OperateResult<bool> ReadBool(string address) => Then(ReadBool(address, 1), bits => bits[0]);

        public OperateResult<short> ReadInt16(string address) => Then(Read(address, 1), data => BinaryPrimitives.ReadInt16LittleEndian(data));

        public OperateResult<ushort> ReadUInt16(string address) => Then(Read(address, 1), data => BinaryPrimitives.ReadUInt16LittleEndian(data));

        public OperateResult<int> ReadInt32(string address) => Then(ReadInt32(address, 1), values => values[0]);

        /// <summary>Reads length 32-bit integers, each two words with the low word first.</summary>
        public OperateResult<int[]> ReadInt32(string address, ushort length) =>
            Then(Read(address, (ushort)(length * 2)), data => Enumerable.Range(0, length).Select(i => BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(i * 4))).ToArray());

        public OperateResult<float> ReadFloat(string address) => Then(Read(address, 2), data => BinaryPrimitives.ReadSingleLittleEndian(data));

        private static OperateResult<TOut> Then<TIn, TOut>(OperateResult<TIn> result, Func<TIn, TOut> convert) =>
            result.IsSuccess ? new OperateResult<TOut> { IsSuccess = true, Content = convert(result.Content) } : new OperateResult<TOut> { Message = result.Message };

        private OperateResult<byte[]> BatchRead(string address, ushort points, bool bitUnits)
        {
            var device = Devices.FirstOrDefault(d => address.StartsWith(d.Prefix, StringComparison.OrdinalIgnoreCase));
            if (device.Prefix == null || !int.TryParse(address.Substring(device.Prefix.Length), device.Hex ? NumberStyles.AllowHexSpecifier : NumberStyles.None, CultureInfo.InvariantCulture, out int number))
            {
                return new OperateResult<byte[]> { Message = $"address {address} is not supported" };
            }
            if (_client == null)
            {
                return new OperateResult<byte[]> { Message = "not connected" };
            }
            // Subheader, network 0, PC 0xFF, module I/O 0x03FF, station 0, data length 12, timer,
            // command 0x0401, subcommand, head device number (3 bytes), device code, points.
            byte[] request =
            {
                0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00, 12, 0x00, 0x10, 0x00, 0x01, 0x04, (byte)(bitUnits ? 1 : 0), 0x00,
                (byte)number, (byte)(number >> 8), (byte)(number >> 16), device.Code, (byte)points, (byte)(points >> 8),
            };
            try
            {
                var stream = _client.GetStream();
                stream.Write(request);
                var header = new byte[9];
                stream.ReadExactly(header);
                var body = new byte[header[7] | header[8] << 8];
                stream.ReadExactly(body);
                if (header[0] != 0xD0 || body.Length < 2)
                {
                    return new OperateResult<byte[]> { Message = "not an MC 3E response" };
                }
                int endCode = body[0] | body[1] << 8;
                if (endCode != 0)
                {
                    return new OperateResult<byte[]> { Message = $"PLC answered end code 0x{endCode:X4}" };
                }
                int expected = bitUnits ? (points + 1) / 2 : points * 2;
                return body.Length - 2 < expected
                    ? new OperateResult<byte[]> { Message = "response is shorter than the points read" }
                    : new OperateResult<byte[]> { IsSuccess = true, Content = body[2..] };
            }
            catch (Exception e)
            {
                ConnectClose();
                return new OperateResult<byte[]> { Message = e.Message };
            }
        }
    }
}
