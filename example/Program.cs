// Does the desktop client's part: creates KNmProvs, points it at the application server, logs in
// and makes its data calls. Usage: Example.exe HOST PORT USER [RECORD...]
using System;
using System.Runtime.InteropServices;
using KNmProvsBD;

static class Program
{
    static int Main(string[] args)
    {
        // Created before the try so that the finally block can dispose it. Fewer than three
        // arguments raise IndexOutOfRangeException, which escapes the COMException handler.
        KNmProvs prov = new KNmProvs();
        try
        {
            prov.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // Code 1 means the login was rejected, with the reason in error; otherwise datos is an
            // object array whose first element is printed.
            int codigo = prov.ProgramLogin(new object[] { args[2] }, out datos, out error);
            if (codigo == 1)
            {
                Console.WriteLine("ProgramLogin: " + codigo + " " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + codigo + " " + ((object[])datos)[0]);
            Console.WriteLine("BuscarFechaServidor: " + prov.BuscarFechaServidor());

            int errores;
            object owner = null;
            // Each extra argument becomes one update to provider Ejemplo; the returned value and
            // the error count are ignored.
            for (int i = 3; i < args.Length; i++) prov.AS_ApplyUpdates("Ejemplo", args[i], 0, out errores, ref owner);
            int registros;
            object parametros = DBNull.Value;
            // Count -1 requests every record; registros receives how many came back.
            object[] datosProv = (object[])prov.AS_GetRecords("Ejemplo", -1, out registros, 0, "", ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + registros + " " + string.Join(", ", datosProv));
            Console.WriteLine("AS_GetProviderNames: " + prov.AS_GetProviderNames());
            return 0;
        }
        catch (COMException ex)
        {
            // Faults raised by the server arrive here as COMException carrying their message.
            Console.WriteLine(ex.Message);
            return 1;
        }
        finally
        {
            prov.Dispose();
        }
    }
}
