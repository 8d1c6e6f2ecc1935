/*
 * Runs the built program as a separate mono process and checks its trimmed standard output. Run
 * builds the command line, and Payment and Refund add the fixed terminal options plus one
 * operation's options. The refund test pulls the order and RTS identifiers out of a real payment's
 * answer and sends them back. The log test leaves a file in the exe folder, so runs depend on that
 * shared folder.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace MelvoLix.Tests;

// Each test runs the built MelvoLix.exe under mono, as a point-of-sale does, and reads what it prints.
// One class, so that no two runs share the exe's folder at once.
public class MelvoLixTests
{
    // tests/bin/<Configuration>/net10.0/ -> src/bin/<Configuration>/net48/
    static readonly string ExeFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..",
        "src", "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name, "net48"));

    /// <summary>
    /// Sent first in every Payment and Refund run; with only these, the first option reported
    /// missing is cTipoOper.
    /// </summary>
    static readonly string[] Terminal =
    {
        "-cComercio=999008881", "-cTerminal=1", "-cClaveFirma=sq7HjrUOBfKmC576ILgskD5srU870gJ7",
        "-cConfPuerto=COM1", "-cVersion=1.0"
    };

    static string Run(params string[] args)
    {
        var start = new ProcessStartInfo("mono") { RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(ExeFolder, "MelvoLix.exe"));
        foreach (string arg in args)
            start.ArgumentList.Add(arg);
        // Output is read to the end before WaitForExit, so the child never blocks on a full pipe
        // while the test waits for it to exit.
        using var process = Process.Start(start)!;
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output.Trim();
    }

    static string Payment(string importe, params string[] more) =>
        Run([.. Terminal, "-cTipoOper=PAGO", "-cImporte=" + importe, "-cFactura=F-001", .. more]);

    static string Refund(string importe, string pedido, string rts) =>
        Run([.. Terminal, "-cTipoOper=DEVOLUCION", "-cImporte=" + importe, "-cFactura=F-001",
            "-cNumPedido=" + pedido, "-cRTSOriginal=" + rts]);

    [Fact]
    public void PaymentPrintsTheAnswerOfThePinPad()
    {
        string answer = Payment("12.34");

        Assert.Matches("^<operacion>.*</operacion>$", answer);
        Assert.Contains("<tipoOperacion>PAGO</tipoOperacion><importe>12.34</importe><factura>F-001</factura>", answer);
    }

    [Fact]
    public void RefundPrintsTheAnswerForTheOriginalPayment()
    {
        string payment = Payment("33.05");
        // The pedido and identificadorRTS of this payment are reused so that the refund names
        // exactly this payment.
        string pedido = Regex.Match(payment, "<pedido>(.*)</pedido>").Groups[1].Value;
        string rts = Regex.Match(payment, "<identificadorRTS>(.*)</identificadorRTS>").Groups[1].Value;

        string answer = Refund("33.05", pedido, rts);

        Assert.Contains("<tipoOperacion>DEVOLUCION</tipoOperacion><importe>33.05</importe>", answer);
        Assert.Contains($"<pedido>{pedido}</pedido><identificadorRTS>{rts}</identificadorRTS>", answer);
    }

    [Fact]
    public void MissingOptionIsNamed()
    {
        Assert.Equal("ERROR_MISSING_cTipoOper", Run(Terminal));
        Assert.Equal("ERROR_MISSING_cImporte", Run([.. Terminal, "-cTipoOper=PAGO", "-cFactura=F-001"]));
        Assert.Equal("ERROR_MISSING_cRTSOriginal", Run([.. Terminal, "-cTipoOper=DEVOLUCION", "-cImporte=1.00",
            "-cFactura=F-001", "-cNumPedido=000000000001"]));
    }

    [Fact]
    public void LogIsDeletedUnlessDebugMode()
    {
        string log = Path.Combine(ExeFolder, "logDllImplantado.txt");

        // A stale log is planted first, so the file's absence afterwards shows the run deleted it
        // rather than never writing it.
        File.WriteAllText(log, "previous operation");
        Payment("0.01", "-DebugMode");
        Assert.True(File.Exists(log));

        Payment("0.01");
        Assert.False(File.Exists(log));
    }

    [Fact]
    public void PinPadErrorsArePrintedWithTheirCode()
    {
        // A comma decimal such as "12,34" fails at the pin pad, and the pattern requires a nonzero
        // code without leading zeros.
        Assert.Matches("^ERROR_PAYMENT_[1-9][0-9]*$", Payment("12,34"));
        Assert.Matches("^ERROR_REVERSAL_[1-9][0-9]*$", Refund("12,34", "000000000001", "RTS1"));
        // CONSULTA without the terminal options fails during initialization, before any payment or
        // refund starts.
        Assert.Matches("^ERROR_INITIALIZATION_[1-9][0-9]*$", Run("-cTipoOper=CONSULTA"));
    }
}
