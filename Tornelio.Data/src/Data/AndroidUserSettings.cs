/*
 * Implements IUserSettings on an ISharedPreferences store, mapping each property to one preference
 * key. Every getter reads with a fixed default when the key is absent. Every setter opens an
 * editor, writes one value and commits it at once, so each assignment is a separate synchronous
 * write. Reset clears the store, after which getters return their defaults again. Reload has an
 * empty body, since reads already go to the preferences each time.
 */
using System;
using Android.Content;
using Tornelio.Shared;
using Android.App;

namespace Tornelio.Data
{
	public class AndroidUserSettings : IUserSettings
	{	
		/// <summary>
		/// The store behind every property. Reset clears all of it, including keys not defined in
		/// this class.
		/// </summary>
		public ISharedPreferences Global { get; private set; }
		public AndroidUserSettings(ISharedPreferences global)
		{
			Global = global;
		}

		public string Email
		{
			get
			{
				// A missing key reads as an empty string, so an unset value cannot be told apart
				// from a blank one.
				return Global.GetString("email", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("email", value);
				e.Commit();
			}
		}

		public string Password
		{
			get
			{
				return Global.GetString("password", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("password", value);
				e.Commit();
			}
		}

		public bool AutomaticSynchronization
		{
			get
			{
				// Defaults to true, so synchronization is on until it is turned off.
				return Global.GetBoolean("autoSync", true);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutBoolean("autoSync", value);
				e.Commit();
			}
		}

		public int AutomaticSynchronizationInterval
		{
			get
			{
				// Kept as a string under syncFreqsValues and parsed on every read. The default
				// "15" gives 15, and a stored non-numeric string makes int.Parse throw
				// FormatException.
				return int.Parse(Global.GetString("syncFreqsValues", "15"));
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				// Written back as a string so the getter's parse reads it back, e.g. 30 is stored
				// as "30".
				e.PutString("syncFreqsValues", value.ToString());
				e.Commit();
			}
		}

		public TimerSound AlertSound
		{
			get
			{
				// The enum is stored as its int value, with 0 as the default. A stored int with no
				// matching member is still cast through unchanged.
				return (TimerSound)Global.GetInt("alertSound", 0);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutInt("alertSound", (int)value);
				e.Commit();
			}
		}

		public float AlertVolume
		{
			get
			{
				return Global.GetFloat("alertVolume", 1.0F);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutFloat("alertVolume", value);
				e.Commit();
			}
		}

		public bool AllowRemoteTimers
		{
			get
			{
				// Defaults to false, so remote timers stay off until enabled.
				return Global.GetBoolean("allowRemoteTimers", false);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutBoolean("allowRemoteTimers", value);
				e.Commit();
			}
		}

		public string PrivateServerId
		{
			get
			{
				return Global.GetString("privateServerId", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("privateServerId", value);
				e.Commit();
			}
		}

		public string PrivateServerIdCached
		{
			get
			{
				return Global.GetString("privateServerIdCached", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("privateServerIdCached", value);
				e.Commit();
			}
		}

		public double AppVersionCached
		{
			get
			{
				// Stored as a 32-bit float, so the double read back can differ slightly: 1.1
				// returns as about 1.100000024. When nothing is cached the result is -1.0.
				return Convert.ToDouble(Global.GetFloat("appVersionCached", -1.0F));
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutFloat("appVersionCached", Convert.ToSingle(value));
				e.Commit();
			}
		}

		public DateTime LastSynchronization
		{
			get
			{
				// Stored via ToBinary, which keeps the DateTime Kind; an unset key yields
				// DateTime.MinValue.
				return DateTime.FromBinary(Global.GetLong("lastSynchronization", DateTime.MinValue.ToBinary()));
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutLong("lastSynchronization", value.ToBinary());
				e.Commit();
			}
		}

		public string RecipeSynchronizationToken
		{
			get
			{
				// Each synchronization token here and below has its own key and defaults to an
				// empty string.
				return Global.GetString("recipeSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("recipeSynchronizationToken", value);
				e.Commit();
			}
		}

		public string RelatedRecipeSynchronizationToken
		{
			get
			{
				return Global.GetString("relatedRecipeSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("relatedRecipeSynchronizationToken", value);
				e.Commit();
			}
		}

		public string MenuSynchronizationToken
		{
			get
			{
				return Global.GetString("menuSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("menuSynchronizationToken", value);
				e.Commit();
			}
		}

		public string ScheduleSynchronizationToken
		{
			get
			{
				return Global.GetString("scheduleSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("scheduleSynchronizationToken", value);
				e.Commit();
			}
		}

		public string TagSynchronizationToken
		{
			get
			{
				return Global.GetString("tagSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("tagSynchronizationToken", value);
				e.Commit();
			}
		}

		public string ShoppingParserSynchronizationToken
		{
			get
			{
				return Global.GetString("shoppingParserSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("shoppingParserSynchronizationToken", value);
				e.Commit();
			}
		}

		public string ShoppingAisleSynchronizationToken
		{
			get
			{
				return Global.GetString("shoppingAisleSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("shoppingAisleSynchronizationToken", value);
				e.Commit();
			}
		}

		public string ShoppingListSynchronizationToken
		{
			get
			{
				return Global.GetString("shoppingListSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("shoppingListSynchronizationToken", value);
				e.Commit();
			}
		}

		public string MarketPurchaseSynchronizationToken
		{
			get
			{
				return Global.GetString("marketPurchaseSynchronizationToken", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("marketPurchaseSynchronizationToken", value);
				e.Commit();
			}
		}

		public int ShoppingListId
		{
			get
			{
				// 0 when no list id has been stored.
				return Global.GetInt("shoppingListId", 0);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutInt("shoppingListId", value);
				e.Commit();
			}
		}

		public string AppType
		{
			get
			{
				return Global.GetString("appType", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("appType", value);
				e.Commit();
			}
		}

		public bool ClearShoppingList
		{
			get
			{
				return Global.GetBoolean("clearShoppingList", false);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutBoolean("clearShoppingList", value);
				e.Commit();
			}
		}

		public bool FirstSync
		{
			get
			{
				// Defaults to true, so a fresh store or one cleared by Reset reads as before the
				// first sync. RecipeListAdapter skips thumbnail loading while this is true.
				return Global.GetBoolean("firstSync", true);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutBoolean("firstSync", value);
				e.Commit();
			}
		}

		public int UserFlag
		{
			get
			{
				return Global.GetInt("userFlag", 0);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutInt("userFlag", value);
				e.Commit();
			}
		}

		public string FacebookEmail
		{
			get
			{
				return Global.GetString("facebookEmail", string.Empty);
			}
			set
			{
				ISharedPreferencesEditor e = Global.Edit();
				e.PutString("facebookEmail", value);
				e.Commit();
			}
		}

		/// <summary>
		/// Getters already read the preferences directly, so there is nothing to refresh.
		/// </summary>
		public void Reload()
		{
			
		}

		/// <summary>
		/// Clear removes every key and Commit writes that out. Afterwards each property returns its
		/// default, for example FirstSync true and AppVersionCached -1.
		/// </summary>
		public void Reset()
		{
			ISharedPreferencesEditor e = Global.Edit();
			e.Clear();
			e.Commit();
		}
	}
}
