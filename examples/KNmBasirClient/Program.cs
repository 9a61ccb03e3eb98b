// Hace la parte del cliente Delphi: KNmBasirClient HOST PUERTO USUARIO CLAVE FILA...
using System;
using System.Linq;
using System.Text;
using KNmBasirBD;

namespace KNmBasirClient
{
    static class Program
    {
        /// <summary>
        /// Arguments are host, port, user and password, followed by one row per remaining argument;
        /// with fewer than four arguments the indexing throws IndexOutOfRangeException.
        /// </summary>
        static int Main(string[] args)
        {
            KNmBasir lServidor = (KNmBasir)Activator.CreateInstance(typeof(KNmBasir));
            IKNmBasir lKactus = lServidor;
            Midas.IAppServer lAppServer = lServidor;

            lKactus.Set_Appserver(args[0], args[1]);
            object lDataOut;
            string lStError;
            // Login has to succeed before any provider call, and a nonzero code is printed with
            // its error text and becomes the exit code.
            int lRetval = lKactus.ProgramLogin(new object[] { args[2], args[3] }, out lDataOut, out lStError);
            Console.WriteLine("ProgramLogin: " + lRetval + " " + lStError);
            if (lRetval != 0)
                return lRetval;

            int lErrores, lRegistros;
            object lOwnerData = null, lParams = DBNull.Value;
            // All rows are sent as one newline-joined UTF-8 string, so the arguments "1;uno"
            // "2;dos" become "1;uno\n2;dos".
            string lStFilas = string.Join("\n", args.Skip(4));
            lAppServer.AS_ApplyUpdates("dspEjemplo", Encoding.UTF8.GetBytes(lStFilas), -1, out lErrores, ref lOwnerData);
            // A Count of -1 asks for every row, and the byte array that comes back is decoded as
            // UTF-8 below.
            object lDatos = lAppServer.AS_GetRecords("dspEjemplo", -1, out lRegistros, 0, null, ref lParams, ref lOwnerData);
            Console.WriteLine("AS_GetRecords: " + lRegistros);
            Console.WriteLine(Encoding.UTF8.GetString((byte[])lDatos));
            Console.WriteLine("BuscarFechaServidor: " + lKactus.BuscarFechaServidor());
            lServidor.Dispose();
            return 0;
        }
    }
}
