using System.IO;
using Newtonsoft.Json;

namespace AltaRio.Core.Licensing
{
    /// <summary>
    /// The local licence record (license.json in the config folder): who activated which serial on
    /// which machine. It only says what to ask the licence server; it never makes a licence valid.
    /// </summary>
    public class LicenseRecord
    {
        public string SerialNumber { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string MachineId { get; set; } = string.Empty;

        public static string FilePath
        {
            get { return AppDataFolder.File("license.json"); }
        }

        public string Name
        {
            get { return (FirstName + " " + LastName).Trim(); }
        }

        public static LicenseRecord Load()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    return JsonConvert.DeserializeObject<LicenseRecord>(File.ReadAllText(FilePath)) ?? new LicenseRecord();
                }
            }
            catch (JsonException)
            {
            }
            return new LicenseRecord();
        }

        public void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        public static void Delete()
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
    }
}
