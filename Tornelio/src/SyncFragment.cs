 
/*
 * Shows a sync status message in a panel whose text and visibility can be set before or after its
 * view exists. The setters store the values in fields and apply them to the view when there is
 * one. OnCreateView applies the stored values to the new view. OnCreate restores the values from
 * saved state, or otherwise starts with empty text and a hidden panel.
 */
using Android.Runtime;
using Android.Views;
using Android.App;
using Android.OS;
using Android.Widget;
using Tornelio.Data;
using Android.Util;
using Android.Content;

namespace Tornelio
{
	/// <summary>
	/// Show the syncfragment
	/// </summary>
	public class SyncFragment : Android.App.Fragment
	{
		string _Text;
		TextView TextView;
		bool _Visible;

		public string Text
		{
			get{ 
				return _Text;
			}
			set{
				_Text = value;
				if (TextView != null) {
					TextView.Text = _Text;
				}
			}
		}

		public bool Visible
		{
			// Once the view exists, its visibility, not the field, is what the getter reports.
			get{ return (View == null ? _Visible : View.Visibility == ViewStates.Visible); }
			set{ 
				_Visible = value;
				if (View != null) { 
					// Gone is used rather than Invisible, so the hidden panel takes no layout
					// space.
					View.Visibility = value ? ViewStates.Visible : ViewStates.Gone; 
				}
			}
		}
	
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// start out with base behavior
			base.OnCreateView (inflater, container, savedInstanceState);

			// init the view
			var view = inflater.Inflate (Resource.Layout.syncfragment, container, false);

			// store references to things
			TextView = view.FindViewById<TextView> (Resource.Id.syncTextView);
			TextView.Text = _Text;

			// find out the status
			view.Visibility = _Visible ? ViewStates.Visible : ViewStates.Gone;

			return view;
		}
	
		public override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			if (bundle != null) {
				_Text = bundle.GetString (STATE_TEXT);
				_Visible = bundle.GetBoolean (STATE_VISIBLE);
			} else {
				_Text = string.Empty;
				_Visible = false;
			}
		}

		const string STATE_TEXT 	= "SyncFragment:Text";
		const string STATE_VISIBLE 	= "SyncFragment:Visible";

		public override void OnSaveInstanceState (Bundle outState)
		{
			// Saves the stored text and what the panel shows (the stored value when there is no
			// view), under the same keys that OnCreate reads back.
			outState.PutString (STATE_TEXT, _Text);
			outState.PutBoolean (STATE_VISIBLE, Visible);

			// let the base bundle the view states
			base.OnSaveInstanceState (outState);
		}
	}
}
