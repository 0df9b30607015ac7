// Does a COM caller's part: Example send MOBILE TEXT | balance | check
using System;

class Example
{
	static void Main(string[] args)
	{
		var sms = new SendSMS.SendSMS();
		if (args[0] == "send")
			Console.WriteLine(sms.SendMessage(args[1], args[2]));
		else if (args[0] == "balance")
			sms.GetBalance();
		else if (args[0] == "check")
			Console.WriteLine(sms.CheckInternetConnection());
	}
}
