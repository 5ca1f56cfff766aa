// Stands in for Mono.Android's Android.App fragments and dialogs: fragments follow their activity's lifecycle
// inside their container; dialogs are windows above the activity.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.App
{
	public class Fragment : Java.Lang.Object
	{
		internal State State;
		internal int Id;
		internal string Tag;
		internal ViewGroup Container;
		internal FragmentManager Manager;

		public Activity Activity { get; internal set; }
		public View View { get; private set; }
		public Bundle Arguments { get; set; }
		public Resources Resources { get { return Activity.Resources; } }

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnDetach() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }

		internal virtual void Created() { }
		internal virtual void Started() { }
		internal virtual void Stopped() { }
		internal virtual void Destroyed() { }

		/// <summary>Brings the fragment up to Created, Started or Resumed, or down to Paused, Stopped or Destroyed.</summary>
		internal void MoveTo(State target)
		{
			if (target <= State.Resumed)
			{
				if (State == State.Initial)
				{
					OnCreate(null);
					State = State.Created;
					View = OnCreateView(new LayoutInflater(Activity), Container, null);
					if (View != null && Container != null && View.Parent == null)
						Container.AddView(View);
					Created();
				}
				if (target >= State.Started && (State == State.Created || State == State.Stopped))
				{
					OnStart();
					State = State.Started;
					Started();
				}
				if (target == State.Resumed && (State == State.Started || State == State.Paused))
				{
					OnResume();
					State = State.Resumed;
				}
				return;
			}
			if (State == State.Resumed)
			{
				OnPause();
				State = State.Paused;
			}
			if (target >= State.Stopped && (State == State.Paused || State == State.Started))
			{
				OnSaveInstanceState(new Bundle());
				State = State.Stopped;
				Stopped();
			}
			if (target == State.Destroyed && State != State.Initial && State != State.Destroyed)
			{
				if (View != null && Container != null)
					Container.RemoveView(View);
				State = State.Destroyed;
				Destroyed();
				OnDetach();
			}
		}
	}

	public class DialogFragment : Fragment
	{
		Dialog _Dialog;

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Dialog(Activity);
		}

		public void Show(FragmentManager manager, string tag)
		{
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public void Dismiss()
		{
			Device.OnUi(() =>
			{
				if (Manager != null && Manager.Fragments.Contains(this))
					Manager.Remove(this);
			});
		}

		internal override void Created()
		{
			_Dialog = OnCreateDialog(null);
			if (View != null)
				_Dialog.SetContentView(View);
			_Dialog.Dismissed += Dismiss;
		}

		internal override void Started()
		{
			_Dialog.Show();
		}

		internal override void Stopped()
		{
			_Dialog.Hide();
		}

		internal override void Destroyed()
		{
			_Dialog.Dismissed -= Dismiss;
			_Dialog.Dismiss();
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly Activity Activity;
		internal readonly List<Fragment> Fragments = new List<Fragment>();

		internal FragmentManager(Activity activity)
		{
			Activity = activity;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		public Fragment FindFragmentById(int id)
		{
			return Fragments.LastOrDefault(f => f.Id == id);
		}

		/// <summary>The state fragments of this activity are brought to.</summary>
		State Target
		{
			get
			{
				switch (Activity.State)
				{
					case State.Initial: return State.Created;
					case State.Paused: return State.Started;
					case State.Stopped: return State.Created;
					default: return Activity.State;
				}
			}
		}

		/// <summary>Adds a fragment into the container of the given id (0: no container), or as part of an inflated layout.</summary>
		internal void Add(Fragment fragment, int id, string tag, ViewGroup container)
		{
			fragment.Manager = this;
			fragment.Activity = Activity;
			fragment.Id = id;
			fragment.Tag = tag;
			fragment.Container = container;
			// A fragment removed before is created anew when it is added again, as on Android.
			if (fragment.State == State.Destroyed)
				fragment.State = State.Initial;
			Fragments.Add(fragment);
			if (Activity.State != State.Destroyed)
				fragment.MoveTo(Target);
		}

		internal void Remove(Fragment fragment)
		{
			Fragments.Remove(fragment);
			fragment.MoveTo(State.Destroyed);
		}

		internal void Dispatch(State state)
		{
			foreach (Fragment fragment in Fragments.ToList())
				fragment.MoveTo(state);
		}
	}

	/// <summary>Steps done together, later on the UI thread, when committed.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager _Manager;
		readonly List<Action> _Steps = new List<Action>();

		internal FragmentTransaction(FragmentManager manager)
		{
			_Manager = manager;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			return Replace(containerViewId, fragment, null);
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
		{
			_Steps.Add(() =>
			{
				foreach (Fragment old in _Manager.Fragments.Where(f => f.Id == containerViewId && f.Container != null).ToList())
					_Manager.Remove(old);
				_Manager.Add(fragment, containerViewId, tag, _Manager.Activity.FindViewById(containerViewId) as ViewGroup);
			});
			return this;
		}

		internal FragmentTransaction Add(Fragment fragment, string tag)
		{
			_Steps.Add(() => _Manager.Add(fragment, 0, tag, null));
			return this;
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			_Steps.Add(() => _Manager.Remove(fragment));
			return this;
		}

		public int Commit()
		{
			Looper.Main.Post(() => _Steps.ForEach(step => step()));
			return 0;
		}
	}

	/// <summary>A window above its activity: title, content view and, for alert dialogs, message, items and buttons.</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface, IWindow
	{
		internal readonly Context Context;
		internal string Title;
		internal bool Cancelable = true;
		internal readonly ViewGroup Content;
		internal event Action Dismissed;

		public Dialog(Context context)
		{
			Context = context;
			Content = new DecorView(context);
		}

		public Dialog(Context context, int theme) : this(context)
		{
		}

		Context IWindow.Owner { get { return Context; } }
		public bool IsShowing { get; private set; }

		public void SetTitle(string title) { Title = title; }
		public void SetCancelable(bool flag) { Cancelable = flag; }

		public void SetContentView(View view)
		{
			Content.RemoveAllViews();
			Content.AddView(view);
		}

		internal View FindViewById(int id)
		{
			return Content.FindViewById(id);
		}

		public void Show()
		{
			Device.OnUi(() =>
			{
				if (IsShowing)
					return;
				IsShowing = true;
				Device.Windows.Add(this);
				OnShown();
			});
		}

		internal virtual void OnShown() { }

		public void Hide()
		{
			Device.OnUi(() =>
			{
				IsShowing = false;
				Device.Windows.Remove(this);
			});
		}

		public void Dismiss()
		{
			Device.OnUi(() =>
			{
				bool shown = IsShowing || Device.Windows.Contains(this);
				IsShowing = false;
				Device.Windows.Remove(this);
				if (shown && Dismissed != null)
					Dismissed();
			});
		}

		public void Cancel()
		{
			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		internal string Message;
		internal string[] Items;
		internal int CheckedItem = -1, ClickedButton;
		internal EventHandler<DialogClickEventArgs> ItemHandler;
		internal readonly Dictionary<int, Button> Buttons = new Dictionary<int, Button>();
		IDialogInterfaceOnShowListener _OnShow;

		internal AlertDialog(Context context) : base(context)
		{
		}

		public Button GetButton(int whichButton)
		{
			Button button;
			return Buttons.TryGetValue(whichButton, out button) ? button : null;
		}

		public void SetOnShowListener(IDialogInterfaceOnShowListener listener)
		{
			_OnShow = listener;
		}

		internal override void OnShown()
		{
			if (_OnShow != null)
				_OnShow.OnShow(this);
		}

		internal void AddButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
		{
			var button = new Button(Context) { Text = text };
			button.Click += (s, e) =>
			{
				ClickedButton = which;
				if (handler != null)
					handler(this, new DialogClickEventArgs(which));
				Dismiss();
			};
			Buttons[which] = button;
		}

		/// <summary>Picks item N of a single-choice list.</summary>
		internal void PickItem(int which)
		{
			CheckedItem = which;
			if (ItemHandler != null)
				ItemHandler(this, new DialogClickEventArgs(which));
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _Dialog;

			public Builder(Context context)
			{
				_Dialog = new AlertDialog(context);
			}

			public Builder SetTitle(string title) { _Dialog.Title = title; return this; }
			public Builder SetMessage(string message) { _Dialog.Message = message; return this; }
			public Builder SetView(View view) { _Dialog.SetContentView(view); return this; }
			public Builder SetIconAttribute(int attrId) { return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _Dialog.AddButton((int)DialogButtonType.Positive, text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _Dialog.AddButton((int)DialogButtonType.Negative, text, handler); return this; }

			public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				_Dialog.Items = items;
				_Dialog.CheckedItem = checkedItem;
				_Dialog.ItemHandler = handler;
				return this;
			}

			public AlertDialog Create()
			{
				return _Dialog;
			}

			public AlertDialog Show()
			{
				_Dialog.Show();
				return _Dialog;
			}
		}
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
		Horizontal = 1
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context)
		{
		}

		public void SetProgressStyle(ProgressDialogStyle style) { }
		public void SetMessage(string message) { Message = message; }

		public static ProgressDialog Show(Context context, string title, string message)
		{
			return Show(context, title, message, false, false);
		}

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var dialog = new ProgressDialog(context);
			dialog.SetTitle(title);
			dialog.SetMessage(message);
			dialog.SetCancelable(cancelable);
			dialog.Show();
			return dialog;
		}
	}
}
