/*
 * Server-side base for publishing packages and telling clients which ones apply to them.
 * Subclasses supply storage, persistence and logging through the abstract members. Every public
 * operation except CheckUserAccount first asks IsAlive, and does nothing, returns null or throws
 * when it is false. GetAvailableUpdates filters the published list with IsValid and CanUpdate,
 * which compare module versions against the client's installed product.
 */
using System;

namespace SolnoRa.LiveUpdate.Common
{
	public abstract class LiveUpdateServerProvider
	{
		protected abstract bool IsAlive();
		protected abstract bool IsValid(PendingResource resource);

		protected abstract string StoragePath(string path);
		protected abstract void PublishUpdates(PendingResourceCollection resources);

		protected abstract void LogResourceDownload(Credential credential, string id);
		protected abstract void LogRequestAvailableUpdate(Credential credential, PendingResourceCollection resources);
		protected abstract PendingResourceLocation RequestResourceLocation(Credential credential, string id);
		protected abstract PendingResourceCollection RequestAvailableUpdate(Credential credential);
		public abstract bool CheckUserAccount(Credential credential);		

		/// <summary>
		/// Publishes one Installation resource whose id is a new GUID string, 36 characters long,
		/// which covers the two-character prefix PendingResource.FullPath takes from Id. Contents
		/// refers to the given product object and ReleaseId copies its Id.
		/// </summary>
		public void PublishInstallation(string description, string installation, string note, ProductInformation product)
		{
			if(IsAlive())
			{
				PendingResourceCollection resources = new PendingResourceCollection();
				PendingResource installationResource = new PendingResource();
				installationResource.Name = StoragePath(installation);
				installationResource.AssociatedName = StoragePath(note);
				installationResource.Description = description;
				installationResource.Id = Guid.NewGuid().ToString();
				installationResource.ReleaseId = product.Id;
				installationResource.Type = PendingResourceTypes.Installation;
				installationResource.ReleaseDate = DateTime.Now;
				installationResource.Contents = product;
				resources.Add(installationResource);
				PublishUpdates(resources);
			}
		}
		public void PublishUpdate(string description, string patch, string note, ProductInformation product)
		{
			if(IsAlive())
			{
				PendingResourceCollection resources = new PendingResourceCollection();
				PendingResource updateResource = new PendingResource();
				updateResource.Name = StoragePath(patch);
				updateResource.AssociatedName = StoragePath(note);
				updateResource.Description = description;
				updateResource.Id = Guid.NewGuid().ToString();
				updateResource.ReleaseId = product.Id;
				updateResource.Type = PendingResourceTypes.Update;
				updateResource.ReleaseDate = DateTime.Now;
				updateResource.Contents = product;
				resources.Add(updateResource);
				PublishUpdates(resources);
			}

			
		}
		
		/// <summary>
		/// Returns null when the provider is not alive, so callers must handle a missing location.
		/// </summary>
		public PendingResourceLocation GetResourceLocation(Credential credential, string id)
		{
			if(IsAlive())
			{
				return RequestResourceLocation(credential, id);
			}
			
			return null;
		}
		
		public void UpdateResourceInformation(Credential credential, string id)
		{
			if(IsAlive())
			{
				LogResourceDownload(credential, id);
			}
		}

		/// <summary>
		/// Only Update and Installation resources with Contents are considered. Each is checked
		/// against the installed product with the same name. When it applies, its associated
		/// resource follows it in the result if that id is in the published list. A provider that
		/// is not alive throws instead of returning an empty list.
		/// </summary>
		public PendingResourceCollection GetAvailableUpdates(Credential credential, UserInformation info)
		{
			PendingResourceCollection available = new PendingResourceCollection();

			if(IsAlive())
			{
				
				PendingResourceCollection published = RequestAvailableUpdate(credential);

				foreach(PendingResource resource in published)
				{
					switch(resource.Type)
					{
						case PendingResourceTypes.Update:
						case PendingResourceTypes.Installation:
							if(resource.Contents!=null && IsValid(resource))
							{
								WriteDebug(credential.Username + " Trovata : " + resource.Description);
								if(CanUpdate(resource, info.InstalledProducts[resource.Contents.Name]))
								{
									available.Add(resource);
									if (published[resource.AssociatedResourceId]!=null)
									{
										available.Add(published[resource.AssociatedResourceId]);
									}
								}
							}
							break;
					}
				}
			}
			else
			{
				throw new Exception("Le credenziali fornite non sono valide per l'accesso a questo servizio.");
			}

			if(available!=null && available.Count>0)
			{
				LogRequestAvailableUpdate(credential, available);
			}
			
			return available;
		}

