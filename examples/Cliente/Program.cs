using System;
using KBiRegruBD;

namespace Cliente
{
    /// <summary>
    /// Does the host program's part: creates KBiRegru, connects, logs in and makes a few calls.
    /// Arguments: host port user password.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            using (KBiRegru kbi = new KBiRegru())
            {
                kbi.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int code = kbi.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + code + " " + error);
                if (code != 0)
                {
                    return;
                }
                Console.WriteLine("Server date: " + kbi.BuscarFechaServidor());
                int errors;
                object owner = null, records = DBNull.Value;
                kbi.AS_ApplyUpdates("Clientes", "1;Ana", 0, out errors, ref owner);
                Console.WriteLine("Record: " + kbi.AS_GetRecords("Clientes", -1, out errors, 0, null, ref records, ref owner));
            }
        }
    }
}
