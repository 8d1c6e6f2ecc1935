/*
 * Holds the parsed options and the native-terminal wrapper as process-wide static state. Load_Args
 * must run first: it parses the command line into optionArgs and checks the required values.
 * Init_TpvpcLatente then copies those values into a new tpvpcLatente, so calling it before
 * Load_Args would dereference a null optionArgs.
 */
using System;

namespace MelvoLix.Classes
{
    public static class Functions
    {
        public static OptionArgs optionArgs;
        public static TpvpcLatente tpvpcLatente;


        /// <summary>
        /// Returns "OK" or the code for the first missing option found. For example, cTipoOper=PAGO
        /// with no cTerminal gives ERROR_MISSING_cTerminal. Any cTipoOper other than PAGO or
        /// DEVOLUCION passes with no further checks.
        /// </summary>
        public static string Load_Args(string[] args)
        {
            string _res = "OK";
            optionArgs = new OptionArgs();
            optionArgs.Parse(args);

            if (String.IsNullOrEmpty(optionArgs.cTipoOper))
                _res = "ERROR_MISSING_cTipoOper";
            else 
            {
                if (optionArgs.cTipoOper == "PAGO" || optionArgs.cTipoOper == "DEVOLUCION")
                {
                    if (String.IsNullOrEmpty(optionArgs.cComercio))
                        _res = "ERROR_MISSING_cComercio";
                    else if (String.IsNullOrEmpty(optionArgs.cTerminal))
                        _res = "ERROR_MISSING_cTerminal";
                    else if (String.IsNullOrEmpty(optionArgs.cClaveFirma))
                        _res = "ERROR_MISSING_cClaveFirma";
                    else if (String.IsNullOrEmpty(optionArgs.cConfPuerto))
                        _res = "ERROR_MISSING_cConfPuerto";
                    else if (String.IsNullOrEmpty(optionArgs.cVersion))
                        _res = "ERROR_MISSING_cVersion";
                    else if (String.IsNullOrEmpty(optionArgs.cImporte))
                        _res = "ERROR_MISSING_cImporte";
                    else if (String.IsNullOrEmpty(optionArgs.cFactura))
                        _res = "ERROR_MISSING_cFactura";
                }

                // This runs after the shared checks, so for DEVOLUCION a missing cNumPedido or
                // cRTSOriginal replaces any code already in _res.
                if (optionArgs.cTipoOper == "DEVOLUCION")
                {
                    if (String.IsNullOrEmpty(optionArgs.cNumPedido))
                        _res = "ERROR_MISSING_cNumPedido";
                    else if (String.IsNullOrEmpty(optionArgs.cRTSOriginal))
                        _res = "ERROR_MISSING_cRTSOriginal";
                }
            }

            return _res;
        }

        public static void Init_TpvpcLatente()
        {
            // Takes a snapshot of the option values by passing each getter's current string.
            tpvpcLatente = new TpvpcLatente(
                optionArgs.DebugMode,
                optionArgs.cComercio,
                optionArgs.cTerminal,
                optionArgs.cClaveFirma,
                optionArgs.cConfPuerto,
                optionArgs.cVersion,
                optionArgs.cTipoOper,
                optionArgs.cImporte,
                optionArgs.cFactura,
                optionArgs.cNumPedido,
                optionArgs.cRTSOriginal
            );
        }
    }
}
