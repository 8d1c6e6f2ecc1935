/*
 * Stand-in for Redsys' dllTpvpcLatente.dll (TPV-PC pin pad): the four functions that TpvpcLatente
 * calls, answering from their input. It talks to no device and no payment server.
 * Each function returns 0 when the operation is processed, else one of the error codes below.
 */
#include <stdio.h>
#include <sys/time.h>

#define ERR_MISSING_PARAMETER 1
#define ERR_NOT_STARTED       2
#define ERR_INVALID_AMOUNT    3
#define ERR_RESPONSE_TOO_LONG 4

static int started = 0;

static int isEmpty(const char *s)
{
    return s == NULL || *s == '\0';
}

/* Digits with an optional '.' followed by one or two decimals: 1.23, 33.05, 0.01. */
static int isAmount(const char *s)
{
    const char *p = s;
    if (isEmpty(s))
        return 0;
    while (*p >= '0' && *p <= '9')
        p++;
    if (p == s)
        return 0;
    if (*p == '.') {
        const char *decimals = ++p;
        while (*p >= '0' && *p <= '9')
            p++;
        if (p == decimals || p - decimals > 2)
            return 0;
    }
    return *p == '\0';
}

static int answer(const char *cTipoOper, const char *cImporte, const char *cFactura, const char *pedido,
                  const char *identificadorRTS, char *cXMLResp, int iTamMaxResp)
{
    int length;
    if (!started)
        return ERR_NOT_STARTED;
    if (!isAmount(cImporte))
        return ERR_INVALID_AMOUNT;
    if (iTamMaxResp <= 0)
        return ERR_RESPONSE_TOO_LONG;
    length = snprintf(cXMLResp, (size_t)iTamMaxResp,
                      "<operacion><tipoOperacion>%s</tipoOperacion><importe>%s</importe><factura>%s</factura>"
                      "<pedido>%s</pedido><identificadorRTS>%s</identificadorRTS></operacion>",
                      cTipoOper, cImporte, cFactura, pedido, identificadorRTS);
    if (length < 0 || length >= iTamMaxResp) {
        cXMLResp[0] = '\0';
        return ERR_RESPONSE_TOO_LONG;
    }
    return 0;
}

int fnDllIniTpvpcLatente(const char *cComercio, const char *cTerminal, const char *cClaveFirma,
                         const char *cConfPuerto, const char *cVersion)
{
    if (isEmpty(cComercio) || isEmpty(cTerminal) || isEmpty(cClaveFirma) || isEmpty(cConfPuerto) || isEmpty(cVersion))
        return ERR_MISSING_PARAMETER;
    started = 1;
    return 0;
}

int fnDllParaTpvpcLatente(void)
{
    if (!started)
        return ERR_NOT_STARTED;
    started = 0;
    return 0;
}

int fnDllOperPinPad(const char *cImporte, const char *cFactura, const char *cTipoOper, char *cXMLResp, int iTamMaxResp)
{
    /* Each payment gets its own pedido and identificadorRTS, from the microsecond clock. */
    static unsigned long long last = 0;
    char pedido[16], identificadorRTS[32];
    struct timeval now;
    unsigned long long operation;
    gettimeofday(&now, NULL);
    operation = (unsigned long long)now.tv_sec * 1000000ULL + (unsigned long long)now.tv_usec;
    if (operation <= last)
        operation = last + 1;
    last = operation;
    snprintf(pedido, sizeof pedido, "%012llu", operation % 1000000000000ULL);
    snprintf(identificadorRTS, sizeof identificadorRTS, "RTS%020llu", operation);
    return answer(cTipoOper, cImporte, cFactura, pedido, identificadorRTS, cXMLResp, iTamMaxResp);
}

int fnDllOperComContable(const char *cNumPedido, const char *cRTSOriginal, const char *cImporte, const char *cFactura,
                         const char *cTipoOper, char *cXMLResp, int iTamMaxResp)
{
    return answer(cTipoOper, cImporte, cFactura, cNumPedido, cRTSOriginal, cXMLResp, iTamMaxResp);
}
