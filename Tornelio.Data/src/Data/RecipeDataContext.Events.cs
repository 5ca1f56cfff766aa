using System.Collections;
using SQLite;

namespace Tornelio.Data
{
	/// <summary>
	/// The Inserted, Updated and Deleted events of the connection: sqlite-net makes each change,
	/// then the event tells of the object changed.
	/// </summary>
	public partial class RecipeDataContext
	{
		public event DatabaseAction Inserted;
		public event DatabaseAction Updated;
		public event DatabaseAction Deleted;

		public new int Insert(object obj)
		{
			return Raise(Inserted, obj, base.Insert(obj));
		}

		public new int Update(object obj)
		{
			return Raise(Updated, obj, base.Update(obj));
		}

		public new int Delete(object obj)
		{
			return Raise(Deleted, obj, base.Delete(obj));
		}

		public new int InsertAll(IEnumerable objects)
		{
			var count = base.InsertAll(objects);
			foreach (var obj in objects)
				Inserted?.Invoke(obj, obj.GetType());
			return count;
		}

		/// <summary>
		/// A begin inside a transaction joins it (sqlite-net's own begin throws there), and the
		/// first Commit() ends it.
		/// </summary>
		public new void BeginTransaction()
		{
			if (!IsInTransaction)
				base.BeginTransaction();
		}

		private static int Raise(DatabaseAction action, object obj, int count)
		{
			if (count > 0)
				action?.Invoke(obj, obj.GetType());
			return count;
		}
	}
}
