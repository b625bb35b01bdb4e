// Does the desktop host's part: there is no COM here, so it creates KNmRneno itself.
// Usage: Example.exe HOST PORT USER PROVIDER
using System;
using KNmRnenoBD;
using Midas;

class Example
{
    static void Main(string[] args)
    {
        // The using block disposes kn when Main leaves it, also when a call throws, as with too
        // few arguments.
        using (KNmRneno kn = new KNmRneno())
        {
            IKNmRneno rneno = kn;
            IAppServer appServer = kn;
            rneno.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // The user name from args[2] goes in as the only element of the login data array; a
            // nonzero result is only printed, so the later calls run either way.
            int login = rneno.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            // Concatenating an object[] would print its type name, so an array is joined with
            // commas first; a one-element {"ana"} prints as ana.
            Console.WriteLine("ProgramLogin: " + login + " " + (dataOut is object[] ? string.Join(",", (object[])dataOut) : dataOut) + " " + error);
            Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());
            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = null;
            object records = appServer.AS_GetRecords(args[3], -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " (" + recsOut + ")");
            Console.WriteLine("BuscarFechaServidor: " + rneno.BuscarFechaServidor());
        }
    }
}
