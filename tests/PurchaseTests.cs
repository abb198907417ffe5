/*
 * Tests the shop for a locked level, from the parental gate menu through GameIAP and the IAB/IAP
 * billing layer. The constructor builds the gate menu, and OpenShop marks the five free levels as
 * won and builds the "GAME" object with GameIAP on it. Buy taps the buy button, answers the gate
 * and waits until the engine log shows the IAP_PURCHASE message. Server is a local HTTP listener,
 * and UnityPurchasing flags steer the store's answers. Checks cover log lines, the darkness alpha,
 * ACCOUNT state, server requests and the loaded level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests : GameScene
{
	/// <summary>
	/// Root built by OpenShop; Part searches under it.
	/// </summary>
	GameObject shop;

	public PurchaseTests()
	{
		GameObject gate = RegisterMenu<MenuEnterCode>("MENU-ENTER-CODE");
		GameObject content = ObjBase.findWithNameDeep(gate, "CONTENT");
		Text(content, "txt-question");
		Text(content, "txt-enter");
		// Digit buttons 0 to 9 are named by their digit and spaced 60 apart from x = -270, so
		// AnswerGate can find each one by the character.
		for (int k = 0; k < 10; k++) Button(content, k.ToString(), -270 + 60 * k, 100);
		Button(content, "OK", -60, 200);
		Button(content, "BS", 60, 200);
		// The wrong-answer sound is 4410 samples at 44100 Hz, a tenth of a second.
		gate.GetComponent<MenuEnterCode>().audioWrong = AudioClip.Create("wrong", 4410, 1, 44100, false);
	}

	/// <summary>
	/// The purchase scene as ROOT loads it when the level after scene-2A, the last of the five free ones
	/// that the player has won, is locked.
	/// </summary>
	void OpenShop()
	{
		// Each of the five free levels gets 3 as its result.
		foreach (string id in new string[] { "scene-0A", "scene-1", "scene-1A", "scene-2", "scene-2A" }) ACCOUNT.AddResults(id, 3);
		SetStatic(typeof(Game), "closedPageId", "scene-2A");
		Game.SetCurrLevel(LEVELS.GetLevel("scene-2A"));
		shop = new GameObject("GAME");
		string[] buttons = { "button-iap", "button-restore", "button-ads", "button-close" };
		for (int i = 0; i < buttons.Length; i++) Button(shop, buttons[i], -300 + 200 * i, -320);
		Text(shop, "txt-cost");
		// GameIAP is added while the object is inactive, so interfaceOn is already false when
		// Unity runs its Awake on reactivation.
		shop.SetActive(false);
		shop.AddComponent<GameIAP>().interfaceOn = false;
		shop.SetActive(true);
		Engine.RunSeconds(1);
	}

	GameObject Part(string name) { return ObjBase.findWithNameDeep(shop, name); }

	static string TextOf(GameObject parent, string name) { return ObjBase.findWithNameDeep(parent, name).GetComponent<ObjectText>().TextRus; }

	/// <summary>Answers the open gate with its sum plus add: taps the digits and OK.</summary>
	static GameObject AnswerGate(int add)
	{
		GameObject gate = OpenedMenu("MENU-ENTER-CODE");
		// The question reads like "3+4 =": trailing spaces and '=' are trimmed and the rest is
		// split on '+'.
		string[] xy = TextOf(gate, "txt-question").TrimEnd(' ', '=').Split('+');
		// Each digit of the sum plus add is tapped, so add 0 answers correctly and add 1 gives a
		// wrong answer.
		foreach (char c in (int.Parse(xy[0]) + int.Parse(xy[1]) + add).ToString()) Tap(ObjBase.findWithNameDeep(gate, c.ToString()));
		Tap(ObjBase.findWithNameDeep(gate, "OK"));
		return gate;
	}

	/// <summary>The buy button, a right answer at the gate, and the run until GameIAP hears the result.</summary>
	void Buy()
	{
		Tap(Part("button-iap"));
		AnswerGate(0);
		Assert.True(RunUntil(() => Logged("CatchMessage: IAP_PURCHASE"), 10));
		Engine.RunSeconds(1);
	}

	static bool Logged(string text) { return Engine.log.Exists(l => l.Contains(text)); }

	/// <summary>
	/// A stand-in for the purchase server on a free port of 127.0.0.1: echo.php answers echo, and
	/// verification, which it cannot do, answers 403. It keeps each request's path and form.
	/// </summary>
	sealed class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly List<string> requests = new List<string>();

		public Server(string echo)
		{
			// Binding to port 0 takes a free port; it is read and released so HttpListener can use
			// it, and WWW is pointed there.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			WWW.port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			WWW.host = "127.0.0.1";
			listener.Prefixes.Add("http://127.0.0.1:" + WWW.port + "/");
			listener.Start();
			// A background thread does not keep the test process alive.
			new Thread(() => Serve(echo)) { IsBackground = true }.Start();
		}

		void Serve(string echo)
		{
			// The loop ends when Dispose closes the listener and GetContext throws, which the
			// catch swallows.
			try
			{
				while (true)
				{
					HttpListenerContext c = listener.GetContext();
					string path = c.Request.Url.AbsolutePath;
					// Locked because the test thread reads requests while this thread adds to it;
					// each entry is the path, a space, then the form body.
					lock (requests) requests.Add(path + " " + new StreamReader(c.Request.InputStream).ReadToEnd());
					c.Response.StatusCode = path == "/echo.php" ? 200 : 403;
					byte[] body = Encoding.ASCII.GetBytes(path == "/echo.php" ? echo : "refused");
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}
			catch (Exception) { }
		}

		public void Dispose()
		{
			// Puts WWW back on localhost and port -1 for tests that run without a server.
			listener.Close();
			WWW.host = "localhost";
			WWW.port = -1;
		}
	}

	[Fact]
	public void BuyPassesGateAndFailsWithNoServerLeavingAccountUnpaid()
	{
		OpenShop();
		Assert.True(IAB.IsReady());
		Buy();
		// With no server listening, the echo check fails first.
		Assert.True(Logged("FLURRY: IABFail server echo failed"));
		Assert.Equal(0, PUBLIC.DARKNESS.getAlpha());
		Assert.False(ACCOUNT.IsFull());
		Tap(Part("button-close"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "index", 5));
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData("0", false, "server echo failed")]
	[InlineData("1", false, "product is null")]
	[InlineData("1", true, "verification failed")]
	public void ServerAndStoreBranchesAllRefuseThePurchase(string echo, bool storePays, string failure)
	{
		using (Server server = new Server(echo))
		{
			OpenShop();
			if (storePays) UnityPurchasing.ApproveNextPurchase();
			Buy();
			Assert.True(Logged("FLURRY: IABFail " + failure));
			Assert.True(Logged("CatchMessage: IAP_PURCHASE_FAILED"));
			Assert.Equal(0, PUBLIC.DARKNESS.getAlpha());
			Assert.False(ACCOUNT.IsFull());
			// One request is the echo alone; when the store approves, a second request asks for
			// verification.
			Assert.Equal(storePays ? 2 : 1, server.requests.Count);
			Assert.Empty(Engine.exceptions);
			if (!storePays) return;
			Assert.Matches("^/verifyGooglePurchase.php r=.+&k=.+&s=.+$", server.requests[1]);

			// The next scene's ROOT starts billing again: the store's receipt is verified again, and refused.
			Application.LoadLevel("index");
			Engine.Frame();
			// Reinitialising ROOT starts billing again, which sends a third request.
			ObjBase.initROOT();
			Engine.Frame();
			Assert.Equal(3, server.requests.Count);
			Assert.False(ACCOUNT.IsFull());
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void CompletedPurchaseMessageMakesAccountFullAndOpensLockedLevel()
	{
		OpenShop();
		// Sending the completion message directly skips the gate and the server.
		ObjBase.SendMessageDown("IAP_PURCHASE_COMPLETE");
		Assert.True(RunUntil(() => Application.loadedLevelName == "scene-3", 5));
		Assert.True(ACCOUNT.IsFull());
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData("149,00 ₽", "149 руб")]
	[InlineData("$2.00", "$2")]
	[InlineData("$0.99", "$0.99")]
	public void ShopShowsStorePriceCorrected(string storePrice, string shown)
	{
		UnityPurchasing.storePrice = storePrice;
		OpenShop();
		// Prices are reshaped: "149,00 ₽" becomes "149 руб", "$2.00" drops its zero cents, and
		// "$0.99" stays as it is.
		Assert.Equal(shown, TextOf(shop, "txt-cost"));
	}

	[Fact]
	public void FailedStoreStartShowsListPriceAndBuyFailsAtOnce()
	{
		UnityPurchasing.initializationFailure = InitializationFailureReason.PurchasingUnavailable;
		using (Server server = new Server("1"))
		{
			OpenShop();
			Assert.False(IAB.IsReady());
			// When the store fails to start, the listed price "$0.99" is shown, and Buy never
			// sends an IABRequest.
			Assert.Equal("$0.99", TextOf(shop, "txt-cost"));
			Buy();
			Assert.False(Logged("IABRequest"));
			Assert.Equal(0, PUBLIC.DARKNESS.getAlpha());
			Assert.False(ACCOUNT.IsFull());
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void GateWantsTheSumAndAWrongOnePlaysSoundAndAsksAgain()
	{
		OpenShop();
		Tap(Part("button-iap"));
		GameObject gate = OpenedMenu("MENU-ENTER-CODE");
		string question = TextOf(gate, "txt-question");
		Tap(ObjBase.findWithNameDeep(gate, "7"));
		Tap(ObjBase.findWithNameDeep(gate, "BS"));
		// BS removes the digit just typed.
		Assert.DoesNotContain("7", TextOf(gate, "txt-enter"));
		// A wrong sum plays the sound, asks a new question and resets the entry to dashes.
		AnswerGate(1);
		Assert.True(gate.GetComponent<AudioSource>().isPlaying);
		Assert.NotEqual(question, TextOf(gate, "txt-question"));
		Assert.Matches("^-+$", TextOf(gate, "txt-enter"));
		Engine.RunSeconds(2);
		Assert.False(Logged("CheckServer"));
		AnswerGate(0);
		// Only a correct answer leads on to CheckServer.
		Assert.True(RunUntil(() => Logged("CheckServer"), 5));
	}

	[Fact]
	public void AdUnlocksNextAllowanceAndOpensNextLevelThenAdsButtonHides()
	{
		OpenShop();
		Assert.True(Part("button-ads").activeSelf);
		Tap(Part("button-ads"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "scene-3", 5));
		// Watching an ad raises the unlocked level count to 10 and opens scene-3, but the account
		// is still not full.
		Assert.Equal(10, ACCOUNT.GetLevelsUnlocked());
		Assert.False(ACCOUNT.IsFull());
		OpenShop();
		Assert.False(Part("button-ads").activeSelf);
		// With the ad button hidden, the buy button sits at x = 0.
		Assert.Equal(0, Part("button-iap").transform.position.x);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RestoreButtonIsHiddenAndRestoreReportsFailure()
	{
		OpenShop();
		Assert.False(Part("button-restore").activeSelf);
		// Restoring purchase IAB.ID0 here ends with IAP_PURCHASE_FAILED.
		IAP.RestorePurchase(IAB.ID0);
		Engine.RunSeconds(1);
		Assert.True(Logged("CatchMessage: IAP_PURCHASE_FAILED"));
		Assert.False(ACCOUNT.IsFull());
		Assert.Empty(Engine.exceptions);
	}
}
