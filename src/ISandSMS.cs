/*
 * Declares the dual COM interface for sending SMS, querying the account balance and checking
 * internet access. Each member has a fixed DispId so late-bound callers can invoke it by number.
 */
using System;
using System.Runtime.InteropServices;
namespace SendSMS
{
	[Guid("CBA85B94-9C11-43ab-84F6-30B90145FD3E"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISandSMS
	{
		[DispId(0)]
		bool SendMessage(string SendAPI,string UserID, string Password,string SenderID, string UserIDData, string PasswordIDData, string SenderIDData, string Phone, string MessageKey, string MobileNo, string Message, bool ShowMsg);
		[DispId(1)]
		void GetBalance(string BalanceAPI,string UserID, string Password, string UserIDData, string PasswordIDData);
		[DispId(2)]
		bool CheckInternetConnection();
	}
}
