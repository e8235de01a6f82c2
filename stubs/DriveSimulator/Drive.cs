using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DriveSimulator
{
    /// <summary>
    /// The drive itself: a parameter table seeded from the device description, the commands the
    /// drive carries out when they are written, and actual values that move over time. Callers
    /// lock the instance and call Update before they read or write.
    /// </summary>
    public class Drive
    {
        #region Constants

        public const string LOGBOOK_EXPORT_FILE = "/tmp/LogBook/Export/LogDataExport.bin";

        /// <summary>
        /// States of the motor data identification as 2823:2 reports them (0 = idle or done).
        /// </summary>
        private const int CALIBRATION_FINISHED = 6;
        private const int CALIBRATION_WAIT_FOR_ENABLE = 7;
        private const int CALIBRATION_RUNNING = 8;
        private const int CALIBRATION_CANCELLED = 15;

        #endregion

        #region Fields

        private readonly Dictionary<int, Parameter> table = new Dictionary<int, Parameter>();
        private readonly Dictionary<int, double> carry = new Dictionary<int, double>();
        private readonly List<(ushort TextList, ushort Event, byte Severity, DateTime Time)> events = new List<(ushort, ushort, byte, DateTime)>();
        private readonly Random random = new Random();
        private readonly bool isI900;
        private readonly string encodedType;
        private readonly string version;
        private readonly IPAddress ipAddress;
        private Dictionary<int, byte[]> savedValues;
        private long pin1;
        private long pin2;
        private bool loggedIn;
        private int calibrationState;
        private DateTime calibrationStart;
        private DateTime lastUpdate = DateTime.UtcNow;
        private double speed;
        private double motorLoad;

        #endregion

        /// <summary>
        /// Files the drive offers to GetFileSize/OpenFile, by name.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        /// <summary>
        /// Reads the description and sets every parameter to its default.
        /// </summary>
        /// <param name="productCode">i500: product code 2000:5; i900: encoded type "HEX#bbbbbb#N" for 1018:2. Null: the description's EncodedType.</param>
        public Drive(bool isI900, string descriptionFile, IPAddress address, string name, string productCode)
        {
            this.isI900 = isI900;
            ipAddress = address;
            XDocument description = XDocument.Load(descriptionFile);
            XElement identification = description.Descendants("LanrovelSoftwareIdentification").FirstOrDefault();
            encodedType = productCode ?? identification?.Attribute("EncodedType")?.Value ?? string.Empty;
            version = identification?.Attribute("Version")?.Value ?? string.Empty;

            foreach (XElement indexObject in description.Descendants("ObjectList").Elements("Object"))
            {
                int index = Convert.ToInt32(indexObject.Attribute("Index").Value, 16);
                XElement subObjects = indexObject.Element("SubObjectRecord") ?? indexObject.Element("SubObjectArray");
                if (subObjects == null)
                {
                    addParameter(index << 8, indexObject, null);
                    continue;
                }
                // Array elements take type, factor and default from the object.
                XElement parent = subObjects.Name == "SubObjectArray" ? indexObject : null;
                int highest = 0;
                foreach (XElement subObject in subObjects.Elements("SubObject"))
                {
                    int subIndex = int.Parse(subObject.Attribute("SubIndex").Value);
                    highest = Math.Max(highest, subIndex);
                    addParameter(index << 8 | subIndex, subObject, parent);
                }
                // Sub-index 0 of a record or array tells the highest sub-index, unless declared.
                if (!table.ContainsKey(index << 8))
                {
                    table[index << 8] = new Parameter { DataType = "UNSIGNED_8", Default = BitConverter.GetBytes((long)highest) };
                }
            }

            // The logbook the i900 exports: the first errors of the description, an hour apart.
            byte[] severities = { 11, 2, 1 };
            foreach (XElement error in description.Descendants("ErrorList").Elements("Error"))
            {
                Match rid = Regex.Match(error.Attribute("RID")?.Value ?? string.Empty, @"^Err_(\d+)\.(\d+)$");
                if (rid.Success && rid.Value != "Err_0.0" && events.Count < severities.Length)
                {
                    events.Add((ushort.Parse(rid.Groups[1].Value), ushort.Parse(rid.Groups[2].Value), severities[events.Count], DateTime.UtcNow.AddHours(events.Count - 3)));
                }
            }

            if (name != null && table.ContainsKey(key("2001:0")))
            {
                table[key("2001:0")].Default = Encoding.Latin1.GetBytes(name);
            }
            reset(false);
        }

        #region Public Methods

        /// <summary>
        /// The parameter at index:sub, or null when the drive does not hold it.
        /// </summary>
        public Parameter Find(int index, int subIndex)
        {
            Parameter parameter;
            table.TryGetValue(index << 8 | subIndex, out parameter);
            return parameter;
        }

        /// <summary>
        /// The value bytes of index:sub, or null when the drive does not hold it.
        /// </summary>
        public byte[] Read(int index, int subIndex)
        {
            Parameter parameter = Find(index, subIndex);
            if (parameter == null)
            {
                return null;
            }
            byte[] value = parameter.Value;
            // A device command reports "in progress" once, then done.
            if (isDeviceCommand(index << 8 | subIndex) && get(index << 8 | subIndex) == 2)
            {
                set(index << 8 | subIndex, 0);
            }
            return value;
        }

        /// <summary>
        /// Stores the value bytes a request carries and carries out what the parameter commands.
        /// False when the drive does not hold the parameter.
        /// </summary>
        public bool Write(int index, int subIndex, byte[] data)
        {
            int address = index << 8 | subIndex;
            Parameter parameter = Find(index, subIndex);
            if (parameter == null)
            {
                return false;
            }
            if (parameter.IsText)
            {
                parameter.Value = data.ToArray();
            }
            else
            {
                long value = 0;
                int length = Math.Min(data.Length, 8);
                for (int i = 0; i < length; i++)
                {
                    value |= (long)data[i] << (8 * i);
                }
                if (parameter.IsSigned && length > 0 && length < 8 && (data[length - 1] & 0x80) != 0)
                {
                    value |= -1L << (8 * length);
                }
                parameter.Value = BitConverter.GetBytes(normalize(parameter, value));
            }
            Console.WriteLine("write {0:X4}:{1} = {2}", index, subIndex, describe(parameter));
            command(address, get(address));
            Update();
            return true;
        }

        /// <summary>
        /// Moves the actual values on to the present moment: speed ramps to the setpoint, current,
        /// power and load follow it, counters run, and status words tell the state.
        /// </summary>
        public void Update()
        {
            DateTime now = DateTime.UtcNow;
            double seconds = (now - lastUpdate).TotalSeconds;
            lastUpdate = now;

            bool manual = get("2602:3") == 2;
            bool fault = get("603F:0") != 0 || get("2010:5") != 0;
            if (calibrationState == CALIBRATION_RUNNING && (now - calibrationStart).TotalSeconds > 3)
            {
                calibrationState = CALIBRATION_FINISHED;
            }
            bool calibrating = calibrationState == CALIBRATION_WAIT_FOR_ENABLE || calibrationState == CALIBRATION_RUNNING;
            // Under manual control the app's run and stop govern the drive, not the enable command
            // and terminal.
            bool enabled = (manual || get("2822:1") == 1 && (!has("2631:1") || trigger(get("2631:1")))) && !fault;
            bool run = (isI900 || (manual ? get("2602:5") == 1 : trigger(get("2631:2")))) && !calibrating;
            bool running = enabled && run;

            // Speed in display units (Hz for the i500, rpm for the i900).
            double maximum = Math.Max(1, display(isI900 ? "2C01:4" : "2916:0"));
            double setpoint = display(isI900 ? "6042:0" : manual ? "2602:6" : "2911:1");
            double target = running ? Math.Clamp(setpoint, -maximum, maximum) : 0;
            double rampTime = isI900 ? 1 : display(target == 0 ? "2918:0" : "2917:0");
            double step = maximum / Math.Max(0.1, rampTime) * seconds;
            speed += Math.Clamp(target - speed, -step, step);

            double load = Math.Abs(speed) / maximum;
            double ratedCurrent = display("6075:0");
            double current = running || speed != 0 ? ratedCurrent * (0.35 + 0.5 * load) * noise() : 0;
            double power = display("2C01:6") * 0.85 * load * noise();
            setDisplay(isI900 ? "606C:0" : "2B0F:0", speed);
            setDisplay("2B0E:0", target);
            setDisplay(isI900 ? "2DD1:5" : "2D88:0", current);
            setDisplay("2DA2:1", power);
            setDisplay("6077:0", current > 0 ? (20 + 60 * load) * noise() : 0);
            if (ratedCurrent > 0)
            {
                setDisplay("2D40:4", 50 * current / ratedCurrent);
                motorLoad += (100 * Math.Pow(current / ratedCurrent, 2) - motorLoad) * Math.Min(1, seconds / 30);
                setDisplay("2D4F:0", motorLoad);
            }
            add("2DA3:1", power * seconds / 3600);
            add("2D81:2", seconds);
            add("2D81:3", seconds);
            add("2D81:1", enabled ? seconds : 0);
            add("2D81:9", speed != 0 ? seconds : 0);

            long status = fault ? 0x18 : !enabled ? 0x31 : run ? 0x37 : 0x33;
            status |= 0x8000;
            if (running && Math.Abs(target - speed) < maximum / 100)
            {
                status |= 0x400;
            }
            if (isI900 && running)
            {
                status |= 0x4000;
            }
            set("6041:0", status);
            set("282A:1", fault ? 1 : 0);
            set("282A:3", (enabled ? 0 : 1) | (run ? 0 : 2) | (running && setpoint == 0 ? 4 : 0));
            set("282A:5", manual ? 4 : 0);
            set("282B:1", manual ? 9 : defaultValue("282B:1"));
            set("282B:2", manual ? 9 : get("2860:1"));
            set("5810:1", fault ? 4 : running ? 2 : 1);

            // Digital outputs follow their function (i900 functions 1-3 are the i500 ones 51, 50, 56).
            long[] outputFunctions = isI900 ? new long[] { 0, 51, 50, 56 } : null;
            long output1 = isI900 ? outputFunctions[Math.Clamp(get("5020:30"), 0, 3)] : get("2634:2");
            set("4016:5", output(output1, running, enabled, fault));
            set("4016:6", output(output1, running, enabled, fault));
            set("4018:5", output(get("2634:1"), running, enabled, fault));
            set("4018:6", output(get("2634:1"), running, enabled, fault));
            setDisplay("2DAA:1", get("2639:2") == 1 ? 10 * Math.Abs(speed) / maximum : get("2639:2") == 2 && ratedCurrent > 0 ? 5 * current / ratedCurrent : 0);

            Parameter clock = Find(0x245B, 2);
            if (clock != null && clock.DisplayAttribute != null)
            {
                DateTime reference = DateTime.ParseExact(clock.DisplayAttribute, "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                set("245B:2", (now - reference).Ticks * 100);
            }

            set("2040:0", loggedIn ? 0 : (pin1 != 0 ? 1 : 0) | (pin2 != 0 ? 2 : 0));
            set("203D:0", pin1 != 0 ? -1 : 0);
            set("203E:0", pin2 != 0 ? -1 : 0);
            set("203F:0", loggedIn && (pin1 != 0 || pin2 != 0) ? -1 : 0);

            set("2822:4", calibrating ? 1 : 0);
            set("2823:1", 4);
            set("2823:2", calibrationState);
        }

        /// <summary>
        /// The device name, as the discovery reply carries it.
        /// </summary>
        public string Name
        {
            get { return has("2001:0") ? Encoding.Latin1.GetString(table[key("2001:0")].Value) : string.Empty; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// What a written command makes the drive do.
        /// </summary>
        private void command(int address, long value)
        {
            if (isDeviceCommand(address) && value == 1 && get("2040:0") != 0)
            {
                // Access protection refuses device commands: "no access".
                set(address, 4);
            }
            else if (address == key("2022:1") || address == key("2022:5"))
            {
                if (value == 1)
                {
                    reset(address == key("2022:1") && get("2024:1") == 1);
                }
                set(address, value == 1 ? 2 : 0);
            }
            else if (address == key("2022:3"))
            {
                if (value == 1)
                {
                    savedValues = table.ToDictionary(entry => entry.Key, entry => entry.Value.Value);
                }
                set(address, value == 1 ? 2 : 0);
            }
            else if (address == key("2022:4"))
            {
                if (value == 1 && savedValues != null)
                {
                    foreach (KeyValuePair<int, byte[]> saved in savedValues)
                    {
                        table[saved.Key].Value = saved.Value;
                    }
                }
                set(address, value == 1 ? 2 : 0);
            }
            else if (address == key("2022:32") || address == key("2022:33"))
            {
                set(address, 0);
            }
            else if (address == key("2022:36"))
            {
                // An export not yet deleted (2022:37) stays as it is.
                if (value == 1 && !Files.ContainsKey(LOGBOOK_EXPORT_FILE))
                {
                    Files[LOGBOOK_EXPORT_FILE] = logbookExport();
                }
                set(address, 0);
            }
            else if (address == key("2022:37"))
            {
                if (value == 1)
                {
                    Files.Remove(LOGBOOK_EXPORT_FILE);
                }
                set(address, 0);
            }
            else if (address == key("2006:3"))
            {
                // Deleting the logbook empties the message slots (6 and up).
                foreach (KeyValuePair<int, Parameter> slot in table.Where(entry => entry.Key >> 8 == 0x2006 && (entry.Key & 0xFF) >= 6))
                {
                    slot.Value.Value = new byte[slot.Value.Default.Length];
                }
                set("2006:0", 0);
                set("2006:1", 0);
                set("2006:2", 6);
            }
            else if ((address == key("2822:3") && value == 1) || (address == key("2841:0") && value == 1))
            {
                set("603F:0", 0);
                set("2010:5", 0);
                set("2822:3", 0);
            }
            else if (address == key("203D:0") || address == key("203E:0"))
            {
                // A PIN set locks the drive until it is given at login; 0 removes it.
                if (value != -1)
                {
                    if (address == key("203D:0"))
                    {
                        pin1 = value;
                    }
                    else
                    {
                        pin2 = value;
                    }
                    loggedIn = false;
                }
            }
            else if (address == key("203F:0"))
            {
                if (value != 0 && (value == pin1 || value == pin2))
                {
                    loggedIn = true;
                }
                else if (value == 0)
                {
                    loggedIn = false;
                }
            }
            else if (address == key("2822:4"))
            {
                if (value == 1 && calibrationState != CALIBRATION_RUNNING)
                {
                    calibrationState = CALIBRATION_WAIT_FOR_ENABLE;
                }
                else if (value == 0)
                {
                    calibrationState = calibrationState == CALIBRATION_WAIT_FOR_ENABLE || calibrationState == CALIBRATION_RUNNING || calibrationState == CALIBRATION_CANCELLED ? CALIBRATION_CANCELLED : 0;
                }
            }
            else if (address == key("2822:31") || address == key("2822:1"))
            {
                // Enabling starts a waiting identification and confirms a finished one;
                // inhibiting cancels a running one.
                if (value == 1 && calibrationState == CALIBRATION_WAIT_FOR_ENABLE)
                {
                    calibrationState = CALIBRATION_RUNNING;
                    calibrationStart = DateTime.UtcNow;
                }
                else if (value == 1 && calibrationState == CALIBRATION_FINISHED && address == key("2822:1"))
                {
                    calibrationState = 0;
                }
                else if (value == 0 && address == key("2822:1") && calibrationState == CALIBRATION_RUNNING)
                {
                    calibrationState = CALIBRATION_CANCELLED;
                }
                set("2822:31", 0);
            }
        }

        /// <summary>
        /// Sets every parameter to its default (keeping IPv4 addresses when asked), then the
        /// values that identify this drive.
        /// </summary>
        private void reset(bool keepCommunication)
        {
            foreach (Parameter parameter in table.Values)
            {
                if (!keepCommunication || parameter.ParameterType != "IPv4Address")
                {
                    parameter.Value = parameter.Default;
                }
            }
            if (isI900)
            {
                string[] type = encodedType.Split('#');
                int application;
                int.TryParse(type.Length > 2 ? type[2] : string.Empty, out application);
                set("1018:2", type.Length > 2 ? Convert.ToInt64(type[0], 16) << 16 | Convert.ToInt64(type[1], 2) << 10 | (long)application : 0);
                string[] parts = version.Split('.');
                set("1018:3", parts.Length > 1 ? long.Parse(parts[0]) << 16 | long.Parse(parts[1]) : 0);
            }
            else
            {
                setText("2000:5", encodedType);
            }
            setText("2000:4", version);
            set(isI900 ? "2452:1" : "2381:1", BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0));
        }

        /// <summary>
        /// The logbook export file (version 0x1001): header, entries of version 1 without
        /// parameters, and the CRC-32 of the whole file (its CRC field zero) at byte 4.
        /// </summary>
        private byte[] logbookExport()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(0x1001u);
            writer.Write(0u);
            writer.Write(new byte[24]);
            writer.Write((uint)events.Count);
            writer.Write(0u);
            uint number = 1;
            foreach (var entry in events)
            {
                long milliseconds = new DateTimeOffset(entry.Time).ToUnixTimeMilliseconds();
                writer.Write((ushort)37);               // entry length
                writer.Write(number++);                 // entry number
                writer.Write((byte)1);                  // entry version
                writer.Write((byte)0);                  // alignment
                writer.Write((byte)1);                  // layer
                writer.Write(entry.TextList);
                writer.Write(0u);                       // thread id
                writer.Write((ushort)0x101);            // instance type
                writer.Write(entry.Event);
                writer.Write((ushort)1);                // event counter
                writer.Write(entry.Severity);
                writer.Write((ushort)0);                // alignment
                writer.Write((uint)(milliseconds % 1000 * 1000000));
                writer.Write((uint)(milliseconds / 1000));
                writer.Write((byte)0);                  // number of parameters
                writer.Write(0u);                       // entry checksum
            }
            byte[] file = stream.ToArray();
            BitConverter.GetBytes(crc32(file)).CopyTo(file, 4);
            return file;
        }

        private void addParameter(int address, XElement element, XElement parent)
        {
            XElement dataType = element.Element("DataType") ?? parent?.Element("DataType");
            if (dataType == null)
            {
                return;
            }
            XElement parameterType = element.Element("ParameterType") ?? parent?.Element("ParameterType");
            XElement factor = element.Element("DisplayFactor") ?? parent?.Element("DisplayFactor");
            Parameter parameter = new Parameter
            {
                DataType = dataType.Attribute("Value").Value,
                ParameterType = parameterType?.Attribute("Value")?.Value,
                DisplayAttribute = parameterType?.Attribute("DisplayAttribute")?.Value
            };
            if (factor != null)
            {
                parameter.Factor = double.Parse(factor.Attribute("Numerator")?.Value ?? "1", CultureInfo.InvariantCulture) / double.Parse(factor.Attribute("Denominator")?.Value ?? "1", CultureInfo.InvariantCulture);
            }
            string text = element.Attribute("DefaultValue")?.Value ?? element.Element("Default")?.Attribute("Value")?.Value ?? parent?.Element("Default")?.Attribute("Value")?.Value;
            parameter.Default = parse(parameter, text);
            table[address] = parameter;
        }

        /// <summary>
        /// Value bytes of a default as the description writes it (numbers in display units).
        /// </summary>
        private static byte[] parse(Parameter parameter, string text)
        {
            if (parameter.DataType == "OCTET_STRING")
            {
                return Convert.FromHexString((text ?? string.Empty).Replace(" ", string.Empty).TrimEnd('h'));
            }
            if (parameter.IsText)
            {
                return Encoding.Latin1.GetBytes(text ?? string.Empty);
            }
            long value = 0;
            bool flag;
            if (string.IsNullOrEmpty(text))
            {
                value = 0;
            }
            else if (parameter.DataType == "FLOAT_32")
            {
                value = BitConverter.SingleToInt32Bits(float.Parse(text, CultureInfo.InvariantCulture)) & 0xFFFFFFFFL;
            }
            else if (bool.TryParse(text, out flag))
            {
                value = flag ? 1 : 0;
            }
            else
            {
                value = (long)Math.Round(double.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture) / parameter.Factor);
            }
            return BitConverter.GetBytes(normalize(parameter, value));
        }

        /// <summary>
        /// Cuts a number to the width of its type, sign-extending signed types.
        /// </summary>
        private static long normalize(Parameter parameter, long value)
        {
            int bits = parameter.Width * 8;
            if (bits == 64)
            {
                return value;
            }
            value &= (1L << bits) - 1;
            if (parameter.IsSigned && (value >> (bits - 1)) != 0)
            {
                value -= 1L << bits;
            }
            return value;
        }

        private static string describe(Parameter parameter)
        {
            if (parameter.DataType == "OCTET_STRING")
            {
                return Convert.ToHexString(parameter.Value);
            }
            if (parameter.IsText)
            {
                return Encoding.Latin1.GetString(parameter.Value);
            }
            if (parameter.DataType == "FLOAT_32")
            {
                return BitConverter.Int32BitsToSingle(BitConverter.ToInt32(parameter.Value, 0)).ToString(CultureInfo.InvariantCulture);
            }
            return BitConverter.ToInt64(parameter.Value, 0).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// State of a function trigger: 1 is constant TRUE, 11-15 are digital inputs 1-5 (bits
        /// 16-20 of 60FD, each inverted by 2632:n when set).
        /// </summary>
        private bool trigger(long source)
        {
            if (source >= 11 && source <= 15)
            {
                bool input = ((get("60FD:0") >> (int)(5 + source)) & 1) == 1;
                return input != (get("2632:" + (source - 10)) == 1);
            }
            return source == 1;
        }

        private static long output(long function, bool running, bool enabled, bool fault)
        {
            return function == 1 || (function == 50 && running) || (function == 51 && enabled) || (function == 56 && fault) ? 1 : 0;
        }

        private double noise()
        {
            return 1 + 0.03 * (random.NextDouble() - 0.5);
        }

        /// <summary>
        /// Load default/OEM/saved settings and save settings (2022:1, 3, 4, 5).
        /// </summary>
        private static bool isDeviceCommand(int address)
        {
            return address >> 8 == 0x2022 && (address & 0xFF) is 1 or 3 or 4 or 5;
        }

        private static int key(string address)
        {
            string[] parts = address.Split(':');
            return Convert.ToInt32(parts[0], 16) << 8 | int.Parse(parts[1]);
        }

        private bool has(string address)
        {
            return table.ContainsKey(key(address));
        }

        private long get(string address)
        {
            return get(key(address));
        }

        private long get(int address)
        {
            Parameter parameter;
            return table.TryGetValue(address, out parameter) && !parameter.IsText ? BitConverter.ToInt64(parameter.Value, 0) : 0;
        }

        private long defaultValue(string address)
        {
            Parameter parameter;
            return table.TryGetValue(key(address), out parameter) ? BitConverter.ToInt64(parameter.Default, 0) : 0;
        }

        private void set(string address, long value)
        {
            set(key(address), value);
        }

        private void set(int address, long value)
        {
            Parameter parameter;
            if (table.TryGetValue(address, out parameter) && !parameter.IsText)
            {
                parameter.Value = BitConverter.GetBytes(normalize(parameter, value));
            }
        }

        private void setText(string address, string text)
        {
            Parameter parameter;
            if (table.TryGetValue(key(address), out parameter) && parameter.IsText)
            {
                parameter.Value = Encoding.Latin1.GetBytes(text);
            }
        }

        private double display(string address)
        {
            Parameter parameter;
            return table.TryGetValue(key(address), out parameter) ? get(address) * parameter.Factor : 0;
        }

        private void setDisplay(string address, double value)
        {
            Parameter parameter;
            if (table.TryGetValue(key(address), out parameter))
            {
                set(address, (long)Math.Round(value / parameter.Factor));
            }
        }

        /// <summary>
        /// Adds to a counter in display units, keeping the fraction below one raw step for later.
        /// </summary>
        private void add(string address, double amount)
        {
            Parameter parameter;
            if (table.TryGetValue(key(address), out parameter))
            {
                double raw;
                carry.TryGetValue(key(address), out raw);
                raw += amount / parameter.Factor;
                long whole = (long)Math.Floor(raw);
                carry[key(address)] = raw - whole;
                set(address, get(address) + whole);
            }
        }

        /// <summary>
        /// Plain CRC-32 (reflected, polynomial 0xEDB88320, start and final XOR 0xFFFFFFFF).
        /// </summary>
        private static uint crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }

        #endregion
    }
}
