/*
 * Builds a cooking screen from the ids passed in the intent and shows the chosen item's recipe
 * detail or plain text. OnCreate picks one source: a recipe id first, then a menu id, then
 * schedule ids. For each source it inflates a CookModeItem, hooks its click to CookModeItem_Click,
 * and adds the item both to _Items and to the horizontal strip. Bind then lays out the strip by
 * item count and reapplies the saved index. Every selection change goes through the SelectedIndex
 * setter, which calls UpdateSelection. The static Instance and IsShowing track whether this
 * activity is in the foreground across lifecycle callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Graphics;
using Tornelio.Timers;
using Tornelio.Data;

namespace Tornelio
{
	[Activity(Label = "Cook", Theme="@style/Theme.CookMode")]
	[IntentFilter(new[] { "android.intent.action.SEARCH" }, Categories = new[] { "android.intent.category.DEFAULT" })]
	[MetaData("android.app.searchable", Resource = "@xml/searchable")]
	[MetaData("android.app.default_searchable", Value = "tornelio.SearchActivity")]
	public class CookModeActivity : BaseActivity
	{
		// Set in OnCreate and OnResume; cleared in OnStop, and in OnPause unless the pause is for
		// a configuration change.
		private static CookModeActivity _Instance;
		private LinearLayout _ScrollerContainer;
		private HorizontalScrollView _Scroller;
		private ScrollView _RecipeContainer;
		private RelativeLayout _SingleItemContainer;
		private TextView _TextItem;
		private RecipeDetailLayoutHolo _RecipeDetail;

		private int _RecipeId;
		private string _Multiplier;
		private int _MenuId;
		private int[] _ScheduleIds;

		// Restored from the bundle before any items exist; the property setter applies it only
		// once Bind runs.
		private int _SelectedIndex;
		// Kept so UpdateSelection can clear the old item's Selected flag before marking the new
		// one.
		private CookModeItem _SelectedItem;
		private List<CookModeItem> _Items;
		private Recipe _Recipe;
		private Tornelio.Data.Menu _Menu;

		public static CookModeActivity Instance
		{
			get { return _Instance; }
		}

		public static bool IsShowing { get; set; }

		private RelativeLayout ContentView { get; set; }

		// The setter refreshes the highlight and the detail pane even when the value is unchanged,
		// and Bind relies on this to apply a restored index.
		public int SelectedIndex
		{
			get
			{
				return _SelectedIndex;
			}
			set
			{
				_SelectedIndex = value;
				UpdateSelection();
			}
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Sets window features
			RequestWindowFeature(WindowFeatures.NoTitle);
			
			if (bundle != null) { _SelectedIndex = bundle.GetInt("selected_index"); }
			_Instance = this;
			IsShowing = true;

			// Missing extras give -1 for the ids and null for the schedule array, so the chain
			// below falls through to the next source.
			_RecipeId = Intent.GetIntExtra("recipe_id", -1);
			_Multiplier = Intent.GetStringExtra("multiplier");
			_MenuId = Intent.GetIntExtra("menu_id", -1);
			_ScheduleIds = Intent.GetIntArrayExtra("schedule_ids");

			Window.AddFlags(WindowManagerFlags.KeepScreenOn);
			
			ContentView = LayoutInflater.Inflate(Resource.Layout.cookmode, null) as RelativeLayout;
			SetContentView(ContentView);

			_RecipeContainer = ContentView.FindViewById<ScrollView>(Resource.Id.cmTextItemRecipeContainer);
			_TextItem = ContentView.FindViewById<TextView>(Resource.Id.cmTextItem);
			
			_ScrollerContainer = ContentView.FindViewById<LinearLayout>(Resource.Id.cmScrollerContainer);
			_Scroller = ContentView.FindViewById<HorizontalScrollView>(Resource.Id.cmScrollerHost);
			_SingleItemContainer = ContentView.FindViewById<RelativeLayout>(Resource.Id.cmSingleItemContainer);

			_Items = new List<CookModeItem>();

			// The sources exclude each other: a positive recipe id wins, then a positive menu id,
			// then the schedule ids, and only one branch runs.
			if (_RecipeId > 0)
			{
				_Recipe = RecipeDataContext.Instance.GetRecipeById(_RecipeId);
				if (_Recipe != null)
				{
					var item = LayoutInflater.Inflate(Resource.Layout.cookmode_item, _ScrollerContainer, false) as CookModeItem;
					item.OnClick += CookModeItem_Click;
					item.Bind(_Recipe.Title, _Recipe, _Multiplier);
					
					_Items.Add(item);
					_ScrollerContainer.AddView(item);
				}
			}
			else if (_MenuId > 0)
			{
				_Menu = RecipeDataContext.Instance.GetMenuById(_MenuId);
				if (_Menu.Recipes.Count > 0)
				{
					for (var j = 0; j < _Menu.Recipes.Count; j++)
					{
						var recipe = _Menu.Recipes[j];
						// Each menu recipe takes its multiplier from its MenuRecipes entry; First
						// throws if no entry has that recipe id.
						var menuRecipe = _Menu.MenuRecipes.First(mr => mr.RecipeId == recipe.Id);
						var item = LayoutInflater.Inflate(Resource.Layout.cookmode_item, _ScrollerContainer, false) as CookModeItem;
						item.OnClick += CookModeItem_Click;
						item.Bind(recipe.Title, recipe, menuRecipe.Multiplier);
						
						_Items.Add(item);
						_ScrollerContainer.AddView(item);
					}
				}
			}
			else if (_ScheduleIds != null)
			{
				foreach(var id in _ScheduleIds)
				{
					// An id whose schedule is not found adds no item.
					var schedule = RecipeDataContext.Instance.GetCookingScheduleById(id);
					if (schedule != null)
					{
						// A schedule gives one recipe item, or one item per recipe of its menu,
						// or, with neither id set, a text-only item bound to its DisplayTitle.
						if (schedule.RecipeId > 0)
						{
							var recipe = schedule.Recipe;

							var item = LayoutInflater.Inflate(Resource.Layout.cookmode_item, _ScrollerContainer, false) as CookModeItem;
							item.OnClick += CookModeItem_Click;
							item.Bind(recipe.Title, recipe, schedule.Multiplier);
							
							_Items.Add(item);
							_ScrollerContainer.AddView(item);
						}
						else if (schedule.MenuId > 0)
						{
							for (var j = 0; j < schedule.Menu.Recipes.Count; j++)
							{
								var recipe = schedule.Menu.Recipes[j];
								var menuRecipe = schedule.Menu.MenuRecipes.First(mr => mr.RecipeId == recipe.Id);
								var item = LayoutInflater.Inflate(Resource.Layout.cookmode_item, _ScrollerContainer, false) as CookModeItem;
								item.OnClick += CookModeItem_Click;
								item.Bind(recipe.Title, recipe, menuRecipe.Multiplier);
								
								_Items.Add(item);
								_ScrollerContainer.AddView(item);
							}
						}
						else
						{
							var item = LayoutInflater.Inflate(Resource.Layout.cookmode_item, _ScrollerContainer, false) as CookModeItem;
							item.OnClick += CookModeItem_Click;
							item.Bind(schedule.DisplayTitle);

							_Items.Add(item);
							_ScrollerContainer.AddView(item);
						}
					}
				}
			}

			var backButton = FindViewById<Button>(Resource.Id.cmExitButton);
			// Exit asks for confirmation through a dialog instead of finishing at once.
			backButton.Click += delegate {
				var dialog = FinishCookingDialogFragment.NewInstance();
				dialog.Show(FragmentManager, "finish_cook_alert");
			};

			// Must run after all items are added, because the layout depends on the final item
			// count.
			Bind();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutInt("selected_index", _SelectedIndex);
			base.OnSaveInstanceState(outState);
		}

		protected override void OnPause()
		{
			// A configuration change recreates the activity, so clearing Instance and pausing the
			// app are skipped for it.
			if (!IsChangingConfigurations)
			{
				_Instance = null;

				// A departure from back or FinishCooking consumes the flag, and PepperApp.Pause is
				// not called.
				if (_ReturningToHomeActivity)
				{
					_ReturningToHomeActivity = false;
				}
				else
				{
					PepperApp.Pause();
				}
			}

			// Remembered so that the next OnResume skips PepperApp.Resume after a configuration
			// change.
			_ChangedConfigurationOnPause = IsChangingConfigurations;
			base.OnPause();
		}

		protected override void OnResume()
		{
			if (!_ChangedConfigurationOnPause)
			{
				// Coming back from the home activity clears the marker instead of resuming the
				// app, matching the pause skipped on the way out.
				if (PepperApp.SwitchFromActivity == "tornelio.HomeActivity")
				{
					PepperApp.SwitchFromActivity = string.Empty;
				}
				else
				{
					PepperApp.Resume();
				}
			}
			_ChangedConfigurationOnPause = false;

			_Instance = this;
			IsShowing = true;
			
			base.OnResume();
		}

		protected override void OnStop()
		{
			IsShowing = false;
			_Instance = null;
			
			base.OnStop();
		}

		protected override void OnDestroy()
		{
			foreach (var item in _Items)
				item.Unbind();

			base.OnDestroy();
		}

		public override void OnBackPressed()
		{
			// The markers are set before the base handler finishes the activity, so OnPause sees
			// _ReturningToHomeActivity and skips the app pause.
			PepperApp.BlockResumeSync = true;
			PepperApp.SwitchFromActivity = this.Class.Name;
			_ReturningToHomeActivity = true;
			
			base.OnBackPressed();
		}

		// Closes cook mode first, then finishes with the same markers as back, so OnPause skips
		// PepperApp.Pause.
		public void FinishCooking()
		{
			PepperApp.CloseCookMode();
			_ReturningToHomeActivity = true;
			PepperApp.SwitchFromActivity = this.Class.Name;
			Finish();
		}
		
		public void ShowSetTimerDialog(CookingTimer timer, string title, string dialogTitle)
		{
			var dialog = SetTimerDialogFragment.NewInstance(timer, title, dialogTitle);
			dialog.Show(FragmentManager, "set_timer_dialog");
		}

		private void Bind()
		{
			// With zero or one item the strip is hidden. A single item is minimized and moved to
			// the top-right corner at 210×40 dp. With no items, nothing can be selected.
			if (_Items.Count <= 1)
			{
				_Scroller.Visibility = ViewStates.Gone;
				if (_Items.Count == 1)
				{
					var item = _Items[0];
					
					item.Minimized = true;
					
					// A view can have only one parent, so it leaves the strip before joining the
					// single-item container.
					_ScrollerContainer.RemoveView(item);
					var lp = new RelativeLayout.LayoutParams(Extensions.PixelsFromDP(item, 210), Extensions.PixelsFromDP(item, 40));
					lp.AddRule(LayoutRules.AlignParentRight);
					lp.AddRule(LayoutRules.AlignParentTop);
					_SingleItemContainer.AddView(item, lp);
				}
			}
			
			// Assigning through the property runs UpdateSelection for the restored or default
			// index.
			SelectedIndex = _SelectedIndex;
		}

		private void CookModeItem_Click(CookModeItem item)
		{
			// Clicks from views not in _Items are ignored.
			if (_Items.Contains(item))
			{
				SelectedIndex = _Items.IndexOf(item);
			}
		}

		private void UpdateSelection()
		{
			if (_SelectedItem != null)
			{
				_SelectedItem.Selected = false;
			}

			// An index past the end, such as a saved 3 with two items, still deselects the old
			// item. Nothing new is selected, and the pane is left as it was.
			if (_Items.Count > SelectedIndex)
			{
				_SelectedItem = _Items[SelectedIndex];
				_SelectedItem.Selected = true;
				if (_SelectedItem.Recipe != null)
				{
					_RecipeContainer.Visibility = ViewStates.Visible;
					_TextItem.Visibility = ViewStates.Gone;
					// The detail layout is rebuilt on every selection, and _RecipeDetail is
					// replaced with a holder for the new view.
					_RecipeContainer.RemoveAllViews();
					var detailView = LayoutInflater.Inflate(Resource.Layout.recipedetail, _RecipeContainer, false) as ViewGroup;
					_RecipeContainer.AddView(detailView);
					_RecipeDetail = new RecipeDetailLayoutHolo(this, detailView, _SelectedItem.Recipe, _SelectedItem.Multiplier);
				}
				else
				{
					_RecipeContainer.Visibility = ViewStates.Gone;
					_TextItem.Visibility = ViewStates.Visible;
					_TextItem.Text = _SelectedItem.Text;
				}
			}
		}
	}
}
