/*
 * These tests run SendSMS.SendSMS against a Gateway on a free loopback port and check its return
 * values, the gateway's credits, the SMS lines the gateway prints, ErrorLog.txt and any message
 * boxes. The constructor points General.gblstrExecutableDir at a fresh temporary folder, so
 * ErrorLog.txt and SendSms.sys land there, and sends Console output into a buffer. Tests that call
 * the shorter overloads first write SendSms.sys with WriteSettings, and Boxes wraps calls that
 * open message boxes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using SmsGateway;
using SystemClass;
using Xunit;

public class SendSMSTests
{
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
	readonly StringWriter delivered = new StringWriter();
	readonly SendSMS.SendSMS sms = new SendSMS.SendSMS();
	readonly int port;
	readonly string api;

	public SendSMSTests()
	{
		// Binding port 0 makes the system pick a free port, and stopping at once lets Gateway bind
		// that same port.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		api = "http://127.0.0.1:" + port + "/";
		General.gblstrExecutableDir = dir;
		Console.SetOut(delivered);
	}

	string Log => File.ReadAllText(Path.Combine(dir, "ErrorLog.txt"));

	/// <summary>
	/// Writes ten lines: the send and balance addresses, the five query names the gateway reads,
	/// then the login "demo", the given password and the sender "DEMO".
	/// </summary>
	void WriteSettings(string password) => File.WriteAllLines(Path.Combine(dir, "SendSms.sys"), new[] { api + "send", api + "balance", "user", "pass", "from", "to", "text", "demo", password, "DEMO" });

	// Runs the call, closing each message box it shows; returns each box's "caption: text".
	static List<string> Boxes(Action call)
	{
		var boxes = new List<string>();
		// This is the Windows Forms timer, so its ticks run on the message loop that a shown
		// message box keeps running, and each box is closed while the call still blocks.
		var timer = new Timer { Interval = 100 };
		timer.Tick += (s, e) =>
		{
			foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
			{
				// box.Text is the caption, and the message text is read by reflection from the
				// non-public field msgbox_text.
				boxes.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
				box.Close();
			}
		};
		timer.Start();
		call();
		timer.Dispose();
		return boxes;
	}

	[Fact]
	public void SendMessageThroughNamedGatewayLogsReplyWithPasswordMasked()
	{
		var gateway = new Gateway(port);
		// The text holds '&' and '#', and the gateway prints it whole, so it arrived as a single
		// query value; the log shows the password as TestPwd and never as "secret".
		Assert.True(sms.SendMessage(api + "send", "user", "pass", "from", "demo", "secret", "DEMO", "to", "text", "9876543210", "Hi & bye #1", false));
		Assert.Equal(99, gateway.Credits);
		Assert.Contains("SMS from DEMO to 9876543210: Hi & bye #1", delivered.ToString());
		Assert.Contains("pass=TestPwd&from=DEMO&to=9876543210&text=Hi & bye #1\r\nSent to 9876543210, credits left: 99", Log);
		Assert.DoesNotContain("secret", Log);
	}

	[Fact]
	public void GetBalanceFromNamedGatewayShowsCredits()
	{
		new Gateway(port, Credits: 7);
		Assert.Equal(new[] { "Send SMS: Credits left: 7" }, Boxes(() => sms.GetBalance(api + "balance", "user", "pass", "demo", "secret")));
	}

	[Fact]
	public void SendMessageThroughConfiguredGatewayShowsReply()
	{
		var gateway = new Gateway(port);
		WriteSettings("secret");
		bool sent = false;
		Assert.Equal(new[] { "Send SMS: Sent to 9876543210, credits left: 99" }, Boxes(() => sent = sms.SendMessage("9876543210", "Hello & bye = 1 #2")));
		Assert.True(sent);
		Assert.Contains("SMS from DEMO to 9876543210: Hello & bye = 1 #2", delivered.ToString());
	}

	[Fact]
	public void GetBalanceFromConfiguredGatewayShowsCredits()
	{
		new Gateway(port, Credits: 5);
		WriteSettings("secret");
		Assert.Equal(new[] { "Send SMS: Credits left: 5" }, Boxes(() => sms.GetBalance()));
	}

	[Fact]
	public void CheckInternetConnectionTellsWhetherTheAddressAnswers()
	{
		General.gblstrCheckAddress = api;
		// With no listener the request gets no response, so this gives false; once the gateway
		// runs it answers 401 because no login is sent, and any response counts as true.
		Assert.False(sms.CheckInternetConnection());
		new Gateway(port);
		Assert.True(sms.CheckInternetConnection());
	}

	[Fact]
	public void RefusedLoginMakesSendMessageReturnFalseAndLogTheError()
	{
		var gateway = new Gateway(port);
		// A wrong password gets 401, and the credits stay at 100.
		Assert.False(sms.SendMessage(api + "send", "user", "pass", "from", "demo", "wrong", "DEMO", "to", "text", "9876543210", "Hello", false));
		Assert.Equal(100, gateway.Credits);
		Assert.Contains("pass=TestPwd&from=DEMO&to=9876543210&text=Hello\r\n", Log);
		Assert.Contains("(401) Unauthorized", Log);
		Assert.DoesNotContain("wrong", Log);
	}

	[Fact]
	public void RefusedConfiguredSendReturnsFalseAndShowsTheErrorWhenAsked()
	{
		new Gateway(port, Credits: 0);
		WriteSettings("secret");
		bool sent = true;
		// With no credits the gateway answers 402, and with the last argument set to true exactly
		// one box carries that error.
		Assert.Contains("(402) Payment Required", Boxes(() => sent = sms.SendMessage("9876543210", "Hello", false, true)).Single());
		Assert.False(sent);
		Assert.Contains("(402) Payment Required", Log);
	}

	[Fact]
	public void ConfiguredSendMessageWithoutSettingsSendsNothing()
	{
		// The fresh folder has no SendSms.sys: the call still returns true, and no log file is
		// written.
		Assert.True(sms.SendMessage("9876543210", "Hello", false));
		Assert.False(File.Exists(Path.Combine(dir, "ErrorLog.txt")));
	}

	[Fact]
	public void ConfiguredGetBalanceLetsRefusedRequestReachCaller()
	{
		new Gateway(port);
		WriteSettings("wrong");
		// The wrong password gets 401, and GetBalance lets the WebException reach the caller
		// instead of catching it.
		Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)Assert.Throws<WebException>(() => sms.GetBalance()).Response).StatusCode);
	}
}