		/// <summary>
		/// Returns true when at least one package module is newer than the installed one or fits
		/// its recorded range, or is missing but looks like an installation. A later module never
		/// resets true to false. A null product or any exception gives false.
		/// </summary>
		private bool CanUpdate(PendingResource patch, ProductInformation product)
		{
			bool canUpdate = false;
			
			try
			{
				if(product!=null)
				{
					ModuleCollection patchModules = patch.Contents.GetModules();
					ModuleCollection productModules = product.GetModules();

					Module oldModule;
					foreach(Module newModule in patchModules)
					{
						oldModule = productModules[newModule.Name];

						if(oldModule != null)
						{
							WriteDebug("	Confronto modulo " + oldModule.Name + " " + oldModule.Version + " <-> " + newModule.Version);
							// Newer package module: the old installed version becomes
							// MinimumVersion when none was recorded, and Version moves to the
							// package version. MaximumVersion becomes the package version, or the
							// package minimum if that is higher. Example: installed 1.2 with empty
							// minimum, package 1.5 minimum 1.0 gives minimum 1.2, version 1.5 and
							// maximum 1.5.
							if(CompareVersion(newModule.Version, oldModule.Version)>0)
							{
								canUpdate = true;
                                WriteDebug("	Confronto versione minima " + oldModule.Name + " " + oldModule.Version + " <-> " + newModule.MinimumVersion);
                                if (oldModule.MinimumVersion == string.Empty)
								{
									oldModule.MinimumVersion = oldModule.Version;
								}
							    oldModule.Version = newModule.Version; 

								if (CompareVersion(oldModule.Version, newModule.MinimumVersion)>=0)
								{
									oldModule.MaximumVersion = newModule.Version;
								}
								else
								{
									oldModule.MaximumVersion = newModule.MinimumVersion; 
								}


							}
							else
							{
								WriteDebug("	Confronto versione a cui arrivare " + oldModule.Name + " " + newModule.Version + " <-> " + oldModule.MaximumVersion);
								WriteDebug("	module.Version=" + newModule.Version + " -> module.MinimumVersion=" + newModule.MinimumVersion + " -> uimodule.Version=" + oldModule.Version + " -> uimodule.MaximumVersion=" + oldModule.MaximumVersion);
								// Included only when the package version reaches the installed
								// maximum, that maximum is above the package minimum, and the
								// installed version differs from the maximum. Example: installed
								// 1.5 with maximum 1.3 and empty minimum, package 1.4 minimum 1.2
								// passes all three, and the maximum drops to 1.2.
								if(CompareVersion(newModule.Version, oldModule.MaximumVersion)>=0 && CompareVersion(oldModule.MaximumVersion, newModule.MinimumVersion)>0 && CompareVersion(oldModule.Version, oldModule.MaximumVersion) !=0)
								{
									canUpdate = true;
									WriteDebug("INCLUDED");
																		if(CompareVersion(oldModule.MaximumVersion, newModule.MinimumVersion)>0)
																		{
												if(oldModule.MinimumVersion!=string.Empty && CompareVersion(oldModule.MinimumVersion,newModule.MinimumVersion)>=0)
												{
													oldModule.MaximumVersion=oldModule.Version ; 
												}
												else
												{
													oldModule.MaximumVersion=newModule.MinimumVersion;
												}
											}


								}
							}
						}
						else
						{
							// A module missing from the installed product counts only if its
							// version looks like a full installation.
							if(IsInstallation(newModule.Version))
							{
								WriteDebug("	Trovata installazione");
								canUpdate = true;
							}
							else
							{
								WriteDebug("	Modulo " + newModule.Name + " non presente.");
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				canUpdate=false;
				WriteDebug("Errore : " + ex.Message);
			}

			return canUpdate;
		}
		
		private bool IsInstallation(string v1)
		{
			bool isInstallation = false;
			Version version1 = new Version(1,0,0);
			
			try
			{
				version1 = new Version(v1);
				isInstallation = (version1.Minor==0 && version1.Revision<=0);
			}
			catch{}
			
			return isInstallation;
		}
		
		/// <summary>
		/// Any string that Version cannot parse, empty or null included, is read as 1.0.0, so abc
		/// against 1.0.0 gives 0. Also, 1.0.0 ranks above 1.0 because a missing build counts as
		/// lower.
		/// </summary>
		private int CompareVersion(string v1, string v2)
		{
			Version version1 = new Version(1,0,0), version2 = new Version(1,0,0);
			
			try
			{
				version1 = new Version(v1);
			}
			catch{}
			
			try
			{
				version2 = new Version(v2);
			}
			catch{}
		
			return version1.CompareTo(version2);
			
		}

		private void WriteDebug(string message)
		{
		}

	}
}
