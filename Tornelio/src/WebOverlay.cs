/*
 * Shows a URL in a WebView inside a dialog styled by terms_dialog, with a close button. The dialog
 * is created in the constructor. Show inflates the layout, loads the URL and displays it.
 */
using Android.App;
using Android.Widget;
using Android.Views;
using Tornelio.Shared;

namespace Tornelio
{
	public class WebOverlay
	{
		Activity Context { get; set; }
		string Url { get; set; }
		
		Dialog Dialog { get; set; }
		
		public WebOverlay (Activity context, string url)
		{
			Context = context;
			Url = url;
			
			Dialog = new Dialog (context, Resource.Style.terms_dialog);
		}
		
		public void Show ()
		{
			// The layout is inflated again on each call, so every Show starts with a fresh WebView
			// and a fresh close handler.
			View layout = Context.LayoutInflater.Inflate (Resource.Layout.WebOverlay, null);

			Dialog.SetContentView (layout);
			
			var web = layout.FindViewById<Android.Webkit.WebView> (Resource.Id.webview);
			web.LoadUrl (Url);
			
			Utility.Log ("loaded url: " + Url);
			
			var close = layout.FindViewById<Button> (Resource.Id.terms_dialog_closebutton);
			close.Click += (a, b) => Dialog.Dismiss ();
			
			Dialog.Show ();
		}
	}
}
