// Stand-in for WMI's System.Management outside Windows: just what ClearData calls. It answers
// "SELECT * FROM Win32_ComputerSystem" with this machine, whose Manufacturer is the firmware's
// system vendor (sys_vendor in /sys/class/dmi/id, or in the folder DMI_ID_DIR names).
namespace System.Management
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string m_query;

        public ManagementObjectSearcher(string queryString)
        {
            m_query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var instances = new List<ManagementObject>();
            string vendorPath = Path.Combine(Environment.GetEnvironmentVariable("DMI_ID_DIR") ?? "/sys/class/dmi/id", "sys_vendor");
            // Any other query, or a missing sys_vendor file, gives an empty collection in this
            // stub, whereas WMI runs the query itself.
            if (string.Equals(m_query.Trim(), "SELECT * FROM Win32_ComputerSystem", StringComparison.OrdinalIgnoreCase) && File.Exists(vendorPath))
            {
                instances.Add(new ManagementObject("Manufacturer", File.ReadAllText(vendorPath).Trim()));
            }
            return new ManagementObjectCollection(instances);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            m_instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return m_instances.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string propertyName, object value)
        {
            m_properties[propertyName] = value;
        }

        public object GetPropertyValue(string propertyName)
        {
            // An unknown name throws KeyNotFoundException here, where System.Management throws
            // ManagementException.
            return m_properties[propertyName];
        }
    }
}
