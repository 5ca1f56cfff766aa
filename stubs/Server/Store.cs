// Replaces the app's servers at www.recipesync.example: the accounts and their data, each account
// kept as one XML file in its own folder under the data folder, with every row stamped by the
// account's change sequence so that a synchronization token is the last sequence a device has seen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Tornelio.Api.Shopping;
using Tornelio.Shared.Services.Sync;

namespace Tornelio.Server
{
	/// <summary>One synced item with the change sequence of its last change; a deleted item stays as a tombstone.</summary>
	public class Row<T>
	{
		public int Seq;
		public int ListId;
		public T Item;
	}

	public class ShoppingListRow
	{
		public int Id;
		public DateTime CreatedUTC;
	}

	public class Account
	{
		public int Id;
		public string Email;
		public string Password;
		public string FirstName;
		public string LastName;
		public string Source;
		public string Secret;
		public int Seq;
		public List<TagSync> Tags = new List<TagSync>();
		public List<Row<RecipeSync>> Recipes = new List<Row<RecipeSync>>();
		public List<Row<RelatedRecipeSync>> Related = new List<Row<RelatedRecipeSync>>();
		public List<Row<MenuSync>> Menus = new List<Row<MenuSync>>();
		public List<Row<CookingScheduleSync>> Schedules = new List<Row<CookingScheduleSync>>();
		public List<ShoppingListRow> Lists = new List<ShoppingListRow>();
		public List<Row<ShoppingListItemSync>> Items = new List<Row<ShoppingListItemSync>>();

		public string Token
		{
			get { return Id + "-" + Secret; }
		}

		public string Folder
		{
			get { return Path.Combine(Store.Folder, "accounts", Id.ToString()); }
		}

		/// <summary>Stamps the row as changed now.</summary>
		public void Touch<T>(Row<T> row)
		{
			row.Seq = ++Seq;
		}

		/// <summary>The sequence a token of this account names; any other token starts from the beginning.</summary>
		public int Since(string token)
		{
			int seq;
			string prefix = Id + ":";
			return token != null && token.StartsWith(prefix) && int.TryParse(token.Substring(prefix.Length), out seq) ? seq : 0;
		}

		/// <summary>The rows changed after the token, oldest change first, at most count of them.</summary>
		public T[] Page<T>(List<Row<T>> rows, string token, int count, out string next)
		{
			int since = Since(token);
			var page = rows.Where(r => r.Seq > since).OrderBy(r => r.Seq).Take(count > 0 ? count : 10).ToList();
			next = Id + ":" + (page.Count > 0 ? page.Last().Seq : since);
			return page.Select(r => r.Item).ToArray();
		}
	}

	public static class Store
	{
		public static readonly object Lock = new object();
		public static string Folder { get; private set; }
		static readonly List<Account> Accounts = new List<Account>();
		static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Account));
		static int LastId;

		public static void Load(string folder)
		{
			Folder = folder;
			Directory.CreateDirectory(Path.Combine(folder, "accounts"));
			foreach (string dir in Directory.GetDirectories(Path.Combine(folder, "accounts")))
			{
				using (var stream = File.OpenRead(Path.Combine(dir, "account.xml")))
					Accounts.Add((Account)Serializer.Deserialize(stream));
			}
			string ids = Path.Combine(folder, "lastid");
			LastId = File.Exists(ids) ? int.Parse(File.ReadAllText(ids)) : 0;
		}

		/// <summary>A new server id, unique among every row of every account.</summary>
		public static int NewId()
		{
			File.WriteAllText(Path.Combine(Folder, "lastid"), (++LastId).ToString());
			return LastId;
		}

		public static Account ByEmail(string email)
		{
			return Accounts.FirstOrDefault(a => string.Equals(a.Email, (email ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
		}

		public static Account ById(int id)
		{
			return Accounts.FirstOrDefault(a => a.Id == id);
		}

		public static Account ByToken(string token)
		{
			var account = Accounts.FirstOrDefault(a => a.Token == token);
			if (account == null)
				throw new UnauthorizedAccessException("Unknown user token");
			return account;
		}

		public static Account Add(string email, string password, string firstName, string lastName, string source)
		{
			var account = new Account { Id = NewId(), Email = email.Trim(), Password = password, FirstName = firstName, LastName = lastName, Source = source, Secret = Guid.NewGuid().ToString("N") };
			Accounts.Add(account);
			Save(account);
			return account;
		}

		public static void Save(Account account)
		{
			Directory.CreateDirectory(account.Folder);
			string path = Path.Combine(account.Folder, "account.xml");
			using (var stream = File.Create(path + ".new"))
				Serializer.Serialize(stream, account);
			if (File.Exists(path))
				File.Delete(path);
			File.Move(path + ".new", path);
		}
	}
}
