// A stand-in for the NCMB backend SDK and its hosted server, in process: records and users are kept
// in one JSON file (setting NCMB_FILE), so they last from one start to the next. Queries really
// filter, order, limit and count; callbacks run at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace NCMB
{
	using Row = Dictionary<string, object>;

	public class NCMBException : Exception
	{
		public string ErrorCode { get; }
		public string ErrorMessage { get; }
		public NCMBException(string code, string message) : base(message) { ErrorCode = code; ErrorMessage = message; }
	}

	/// <summary>The server's store: one file of classes, each a list of records.</summary>
	public static class NCMBStore
	{
		public static string FilePath = Environment.GetEnvironmentVariable("NCMB_FILE")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ncmb-standin.json");

		internal static Dictionary<string, List<Row>> Read()
		{
			var db = new Dictionary<string, List<Row>>();
			if (!File.Exists(FilePath)) return db;
			foreach (JsonProperty cls in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
				db[cls.Name] = cls.Value.EnumerateArray().Select(r => r.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value))).ToList();
			return db;
		}

		static object Value(JsonElement e) => e.ValueKind == JsonValueKind.Number ? e.GetDouble() : (object)e.GetString();

		internal static void Write(Dictionary<string, List<Row>> db)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(db));
		}

		internal static List<Row> Rows(string className) => Read().TryGetValue(className, out List<Row> rows) ? rows : new List<Row>();
	}

	public class NCMBObject
	{
		readonly string className;
		readonly Row fields;

		public NCMBObject(string className) : this(className, new Row()) { }
		internal NCMBObject(string className, Row fields) { this.className = className; this.fields = fields; }

		public object this[string key]
		{
			get => fields.TryGetValue(key, out object v) ? v : null;
			set => fields[key] = value;
		}

		// Stamps the update time, and adds the record or replaces the one with its objectId.
		public void Save()
		{
			Dictionary<string, List<Row>> db = NCMBStore.Read();
			if (!db.TryGetValue(className, out List<Row> rows)) db[className] = rows = new List<Row>();
			fields["updateDate"] = DateTime.UtcNow.ToString("o");
			if (this["objectId"] == null) fields["objectId"] = Guid.NewGuid().ToString("N");
			rows.RemoveAll(r => Equals(r["objectId"], fields["objectId"]));
			rows.Add(new Row(fields));
			NCMBStore.Write(db);
		}

		public void SaveAsync(Action<NCMBException> callback)
		{
			Save();
			callback(null);
		}
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		readonly string className;
		readonly List<Func<Row, bool>> conditions = new List<Func<Row, bool>>();
		string descendingKey;
		public int Limit { get; set; } = 100;

		public NCMBQuery(string className) { this.className = className; }

		// A query's number is taken as it is written to the file (as the rows are read), so that it equals the same value saved earlier.
		static double Number(object value) => JsonSerializer.Deserialize<double>(JsonSerializer.Serialize(value));

		public void WhereEqualTo(string key, object value) =>
			conditions.Add(r => r.TryGetValue(key, out object v) && (value is string ? Equals(Convert.ToString(v), value) : Convert.ToDouble(v) == Number(value)));

		// Numbers, or "updateDate" against a DateTime.
		public void WhereGreaterThan(string key, object value) =>
			conditions.Add(r => r.TryGetValue(key, out object v) && (value is DateTime date
				? DateTime.Parse((string)v, null, System.Globalization.DateTimeStyles.RoundtripKind).Ticks > date.Ticks
				: Convert.ToDouble(v) > Number(value)));

		public void OrderByDescending(string key) { descendingKey = key; }

		List<Row> Matches() => NCMBStore.Rows(className).Where(r => conditions.All(c => c(r))).ToList();

		// A store that can't be read is answered with an error, as the server answers a failure.
		public void FindAsync(Action<List<T>, NCMBException> callback)
		{
			IEnumerable<Row> rows;
			try { rows = Matches(); }
			catch (JsonException ex) { callback(null, new NCMBException("E500001", ex.Message)); return; }
			if (descendingKey != null) rows = rows.OrderByDescending(r => r.TryGetValue(descendingKey, out object v) ? Convert.ToDouble(v) : double.MinValue);
			callback(rows.Take(Limit).Select(r => (T)new NCMBObject(className, r)).ToList(), null);
		}

		public void CountAsync(Action<int, NCMBException> callback) => callback(Matches().Count, null);
	}

	public class NCMBUser : NCMBObject
	{
		public NCMBUser() : base("user") { }
		public string UserName { get => (string)this["userName"]; set => this["userName"] = value; }
		public string Password { get => (string)this["password"]; set => this["password"] = value; }

		static Row Find(string userName) => NCMBStore.Rows("user").FirstOrDefault(r => Equals(r["userName"], userName));

		// Refuses a name that is already taken.
		public void SignUpAsync(Action<NCMBException> callback)
		{
			if (Find(UserName) != null)
			{
				callback(new NCMBException("E409001", "userName is duplication."));
				return;
			}
			Save();
			callback(null);
		}

		// Refuses an unknown name or a wrong password.
		public static void LogInAsync(string userName, string password, Action<NCMBException> callback)
		{
			Row user = Find(userName);
			callback(user == null || !Equals(user["password"], password) ? new NCMBException("E401002", "Authentication error with ID/PASS incorrect.") : null);
		}

		public static void LogOutAsync() { }
	}
}
