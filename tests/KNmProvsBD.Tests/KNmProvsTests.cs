/*
 * Exercises KNmProvs against a ProviderService host in the same process. The tests check that each
 * call reaches the server and that results come back converted: null comes back as DBNull.Value,
 * DBNull.Value data as an array holding one empty string, and faults or non-array data as
 * COMException. They also check how the client behaves after the host restarts. Reiniciar reopens
 * the host on the same port, so prov keeps its setting. The host keeps records in static
 * dictionaries, so they survive restarts and are shared by every test in the process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmProvsBD;
using ProviderServer;
using Xunit;

// Each test starts the stand-in application server in-process on its own free loopback port and
// uses KNmProvs as the desktop client does.
public class KNmProvsTests : IDisposable
{
    readonly int puerto;
    ServiceHost host;
    readonly KNmProvs prov = new KNmProvs();
    object datos;
    string error;
    object owner;
    int n;

    public KNmProvsTests()
    {
        // Port 0 lets the system pick a free loopback port, which is read and then released so the
        // host can bind it.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        host = ProviderService.Iniciar(puerto);
        prov.Set_Appserver("localhost", puerto.ToString());
    }

    public void Dispose()
    {
        host.Abort();
    }

    /// <summary>
    /// Takes object rather than object[] so that a test can pass login data that is not an array.
    /// </summary>
    int Login(object usuario)
    {
        return prov.ProgramLogin(usuario, out datos, out error);
    }

    void Reiniciar()
    {
        // The new host starts with no sessions, so the server no longer holds the login, while its
        // static record store survives.
        host.Abort();
        host = ProviderService.Iniciar(puerto);
    }

    object[] Registros(string proveedor)
    {
        object parametros = DBNull.Value;
        object[] registros = (object[])prov.AS_GetRecords(proveedor, -1, out n, 0, null, ref parametros, ref owner);
        // KNmProvs hands Params back as an empty string, although DBNull.Value was sent.
        Assert.Equal("", parametros);
        return registros;
    }

    [Fact]
    public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
    {
        Assert.Equal(0, Login(new object[] { "ana" }));
        Assert.Equal(new object[] { "ana" }, datos);
        Assert.Equal(1, Login(new object[] { "" }));
        Assert.Equal("Debe ingresar el usuario", error);
    }

    [Fact]
    public void Proveedor_AplicaYLeeSusRegistros()
    {
        Login(new object[] { "ana" });
        Assert.Equal(DBNull.Value, prov.AS_ApplyUpdates("Clientes", "uno", 0, out n, ref owner));
        prov.AS_ApplyUpdates("Clientes", "dos", 0, out n, ref owner);
        // Records come back in the order they were applied, n then holds the count set by
        // AS_GetRecords, and AS_RowRequest takes a zero-based index.
        Assert.Equal(new object[] { "uno", "dos" }, Registros("Clientes"));
        Assert.Equal(2, n);
        Assert.Equal("dos", prov.AS_RowRequest("Clientes", 1, 0, ref owner));
        // Contains rather than Equal, because the static store can also hold providers added by
        // other tests.
        Assert.Contains("Clientes", ((string)prov.AS_GetProviderNames()).Split(';'));
    }

    [Fact]
    public void AS_Execute_GuardaLosParametros()
    {
        Login(new object[] { "ana" });
        object parametros = new object[] { "a", 7 };
        prov.AS_Execute("Pedidos", "update", ref parametros, ref owner);
        Assert.Equal(new object[] { "a", 7 }, prov.AS_GetParams("Pedidos", ref owner));
    }

    [Fact]
    public void AS_DataRequestYGeneric_DevuelvenElArregloYMandanDBNullComoVacio()
    {
        Login(new object[] { "ana" });
        Assert.Equal(new object[] { "x", 1 }, prov.AS_DataRequest("Pedidos", new object[] { "x", 1 }));
        // DBNull.Value sent as data arrives as an array holding one empty string, so Generic below
        // reports length 1 for it.
        Assert.Equal(new object[] { "" }, prov.AS_DataRequest("Pedidos", DBNull.Value));
        Assert.Equal(2, prov.Generic(new object[] { "a", "b" }, out datos));
        Assert.Equal(new object[] { "a", "b" }, datos);
        Assert.Equal(1, prov.Generic(DBNull.Value, out datos));
        Assert.Equal(new object[] { "" }, datos);
    }

    [Fact]
    public void LlamadasDelPrograma_LleganAlServidor()
    {
        Login(new object[] { "ana" });
        Assert.True(Math.Abs((prov.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        TextWriter consola = Console.Out;
        StringWriter salida = new StringWriter();
        // The server runs in this process and ActualizarSalidas writes to the console, so output
        // is captured and the original writer is restored even on failure.
        Console.SetOut(salida);
        try { prov.ActualizarSalidas("PRG01"); }
        finally { Console.SetOut(consola); }
        Assert.Contains("PRG01", salida.ToString());
        // AsignaEmpresa must come first: paths are built as company, slash, program code, so A
        // gives EMP1/A.
        prov.AsignaEmpresa(new object[] { "EMP1" });
        prov.BuscarPathProgramaArreglo(new object[] { "A", "B" }, "", "", "ana", out datos);
        Assert.Equal(new object[] { "EMP1/A", "EMP1/B" }, datos);
        Assert.Equal(3, prov.GenerarRMT(new object[] { 1, 2, 3 }));
        Assert.Equal(0, prov.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
        Assert.Equal(new object[] { "select 1" }, datos);
        Assert.Equal(1, prov.EjecutarSQL(new object[] { "" }, out datos, out error));
        Assert.Equal("Debe ingresar la sentencia", error);
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
        Login(new object[] { "ana" });
        prov.Dispose();
        Assert.Throws<COMException>(() => prov.BuscarFechaServidor());
    }

    [Fact]
    public void FallaDelServicio_LlegaComoCOMExceptionConSuMensaje()
    {
        object parametros = "";
        // No login has been made yet, so the server's session check faults, and its text becomes
        // the COMException message.
        Assert.StartsWith("Sesión no iniciada", Assert.Throws<COMException>(() => prov.AS_Execute("P", "x", ref parametros, ref owner)).Message);
        Login(new object[] { "ana" });
        Assert.Equal("Debe ingresar el comando", Assert.Throws<COMException>(() => prov.AS_Execute("P", "", ref parametros, ref owner)).Message);
    }

    [Fact]
    public void DatosQueNoSonArreglo_DanCOMException()
    {
        // Login data that is not an object array fails with COMException.
        Assert.Throws<COMException>(() => Login("ana"));
        Login(new object[] { "ana" });
        Assert.Throws<COMException>(() => prov.EjecutarSQL("select 1", out datos, out error));
    }

    [Fact]
    public void Reinicio_LasLlamadasQueReconectanVuelvenAIngresar()
    {
        Login(new object[] { "ana" });
        Reiniciar();
        // Mono reports the lost connection as a timeout, after which no update or statement is resent.
        Assert.Throws<COMException>(() => prov.AS_ApplyUpdates("Ventas", "uno", 0, out n, ref owner));
        // The retry succeeds, and after the next restart Registros finds a single uno, so the
        // failed call stored nothing.
        Assert.Equal(DBNull.Value, prov.AS_ApplyUpdates("Ventas", "uno", 0, out n, ref owner));
        Reiniciar();
        Assert.Equal(new object[] { "uno" }, Registros("Ventas"));
        Reiniciar();
        // EjecutarSQL follows the same pattern: the first call after a restart fails, and the
        // second returns 0, which the server's session check allows only after a new login.
        Assert.Throws<COMException>(() => prov.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
        Assert.Equal(0, prov.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
    }

    [Fact]
    public void Reinicio_LasLlamadasQueNoReconectanDanCOMException()
    {
        Login(new object[] { "ana" });
        Reiniciar();
        object parametros = "";
        Assert.Throws<COMException>(() => prov.AS_Execute("P", "x", ref parametros, ref owner));
        Assert.Throws<COMException>(() => prov.Generic(new object[] { "a" }, out datos));
    }

    [Fact]
    public void Reinicio_ConElLoginRechazadoDaCOMExceptionConSuError()
    {
        Login(new object[] { "ana" });
        Login(new object[] { "" });
        Reiniciar();
        // The last login sent was the rejected empty user, so the login after the restart fails,
        // and its error text becomes the COMException message.
        Assert.Equal("Debe ingresar el usuario", Assert.Throws<COMException>(() => Registros("Ventas")).Message);
    }
}
