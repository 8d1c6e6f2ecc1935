/*
 * Wraps four entry points of the native dllTpvpcLatente library: initialise with merchant and port
 * settings, run the PAGO or DEVOLUCION operation, and stop. The constructor stores every operation
 * value in a property, and each wrapper passes the relevant ones to its native call. A return of 0
 * becomes true; any other code, or a thrown exception, becomes false plus a text code. On success
 * the native side writes its result into the caller's StringBuilder.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MelvoLix.Classes
{
    public class TpvpcLatente
    {
        /// <summary>
        /// Declared without a CharSet, so strings are marshalled as ANSI. A missing DLL or entry
        /// point throws at the first call, and the wrappers catch that exception.
        /// </summary>
        [DllImport("dllTpvpcLatente.dll", EntryPoint = "fnDllIniTpvpcLatente")]
        public static extern int fnDllIniTpvpcLatente(String cComercio, String cTerminal, String cClaveFirma, String cConfPuerto, String cVersion);

        [DllImport("dllTpvpcLatente.dll", EntryPoint = "fnDllParaTpvpcLatente")]
        public static extern int fnDllParaTpvpcLatente();

        /// <summary>
        /// iTamMaxResp tells the callee how much it may write into cXMLResp, so it must not exceed
        /// that buffer's capacity.
        /// </summary>
        [DllImport("dllTpvpcLatente.dll", EntryPoint = "fnDllOperPinPad")]
        public static extern int fnDllOperPinPad(string cImporte, string cFactura, string cTipoOper, System.Text.StringBuilder cXMLResp, int iTamMaxResp);

        [DllImport("dllTpvpcLatente.dll", EntryPoint = "fnDllOperComContable")]
        public static extern int fnDllOperComContable(string cNumPedido, string cRTSOriginal, string cImporte, string cFactura, string cTipoOper, System.Text.StringBuilder cXMLResp, int iTamMaxResp);

        public bool DebugMode { get; set; }
        public String CComercio { get; set; }
        public String CTerminal { get; set; }
        public String CClaveFirma { get; set; }
        public String CConfPuerto { get; set; }
        public String CVersion { get; set; }
        public String CTipoOper { get; set; }
        public String CImporte { get; set; }
        public String CFactura { get; set; }
        public String CNumPedido { get; set; }
        public String CRTSOriginal { get; set; }

        public TpvpcLatente(bool debugMode, string cComercio, string cTerminal, string cClaveFirma, string cConfPuerto, string cVersion, string cTipoOper, string cImporte, string cFactura, string cNumPedido, string cRTSOriginal)
        {
            DebugMode = debugMode;
            CComercio = cComercio;
            CTerminal = cTerminal;
            CClaveFirma = cClaveFirma;
            CConfPuerto = cConfPuerto;
            CVersion = cVersion;
            CTipoOper = cTipoOper;
            CImporte = cImporte;
            CFactura = cFactura;
            CNumPedido = cNumPedido;
            CRTSOriginal = cRTSOriginal;
        }

        /// <summary>
        /// On success response is cleared. Otherwise it gets ERROR_INITIALIZATION_ plus the native
        /// code, so a return of 3 gives ERROR_INITIALIZATION_3.
        /// </summary>
        public bool Inizializza(ref string response)
        {
            try
            {
                int ret = fnDllIniTpvpcLatente(CComercio, CTerminal, CClaveFirma, CConfPuerto, CVersion);
                if (ret == 0) {
                    response = "";
                    return true;
                }

                response = "ERROR_INITIALIZATION_" + ret.ToString();
                return false;
            }
            catch (Exception)
            {
                response = "ERROR_INITIALIZATION_EXCEPTION";
                return false;
            } 
        }

        /// <summary>
        /// Reports only success or failure and does not surface the native code or any exception.
        /// </summary>
        public bool Disconnetti()
        {
            try
            {
                int ret = fnDllParaTpvpcLatente();                
                if (ret == 0)
                    return true;
                
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same buffer rule as fnDllOperPinPad; the default 2048 matches the capacity
        /// Program allocates. Failure codes take the ERROR_PAYMENT_ prefix.
        /// </summary>
        public bool Pagamento(ref StringBuilder cXMLResp, ref string response, int iTamMaxResp = 2048)
        {
            try
            {
                int ret = fnDllOperPinPad(CImporte, CFactura, CTipoOper, cXMLResp, iTamMaxResp);
                if (ret == 0)
                {
                    response = "";
                    return true;
                }

                response = "ERROR_PAYMENT_" + ret.ToString();
                return false;
            }
            catch (Exception)
            {
                response = "ERROR_PAYMENT_EXCEPTION";
                return false;
            }
        }

        /// <summary>
        /// Works like Pagamento but also sends CNumPedido and CRTSOriginal, and failure codes take
        /// the ERROR_REVERSAL_ prefix.
        /// </summary>
        public bool Reso(ref StringBuilder cXMLResp, ref string response,int iTamMaxResp = 2048)
        {
            try
            {
                int ret = fnDllOperComContable(CNumPedido, CRTSOriginal, CImporte, CFactura, CTipoOper, cXMLResp, iTamMaxResp);
                if (ret == 0)
                {
                    response = "";
                    return true;
                }

                response = "ERROR_REVERSAL_" + ret.ToString();
                return false;
            }
            catch (Exception)
            {
                response = "ERROR_REVERSAL_EXCEPTION";
                return false;
            }
        }
    }
}
