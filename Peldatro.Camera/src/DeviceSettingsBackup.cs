/*
 * Holds a settings backup together with the model, marketing model and firmware version it was
 * taken from; BaseMaintenanceManager compares these values before import. Values are set only by
 * the constructor, which rejects incomplete input.
 */
using System.Text;

namespace Peldatro.Camera
{
    public class DeviceSettingsBackup
    {
        public string Model { get; private set; }
        public string MarketingModel { get; private set; }
        public string FirmwareVersion { get; private set; }
        public byte[] Data { get; private set; }

        public DeviceSettingsBackup(string model, string marketingModel, string firmwareVersion, byte[] data)
        {
            // Null, empty or whitespace-only strings are rejected with ArgumentInvalidException
            // carrying the argument name and value.
            if (string.IsNullOrWhiteSpace(model))
                throw new ArgumentInvalidException(nameof(model), model);

            if (string.IsNullOrWhiteSpace(marketingModel))
                throw new ArgumentInvalidException(nameof(marketingModel), marketingModel);

            if (string.IsNullOrWhiteSpace(firmwareVersion))
                throw new ArgumentInvalidException(nameof(firmwareVersion), firmwareVersion);

            if (data == null)
                throw new ArgumentInvalidException(nameof(data), data);

            // An empty array is rejected as well, reported under the name "Length" with the value
            // 0.
            if (data.Length == 0)
                throw new ArgumentInvalidException(nameof(data.Length), data.Length);

            Model = model;
            MarketingModel = marketingModel;
            FirmwareVersion = firmwareVersion;
            Data = data;
        }



        public override string ToString()
        {
            var result = new StringBuilder();

            result.AppendFormat("{0}(", GetType().Name);

            result.AppendFormat("{0}={1}", nameof(Model), Model);
            result.AppendFormat(", {0}={1}", nameof(MarketingModel), MarketingModel);
            result.AppendFormat(", {0}={1}", nameof(FirmwareVersion), FirmwareVersion);
            // Only the byte count is printed, for example "Data=4096 bytes", never the contents.
            result.AppendFormat(", {0}={1} bytes", nameof(Data), Data.Length);

            result.Append(")");

            return result.ToString();
        }
    }
}
