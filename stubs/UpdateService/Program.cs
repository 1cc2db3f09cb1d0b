// Stand-in for the vendor's update web service and download site (see README).
//   serve:   UpdateService.exe [--port 8080] [--data <folder>] --customer <user>:<password> ...
//   publish: UpdateService.exe [--data <folder>] publish <product> <file> [--installation]
//            [--description <text>] [--document <file>] [--module CODE=VERSION[:MINVERSION]] ...
using System;
using System.Collections.Generic;
using System.Threading;
using SolnoRa.LiveUpdate.Common;

namespace UpdateService
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string data = "updateservice-data", document = null, description = null;
			bool installation = false;
			Dictionary<string, string> customers = new Dictionary<string, string>();
			List<string> words = new List<string>();
			ProductLine line = new ProductLine();
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[++i]); break;
					case "--data": data = args[++i]; break;
					case "--customer":
						string[] account = args[++i].Split(new char[] { ':' }, 2);
						customers[account[0]] = account[1];
						break;
					case "--document": document = args[++i]; break;
					case "--description": description = args[++i]; break;
					case "--installation": installation = true; break;
					case "--module":
						string[] module = args[++i].Split('=', ':');
						Module published = new Module();
						published.Name = module[0];
						published.Version = module[1];
						published.MinimumVersion = module.Length > 2 ? module[2] : string.Empty;
						line.Modules.Add(published);
						break;
					default: words.Add(args[i]); break;
				}
			}

			CatalogServerProvider provider = new CatalogServerProvider(data, customers);
			if (words.Count == 3 && words[0] == "publish")
			{
				ProductInformation product = new ProductInformation(words[1], words[1]);
				line.Name = line.Description = words[1];
				product.ProductLines.Add(line);
				if (installation)
					provider.PublishInstallation(description ?? System.IO.Path.GetFileName(words[2]), words[2], document, product);
				else
					provider.PublishUpdate(description ?? System.IO.Path.GetFileName(words[2]), words[2], document, product);
				Console.WriteLine("Pubblicato " + words[2] + " per " + words[1]);
				return 0;
			}
			if (words.Count > 0)
			{
				Console.Error.WriteLine("Uso: UpdateService.exe [--port N] [--data DIR] --customer USER:PASSWORD ... | [--data DIR] publish PRODOTTO FILE [--installation] [--description TESTO] [--document FILE] [--module CODICE=VERSIONE[:MINIMA]] ...");
				return 1;
			}
			new UpdateServiceHost(port, provider).Start();
			Console.WriteLine("Servizio aggiornamenti su http://127.0.0.1:" + port + "/UpdateService.asmx");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
