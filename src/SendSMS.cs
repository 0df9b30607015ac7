/*
 * Sends SMS messages and queries an account balance through HTTP GET requests. Query parameter
 * names and values come either from the caller (the COM interface members) or from a SendSms.sys
 * file in the executable's directory. The configured overloads call SetAPI first, which fills the
 * shared string fields, and then build the URL from those fields. Response bodies are either
 * displayed through SystemClass.GlobalError.Show or logged with code 100, and the password value
 * is replaced by TestPwd in the logged text.
 */
using System;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;

using SystemClass;


namespace SendSMS
{
  [Guid("4B72FC46-C543-4101-80DC-7777848d1357"), ClassInterface(ClassInterfaceType.AutoDual), ComSourceInterfaces(typeof(ISandSMS)), ProgId("SendSMS.SendSMS"), ComVisible(true)]
  public class SendSMS :  ISandSMS, IDisposable
  {
    /// <summary>
    /// userid, password, senderid, phone and message hold query parameter names; the *iddata fields
    /// hold values. All stay empty until SetAPI finds the file.
    /// </summary>
    string sendapi="",balanceapi="",useriddata="",passwordiddata="",senderiddata="",phone="",message="",userid="",password="",senderid="";

    #region IDisposable Support
    public void Dispose()
    {}
    #endregion


     
    /// <summary>
    /// Reads ten lines in a fixed order: send URL, balance URL, five parameter names, then the
    /// user, password and sender values. A missing file leaves the fields unchanged. A shorter file
    /// makes ReadLine return null, so ToString throws.
    /// </summary>
    private void SetAPI()
		{

			if (File.Exists(SystemClass.General.gblstrExecutableDir + @"\SendSms.sys"))
			{
				TextReader reader = new StreamReader(SystemClass.General.gblstrExecutableDir +  @"\SendSms.sys");
				sendapi=reader.ReadLine().ToString();
				balanceapi=reader.ReadLine().ToString();
				userid=reader.ReadLine().ToString();
				password=reader.ReadLine().ToString();
				senderid=reader.ReadLine().ToString();
				phone=reader.ReadLine().ToString();
				message=reader.ReadLine().ToString();
				useriddata=reader.ReadLine().ToString();
				passwordiddata=reader.ReadLine().ToString();
				senderiddata=reader.ReadLine().ToString();
				reader.Close(); 
			}	
		}
    #region ISandSMS Members

    /// <summary>
    /// The request URL is assembled as name=value pairs, so UserID "uid" with UserIDData "abc"
    /// starts the query with "?uid=abc&amp;". The method returns false only when an exception is
    /// caught.
    /// </summary>
    public bool SendMessage(string SendAPI,string UserID, string Password,string SenderID, string UserIDData, string PasswordIDData, string SenderIDData, string Phone, string MessageKey, string MobileNo, string Message, bool ShowMsg)
    {
      bool blnResponse=true;
      try
      {
				// Only the message text is URL-encoded; the other names and values go into the query
				// as given.
				string myUri = SendAPI + "?"+UserID+"=" + UserIDData+"&"+Password+"=" + PasswordIDData+"&"+SenderID+"=" + SenderIDData+"&"+Phone+"=" + MobileNo+"&"+MessageKey+"=" + WebUtility.UrlEncode(Message);
				HttpWebRequest req = (HttpWebRequest) WebRequest.Create(myUri);
				// The timeout is in milliseconds, so 200000 allows 200 seconds.
				req.Timeout=200000;
				HttpWebResponse resp = (HttpWebResponse) req.GetResponse();
				StreamReader sr = new StreamReader(resp.GetResponseStream());
				// When ShowMsg is false, the request is logged with the unencoded message and the
				// raw response body.
				if (ShowMsg)
				{
					SystemClass.GlobalError.Show(sr.ReadToEnd(),"Send SMS");
				}
				else
				{
					SystemClass.GlobalError.ErrorHandling(100,null,false,SendAPI + "?"+UserID+"=" + UserIDData+"&"+Password+"=TestPwd&"+SenderID+"=" + SenderIDData+"&"+Phone+"=" + MobileNo+"&"+MessageKey+"=" + Message+"\r\n"+sr.ReadToEnd(),"Send SMS");
				}
				resp.Close();

			}
			catch(Exception er)
			{
				// The logged text carries the same masked URL followed by the exception message in
				// place of the response.
				SystemClass.GlobalError.ErrorHandling(100,null,false,SendAPI + "?"+UserID+"=" + UserIDData+"&"+Password+"=TestPwd&"+SenderID+"=" + SenderIDData+"&"+Phone+"=" + MobileNo+"&"+MessageKey+"=" + Message+"\r\n"+er.Message,"Send SMS");
				blnResponse=false;
				return blnResponse;
			}

			return blnResponse;

		}

