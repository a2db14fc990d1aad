// Stand-in for the board's I2C bus device (System.Device.I2c): holds its connection settings and logs
// each written block in hex, with the address, at Information.
using System;
using System.Device.I2c;
using Microsoft.Extensions.Logging;

namespace StandInHost
{
    public class StandInI2cDevice : I2cDevice
    {
        private readonly ILogger _logger;

        public StandInI2cDevice(I2cConnectionSettings connectionSettings, ILogger logger)
        {
            ConnectionSettings = connectionSettings;
            _logger = logger;
        }

        public override I2cConnectionSettings ConnectionSettings { get; }

        public override void Write(ReadOnlySpan<byte> buffer)
        {
            _logger.LogInformation("I2C bus {BusId} address 0x{Address:X2} written {Data}", ConnectionSettings.BusId, ConnectionSettings.DeviceAddress, Convert.ToHexString(buffer));
        }

        public override void WriteByte(byte value)
        {
            Write(new[] { value });
        }

        /// <summary>
        /// Reads throw NotSupportedException in this stub, unlike a real I2cDevice, which reads
        /// bytes from the bus.
        /// </summary>
        public override byte ReadByte()
        {
            throw new NotSupportedException();
        }

        public override void Read(Span<byte> buffer)
        {
            throw new NotSupportedException();
        }

        public override void WriteRead(ReadOnlySpan<byte> writeBuffer, Span<byte> readBuffer)
        {
            throw new NotSupportedException();
        }
    }
}
