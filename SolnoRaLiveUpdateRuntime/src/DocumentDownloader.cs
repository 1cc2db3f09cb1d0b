/*
 * Turns a downloaded resource file into a document the desktop can open. Prepare copies a PDF, or
 * unpacks a ZIP, into a fresh GUID-named folder under a fixed directory in the system temp path
 * and records the result in PreparedFullpath. Launch then opens that path and blocks until the
 * viewer process ends. Prepare must run first: before it, the path is empty and Launch opens
 * nothing. The constructor deletes the whole temp directory, so creating a new downloader removes
 * documents prepared by any earlier one.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using SolnoRa.Common.Utils;
using SolnoRa.Runtime.Compression.Zip;
using SolnoRa.Runtime.Services.Schedulation;
using SolnoRa.LiveUpdate.Common;

namespace SolnoRa.LiveUpdate.Runtime
{
	/// <summary>
	/// Prepares and opens the document of a downloaded resource
	/// </summary>
	
	public class DocumentDownloader : IDisposable
	{
		PendingResource _resource = null;

		string _preparedFullpath = string.Empty;

		public DocumentDownloader(PendingResource resource)
		{
			// Wipes the shared temp directory before any preparation; any failure to delete is
			// ignored.
			this.CleanTempDirectory();

			_resource = resource;
		}

		public string PreparedFullpath
		{
			get
			{
				return _preparedFullpath;
			}
		}

		private void Launch(string path, string arguments)
		{
			try
			{
				// A missing file is not an error: nothing starts, and the public Launch still
				// reports success.
				if(File.Exists(path))
				{
					ProcessStartInfo psi = new ProcessStartInfo(path, arguments);
					// Mono's shell execute does not hand a document to the desktop's opener: xdg-open does.
					if (Environment.OSVersion.Platform == PlatformID.Unix) psi = new ProcessStartInfo("xdg-open", "\"" + path + "\"");
					psi.Verb = "open";

					using (Process pc = Process.Start(psi))
						if (pc != null) pc.WaitForExit(); // null: a running viewer took the document
				}
			}
			catch( Exception )
			{ throw; }
		}

		public bool Launch()
		{
			bool toRet = false;

			try
			{
				this.Launch(_preparedFullpath, string.Empty);
				toRet = true;
			}
			catch
			{ }

			return toRet;
		}

		private void CleanTempDirectory()
		{
			try
			{
				// An empty name yields the root folder itself, so this removes every prepared
				// document recursively.
				Directory.Delete(this.LiveUpdateTempDirectory(""), true);
			}
			catch
			{ }
		}

		private string LiveUpdateTempDirectory(string path)
		{
			string toRet = Path.Combine(Path.GetTempPath(), "Gartevia Live Update Documents");
			toRet = Path.Combine(toRet, path);

			return toRet;
		}

		private bool Extract()
		{
			bool toRet = false;
			string tmpPath = this.LiveUpdateTempDirectory(Guid.NewGuid().ToString());

			try
			{
				DirectoryInfo targetDirectory = Directory.CreateDirectory(tmpPath);

				if(targetDirectory != null)
				{
					FastZip fz = new FastZip();
					fz.ExtractZip(_resource.FullPath, tmpPath, string.Empty);

					FileInfo[] directoryFiles = targetDirectory.GetFiles();

					// A single extracted file is taken whatever its extension. Otherwise only
					// top-level files are scanned, and the last .doc, .rtf or .pdf met wins: with
					// a.pdf and b.doc, the one GetFiles returns later is kept.
					if ( directoryFiles.Length == 1 )
					{
						_preparedFullpath = directoryFiles[0].FullName;
						toRet = true;
					}
					else
					{
						foreach(FileInfo file in targetDirectory.GetFiles())
						{
							switch(file.Extension.ToLower())
							{
								case ".doc":
								case ".rtf":
								case ".pdf":
									_preparedFullpath = file.FullName;
									toRet = true;
									break;

								default:
									continue;
							}
						}
					}
				}
			}
			catch
			{ }
			finally
			{
				// On any failure the whole temp directory is deleted, not just this GUID folder.
				if(!toRet)
					this.CleanTempDirectory();
			}

			return toRet;
		}

		public bool Prepare()
		{
			bool toRet = false;
			bool extracted = false;

			if(!File.Exists(_resource.FullPath))
			{
				toRet = false;
			}
			else
			{
				FileInfo fileInfo = new FileInfo(_resource.FullPath);

				if(fileInfo == null)
				{
					toRet = false;
				}
				else
				{
					// Only .zip and .pdf resources are handled; any other extension leaves
					// extracted false, so Prepare returns false.
					switch(fileInfo.Extension.ToLower())
					{
						case ".zip":
							extracted = this.Extract();
							break;

						case ".pdf":
							try
							{
								string tmpPath = this.LiveUpdateTempDirectory(Guid.NewGuid().ToString());
								DirectoryInfo targetDirectory = Directory.CreateDirectory(tmpPath);
								if(targetDirectory != null)
								{
									_preparedFullpath = Path.Combine(targetDirectory.FullName, fileInfo.Name);
									fileInfo.CopyTo(_preparedFullpath, true);
									extracted = true;
								}
							}
							catch
							{
								_preparedFullpath = string.Empty;
								this.CleanTempDirectory();
							}
							break;

						default:
							break;
					}

					// Success also needs the prepared file to exist on disk, not just a reported
					// extraction or copy.
					if(!extracted)
					{
						toRet = false;
					}
					else if(!File.Exists(_preparedFullpath))
					{
						toRet = false;
					}
					else
					{
						toRet = true;
					}
				}
			}

			return toRet;
		}			

		public void Dispose()
		{
		}
	}
}
