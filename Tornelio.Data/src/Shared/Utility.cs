/*
 * Static helpers for a Xamarin.Android app. HasConnectivity reads the shared AppContext, which
 * must be assigned first, while the other helpers take a Context argument.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Tornelio.Shared
{
	public static class Utility
	{
		/// <summary>
		/// While this is null, HasConnectivity always returns false.
		/// </summary>
		public static Context AppContext { get; set; }

		public static bool HasConnectivity()
		{
			if (AppContext != null)
			{
				if (AppContext.GetSystemService(Context.ConnectivityService) is ConnectivityManager cm && cm.ActiveNetworkInfo != null)
				{
					return cm.ActiveNetworkInfo.IsConnected;
				}
			}
			return false;
		}

		public static void ShowConnectivityAlert(Context ctx, string message)
		{
			Toast.MakeText(ctx, message, ToastLength.Long).Show();
		}

		public static void StartNetworkActivity()
		{
		}

		public static void EndNetworkActivity()
		{
		}

		public static void Log(string message)
		{
			// Only minutes and seconds are stamped, so 09:05:07 and 10:05:07 both log as [05:07].
			Android.Util.Log.Debug("Tornelio", $"[{DateTime.Now.Minute.ToString("00")}:{DateTime.Now.Second.ToString("00")}] {message}");
		}

		public static void Log(string message, params object[] args)
		{
			// The arguments go through string.Format, so any literal brace in the message must be
			// doubled.
			Utility.Log(string.Format(message, args));
		}

		/// <summary>
		/// Marshals an action to the UI thread
		/// </summary>
		public static void RunOnUIThread(Context ctx, Action action)
		{
			// Post queues the action on the main looper, so it runs later even when called from
			// the UI thread.
			new Handler(ctx.MainLooper).Post(() => action());
		}

		public static Color ColorFromResource(Context ctx, int resource)
		{
			return new Color(ctx.Resources.GetColor(resource));
		}

		public static string NormalizeForDevice(string input)
		{
			// FormD splits "é" into "e" plus a combining accent, and the loop drops the accent,
			// leaving "e".
			string normalized = input.Normalize(NormalizationForm.FormD);
			var sb = new StringBuilder();

			foreach (char c in normalized)
				if (char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
					sb.Append(c);

			return sb.ToString();
		}
	}
}
