using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace SystemClass
{
	public class General
	{
		/// <summary>
		/// The running program's folder, with no trailing separator.
		/// </summary>
		public static string gblstrExecutableDir = Application.StartupPath;
		/// <summary>
		/// The address that CheckInternetConnection asks.
		/// </summary>
		public static string gblstrCheckAddress = "http://www.google.com/";

		/// <summary>
		/// True when the check address answers, whatever its status.
		/// </summary>
		public static bool CheckInternetConnection()
		{
			try
			{
				WebRequest.Create(gblstrCheckAddress).GetResponse().Close();
				return true;
			}
			catch (WebException er)
			{
				return er.Response != null;
			}
		}
	}

	public class GlobalError
	{
		public static void Show(string Text, string Caption)
		{
			MessageBox.Show(Text, Caption);
		}

		/// <summary>
		/// Appends one line to ErrorLog.txt in the program's folder, and shows the text when ShowMsg is set.
		/// </summary>
		public static void ErrorHandling(int ErrorNo, Exception er, bool ShowMsg, string Text, string Caption)
		{
			File.AppendAllText(General.gblstrExecutableDir + @"\ErrorLog.txt", DateTime.Now + "\t" + ErrorNo + "\t" + Caption + "\t" + Text + (er == null ? "" : "\t" + er.Message) + Environment.NewLine);
			if (ShowMsg)
			{
				Show(Text, Caption);
			}
		}
	}
}
