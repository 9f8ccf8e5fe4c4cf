namespace Peldatro.CamSearch
{
    /// <summary>
    /// Класс является представлением устройства, связанного с ошибкой при ее возникновении
    /// Необходим для отсеивания множественных ошибок с одинаковой информацией об устройстве,
    /// т.к. при получении устройства по ссылке определенные ошибки очень часто возникают втрое/вчетверо.
    /// </summary>
    public class DeviceRepresentation
    {
        public string Name { get; private set; }

        public string Model { get; private set; }

        public string Host { get; private set; }

        /// <summary>
        /// Null and empty fields both add 0, so a null Name and an empty Name hash alike. The first
        /// ErrorAddingForm constructor takes these objects as dictionary keys, where this hash and
        /// Equals decide which entries merge.
        /// </summary>
        public override int GetHashCode()
        {
            return
                   (string.IsNullOrEmpty(Name) ? 0 : Name.GetHashCode())
                 ^ (string.IsNullOrEmpty(Model) ? 0 : Model.GetHashCode())
                 ^ (string.IsNullOrEmpty(Host) ? 0 : Host.GetHashCode());

        }

        public override bool Equals(object obj)
        {
            var other = obj as DeviceRepresentation;
            return other != null
                && (Name ?? string.Empty) == (other.Name ?? string.Empty)
                && (Model ?? string.Empty) == (other.Model ?? string.Empty)
                && (Host ?? string.Empty) == (other.Host ?? string.Empty);
        }

        public DeviceRepresentation(string name, string model, string host)
        {
            Name = name;
            Model = model;
            Host = host;
        }
    }
}
