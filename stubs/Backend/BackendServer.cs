// Stand-in for the game's server: the routes that the game's VelviTix client and menus call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Backend
{
	/// <summary>
	/// The client posts its parameters as one form field named json (game, platform, player, device,
	/// token, country, hash and the call's own keys); hashes and tokens are not checked. Answers are
	/// JSON with a status field, except where noted.
	/// </summary>
	public static class BackendServer
	{
		/// <summary>
		/// Starts the server on the address and port of url (its path, if any, is the path base) with its
		/// data in dataDir. sharedFile, when given, is served as the shared store (negative player id)
		/// until a shared save is stored. Stop it with StopAsync/DisposeAsync.
		/// </summary>
		public static WebApplication Start(string url, string dataDir, string sharedFile = null)
		{
			Uri uri = new Uri(url);
			BackendStore store = new BackendStore(dataDir, sharedFile);

			WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
			builder.WebHost.UseKestrelCore();
			builder.Services.AddRoutingCore();
			WebApplication app = builder.Build();
			app.Urls.Add(uri.GetLeftPart(UriPartial.Authority));

			app.Use(async (ctx, next) =>
			{
				try
				{
					// "base/" + "/path" gives a double slash on the client side; treat it as one.
					ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/"));
					await next(ctx);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Backend: " + ctx.Request.Path + ": " + e);
					if (!ctx.Response.HasStarted)
					{
						ctx.Response.StatusCode = 500;
					}
				}
			});
			string pathBase = uri.AbsolutePath.TrimEnd('/');
			if (pathBase.Length > 0)
			{
				app.UsePathBase(pathBase);
			}
			app.UseRouting();

			app.Map("/", (RequestDelegate)(ctx => Text(ctx, "text/html", "<html><body><h1>SAMPLE STUDIO</h1><p>Game server stand-in.</p></body></html>")));
			app.Map("/login.php", (RequestDelegate)(ctx => Login(ctx, store)));
			app.Map("/cloudsave/save.php", (RequestDelegate)(ctx => SaveCloud(ctx, store)));
			app.Map("/cloudsave/load.php", (RequestDelegate)(ctx => LoadCloud(ctx, store)));
			app.Map("/highscores/post.php", (RequestDelegate)(ctx => PostScore(ctx, store)));
			app.Map("/highscores/list.php", (RequestDelegate)(ctx => ListScores(ctx, store)));
			app.Map("/crosspromo/requestAd.php", (RequestDelegate)(ctx => RequestAd(ctx, store)));
			app.Map("/crosspromo/click.php", (RequestDelegate)(ctx => AdClick(ctx, store)));
			app.Map("/crosspromo/image.php", (RequestDelegate)(ctx => AdImage(ctx, store)));
			app.Map("/hp_special_levels/list.php", (RequestDelegate)(ctx => SpecialLevels(ctx, store)));
			app.Map("/hp_special_levels/picture.php", (RequestDelegate)(ctx => SpecialPicture(ctx, store)));
			app.Map("/hp_special_levels/levels/special{level:int}.txt", (RequestDelegate)(ctx => SpecialLevelFile(ctx, store)));
			app.Map("/contact-support.php", (RequestDelegate)(ctx => ContactSupport(ctx, store)));

			app.StartAsync().GetAwaiter().GetResult();
			return app;
		}

		/// <summary>
		/// The url field of the game's VelviTix config file.
		/// </summary>
		public static string ReadConfigUrl(string configPath)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(configPath)))
			{
				return doc.RootElement.GetProperty("url").GetString();
			}
		}

		// Login: keeps the player's id (or the device's), else hands out the next one; pending gifts go along once.
		static async Task Login(HttpContext ctx, BackendStore store)
		{
			JsonObject p = await Params(ctx);
			string device = Str(p, "device");
			if (string.IsNullOrEmpty(device))
			{
				await Error(ctx, "missing device");
				return;
			}
			BackendStore.Player player = store.Login(Int(p, "player", 0), device, Int(p, "country", 0));
			JsonObject answer = new JsonObject { ["status"] = "ok", ["id"] = player.id, ["country"] = player.country };
			JsonObject gifts = store.TakeGifts(player.id);
			if (gifts != null)
			{
				answer["gifts"] = gifts;
			}
			await Json(ctx, answer);
		}

		// Cloud save: the bytes of the form file "save" kept for json.player (a known player, or a negative shared store).
		static async Task SaveCloud(HttpContext ctx, BackendStore store)
		{
			JsonObject p = await Params(ctx);
			int player = Int(p, "player", 0);
			IFormFile file = ctx.Request.HasFormContentType ? ctx.Request.Form.Files["save"] : null;
			if (file == null)
			{
				await Error(ctx, "missing save");
				return;
			}
			if (player == 0 || (player > 0 && store.FindPlayer(player) == null))
			{
				await Error(ctx, "unknown player");
				return;
			}
			MemoryStream bytes = new MemoryStream();
			await file.CopyToAsync(bytes);
			store.WriteSave(player, bytes.ToArray());
			await Json(ctx, new JsonObject { ["status"] = "ok" });
		}

		// Cloud load: the raw stored bytes of json.player; empty when there is no save.
		static async Task LoadCloud(HttpContext ctx, BackendStore store)
		{
			JsonObject p = await Params(ctx);
			int player = Int(p, "player", 0);
			if (player == 0)
			{
				ctx.Response.StatusCode = 400;
				await Text(ctx, "text/plain", "missing player");
				return;
			}
			ctx.Response.ContentType = "application/octet-stream";
			byte[] bytes = store.ReadSave(player);
			await ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
		}

		static async Task PostScore(HttpContext ctx, BackendStore store)
		{
			JsonObject p = await Params(ctx);
			BackendStore.Player player = store.FindPlayer(Int(p, "player", 0));
			if (player == null)
			{
				await Error(ctx, "unknown player");
				return;
			}
			if (!p.ContainsKey("gamemode") || !p.ContainsKey("score"))
			{
				await Error(ctx, "missing gamemode or score");
				return;
			}
			store.AddScore(new BackendStore.Score { player = player.id, gamemode = Int(p, "gamemode", 0), score = Int(p, "score", 0), country = player.country, time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
			await Json(ctx, new JsonObject { ["status"] = "ok" });
		}

		// Highscores: best score per player in json.gamemode, from json.start, json.count entries;
		// json.time "today" (since UTC midnight) or "week" (last 7 days); json.country > 0 filters.
		static async Task ListScores(HttpContext ctx, BackendStore store)
		{
			JsonObject p = await Params(ctx);
			DateTimeOffset now = DateTimeOffset.UtcNow;
			string time = Str(p, "time");
			long since = time == "today" ? new DateTimeOffset(now.UtcDateTime.Date, TimeSpan.Zero).ToUnixTimeSeconds() : time == "week" ? now.AddDays(-7).ToUnixTimeSeconds() : 0;
			int start = Math.Max(0, Int(p, "start", 0));
			int count = Math.Clamp(Int(p, "count", 10), 0, 100);
			JsonArray scores = new JsonArray();
			int rank = start;
			foreach (BackendStore.Score s in store.ListScores(Int(p, "gamemode", 0), since, Int(p, "country", 0)).Skip(start).Take(count))
			{
				scores.Add(new JsonObject { ["rank"] = ++rank, ["name"] = "Player " + s.player, ["score"] = s.score, ["country_id"] = s.country });
			}
			await Json(ctx, new JsonObject { ["status"] = "ok", ["scores"] = scores });
		}

		// Cross-promo ad for json.w x json.h: "found" with campaign, image, w, h, url; "none" when no campaign is stored.
		static async Task RequestAd(HttpContext ctx, BackendStore store)
		{
			JsonObject p = await Params(ctx);
			BackendStore.Campaign c = store.PickCampaign(Int(p, "w", 0), Int(p, "h", 0));
			if (c == null)
			{
				await Json(ctx, new JsonObject { ["status"] = "none" });
				return;
			}
			await Json(ctx, new JsonObject { ["status"] = "found", ["campaign"] = c.campaign, ["image"] = c.image, ["w"] = c.w, ["h"] = c.h, ["url"] = c.url });
		}

		static async Task AdClick(HttpContext ctx, BackendStore store)
		{
			JsonObject p = await Params(ctx);
			int campaign = Int(p, "campaign", 0), image = Int(p, "image", 0);
			if (!store.Campaigns().Any(c => c.campaign == campaign && c.image == image))
			{
				await Error(ctx, "unknown campaign");
				return;
			}
			store.LogClick(Int(p, "player", 0), campaign, image);
			await Json(ctx, new JsonObject { ["status"] = "ok" });
		}

		// Ad picture (GET ?campaign=&image=): the stored PNG, else a one-colour PNG of the campaign's size.
		static async Task AdImage(HttpContext ctx, BackendStore store)
		{
			int campaign = QueryInt(ctx, "campaign"), image = QueryInt(ctx, "image");
			BackendStore.Campaign c = store.Campaigns().FirstOrDefault(x => x.campaign == campaign && x.image == image);
			if (c == null)
			{
				ctx.Response.StatusCode = 404;
				return;
			}
			string path = store.CampaignImagePath(campaign, image);
			await Bytes(ctx, "image/png", File.Exists(path) ? File.ReadAllBytes(path) : Png.Solid(c.w, c.h, campaign * 1000 + image));
		}

		// Special levels as XML: <special_levels><level number= version= icecreams= difficulty= particles=/>...</special_levels>.
		static Task SpecialLevels(HttpContext ctx, BackendStore store)
		{
			XElement root = new XElement("special_levels", store.SpecialLevels().Select(l => new XElement("level",
				new XAttribute("number", l.number), new XAttribute("version", l.version), new XAttribute("icecreams", l.icecreams),
				new XAttribute("difficulty", l.difficulty), new XAttribute("particles", l.particles ?? ""))));
			return Text(ctx, "text/xml", root.ToString());
		}

		// Special level picture (GET ?level=): its picture.png, else a one-colour PNG; 404 for an unknown level.
		static Task SpecialPicture(HttpContext ctx, BackendStore store)
		{
			int level = QueryInt(ctx, "level");
			string dir = store.SpecialLevelDir(level);
			if (level <= 0 || !File.Exists(Path.Combine(dir, "level.json")))
			{
				ctx.Response.StatusCode = 404;
				return Task.CompletedTask;
			}
			string path = Path.Combine(dir, "picture.png");
			return Bytes(ctx, "image/png", File.Exists(path) ? File.ReadAllBytes(path) : Png.Solid(16, 9, level));
		}

		// Special level file: the level's files packed in one archive; 404 for an unknown level.
		static Task SpecialLevelFile(HttpContext ctx, BackendStore store)
		{
			byte[] archive = store.PackSpecialLevel(int.Parse((string)ctx.Request.RouteValues["level"], CultureInfo.InvariantCulture));
			if (archive == null)
			{
				ctx.Response.StatusCode = 404;
				return Task.CompletedTask;
			}
			return Bytes(ctx, "application/octet-stream", archive);
		}

		// Support message (GET ?device=&msg=): kept in support.txt; the answer is the plain text "ok".
		static Task ContactSupport(HttpContext ctx, BackendStore store)
		{
			string msg = ctx.Request.Query["msg"];
			if (string.IsNullOrWhiteSpace(msg))
			{
				return Text(ctx, "text/plain", "missing message");
			}
			store.LogSupport(ctx.Request.Query["device"], msg);
			return Text(ctx, "text/plain", "ok");
		}

		static async Task<JsonObject> Params(HttpContext ctx)
		{
			if (!ctx.Request.HasFormContentType)
			{
				return new JsonObject();
			}
			IFormCollection form = await ctx.Request.ReadFormAsync();
			string json = form["json"];
			if (string.IsNullOrEmpty(json))
			{
				return new JsonObject();
			}
			try
			{
				return JsonNode.Parse(json) as JsonObject ?? new JsonObject();
			}
			catch (JsonException)
			{
				return new JsonObject();
			}
		}

		static int Int(JsonObject p, string key, int defaultValue)
		{
			JsonValue v = p[key] as JsonValue;
			int i;
			double d;
			string s;
			if (v == null)
			{
				return defaultValue;
			}
			if (v.TryGetValue(out i))
			{
				return i;
			}
			if (v.TryGetValue(out d))
			{
				return (int)d;
			}
			return v.TryGetValue(out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
		}

		static string Str(JsonObject p, string key)
		{
			JsonValue v = p[key] as JsonValue;
			string s;
			return v == null ? null : v.TryGetValue(out s) ? s : v.ToJsonString();
		}

		static int QueryInt(HttpContext ctx, string key)
		{
			int i;
			return int.TryParse(ctx.Request.Query[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0;
		}

		static Task Error(HttpContext ctx, string message)
		{
			return Json(ctx, new JsonObject { ["status"] = "error", ["message"] = message });
		}

		static Task Json(HttpContext ctx, JsonObject answer)
		{
			return Text(ctx, "application/json", answer.ToJsonString());
		}

		static Task Text(HttpContext ctx, string contentType, string text)
		{
			ctx.Response.ContentType = contentType + "; charset=utf-8";
			return ctx.Response.WriteAsync(text);
		}

		static Task Bytes(HttpContext ctx, string contentType, byte[] bytes)
		{
			ctx.Response.ContentType = contentType;
			return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
		}
	}
}
