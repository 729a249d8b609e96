/*
 * Shows the HTML string from the "html" extra in a WebView with JavaScript enabled. A missing
 * extra becomes a fixed text, and an empty string becomes a small sample page.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace FCMNotifications
{
	[Activity(Label = "APPClick")]
	public class OpenHTML : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			var HTMLToOpen = Intent.GetStringExtra("html") ?? "Data not available";
			SetContentView(Resource.Layout.HtmlWindows);
			var URLTOOPEN = FindViewById<Android.Webkit.WebView>(Resource.Id.webView1);
			URLTOOPEN.Settings.JavaScriptEnabled = true;
		
			if (HTMLToOpen == "")
            {
				HTMLToOpen = "<!DOCTYPE html><html><body><h1>My First Heading</h1><p>My first paragraph.</p></body></html>";
            }
			// Passing null for the encoding leaves it to the WebView's default handling of the
			// data.
			URLTOOPEN.LoadData(HTMLToOpen, "text/html", null	);
		}

	}
}
