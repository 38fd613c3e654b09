/*
 * Stand-in for a Mitsubishi PLC (a device, not here): it listens on 127.0.0.1 and serves MC
 * protocol 3E binary batch reads (command 0x0401) in word and bit units from its memory, for the
 * devices SM, M, L, B (bits) and D, W, R (words). Anything else gets a non-zero end code. Its caller
 * sets the values: a bit, a 16-bit word, a 32-bit integer or a float (two words, low word first).
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace MelsecPlc
{
    public sealed class MelsecPlcServer : IDisposable
    {
        private const int ErrorEndCode = 0xC059;

        /// <summary>Device prefix, device code, whether the number is hexadecimal, whether it is a bit device.</summary>
        private static readonly (string Prefix, byte Code, bool Hex, bool Bit)[] Devices =
        {
            ("SM", 0x91, false, true), ("M", 0x90, false, true), ("L", 0x92, false, true), ("B", 0xA0, true, true),
            ("D", 0xA8, false, false), ("W", 0xB4, true, false), ("R", 0xAF, false, false),
        };

        private readonly TcpListener _listener;
        private readonly Dictionary<(byte Code, int Number), ushort> _memory = new Dictionary<(byte, int), ushort>();

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port, which Port then tells.</summary>
        public MelsecPlcServer(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        public string IpAddress => IPAddress.Loopback.ToString();

        public int Port { get; }

        public void SetBit(string address, bool value) => Set(address, (ushort)(value ? 1 : 0));

        public void SetWord(string address, short value) => Set(address, (ushort)value);

        public void SetInt32(string address, int value) => Set(address, (ushort)value, (ushort)(value >> 16));

        public void SetFloat(string address, float value) => SetInt32(address, BitConverter.SingleToInt32Bits(value));

        public void Dispose() => _listener.Stop();

        private void Set(string address, params ushort[] words)
        {
            var device = Devices.First(d => address.StartsWith(d.Prefix, StringComparison.OrdinalIgnoreCase));
            int number = int.Parse(address.Substring(device.Prefix.Length), device.Hex ? NumberStyles.AllowHexSpecifier : NumberStyles.None, CultureInfo.InvariantCulture);
            lock (_memory)
            {
                for (int i = 0; i < words.Length; i++)
                {
                    _memory[(device.Code, number + i)] = words[i];
                }
            }
        }

        private ushort Get(byte code, int number) => _memory.TryGetValue((code, number), out var value) ? value : (ushort)0;

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var header = new byte[9];
                try
                {
                    while (true)
                    {
                        await stream.ReadExactlyAsync(header);
                        var body = new byte[header[7] | header[8] << 8];
                        await stream.ReadExactlyAsync(body);
                        var data = header[0] == 0x50 && body.Length >= 12 ? Answer(body) : null;
                        int endCode = data == null ? ErrorEndCode : 0;
                        data ??= Array.Empty<byte>();
                        var response = new byte[11 + data.Length];
                        response[0] = 0xD0;
                        Array.Copy(header, 2, response, 2, 5);
                        response[7] = (byte)(data.Length + 2);
                        response[8] = (byte)((data.Length + 2) >> 8);
                        response[9] = (byte)endCode;
                        response[10] = (byte)(endCode >> 8);
                        data.CopyTo(response, 11);
                        await stream.WriteAsync(response);
                    }
                }
                catch (Exception)
                {
                    // The client closed the connection.
                }
            }
        }

        /// <summary>The data of a batch read request body (from the monitoring timer on), or null when it is not served.</summary>
        private byte[] Answer(byte[] body)
        {
            int command = body[2] | body[3] << 8;
            int subcommand = body[4] | body[5] << 8;
            int number = body[6] | body[7] << 8 | body[8] << 16;
            byte code = body[9];
            int points = body[10] | body[11] << 8;
            var device = Devices.FirstOrDefault(d => d.Code == code);
            if (command != 0x0401 || device.Prefix == null || subcommand > 1 || (subcommand == 1 && !device.Bit))
            {
                return null;
            }
            lock (_memory)
            {
                if (subcommand == 1)
                {
                    // Bit units: one point a half byte, the first in the high nibble.
                    var bits = new byte[(points + 1) / 2];
                    for (int i = 0; i < points; i++)
                    {
                        bits[i / 2] |= (byte)(Get(code, number + i) != 0 ? (i % 2 == 0 ? 0x10 : 0x01) : 0);
                    }
                    return bits;
                }
                var words = new byte[points * 2];
                for (int i = 0; i < points; i++)
                {
                    // A word read of a bit device packs 16 points, the first in the lowest bit.
                    int word = device.Bit ? Enumerable.Range(0, 16).Sum(b => Get(code, number + i * 16 + b) != 0 ? 1 << b : 0) : Get(code, number + i);
                    words[i * 2] = (byte)word;
                    words[i * 2 + 1] = (byte)(word >> 8);
                }
                return words;
            }
        }
    }
}
