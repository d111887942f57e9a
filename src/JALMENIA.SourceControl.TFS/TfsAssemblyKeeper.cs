/*
 * Loads the Team Foundation client assemblies for one client release and hands out types from them
 * by WrapperType key, so wrappers such as MyWorkspace can use the client API without compiling
 * against it. The constructor builds a list of releases to try and calls Initialize on each until
 * one loads. Initialize maps the release to assembly identities or file paths, loads them, and
 * records ClientVersion. GetTfsType then resolves a fixed full type name inside whichever loaded
 * assembly holds it, so it works only after a successful load. A requested release is tried first,
 * then later ones; with none requested, the newest is tried first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace JALMENIA.SourceControl.TFS
{
	/// <summary>
	/// List of supported types wrappers
	/// </summary>
	internal enum WrapperType : int
	{
		/// <summary>
		/// These values are keys for GetTfsType only; a key without a case there makes the lookup
		/// throw NotSupportedException.
		/// </summary>
		TeamFoundationServer = 0,
		VersionControlServer = 1,
		VersionControlLabel = 2,
		Workspace = 3,
		Item = 4,
		VersionSpec = 5,
		TeamProject = 6,
		ItemSet = 7,
		ExtendedItem = 8,
		LabelResult = 9,
		LabelItemSpec = 10,
		RecursionType = 11,
		DeletedState = 12,
		ItemType = 13,
		LabelChildOption = 14,
		Changeset = 15,
		ChangeType = 16,
		ItemSpec = 17,
		WorkingFolder = 18,
		GetStatus = 19,
		GetRequest = 20,
		GetOptions = 21,
		PendingChange = 22,
		Change = 23,
		Failure = 24,
		LockLevel = 25,
		ExceptionEventArgs = 26,
		CatalogNode = 27,
		CatalogResource = 28,
		CatalogQueryOptions = 29,
		TfsConfigurationServer = 30,
		TfsTeamProjectCollection = 31,
		BuildServer = 32,
		WorkItem = 33,
		WorkItemStore = 34,
		WorkItemCheckinInfo = 35,
		WorkItemCheckinAction = 36,
		CheckinNote = 37,
		PolicyOverrideInfo = 38,
		/// <summary>
		/// Resolves to the client type named CheckInParameters, not WorkspaceCheckInParameters.
		/// </summary>
		WorkspaceCheckInParameters = 39,
		/// <summary>
		/// Has no case in GetTfsType.
		/// </summary>
		SeverityType = 40
	}

	/// <summary>
	/// One instance holds the assemblies of one loaded release for its whole lifetime.
	/// </summary>
	internal class TfsAssemblyKeeper
	{
		/// <summary>
		/// Initialize loads no build assembly for Tfs2005 and no common assembly for Tfs2005 or
		/// Tfs2008, so lookups through those fields need a later release.
		/// </summary>
		private Assembly _TfsBuild;
		private Assembly _TfsClient;
		private Assembly _TfsVC;
		private Assembly _TfsWIT;
		private Assembly _TfsCommon;

		/// <summary>
		/// Set only at the end of a successful Initialize, so it names the release whose required
		/// assemblies all loaded.
		/// </summary>
		public TfsVersion ClientVersion { get; private set; }


		/// <summary>
		/// Each key maps to one full type name in one assembly. GetType is called with throwOnError
		/// true and ignoreCase false, so a name absent from the loaded release throws
		/// TypeLoadException instead of returning null, and the case must match exactly.
		/// </summary>
		public Type GetTfsType(WrapperType type)
		{
			switch (type)
			{
                // Build types come from the build assembly and CatalogQueryOptions from the common
                // one; every other key uses the client, version control or work item tracking
                // assembly.
                case WrapperType.BuildServer: return _TfsBuild.GetType("Microsoft.TeamFoundation.Build.Client.IBuildServer", true, false);
				case WrapperType.TeamFoundationServer: return _TfsClient.GetType("Microsoft.TeamFoundation.Client.TeamFoundationServer", true, false);
				case WrapperType.CatalogNode: return _TfsClient.GetType("Microsoft.TeamFoundation.Framework.Client.CatalogNode", true, false);
				case WrapperType.CatalogResource: return _TfsClient.GetType("Microsoft.TeamFoundation.Framework.Client.CatalogResource", true, false);
				case WrapperType.CatalogQueryOptions: return _TfsCommon.GetType("Microsoft.TeamFoundation.Framework.Common.CatalogQueryOptions", true, false);
				case WrapperType.TfsConfigurationServer: return _TfsClient.GetType("Microsoft.TeamFoundation.Client.TfsConfigurationServer", true, false);
				case WrapperType.TfsTeamProjectCollection: return _TfsClient.GetType("Microsoft.TeamFoundation.Client.TfsTeamProjectCollection", true, false);
				case WrapperType.VersionControlServer: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.VersionControlServer", true, false);
				case WrapperType.VersionControlLabel: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.VersionControlLabel", true, false);
				case WrapperType.Workspace: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.Workspace", true, false);
				case WrapperType.Item: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.Item", true, false);
				case WrapperType.VersionSpec: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.VersionSpec", true, false);
				case WrapperType.TeamProject: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.TeamProject", true, false);
				case WrapperType.ItemSet: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.ItemSet", true, false);
				case WrapperType.ExtendedItem: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.ExtendedItem", true, false);
				case WrapperType.LabelResult: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.LabelResult", true, false);
				case WrapperType.LabelItemSpec: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.LabelItemSpec", true, false);
				case WrapperType.RecursionType: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.RecursionType", true, false);
				case WrapperType.DeletedState: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.DeletedState", true, false);
				case WrapperType.ItemType: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.ItemType", true, false);
				case WrapperType.LabelChildOption: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.LabelChildOption", true, false);
				case WrapperType.Changeset: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.Changeset", true, false);
				case WrapperType.ChangeType: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.ChangeType", true, false);
				case WrapperType.ItemSpec: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.ItemSpec", true, false);
				case WrapperType.WorkingFolder: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.WorkingFolder", true, false);
				case WrapperType.GetStatus: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.GetStatus", true, false);
				case WrapperType.GetRequest: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.GetRequest", true, false);
				case WrapperType.GetOptions: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.GetOptions", true, false);
				case WrapperType.PendingChange: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.PendingChange", true, false);
				case WrapperType.Change: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.Change", true, false);
				case WrapperType.Failure: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.Failure", true, false);
				case WrapperType.LockLevel: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.LockLevel", true, false);
				case WrapperType.ExceptionEventArgs: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.ExceptionEventArgs", true, false);
				case WrapperType.WorkItemCheckinInfo: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.WorkItemCheckinInfo", true, false);
				case WrapperType.WorkItemCheckinAction: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.WorkItemCheckinAction", true, false);
				case WrapperType.CheckinNote: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.CheckinNote", true, false);
				case WrapperType.PolicyOverrideInfo: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.PolicyOverrideInfo", true, false);
                    
    			// The work item store and work item types come from the work item tracking
    			// assembly.
    			case WrapperType.WorkItemStore: return _TfsWIT.GetType("Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore", true, false);
                case WrapperType.WorkItem: return _TfsWIT.GetType("Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem", true, false);
                // The key name and the client type name differ here.
                case WrapperType.WorkspaceCheckInParameters: return _TfsVC.GetType("Microsoft.TeamFoundation.VersionControl.Client.CheckInParameters", true, false);

                   
				// The message is the key's number; for example, WrapperType.SeverityType gives
				// "40".
				default:
					throw new NotSupportedException(((int)type).ToString());
			}
		}

		/// <summary>
		/// Unknown means no preference, so every release is tried, newest first.
		/// </summary>
		public TfsAssemblyKeeper() : this(TfsVersion.Unknown) { }

		public TfsAssemblyKeeper(TfsVersion version)
		{
			// Enum.GetValues returns members sorted by value, so the list starts in ascending
			// release order.
			var versions = new List<TfsVersion>();
			if (version != TfsVersion.Unknown)
			{
				foreach (TfsVersion item in Enum.GetValues(typeof(TfsVersion)))
				{
					// Keeps the requested release and every later one. For example, Tfs2010 gives
					// Tfs2010, Tfs2012, Tfs2013 and Tfs2015, and Unknown, being 0, drops out for
					// any defined release.
					if (item >= version)
						versions.Add(item);
				}
			}
			else
			{
				foreach (TfsVersion item in Enum.GetValues(typeof(TfsVersion)))
				{
					if (item == TfsVersion.Unknown) continue;
					versions.Add(item);
				}
				// Reversing turns Tfs2005 through Tfs2015 into Tfs2015 through Tfs2005, so the
				// newest release is tried first.
				versions.Reverse();
			}

			// The first Initialize that returns stops the loop. Failures are swallowed except on
			// the last candidate, whose exception reaches the caller.
			for (int i = 0; i < versions.Count; i++)
				try { Initialize(versions[i]); break; }
				catch { if (i == versions.Count - 1) throw; }
		}

		/// <summary>
		/// Loads all required assemblies for one release or throws; the exception goes back to the
		/// constructor's loop, which then tries the next candidate.
		/// </summary>
		private void Initialize(TfsVersion version)
		{
			// CustomFolder selects LoadFrom with file paths instead of Load with assembly
			// identities; an empty build or common path means that assembly is skipped.
			bool CustomFolder = false;
			string ClientPath = string.Empty;
			string VCPath = string.Empty;
			string BuildPath = string.Empty;
			string WITPath = string.Empty;
			string CommonPath = string.Empty;
			switch (version)
			{
				// Releases up to Tfs2013 are named by full strong-name identity, which
				// Assembly.Load resolves; only the version part differs between them.
				case TfsVersion.Tfs2005:
					ClientPath = "Microsoft.TeamFoundation.Client, Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					VCPath = "Microsoft.TeamFoundation.VersionControl.Client, Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					WITPath = "Microsoft.TeamFoundation.WorkItemTracking.Client, Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					// No build or common assembly is named for this release.
					BuildPath = "";
					CommonPath = "";
					break;
				case TfsVersion.Tfs2008:
					ClientPath = "Microsoft.TeamFoundation.Client, Version=9.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					VCPath = "Microsoft.TeamFoundation.VersionControl.Client, Version=9.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					WITPath = "Microsoft.TeamFoundation.WorkItemTracking.Client, Version=9.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    BuildPath = "Microsoft.TeamFoundation.Build.Client, Version=9.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    // No common assembly is named for this release.
                    CommonPath = "";
					break;
				case TfsVersion.Tfs2010:
					ClientPath = "Microsoft.TeamFoundation.Client, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					VCPath = "Microsoft.TeamFoundation.VersionControl.Client, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					WITPath = "Microsoft.TeamFoundation.WorkItemTracking.Client, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    BuildPath = "Microsoft.TeamFoundation.Build.Client, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    CommonPath = "Microsoft.TeamFoundation.Common, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					break;
				case TfsVersion.Tfs2012:
					ClientPath = "Microsoft.TeamFoundation.Client, Version=11.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					VCPath = "Microsoft.TeamFoundation.VersionControl.Client, Version=11.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					WITPath = "Microsoft.TeamFoundation.WorkItemTracking.Client, Version=11.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    BuildPath = "Microsoft.TeamFoundation.Build.Client, Version=11.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    CommonPath = "Microsoft.TeamFoundation.Common, Version=11.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					break;
				case TfsVersion.Tfs2013:
                    ClientPath = "Microsoft.TeamFoundation.Client, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    VCPath = "Microsoft.TeamFoundation.VersionControl.Client, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    WITPath = "Microsoft.TeamFoundation.WorkItemTracking.Client, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    BuildPath = "Microsoft.TeamFoundation.Build.Client, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                    CommonPath = "Microsoft.TeamFoundation.Common, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
					break;
				case TfsVersion.Tfs2015:
					// Tfs2015 is loaded by file path from fixed install folders under the system
					// drive.
					CustomFolder = true;
					const string SHARED_FOLDER = @"Program Files\Common Files\microsoft shared\Team Foundation Server\14.0";
                    const string TEAM_EXPLORER_FOLDER = @"Program Files (x86)\Microsoft Visual Studio 14.0\Common7\IDE\CommonExtensions\Microsoft\TeamFoundation\Team Explorer";
					
					// This is the root of the system directory, for example "C:\" for
					// "C:\Windows\system32". The folder is appended directly, which relies on the
					// root ending in a separator, giving "C:\Program Files\Common Files\microsoft
					// shared\Team Foundation Server\14.0" before Path.Combine adds the file name.
					var pathRoot = Path.GetPathRoot(Environment.SystemDirectory);
					ClientPath = Path.Combine(string.Format("{0}{1}", pathRoot, SHARED_FOLDER), @"Microsoft.TeamFoundation.Client.dll");
                    VCPath = Path.Combine(string.Format("{0}{1}", pathRoot, SHARED_FOLDER), @"Microsoft.TeamFoundation.VersionControl.Client.dll");
                    WITPath = Path.Combine(string.Format("{0}{1}", pathRoot, SHARED_FOLDER), @"Microsoft.TeamFoundation.WorkItemTracking.Client.dll");
                    // Only the build assembly comes from the Team Explorer folder under Program
                    // Files (x86); the others come from the shared folder.
                    BuildPath = Path.Combine(string.Format("{0}{1}", pathRoot, TEAM_EXPLORER_FOLDER), @"Microsoft.TeamFoundation.Build.Client.dll");
                    CommonPath = Path.Combine(string.Format("{0}{1}", pathRoot, SHARED_FOLDER), @"Microsoft.TeamFoundation.Common.dll");
					
                    break;
				default:
					// Reached by Unknown, whose message would be "0".
					throw new NotSupportedException(((int)version).ToString());
			}

			if (CustomFolder)
			{
                // Loads run in order: client, version control, work item tracking, then the
                // optional build and common assemblies. A failing load throws at that point,
                // before ClientVersion is set.
                _TfsClient = Assembly.LoadFrom(ClientPath);
                _TfsVC = Assembly.LoadFrom(VCPath);
                _TfsWIT = Assembly.LoadFrom(WITPath);
                if (!string.IsNullOrEmpty(BuildPath))
                    _TfsBuild = Assembly.LoadFrom(BuildPath);
                if (!string.IsNullOrEmpty(CommonPath))
                    _TfsCommon = Assembly.LoadFrom(CommonPath);
			}
			else
			{
				// Loads by identity; a missing assembly throws, and the constructor treats that as
				// this release being unavailable.
				_TfsClient = Assembly.Load(ClientPath);
				_TfsVC = Assembly.Load(VCPath);
				_TfsWIT = Assembly.Load(WITPath);
                if (!string.IsNullOrEmpty(BuildPath))
                    _TfsBuild = Assembly.Load(BuildPath);
                if (!string.IsNullOrEmpty(CommonPath))
                    _TfsCommon = Assembly.Load(CommonPath);
			}
			ClientVersion = version;
		}
	}
}
