// Stand-in for the game's server: its data, kept as files in one data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
	/// <summary>
	/// Layout of the data folder:
	/// players.json (ids handed out), saves/&lt;player&gt;.save (cloud saves; negative ids are the shared
	/// stores), highscores.json, gifts/&lt;player&gt;.json (handed out once at the next login),
	/// crosspromo/campaigns.json (ads) with optional crosspromo/&lt;campaign&gt;_&lt;image&gt;.png and the
	/// log crosspromo/clicks.txt, special_levels/&lt;id&gt;/level.json with optional picture.png and the
	/// level's files (the sample levels shipped beside the program are copied in when there is no
	/// special_levels folder), support.txt (contact-support messages).
	/// </summary>
	public class BackendStore
	{
		public class Player
		{
			public int id;
			public string device;
			public int country;
		}

		public class Score
		{
			public int player;
			public int gamemode;
			public int score;
			public int country;
			public long time;
		}

		public class Campaign
		{
			public int campaign;
			public int image;
			public int w;
			public int h;
			public string url;
		}

		public class SpecialLevel
		{
			public int number;
			public int version = 1;
			public int icecreams;
			public int difficulty = 1;
			public string particles = "";
		}

		class PlayerList
		{
			public int next = 1;
			public List<Player> players = new List<Player>();
		}

		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		readonly object gate = new object();
		readonly string sharedFile;
		int adTurn;

		public string DataDir { get; private set; }

		public BackendStore(string dataDir, string sharedFile)
		{
			DataDir = Path.GetFullPath(dataDir);
			this.sharedFile = sharedFile;
			Directory.CreateDirectory(DataDir);
			string samples = Path.Combine(AppContext.BaseDirectory, "SampleLevels");
			if (!Directory.Exists(PathOf("special_levels")) && Directory.Exists(samples))
			{
				foreach (string file in Directory.GetFiles(samples, "*", SearchOption.AllDirectories))
				{
					string copy = PathOf("special_levels", Path.GetRelativePath(samples, file));
					Directory.CreateDirectory(Path.GetDirectoryName(copy));
					File.Copy(file, copy);
				}
			}
		}

		string PathOf(params string[] parts)
		{
			return Path.Combine(DataDir, Path.Combine(parts));
		}

		T Read<T>(string path) where T : new()
		{
			return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options) : new T();
		}

		void Write(string path, object value)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(value, Options));
		}

		/// <summary>
		/// Keeps a known player id; otherwise the id last given to this device; otherwise the next new id.
		/// </summary>
		public Player Login(int playerId, string device, int country)
		{
			lock (gate)
			{
				PlayerList list = Read<PlayerList>(PathOf("players.json"));
				Player p = list.players.FirstOrDefault(x => x.id == playerId && playerId > 0);
				if (p == null)
				{
					p = list.players.LastOrDefault(x => x.device == device);
				}
				if (p == null)
				{
					p = new Player { id = list.next++, device = device, country = country };
					list.players.Add(p);
				}
				p.device = device;
				if (p.country <= 0)
				{
					p.country = country;
				}
				Write(PathOf("players.json"), list);
				return p;
			}
		}

		public Player FindPlayer(int playerId)
		{
			lock (gate)
			{
				return Read<PlayerList>(PathOf("players.json")).players.FirstOrDefault(x => x.id == playerId);
			}
		}

		/// <summary>
		/// The pending gifts object of a player (ints, floats, strings), removed once taken; null when none.
		/// </summary>
		public JsonObject TakeGifts(int playerId)
		{
			lock (gate)
			{
				string path = PathOf("gifts", playerId + ".json");
				if (!File.Exists(path))
				{
					return null;
				}
				JsonObject gifts = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
				File.Delete(path);
				return gifts;
			}
		}

		public void WriteSave(int playerId, byte[] bytes)
		{
			lock (gate)
			{
				Directory.CreateDirectory(PathOf("saves"));
				File.WriteAllBytes(PathOf("saves", playerId + ".save"), bytes);
			}
		}

		/// <summary>
		/// The stored save; for a shared store (negative id) with none stored, the shared file given at start.
		/// </summary>
		public byte[] ReadSave(int playerId)
		{
			lock (gate)
			{
				string path = PathOf("saves", playerId + ".save");
				if (File.Exists(path))
				{
					return File.ReadAllBytes(path);
				}
				if (playerId < 0 && !string.IsNullOrEmpty(sharedFile) && File.Exists(sharedFile))
				{
					return File.ReadAllBytes(sharedFile);
				}
				return new byte[0];
			}
		}

		public void AddScore(Score score)
		{
			lock (gate)
			{
				List<Score> scores = Read<List<Score>>(PathOf("highscores.json"));
				scores.Add(score);
				Write(PathOf("highscores.json"), scores);
			}
		}

		/// <summary>
		/// Each player's best score in the game mode since the given time (unix seconds), best first,
		/// earlier first on ties; country 0 means all countries.
		/// </summary>
		public List<Score> ListScores(int gamemode, long since, int country)
		{
			lock (gate)
			{
				return Read<List<Score>>(PathOf("highscores.json"))
					.Where(s => s.gamemode == gamemode && s.time >= since && (country <= 0 || s.country == country))
					.GroupBy(s => s.player)
					.Select(g => g.OrderByDescending(s => s.score).ThenBy(s => s.time).First())
					.OrderByDescending(s => s.score).ThenBy(s => s.time)
					.ToList();
			}
		}

		public List<Campaign> Campaigns()
		{
			lock (gate)
			{
				return Read<List<Campaign>>(PathOf("crosspromo", "campaigns.json"));
			}
		}

		/// <summary>
		/// Takes turns among the campaigns of the asked size, or among all when none has that size.
		/// </summary>
		public Campaign PickCampaign(int w, int h)
		{
			List<Campaign> all = Campaigns();
			List<Campaign> fitting = all.Where(c => c.w == w && c.h == h).ToList();
			if (fitting.Count == 0)
			{
				fitting = all;
			}
			if (fitting.Count == 0)
			{
				return null;
			}
			lock (gate)
			{
				return fitting[adTurn++ % fitting.Count];
			}
		}

		public string CampaignImagePath(int campaign, int image)
		{
			return PathOf("crosspromo", campaign + "_" + image + ".png");
		}

		public void LogClick(int player, int campaign, int image)
		{
			Append(PathOf("crosspromo", "clicks.txt"), player + "\t" + campaign + "\t" + image);
		}

		public List<SpecialLevel> SpecialLevels()
		{
			List<SpecialLevel> levels = new List<SpecialLevel>();
			string dir = PathOf("special_levels");
			if (!Directory.Exists(dir))
			{
				return levels;
			}
			foreach (string sub in Directory.GetDirectories(dir))
			{
				int number;
				string meta = Path.Combine(sub, "level.json");
				if (int.TryParse(Path.GetFileName(sub), NumberStyles.None, CultureInfo.InvariantCulture, out number) && File.Exists(meta))
				{
					SpecialLevel level = JsonSerializer.Deserialize<SpecialLevel>(File.ReadAllText(meta), Options);
					level.number = number;
					levels.Add(level);
				}
			}
			return levels.OrderBy(l => l.number).ToList();
		}

		public string SpecialLevelDir(int number)
		{
			return PathOf("special_levels", number.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The level's files except level.json and picture.png, packed as the game's SpecialLevelImporter
		/// unpacks them: per file a 1 byte name length, the name in UTF-16, a 4 byte content length, the
		/// content. Null for an unknown level.
		/// </summary>
		public byte[] PackSpecialLevel(int number)
		{
			string dir = SpecialLevelDir(number);
			if (!File.Exists(Path.Combine(dir, "level.json")))
			{
				return null;
			}
			MemoryStream archive = new MemoryStream();
			foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
			{
				string name = Path.GetFileName(file);
				if (name == "level.json" || name == "picture.png")
				{
					continue;
				}
				byte[] nameBytes = Encoding.Unicode.GetBytes(name);
				byte[] content = File.ReadAllBytes(file);
				archive.WriteByte((byte)nameBytes.Length);
				archive.Write(nameBytes, 0, nameBytes.Length);
				archive.Write(BitConverter.GetBytes(content.Length), 0, 4);
				archive.Write(content, 0, content.Length);
			}
			return archive.ToArray();
		}

		public void LogSupport(string device, string message)
		{
			Append(PathOf("support.txt"), device + "\t" + message.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"));
		}

		void Append(string path, string line)
		{
			lock (gate)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.AppendAllText(path, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) + "\t" + line + "\n");
			}
		}
	}
}
