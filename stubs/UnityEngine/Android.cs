// Stand-in for the phone's Android side, which src/ reaches through the activity of
// com.unity3d.player.UnityPlayer. Pay answers unpaid: it grants nothing. Only a test's own call to
// CompletePaymentsTo makes it complete payments, as the phone would by sending GetItem.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class AndroidJavaObject : IDisposable {
		static string paymentReceiver;
		/// <summary>The device's sound setting, which CheckMusicEnable reports.</summary>
		public static bool deviceSoundOn = true;
		/// <summary>Each call made, as the method name followed by its arguments.</summary>
		public static readonly List<string> calls = new List<string>();

		public AndroidJavaObject(string className) {
		}

		/// <summary>For tests: payments complete from now on, and the object of this name receives GetItem(id); null makes them unpaid again.</summary>
		public static void CompletePaymentsTo(string objectName) {
			paymentReceiver = objectName;
		}

		public T GetStatic<T>(string fieldName) {
			return (T)(object)new AndroidJavaObject(fieldName);
		}

		public void Call(string methodName, params object[] args) {
			calls.Add(methodName + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
			if (methodName == "Pay") {
				if (paymentReceiver == null) Console.WriteLine("payment {0} was not completed", args[0]);
				else GameObject.Find(paymentReceiver).SendMessage("GetItem", args[0]);
			} else if (methodName == "CheckMusicEnable") {
				GameObject.Find("GameAudioManager").SendMessage("MusicControl", deviceSoundOn ? "true" : "false");
			}
		}

		public void Dispose() {
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}
}
