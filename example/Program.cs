using System;
using Agilent.TMFrameworkInternal.InstrumentIO;

// Opens the address given first (GPIB0::22::INSTR by default), sends each further argument as a
// line and prints what the instrument gives back.
string address = args.Length > 0 ? args[0] : "GPIB0::22::INSTR";
using (DirectIO io = new DirectIO(address))
{
	Console.WriteLine("Opened " + io.Address);
	for (int i = 1; i < args.Length; i++)
	{
		io.WriteLine(args[i]);
		Console.WriteLine(io.Read());
	}
}
