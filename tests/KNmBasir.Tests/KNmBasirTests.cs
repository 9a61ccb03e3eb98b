/*
 * Runs KNmBasir against the server stub hosted in this process over net.tcp, so every call goes
 * through WCF. xUnit builds a new instance per test, so each test opens its own host on a fresh
 * loopback port and closes it in Dispose. The server's provider rows, Empresas and Salidas are
 * static, so they outlive host restarts and are shared between tests. Server faults are expected
 * to reach the caller as COMException with the server's text.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmBasirBD;
using Xunit;
using Servidor = KNmBasirServer.KNmBasirServer;

public class KNmBasirTests : IDisposable
{
    readonly int gPuerto;
    ServiceHost gHost;
    object gOwnerData = null;

    /// <summary>
    /// A listener bound to port 0 gets a free port from the OS and is stopped so the host can take
    /// that port, which ReiniciaHost then reuses.
    /// </summary>
    public KNmBasirTests()
    {
        TcpListener lLibre = new TcpListener(IPAddress.Loopback, 0);
        lLibre.Start();
        gPuerto = ((IPEndPoint)lLibre.LocalEndpoint).Port;
        lLibre.Stop();
        gHost = Servidor.Abrir(gPuerto);
    }

    public void Dispose()
    {
        gHost.Close();
    }

    /// <summary>
    /// Closing the host ends every server session while KNmBasir objects keep their channel, and a
    /// new server instance has no user until ProgramLogin runs on it.
    /// </summary>
    void ReiniciaHost()
    {
        gHost.Close();
        gHost = Servidor.Abrir(gPuerto);
    }

    // Como el cliente Delphi: crea el objeto COM, fija el servidor e inicia sesión.
    KNmBasir Conecta(string pStUsuario, string pStClave, out int pRetval, out object pDataOUT, out string pStError)
    {
        KNmBasir lServidor = (KNmBasir)Activator.CreateInstance(typeof(KNmBasir));
        ((IKNmBasir)lServidor).Set_Appserver("localhost", gPuerto.ToString());
        pRetval = ((IKNmBasir)lServidor).ProgramLogin(new object[] { pStUsuario, pStClave }, out pDataOUT, out pStError);
        return lServidor;
    }

    /// <summary>
    /// Only a nonempty password passes the server's check, so "clave" logs in, and a failed login
    /// fails the test here.
    /// </summary>
    KNmBasir Conecta(string pStUsuario)
    {
        int lRetval;
        object lDataOUT;
        string lStError;
        KNmBasir lServidor = Conecta(pStUsuario, "clave", out lRetval, out lDataOUT, out lStError);
        Assert.Equal(0, lRetval);
        return lServidor;
    }

    string Registros(Midas.IAppServer pAppServer, string pStProveedor, int pCount, out int pRecsOut, object pParams = null)
    {
        // Whether DBNull.Value or a string is sent, Params is expected to come back as an empty
        // string.
        object lParams = pParams ?? DBNull.Value;
        object lDatos = pAppServer.AS_GetRecords(pStProveedor, pCount, out pRecsOut, 0, null, ref lParams, ref gOwnerData);
        Assert.Equal("", lParams);
        return Encoding.UTF8.GetString((byte[])lDatos);
    }

    void Agrega(Midas.IAppServer pAppServer, string pStProveedor, string pStFilas)
    {
        int lErrores;
        Assert.Equal(DBNull.Value, pAppServer.AS_ApplyUpdates(pStProveedor, Encoding.UTF8.GetBytes(pStFilas), -1, out lErrores, ref gOwnerData));
        Assert.Equal(0, lErrores);
    }

    [Fact]
    public void ProgramLogin_DevuelveElUsuarioORechazaLaClaveVacia()
    {
        int lRetval;
        object lDataOUT;
        string lStError;
        Conecta("ana", "clave", out lRetval, out lDataOUT, out lStError);
        Assert.Equal(0, lRetval);
        Assert.Equal(new object[] { "ana" }, (object[])lDataOUT);

        Conecta("ana", "", out lRetval, out lDataOUT, out lStError);
        Assert.Equal(1, lRetval);
        Assert.Equal("Usuario o clave no válidos", lStError);
    }

    [Fact]
    public void ApplyUpdatesYGetRecords_GuardanYLeenLasFilas()
    {
        Midas.IAppServer lAppServer = Conecta("ana");
        int lRecsOut;
        Agrega(lAppServer, "dspFilas", "1;uno\n2;dos\n3;tres");
        // Count -1 returns all three rows and Count 2 takes the first two, while the stub ignores
        // the CODIGO=1 params and does no filtering.
        Assert.Equal("1;uno\n2;dos\n3;tres", Registros(lAppServer, "dspFilas", -1, out lRecsOut));
        Assert.Equal(3, lRecsOut);
        Assert.Equal("1;uno\n2;dos", Registros(lAppServer, "dspFilas", 2, out lRecsOut, "CODIGO=1"));
        Assert.Equal(2, lRecsOut);
    }

    [Fact]
    public void OtrasLlamadasDelProveedor()
    {
        Midas.IAppServer lAppServer = Conecta("ana");
        Agrega(lAppServer, "dspOtras", "1;uno");
        Assert.Contains("dspOtras", ((string)lAppServer.AS_GetProviderNames()).Split('\n'));

        object lParams = "CODIGO=7";
        lAppServer.AS_Execute("dspOtras", "update", ref lParams, ref gOwnerData);
        Assert.Equal("CODIGO=7", lAppServer.AS_GetParams("dspOtras", ref gOwnerData));

        byte[] lFila = Encoding.UTF8.GetBytes("1;uno");
        // RowRequest gives back the same bytes when the row's first line is one of the provider's
        // rows.
        Assert.Equal(lFila, lAppServer.AS_RowRequest("dspOtras", lFila, 0, ref gOwnerData));
        Assert.Equal("", lAppServer.AS_DataRequest("dspOtras", DBNull.Value));
    }

    [Fact]
    public void ServiciosKactus()
    {
        IKNmBasir lKactus = Conecta("luis");
        Assert.InRange(lKactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

        object lDataOUT;
        string lStError;
        // The server returns the length of the array it receives, so 1 means DBNull arrived as a
        // one-element array, which is echoed back as [""].
        Assert.Equal(1, lKactus.Generic(DBNull.Value, out lDataOUT));
        Assert.Equal(new object[] { "" }, (object[])lDataOUT);

        Assert.Equal(0, lKactus.EjecutarSQL(new object[] { "select 1" }, out lDataOUT, out lStError));
        Assert.Equal(new object[] { "select 1", "luis" }, (object[])lDataOUT);

        // Each name gets ".exe " and the params appended, so NMPROG with -e gives "NMPROG.exe -e".
        lKactus.BuscarPathProgramaArreglo(new object[] { "NMPROG", "NMRMT" }, "-e", "A", "luis", out lDataOUT);
        Assert.Equal(new object[] { "NMPROG.exe -e", "NMRMT.exe -e" }, (object[])lDataOUT);

        Assert.Equal(2, lKactus.GenerarRMT(new object[] { "rmt", "2026" }));

        lKactus.AsignaEmpresa(new object[] { "EMP01" });
        // The static dictionaries are read directly because the host runs in this process, and
        // they are keyed by the session's user.
        Assert.Equal("EMP01", Servidor.Empresas["luis"]);
        lKactus.ActualizarSalidas("NMPROG");
        Assert.Contains("luis NMPROG", Servidor.Salidas);
    }

    [Fact]
    public void ConexionCaida_VuelveAIniciarSesionYReintenta()
    {
        KNmBasir lServidor = Conecta("rita");
        Agrega(lServidor, "dspReconexion", "1;uno");

        // The old session is gone after the restart, but the rows survive in the static store, so
        // the read is expected to succeed.
        ReiniciaHost();
        int lRecsOut;
        Assert.Equal("1;uno", Registros(lServidor, "dspReconexion", -1, out lRecsOut));

        ReiniciaHost();
        object lDataOUT;
        string lStError;
        Assert.Equal(0, lServidor.EjecutarSQL(new object[] { "select 2" }, out lDataOUT, out lStError));
        // "rita" in the output shows the new server instance has a logged-in user; otherwise
        // Registra would throw.
        Assert.Equal(new object[] { "select 2", "rita" }, (object[])lDataOUT);

        ReiniciaHost();
        COMException lError = Assert.Throws<COMException>(() => lServidor.GenerarRMT(new object[] { "rmt" }));
        Assert.Contains("El tiempo de inactividad ha sido superado", lError.Message);
    }

    [Fact]
    public void Dispose_CierraLaConexion()
    {
        KNmBasir lServidor = Conecta("ana");
        lServidor.Dispose();
        Assert.Throws<COMException>(() => lServidor.BuscarFechaServidor());
    }

    [Fact]
    public void FallaDelServidor_LlegaComoCOMException()
    {
        int lRecsOut;
        Assert.Equal("Proveedor no encontrado: dspNoExiste",
            Assert.Throws<COMException>(() => Registros(Conecta("ana"), "dspNoExiste", -1, out lRecsOut)).Message);

        int lRetval;
        object lDataOUT;
        string lStError;
        KNmBasir lSinSesion = Conecta("ana", "", out lRetval, out lDataOUT, out lStError);
        // With an empty password the session has no user, so Registra throws on the first call.
        Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => lSinSesion.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void ReconexionConLoginRechazado_LanzaCOMExceptionConElTextoDelServidor()
    {
        int lRetval;
        object lDataOUT;
        string lStError;
        KNmBasir lServidor = Conecta("ana", "", out lRetval, out lDataOUT, out lStError);
        ReiniciaHost();
        int lRecsOut;
        // The rejected login's error text is expected here, not a provider error.
        Assert.Equal("Usuario o clave no válidos",
            Assert.Throws<COMException>(() => Registros(lServidor, "dspReconexion", -1, out lRecsOut)).Message);
    }
}
