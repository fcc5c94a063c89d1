/*
 * Prints the protocol for the gas type and version given as the two arguments, then every command,
 * a line a row with the values separated by tabs.
 */
using System;
using System.Data;
using MacRegister;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            MacRegisterProtocol protocol = new MacRegisterProtocol();
            foreach (DataRow row in protocol.GetProtocol(int.Parse(args[0]), args[1]).Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
            foreach (DataRow row in protocol.GetCommandos().Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
        }
    }
}
