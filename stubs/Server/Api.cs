// Replaces the app's protobuf API at www.recipesync.example/api/v1 (shopping and diagnostic), and
// the shopping parser package it hands out: a SQLite file of the parser tables the app reads,
// built from seed.xml beside the program, whose aisles are also served here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using ProtoBuf;
using SQLite;
using Tornelio.Api;
using Tornelio.Api.Diagnostic;
using Tornelio.Api.Shopping;
using Tornelio.Data;

namespace Tornelio.Server
{
	/// <summary>The seed data: the parser tables, and the aisles with the parser groups each holds.</summary>
	public class Seed
	{
		public ShoppingListGroup[] Groups;
		public ParserMeasurement[] Measurements;
		public ParserIngredient[] Ingredients;
		public ParserIngredientVariation[] Variations;
		public ParserYield[] Yields;
		public AisleSync[] Aisles;
	}

	public static class Api
	{
		static Seed Seed;
		public static string PackageToken { get; private set; }
		public static string PackagePath { get; private set; }
		static readonly HashSet<string> SyncLogs = new HashSet<string>();

		/// <summary>Reads the seed and builds its parser package in the data folder, unless it is there.</summary>
		public static void Load(string data)
		{
			byte[] seed = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.xml"));
			Seed = (Seed)new XmlSerializer(typeof(Seed)).Deserialize(new MemoryStream(seed));
			using (var sha = SHA1.Create())
				PackageToken = BitConverter.ToString(sha.ComputeHash(seed), 0, 4).Replace("-", "").ToLowerInvariant();
			PackagePath = Path.Combine(data, "shoppingparser-" + PackageToken + ".db");
			if (File.Exists(PackagePath))
				return;
			using (var db = new SQLiteConnection(new SQLiteConnectionString(PackagePath + ".new", SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false, dateTimeStringFormat: "yyyy-MM-dd HH:mm:ss")))
			{
				db.CreateTable<ShoppingListGroup>();
				db.CreateTable<ParserMeasurement>();
				db.CreateTable<ParserIngredient>();
				db.CreateTable<ParserIngredientVariation>();
				db.CreateTable<ParserYield>();
				db.InsertAll(Seed.Groups);
				db.InsertAll(Seed.Measurements);
				db.InsertAll(Seed.Ingredients);
				db.InsertAll(Seed.Variations);
				db.InsertAll(Seed.Yields);
			}
			File.Move(PackagePath + ".new", PackagePath);
		}

		/// <summary>Answers api/v1/{api}/{method}; a failure is an ApiException with HTTP 500.</summary>
		public static Response Handle(string method, byte[] body)
		{
			try
			{
				switch (method)
				{
					case "shopping/hasupdates": return Reply(HasUpdates(Read<HasUpdatesRequest>(body)));
					case "shopping/getshoppinglistaisles": return Reply(GetAisles(Read<GetAislesRequest>(body)));
					case "shopping/getshoppinglistitems": return Reply(GetItems(Read<GetShoppingListRequest>(body)));
					case "shopping/updateshoppinglistitems": return Reply(UpdateItems(Read<UpdateShoppingListRequest>(body)));
					case "diagnostic/reportsync": return Reply(ReportSync(Read<ReportSyncRequest>(body)));
				}
				throw new ArgumentException("Unknown method " + method);
			}
			catch (Exception ex)
			{
				var response = Reply(new ApiException(ex));
				response.Status = 500;
				return response;
			}
		}

		/// <summary>Keeps a sync log PUT to an address that reportsync handed out.</summary>
		public static bool PutSyncLog(string id, byte[] body)
		{
			if (!SyncLogs.Remove(id))
				return false;
			Directory.CreateDirectory(Path.Combine(Store.Folder, "synclogs"));
			File.WriteAllBytes(Path.Combine(Store.Folder, "synclogs", id + ".txt"), body);
			return true;
		}

		static T Read<T>(byte[] body)
		{
			return Serializer.Deserialize<T>(new MemoryStream(body));
		}

		static Response Reply<T>(T message)
		{
			var stream = new MemoryStream();
			Serializer.Serialize(stream, message);
			return new Response { Type = "application/x-protobuf", Body = stream.ToArray() };
		}

		#region Shopping

		/// <summary>The list a device shows: the newest one.</summary>
		static ShoppingListRow Current(Account a)
		{
			return a.Lists.OrderByDescending(l => l.CreatedUTC).ThenByDescending(l => l.Id).FirstOrDefault();
		}

		/// <summary>The list's items changed after a token of that list ("LIST:SEQ"); any other token starts from the beginning.</summary>
		static IEnumerable<Row<ShoppingListItemSync>> Items(Account a, ShoppingListRow list, string token)
		{
			int since = 0;
			string prefix = list.Id + ":";
			if (token == null || !token.StartsWith(prefix) || !int.TryParse(token.Substring(prefix.Length), out since))
				since = 0;
			return a.Items.Where(r => r.ListId == list.Id && r.Seq > since).OrderBy(r => r.Seq);
		}

