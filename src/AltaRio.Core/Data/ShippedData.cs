using System.IO;
using System.Reflection;

namespace AltaRio.Core
{
    /// <summary>Reads the data files shipped inside the core library (Data/*, embedded).</summary>
    internal static class ShippedData
    {
        public static string Read(string fileName)
        {
            var assembly = typeof(ShippedData).Assembly;
            using (var stream = assembly.GetManifestResourceStream("AltaRio.Core.Data." + fileName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
