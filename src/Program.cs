/*
 * Runs one terminal operation from the command line and prints its outcome to the console. It
 * validates the arguments, builds the wrapper, and deletes the log file unless DebugMode is set.
 * It then stops the terminal, initialises it, runs PAGO or DEVOLUCION, and stops it again. Every
 * exit path uses code 0, so a caller must read the printed text: an error code, the response
 * buffer, or an exception message.
 */
using System;
using System.Windows.Forms;

namespace MelvoLix
{
    public static class Program
    {
        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main(string[] args) 
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                String _res = Classes.Functions.Load_Args(args);
                if (_res != "OK")
                {
                    Console.WriteLine(_res);
                    // Exits before any native call when validation fails.
                    Environment.Exit(0);
                }

                Classes.Functions.Init_TpvpcLatente();

                Elimina_File_Log();

                System.Text.StringBuilder cXMLResp = new System.Text.StringBuilder(2048);
                String response = "";
                string OutputValue = "";

                // The result is ignored, so a failing stop does not block initialisation.
                Classes.Functions.tpvpcLatente.Disconnetti();

                // If initialisation fails, OutputValue keeps the ERROR_INITIALIZATION_ code and
                // that is printed. With any other cTipoOper it stays empty and an empty line is
                // printed.
                if (Classes.Functions.tpvpcLatente.Inizializza(ref OutputValue))
                {
                    if (Classes.Functions.optionArgs.cTipoOper == "PAGO")
                    {
                        if (Classes.Functions.tpvpcLatente.Pagamento(ref cXMLResp, ref response, 2048))
                            OutputValue = cXMLResp.ToString();
                        else
                            OutputValue = response;
                    }
                    else if (Classes.Functions.optionArgs.cTipoOper == "DEVOLUCION")
                    {
                        if (Classes.Functions.tpvpcLatente.Reso(ref cXMLResp, ref response, 2048))
                            OutputValue = cXMLResp.ToString();
                        else
                            OutputValue = response;
                    }
                }

                Classes.Functions.tpvpcLatente.Disconnetti();

                Console.WriteLine(OutputValue);

                Environment.Exit(0);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Environment.Exit(0);
            }
        }

        private static void Elimina_File_Log()
        {
            try
            {
                // Deletes the file only when DebugMode was not given, and ignores any IO error.
                if (!Classes.Functions.optionArgs.DebugMode)
                {
                    string file_path = System.IO.Path.Combine(Application.StartupPath, "logDllImplantado.txt");
                    if (System.IO.File.Exists(file_path))
                        System.IO.File.Delete(file_path);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