		/// <summary>
		/// The request sends only credentials, and either the response body or the exception
		/// message is shown to the user.
		/// </summary>
		public void GetBalance(string BalanceAPI,string UserID, string Password, string UserIDData, string PasswordIDData)
		{
			try
			{
				string myUri = BalanceAPI + "?"+UserID+"=" + UserIDData+"&"+Password+"=" + PasswordIDData;
				HttpWebRequest req = (HttpWebRequest) WebRequest.Create(myUri);          
				HttpWebResponse resp = (HttpWebResponse) req.GetResponse();
				StreamReader sr = new StreamReader(resp.GetResponseStream());
				SystemClass.GlobalError.Show(sr.ReadToEnd(),"Send SMS");
				resp.Close();
			}
			catch(Exception er)
			{
				SystemClass.GlobalError.Show(er.Message,"Send SMS");
			}

	 }

	 #endregion

	 #region Configured API

	 /// <summary>
	 /// If sendapi is empty after SetAPI, nothing is sent and the method still returns true.
	 /// </summary>
	 public bool SendMessage(string MobileNo, string Message,bool ShowMsg = true, bool ShowErrorMsg=false)
		{
			try
			{
				SetAPI();
				if(sendapi != "")
				{
					string myUri = sendapi + "?"+ userid + "=" + useriddata+"&"+password+"=" + passwordiddata+"&"+senderid+"=" + senderiddata + "&" + phone + "=" + MobileNo + "&" + message + "=" + WebUtility.UrlEncode(Message);
					HttpWebRequest req = (HttpWebRequest) WebRequest.Create(myUri);     
					req.Timeout=200000;
					HttpWebResponse resp = (HttpWebResponse) req.GetResponse();
					StreamReader sr = new StreamReader(resp.GetResponseStream());
					// Only 200 and 204 count as success. Any other status is logged with its
					// description, and ShowErrorMsg is passed through to the handler.
					if (resp.StatusCode == HttpStatusCode.OK || resp.StatusCode == HttpStatusCode.NoContent)
					{
						if (ShowMsg)
						{
							SystemClass.GlobalError.Show(sr.ReadToEnd(),"Send SMS");
						}
						else
						{
							// The logged URL replaces both the password value and the message text
							// with fixed words.
							SystemClass.GlobalError.ErrorHandling(100,null,false,sendapi + "?"+ userid + "=" + useriddata+"&"+password+"=TestPwd&"+senderid+"=" + senderiddata + "&" + phone + "=" + MobileNo + "&" + message + "= Test Message\r\n"+sr.ReadToEnd(),"Send SMS");
						}
					}
					else
					{
						SystemClass.GlobalError.ErrorHandling(100,null,ShowErrorMsg,sendapi + "?"+ userid + "=" + useriddata+"&"+password+"=TestPwd&"+senderid+"=" + senderiddata + "&" + phone + "=" + MobileNo + "&" + message + "= Test Message\r\n"+sr.ReadToEnd() + "\r\n" + resp.StatusDescription,"Send SMS");
					}
					resp.Close();
				}
				// True is returned even when the status branch above logged a failure.
				return true;
			}
			catch(Exception er)
			{
				SystemClass.GlobalError.ErrorHandling(100,null,ShowErrorMsg,sendapi + "?"+ userid + "=" + useriddata+"&"+password+"=TestPwd&"+senderid+"=" + senderiddata + "&" + phone + "=" + MobileNo + "&" + message + "= Test Message\r\n"+er.Message,"Send SMS");
				return false;
			}
		}

		/// <summary>
		/// There is no try block here, so exceptions from SetAPI or the request reach the caller.
		/// </summary>
		public void GetBalance()
		{
			SetAPI();
			string myUri = balanceapi + "?"+userid + "=" + useriddata+"&"+password+"=" + passwordiddata;
			HttpWebRequest req = (HttpWebRequest) WebRequest.Create(myUri);   
			HttpWebResponse resp = (HttpWebResponse) req.GetResponse();
			StreamReader sr = new StreamReader(resp.GetResponseStream());
			SystemClass.GlobalError.Show(sr.ReadToEnd(),"Send SMS");
			resp.Close();
		}
	
	 /// <summary>
	 /// Public Function for checking internet is working or not
	 /// </summary>
	 public bool CheckInternetConnection()
		{
			// The check is delegated to SystemClass.General.
			return SystemClass.General.CheckInternetConnection();
		}
	 #endregion

  }
}
