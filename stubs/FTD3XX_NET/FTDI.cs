// Stand-in for the USB FIFO driver wrapper, written from FT_myUSB's calls: no device; writes are taken, reads answer "all buffers free".
using System;

namespace FTD3XX_NET
{
    public class FTDI
    {
        // FT_OK must be 0: SendData reports a finished transfer as callback code 0.
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_NOT_SUPPORTED,
            FT_NO_MORE_ITEMS,
            FT_TIMEOUT,
            FT_OPERATION_ABORTED,
            FT_RESERVED_PIPE,
            FT_INVALID_CONTROL_REQUEST_DIRECTION,
            FT_INVALID_CONTROL_REQUEST_TYPE,
            FT_IO_PENDING,
            FT_IO_INCOMPLETE,
            FT_HANDLE_EOF,
            FT_BUSY,
            FT_NO_SYSTEM_RESOURCES,
            FT_DEVICE_LIST_NOT_READY,
            FT_DEVICE_NOT_CONNECTED,
            FT_INCORRECT_DEVICE_PATH,
        }

        public class FT_DEVICE_DESCRIPTOR
        {
            public ushort bcdUSB;
            public byte bMaxPacketSize0;
            public ushort idVendor;
            public ushort idProduct;
        }

        public class FT_60XCONFIGURATION
        {
            public ushort VendorID;
            public ushort ProductID;
            public byte PowerAttributes;
            public ushort PowerConsumption;
            public byte BatteryChargingGPIOConfig;
            public ushort OptionalFeatureSupport;
            public uint MSIO_Control;
            public uint GPIO_Control;
            public byte FlashEEPROMDetection;
            public byte FIFOMode;
            public byte ChannelConfig;
            public string Manufacturer;
            public string Description;
            public string SerialNumber;
        }

        // Each 2-bit field 01 means one free buffer; getMemory counts them.
        private const byte AllBuffersFree = 0x55;

        private readonly FT_60XCONFIGURATION config = new FT_60XCONFIGURATION
        {
            VendorID = 0x0403,
            ProductID = 0x601F,
            FIFOMode = 0x01,
            ChannelConfig = 0x02,
        };

        public bool IsOpen { get; private set; }

        public string SerialNumber { get; private set; }

        public FT_DEVICE_DESCRIPTOR DeviceDescriptor { get; private set; }

        /// <summary>
        /// Here any serial number opens and gives FT_OK with no device present, whereas the
        /// FTD3XX_NET wrapper opens only a connected chip with that serial number and reports an
        /// error otherwise.
        /// </summary>
        public FT_STATUS OpenBySerialNumber(string serialNumber)
        {
            SerialNumber = serialNumber;
            config.SerialNumber = serialNumber;
            DeviceDescriptor = new FT_DEVICE_DESCRIPTOR
            {
                bcdUSB = 0x0310,
                bMaxPacketSize0 = 9,
                idVendor = config.VendorID,
                idProduct = config.ProductID,
            };
            IsOpen = true;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            if (!IsOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            IsOpen = false;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetChipConfiguration(FT_60XCONFIGURATION configuration)
        {
            if (!IsOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            if (configuration == null)
                return FT_STATUS.FT_INVALID_PARAMETER;
            Copy(config, configuration);
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetChipConfiguration(FT_60XCONFIGURATION configuration)
        {
            if (!IsOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            if (configuration == null)
                return FT_STATUS.FT_INVALID_PARAMETER;
            Copy(configuration, config);
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// This reports every byte as transferred and sends nothing, whereas the wrapper writes the
        /// bytes to the device's pipe.
        /// </summary>
        public FT_STATUS WritePipe(byte pipeId, byte[] buffer, uint length, ref uint transferred)
        {
            transferred = 0;
            if (!IsOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            if (buffer == null || length > buffer.Length)
                return FT_STATUS.FT_INVALID_PARAMETER;
            transferred = length;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// This fills the buffer with fixed bytes instead of data read from the device.
        /// </summary>
        public FT_STATUS ReadPipe(byte pipeId, byte[] buffer, uint length, ref uint received)
        {
            received = 0;
            if (!IsOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            if (buffer == null || length > buffer.Length)
                return FT_STATUS.FT_INVALID_PARAMETER;
            for (int i = 0; i < length; i++)
                buffer[i] = i < 4 ? AllBuffersFree : (byte)0;
            received = length;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetPipeTimeout(byte pipeId, uint timeoutMs) => OpenStatus();

        public FT_STATUS AbortPipe(byte pipeId) => OpenStatus();

        public FT_STATUS FlushPipe(byte pipeId) => OpenStatus();

        public FT_STATUS ClearStreamPipe(byte pipeId) => OpenStatus();

        private FT_STATUS OpenStatus() => IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;

        private static void Copy(FT_60XCONFIGURATION from, FT_60XCONFIGURATION to)
        {
            to.VendorID = from.VendorID;
            to.ProductID = from.ProductID;
            to.PowerAttributes = from.PowerAttributes;
            to.PowerConsumption = from.PowerConsumption;
            to.BatteryChargingGPIOConfig = from.BatteryChargingGPIOConfig;
            to.OptionalFeatureSupport = from.OptionalFeatureSupport;
            to.MSIO_Control = from.MSIO_Control;
            to.GPIO_Control = from.GPIO_Control;
            to.FlashEEPROMDetection = from.FlashEEPROMDetection;
            to.FIFOMode = from.FIFOMode;
            to.ChannelConfig = from.ChannelConfig;
            to.Manufacturer = from.Manufacturer;
            to.Description = from.Description;
            to.SerialNumber = from.SerialNumber;
        }
    }
}
