/*
 * Turns command-line arguments into option values by loading the NDesk.Options library at run time
 * from the program's own folder and driving its OptionSet through reflection. Each option key is
 * registered with a handler that writes one private field, and the public getters then expose
 * those fields. Every field starts empty or false and keeps that value when its option is absent
 * or the library cannot be loaded, because all failures are swallowed. A second Parse call
 * overwrites only the options it finds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MelvoLix.Classes
{
    public class OptionArgs
    {
        /// <summary>
        /// These are NDesk.Options prototypes: a trailing '=' marks an option that requires a
        /// value, and DebugMode has none, so it is a flag. On the command line they appear as, for
        /// example, -cComercio=123 or --DebugMode.
        /// </summary>
        public const string kDebugMode          = "DebugMode";
        public const string kComercio           = "cComercio=";
        public const string kTerminal           = "cTerminal=";
        public const string kClaveFirma         = "cClaveFirma=";
        public const string kConfPuerto         = "cConfPuerto=";
        public const string kVersion            = "cVersion=";
        public const string kTipoOper           = "cTipoOper=";
        public const string kImporte            = "cImporte=";
        public const string kFactura            = "cFactura=";
        public const string kNumPedido          = "cNumPedido=";
        public const string kRTSOriginal        = "cRTSOriginal=";

        private bool _debugMode = false;
        /// <summary>
        /// Parse sets this to true when it receives null or zero arguments.
        /// </summary>
        private bool _NoneArgs = false;
        private string _cComercio = String.Empty; 
        private string _cTerminal = String.Empty;
        private string _cClaveFirma = String.Empty;
        private string _cConfPuerto = String.Empty;
        private string _cVersion = String.Empty;
        private string _cTipoOper = String.Empty;
        private string _cImporte = String.Empty;
        private string _cFactura = String.Empty;
        private string _cNumPedido = String.Empty;
        private string _cRTSOriginal = String.Empty;

        public OptionArgs()
        {
        }

        public Boolean NoneArgs
        {
            get { return _NoneArgs; }
        }

        public Boolean DebugMode
        {
            get { return _debugMode; }
        }

        public String cComercio
        {
            get { return _cComercio; }
        }

        public String cTerminal
        {
            get { return _cTerminal; }
        }

        public String cClaveFirma
        {
            get { return _cClaveFirma; }
        }

        public String cConfPuerto
        {
            get { return _cConfPuerto; }
        }

        public String cVersion
        {
            get { return _cVersion; }
        }

        public String cTipoOper
        {
            get { return _cTipoOper; }
        }

        public String cImporte
        {
            get { return _cImporte; }
        }

        public String cFactura
        {
            get { return _cFactura; }
        }

        public String cNumPedido
        {
            get { return _cNumPedido; }
        }

        public String cRTSOriginal
        {
            get { return _cRTSOriginal; }
        }

        /// <summary>
        /// Splits on single spaces and keeps empty entries, so quoted values that contain spaces
        /// are broken apart and double spaces yield empty arguments.
        /// </summary>
        public void Parse(string args)
        {
            Parse(args?.Split(new[] { " " }, StringSplitOptions.None));
        }

        public void Parse(string[] args)
        {
            // Recorded before the library loads, so it reflects the input even if everything below
            // fails.
            _NoneArgs = (args?.Length ?? 0) == 0;

            // dynamically load the NDesk.Options.dll assembly
            try
            {
                // The DLL must sit next to the running assembly. LoadFile needs an absolute path,
                // which combining it with the assembly's location provides.
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string path = Path.Combine(folder, "NDesk.Options.dll");
                var assembly = Assembly.LoadFile(path);

                // dynamically get all the required types from the assembly
                var optionSetType = assembly.GetType("NDesk.Options.OptionSet");

                var optionSet = Activator.CreateInstance(optionSetType);
                // Looks up the exact overloads Add(string, Action<string>) and
                // Parse(IEnumerable<string>). If a lookup returns null, that step is skipped and
                // the fields stay unchanged.
                MethodInfo add = optionSetType.GetMethod("Add", new[] { typeof(string), typeof(Action<string>) });
                MethodInfo parse = optionSetType.GetMethod("Parse", new[] { typeof(IEnumerable<string>) });

                // register the options and their handlers
                if (add != null)
                {
                    // The flag handler ignores its argument, so any occurrence of DebugMode sets
                    // it true. The other handlers store the raw text with no trimming or checks,
                    // and when an option is repeated the last value wins.
                    Action<string> actDebugMode = e => _debugMode = true; // bool type with no value
                    Action<string> actComercio = (string e) => _cComercio = e;
                    Action<string> actTerminal = (string e) => _cTerminal = e;
                    Action<string> actClaveFirma = (string e) => _cClaveFirma = e;
                    Action<string> actConfPuerto = (string e) => _cConfPuerto = e;
                    Action<string> actVersion = (string e) => _cVersion = e;
                    Action<string> actTipoOper = (string e) => _cTipoOper = e;
                    Action<string> actImporte = (string e) => _cImporte = e;
                    Action<string> actFactura = (string e) => _cFactura = e;
                    Action<string> actNumPedido = (string e) => _cNumPedido = e;
                    Action<string> actRTSOriginal = (string e) => _cRTSOriginal = e;
                    add.Invoke(optionSet, new object[] { kDebugMode, actDebugMode });
                    add.Invoke(optionSet, new object[] { kComercio, actComercio });
                    add.Invoke(optionSet, new object[] { kTerminal, actTerminal });
                    add.Invoke(optionSet, new object[] { kClaveFirma, actClaveFirma });
                    add.Invoke(optionSet, new object[] { kConfPuerto, actConfPuerto });
                    add.Invoke(optionSet, new object[] { kVersion, actVersion });
                    add.Invoke(optionSet, new object[] { kTipoOper, actTipoOper });
                    add.Invoke(optionSet, new object[] { kImporte, actImporte });
                    add.Invoke(optionSet, new object[] { kFactura, actFactura });
                    add.Invoke(optionSet, new object[] { kNumPedido, actNumPedido });
                    add.Invoke(optionSet, new object[] { kRTSOriginal, actRTSOriginal });
                }

                // execute .Parse to process the args
                try {
                    if (parse != null)
                        parse.Invoke(optionSet, new object[] { args });
                }
                catch (Exception) {
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Keeps only the comma-separated entries that parse as int; for example, "1,,x,3" gives
        /// [1, 3].
        /// </summary>
        private void ReadListInt(string value, out List<int> param)
        {
            string[] array = value.Split(',');
            List<int> list = new List<int>();
            foreach (string text in array)
            {
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }
                if (int.TryParse(text, out var number))
                {
                    list.Add(number);
                }
            }
            param = list;
        }

        private void ReadInt(string value, out int param)
        {
            // When parsing fails, TryParse sets param to 0.
            int.TryParse(value, out param);
        }

        private void ReadBool(string value, out bool param)
        {
            // When parsing fails, param becomes false.
            bool.TryParse(value, out param);
        }
    }
}
