/*
 * Takes the host, port, user and password from the command line, then connects and logs in. It
 * prints the server's date and, when a fifth argument is given, runs it as SQL and prints the
 * result code, error text and returned items.
 */
using System;
using KNmIsigoBD;

namespace Client
{
    /// <summary>
    /// Does the COM client's part: Client host port user password [SQL text].
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            KNmIsigo knmIsigo = new KNmIsigo();
            IKNmIsigo client = knmIsigo;
            client.Set_Appserver(args[0], args[1]);
            object p_data_out;
            string p_txtError;
            // A login result of 1 is a refusal: the error text is printed and the process exits
            // with code 1.
            if (client.ProgramLogin(new object[] { args[2], args[3] }, out p_data_out, out p_txtError) == 1)
            {
                Console.WriteLine(p_txtError);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + client.BuscarFechaServidor());
            if (args.Length > 4)
            {
                object pDataOUT;
                string pStError;
                int result = client.EjecutarSQL(new object[] { args[4] }, out pDataOUT, out pStError);
                Console.WriteLine("EjecutarSQL: " + result);
                Console.WriteLine("pStError: " + pStError);
                Console.WriteLine("pDataOUT: " + string.Join(", ", (object[])pDataOUT));
            }
            knmIsigo.Dispose();
            return 0;
        }
    }
}
