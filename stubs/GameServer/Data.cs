// Stand-in for the game server: the game's own data rows (src/Resources/data, embedded), read as the client reads them, for
// what a trade costs, gives and lasts. Each file is base64 of a BinaryFormatter'd string that holds the JSON.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	static class Data
	{
		/// <summary>The row of data file name whose key field is id (e.g. Row("Mix", "ID", 4)); null when there is none.</summary>
		public static JsonObject Row(string file, string key, int id)
		{
			return Rows(file).FirstOrDefault(r => r.Int(key) == id);
		}
		/// <summary>The rows of data file name (its "Datas").</summary>
		public static IEnumerable<JsonObject> Rows(string file)
		{
			return File(file).Objs("Datas");
		}
		/// <summary>A game parameter's value (Parameter.bytes, e.g. "BuildingCost").</summary>
		public static int Parameter(string key)
		{
			return File("Parameter").Objs("Parameter").FirstOrDefault(r => r.Str("ParaKey") == key).Int("ParaValue");
		}

		/// <summary>The row of a table (src/Resources/Tables/{file}.csv, which the client reads by its TableDataSource) whose Id is id.</summary>
		public static JsonObject Table(string file, int id)
		{
			using (var reader = new StreamReader(typeof(Data).Assembly.GetManifestResourceStream("tables/" + file)))
			{
				string[] head = reader.ReadLine().Trim().Split(',');
				return reader.ReadToEnd().Split('\n').Select(line => line.Trim().Split(',')).Where(row => row[0] == id.ToString())
					.Select(row => Json.Obj(head.Zip(row, (column, value) => (column, (JsonNode)value)).ToArray())).FirstOrDefault();
			}
		}

		/// <summary>Each file read once: the rows are only read, never changed.</summary>
		static readonly ConcurrentDictionary<string, JsonObject> Files = new ConcurrentDictionary<string, JsonObject>();

		/// <summary>A data file's JSON, for the files that are not a list of Datas (Dailys, Parameter's Biscuit rows).</summary>
		public static JsonObject File(string file)
		{
			return Files.GetOrAdd(file, f =>
			{
				using (var stream = typeof(Data).Assembly.GetManifestResourceStream("data/" + f))
				using (var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(new StreamReader(stream).ReadToEnd()))))
				{
					// the serialization header (17 bytes), then the string record: its type (1 byte), its object id (4) and the string
					reader.ReadBytes(22);
					return (JsonObject)JsonNode.Parse(reader.ReadString());
				}
			});
		}
	}
}
