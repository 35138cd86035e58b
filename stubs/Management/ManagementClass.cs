// Stand-in for System.Management (WMI), which Mono leaves unimplemented: only the members HardIdHelper calls, and
// only the two WMI classes it reads, taken from what Linux publishes in /proc and /sys.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace System.Management
{
    public class ManagementClass
    {
        readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            switch (className)
            {
                case "Win32_Processor":
                    return new ManagementObjectCollection(Processors());
                case "Win32_DiskDrive":
                    return new ManagementObjectCollection(DiskDrives());
                default:
                    throw new ManagementException("Not found: " + className);
            }
        }

        /// <summary>
        /// One instance per processor block of /proc/cpuinfo; ProcessorId is built from the fields that identify the
        /// processor model (family, model and stepping, or implementer, variant, part and revision).
        /// </summary>
        static List<ManagementObject> Processors()
        {
            var list = new List<ManagementObject>();
            string[] idFields = { "cpu family", "model", "stepping", "CPU implementer", "CPU variant", "CPU part", "CPU revision" };
            foreach (string block in File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = new Dictionary<string, string>();
                foreach (string line in block.Split('\n'))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                        fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                var id = new StringBuilder();
                foreach (string name in idFields)
                {
                    string value;
                    if (!fields.TryGetValue(name, out value)) continue;
                    long number;
                    if (value.StartsWith("0x")) number = Convert.ToInt64(value.Substring(2), 16);
                    else if (!long.TryParse(value, out number)) continue;
                    id.Append(number.ToString("X2"));
                }
                // ProcessorId here is the hex of the cpuinfo model fields, not the CPUID value
                // Windows reports. For example, family 6, model 158 and stepping 10 give
                // 0000000000069E0A.
                list.Add(new ManagementObject("ProcessorId", id.ToString().PadLeft(16, '0')));
            }
            return list;
        }

        /// <summary>
        /// One instance per block device backed by hardware (/sys/block/*/device); Model is the device's model, or
        /// its vendor and device numbers where it publishes no model (virtio disks).
        /// </summary>
        static List<ManagementObject> DiskDrives()
        {
            var list = new List<ManagementObject>();
            foreach (string dir in Directory.GetDirectories("/sys/block"))
            {
                string device = Path.Combine(dir, "device");
                if (!Directory.Exists(device)) continue;
                string model = Read(Path.Combine(device, "model"));
                if (model == null)
                    model = Read(Path.Combine(device, "vendor")) + " " + Read(Path.Combine(device, "device"));
                list.Add(new ManagementObject("Model", model.Trim()));
            }
            return list;
        }

        static string Read(string file)
        {
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        readonly PropertyDataCollection properties = new PropertyDataCollection();

        /// <summary>
        /// Each object holds only the one property given here, and any other name throws
        /// ManagementException, whereas the WMI classes carry many more properties.
        /// </summary>
        internal ManagementObject(string name, object value)
        {
            properties.Add(name, value);
        }

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }
    }

    public class PropertyDataCollection
    {
        readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        internal void Add(string name, object value)
        {
            properties[name] = new PropertyData(value);
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData data;
                if (!properties.TryGetValue(propertyName, out data))
                    throw new ManagementException("Not found: " + propertyName);
                return data;
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