		static IEnumerable<AisleSync> Aisles(string token)
		{
			int since;
			return Seed.Aisles.Skip(int.TryParse(token, out since) ? since : 0);
		}

		static HasUpdatesResponse HasUpdates(HasUpdatesRequest request)
		{
			var a = Store.ByToken(request.UserToken);
			var response = new HasUpdatesResponse
			{
				ParserUpdated = request.ParserToken != PackageToken,
				ParserPackageUrl = Program.Base + "/parser/" + Path.GetFileName(PackagePath),
				ParserPackageToken = PackageToken,
				AisleCount = Aisles(request.AisleToken).Count(),
			};
			var list = Current(a);
			if (list != null)
			{
				response.ItemCount = Items(a, list, request.ListToken).Count();
				response.ListUpdated = request.ServerListId != list.Id || response.ItemCount > 0;
				response.ListServerId = list.Id;
				response.ListCreatedUTC = list.CreatedUTC;
			}
			response.HasUpdates = response.ParserUpdated || response.AisleCount > 0 || response.ListUpdated;
			return response;
		}

		static GetAislesResponse GetAisles(GetAislesRequest request)
		{
			Store.ByToken(request.UserToken);
			int since;
			int.TryParse(request.AisleToken, out since);
			var page = Aisles(request.AisleToken).Take(request.Count > 0 ? request.Count : 10).ToList();
			return new GetAislesResponse { Aisles = page, SynchronizationToken = (since + page.Count).ToString() };
		}

		static GetShoppingListResponse GetItems(GetShoppingListRequest request)
		{
			var a = Store.ByToken(request.UserToken);
			var response = new GetShoppingListResponse { SynchronizationToken = request.ListToken };
			var list = Current(a);
			if (list == null)
				return response;
			var page = Items(a, list, request.ListToken).Take(request.Count > 0 ? request.Count : 10).ToList();
			response.Items = page.Select(r => r.Item).ToList();
			if (page.Count > 0)
				response.SynchronizationToken = list.Id + ":" + page.Last().Seq;
			return response;
		}

		/// <summary>
		/// Stores the items of a list, found by its id or by its creation time (every device's first
		/// list was made at DateTime.MinValue), else new. References to what is not here are dropped.
		/// </summary>
		static UpdateShoppingListResponse UpdateItems(UpdateShoppingListRequest request)
		{
			var a = Store.ByToken(request.UserToken);
			var list = a.Lists.FirstOrDefault(l => l.Id == request.ShoppingListServerId) ?? a.Lists.FirstOrDefault(l => l.CreatedUTC == request.ListCreatedUTC);
			if (list == null)
				a.Lists.Add(list = new ShoppingListRow { Id = Store.NewId(), CreatedUTC = request.ListCreatedUTC });
			var response = new UpdateShoppingListResponse { ShoppingListServerId = list.Id };
			var ingredients = new HashSet<int?>(a.Recipes.Where(r => !r.Item.Delete).SelectMany(r => r.Item.Ingredients.SelectMany(g => g.Ingredients)).Select(i => i.ServerId));
			foreach (var item in request.Items)
			{
				var row = item.ServerId > 0 ? a.Items.FirstOrDefault(r => !r.Item.Delete && r.Item.ServerId == item.ServerId) : null;
				var answer = new ShoppingListItemSync { ClientId = item.ClientId, ServerId = item.ServerId, Success = true, Delete = item.Delete };
				if (item.Delete)
				{
					if (row != null)
					{
						row.Item.Delete = true;
						a.Touch(row);
					}
				}
				else
				{
					if (!ingredients.Contains(item.IngredientServerId))
						item.IngredientServerId = null;
					if (Operations.Live(a.Recipes, item.RecipeServerId, r => r.Delete) == null)
						item.RecipeServerId = null;
					if (Operations.Live(a.Schedules, item.ScheduleServerId, s => s.Delete) == null)
						item.ScheduleServerId = null;
					if (!Seed.Aisles.Any(x => x.ServerId == item.AisleServerId))
						item.AisleServerId = null;
					item.GroupId = item.GroupId > 0 ? item.GroupId : null;
					item.ClientId = null;
					item.ServerId = answer.ServerId = row == null ? Store.NewId() : row.Item.ServerId;
					item.ServerCreated = answer.ServerCreated = row == null ? DateTime.UtcNow : row.Item.ServerCreated;
					item.ServerLastModified = answer.ServerLastModified = DateTime.UtcNow;
					if (row == null)
						a.Items.Add(row = new Row<ShoppingListItemSync>());
					row.Item = item;
					row.ListId = list.Id;
					a.Touch(row);
				}
				response.Items.Add(answer);
			}
			Store.Save(a);
			return response;
		}

		#endregion

		/// <summary>Asks for every sync log, at an address good for one upload.</summary>
		static ReportSyncResponse ReportSync(ReportSyncRequest request)
		{
			string id = Guid.NewGuid().ToString("N");
			SyncLogs.Add(id);
			return new ReportSyncResponse { ShouldReport = true, AccessToken = Program.Base + "/synclog/" + id };
		}
	}
}
