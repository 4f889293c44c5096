using System;
using GalneTo.ADF.Core;

namespace AdfConsole
{
	/// <summary>
	/// AdfConsole.exe [id value] [mail-recipient]: lists the system parameters, changes one when
	/// given, and sends a mail to the recipient through the parameters' mail server.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			if (args.Length >= 2)
			{
				SystemParameter parameter = SystemParameter.GetObject(int.Parse(args[0]));
				parameter.Value = args[1];
				parameter.Save();
			}
			foreach (SystemParameter parameter in SystemParameters.GetList())
				Console.WriteLine(parameter.SystemParameterID + "\t" + parameter.Name + " = " + parameter.Value);
			if (args.Length == 1 || args.Length == 3)
			{
				Email.Send("GalneTo ADF", "A mail from the ADF console example.", args[args.Length - 1]);
				Console.WriteLine("mail sent to " + args[args.Length - 1]);
			}
		}
	}
}
