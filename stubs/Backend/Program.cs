// Stand-in for the game's server: the command-line start.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace Backend
{
	/// <summary>
	/// dotnet run --project stubs/Backend -- [--config PATH] [--urls URL] [--data DIR] [--shared FILE]
	/// --config: the game's VelviTix config (default: src/Resources/VelviTix/config.json found upward from
	/// the current folder, then from the program's folder); its url is where the server listens unless
	/// --urls is given. --data: data folder (default $BACKEND_DATA, else ./backend-data). --shared: the
	/// shared store's content until one is saved (default SharedPlayerPrefs.bytes beside the config's folder).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string config = null, urls = null, data = null, shared = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--config": config = args[i + 1]; break;
					case "--urls": urls = args[i + 1]; break;
					case "--data": data = args[i + 1]; break;
					case "--shared": shared = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
				}
			}
			if (args.Length % 2 != 0)
			{
				Console.Error.WriteLine("usage: [--config PATH] [--urls URL] [--data DIR] [--shared FILE]");
				return 2;
			}

			config = config ?? FindUpward(Directory.GetCurrentDirectory()) ?? FindUpward(AppContext.BaseDirectory);
			if (urls == null)
			{
				if (config == null || !File.Exists(config))
				{
					Console.Error.WriteLine("config not found; give --config PATH or --urls URL");
					return 1;
				}
				urls = BackendServer.ReadConfigUrl(config);
			}
			data = data ?? Environment.GetEnvironmentVariable("BACKEND_DATA") ?? "backend-data";
			if (shared == null && config != null)
			{
				string candidate = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(config)), "..", "SharedPlayerPrefs.bytes");
				shared = File.Exists(candidate) ? Path.GetFullPath(candidate) : null;
			}

			WebApplication app = BackendServer.Start(urls, data, shared);
			Console.WriteLine("Backend listening on " + urls + ", data in " + Path.GetFullPath(data) + (shared != null ? ", shared store from " + shared : ""));
			app.WaitForShutdown();
			return 0;
		}

		static string FindUpward(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string path = Path.Combine(d.FullName, "src", "Resources", "VelviTix", "config.json");
				if (File.Exists(path))
				{
					return path;
				}
			}
			return null;
		}
	}
}
