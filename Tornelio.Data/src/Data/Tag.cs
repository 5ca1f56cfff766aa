/*
 * Stores a tag's text as a SQLite row with an indexed remote id.
 */
using SQLite;

namespace Tornelio.Data
{
	public class Tag
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		
		[Indexed]
		public int RemoteId { get; set; }
		
		public string Text { get; set; }
	}
}
